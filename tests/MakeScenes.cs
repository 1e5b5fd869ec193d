// The host's part for the make scenes: the prefabs every page loads, and a page as its scene holds it (the HUD,
// the /GameLayer root with the page driver, and the layers in order, each built with its tools under it).
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

static class MakeScenes
{
	/// <summary>
	/// These are the particle prefabs a page may load. Each is a bare Particle2DSystem.
	/// </summary>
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
		// Both asset roots register the same plain dynamic sprite.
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
		// Host.Reset clears the prefab registry too, so the prefabs are registered again after it.
		Host.Reset();
		RegisterPrefabs();
		UnlockManager.instance.Init();
		// These static flags would otherwise keep a pour or crack that a previous test left
		// running.
		PourIngredient.isPouring = false;
		CrackEgg.isCracking = false;
		// The data is set before the scene loads, so every layer starts with it.
		datas?.Invoke();
		GamePageManager page = null;
		Host.RegisterScene("MakeScene", () =>
		{
			GameScenes.Hud();
			new GameObject("LoadData").AddComponent<LoadDataManager>();
			var root = new GameObject("GameLayer");
			page = root.AddComponent<GamePageManager>();
			// The start index is set before the layers exist, and the builders then run in order.
			// Later builders can therefore use fields an earlier one set, such as the gift box.
			page.m_curIndex = start;
			foreach (var build in layers)
				page.m_layers.Add(build(root.transform));
		});
		SceneManager.LoadScene("MakeScene");
		// page is assigned only inside the scene build, so it is null until this run loads the
		// scene.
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

	/// <summary>A later step with a Back button (as WeighCandyLayer and EatLayer have).</summary>
	class BackStep : BaseLayer
	{
		/// <summary>
		/// Listening only between OnStart and OnEnd keeps a step that was left from answering Back.
		/// </summary>
		protected override void OnStart() { m_gameUI.onClick += OnClick; m_gameUI.ShowButton(GameUIManager.sBack, true); }
		protected override void OnEnd() { m_gameUI.onClick -= OnClick; }
		void OnClick(GameObject go) { if (go.name == GameUIManager.sBack) GoBack(); }
	}

	public static BaseLayer Back(Transform root) => Layer<BackStep>(root);

	/// <summary>The serve step, where each page's Serve leads.</summary>
	public static BaseLayer Serve(Transform root) => Layer<ServeLayer>(root);

	/// <summary>A world sprite with a box collider of the given size, under a parent.</summary>
	public static GameObject Sprite(string name, Transform parent, Vector3 position, float size = 1f)
	{
		var go = new GameObject(name);
		go.transform.SetParent(parent, false);
		// This is set after parenting, so the given position is a world position whatever the
		// parent is.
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

	/// <summary>An empty object under a parent, at a local position.</summary>
	public static GameObject Child(string name, Transform parent, Vector3 local = default(Vector3))
	{
		var go = new GameObject(name);
		go.transform.SetParent(parent, false);
		go.transform.localPosition = local;
		return go;
	}

	/// <summary>A picture (a sprite shown by path) under a parent, at a local position.</summary>
	public static GameObject Picture(string name, Transform parent, Vector3 local = default(Vector3))
	{
		var go = Child(name, parent, local);
		go.AddComponent<SpriteRenderer>();
		go.AddComponent<DynamicAsset>();
		return go;
	}

	/// <summary>A world sprite shown by path whose tap calls <paramref name="onClick"/>.</summary>
	public static GameObject Touchable(string name, Transform parent, Vector3 position, UnityAction onClick, float size = 1f)
	{
		var go = Sprite(name, parent, position, size);
		go.AddComponent<DynamicAsset>();
		go.AddComponent<SpriteTouch>().onClick.AddListener(onClick);
		return go;
	}

	public static GameObject Hidden(GameObject go)
	{
		go.SetActive(false);
		return go;
	}

	/// <summary>Makes <paramref name="go"/> pour into the target (its PourIngredient, tipped at the offset, and its spout).</summary>
	public static GameObject Pourer(GameObject go, GameObject target, Vector3 offset = default(Vector3), Vector3 spout = default(Vector3))
	{
		var pour = go.AddComponent<PourIngredient>();
		pour.target = target;
		pour.targetOffset = offset;
		// The spout is a child at the local spout offset, which is zero by default.
		pour.triggle = Child("Spout", go.transform, spout);
		return go;
	}

	/// <summary>A draggable tool shown by path that pours into its target when dropped on it.</summary>
	public static GameObject PourTool(string name, Transform parent, Vector3 position, GameObject target, int tag,
		Vector3 offset = default(Vector3), Vector3 spout = default(Vector3))
	{
		var go = Tool(name, parent, position, target.transform, tag);
		go.AddComponent<DynamicAsset>();
		return Pourer(go, target, offset, spout);
	}

	/// <summary>A UI effect sliding the object in from a side (by itself at start when <paramref name="auto"/>).</summary>
	public static GameObject Slide(GameObject go, UIEffect.AppearDirection from, bool auto = false)
	{
		var effect = go.AddComponent<UIEffect>();
		effect.appearDirection = from;
		effect.autoShow = auto;
		return go;
	}

	/// <summary>A hidden progress bar (its bar the first child) that slides in, under a parent (the canvas when null).</summary>
	public static GameObject Progress(string name, Transform parent = null, UIEffect.AppearDirection from = UIEffect.AppearDirection.None)
	{
		var bar = GameScenes.Ui(name, parent ?? Canvas);
		GameScenes.Ui("Bar", bar.transform).AddComponent<Image>();
		bar.AddComponent<Progress>();
		// The bar is hidden from the start and slides in when a step shows it.
		return Hidden(Slide(bar, from));
	}

	/// <summary>
	/// A freezer under a parent at a local position, as the scenes hold it: the door and the switch wired to it in the
	/// scene (a tap closes the door, a tap turns it on), the glass and bad-ice pictures clear; it slides and stays active
	/// when it slides out.
	/// </summary>
	public static Freezer Freezer(Transform parent, Vector3 local)
	{
		var freezer = Picture("Freezer", parent, local).AddComponent<Freezer>();
		freezer.gameObject.AddComponent<UIEffect>().disAppearAffterEffect = false;
		Vector3 at = freezer.transform.position;
		// A tap on the door calls OnDoorMoveEnd directly, so the door counts as closed at once.
		freezer.m_door = Touchable("Door", freezer.transform, at, freezer.OnDoorMoveEnd, 2f);
		freezer.m_switch = Touchable("Switch", freezer.transform, at + new Vector3(1.8f, 0, 0), freezer.OnSwitchClick, 0.4f);
		freezer.m_glass = Picture("Glass", freezer.transform);
		freezer.m_glass2 = Picture("Glass2", freezer.transform);
		freezer.m_badIce = Picture("BadIce", freezer.transform);
		foreach (var go in new[] { freezer.m_glass, freezer.m_glass2, freezer.m_badIce })
			go.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);
		return freezer;
	}

	/// <summary>The cell prefab of the item bars (registered at <paramref name="path"/>), with what <paramref name="add"/> adds.</summary>
	public static GameObject Cell(string path, Action<GameObject> add = null)
	{
		Host.RegisterPrefab(path, () =>
		{
			var cell = GameScenes.Ui("Cell", null);
			cell.AddComponent<Image>();
			cell.AddComponent<DynamicAsset>();
			cell.AddComponent<BaseObject>();
			add?.Invoke(cell);
			return cell;
		});
		// The prefab is registered first, so this load finds it.
		return Resources.Load<GameObject>(path);
	}

	/// <summary>
	/// Only works once a scene with a root "Canvas" is loaded; otherwise Find returns null and
	/// .transform throws.
	/// </summary>
	public static Transform Canvas => GameObject.Find("/Canvas").transform;

	/// <summary>The pictures' paths in a container's food, in order.</summary>
	public static string[] FoodUrls(GameObject container) =>
		container.GetComponent<Container>().foodRoot.transform.Cast<Transform>().Select(c => c.GetComponent<DynamicAsset>().url).ToArray();

	/// <summary>A HUD button tapped, and the time its answer takes.</summary>
	public static void ClickHud(string name)
	{
		Host.Click(Button(name));
		Host.Run(0.6f);
	}

	public static bool Shown(string button) => Button(button).activeSelf;

	public static void Near(Vector3 expected, Vector3 actual) =>
		Xunit.Assert.True(Vector3.Distance(expected, actual) < 0.01f, $"expected {expected}, was {actual}");

	/// <summary>The step the page is on now.</summary>
	public static int Step(this GamePageManager page) => page.m_curIndex;

	public static GameObject Button(string name) => GameScenes.Button(name);
}
