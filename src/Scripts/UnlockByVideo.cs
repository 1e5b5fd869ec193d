/*
 * Runs an unlock popup with close, shop, watch-video and full-version buttons. Start wires the
 * button presses, picks packageBtn by the static packageBtnName, plays the show effect and
 * registers with PopUpManager; OnDestroy unregisters it. Watching a rewarded ad raises
 * unlockAction(true) unless the ad was skipped, and the popup destroys itself either way.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;

public class UnlockByVideo : PurchaseController
{
	public const string CharacterBtn = "btn_character";

	public const string DecorationBtn = "btn_decoration";

	public const string LevelBtn = "btn_level";

	public Transform closeBtn;

	public Transform shopBtn;

	public Transform videoBtn;

	public Transform fullVersionBtn;

	public Transform packageBtn;

	/// <summary>
	/// Set before the popup starts. Each of the three button constants selects a child under
	/// "GameObject", and any other value leaves packageBtn null.
	/// </summary>
	public static string packageBtnName;

	private ViewEffect m_viewEffect;

	private bool m_clickEnable = true;

	/// <summary>
	/// Subscribers receive true only after an unskipped ad; nothing is raised on close or skip.
	/// </summary>
	public event Action<bool> unlockAction;

	private void Start()
	{
		if (closeBtn != null)
		{
			EventTriggerListener.Get(closeBtn.gameObject).OnDown += delegate
			{
				OnClickClose();
			};
		}
		if (shopBtn != null)
		{
			EventTriggerListener.Get(shopBtn.gameObject).OnDown += delegate
			{
				OnClikGoShop();
			};
		}
		if (videoBtn != null)
		{
			EventTriggerListener.Get(videoBtn.gameObject).OnDown += delegate
			{
				OnClikWatchVideo();
			};
		}
		if (fullVersionBtn != null)
		{
			EventTriggerListener.Get(fullVersionBtn.gameObject).OnDown += delegate
			{
				BuyAll();
			};
		}
		if (packageBtn != null)
		{
			packageBtn = null;
		}
		switch (packageBtnName)
		{
		case "btn_character":
			packageBtn = base.transform.Find("GameObject/btn_character");
			break;
		case "btn_level":
			packageBtn = base.transform.Find("GameObject/btn_level");
			break;
		case "btn_decoration":
			packageBtn = base.transform.Find("GameObject/btn_decoration");
			break;
		}
		m_viewEffect = GetComponent<ViewEffect>();
		m_viewEffect.delayShow(0.1f);
		onOpen();
		PopUpManager.Instance.addView(base.transform);
		StartCoroutine(showEffects());
	}

	/// <summary>
	/// Child scale effects appear 0.5 s after the popup starts.
	/// </summary>
	private IEnumerator showEffects()
	{
		yield return new WaitForSeconds(0.5f);
		Effect[] effects = base.transform.GetComponentsInChildren<ScaleEffect>();
		foreach (Effect effect in effects)
		{
			effect.show();
		}
	}

	private void OnDestroy()
	{
		PopUpManager.Instance.removeView(base.transform);
	}

	/// <summary>
	/// m_clickEnable lets the close animation start only once, while the base close logic runs on
	/// every press.
	/// </summary>
	protected override void OnClickClose()
	{
		base.OnClickClose();
		if (m_clickEnable)
		{
			m_clickEnable = false;
			onClose();
			m_viewEffect.disAppear(true);
		}
	}

	public void OnClikWatchVideo()
	{
		// Expects a RewardAds prefab under Resources and a root object named Canvas. Without the
		// prefab the press does nothing.
		RectTransform rect = Resources.Load<RectTransform>("RewardAds");
		if ((bool)rect)
		{
			Transform transform= UnityEngine.Object.Instantiate(rect);
			RewardAds component = transform.GetComponent<RewardAds>();
			component.OnReward += OnReward;

			transform.SetParent(GameObject.Find("/Canvas").transform, false);
		}
	}

	public void OnClikGoShop()
	{
		ShopPopUpController.ShowShop(GameObject.Find("/Canvas").transform);
		Destroy(base.gameObject);
	}

	private void OnReward(string itemName, int amount, bool isSkipped)
	{
		// Music returns to full volume and the unlock sound plays whether or not the ad was
		// skipped.
		AudioManager.Instance.bgMusicVolume = 1f;
		AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_Unlock, 1f, 0.1f);
		if (!isSkipped && this.unlockAction != null)
		{
			this.unlockAction(true);
		}
		Destroy(base.gameObject);
	}
}
