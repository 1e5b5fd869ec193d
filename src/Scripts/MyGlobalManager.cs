/*
 * Keeps one persistent manager object that applies frame rate and multi-touch settings and
 * coordinates interstitial ads through PluginManager. Instance creates the object on demand, and
 * Awake destroys any later copy. Start subscribes to ad show and remove events, which keep a count
 * of open interstitials. Update lets a tap close them once a countdown runs out. Returning to the
 * foreground and ShowInterstitialAds both request an interstitial behind a BlockLayer when the
 * scene index and ad-removal flags allow it.
 */
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;

public class MyGlobalManager : MonoBehaviour
{
	private static MyGlobalManager m_instance;
	
	public int frameRate = 60;
	public bool multiTouchEnabled;

	public UnityEvent onAppResume;

	public static MyGlobalManager Instance
	{
		get
		{
			if( m_instance == null )
			{
				GameObject go = new GameObject("[GlobalManager]");
				// AddComponent runs Awake at once, which sets m_instance, so later calls return
				// this same component.
				return go.AddComponent<MyGlobalManager>();
			}
			return m_instance;
		}
	}

	void Awake ()
	{
		// The first instance wins, so only its inspector values for frameRate and
		// multiTouchEnabled are applied.
		if ( m_instance ) 
		{
			Destroy (gameObject);
			return;
		}

		name = "[GlobalManager]";
		m_instance = this;
		DontDestroyOnLoad(gameObject);

		// 设置全局参数
		Application.targetFrameRate = frameRate;
		Input.multiTouchEnabled = multiTouchEnabled;
	}

	void Start()
	{
		PluginManager.Instance.OnAdsWillRemoveHandler += OnAdsRemoveHandler;
		PluginManager.Instance.OnAdsShowHandler += OnAdsShowHandler;
	}

	private void OnApplicationWillEnterForeground()
	{
		if (onAppResume != null)
		{
			onAppResume.Invoke();
		}
		if (!PluginManager.Instance.IsAdRemovedByIAP)
		{
			// This is the same as buildIndex >= showBannerSceneIdx; with a value of 2, scenes 2
			// and up qualify.
			if (SceneManager.GetActiveScene().buildIndex > PluginManager.Instance.showBannerSceneIdx - 1
				&& !PluginManager.Instance.isIap && !PluginManager.Instance.CheckScreenAdIsShowed())
			{
				Debug.Log("OnApplicationWillEnterForeground: will show interstitial.");
				BlockLayer.Show(true, () =>
				{
					// If the ad fails to show, time scale is restored and the block layer removed
					// so the game does not stay blocked.
					if (!PluginManager.Instance.adsPlugin.ShowAd((int)AdType.ADTYPE_INTERSTITIAL))
					{
						Time.timeScale = 1.0f;
						BlockLayer.Remove(false);
					}
				});
			}
			else
			{
				RemoveNativeBlack();
			}
		}
		else
		{
			RemoveNativeBlack();
		}
	}

	int _ads;
	float _canClickTime;
	void OnAdsShowHandler(AdType type)
	{
		if (type == AdType.ADTYPE_INTERSTITIAL || type == AdType.ADTYPE_INTERSTITIAL_VIDEO)
		{
			_ads++;
			// Update subtracts 0.01 per frame, so 3 lasts 300 frames, about 5 seconds at 60 fps.
			_canClickTime = 3;
			print("Ads>>" + _ads);
		}
	}

	public void ShowInterstitialAds(bool isBlack = false)
	{
		if (!PluginManager.Instance.IsAdRemovedByIAP)
		{
			if (SceneManager.GetActiveScene().buildIndex > PluginManager.Instance.showBannerSceneIdx - 1
				&& !PluginManager.Instance.isIap && !PluginManager.Instance.CheckScreenAdIsShowed())
			{
				BlockLayer.Show(true, () =>
				{
					if (!PluginManager.Instance.adsPlugin.ShowAd((int)AdType.ADTYPE_INTERSTITIAL))
					{
						Time.timeScale = 1.0f;
						BlockLayer.Remove(false);
					}
				});
			}
		}
	}

	void OnAdsRemoveHandler(AdType type)
	{
		if (type == AdType.ADTYPE_INTERSTITIAL || type == AdType.ADTYPE_INTERSTITIAL_VIDEO)
		{
			_ads--;
			print("Ads>>" + _ads);
			Time.timeScale = 1.0f;
			BlockLayer.Remove(false);
			RemoveNativeBlack();
		}
	}

	void Update()
	{
		_canClickTime -= 0.01f;
		if (_canClickTime < 0)
		{
			if (_ads > 0 && Input.GetMouseButtonDown(0))
			{
				print("Ads>> click");
				PluginManager.Instance.OnInterstitialRewardAction = null;
				PluginManager.Instance.SendMessage("OnAdsCollapsed", "{\"ad_type\":\"2722\"}");
				// The counter is reset to zero however many ads were counted.
				_ads = 0;
				Time.timeScale = 1.0f;
				AudioListener.pause = false;
			}	
		}
	}

	public void SendEnterGame()
	{
		// On other platforms this call does nothing.
		if (Application.platform == RuntimePlatform.Android)
		{
			using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
			{
				using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
				{
					jo.Call("sendEnterGame");
				}
			}
		}
	}


	public void RemoveNativeBlack()
	{
	}
}
