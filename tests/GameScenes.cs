// The host's part for the tests: the objects each scene holds and the prefabs the game loads (what Unity's scene and
// prefab files hold), and the run from the first scene.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Builds the scenes and prefabs the game loads during the tests. It registers a builder delegate
/// with Host for each scene name (with its build index) and for each prefab path. Boot and Open
/// both call Register first. Boot then places the empty first scene's manager, while Open
/// initialises UnlockManager and loads a named scene directly; both advance one frame with
/// Host.Step. Hud is shared by the home, choose and food scenes, and tests reach its buttons
/// through Button. LockedBar and LockOn let a test build a reward bar under /GameLayer and read the
/// lock icon an item carries.
/// </summary>
static class GameScenes
{
	/// <summary>
	/// The order fixes each food scene's build index (5 + i), so DonutMakeScene is 5 and
	/// LolipopMakeScene is 9. BuildChoose also makes one card per entry.
	/// </summary>
	public static readonly string[] Foods = { "DonutMakeScene", "CandyAppleMakeScene", "RockCandyMakeScene", "GummyCandyMakeScene", "LolipopMakeScene" };
	public static readonly string[] HomeButtons = { GameUIManager.sHomeShop, GameUIManager.sHomeRate, GameUIManager.sHomePolicy, GameUIManager.sHomeStart };
	/// <summary>
	/// Hud turns each of these eleven names into a hidden child of HUD, so every scene built with
	/// Hud has all eleven buttons whether or not it uses them.
	/// </summary>
	static readonly string[] HudButtons = { GameUIManager.sHomeStart, GameUIManager.sHomeShop, GameUIManager.sHomeRate, GameUIManager.sHomePolicy, GameUIManager.sHome, GameUIManager.sNext,
		GameUIManager.sBack, GameUIManager.sReset, GameUIManager.sEat, GameUIManager.sServe, GameUIManager.sEatAgain };

	/// <summary>Registers every scene and prefab; build indexes as in the build settings (the empty first scene is 0).</summary>
	public static void Register()
	{
		Host.RegisterScene("LaunchPage", () =>
		{
			new GameObject("LaunchPage").AddComponent<LaunchPageManager>().bgVolume = 0.5f;
			new GameObject("LoadData").AddComponent<LoadDataManager>();
			new GameObject("GlobalManager").AddComponent<MyGlobalManager>();
		}, 1);
		// The scene name comes from MySceneManager.TransitionScene, so this registration follows
		// whatever that constant holds.
		Host.RegisterScene(MySceneManager.TransitionScene, () => new GameObject("Transition").AddComponent<TransitionSceneManager>(), 2);
		Host.RegisterScene("HomeScene", BuildHome, 3);
		Host.RegisterScene("ChooseScene", BuildChoose, 4);
		// Each food scene holds only the HUD and an empty GameLayer, so anything else a make scene
		// needs has to be built by the test after it opens.
		for (int i = 0; i < Foods.Length; i++)
			Host.RegisterScene(Foods[i], () => { Hud(); new GameObject("GameLayer"); }, 5 + i);

		// All three paths share one builder, so each load gets a fresh object with a
		// Particle2DSystem.
		foreach (string path in new[] { "soltevan/Prefab/Win", "ccats/Prefab/Win", "soltevan/Prefab/Good" })
			Host.RegisterPrefab(path, () => new GameObject("Particle").AddComponent<Particle2DSystem>().gameObject);
		Host.RegisterPrefab(Loading.PrefabPath, () => new GameObject("Loading").AddComponent<Loading>().gameObject);
		Host.RegisterPrefab(PopupLayer.PrefabPath, () =>
		{
			var popup = Ui("PopupLayer", null).AddComponent<PopupLayer>();
			popup.m_bg = (RectTransform)Ui("Bg", popup.transform).transform;
			popup.m_text = Ui("Text", popup.transform).AddComponent<Text>();
			popup.m_okBtn = Ui("Ok", popup.transform);
			popup.m_cancelBtn = Ui("Cancel", popup.transform);
			return popup.gameObject;
		});
		Host.RegisterPrefab(RateUsPopUp.PrefabPath, () =>
		{
			var rate = Ui("RateUsPopUp", null).AddComponent<RateUsPopUp>();
			rate.m_rateUrl = "market://details?id=candy";
			rate.m_rateBtn = Ui("Rate", rate.transform);
			rate.m_laterBtn = Ui("Later", rate.transform);
			return rate.gameObject;
		});
		Host.RegisterPrefab(ShopPopUpController.PrefabPath, () =>
		{
			var shop = Ui("ShopLayer", null).AddComponent<ShopLayer>();
			shop.gameObject.AddComponent<ViewEffect>();
			var packs = new List<GameObject>();
			// The loop runs for i = 0 to 5, making six packs. Their order fixes the assignments
			// below: full 0, food 1, dec 2, ads 3, restore 4, close 5.
			for (int i = 0; i <= 5; i++)
			{
				var pack = Ui("Pack" + i, shop.transform);
				// Each pack's BaseObject tag is set to its index, so the tag alone tells which
				// pack was hit.
				pack.AddComponent<BaseObject>().tag = i;
				packs.Add(pack);
			}
			shop.m_fullPack = packs[0]; shop.m_foodPack = packs[1]; shop.m_decPack = packs[2];
			shop.m_adsPack = packs[3]; shop.m_restorePack = packs[4]; shop.m_close = packs[5];
			return shop.gameObject;
		});
		// These two lock prefabs differ only in their unlock type. The shared body is in Lock.
		Host.RegisterPrefab("soltevan/Prefab/RewardLock", () => Lock(UnlockManager.UnLockType.UnLockVideo));
		Host.RegisterPrefab("soltevan/Prefab/InterstitialLock", () => Lock(UnlockManager.UnLockType.UnLockInterstitial));
		Host.RegisterPrefab("soltevan/Prefab/RewardAds", () => Ui("RewardAds", null).AddComponent<RewardAds>().gameObject);
		// RewardAds is registered under a second, shorter path as well, with the same builder.
		Host.RegisterPrefab("RewardAds", () => Ui("RewardAds", null).AddComponent<RewardAds>().gameObject);
		Host.RegisterPrefab("soltevan/Prefab/InterstitialAds", () => Ui("InterstitialAds", null).AddComponent<InterstitialAds>().gameObject);
		Host.RegisterPrefab("soltevan/Prefab/MiniShopLayer", () =>
		{
			var shop = Ui("MiniShopLayer", null).AddComponent<MiniShopLayer>();
			shop.m_buyBtn = Ui("Buy", shop.transform);
			shop.m_closeBtn = Ui("Close", shop.transform);
			return shop.gameObject;
		});
	}

	/// <summary>Starts the program as Unity would: the empty first scene holds an EmptySceneManager.</summary>
	public static void Boot()
	{
		// Registration has to come before anything loads a scene or a prefab, or Host would have
		// no builder for it.
		Register();
		new GameObject("EmptyScene").AddComponent<EmptySceneManager>();
		// This one step lets the new EmptySceneManager run its first frame.
		Host.Step();
	}

	/// <summary>Opens one scene as the launch leaves the game (purchase flags loaded).</summary>
	public static void Open(string scene)
	{
		Register();
		// Init runs before the load, so the purchase flags are in place as they would be after the
		// launch.
		UnlockManager.instance.Init();
		UnityEngine.SceneManagement.SceneManager.LoadScene(scene);
		Host.Step();
	}

	/// <summary>A bar of five items under /GameLayer with a RewardManager (its Start puts the locks on).</summary>
	public static RewardManager LockedBar(UnlockManager.UnlockContent content = UnlockManager.UnlockContent.UnlockDecoration,
		RewardManager.AdsType ads = RewardManager.AdsType.RewardAds)
	{
		var bar = new GameObject("Bar");
		// This needs a root object named GameLayer, such as a food scene provides. Without one,
		// Find returns null and reading its transform throws.
		bar.transform.SetParent(GameObject.Find("/GameLayer").transform, false);
		var items = new List<GameObject>();
		for (int i = 0; i < 5; i++)
		{
			var item = new GameObject("Item" + i);
			item.transform.SetParent(bar.transform, false);
			items.Add(item);
		}
		// The fields are set after AddComponent but before Host.Step, so RewardManager's Start,
		// which runs in that step, sees them.
		var manager = bar.AddComponent<RewardManager>();
		manager.m_utils = items;
		manager.m_lockKey = "gummy_flavor";
		manager.m_lockContent = content;
		manager.m_adsType = ads;
		Host.Step();
		return manager;
	}

	public static LockIcon LockOn(GameObject item)
	{
		// Transform.Find looks only at direct children by name, so a lock placed deeper returns
		// null here.
		Transform icon = item.transform.Find("rewardIcon");
		return icon != null ? icon.GetComponent<LockIcon>() : null;
	}

	public static GameUIManager Hud()
	{
		// Each call makes a new Canvas, so a scene that calls Hud twice would hold two HUDs.
		var canvas = Ui("Canvas", null);
		var hud = Ui("HUD", canvas.transform).AddComponent<GameUIManager>();
		foreach (string name in HudButtons)
		{
			var btn = Ui(name, hud.transform);
			btn.AddComponent<Image>();
			btn.AddComponent<UIEffect>().appearDirection = UIEffect.AppearDirection.down;
			btn.SetActive(false);
		}
		return hud;
	}

	/// <summary>
	/// FindObjectOfType returns the first GameUIManager it finds, and its GetButton resolves the
	/// name.
	/// </summary>
	public static GameObject Button(string name) => Object.FindObjectOfType<GameUIManager>().GetButton(name);

	public static string LastScene => Host.LoadedScenes[Host.LoadedScenes.Count - 1];

	static void BuildHome()
	{
		Hud();
		new GameObject("GameLayer");
		var page = new GameObject("HomeScene").AddComponent<HomeSceneController>();
		page.m_logo = new GameObject("Logo");
		var logo = page.m_logo.AddComponent<UIEffect>();
		logo.autoShow = true;
		logo.appearDirection = UIEffect.AppearDirection.Up;
	}

	static void BuildChoose()
	{
		// Hud returns the HUD component, and its parent is the new Canvas, where the scroll view
		// goes.
		var canvas = Hud().transform.parent;
		new GameObject("GameLayer");
		var page = new GameObject("ChooseScene").AddComponent<ChooseSceneController>();
		page.m_scrollView = Ui("ScrollView", canvas);
		page.m_scrollView.AddComponent<ScrollRect>();
		page.m_content = Ui("Content", page.m_scrollView.transform);
		((RectTransform)page.m_content.transform).sizeDelta = new Vector2(1500, 400);
		page.m_chooseList = new List<GameObject>();
		for (int i = 0; i < Foods.Length; i++)
		{
			var card = Ui("Food" + i, page.m_content.transform);
			card.AddComponent<Image>();
			// Cards sit 300 apart, centred on zero: i = 0 gives -600, i = 2 gives 0 and i = 4
			// gives 600, inside the 1500-wide content.
			card.transform.localPosition = new Vector3(300 * i - 600, 0, 0);
			page.m_chooseList.Add(card);
		}
		// The scroll view starts hidden, so the choose page must show it.
		page.m_scrollView.SetActive(false);
	}

	static GameObject Lock(UnlockManager.UnLockType type)
	{
		var icon = new GameObject("Lock").AddComponent<LockIcon>();
		icon.unlockType = type;
		icon.unlockTime = UnlockManager.UnLockTime.UnLockInTime;
		icon.isLocked = true;
		// Resources.Load returns null if no sprite exists at this path, and the lock is then built
		// without one.
		icon.lockSprite = Resources.Load<Sprite>("soltevan/Texture/lock");
		return icon.gameObject;
	}

	public static GameObject Ui(string name, Transform parent)
	{
		var go = new GameObject(name);
		// Adding a RectTransform replaces the plain Transform, which is why the casts to
		// RectTransform in PopupLayer and BuildChoose hold.
		go.AddComponent<RectTransform>();
		if (parent != null)
			go.transform.SetParent(parent, false);
		return go;
	}
}
