/*
 * Runs a page's ordered steps. Start finds the HUD and the root GameLayer, shows the Home button,
 * hides every step and shows the one at m_curIndex. Steps ask to move with NextStep or GoBack.
 * Both run ChangeStep as a coroutine, which waits, drops the request if the asking step is no
 * longer current, then ends and hides that step and shows the target.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 场景页面管理：HUD、游戏层，以及制作页的步骤（层）顺序
/// </summary>
public class GamePageManager : MonoBehaviour
{
	public List<BaseLayer> m_layers = new List<BaseLayer>();	//按顺序的步骤
	public int m_curIndex = 0;	//当前步骤

	protected bool m_showHomeBtn = true;
	protected GameUIManager m_gameUI;
	protected GameObject m_gameLayer;

	protected virtual void Start()
	{
		m_gameUI = FindObjectOfType<GameUIManager>();
		m_gameLayer = GameObject.Find("/GameLayer");
		if (m_gameUI != null && m_showHomeBtn)
			m_gameUI.ShowButton(GameUIManager.sHome, true);

		foreach (BaseLayer layer in m_layers)
			layer.gameObject.SetActive(false);
		if (m_curIndex < m_layers.Count)
			ShowLayer(m_curIndex);
	}

	protected virtual void OnDestroy()
	{
	}

	public BaseLayer curLayer
	{
		get { return m_curIndex < m_layers.Count ? m_layers[m_curIndex] : null; }
	}

	void ShowLayer(int index)
	{
		m_curIndex = index;
		BaseLayer layer = m_layers[index];
		layer.Attach(this);
		layer.gameObject.SetActive(true);
		// A step that has not begun gets OnStart from its own Start once it is active; calling
		// Begin as well would run OnStart twice.
		if (layer.m_began)
			layer.Begin();
	}

	internal void NextStep(BaseLayer from, float delay, int index)
	{
		StartCoroutine(ChangeStep(from, delay, index < 0 ? m_layers.IndexOf(from) + 1 : index));
	}

	internal void GoBack(BaseLayer from)
	{
		StartCoroutine(ChangeStep(from, 0, m_layers.IndexOf(from) - 1));
	}

	IEnumerator ChangeStep(BaseLayer from, float delay, int index)
	{
		if (delay > 0)
			yield return new WaitForSeconds(delay);
		// Drops requests from a step that has already moved on: if step 1 asks twice, the second
		// request finds step 2 current and stops.
		if (curLayer != from)
			yield break;
		if (index < 0 || index >= m_layers.Count)
		{
			Debug.LogError("No step " + index + " on this page");
			yield break;
		}
		from.End();
		from.gameObject.SetActive(false);
		ShowLayer(index);
	}
}
