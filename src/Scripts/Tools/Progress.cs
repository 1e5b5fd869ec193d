/*
 * Fills a bar from 0 to 100 percent. UpdatePercent animates linearly from the current value over
 * duration seconds in Update; UpdateManualPercent jumps at once and stops any animation; Reset
 * goes back to 0. Every change goes through SetPercent, which clamps, draws the bar and calls
 * onProgressFinishCallback the first time 100 is reached after a Reset.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 进度条：m_bar按百分比显示（Filled类型的Image用fillAmount，否则用x缩放）
/// </summary>
public class Progress : MonoBehaviour
{
	public enum ProgressType
	{
		Normal,
		BadTime,	//OK点之后显示"太晚"区域（冷冻）
	}

	public ProgressType m_type = ProgressType.Normal;
	public GameObject m_bar;	//进度，为空时用第一个子物体
	public GameObject m_badTime;	//"太晚"区域，BadTime时显示

	/// <summary>
	/// 到达100%
	/// </summary>
	public Action onProgressFinishCallback;

	private float m_percent = 0;
	private float m_from = 0;
	private float m_to = 0;
	private float m_duration = 0;
	private float m_time = 0;
	private bool m_updating = false;
	private bool m_finished = false;

	void Awake()
	{
		if (m_bar == null && transform.childCount > 0)
			m_bar = transform.GetChild(0).gameObject;
	}

	void Update()
	{
		if (!m_updating)
			return;
		m_time += Time.deltaTime;
		// Example: from 20 to 80 over 2 s, after 0.5 s t = 0.25 and the bar shows 35. A duration
		// of zero or less jumps straight to the target on the next frame.
		float t = m_duration > 0 ? Mathf.Clamp01(m_time / m_duration) : 1;
		if (t >= 1)
			m_updating = false;
		SetPercent(Mathf.Lerp(m_from, m_to, t));
	}

	public void Reset()
	{
		m_updating = false;
		m_finished = false;
		SetPercent(0);
	}

	public void StopUpdate()
	{
		m_updating = false;
	}

	/// <summary>
	/// duration秒内走到percent（0-100）
	/// </summary>
	public void UpdatePercent(float percent, float duration)
	{
		m_from = m_percent;
		m_to = percent;
		m_duration = duration;
		m_time = 0;
		m_updating = true;
	}

	public void UpdateManualPercent(float percent)
	{
		m_updating = false;
		SetPercent(percent);
	}

	private void SetPercent(float percent)
	{
		m_percent = Mathf.Clamp(percent, 0, 100);
		if (m_bar != null)
		{
			Image image = m_bar.GetComponent<Image>();
			if (image != null && image.type == Image.Type.Filled)
			{
				// 35 percent gives a fillAmount of 0.35 for a Filled image, or an x scale of 0.35
				// otherwise.
				image.fillAmount = m_percent / 100;
			}
			else
			{
				Vector3 scale = m_bar.transform.localScale;
				m_bar.transform.localScale = new Vector3(m_percent / 100, scale.y, scale.z);
			}
		}
		if (m_badTime != null)
			m_badTime.SetActive(m_type == ProgressType.BadTime);

		// m_finished limits the callback to one call per Reset, even when 100 is set again.
		if (m_percent >= 100 && !m_finished)
		{
			m_finished = true;
			if (onProgressFinishCallback != null)
				onProgressFinishCallback();
		}
	}
}
