// The shop, locked items and unlocking.
using System;
using UnityEngine;
using Xunit;

/// <summary>
/// Every test begins with Host.Reset(), so PlayerPrefs values, plugin flags and scenes from an
/// earlier test cannot change the result.
/// </summary>
public class ShopTests
{
	[Fact]
	public void ShopBuy_AsksTheStoreBehindTheBlockerAndUnpaidUnlocksNothing()
	{
		Host.Reset();
		GameScenes.Open("HomeScene");
		// The 4.5 s wait matters because the home buttons are still inactive at 3.8 s and active
		// by 4.3 s (see StartTests), so an earlier click would reach an inactive button.
		Host.Run(4.5f);
		Host.Click(GameScenes.Button(GameUIManager.sHomeShop));
		ShopLayer shop = UnityEngine.Object.FindObjectOfType<ShopLayer>();
		Assert.Equal("Canvas", shop.transform.parent.name);
		Host.Click(shop.m_foodPack);
		// One click should record exactly one purchase request, for the food product id, while the
		// block layer under Canvas covers the screen until the store answers.
		Assert.Equal(new[] { AppConfigs.Iapid_food }, PluginManager.Instance.purchaseRequests);
		Assert.NotNull(GameObject.Find("/Canvas/BlockLayer"));
		// An unpaid answer should remove the blocker within 2.1 s, keep food locked and leave the
		// shop open.
		PluginManager.Instance.StoreAnswerPurchase(false);
		Host.Run(2.1f);
		Assert.Null(GameObject.Find("/Canvas/BlockLayer"));
		Assert.False(UnlockManager.instance.isFoodUnlocked);
		// Unity's overloaded == treats a destroyed object as null, so this checks that the shop
		// was not destroyed.
		Assert.True(shop != null);
	}

	[Fact]
	public void StorePurchase_UnlocksItsPackAndRemovesOpenLocks()
	{
		Host.Reset();
		GameScenes.Open("GummyCandyMakeScene");
		RewardManager bar = GameScenes.LockedBar();
		// With the default bar, odd indices are locked, so index 1 carries a LockIcon here.
		LockIcon icon = GameScenes.LockOn(bar.m_utils[1]);
		ShopPopUpController.ShowShop(GameObject.Find("/Canvas").transform);
		// One step lets ShowShop build the layer before it is searched for.
		Host.Step();
		ShopLayer shop = UnityEngine.Object.FindObjectOfType<ShopLayer>();
		Host.Click(shop.m_fullPack);
		// A paid full pack should set every unlock flag and the ad-removal flag, clear the lock on
		// an icon that is already open and destroy the shop.
		PluginManager.Instance.StoreAnswerPurchase(true);
		Host.Run(0.5f);
		Assert.True(UnlockManager.instance.isAllUnlocked);
		Assert.True(PluginManager.Instance.IsAdRemovedByIAP);
		Assert.False(icon.isLocked);
		Assert.Null(icon.lockImg);
		Assert.True(shop == null);
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void RewardManager_LocksEveryOtherItemUnlessThePackIsOwned(bool owned)
	{
		Host.Reset();
		if (owned)
			UnlockManager.instance.setDecorationUnlocked(true);
		GameScenes.Open("GummyCandyMakeScene");
		RewardManager bar = GameScenes.LockedBar();
		// With owned false, items 1 and 3 are locked and 0, 2 and 4 are not; with owned true, none
		// of the five is locked.
		for (int i = 0; i < 5; i++)
			Assert.Equal(!owned && i % 2 == 1, GameScenes.LockOn(bar.m_utils[i]) != null);
		// Requeset returns false for an unlocked item and true only when it starts an unlock, so
		// index 1 answers !owned.
		Assert.False(bar.Requeset(bar.m_utils[2]));
		Assert.Equal(!owned, bar.Requeset(bar.m_utils[1]));
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void VideoUnlock_OnlyAVideoWatchedToTheEndUnlocks(bool skipped)
	{
		Host.Reset();
		GameScenes.Open("GummyCandyMakeScene");
		RewardManager bar = GameScenes.LockedBar();
		LockIcon icon = GameScenes.LockOn(bar.m_utils[1]);
		Assert.True(bar.Requeset(bar.m_utils[1]));
		Host.Step();
		// skipped true means the video was not watched to the end, so the icon, its lock image and
		// the UnlockManager record all stay locked.
		UnityEngine.Object.FindObjectOfType<RewardAds>().OnVideoEnd(skipped);
		Host.Step();
		Assert.Equal(skipped, icon.isLocked);
		Assert.Equal(skipped, icon.lockImg != null);
		Assert.Equal(skipped, UnlockManager.instance.Islocked(UnlockManager.UnlockContent.None, UnlockManager.UnLockType.UnLockVideo, UnlockManager.UnLockTime.UnLockInTime, "gummy_flavor1"));
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void InterstitialUnlock_AnAdShownAndClosedUnlocksNoAdLeavesItLocked(bool noAd)
	{
		Host.Reset();
		// The interstitial is asked for in both cases, but it is reported as shown only when ads
		// are not removed.
		PluginManager.Instance.IsAdRemovedByIAP = noAd;
		GameScenes.Open("GummyCandyMakeScene");
		RewardManager bar = GameScenes.LockedBar(ads: RewardManager.AdsType.InterstitialAds);
		LockIcon icon = GameScenes.LockOn(bar.m_utils[1]);
		Assert.Equal(UnlockManager.UnLockType.UnLockInterstitial, icon.unlockType);
		Assert.True(bar.Requeset(bar.m_utils[1]));
		Host.Step();
		Assert.Equal(new[] { (int)AdType.ADTYPE_INTERSTITIAL }, PluginManager.Instance.adsPlugin.askedAds);
		Assert.Equal(!noAd, PluginManager.Instance.CheckScreenAdIsShowed());
		// The collapse callback should destroy the InterstitialAds object, and it unlocks the item
		// only when an ad was actually shown.
		PluginManager.Instance.OnAdsCollapsed("{\"ad_type\":\"2722\"}");
		Host.Step();
		Assert.Null(UnityEngine.Object.FindObjectOfType<InterstitialAds>());
		Assert.Equal(noAd, icon.isLocked);
		Assert.Equal(noAd, icon.lockImg != null);
	}

	[Fact]
	public void MiniShopUnlock_UnpaidStaysLockedAPurchaseTheStoreReportsUnlocks()
	{
		Host.Reset();
		GameScenes.Open("GummyCandyMakeScene");
		// an item whose scene holds a mini-shop lock
		GameObject item = MakeScenes.Child("Item1", GameObject.Find("/GameLayer").transform);
		var icon = MakeScenes.Child("rewardIcon", item.transform).AddComponent<LockIcon>();
		icon.unlockType = UnlockManager.UnLockType.FreeUnlock;
		icon.unlockContent = UnlockManager.UnlockContent.UnlockDecoration;
		icon.id = "gummy_module1";
		icon.isLocked = true;
		icon.lockSprite = Resources.Load<Sprite>("soltevan/Texture/lock");
		Host.Step();
		// On the first pass the store refuses and the shop is closed by hand, so the item stays
		// locked; on the second pass it pays and the shop closes itself, so the item unlocks. Each
		// pass asks the store once, which gives two requests in total.
		for (int i = 0; i < 2; i++)
		{
			Assert.True(icon.Requeset());
			Host.Step();
			MiniShopLayer shop = UnityEngine.Object.FindObjectOfType<MiniShopLayer>();
			Assert.Equal("Canvas", shop.transform.parent.name);
			Host.Click(shop.m_buyBtn);
			PluginManager.Instance.StoreAnswerPurchase(i == 1);
			if (i == 0)
				Host.Click(shop.m_closeBtn);
			Host.Step();
			Assert.True(shop == null);
			Assert.Equal(i == 0, icon.isLocked);
			Assert.Equal(i == 0, icon.lockImg != null);
		}
		Assert.Equal(new[] { AppConfigs.Iapid_decoration, AppConfigs.Iapid_decoration }, PluginManager.Instance.purchaseRequests);
		Assert.True(UnlockManager.instance.isDecorationUnlocked);
	}

	[Fact]
	public void UnlockFor24h_IsLockedAgainAfter24h()
	{
		Host.Reset();
		// Both values are timestamps in ticks: flavor1 was unlocked 23 h ago and flavor3 was
		// unlocked 25 h ago.
		PlayerPrefs.SetString("gummy_flavor1", DateTime.Now.AddHours(-23).Ticks.ToString());
		PlayerPrefs.SetString("gummy_flavor3", DateTime.Now.AddHours(-25).Ticks.ToString());
		GameScenes.Open("GummyCandyMakeScene");
		RewardManager bar = GameScenes.LockedBar();
		// At 23 h the unlock still lasts, so there is no lock; at 25 h it has run out, so the item
		// is locked again.
		Assert.Null(GameScenes.LockOn(bar.m_utils[1]));
		Assert.NotNull(GameScenes.LockOn(bar.m_utils[3]));
	}

	[Fact]
	public void UnlockByVideoPopup_AWatchedVideoUnlocksAndClosesIt()
	{
		Host.Reset();
		GameScenes.Open("GummyCandyMakeScene");
		GameObject go = GameScenes.Ui("UnlockByVideo", GameObject.Find("/Canvas").transform);
		go.AddComponent<ViewEffect>();
		UnlockByVideo popup = go.AddComponent<UnlockByVideo>();
		popup.videoBtn = GameScenes.Ui("Video", go.transform).transform;
		bool unlocked = false;
		popup.unlockAction += ok => unlocked = ok;
		Host.Run(1f);
		Host.Click(popup.videoBtn.gameObject);
		// false means the video was not skipped, so the popup reports success through unlockAction
		// and then destroys itself.
		UnityEngine.Object.FindObjectOfType<RewardAds>().OnVideoEnd(false);
		Host.Step();
		Assert.True(unlocked);
		Assert.True(popup == null);
		Assert.Equal(1f, AudioManager.Instance.bgMusicVolume);
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void Foreground_ShowsAnInterstitialBehindTheBlockerWhereAdsAreAllowed(bool adRemoved)
	{
		Host.Reset();
		PluginManager.Instance.IsAdRemovedByIAP = adRemoved;
		GameScenes.Open("ChooseScene");
		MyGlobalManager global = MyGlobalManager.Instance;
		Host.Step();
		global.SendMessage("OnApplicationWillEnterForeground");
		// When ads are removed, no ad is asked for, time keeps running and no blocker appears;
		// otherwise time stops at 0 while the ad and blocker are shown.
		Assert.Equal(adRemoved ? new int[0] : new[] { (int)AdType.ADTYPE_INTERSTITIAL }, PluginManager.Instance.adsPlugin.askedAds);
		Assert.Equal(adRemoved ? 1 : 0, Time.timeScale);
		Assert.Equal(!adRemoved, GameObject.Find("/Canvas/BlockLayer") != null);
		Host.Run(5.1f);
		// After 5.1 s a tap should dismiss the ad and restore the time scale to 1.
		Host.Tap(Vector3.zero);
		Assert.False(PluginManager.Instance.CheckScreenAdIsShowed());
		Assert.Equal(1, Time.timeScale);
		Assert.Null(GameObject.Find("/Canvas/BlockLayer"));
	}

	[Fact]
	public void Foreground_TheAdClosedByTheSdkStartsTheGameAndItsSoundAgain()
	{
		Host.Reset();
		GameScenes.Open("ChooseScene");
		MyGlobalManager global = MyGlobalManager.Instance;
		Host.Step();
		global.SendMessage("OnApplicationWillEnterForeground");
		// Returning to the foreground pauses the audio until the ad is collapsed.
		Assert.True(AudioListener.pause);
		PluginManager.Instance.OnAdsCollapsed("{\"ad_type\":\"2722\"}");
		Assert.Equal(1, Time.timeScale);
		Assert.False(AudioListener.pause);
	}
}
