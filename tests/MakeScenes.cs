// The host's part for the make scenes: the prefabs every page loads, and a page as its scene holds it (the HUD,
// the /GameLayer root with the page driver, and the layers in order, each built with its tools under it).
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

static class MakeScenes
{
	static readonly string[] Particles =
	{
		"ccats/Prefab/Win", "soltevan/Prefab/Win", "soltevan/Prefab/Good", "ccats/Prefab/Bit", "soltevan/Prefab/Bit",
		"soltevan/Prefab/Bling", "ccats/Prefab/Dec", "ccats/Prefab/IceFlower", "ccats/Prefab/Water", "soltevan/Prefab/Water",
		"ccats/Prefab/WaterDrop", "soltevan/Prefab/WaterDrop", "ccats/Prefab/Cottonsugar", "soltevan/Prefab/Cottonsugar",
		"ccats/Prefab/CornDrop", "soltevan/Prefab/CornDrop", "soltevan/Prefab/PourSugar", "soltevan/Prefab/TouchSugar",
		"soltevan/Prefab/PourFlour", "ccats/Prefab/PourMilk", "soltevan/Prefab/PourMilk", "ccats/Prefab/PourGittle",
		"soltevan/Prefab/PourJuice", "soltevan/Prefab/Chocolate",
	};

	/// <summary>The prefabs of the make pages, beside those of GameScenes.</summary>
	public static void RegisterPrefabs()
	{
		GameScenes.Register();
		foreach (string path in Particles)
			Host.RegisterPrefab(path, () => new GameObject("Particle").AddComponent<Particle2DSystem>().gameObject);
		foreach (string path in new[] { "ccats/Prefab/SpriteDynamic", "soltevan/Prefab/SpriteDynamic" })
			Host.RegisterPrefab(path, () =>
			{
				var go = new GameObject("SpriteDynamic");
				go.AddComponent<SpriteRenderer>();
				go.AddComponent<DynamicAsset>();
				return go;
			});
		Host.RegisterPrefab("ccats/Prefab/UIDragItem", () =>
		{
			var go = new GameObject("UIDragItem");
			go.AddComponent<RectTransform>();
			go.AddComponent<Image>();
			go.AddComponent<BaseObject>();
			go.AddComponent<DynamicAsset>();
			go.AddComponent<UGUIDrag>();
			go.AddComponent<DragTool>();
			go.AddComponent<Bottle>();
			return go;
		});
	}

	/// <summary>
	/// Opens a make scene whose layers the builders create (in order), starting at step <paramref name="start"/>,
	/// as the launch leaves the game: purchase flags and item tables loaded, no pour or crack running.
	/// </summary>
	public static GamePageManager Open(int start, params Func<Transform, BaseLayer>[] layers) => Open(start, null, layers);

	/// <summary>Open, entering with the GameDatas fields that <paramref name="datas"/> sets (as the earlier steps leave them).</summary>
	public static GamePageManager Open(int start, Action datas, params Func<Transform, BaseLayer>[] layers)
	{
		Host.Reset();
		RegisterPrefabs();
		UnlockManager.instance.Init();
		PourIngredient.isPouring = false;
		CrackEgg.isCracking = false;
		datas?.Invoke();
		GamePageManager page = null;
		Host.RegisterScene("MakeScene", () =>
		{
			GameScenes.Hud();
			new GameObject("LoadData").AddComponent<LoadDataManager>();
			var root = new GameObject("GameLayer");
			page = root.AddComponent<GamePageManager>();
			page.m_curIndex = start;
			foreach (var build in layers)
				page.m_layers.Add(build(root.transform));
		});
		SceneManager.LoadScene("MakeScene");
		Host.Run(0.1f);
		return page;
	}

	/// <summary>A layer object of type T under the game root.</summary>
	public static T Layer<T>(Transform root, string name = null) where T : BaseLayer
	{
		var go = new GameObject(name ?? typeof(T).Name);
		go.transform.SetParent(root, false);
		return go.AddComponent<T>();
	}

	/// <summary>An empty layer holding a place in the page's order.</summary>
	public static BaseLayer Empty(Transform root) => Layer<BaseLayer>(root, "Step");

	/// <summary>A world sprite with a box collider of the given size, under a parent.</summary>
	public static GameObject Sprite(string name, Transform parent, Vector3 position, float size = 1f)
	{
		var go = new GameObject(name);
		go.transform.SetParent(parent, false);
		go.transform.position = position;
		go.AddComponent<SpriteRenderer>();
		go.AddComponent<BoxCollider2D>().size = new Vector2(size, size);
		return go;
	}

	/// <summary>A draggable tool: sprite, SpriteDrag and a CollisionSpriteTool whose targets are the colliders under <paramref name="targets"/>.</summary>
	public static GameObject Tool(string name, Transform parent, Vector3 position, Transform targets, int tag = 0)
	{
		var go = Sprite(name, parent, position, 0.5f);
		go.AddComponent<SpriteDrag>();
		go.AddComponent<CollisionSpriteTool>().collidersContainer = targets;
		go.AddComponent<BaseObject>().tag = tag;
		go.AddComponent<SortLayerManager>();
		return go;
	}

	/// <summary>The step the page is on now.</summary>
	public static int Step(this GamePageManager page) => page.m_curIndex;

	public static GameObject Button(string name) => GameScenes.Button(name);
}
