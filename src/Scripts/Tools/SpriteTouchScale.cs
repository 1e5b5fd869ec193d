/*
 * Shrinks the object by m_scale while pressed and puts back the saved scale on release, which
 * m_down allows even if disabled meanwhile.
 */
using UnityEngine;

/// <summary>
/// 按下时缩小，松开恢复；enabled为false时不响应
/// </summary>
public class SpriteTouchScale : MonoBehaviour
{
	public float m_scale = 0.9f;

	private Vector3 m_orgScale;
	private bool m_down = false;

	void OnMouseDown()
	{
		if (!enabled)
			return;
		m_down = true;
		m_orgScale = transform.localScale;
		transform.localScale = m_orgScale * m_scale;
	}

	void OnMouseUp()
	{
		if (!m_down)
			return;
		m_down = false;
		transform.localScale = m_orgScale;
	}
}
