// Stands in for the toolkit's UGUIDrag: the player drags a uGUI item out of its slot (in a scroll bar) and it goes
// back to the slot (tweened or at once); with releaseAutoBack it goes back by itself after a release that nobody took.
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;

public class UGUIDrag : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
{
	public enum DragBackEffect { Immediate, TweenPosition }

	public Action<UGUIDrag, PointerEventData> OnBeginTouchAction;
	public Action<UGUIDrag, PointerEventData> OnEndTouchAction;
	public Action<UGUIDrag, PointerEventData> OnBeginDragAction;
	public Action<UGUIDrag, PointerEventData> OnEndDragAction;

	public bool canTouch = true;
	public bool canDrag = true;
	public bool releaseAutoBack;
	public bool sendHoverEvent;
	public bool autoSendHoverEvent;
	public LayerMask rayCastMask = -1;
	public DragBackEffect backEffect = DragBackEffect.Immediate;
	public float backDuring = 0.3f;
	public Ease tweenEase = Ease.Linear;

	Transform m_slotParent;
	Vector3 m_slotPos;
	int m_slotIndex;
	bool m_hasSlot, m_away, m_touching, m_dragging;
	Tween m_back;

	void Start()
	{
		if (!m_hasSlot) RememberSlot();
	}

	void RememberSlot()
	{
		m_slotParent = transform.parent;
		m_slotPos = transform.localPosition;
		m_slotIndex = transform.GetSiblingIndex();
		m_hasSlot = true;
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		if (!canTouch) return;
		if (!m_away) RememberSlot();
		m_touching = true;
		if (OnBeginTouchAction != null) OnBeginTouchAction(this, eventData);
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		if (!m_touching) return;
		m_touching = false;
		if (OnEndTouchAction != null) OnEndTouchAction(this, eventData);
	}

	public void OnBeginDrag(PointerEventData eventData)
	{
		if (!m_touching || !canTouch || !canDrag) return;
		if (m_back != null) { m_back.Kill(); m_back = null; }
		m_dragging = true;
		m_away = true;
		// out of the scroll bar, on top of the canvas
		transform.SetParent(transform.root, true);
		transform.SetAsLastSibling();
		if (OnBeginDragAction != null) OnBeginDragAction(this, eventData);
	}

	public void OnDrag(PointerEventData eventData)
	{
		if (!m_dragging || !canTouch || !canDrag) return;
		Vector3 p = Camera.main.ScreenToWorldPoint(eventData.position);
		transform.position = new Vector3(p.x, p.y, transform.position.z);
	}

	public void OnEndDrag(PointerEventData eventData)
	{
		if (!m_dragging) return;
		m_dragging = false;
		if (OnEndDragAction != null) OnEndDragAction(this, eventData);
		if (releaseAutoBack) StartCoroutine(AutoBack());
	}

	// a frame later, once the drop was handled: back unless it was taken (hidden) or already sent back
	IEnumerator AutoBack()
	{
		yield return null;
		if (m_away && m_back == null && !m_dragging) BackPosition();
	}

	/// <summary>Back to its slot with backEffect.</summary>
	public void BackPosition()
	{
		if (backEffect != DragBackEffect.TweenPosition) { BackImmediate(); return; }
		if (!m_hasSlot) return;
		m_dragging = false;
		if (m_back != null) m_back.Kill();
		transform.SetParent(m_slotParent, true);
		m_back = transform.DOLocalMove(m_slotPos, backDuring).SetEase(tweenEase).OnComplete(() =>
		{
			m_back = null;
			m_away = false;
			transform.SetSiblingIndex(m_slotIndex);
		});
	}

	/// <summary>Back to its slot at once, under its old parent.</summary>
	public void BackImmediate()
	{
		if (!m_hasSlot) return;
		m_dragging = false;
		if (m_back != null) { m_back.Kill(); m_back = null; }
		transform.SetParent(m_slotParent, false);
		transform.localPosition = m_slotPos;
		transform.SetSiblingIndex(m_slotIndex);
		m_away = false;
	}
}
