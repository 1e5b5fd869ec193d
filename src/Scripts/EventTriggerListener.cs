/*
 * Pointer handler that Get adds on demand. Get reuses an existing component, so repeated calls
 * share one set of events. On press it shrinks the object to 90% and raises OnDown. On release it
 * restores the scale saved at press. On click it plays the shared click sound and then raises
 * OnClick.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// UI事件监听：按下、点击
/// </summary>
public class EventTriggerListener : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
{
	public event Action<GameObject, PointerEventData> OnClick;
	public event Action<GameObject, PointerEventData> OnDown;

	public bool showEffect = true;	//按下时缩小
	public bool playCommonSound = true;	//播放通用点击音效

	private Vector3 m_scale;

	public static EventTriggerListener Get(GameObject go)
	{
		EventTriggerListener listener = go.GetComponent<EventTriggerListener>();
		if (listener == null)
			listener = go.AddComponent<EventTriggerListener>();
		return listener;
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		if (showEffect)
		{
			// The scale is captured at each press, so release returns to it. For example, scale 1
			// becomes 0.9 and then 1 again.
			m_scale = transform.localScale;
			transform.localScale = m_scale * 0.9f;
		}
		if (OnDown != null)
			OnDown(gameObject, eventData);
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		if (showEffect)
			transform.localScale = m_scale;
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		if (playCommonSound)
			AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_click_button);
		if (OnClick != null)
			OnClick(gameObject, eventData);
	}
}
