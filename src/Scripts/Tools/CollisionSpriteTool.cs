/*
 * Tracks a SpriteDrag on the same object against a set of target colliders. A mouse down starts
 * tracking. Update then finds, each frame, the first target under the test point, raising hover
 * while over one and hover-out when it changes or the drag ends. On release, if a target is hit
 * and DragActionTriggerEvent is set, it disables dragging and calls the event; otherwise it sends
 * the tool back with BackPosition.
 */
using System;
using UnityEngine;

/// <summary>
/// 拖动的工具（SpriteDrag）和目标碰撞体的交互：拖动中在目标上、离开目标、在目标上松开
/// 测试点为SpriteDrag.triggerPos（没有时为本物体的位置）
/// </summary>
public class CollisionSpriteTool : MonoBehaviour
{
	public Transform collidersContainer;	//目标碰撞体的父物体（包括它自己的碰撞体）
	public Collider2D[] colliders;	//目标碰撞体

	/// <summary>
	/// 在目标上松开（没有设置时松开都回到原处）
	/// </summary>
	public Action<SpriteDrag, CollisionSpriteTool> DragActionTriggerEvent;

	/// <summary>
	/// 拖动中在目标上，每帧调用
	/// </summary>
	public Action<Collider2D, SpriteDrag> m_onHoverCollisions;

	/// <summary>
	/// 离开目标（或拖动结束）
	/// </summary>
	public Action<Collider2D, SpriteDrag> m_onHoverOutCollisions;

	private SpriteDrag m_drag;
	private bool m_dragging = false;
	private bool m_released = false;
	private Collider2D m_hover;

	void Awake()
	{
		m_drag = GetComponent<SpriteDrag>();
	}

	/// <summary>
	/// 重新取collidersContainer下的碰撞体
	/// </summary>
	public void updateContainer()
	{
		colliders = collidersContainer != null ? collidersContainer.GetComponentsInChildren<Collider2D>(true) : new Collider2D[0];
	}

	void OnMouseDown()
	{
		// Presses are ignored while this component or the drag is disabled or canDrag is false.
		if (!enabled || m_drag == null || !m_drag.enabled || !m_drag.canDrag)
			return;
		//容器的子物体可能变了
		if (collidersContainer != null)
			updateContainer();
		m_dragging = true;
		m_released = false;
	}

	void OnMouseUp()
	{
		if (m_dragging)
			m_released = true;
	}

	//鼠标消息之后执行：松开时SpriteDrag的OnEndDragAction已经调用过
	void Update()
	{
		if (!m_dragging)
			return;
		if (!m_drag.enabled || !m_drag.canDrag)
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
			{
				// Nothing in this class turns dragging back on afterwards.
				m_drag.enabled = false;
				DragActionTriggerEvent(m_drag, this);
			}
			else
			{
				m_drag.BackPosition();
			}
			return;
		}

		// Moving from collider A to B gives hover-out for A before hover for B.
		if (m_hover != null && m_hover != col)
			HoverOut();
		if (col != null)
		{
			m_hover = col;
			if (m_onHoverCollisions != null)
				m_onHoverCollisions(col, m_drag);
		}
	}

	void OnDisable()
	{
		// Disabling drops tracking without calling hover-out.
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
		Collider2D col = m_hover;
		m_hover = null;
		if (m_onHoverOutCollisions != null)
			m_onHoverOutCollisions(col, m_drag);
	}

	private Collider2D HitCollider()
	{
		if (colliders == null)
			return null;
		Vector3 point = m_drag.triggerPos != null ? m_drag.triggerPos.position : transform.position;
		Collider2D own = GetComponent<Collider2D>();
		foreach (Collider2D col in colliders)
		{
			if (col == null || !col.enabled || !col.gameObject.activeInHierarchy)
				continue;
			// The first usable collider in array order wins, even if later ones also contain the
			// point.
			if (col.OverlapPoint(point))
				return col;
			//Range：工具碰到目标就算
			if (m_drag.triggerType == SpriteDrag.TriggerType.Range && own != null && Overlap(own.bounds, col.bounds))
				return col;
		}
		return null;
	}

	private static bool Overlap(Bounds a, Bounds b)
	{
		// The comparisons are inclusive, so bounds that only touch at an edge count as
		// overlapping.
		return a.min.x <= b.max.x && a.max.x >= b.min.x && a.min.y <= b.max.y && a.max.y >= b.min.y;
	}
}
