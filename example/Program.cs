// The host's part of the start: registers the objects each scene holds and the prefabs they load (what Unity's scene
// and prefab files hold), starts from the empty first scene and runs frames: Home → Start → ChooseScene → a food card.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

static class Program
{
	/// <summary>
	/// The index of each name is the food number: card "Food" + i is made for it, and it is
	/// registered with scene number 5 + i, so card 3 belongs to GummyCandyMakeScene.
	/// </summary>
	static readonly string[] Foods = { "DonutMakeScene", "CandyAppleMakeScene", "RockCandyMakeScene", "GummyCandyMakeScene", "LolipopMakeScene" };
	/// <summary>
	/// Hud() makes one hidden child per name, and the final printout looks each one up by the same
	/// name to list only the active buttons.
	/// </summary>
	static readonly string[] HudButtons = { "Btn_Start", "Btn_Shop", "Btn_Rateus", "Btn_Policy", "Btn_Home" };

	static void Main()
	{
		// The last argument numbers the scenes in the order they are registered: 1 to 4 here, then
		// 5 to 9 for the five make scenes.
		Host.RegisterScene("LaunchPage", () =>
		{
			new GameObject("LaunchPage").AddComponent<LaunchPageManager>();
			new GameObject("LoadData").AddComponent<LoadDataManager>();
			new GameObject("GlobalManager").AddComponent<MyGlobalManager>();
		}, 1);
		// The name comes from MySceneManager's constant, so ReplaceScene loads exactly the scene
		// registered here.
		Host.RegisterScene(MySceneManager.TransitionScene, () => new GameObject("Transition").AddComponent<TransitionSceneManager>(), 2);
		Host.RegisterScene("HomeScene", () =>
		{
			Hud();
			new GameObject("GameLayer");
			var home = new GameObject("HomeScene").AddComponent<HomeSceneController>();
			home.m_logo = new GameObject("Logo");
			home.m_logo.AddComponent<UIEffect>().autoShow = true;
		}, 3);
		Host.RegisterScene("ChooseScene", () =>
		{
			// Hud returns the HUD component, and its parent is the new Canvas, so the scroll view
			// sits beside the HUD under the same canvas.
			Transform canvas = Hud().transform.parent;
			new GameObject("GameLayer");
			var choose = new GameObject("ChooseScene").AddComponent<ChooseSceneController>();
			choose.m_scrollView = Ui("ScrollView", canvas);
			choose.m_scrollView.AddComponent<ScrollRect>();
			choose.m_content = Ui("Content", choose.m_scrollView.transform);
			choose.m_chooseList = new List<GameObject>();
			for (int i = 0; i < Foods.Length; i++)
			{
				GameObject card = Ui("Food" + i, choose.m_content.transform);
				// 300 * i - 600 spreads the five cards at x = -600, -300, 0, 300 and 600.
				card.transform.localPosition = new Vector3(300 * i - 600, 0, 0);
				choose.m_chooseList.Add(card);
			}
			choose.m_scrollView.SetActive(false);
		}, 4);
		for (int i = 0; i < Foods.Length; i++)
			Host.RegisterScene(Foods[i], () => { }, 5 + i);
		foreach (string path in new[] { "soltevan/Prefab/Win", "ccats/Prefab/Win" })
			Host.RegisterPrefab(path, () => new GameObject("Win").AddComponent<Particle2DSystem>().gameObject);
		// Loading.Create instantiates from this same constant, so the path it loads is always
		// registered.
		Host.RegisterPrefab(Loading.PrefabPath, () => new GameObject("Loading").AddComponent<Loading>().gameObject);

		SceneManager.sceneLoaded += (scene, mode) => Console.WriteLine($"{Time.time,6:0.00}s  scene loaded: {scene.name} ({mode})");

		new GameObject("EmptyScene").AddComponent<EmptySceneManager>();
		// The two runs add up to 10.5 (6 + 4.5) before the HUD is looked up, and a scene that
		// holds a GameUIManager has to be loaded by then.
		Host.Run(6f);
		Host.Run(4.5f);
		GameUIManager hud = UnityEngine.Object.FindObjectOfType<GameUIManager>();
		Console.WriteLine($"{Time.time,6:0.00}s  HUD buttons shown: " + string.Join(", ", HudButtons.Where(b => hud.GetButton(b).activeSelf)));

		Console.WriteLine($"{Time.time,6:0.00}s  tap Btn_Start");
		Host.Click(hud.GetButton(GameUIManager.sHomeStart));
		Host.Run(6f);
		Console.WriteLine($"{Time.time,6:0.00}s  tap food card 3");
		// Element 3 is the card named "Food3" at x = 300.
		Host.Click(UnityEngine.Object.FindObjectOfType<ChooseSceneController>().m_chooseList[3]);
		Host.Run(3f);
		// Reading GameDatas.Instance makes the object if nothing has created it yet.
		Console.WriteLine($"{Time.time,6:0.00}s  make scene requested: food {GameDatas.Instance.m_packageIndex}, now in {SceneManager.GetActiveScene().name}");
	}

	/// <summary>
	/// Each call makes a new Canvas, so every scene that calls it gets its own HUD holding the five
	/// buttons, each with an Image and a UIEffect and each inactive.
	/// </summary>
	static GameUIManager Hud()
	{
		GameObject canvas = Ui("Canvas", null);
		GameUIManager hud = Ui("HUD", canvas.transform).AddComponent<GameUIManager>();
		foreach (string name in HudButtons)
		{
			GameObject btn = Ui(name, hud.transform);
			btn.AddComponent<Image>();
			btn.AddComponent<UIEffect>();
			btn.SetActive(false);
		}
		return hud;
	}

	/// <summary>
	/// SetParent with false keeps the local position and scale, so the object is not moved to match
	/// the parent in world space; a null parent leaves it at the scene root.
	/// </summary>
	static GameObject Ui(string name, Transform parent)
	{
		var go = new GameObject(name);
		go.AddComponent<RectTransform>();
		if (parent != null)
			go.transform.SetParent(parent, false);
		return go;
	}
}
