// Screens and parts from other versions of the game (juice, blender, drinks, ice-cream cake, bakery, hints).
// No route reaches them: each test builds what would hold it, as its scene would, and drives its job once.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static MakeScenes;

/// <summary>
/// Builds screens by hand on a page opened with Empty layers, or on a bare GameLayer, and then
/// drives each through one job. The page and its HUD come from MakeScenes.Open, and each test adds
/// its own prefabs and parts after that.
/// </summary>
public class OtherPartsTests
{
	// ---- the juice sub-scene ----

	/// <summary>A finger down at a point, rubbed back and forth, then up.</summary>
	static void Rub(Vector3 at, int moves)
	{
		// The moves alternate between 0.05 and 0 units of x offset, starting at 0.05, so the
		// finger rubs back and forth around the start point.
		Host.PointerDown(at);
		for (int i = 0; i < moves; i++)
			Host.PointerMove(at + new Vector3((i + 1) % 2 * 0.05f, 0, 0));
		Host.PointerUp(at);
	}

	static void RegisterJuicePrefabs()
	{
		Host.RegisterPrefab("soltevan/Prefab/JuiceMachine", () =>
		{
			var go = new GameObject("JuiceMachine");
			go.AddComponent<SpriteRenderer>();
			go.AddComponent<BoxCollider2D>().size = new Vector2(2, 2);
			// The mask is the size of the 2×2 body, so the juice picture is only seen inside the
			// machine.
			go.AddComponent<SpriteMask>().maskSize = new Rect(-1, -1, 2, 2);
			var machine = go.AddComponent<JuiceMachine>();
			machine.m_juice = Picture("Juice", go.transform, new Vector3(0, -1, 0));
			machine.m_lid = Picture("Lid", go.transform, new Vector3(0, 1, 0));
			// The lowest point of the juice; the test expects it to start at -1 and reach 0 once
			// filled.
			machine.m_minY = -1;
			return go;
		});
		Host.RegisterPrefab("soltevan/Prefab/BlenderCup0", () =>
		{
			var go = MakeScenes.Sprite("BlenderCup", null, Vector3.zero, 1.2f);
			go.AddComponent<SpriteDrag>();
			go.AddComponent<CollisionSpriteTool>();
			var mask = go.AddComponent<SpriteMask>();
			mask.maskSize = new Rect(-0.5f, -0.6f, 1, 1.2f);
			mask.maskMaterials = new[] { Resources.Load<Material>("ccats/Material/BlenderCup0") };
			// The material is named here, presumably so the cup can match it by name.
			mask.maskMaterials[0].name = "BlenderCup0";
			var cup = go.AddComponent<BlenderCup>();
			cup.m_juice = Picture("Juice", go.transform);
			cup.m_triggle = Picture("Triggle", go.transform, new Vector3(-0.5f, 0.6f, 0));
			cup.m_lid = Picture("Lid", go.transform, new Vector3(0, 0.6f, 0));
			cup.m_knife = Picture("Knife", go.transform);
			return go;
		});
	}

	/// <summary>The slushy machines' page view (in canvas units, 0.01 of a world unit) and the place of the blender cup.</summary>
	static BaseLayer PourJuice(Transform root)
	{
		var layer = MakeScenes.Layer<PourJuiceLayer>(root);
		var view = GameScenes.Ui("PageView", layer.transform);
		view.transform.position = new Vector3(0, 1, 0);
		// At 0.01 scale, pages 600 canvas units apart lie 6 world units apart.
		view.transform.localScale = Vector3.one * 0.01f;
		var pages = view.AddComponent<PageView>();
		pages.content = (RectTransform)GameScenes.Ui("Content", view.transform).transform;
		for (int i = 0; i < 12; i++)
			GameScenes.Ui("Page" + (i + 1), pages.content).transform.localPosition = new Vector3(600 * i, 0, 0);
		view.SetActive(false);
		layer.m_scrollView = view;
		layer.m_cup = Child("CupPlace", layer.transform, new Vector3(4, -2, 0));
		layer.m_cup.AddComponent<UIEffect>();
		return layer;
	}

	[Fact]
	public void PourJuice_CupOntoTheChosenMachineFillsItUnlocksTheFlavourAndLeavesTheSubScene()
	{
		// A page is opened first to stand in for the scene the juice sub-scene returns to.
		MakeScenes.Open(0, MakeScenes.Empty);
		RegisterJuicePrefabs();
		// the step that opens the juice sub-scene hides its own scene and leaves it in m_preSceneObj (no file of this build does)
		GameObject pre = GameObject.Find("/GameLayer");
		GameDatas.Instance.m_preSceneObj = pre;
		pre.SetActive(false);
		GameDatas.Instance.m_flavorIndex = 5;
		// Flavour 7 is already unlocked before the sub-scene opens, so its machine shows white and
		// flavour 8 shows gray.
		GameDatas.Instance.m_juiceUnlock.Add(7);
		Host.RegisterScene("MakeJuiceScene", () =>
		{
			var root = new GameObject("JuiceLayer");
			root.AddComponent<GamePageManager>().m_layers.Add(PourJuice(root.transform));
		});
		// Loaded additively, so the hidden GameLayer stays loaded alongside the sub-scene.
		SceneManager.LoadScene("MakeJuiceScene", LoadSceneMode.Additive);
		Host.Run(2f);

		// Twelve machines, one per page, sorted left to right so list index matches page index.
		var machines = Object.FindObjectsOfType<JuiceMachine>().OrderBy(m => m.transform.position.x).ToList();
		Assert.Equal(12, machines.Count);
		Assert.Equal(Color.white, machines[7].GetComponent<SpriteRenderer>().color);
		Assert.Equal(Color.gray, machines[8].GetComponent<SpriteRenderer>().color);
		JuiceMachine chosen = machines[5];
		// The page view has scrolled so that the machine for flavour 5 sits at world x 0.
		Assert.Equal(0f, chosen.transform.position.x, 3);
		Assert.Equal(-1f, chosen.m_juice.transform.localPosition.y, 3);

		Host.DragSprite(Object.FindObjectOfType<BlenderCup>().gameObject, chosen.transform.position);
		Host.Run(5f);
		Assert.Equal(0f, chosen.m_juice.transform.localPosition.y, 3);
		// Filling the chosen machine appends its flavour after the existing unlock.
		Assert.Equal(new[] { 7, 5 }, GameDatas.Instance.m_juiceUnlock);
		// On leaving, the held scene is shown again and the sub-scene and its layer are unloaded.
		Assert.True(pre.activeSelf);
		Assert.False(SceneManager.GetSceneByName("MakeJuiceScene").isLoaded);
		Assert.Null(Object.FindObjectOfType<PourJuiceLayer>());
	}

	// ---- the blender ----

	static void RegisterBlenderPrefabs()
	{
		// Prefab 0 runs by itself once switched on; prefab 1 has no auto work and is driven by its
		// handle.
		for (int n = 0; n < 2; n++)
		{
			// Copied into a local for each pass, so each registered lambda keeps its own value of
			// n.
			bool handle = n == 1;
			Host.RegisterPrefab("ccats/Prefab/Blender" + n, () =>
			{
				var go = new GameObject("Blender");
				var blender = go.AddComponent<Blender>();
				blender.m_autoWork = !handle;
				blender.m_body = Picture("Body", go.transform);
				blender.m_switch = MakeScenes.Sprite("Switch", go.transform, new Vector3(1.5f, -1, 0), 0.6f);
				// The touch is added disabled; it is the blender that turns the switch on.
				blender.m_switch.AddComponent<SpriteTouch>().enabled = false;
				blender.m_cup = MakeScenes.Sprite("Cup", go.transform, new Vector3(0, 1, 0), 1.5f);
				blender.m_cup.AddComponent<SpriteDrag>();
				var cup = blender.m_cup.AddComponent<BlenderCup>();
				cup.m_knife = Picture("Knife", blender.m_cup.transform);
				cup.m_lid = Picture("Lid", blender.m_cup.transform);
				return go;
			});
		}
		Host.RegisterPrefab("ccats/Prefab/ice", () => Picture("ice", null));
		Host.RegisterPrefab("ccats/Prefab/fruit1_0", () => Picture("fruit", null));
	}

	static BaseLayer BlenderCrash(Transform root)
	{
		var layer = MakeScenes.Layer<BlenderCrashLayer>(root);
		layer.m_blenderNode = Child("BlenderNode", layer.transform);
		var slide = layer.m_blenderNode.AddComponent<UIEffect>();
		slide.autoShow = true;
		slide.appearDirection = UIEffect.AppearDirection.Left;
		layer.m_progress = MakeScenes.Progress("Progress", layer.transform);
		return layer;
	}

	[Theory]
	[InlineData(0)]
	[InlineData(1)]
	public void BlenderCrash_TheSwitchOrTheHandleCrushesIceAndFruitToSlushyAndMovesOn(int blenderIndex)
	{
		GamePageManager page = MakeScenes.Open(0, () =>
		{
			GameDatas.Instance.m_blenderIndex = blenderIndex;
			GameDatas.Instance.m_flavorIndex = 0;
			RegisterBlenderPrefabs();
		}, BlenderCrash, MakeScenes.Empty);
		Host.Run(1.5f);
		Blender blender = Object.FindObjectOfType<Blender>();
		Transform food = blender.m_cup.GetComponent<Container>().foodRoot.transform;
		// The amount of ice and fruit the cup starts with, which crushing reduces to one picture.
		Assert.Equal(4 + 15, food.childCount);

		Vector3 at = blender.m_switch.transform.position;
		if (blenderIndex == 0)
		{
			// the prefab's switch calls OnSwitchClick on a tap
			blender.m_switch.GetComponent<SpriteTouch>().onClick.AddListener(blender.OnSwitchClick);
			Host.Tap(at);
			// The auto blender needs 16.5 s after the tap to finish.
			Host.Run(16.5f);
		}
		else
		{
			// The handle blender is worked by 300 rubbing moves over the switch.
			Rub(at, 300);
			Host.Run(1.5f);
		}
		Assert.Equal(1, food.childCount);
		// All the pieces end as one slushy picture, and the page moves to step 1.
		Assert.Equal("ccats/juice_machine/blender/blender_slushy1.png", food.GetChild(0).GetComponent<SpriteRenderer>().sprite.texture.name);
		Assert.Equal(1, page.Step());
	}

	[Fact]
	public void ChooseBlender_AFreeBlenderHidesThePanelAndIsReportedALockedOneIsNot()
	{
		MakeScenes.Open(0, MakeScenes.Empty);
		var panel = GameScenes.Ui("ChooseBlender", MakeScenes.Canvas);
		panel.AddComponent<UIEffect>().tweenTimeDisappear = 0.5f;
		var items = new List<GameObject>();
		for (int i = 0; i < 3; i++)
		{
			var item = GameScenes.Ui("Blender" + i, panel.transform);
			item.AddComponent<Image>();
			// Each item's tag is its index, which is what the RewardManager checks against the
			// "blender" locks.
			item.AddComponent<BaseObject>().tag = i;
			items.Add(item);
		}
		var locks = panel.AddComponent<RewardManager>();
		locks.m_utils = items;
		locks.m_lockKey = "blender";
		locks.m_lockContent = UnlockManager.UnlockContent.UnlockDecoration;
		var choose = panel.AddComponent<ChooseBlenderLayer>();
		choose.m_items = items.ToArray();
		var chosen = new List<GameObject>();
		choose.onBlenderClick = go => chosen.Add(go);
		Host.Step();

		// The tap on the locked item is not reported; the tap on the free one is reported and
		// highlights it.
		Host.Click(items[1]);
		Assert.Empty(chosen);
		Host.Click(items[2]);
		Assert.Equal(new[] { items[2] }, chosen);
		Assert.Equal("btn_blender3_h", items[2].GetComponent<Image>().sprite.texture.name);
		// 0.6 s covers the panel's 0.5 s disappear, after which the panel is inactive.
		Host.Run(0.6f);
		Assert.False(panel.activeSelf);
	}

	// ---- the soda cups and the cream machine ----

	static GameObject Prefab(string path, System.Func<GameObject> build)
	{
		// Registers the prefab and loads it back, so a field can hold the loaded object.
		Host.RegisterPrefab(path, build);
		return Resources.Load<GameObject>(path);
	}

	[Fact]
	public void CupScrollView_ListsTheSodaCupsWithLocksAndReportsATappedFreeCup()
	{
		MakeScenes.Open(0, MakeScenes.Empty);
		var view = GameScenes.Ui("CupScrollView", MakeScenes.Canvas);
		view.AddComponent<ScrollRect>().vertical = false;
		// Given an empty list so the lock manager has a list to add the cups to.
		view.AddComponent<RewardManager>().m_utils = new List<GameObject>();
		var cups = view.AddComponent<CupScrollView>();
		cups.m_decType = "soda_cup";
		cups.m_content = GameScenes.Ui("Content", view.transform);
		cups.m_content.AddComponent<GridLayoutGroup>();
		// The cell shows a cup by path prefix plus its number.
		cups.m_itemPrefab = Cell("op/UICup", c => c.AddComponent<UICup>().m_pathPre = "drink/cup/cup");
		cups.m_autoLoad = true;
		var picked = new List<int>();
		cups.onCupClick += (go, i) => picked.Add(i);
		Host.Run(0.1f);

		Assert.Equal(9, cups.m_content.transform.childCount);
		// Each cell holds the cup as its first child, and that child is the object clicked.
		GameObject Cup(int i) => cups.m_content.transform.GetChild(i).GetChild(0).gameObject;
		// Index 2 shows cup3.png, the index plus one.
		Assert.Equal("drink/cup/cup3.png", Cup(2).GetComponent<Image>().sprite.texture.name);
		Assert.NotNull(GameScenes.LockOn(Cup(1)));
		// The locked cup is not reported, and clicks made after SetItemClickedEnable(false) are
		// not reported either, leaving only index 2.
		Host.Click(Cup(1));
		Host.Click(Cup(2));
		cups.SetItemClickedEnable(false);
		Host.Click(Cup(4));
		Assert.Equal(new[] { 2 }, picked);
	}

	[Fact]
	public void CreamMachine_PullingTheHandleLetsTheStreamFallAndRaisesItsEvents()
	{
		MakeScenes.Open(0, MakeScenes.Empty);
		var go = MakeScenes.Sprite("CreamMachine", GameObject.Find("/GameLayer").transform, Vector3.zero, 0.1f);
		var machine = go.AddComponent<CreamMachine>();
		machine.m_pathPre = "icecream/machine";
		machine.m_streamPathPre = "icecream/";
		machine.m_Body = Picture("Body", go.transform);
		machine.m_handleButton = MakeScenes.Sprite("Handle", go.transform, new Vector3(1, 2, 0));
		machine.m_handleButton.AddComponent<DynamicAsset>();
		machine.m_handleButton.AddComponent<SpriteTouch>().onClick.AddListener(machine.OnHandleDown);
		machine.m_handleDown = Picture("HandleDown", go.transform, new Vector3(1, 1.5f, 0));
		machine.m_handleDown.SetActive(false);
		machine.m_newButton = MakeScenes.Sprite("New", go.transform, new Vector3(-2, -2, 0));
		machine.m_newButton.AddComponent<SpriteTouch>().onClick.AddListener(machine.OnNewButtonClick);
		machine.m_stream = Picture("Stream", go.transform, new Vector3(0, 1, 0));
		// the caller: a pull starts the cream, "new" is counted
		int news = 0;
		// The handlers are what a caller supplies: a pull starts the cream, and "new" is counted.
		machine.OnJuiceHandleDown = m => machine.DoStartAddCream();
		machine.OnJuiceNewClick = m => news++;
		// Flavour 2 selects the "3" pictures for both the body and the stream.
		machine.UpdateFlavor(2);
		machine.SetMachineEnable(true);
		Host.Step();

		Assert.Equal("icecream/machine3.png", machine.m_Body.GetComponent<SpriteRenderer>().sprite.texture.name);
		Host.Tap(machine.m_handleButton.transform.position);
		Assert.True(machine.m_handleDown.activeSelf);
		Assert.Equal("icecream/stream3.png", machine.m_stream.GetComponent<SpriteRenderer>().sprite.texture.name);
		Host.Run(1.2f);
		// The stream falls to local y -1 within 1.2 s, and its sprite is cleared 0.5 s later.
		Assert.Equal(-1f, machine.m_stream.transform.localPosition.y, 2);
		Host.Run(0.5f);
		Assert.Null(machine.m_stream.GetComponent<SpriteRenderer>().sprite);

		machine.StopAddCream();
		// Disabled, the machine ignores the handle, but the "new" button still reports.
		machine.SetMachineEnable(false);
		Host.Tap(machine.m_handleButton.transform.position);
		Assert.False(machine.m_handleDown.activeSelf);
		Host.Tap(machine.m_newButton.transform.position);
		Assert.Equal(1, news);
	}

	// ---- the drink ----

	static Drink BuildDrink(Transform parent)
	{
		var go = Child("Drink", parent);
		var drink = go.AddComponent<Drink>();
		drink.m_pathPre = "drink/";
		drink.m_cup = Picture("Cup", go.transform).AddComponent<UICup>();
		drink.m_cup.m_pathPre = "drink/cup/cup";
		drink.m_juice = Child("Juice", go.transform);
		drink.m_top = Child("Top", go.transform);
		// The juice's empty level and the rate it drains at when drunk.
		drink.m_minY = -0.5f;
		drink.m_drainV = 0.1f;
		return drink;
	}

	[Fact]
	public void Drink_JuiceRisesLayerByFlavourAndIsDrunkDown()
	{
		MakeScenes.Open(0, MakeScenes.Empty);
		Drink drink = BuildDrink(GameObject.Find("/GameLayer").transform);
		int full = 0, empty = 0;
		drink.onAddJuiceFinish = () => full++;
		drink.onDrinkJuiceFinish = () => { empty++; drink.StopDrink(); };
		Host.Step();

		// Each AddJuice raises a new layer; after the second one the back picture shows flavour
		// 2's juice3.png and the first layer stays as juice1.
		drink.AddJuice(0);
		Transform back = drink.m_juice.transform.Find("back");
		Host.Run(1f);
		Assert.Equal(0f, back.localPosition.y, 3);
		drink.AddJuice(2);
		Host.Run(0.5f);
		// The finish handler runs once per AddJuice, so it has run twice here.
		Assert.Equal(2, full);
		Assert.Equal("drink/juice3.png", back.GetComponent<SpriteRenderer>().sprite.texture.name);
		Assert.NotNull(drink.m_juice.transform.Find("juice1"));

		drink.drinkEnable = true;
		// Drinking takes the juice down to m_minY; the handler stops the drink at once so it
		// finishes only once.
		drink.DoDrink();
		Host.Run(2f);
		Assert.Equal(1, empty);
		Assert.Equal(-0.5f, drink.m_juice.transform.localPosition.y, 3);
	}

	static BaseLayer DecorateDrink(Transform root)
	{
		var layer = MakeScenes.Layer<DecorateBaseLayer>(root);
		var canvas = MakeScenes.Canvas;
		// Each bar starts hidden with an empty Content that its controller fills.
		GameObject Bar(string name)
		{
			var bar = GameScenes.Ui(name, canvas);
			bar.AddComponent<ScrollRect>();
			bar.AddComponent<UIEffect>();
			GameScenes.Ui("Content", bar.transform);
			bar.SetActive(false);
			return bar;
		}
		layer.m_typeScrollView = Bar("TypeScrollView");
		var types = layer.m_typeScrollView.AddComponent<TypeScrollViewController>();
		types.m_content = layer.m_typeScrollView.transform.Find("Content").gameObject;
		types.m_itemPrefab = Cell("op/TypeCell");
		layer.m_decorateionScrollView = Bar("DecorationScrollView");
		var decs = layer.m_decorateionScrollView.AddComponent<ScrollViewController>();
		decs.m_content = layer.m_decorateionScrollView.transform.Find("Content").gameObject;
		decs.m_itemPrefab = Cell("op/DecCell");
		layer.m_banner = Bar("Banner");

		// The drink is the decorated food; the shape picture under it is what taps on the drink
		// are tested against.
		Drink drink = BuildDrink(layer.transform);
		layer.m_food = drink.gameObject;
		layer.m_foodShapCol = Picture("Shape", drink.transform);
		// Scaling the shape by 3 widens the area where a tap counts as on the drink.
		layer.m_foodShapCol.transform.localScale = Vector3.one * 3;
		layer.m_spoon = MakeScenes.Tool("Spoon", layer.transform, new Vector3(3, -2, 0), null);
		layer.m_spoon.AddComponent<DynamicAsset>();
		layer.m_spoon.AddComponent<UIEffect>();
		layer.m_decorations = Child("Decorations", drink.transform).transform;
		layer.m_capture = Child("milkshake", layer.transform).AddComponent<ScreenCaptureRect>();
		layer.m_capture.m_leftTop = new Vector3(-1.5f, 1.5f, 0);
		layer.m_capture.m_rightBottom = new Vector3(1.5f, -1.5f, 0);
		layer.m_recipy = Child("Recipe", layer.transform);
		var recipe = layer.m_recipy.AddComponent<RecipeLayer>();
		recipe.m_recipe = Picture("Card", layer.m_recipy.transform);
		recipe.m_pathPre = "recipe/recipe";
		return layer;
	}

	[Fact]
	public void DecorateDrink_ACandyTappedOnTheDrinkThenNextCapturesItShowsTheRecipeAndMovesOn()
	{
		GamePageManager page = MakeScenes.Open(0, () =>
		{
			// Cup index 3 shows cup4.png, and package index 2 gives recipe3.png once the step
			// ends.
			GameDatas.Instance.m_cupIndex = 3;
			GameDatas.Instance.m_packageIndex = 2;
			// the drink version's inspector gives the tables a spoon row and a spoon button
			DecorationConfig config = DecorationConfig.Instance;
			// Appends one spoon row and one spoon type to the tables before the layer reads them.
			config.m_decorationsStr = config.m_decorationsStr.Append("spoon,1,6,3,spoon").ToArray();
			config.m_commonTypeStr = config.m_commonTypeStr.Append("spoon,btn_spoon").ToArray();
		}, DecorateDrink, MakeScenes.Empty);
		Host.Run(1.5f);
		var layer = Object.FindObjectOfType<DecorateBaseLayer>();
		Drink drink = layer.m_food.GetComponent<Drink>();
		Assert.Equal("drink/cup/cup4.png", drink.m_cup.GetComponent<SpriteRenderer>().sprite.texture.name);
		Assert.True(MakeScenes.Button(GameUIManager.sNext).activeSelf);
		// A tap before any decoration is chosen adds nothing.
		Host.Tap(new Vector3(0.5f, 0.5f, 0));
		Assert.Equal(0, layer.m_decorations.childCount);

		Host.Click(layer.m_typeScrollView.GetComponent<TypeScrollViewController>().m_content.transform.Find("candy").gameObject);
		Host.Click(layer.m_decorateionScrollView.GetComponent<ScrollViewController>().m_content.transform.GetChild(4).gameObject);
		Host.Tap(new Vector3(0.5f, 0.5f, 0));
		// Only one of the two taps adds a candy; the tap at (4, 3) adds nothing.
		Host.Tap(new Vector3(4, 3, 0));
		Host.Run(2.1f);
		Assert.Equal(1, layer.m_decorations.childCount);
		// The fifth candy cell gives candy/5.png.
		Assert.Equal("decoration/candy/5.png", layer.m_decorations.GetChild(0).GetComponent<SpriteRenderer>().sprite.texture.name);
		// a spoon picked
		Host.Click(layer.m_typeScrollView.GetComponent<TypeScrollViewController>().m_content.transform.Find("spoon").gameObject);
		Host.Click(layer.m_decorateionScrollView.GetComponent<ScrollViewController>().m_content.transform.GetChild(2).gameObject);
		Host.Run(1.1f);
		// Choosing the third spoon cell sets spoon index 2 and changes the spoon's picture; no
		// decoration is added.
		Assert.Equal(2, GameDatas.Instance.m_spoonIndex);
		Assert.Equal("decoration/spoon/3.png", layer.m_spoon.GetComponent<SpriteRenderer>().sprite.texture.name);
		Assert.Equal(1, layer.m_decorations.childCount);

		Host.Click(MakeScenes.Button(GameUIManager.sNext));
		Host.Run(0.6f);
		Assert.Equal(1, page.Step());
		// Next moves to step 1, hides the bars and shows the recipe picked by the package.
		Assert.False(layer.m_typeScrollView.activeSelf);
		Assert.Equal("recipe/recipe3.png", layer.m_recipy.GetComponent<RecipeLayer>().m_recipe.GetComponent<SpriteRenderer>().sprite.texture.name);
		// the drink shows the captured milkshake
		drink.AddJuiceFinish();
		// The captured texture is stored under the name of the capture object, "milkshake".
		Assert.Same(GameDatas.Instance.m_captureDic["milkshake"], drink.m_juice.transform.Find("front").GetComponent<SpriteRenderer>().sprite.texture);
	}

	// ---- the ice-cream cake ----

	static UIEffect Effect(GameObject go, bool autoShow, bool staysAfterDisappear)
	{
		var effect = go.AddComponent<UIEffect>();
		effect.autoShow = autoShow;
		effect.appearDirection = UIEffect.AppearDirection.Right;
		effect.tweenTimeDisappear = 0.5f;
		// The flag is inverted, so true means the object stays active after it disappears.
		effect.disAppearAffterEffect = !staysAfterDisappear;
		return effect;
	}

	/// <summary>
	/// The cake on its stand, the knife, the plate, the pan (a Container) under the plastic-wrap box, the ice-cream tub
	/// (a Drink with three scoops on top), the spoon and the smoothing stick. The plate, the tub and the spoon come back
	/// with show() after a disAppear, so they stay active when they go (the only way the second round can reach them).
	/// </summary>
	static BaseLayer SpreedIcecream(Transform root)
	{
		var layer = MakeScenes.Layer<SpreedIcecreamLayer>(root);
		Transform t = layer.transform;
		layer.m_stand = Picture("Stand", t, new Vector3(0, 1.5f, 0));
		Effect(layer.m_stand, false, false);
		layer.m_cake = MakeScenes.Sprite("Cake", layer.m_stand.transform, new Vector3(0, 0, 0), 2f);
		layer.m_plate = MakeScenes.Sprite("Plate", t, new Vector3(4, -2, 0), 1.5f);
		Effect(layer.m_plate, false, true);
		// The plate starts hidden.
		layer.m_plate.SetActive(false);
		layer.m_cakeUp = MakeScenes.Tool("CakeUp", layer.m_stand.transform, new Vector3(-2.5f, 2.5f, 0), layer.m_plate.transform);
		layer.m_cakeDown = MakeScenes.Tool("CakeDown", layer.m_stand.transform, new Vector3(-2.5f, 1.5f, 0), layer.m_plate.transform);
		layer.m_knife = MakeScenes.Tool("Knife", t, new Vector3(-4, -2, 0), layer.m_cake.transform);
		Effect(layer.m_knife, true, false);
		// Drag is off for the knife; the saw is driven by holding the pointer on the cake.
		layer.m_knife.GetComponent<SpriteDrag>().enabled = false;
		layer.m_pan = MakeScenes.Sprite("Pan", t, new Vector3(0, -1.5f, 0), 2f);
		layer.m_pan.AddComponent<Container>();
		layer.m_pan.SetActive(false);
		layer.m_plasticwrapBox = Picture("WrapBox", t, new Vector3(0, 2.5f, 0));
		Effect(layer.m_plasticwrapBox, false, false);
		// Drag is off until the wrap box is shown.
		layer.m_plasticwrap = MakeScenes.Tool("Wrap", layer.m_plasticwrapBox.transform, new Vector3(0.05f, 2.5f, 0), layer.m_pan.transform);
		layer.m_plasticwrap.GetComponent<SpriteDrag>().enabled = false;
		layer.m_plasticwrapBox.SetActive(false);
		layer.m_cream = Picture("Tub", t, new Vector3(-3, -2, 0)).AddComponent<Drink>();
		layer.m_cream.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(1.5f, 1.5f);
		Effect(layer.m_cream.gameObject, true, true);
		layer.m_cream.m_top = Child("Top", layer.m_cream.transform);
		for (int i = 0; i < 3; i++)
			Picture("cream" + i, layer.m_cream.m_top.transform).SetActive(false);
		layer.m_cream.gameObject.SetActive(false);
		layer.m_spoon = MakeScenes.Tool("Spoon", t, new Vector3(-4, 1, 0), layer.m_cream.transform);
		Effect(layer.m_spoon, true, true);
		Picture("Cream", layer.m_spoon.transform).SetActive(false);
		layer.m_spoon.SetActive(false);
		layer.m_stick = MakeScenes.Tool("Stick", t, new Vector3(3, 1, 0), layer.m_pan.transform);
		Effect(layer.m_stick, true, false);
		layer.m_stick.SetActive(false);
		return layer;
	}

	static void Scoops(SpreedIcecreamLayer layer)
	{
		for (int i = 0; i < 3; i++)
		{
			// Each of the three rounds carries one scoop from the tub to the pan, with time for
			// the pour.
			Host.DragSprite(layer.m_spoon, layer.m_cream.transform.position);
			Host.Run(1.8f);
			Host.DragSprite(layer.m_spoon, layer.m_pan.transform.position);
			Host.Run(4.6f);
		}
	}

	static void Smooth(SpreedIcecreamLayer layer)
	{
		Host.Run(1.2f);
		Host.PointerDown(layer.m_stick.transform.position);
		Host.PointerMove(layer.m_pan.transform.position);
		// Holds the stick on the pan for 16 s before letting go, long enough to finish smoothing.
		Host.Run(16f);
		Host.PointerUp(layer.m_pan.transform.position);
		Host.Run(1.1f);
	}

	[Fact]
	public void SpreedIcecream_SawWrapScoopAndSmoothTwiceBuildsTheCakeAndMovesOn()
	{
		GamePageManager page = MakeScenes.Open(0, SpreedIcecream, MakeScenes.Empty);
		Host.Run(1.5f);
		var layer = Object.FindObjectOfType<SpreedIcecreamLayer>();
		// saw through the cake, lift both halves onto the plate
		Host.PointerDown(layer.m_knife.transform.position);
		Host.PointerMove(layer.m_cake.transform.position);
		Host.Run(1.7f);
		Host.PointerUp(layer.m_cake.transform.position);
		Host.Run(2f);
		Host.DragSprite(layer.m_cakeUp, layer.m_plate.transform.position);
		Host.Run(0.6f);
		Host.DragSprite(layer.m_cakeDown, layer.m_plate.transform.position);
		Host.Run(2.6f);
		Assert.True(layer.m_pan.activeSelf);
		// wrap the pan
		Host.DragSprite(layer.m_plasticwrap, layer.m_pan.transform.position);
		Host.Run(2.1f);
		// Wrapping the pan adds a PlasticFront child to it.
		Assert.NotNull(layer.m_pan.transform.Find("PlasticFront"));
		// first round: the lower half, three scoops, smoothed
		Host.DragSprite(layer.m_cakeDown, layer.m_pan.transform.position);
		Host.Run(2.2f);
		Scoops(layer);
		Smooth(layer);
		// second round: the upper half
		Host.Run(1f);
		Host.DragSprite(layer.m_cakeUp, layer.m_pan.transform.position);
		Host.Run(2.2f);
		Scoops(layer);
		Smooth(layer);

		Assert.Equal(1, page.Step());
		var food = layer.m_pan.GetComponent<Container>().foodRoot.transform;
		// The pan's food is in the order built, each half of the cake followed by the cream spread
		// on it.
		Assert.Equal(new[] { "ccats/cake/mod/cake2.png", "ccats/cake/cream/icecream1_3.png", "ccats/cake/mod/cake1.png", "ccats/cake/cream/icecream2_3.png" },
			food.Cast<Transform>().Select(c => c.GetComponent<SpriteRenderer>().sprite.texture.name));
	}

	// ---- the bakery ----

	static OvenFrame Dials(Transform oven)
	{
		var go = Picture("Frame", oven, new Vector3(2, 1, 0));
		// Half scale; the dials sit 2 units either side of the frame's centre.
		go.transform.localScale = Vector3.one * 0.5f;
		var frame = go.AddComponent<OvenFrame>();
		frame.m_temp = MakeScenes.Sprite("Temp", go.transform, Vector3.zero);
		frame.m_temp.transform.localPosition = new Vector3(-2, 0, 0);
		frame.m_time = MakeScenes.Sprite("Time", go.transform, Vector3.zero);
		frame.m_time.transform.localPosition = new Vector3(2, 0, 0);
		frame.m_tempPoint = Picture("TempPoint", frame.m_temp.transform);
		frame.m_timePoint = Picture("TimePoint", frame.m_time.transform);
		// The time dial is turned by rubbing this knob below it, not the dial itself.
		MakeScenes.Sprite("Knob", frame.m_time.transform, Vector3.zero).transform.localPosition = new Vector3(0, -2.5f, 0);
		frame.m_grayLayer = new GameObject[3];
		// Three gray pictures placed over the temperature dial.
		for (int i = 0; i < 3; i++)
			frame.m_grayLayer[i] = Picture("Gray" + i, frame.m_temp.transform);
		return frame;
	}

	[Fact]
	public void Oven_DialsSetThenATapClosesTheDoorAndTheBakeEnds()
	{
		MakeScenes.Open(0, MakeScenes.Empty);
		var go = MakeScenes.Sprite("Oven", GameObject.Find("/GameLayer").transform, new Vector3(0, -2.5f, 0), 1f);
		go.AddComponent<DynamicAsset>();
		var oven = go.AddComponent<Oven>();
		go.AddComponent<SpriteTouch>().onClick.AddListener(oven.OnOvenClick);
		oven.m_door = Picture("Door", go.transform, new Vector3(0, 1, 0));
		oven.m_door.AddComponent<AnimationHelp>();
		oven.m_frame = Dials(go.transform).gameObject;
		var doors = new List<bool>();
		int frameOk = 0, baked = 0;
		oven.onDoorState = open => doors.Add(open);
		oven.onFrameOK = () => frameOk++;
		oven.onBakeOK = () => baked++;
		Host.Step();

		// the caller opens the door and brings the rack forward
		oven.OpenDoor(true);
		oven.ShowFrame();
		Host.Run(2.2f);
		Assert.Equal(new[] { true }, doors);
		Assert.Equal("ccats/tool/oven/door4.png", oven.m_door.GetComponent<SpriteRenderer>().sprite.texture.name);
		var frame = oven.m_frame.GetComponent<OvenFrame>();
		Rub(frame.m_temp.transform.position, 60);
		// The temperature dial alone is not enough; the frame reports OK only after both dials are
		// set.
		Assert.Equal(0, frameOk);
		Rub(frame.m_time.transform.Find("Knob").position, 45);
		Assert.Equal(1, frameOk);
		// Euler angles are stored as 0..360, so 360 is subtracted to compare -56 degrees.
		Assert.Equal(-56f, frame.m_tempPoint.transform.localEulerAngles.z - 360, 1);

		// the player taps the oven shut, the caller bakes
		Host.Tap(go.transform.position);
		// This tap is ignored; the oven responds to touch only after SetOvenTouchEnable.
		Assert.Equal(new[] { true }, doors);
		oven.SetOvenTouchEnable();
		Host.Tap(go.transform.position);
		Host.Run(0.5f);
		Assert.Equal(new[] { true, false }, doors);
		Assert.Equal("ccats/tool/oven/door1.png", oven.m_door.GetComponent<SpriteRenderer>().sprite.texture.name);
		// A closed door is drawn at sorting order 10, and an opened door goes back to 0.
		Assert.Equal(10, oven.m_door.GetComponent<SpriteRenderer>().sortingOrder);
		oven.DoBake(3f);
		// DoBake(3) finishes between 2.9 and 3.1 s.
		Host.Run(2.9f);
		Assert.Equal(0, baked);
		Host.Run(0.2f);
		Assert.Equal(1, baked);
		Assert.Equal("ccats/tool/oven/oven2.png", go.GetComponent<SpriteRenderer>().sprite.texture.name);
		// the door opened again goes back behind what is put in
		oven.SetOvenTouchEnable();
		Host.Tap(go.transform.position);
		Host.Run(0.5f);
		Assert.Equal(new[] { true, false, true }, doors);
		Assert.Equal(0, oven.m_door.GetComponent<SpriteRenderer>().sortingOrder);
	}

	[Fact]
	public void BakeUtil_CrossFadesTheRawPictureIntoTheBakedOne()
	{
		MakeScenes.Open(0, MakeScenes.Empty);
		var cake = Picture("Cake", GameObject.Find("/GameLayer").transform);
		cake.GetComponent<DynamicAsset>().url = "bake/cake_raw.png";
		var bake = cake.AddComponent<BakeUtil>();
		bake.m_pathPre = "bake/";
		bake.m_backedName = "cake_baked.png";

		// Bake over 2 s: a "temp" sibling keeps the raw picture and the cake switches to the baked
		// one.
		bake.Bake(2);
		Host.Run(1f);
		var raw = cake.transform.parent.Find("temp").GetComponent<SpriteRenderer>();
		Assert.Equal("bake/cake_raw.png", raw.sprite.texture.name);
		Assert.Equal("bake/cake_baked.png", cake.GetComponent<SpriteRenderer>().sprite.texture.name);
		// Halfway through, both alphas are in between, so the two pictures cross-fade.
		Assert.InRange(raw.color.a, 0.1f, 0.9f);
		Assert.InRange(cake.GetComponent<SpriteRenderer>().color.a, 0.1f, 0.9f);
		Host.Run(1.5f);
		// After the fade the temp sibling is removed and the baked picture is fully opaque.
		Assert.Null(cake.transform.parent.Find("temp"));
		Assert.Equal(1f, cake.GetComponent<SpriteRenderer>().color.a, 3);
	}

	// ---- hints and small parts ----

	[Fact]
	public void Indicators_ShowBobbingArrowsAndRemoveThemOneByOneOrAll()
	{
		MakeScenes.Open(0, MakeScenes.Empty);
		var hints = new GameObject("Indicators").AddComponent<Indicators>();
		hints.tipsPrefab = Prefab("op/ToolTips", () => Picture("Arrow", null).AddComponent<ToolTips>().gameObject).GetComponent<ToolTips>();
		Indicators.Instance.showIndicator(new Vector3(-2, 1, 0), "pot");
		Indicators.Instance.showIndicator(new Vector3(2, 0, 0), "cup", ToolTips.Direction.FACE_TOP);
		Transform pot = hints.transform.Find("pot");
		// The default direction turns the arrow to 45 degrees, and FACE_TOP turns it to 180.
		Assert.Equal(45f, pot.eulerAngles.z, 1);
		Assert.Equal(180f, hints.transform.Find("cup").eulerAngles.z, 1);
		Host.Run(0.25f);
		// The pot arrow bobs: -0.2/+0.2 off its point at 0.25 s and -0.1/+0.1 at 0.5 s.
		Assert.Equal(new Vector3(-2.2f, 1.2f, 0).ToString(), pot.position.ToString());
		Host.Run(0.25f);
		Assert.Equal(new Vector3(-2.1f, 1.1f, 0).ToString(), pot.position.ToString());

		Indicators.Instance.removeIndicator("pot");
		// Destroy takes effect at the end of the frame, so a frame is stepped before the children
		// are counted.
		Host.Step();
		Assert.Equal(new[] { "cup" }, hints.transform.Cast<Transform>().Select(c => c.name));
		Indicators.Instance.showIndicator(Vector3.zero, "pan");
		Indicators.Instance.removeIndicators();
		Host.Step();
		Assert.Equal(0, hints.transform.childCount);
	}

	[Fact]
	public void ItemCellAndTextureLoad_TheirCallsChangeWhatTheyShowAndCount()
	{
		MakeScenes.Open(0, MakeScenes.Empty);
		var cell = GameScenes.Ui("Cell", MakeScenes.Canvas).AddComponent<ItemCell>();
		cell.m_Bg = GameScenes.Ui("Bg", cell.transform);
		cell.m_Bg_h = GameScenes.Ui("Bg_h", cell.transform);
		cell.m_Lock = GameScenes.Ui("Lock", cell.transform);
		var load = cell.gameObject.AddComponent<TextureLoad>();
		Host.Step();
		Assert.False(cell.m_Bg_h.activeSelf);
		cell.SetItemHighlight();
		cell.HideBg();
		cell.SetItemLocked(false);
		// After the three calls, Bg is hidden, Bg_h is shown and the lock is hidden.
		Assert.Equal(new[] { false, true, false }, new[] { cell.m_Bg, cell.m_Bg_h, cell.m_Lock }.Select(g => g.activeSelf));
		load.Add();
		load.Add();
		load.Remove();
		// Two Adds and one Remove leave a count of 1.
		Assert.Equal(1, load.count);
	}

	[Fact]
	public void GuideManager_AGuideShownBesideOthersAfterOneIsRemovedTakesAFreePlace()
	{
		MakeScenes.Open(0, MakeScenes.Empty);
		GuideManager guides = GuideManager.Instance;
		Host.Run(0.2f);
		guides.ShowGuideTouch(new Vector3(-1, 0, 0), false);
		guides.ShowGuideTouch(new Vector3(1, 0, 0), false);
		// Removing index 0 and then showing another guide leaves two fingers, not three.
		guides.RemoveGuideTouch(0);
		guides.ShowGuideTouch(new Vector3(0, 1, 0), false);
		Host.Step();
		Assert.Equal(2, guides.transform.Cast<Transform>().Count(c => c.name == "finger_touch"));
	}

	[Fact]
	public void UIEffect_SetToLeaveByTheOppositeSideSlidesOutThere()
	{
		MakeScenes.Open(0, MakeScenes.Empty);
		GameObject panel = Slide(Hidden(Child("Panel", MakeScenes.Canvas)), UIEffect.AppearDirection.Left);
		var effect = panel.GetComponent<UIEffect>();
		effect.disAppearType = UIEffect.DisAppearType.OppositeAppearPoint;
		panel.SetActive(true);
		Host.Step();
		float shown = panel.transform.position.x;
		effect.disAppear(true);
		Host.Run(1.1f);
		// Left by the opposite side, the panel ends one unit to the right of where it was shown,
		// and inactive.
		Assert.Equal(shown + 1, panel.transform.position.x, 3);
		Assert.False(panel.activeSelf);
	}

	[Fact]
	public void Container_ShowShadowHidesTheShadowAndPassesOverAContainerWithoutOne()
	{
		MakeScenes.Open(0, MakeScenes.Empty);
		var pot = MakeScenes.Sprite("Pot", GameObject.Find("/GameLayer").transform, Vector3.zero).AddComponent<Container>();
		Host.Step();
		// The first call comes before any shadow exists and must pass over it; after AddShadow the
		// same call hides the new shadow.
		pot.showShadow(false);
		pot.AddShadow("pot/shadow.png");
		pot.showShadow(false);
		Assert.False(pot.transform.Find("shadow").gameObject.activeSelf);
	}
}
