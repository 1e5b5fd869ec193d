/*
 * Lazily created singleton holding a list of open popup transforms without duplicates. Both add
 * and remove also drop entries whose objects have been destroyed, since those compare equal to
 * null in Unity.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 打开着的弹窗列表
/// </summary>
public class PopUpManager
{
	private static PopUpManager _instance;

	public static PopUpManager Instance
	{
		get
		{
			if (_instance == null)
				_instance = new PopUpManager();
			return _instance;
		}
	}

	private List<Transform> m_views = new List<Transform>();

	public void addView(Transform view)
	{
		m_views.RemoveAll(v => v == null);
		if (!m_views.Contains(view))
			m_views.Add(view);
	}

	public void removeView(Transform view)
	{
		m_views.Remove(view);
		m_views.RemoveAll(v => v == null);
	}
}
