/*
 * After a brief delay, loads whatever scene name was left in the static m_nextScene, replacing the
 * current scene.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using DG.Tweening;

public class TransitionSceneManager : MonoBehaviour 
{	
	public float m_duration = 1f;

	public GameObject m_bgSprite;

	public static string m_nextScene;

	// Use this for initialization
	void Start () 
	{	
		StartCoroutine("GoNext");
	}
	
	// Update is called once per frame
	void Update () 
	{
		
	}

	IEnumerator GoNext()
	{
		yield return new WaitForSeconds(0.01f);
		// If no scene name was set, nothing loads and this scene stays.
		if(!String.IsNullOrEmpty(m_nextScene))
		{
			SceneManager.LoadSceneAsync(m_nextScene, LoadSceneMode.Single);
		}
	}
}
