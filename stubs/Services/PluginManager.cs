// Stands in for the native ads and in-app purchase bridge (PluginManager of the ads/billing SDKs): it records what
// is asked and shows ads only where the SDK would; no purchase or restore succeeds unless a test gives the store's answer.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;

public enum AdType
{
	ADTYPE_INTERSTITIAL = 2722,
	ADTYPE_INTERSTITIAL_VIDEO
}

public static class AdsType
{
	public const int INTERSTITIALBACK_END = 2730;
}

public class AdsPlugin
{
	/// <summary>Every ad asked for, in order.</summary>
	public readonly List<int> askedAds = new List<int>();
	readonly PluginManager m_manager;

	public AdsPlugin(PluginManager manager) { m_manager = manager; }

	/// <summary>Shows a full-screen ad; false when none is shown (scene before showBannerSceneIdx, or ads removed).</summary>
	public bool ShowAd(int adType)
	{
		askedAds.Add(adType);
		if (SceneManager.GetActiveScene().buildIndex < m_manager.showBannerSceneIdx || m_manager.IsAdRemovedByIAP)
			return false;
		m_manager.OpenAd(Enum.IsDefined(typeof(AdType), adType) ? (AdType)adType : AdType.ADTYPE_INTERSTITIAL);
		return true;
	}
}

public class PluginManager : MonoBehaviour
{
	const string AdRemovedKey = "IsAdRemovedByIAP";
	static PluginManager s_instance;

	public static PluginManager Instance
	{
		get
		{
			if (s_instance == null)
			{
				GameObject go = new GameObject("[PluginManager]");
				s_instance = go.AddComponent<PluginManager>();
				DontDestroyOnLoad(go);
			}
			return s_instance;
		}
	}

	/// <summary>First build index where ads are shown.</summary>
	public int showBannerSceneIdx = 1;
	public Action OnInterstitialRewardAction;

	public event Action<AdType> OnAdsShowHandler;
	public event Action<AdType> OnAdsWillRemoveHandler;
	public event Action<string> OnPurchaseSuccessEvent;
	public event Action<string[]> OnRestoreQuerySuccessEvent;
	public event Action<string> OnRestoreSuccessEvent;
	public event Action OnStartIapEvent;
	public event Action OnEndIapEvent;

	/// <summary>Products asked for with PurchaseById, in order.</summary>
	public readonly List<string> purchaseRequests = new List<string>();
	public int restoreRequests;

	AdsPlugin m_adsPlugin;
	AdType? m_openAd;
	bool m_restoring;

	public AdsPlugin adsPlugin { get { return m_adsPlugin ?? (m_adsPlugin = new AdsPlugin(this)); } }

	public bool IsAdRemovedByIAP
	{
		get { return PlayerPrefs.GetInt(AdRemovedKey, 0) == 1; }
		set { PlayerPrefs.SetInt(AdRemovedKey, value ? 1 : 0); PlayerPrefs.Save(); }
	}

	/// <summary>A purchase or restore request is waiting for the store.</summary>
	public bool isIap { get; private set; }

	/// <summary>A full-screen ad is showing.</summary>
	public bool CheckScreenAdIsShowed() { return m_openAd.HasValue; }

	internal void OpenAd(AdType type)
	{
		m_openAd = type;
		if (OnAdsShowHandler != null) OnAdsShowHandler(type);
	}

	/// <summary>The SDK's message that the ad was closed, e.g. {"ad_type":"2722"}.</summary>
	public void OnAdsCollapsed(string json)
	{
		if (!m_openAd.HasValue) return;
		AdType type = m_openAd.Value;
		Match m = Regex.Match(json ?? "", "\"ad_type\"\\s*:\\s*\"?(\\d+)");
		if (m.Success && Enum.IsDefined(typeof(AdType), int.Parse(m.Groups[1].Value))) type = (AdType)int.Parse(m.Groups[1].Value);
		m_openAd = null;
		Action reward = OnInterstitialRewardAction;
		OnInterstitialRewardAction = null;
		if (OnAdsWillRemoveHandler != null) OnAdsWillRemoveHandler(type);
		if (reward != null) reward();
	}

	public void PurchaseById(string productId)
	{
		purchaseRequests.Add(productId);
		BeginRequest(false);
	}

	public void RestoreAllPurchases()
	{
		restoreRequests++;
		BeginRequest(true);
	}

	void BeginRequest(bool restore)
	{
		isIap = true;
		m_restoring = restore;
		if (OnStartIapEvent != null) OnStartIapEvent();
	}

	/// <summary>Test only: the store's answer to the last purchase request; only paid == true grants the product.</summary>
	public void StoreAnswerPurchase(bool paid)
	{
		if (!isIap || m_restoring) throw new InvalidOperationException("no purchase is waiting for the store");
		isIap = false;
		if (paid && OnPurchaseSuccessEvent != null) OnPurchaseSuccessEvent(purchaseRequests[purchaseRequests.Count - 1]);
		if (OnEndIapEvent != null) OnEndIapEvent();
	}

	/// <summary>Test only: the store's answer to the restore request: the products the player owns (none = nothing restored).</summary>
	public void StoreAnswerRestore(params string[] ownedIds)
	{
		if (!isIap || !m_restoring) throw new InvalidOperationException("no restore is waiting for the store");
		isIap = false;
		if (ownedIds.Length > 0)
		{
			if (OnRestoreQuerySuccessEvent != null) OnRestoreQuerySuccessEvent(ownedIds);
			foreach (string id in ownedIds)
				if (OnRestoreSuccessEvent != null) OnRestoreSuccessEvent(id);
		}
		if (OnEndIapEvent != null) OnEndIapEvent();
	}
}
