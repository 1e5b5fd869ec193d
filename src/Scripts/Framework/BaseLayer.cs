/*
 * One step of a page run by GamePageManager. Start ties the step to the page and the HUD, marks it
 * begun and runs OnStart once; later activations by the page call Begin, which runs OnStart again,
 * and leaving calls End and so OnEnd. A step moves on only by asking the page through OnNextStep
 * or GoBack.
 */
using UnityEngine;

/// <summary>
/// 制作页的一个步骤（层）：第一次到达时Start，每次成为当前步骤时OnStart，离开时OnEnd
/// </summary>
public class BaseLayer : MonoBehaviour
{
	protected GameUIManager m_gameUI;
	protected Component m_sceneManager;

	internal bool m_began;

	protected virtual void Start()
	{
		Attach(FindObjectOfType<GamePageManager>());
		m_began = true;
		OnStart();
	}

	internal void Attach(GamePageManager page)
	{
		if (m_sceneManager == null)
			m_sceneManager = page;
		if (m_gameUI == null)
			m_gameUI = FindObjectOfType<GameUIManager>();
	}

	protected virtual void OnStart()
	{
	}

	protected virtual void OnEnd()
	{
	}

	internal void Begin()
	{
		OnStart();
	}

	internal void End()
	{
		OnEnd();
	}

	/// <summary>
	/// delay秒后进入下一步；index >= 0 跳到该步骤
	/// </summary>
	protected void OnNextStep(float delay = 0f, int index = -1)
	{
		Page.NextStep(this, delay, index);
	}

	/// <summary>
	/// 回到上一步
	/// </summary>
	protected void GoBack()
	{
		Page.GoBack(this);
	}

	GamePageManager Page
	{
		get { return (m_sceneManager as GamePageManager) ?? FindObjectOfType<GamePageManager>(); }
	}
}
