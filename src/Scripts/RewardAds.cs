/*
 * Mutes the background music from Start until OnVideoEnd. OnVideoEnd restores the saved volume,
 * passes isSkipped to the OnReward listeners once, clears them and destroys the object.
 */
using System;
using UnityEngine;

/// <summary>
/// 激励视频层：创建时播放视频（背景音乐静音），视频SDK回调OnVideoEnd后发出OnReward
/// </summary>
public class RewardAds : MonoBehaviour
{
	public string itemName = "unlock";
	public int amount = 1;

	public event Action<string, int, bool> OnReward;	//(itemName, amount, isSkipped)

	private float m_bgVolume = 1;

	void Start()
	{
		m_bgVolume = AudioManager.Instance.bgMusicVolume;
		AudioManager.Instance.bgMusicVolume = 0;
	}

	//视频结束，isSkipped: 没有看完
	public void OnVideoEnd(bool isSkipped)
	{
		AudioManager.Instance.bgMusicVolume = m_bgVolume;
		if (OnReward != null)
			OnReward(itemName, amount, isSkipped);
		OnReward = null;
		Destroy(gameObject);
	}
}
