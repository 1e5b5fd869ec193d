/*
 * Keeps one transparent full-screen Image under /Canvas that catches clicks, held in a static
 * field. Repeated Show calls reuse the layer and only bring it to the front. Show(pause, onShown)
 * also freezes time and audio, and Remove undoes that pause and destroys the layer.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 全屏遮挡层：广告或内购进行时挡住点击
/// </summary>
public class BlockLayer
{
	private static GameObject m_layer;
	private static bool m_paused;

	public static void Show()
	{
		if (m_layer == null)
		{
			m_layer = new GameObject("BlockLayer");
			GameObject canvas = GameObject.Find("/Canvas");
			if (canvas != null)
				m_layer.transform.SetParent(canvas.transform, false);
			// The layer is sized in screen pixels. If no /Canvas is found, the layer stays at the
			// scene root.
			m_layer.AddComponent<RectTransform>().sizeDelta = new Vector2(Screen.width, Screen.height);
			m_layer.AddComponent<Image>().color = new Color(0, 0, 0, 0);
		}
		m_layer.transform.SetAsLastSibling();
	}

	//pause: 暂停游戏和声音，Remove时恢复
	public static void Show(bool pause, Action onShown)
	{
		Show();
		if (pause)
		{
			Time.timeScale = 0;
			AudioListener.pause = true;
			m_paused = true;
		}
		if (onShown != null)
			onShown();
	}

	public static void Remove(bool flag)
	{
		// The flag is ignored, so this always destroys the layer at once.
		Remove(0f);
	}

	public static void Remove(float delay)
	{
		if (m_paused)
		{
			Time.timeScale = 1;
			AudioListener.pause = false;
			m_paused = false;
		}
		if (m_layer != null)
			UnityEngine.Object.Destroy(m_layer, delay);
		// The field is cleared even when the destroy is delayed, so a Show during the delay builds
		// a new layer.
		m_layer = null;
	}
}
