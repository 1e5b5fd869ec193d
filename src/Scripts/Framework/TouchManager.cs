/*
 * Turns the first finger, or the left mouse button when no finger is down, into began, moved and
 * ended callbacks with world positions. One object is made on first use and kept across loads.
 * Update reads input each frame, and Dispatch raises at most one event per frame: began comes
 * before moved, and moved before ended.
 */
using System;
using UnityEngine;

/// <summary>
/// 触摸事件参数
/// </summary>
public class TouchEventArgs
{
	public Vector3 touchedPos;	//触摸点（世界坐标）

	public TouchEventArgs(Vector3 pos)
	{
		touchedPos = pos;
	}
}

/// <summary>
/// 全局触摸：第一个手指（或鼠标）的按下、移动、抬起
/// </summary>
public class TouchManager : MonoBehaviour
{
	private static TouchManager _instance;

	public static TouchManager Instance
	{
		get
		{
			if (_instance == null)
			{
				GameObject obj = new GameObject("[TouchManager]");
				_instance = obj.AddComponent<TouchManager>();
				DontDestroyOnLoad(obj);
			}
			return _instance;
		}
	}

	public Action<TouchEventArgs> onFirstTouchBegan;
	public Action<TouchEventArgs> onFirstTouchMoved;
	public Action<TouchEventArgs> onFirstTouchEnded;

	public float TouchTimeDelt;	//这次按下距上次按下的秒数

	float m_lastTouchTime = 0;
	Vector3 m_lastMousePos;

	void Update()
	{
		if (Input.touchCount > 0)
		{
			Touch touch = Input.GetTouch(0);
			// A Moved phase with zero delta raises nothing.
			bool moved = touch.phase == TouchPhase.Moved && touch.deltaPosition != Vector2.zero;
			bool ended = touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled;
			Dispatch(touch.position, touch.phase == TouchPhase.Began, moved, ended);
		}
		else
		{
			Vector3 mousePos = Input.mousePosition;
			// For the mouse, "moved" means the button is held and the position changed since the
			// last frame.
			Dispatch(mousePos, Input.GetMouseButtonDown(0), Input.GetMouseButton(0) && mousePos != m_lastMousePos, Input.GetMouseButtonUp(0));
			m_lastMousePos = mousePos;
		}
	}

	void Dispatch(Vector3 screenPos, bool began, bool moved, bool ended)
	{
		if (!began && !moved && !ended)
			return;
		Vector3 pos = Camera.main.ScreenToWorldPoint(screenPos);
		// z is set to 0 so every position lies on the z = 0 plane, whatever the camera's depth.
		pos.z = 0;
		TouchEventArgs args = new TouchEventArgs(pos);
		if (began)
		{
			// Example: presses at 3.0 and then 3.4 give 0.4; the first press is measured from time
			// 0.
			TouchTimeDelt = Time.time - m_lastTouchTime;
			m_lastTouchTime = Time.time;
			if (onFirstTouchBegan != null)
				onFirstTouchBegan(args);
		}
		else if (moved)
		{
			if (onFirstTouchMoved != null)
				onFirstTouchMoved(args);
		}
		else if (onFirstTouchEnded != null)
		{
			onFirstTouchEnded(args);
		}
	}
}
