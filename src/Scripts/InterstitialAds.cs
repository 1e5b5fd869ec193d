/*
 * On Start, asks PluginManager to show an interstitial ad. If ShowAd fails, it clears the reward
 * hook, raises OnFailed and destroys itself, so listeners must subscribe before Start. Otherwise
 * the plugin's reward callback raises OnReward with isSkipped false. The ad-removed event destroys
 * the object, and OnDestroy then unsubscribes from that event.
 */
using System;
using UnityEngine;

/// <summary>
/// 插屏广告解锁：广告看完关闭后发出OnReward，没有广告时发出OnFailed
/// </summary>
public class InterstitialAds : MonoBehaviour
{
	public string itemName = "unlock";
	public int amount = 1;

	public event Action<string, int, bool> OnReward;	//(itemName, amount, isSkipped)
	public event Action<AdType> OnFailed;

	void Start()
	{
		PluginManager.Instance.OnAdsWillRemoveHandler += OnAdsRemove;
		PluginManager.Instance.OnInterstitialRewardAction = OnAdsReward;
		if (!PluginManager.Instance.adsPlugin.ShowAd((int)AdType.ADTYPE_INTERSTITIAL))
		{
			PluginManager.Instance.OnInterstitialRewardAction = null;
			if (OnFailed != null)
				OnFailed(AdType.ADTYPE_INTERSTITIAL);
			Destroy(gameObject);
		}
	}

	void OnAdsReward()
	{
		if (OnReward != null)
			OnReward(itemName, amount, false);
	}

	//广告关闭（点掉的广告没有奖励）
	void OnAdsRemove(AdType type)
	{
		Destroy(gameObject);
	}

	void OnDestroy()
	{
		PluginManager.Instance.OnAdsWillRemoveHandler -= OnAdsRemove;
	}
}
