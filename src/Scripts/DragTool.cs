/*
 * Matches a dragged UGUIDrag item against 2D colliders. The drag callbacks only set flags, and
 * Update does the work each frame by testing the item's position against the enabled colliders
 * under collidersContainer. While dragging, it calls m_onHoverCollisions every frame the item is
 * over a collider, and m_onHoverOutCollisions when that collider changes or is left. On release it
 * ends the drag (firing hover-out first) and then raises DragActionTriggerEvent with the collider
 * under the item, if there is one. If the drag is switched off mid-way, the drag ends without a
 * trigger.
 */
using System;
using UnityEngine;

/// <summary>
/// 拖动的UI物品（UGUIDrag）和目标碰撞体的交互：拖动中在目标上、离开目标、在目标上松开
/// 测试点为物品的位置；没放到目标上时由UGUIDrag自己回去（releaseAutoBack）
/// </summary>
public class DragTool : MonoBehaviour
{
	public Transform collidersContainer;	//目标碰撞体的父物体（包括它自己的碰撞体）
	public bool isMove = false;	//物品拖到目标上移动使用（滚动栏据此只转发悬停，不转发松开）

	/// <summary>
	/// 在目标上松开
	/// </summary>
	public event Action<UGUIDrag, DragTool, Collider2D> DragActionTriggerEvent;

	/// <summary>
	/// 拖动中在目标上，每帧调用（参数为物品）
	/// </summary>
	public Action<GameObject> m_onHoverCollisions;

	/// <summary>
	/// 离开目标（或拖动结束）
	/// </summary>
	public Action<GameObject> m_onHoverOutCollisions;

	private UGUIDrag m_drag;
	private bool m_dragging = false;
	private bool m_released = false;
	private Collider2D m_hover;

	void Awake()
	{
		m_drag = GetComponent<UGUIDrag>();
		m_drag.OnBeginDragAction += OnDragBegin;
		m_drag.OnEndDragAction += OnDragEnd;
	}

	private void OnDragBegin(UGUIDrag drag, UnityEngine.EventSystems.PointerEventData data)
	{
		// A disabled tool never starts tracking, so it also ignores the release of that drag.
		if (!enabled)
			return;
		m_dragging = true;
		m_released = false;
	}

	private void OnDragEnd(UGUIDrag drag, UnityEngine.EventSystems.PointerEventData data)
	{
		// A release counts only if the start of that drag was seen.
		if (m_dragging)
			m_released = true;
	}

	//拖动事件之后执行：滚动栏先处理开始拖动（被锁的物品会停止拖动）
	void Update()
	{
		if (!m_dragging)
			return;
		if (!m_drag.enabled || !m_drag.canTouch || !m_drag.canDrag)
		{
			//拖动被停止
			EndDrag();
			return;
		}

		Collider2D col = HitCollider();
		if (m_released)
		{
			EndDrag();
			if (col != null && DragActionTriggerEvent != null)
				DragActionTriggerEvent(m_drag, this, col);
			return;
		}

		// Moving straight from one collider to another fires hover-out for the old one, then hover
		// for the new one in the same frame.
		if (m_hover != null && m_hover != col)
			HoverOut();
		if (col != null)
		{
			m_hover = col;
			if (m_onHoverCollisions != null)
				m_onHoverCollisions(gameObject);
		}
	}

	/// <summary>
	/// Disabling the tool clears its state without calling m_onHoverOutCollisions.
	/// </summary>
	void OnDisable()
	{
		m_dragging = false;
		m_released = false;
		m_hover = null;
	}

	private void EndDrag()
	{
		m_dragging = false;
		m_released = false;
		if (m_hover != null)
			HoverOut();
	}

	private void HoverOut()
	{
		m_hover = null;
		if (m_onHoverOutCollisions != null)
			m_onHoverOutCollisions(gameObject);
	}

	private Collider2D HitCollider()
	{
		if (collidersContainer == null)
			return null;
		Vector3 point = transform.position;
		foreach (Collider2D col in collidersContainer.GetComponentsInChildren<Collider2D>())
		{
			// The first enabled collider, in GetComponentsInChildren order, wins. That order
			// includes the container's own collider.
			if (col.enabled && col.OverlapPoint(point))
				return col;
		}
		return null;
	}
}
