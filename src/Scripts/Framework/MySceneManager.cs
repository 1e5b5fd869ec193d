/*
 * Changes scenes through a transition scene. ReplaceScene waits delay seconds, stores the target
 * in TransitionSceneManager.m_nextScene and loads TransitionScene in place of the open scenes. The
 * object is made on first use and kept across loads, so later calls reach the same instance.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// 场景切换：先进入过渡场景，由TransitionSceneManager加载目标场景
/// </summary>
public class MySceneManager : MonoBehaviour
{
	public const string TransitionScene = "TransitionScene";	//过渡场景

	private static MySceneManager _instance;

	public static MySceneManager Instance
	{
		get
		{
			if (_instance == null)
			{
				GameObject obj = new GameObject("[MySceneManager]");
				_instance = obj.AddComponent<MySceneManager>();
				DontDestroyOnLoad(obj);
			}
			return _instance;
		}
	}

	/// <summary>
	/// delay秒后切换到sceneName（flag: 调用处都传false，含义不明）
	/// </summary>
	public void ReplaceScene(string sceneName, float delay = 0f, bool flag = true)
	{
		StartCoroutine(GoScene(sceneName, delay));
	}

	IEnumerator GoScene(string sceneName, float delay)
	{
		if (delay > 0)
			yield return new WaitForSeconds(delay);
		TransitionSceneManager.m_nextScene = sceneName;
		SceneManager.LoadSceneAsync(TransitionScene, LoadSceneMode.Single);
	}

	public void UnloadScene(string sceneName)
	{
		SceneManager.UnloadSceneAsync(sceneName);
	}
}
