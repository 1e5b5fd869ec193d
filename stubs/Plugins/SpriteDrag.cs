// Stands in for the toolkit's SpriteDrag: the player drags a world sprite (OnMouseDown/Drag/Up on its collider) and
// it can tween back to where the drag began. It never goes back by itself: callers call BackPosition.
using System;
using UnityEngine;
using DG.Tweening;

public class SpriteDrag : MonoBehaviour
{
	public enum TriggerType { Point, Range }

	public Action<SpriteDrag> OnBeginDragAction;
	public Action<SpriteDrag> OnDragAction;
	public Action<SpriteDrag> OnEndDragAction;
	public Action<SpriteDrag> OnTweenBackAction;

	public bool canDrag = true;
	public float backDuring = 0.3f;
	/// <summary>The tip tested against targets; this transform when none is set.</summary>
	public Transform triggerPos;
	public TriggerType triggerType = TriggerType.Point;
	public bool dragIgnoreTop = true;
	public bool dropIgnoreBottom = true;
	/// <summary>World movement of the pointer in the current drag frame.</summary>
	[NonSerialized] public Vector3 dragOffset;

	bool m_dragging;
	bool m_hasBackPos;
	Vector3 m_backPos;
	Vector3 m_lastPointer;
	Tween m_back;

	void Awake()
	{
		if (triggerPos == null) triggerPos = transform;
	}

	static Vector3 PointerWorld()
	{
		return Camera.main.ScreenToWorldPoint(Input.mousePosition);
	}

	void OnMouseDown()
	{
		if (!enabled || !canDrag) return;
		if (m_back != null) { m_back.Kill(); m_back = null; }
		m_dragging = true;
		m_hasBackPos = true;
		m_backPos = transform.position;
		m_lastPointer = PointerWorld();
		dragOffset = Vector3.zero;
		if (OnBeginDragAction != null) OnBeginDragAction(this);
	}

	void OnMouseDrag()
	{
		if (!m_dragging || !enabled || !canDrag) return;
		Vector3 p = PointerWorld();
		dragOffset = new Vector3(p.x - m_lastPointer.x, p.y - m_lastPointer.y, 0);
		m_lastPointer = p;
		transform.position += dragOffset;
		if (OnDragAction != null) OnDragAction(this);
	}

	void OnMouseUp()
	{
		if (!m_dragging) return;
		m_dragging = false;
		if (enabled && canDrag && OnEndDragAction != null) OnEndDragAction(this);
	}

	/// <summary>Ends the drag and tweens back to where it began (over backDuring), draggable again (a drop on a target
	/// disabled it; StickFruitLayer drags it again after BackPosition()), then raises OnTweenBackAction.</summary>
	public void BackPosition(bool flag = false)
	{
		m_dragging = false;
		if (m_back != null) m_back.Kill();
		Vector3 to = m_hasBackPos ? m_backPos : transform.position;
		m_back = transform.DOMove(to, backDuring).OnComplete(() =>
		{
			m_back = null;
			enabled = true;
			if (OnTweenBackAction != null) OnTweenBackAction(this);
		});
	}
}
