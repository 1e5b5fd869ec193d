/*
 * The final serving step: on start it listens to HUD clicks and shows the food saved in
 * GameDatas.m_serveFood along with the Next button. Next goes to ChooseScene, and leaving the step
 * stops the listening.
 */
using UnityEngine;

/// <summary>
/// 上菜：展示Serve时保存的食物（GameDatas.m_serveFood），Next回到选择页
/// </summary>
public class ServeLayer : BaseLayer
{
	protected override void OnStart()
	{
		m_gameUI.onClick += OnGameUIClick;
		GameDatas.Instance.m_serveFood.SetActive(true);
		m_gameUI.ShowButton(GameUIManager.sNext, true);
	}

	protected override void OnEnd()
	{
		m_gameUI.onClick -= OnGameUIClick;
	}

	void OnGameUIClick(GameObject go)
	{
		if (go.name == GameUIManager.sNext)
			MySceneManager.Instance.ReplaceScene("ChooseScene");
	}
}
