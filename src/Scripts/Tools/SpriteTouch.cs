/*
 * Relays mouse input on this object's collider: a press passes the object to onDownCallback, and a
 * release still over it fires onClick.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// 点击世界里的图片（需要碰撞体）；enabled为false时不响应
/// </summary>
public class SpriteTouch : MonoBehaviour
{
	public UnityEvent onClick = new UnityEvent();	//点击，场景里设置（PourFlavor、OnSieveClick…）

	/// <summary>
	/// 按下
	/// </summary>
	public Action<GameObject> onDownCallback;

	void OnMouseDown()
	{
		if (!enabled)
			return;
		if (onDownCallback != null)
			onDownCallback(gameObject);
	}

	void OnMouseUpAsButton()
	{
		if (!enabled)
			return;
		onClick.Invoke();
	}
}
