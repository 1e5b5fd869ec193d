/*
 * A loading screen built from the prefab at PrefabPath. Create instantiates it and sets the target
 * scene, and the Start coroutine waits nextDelay seconds and then loads that scene in place of all
 * open scenes.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// 加载页：显示nextDelay秒后进入nextScene
/// </summary>
public class Loading : MonoBehaviour
{
	public const string PrefabPath = "soltevan/Prefab/Loading";

	public string nextScene;
	public float nextDelay;

	public static Loading Create(string sceneName, int style)
	{
		GameObject obj = Instantiate(Resources.Load(PrefabPath) as GameObject);
		obj.name = "Loading";
		Loading loading = obj.GetComponent<Loading>();
		loading.nextScene = sceneName;
		return loading;
	}

	IEnumerator Start()
	{
		yield return new WaitForSeconds(nextDelay);
		SceneManager.LoadSceneAsync(nextScene, LoadSceneMode.Single);
	}
}
