// The Donut page (DonutMakeScene), its layers in their steps, and its rules.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using D = DonutPage;
using static MakeScenes;

public class DonutTests
{
	/// <summary>
	/// Builds a layer from MakeScenes.Empty. It is passed in every step slot whose layer a test
	/// does not build itself.
	/// </summary>
	static readonly Func<Transform, BaseLayer> E = MakeScenes.Empty;

	// ---- the layers as the scene holds them ----

	/// <summary>An object with the given components under a parent.</summary>
	static GameObject Obj(string name, Transform parent, params Type[] parts)
	{
		var go = new GameObject(name, parts);
		// With worldPositionStays false, the new object sits at its parent's origin until a caller
		// moves it.
		go.transform.SetParent(parent, false);
		return go;
	}

	/// <summary>
	/// A square sprite of size by size pixels with its pivot in the centre. Decorate uses it for
	/// the donut at 200 and Eat for the plate at 300.
	/// </summary>
	static Sprite Picture(int size) => UnityEngine.Sprite.Create(new Texture2D(size, size), new Rect(0, 0, size, size), Vector2.one * 0.5f);

	/// <summary>
	/// Builds the flour step. Powder and salt start on the shelf. The eggs, butter, vanilla, sugar,
	/// milk, sieve, flour spoon, mixers and progress bar start hidden, and the MixFlour test checks
	/// the order in which they appear.
	/// </summary>
	static D.MixFlourLayer MixFlour(Transform root)
	{
		var layer = MakeScenes.Layer<D.MixFlourLayer>(root);
		var t = layer.transform;
		layer.m_bowMat = new Material((Shader)null);
		layer.m_bowl = MakeScenes.Sprite("Bowl", t, new Vector3(0, -1.5f), 1.6f);
		layer.m_bowl.AddComponent<Container>();
		layer.m_Ingredients = Obj("Ingredients", t);
		var shelf = layer.m_Ingredients.transform;
		// Puts a pour tool on the shelf at height 2.5, aimed at the bowl and carrying the given
		// tag.
		GameObject Add(string name, float x, int tag) => PourTool(name, shelf, new Vector3(x, 2.5f), layer.m_bowl, tag);
		layer.m_powder = Add("Powder", -4, 3);
		layer.m_salt = Add("Salt", -3, 4);
		// Two eggs at x -2 and -1, each with a CrackEgg aimed at the bowl. Once poured they are
		// destroyed, not just hidden.
		var eggs = new[] { "Egg0", "Egg1" }.Select((name, i) =>
		{
			var egg = Hidden(MakeScenes.Tool(name, shelf, new Vector3(-2 + i, 2.5f), layer.m_bowl.transform, 6));
			egg.AddComponent<DynamicAsset>();
			var crack = egg.AddComponent<CrackEgg>();
			crack.target = layer.m_bowl;
			crack.crackAnimationPath = "soltevan/Ingredient/egg";
			return egg;
		}).ToArray();
		layer.m_egg0 = eggs[0];
		layer.m_egg1 = eggs[1];
		layer.m_butter = Hidden(Add("Butter", 0, 5));
		layer.m_butter.AddComponent<Container>();
		layer.m_vallina = Hidden(Add("Vallina", 1, 7));
		layer.m_sugar = Hidden(Add("Sugar", 2, 8));
		layer.m_milk = Hidden(Add("Milk", 3, 9));
		layer.m_sieve = MakeScenes.Sprite("Sieve", t, new Vector3(3, 0), 1f);
		layer.m_sieve.AddComponent<Container>();
		// Tapping the sieve calls the layer's OnSieveClick, which is how the tests start and
		// finish sifting.
		layer.m_sieve.AddComponent<SpriteTouch>().onClick.AddListener(layer.OnSieveClick);
		layer.m_sieve.AddComponent<FlourFall>().m_flour = Obj("Flour", layer.m_sieve.transform);
		layer.m_sieve.AddComponent<UIEffect>();
		Hidden(layer.m_sieve);
		layer.m_flour = Hidden(Obj("FlourBag", t, typeof(UIEffect)));
		layer.m_flourSpoon = Hidden(PourTool("FlourSpoon", shelf, new Vector3(4.3f, 1.5f), layer.m_sieve, 2));
		layer.m_flourSpoon.AddComponent<Container>();
		layer.m_flourSpoon.AddComponent<UIEffect>();

		// The two icons are dropped on the bowl, but the whisk and mixer they bring out work over
		// this separate MixArea sprite.
		layer.m_mixCollider = Hidden(MakeScenes.Sprite("MixArea", t, new Vector3(0, -1.5f), 1.2f));
		GameObject Mixer(string name, float x, Transform targets, int tag, bool icon)
		{
			var go = Hidden(MakeScenes.Tool(name, t, new Vector3(x, -2.5f), targets, tag));
			go.AddComponent<UIEffect>().autoShow = icon;
			return go;
		}
		layer.m_mixToolNormalIcon = Mixer("NormalIcon", -4, layer.m_bowl.transform, 0, true);
		layer.m_mixToolElectricIcon = Mixer("ElectricIcon", -2.5f, layer.m_bowl.transform, 1, true);
		layer.m_mixToolNormal = Mixer("Whisk", 0, layer.m_mixCollider.transform, 0, false);
		layer.m_mixToolElectric = Mixer("Mixer", 0, layer.m_mixCollider.transform, 1, false);
		layer.m_mixToolElectric.AddComponent<Agitator>().m_stick = Obj("Stick", layer.m_mixToolElectric.transform);
		layer.m_progress = Hidden(Obj("Progress", t));
		Obj("Bar", layer.m_progress.transform);
		layer.m_progress.AddComponent<Progress>();
		layer.m_progress.AddComponent<UIEffect>();
		// Both mixer icons are listed under the "donut_mixer" lock. The MixFlour test expects
		// dropping the electric one to open a reward ad.
		var locks = layer.gameObject.AddComponent<RewardManager>();
		locks.m_utils = new List<GameObject> { layer.m_mixToolNormalIcon, layer.m_mixToolElectricIcon };
		locks.m_lockKey = "donut_mixer";
		locks.m_lockContent = UnlockManager.UnlockContent.UnlockDecoration;
		return layer;
	}

	/// <summary>A drag bar (scroll view with Viewport/Mask and Content) whose items drop on the colliders under targets.</summary>
	static T Bar<T>(string name, Transform parent, string decType, Transform targets) where T : DragItemScrollViewController
	{
		var bar = GameScenes.Ui(name, parent);
		bar.transform.position = new Vector3(0, 3f);
		bar.AddComponent<ScrollRect>().horizontal = true;
		bar.AddComponent<UIEffect>();
		var view = GameScenes.Ui("Viewport", bar.transform);
		view.AddComponent<Mask>();
		// The controller is added after the Viewport exists and gets its Content under that
		// Viewport. Items load from the "ccats/donut/" path with the given type.
		var c = bar.AddComponent<T>();
		c.m_content = GameScenes.Ui("Content", view.transform);
		c.m_decType = decType;
		c.m_actionTarget = targets.gameObject;
		c.m_autoLoad = true;
		c.m_cellSize = new Vector2(1, 1);
		c.m_pathPre = "ccats/donut/";
		return c;
	}

	static D.MixFlavorLayer MixFlavor(Transform root)
	{
		var layer = MakeScenes.Layer<D.MixFlavorLayer>(root);
		var t = layer.transform;
		// Both bowl materials share one material built with a null shader.
		layer.m_bowlMat = layer.m_bowlSmallMat = new Material((Shader)null);
		layer.m_smallBowls = Obj("SmallBowls", t);
		var bowls = layer.m_smallBowls.transform;
		// Five small bowls at x -4, -2, 0, 2 and 4, each tagged with its own index.
		for (int i = 0; i < 5; i++)
		{
			var bowl = MakeScenes.Sprite("Bowl" + i, bowls, new Vector3(-4 + 2 * i, -2.5f), 1f);
			bowl.AddComponent<Container>();
			bowl.AddComponent<BaseObject>().tag = i;
		}
		// The big bowl is a pour tool aimed at the SmallBowls parent, so any of the five can take
		// its batter.
		layer.m_bowl = PourTool("BigBowl", t, new Vector3(0, 1.5f), layer.m_smallBowls, 0);
		layer.m_bowl.AddComponent<Container>();
		layer.m_bowl.AddComponent<UIEffect>();
		Hidden(Obj("Batter", layer.m_bowl.transform));
		layer.m_spoon = MakeScenes.Tool("Spoon", t, new Vector3(3, 0), bowls);
		layer.m_spoon.AddComponent<DynamicAsset>();
		layer.m_spoon.AddComponent<UIEffect>();
		// Tapping the flavour bottle calls the layer's PourFlavor.
		layer.m_flavorBottle = Hidden(Pourer(Touchable("FlavorBottle", t, Vector3.zero, layer.PourFlavor, 0.6f), null));
		layer.m_mixBowlCount = Hidden(Obj("MixBowlCount", t));
		layer.m_mixBowlCount.AddComponent<MixBowlCount>().m_countNum = Obj("Mark", layer.m_mixBowlCount.transform, typeof(SpriteRenderer), typeof(DynamicAsset));
		layer.m_flavorScrollview = Hidden(Bar<DragItemScrollViewController>("FlavorBar", t, "donut_flavor", bowls).gameObject);
		return layer;
	}

	/// <summary>A hidden bar of cells to tap: view T with its Content.</summary>
	static GameObject ClickBar<T>(string name, Transform parent, out T view) where T : Component
	{
		var bar = Hidden(Obj(name, parent, typeof(RectTransform), typeof(ScrollRect), typeof(UIEffect)));
		// The Content child is made before the controller is added. The ChooseModule and Decorate
		// builders look it up by the name "Content".
		GameScenes.Ui("Content", bar.transform);
		view = bar.AddComponent<T>();
		return bar;
	}

	static D.ChooseModuleLayer ChooseModule(Transform root)
	{
		var layer = MakeScenes.Layer<D.ChooseModuleLayer>(root);
		// The OK tick starts with no parent. The ChooseModule test expects it to move under the
		// chosen cell.
		layer.m_ok = Hidden(Obj("Ok", null));
		var bar = ClickBar("ModuleBar", layer.transform, out layer.m_scrollview);
		layer.m_scrollview.m_decType = "donut_module";
		layer.m_scrollview.m_content = bar.transform.Find("Content").gameObject;
		layer.m_scrollview.m_itemPrefab = Cell("test/DonutCell");
		layer.m_scrollview.m_autoLoad = true;
		var locks = bar.AddComponent<RewardManager>();
		locks.m_utils = new List<GameObject>();
		locks.m_lockContent = UnlockManager.UnlockContent.UnlockDecoration;
		return layer;
	}

	static readonly Vector3 Mould = new Vector3(0, 0.8f);
	/// <summary>
	/// Scoop is where bowl 0 sits. The bowls are spaced 2 units apart, so they stand at x -3, -1,
	/// 1, 3 and 5.
	/// </summary>
	static readonly Vector3 Scoop = new Vector3(-3, -2.8f);

	/// <summary>
	/// Cavity offsets along the mould, from x -1.6 to 1.6 in steps of 0.8. For example, Mould +
	/// Cavity(3) is (0.8, 0.8) in the world.
	/// </summary>
	static Vector3 Cavity(int i) => new Vector3(-1.6f + 0.8f * i, 0);

	static D.PourBatterLayer PourBatter(Transform root)
	{
		// Registers four mould prefabs, Module0 to Module3, each with five cavity sprites tagged 0
		// to 4.
		for (int s = 0; s < 4; s++)
			Host.RegisterPrefab("soltevan/Prefab/Module" + s, () =>
			{
				var mould = new GameObject("Module");
				for (int i = 0; i < 5; i++)
					MakeScenes.Sprite("Cavity" + i, mould.transform, Cavity(i), 0.6f).AddComponent<BaseObject>().tag = i;
				return mould;
			});
		var layer = MakeScenes.Layer<D.PourBatterLayer>(root);
		var t = layer.transform;
		layer.m_spoonMat = layer.m_bowlSmallMat = new Material((Shader)null);
		layer.m_smallBowls = Obj("SmallBowls", t);
		layer.m_smallBowls.AddComponent<UIEffect>().autoShow = true;
		for (int i = 0; i < 5; i++)
			MakeScenes.Sprite("Bowl" + i, layer.m_smallBowls.transform, Scoop + new Vector3(2 * i, 0), 1f).AddComponent<Container>();
		layer.m_module = Obj("Module", t, typeof(SpriteRenderer), typeof(DynamicAsset), typeof(Container));
		layer.m_module.transform.position = Mould;
		layer.m_module.AddComponent<UIEffect>().autoShow = true;
		layer.m_spoon = MakeScenes.Tool("Spoon", t, new Vector3(3, -1), layer.m_smallBowls.transform);
		layer.m_spoon.AddComponent<Container>();
		layer.m_spoon.AddComponent<UIEffect>();
		layer.m_guides = Obj("Guides", t);
		// The colour guide starts hidden. Carry reports whether it has turned on.
		layer.m_colorGuid = Hidden(Obj("Light", layer.m_guides.transform, typeof(SpriteRenderer), typeof(DynamicAsset)));
		return layer;
	}

	static D.AddGilterLayer AddGilter(Transform root)
	{
		var layer = MakeScenes.Layer<D.AddGilterLayer>(root);
		var t = layer.transform;
		layer.m_plate = MakeScenes.Sprite("Plate", t, new Vector3(3, -1), 2f);
		layer.m_donut = Obj("Donut", layer.m_plate.transform, typeof(SpriteRenderer), typeof(SpriteDrag), typeof(SortLayerManager));
		// The glitter sprite starts with no parent. The AddGilter test expects it to end up under
		// the donut.
		layer.m_donutGilter = Obj("Gilter", null, typeof(SpriteRenderer), typeof(DynamicAsset));
		// Tapping the shaker calls the layer's PourFlavor.
		layer.m_bottle = Hidden(Pourer(Touchable("Shaker", t, Vector3.zero, layer.PourFlavor, 0.6f), layer.m_donut));
		layer.m_bottle.AddComponent<Bottle>().m_lid = Hidden(Obj("Lid", layer.m_bottle.transform));
		layer.m_scrollview = Bar<DragItemScrollViewController>("GilterBar", t, "donut_gilter", layer.m_plate.transform).gameObject;
		return layer;
	}

	static D.DecorateLayer Decorate(Transform root)
	{
		var layer = MakeScenes.Layer<D.DecorateLayer>(root);
		var t = layer.transform;
		layer.m_typeScrollView = ClickBar("TypeBar", t, out TypeScrollViewController types);
		types.m_content = layer.m_typeScrollView.transform.Find("Content").gameObject;
		types.m_itemPrefab = Cell("test/DonutCell");
		layer.m_decorateionScrollView = ClickBar("DecorationBar", t, out ScrollViewController items);
		items.m_content = layer.m_decorateionScrollView.transform.Find("Content").gameObject;
		items.m_itemPrefab = Cell("test/DonutCell");
		layer.m_banner = Hidden(Obj("Banner", null, typeof(UIEffect)));
		layer.m_plate = Obj("Plate", null, typeof(UIEffect));
		layer.m_plate.transform.position = new Vector3(0, -3);
		layer.m_fruit = Obj("Donut", t, typeof(SpriteRenderer), typeof(SortLayerManager));
		layer.m_fruit.GetComponent<SpriteRenderer>().sprite = Picture(200);
		layer.m_foodShapCols = Obj("Shapes", layer.m_fruit.transform);
		// Four shape sprites under the donut, one for each shape index.
		for (int s = 0; s < 4; s++)
			MakeScenes.Sprite("Shape" + s, layer.m_foodShapCols.transform, Vector3.zero, 2f);
		layer.m_decorations = Obj("Decorations", null).transform;
		// The capture covers a 3 by 3 square around the donut and draws into the painter on
		// EatCanvas, which Eat reuses.
		layer.m_capture = Obj("Capture", null).AddComponent<ScreenCaptureRect>();
		layer.m_capture.m_leftTop = new Vector3(-1.5f, 1.5f);
		layer.m_capture.m_rightBottom = new Vector3(1.5f, -1.5f);
		layer.m_capture.m_target = layer.m_fruit;
		layer.m_capture.m_painter = Obj("EatCanvas", null).AddComponent<RenderTexturePainter>();
		return layer;
	}

	/// <summary>The Eat layer; it bites the food that Decorate's capture (the scene's one) put on the canvas.</summary>
	static D.EatLayer Eat(Transform root)
	{
		var layer = MakeScenes.Layer<D.EatLayer>(root);
		// Needs a ScreenCaptureRect already in the scene. With none, m_capture is null and the
		// next line throws.
		layer.m_capture = UnityEngine.Object.FindObjectOfType<ScreenCaptureRect>();
		layer.m_foodRender = layer.m_capture.m_painter;
		layer.m_plate = Obj("Plate", layer.transform, typeof(SpriteRenderer));
		layer.m_plate.GetComponent<SpriteRenderer>().sprite = Picture(300);
		layer.m_tapEat = Hidden(Obj("TapToEat", null, typeof(UIEffect)));
		return layer;
	}

	// ---- the player's input ----

	static void Drop(GameObject go, GameObject on, float wait = 3f)
	{
		Host.DragSprite(go, on.transform.position);
		Host.Run(wait);
	}

	/// <summary>
	/// Presses on the tool, moves it to the given point, keeps it held there for the given number
	/// of seconds, then releases it at that point.
	/// </summary>
	static void Hold(GameObject tool, Vector3 over, float seconds)
	{
		Host.PointerDown(tool.transform.position);
		Host.PointerMove(over);
		Host.Run(seconds);
		Host.PointerUp(over);
	}

	/// <summary>
	/// Counts what has landed in a container: the number of children under its foodRoot.
	/// </summary>
	static int Foods(GameObject container) => container.GetComponent<Container>().foodRoot.transform.childCount;


	// ---- the jobs ----

	[Fact]
	public void MixFlour_BatchesSieveAndMixerFillTheBowlThenTheNextStep()
	{
		var page = MakeScenes.Open(0, MixFlour, E);
		var layer = (D.MixFlourLayer)page.m_layers[0];
		Assert.Equal("food1.0_core_glitterdonuts", ModuleManager.Instance.enteredModules.Last());
		Assert.False(layer.m_egg0.activeSelf);
		// Powder and salt have to go in before the eggs and butter appear.
		Drop(layer.m_powder, layer.m_bowl);
		Drop(layer.m_salt, layer.m_bowl);
		Assert.True(layer.m_egg0.activeSelf && layer.m_egg1.activeSelf && layer.m_butter.activeSelf);
		GameObject egg = layer.m_egg0;
		Drop(layer.m_egg0, layer.m_bowl, 3.5f);
		Drop(layer.m_egg1, layer.m_bowl, 3.5f);
		// The egg has been destroyed. Unity's == reports a destroyed object as null.
		Assert.True(egg == null);
		Drop(layer.m_butter, layer.m_bowl);
		Assert.True(layer.m_vallina.activeSelf && layer.m_milk.activeSelf && layer.m_sugar.activeSelf);
		foreach (var go in new[] { layer.m_vallina, layer.m_milk, layer.m_sugar })
			Drop(go, layer.m_bowl);
		// Seven ingredients in, seven foods in the bowl.
		Assert.Equal(7, Foods(layer.m_bowl));
		Assert.True(layer.m_sieve.activeSelf && layer.m_flourSpoon.activeSelf);

		// Three spoonfuls into the sieve use up the flour spoon, which then hides.
		for (int i = 0; i < 3; i++)
			Drop(layer.m_flourSpoon, layer.m_sieve);
		Assert.False(layer.m_flourSpoon.activeSelf);
		Host.Tap(layer.m_sieve.transform.position);
		Host.Run(2.1f);
		// Forty frames of tilt alternating between +0.5 and -0.5 shake the sieve.
		for (int i = 0; i < 40; i++)
		{
			Host.Tilt(new Vector3(i % 2 == 0 ? 0.5f : -0.5f, 0, 0));
			Host.Step();
		}
		Host.Run(2.1f);
		// The mixer icons stay hidden until the sieve is tapped a second time.
		Assert.False(layer.m_mixToolNormalIcon.activeSelf);
		Host.Tap(layer.m_sieve.transform.position);
		Host.Run(3.5f);
		// Sifting takes the bowl from 7 foods to 10.
		Assert.Equal(10, Foods(layer.m_bowl));
		Assert.False(layer.m_sieve.activeSelf);

		Assert.True(layer.m_mixToolNormalIcon.activeSelf && layer.m_mixToolElectricIcon.activeSelf);
		// The electric icon asks for a reward ad, and its mixer stays hidden.
		Drop(layer.m_mixToolElectricIcon, layer.m_bowl, 0.5f);
		Assert.NotNull(UnityEngine.Object.FindObjectOfType<RewardAds>());
		Assert.False(layer.m_mixToolElectric.activeSelf);
		Drop(layer.m_mixToolNormalIcon, layer.m_bowl, 1.5f);
		Assert.True(layer.m_mixToolNormal.activeSelf);
		Assert.False(layer.m_mixToolNormalIcon.activeSelf);
		Host.PointerDown(layer.m_mixToolNormal.transform.position);
		Host.PointerMove(layer.m_bowl.transform.position);
		Host.Run(10f);
		// After 10 s of mixing the bar is about 0.6 full. After 17 s it is full and the bowl's
		// first food is the mixture.
		Assert.InRange(layer.m_progress.transform.GetChild(0).localScale.x, 0.55f, 0.65f);
		Host.Run(7f);
		Host.PointerUp(layer.m_bowl.transform.position);
		Assert.Equal(1f, layer.m_progress.transform.GetChild(0).localScale.x);
		Assert.Equal("mixture", layer.m_bowl.GetComponent<Container>().foodRoot.transform.GetChild(0).name);
		Host.Run(3f);
		// The step moves from 0 to 1 only once the mixing is done.
		Assert.Equal(1, page.Step());
	}

	/// <summary>Opens the colour step and pours the batter from the big bowl into the five small ones.</summary>
	static D.MixFlavorLayer OpenMixFlavorPoured(out GamePageManager page)
	{
		// Opens at step 1. Only slot 1 is a real layer and the other three are empty.
		page = MakeScenes.Open(1, E, MixFlavor, E, E);
		var layer = (D.MixFlavorLayer)page.m_layers[1];
		for (int i = 0; i < 5; i++)
			Drop(layer.m_bowl, layer.m_smallBowls.transform.GetChild(i).gameObject);
		return layer;
	}

	[Fact]
	public void MixFlavor_FiveBowlsEachColouredAndStirredThenTheNextStep()
	{
		var layer = OpenMixFlavorPoured(out var page);
		var bowls = layer.m_smallBowls.transform;
		// Once the batter has gone into all five small bowls, the big bowl hides and each small
		// bowl holds one food.
		Assert.False(layer.m_bowl.activeSelf);
		Assert.All(Enumerable.Range(0, 5), i => Assert.Equal(1, Foods(bowls.GetChild(i).gameObject)));
		var bar = layer.m_flavorScrollview.GetComponent<DragItemScrollViewController>();
		// Bowl b takes colour item colours[b]. At the end, m_flavorsIndex equals this array.
		int[] colours = { 2, 0, 3, 1, 4 };
		for (int b = 0; b < 5; b++)
		{
			Host.Run(1.5f);
			Host.DragUI(bar.GetItem(colours[b]), bowls.GetChild(b).position);
			Assert.True(layer.m_flavorBottle.activeSelf);
			// Even bowls are poured by tilting -0.6 for one frame and odd bowls by tapping the
			// bottle. Both ways pour.
			if (b % 2 == 0)
			{
				Host.Tilt(new Vector3(-0.6f, 0, 0));
				Host.Step();
				Host.Tilt(Vector3.zero);
			}
			else
				Host.Tap(layer.m_flavorBottle.transform.position);
			Host.Run(3.3f);
			// The count mark shows 1 after the first bowl and 5 after the last.
			Assert.Equal("ccats/donut/tip/mark_" + (b + 1) + ".png", layer.m_mixBowlCount.GetComponent<MixBowlCount>().m_countNum.GetComponent<DynamicAsset>().url);
			Hold(layer.m_spoon, bowls.GetChild(b).position, 7f);
		}
		Assert.Equal(colours, GameDatas.Instance.m_flavorsIndex);
		// Finishing the fifth bowl leaves the page on step 1 at first. It moves to step 2 within 2
		// s.
		Assert.Equal(1, page.Step());
		Host.Run(2f);
		Assert.Equal(2, page.Step());
	}

	[Fact]
	public void ChooseModule_ATappedMouldIsTickedSlidesInAndNextGoesOn()
	{
		var page = MakeScenes.Open(2, E, E, ChooseModule, E);
		var layer = (D.ChooseModuleLayer)page.m_layers[2];
		Host.Run(0.5f);
		var cells = layer.m_scrollview.m_content.transform;
		Assert.Equal(4, cells.childCount);
		// Cell 1 opens a reward ad and does not tick.
		Host.Click(cells.GetChild(1).gameObject);
		Assert.False(layer.m_ok.activeSelf);
		Assert.NotNull(UnityEngine.Object.FindObjectOfType<RewardAds>());
		Host.Click(cells.GetChild(2).gameObject);
		Host.Run(1f);
		Assert.Same(cells.GetChild(2), layer.m_ok.transform.parent);
		Assert.Equal(2, GameDatas.Instance.m_shapeIndex);
		var mould = layer.GetComponentsInChildren<DynamicAsset>().Single(a => a.url == "ccats/donut/module/module/2.png");
		// Choosing cell 2 sets shape index 2 and slides that mould in to (0, -1.8).
		Assert.Equal(new Vector3(0, -1.8f), mould.transform.position);
		ClickHud(GameUIManager.sNext);
		// Next leaves the page on step 2 at first. It moves to step 3 within 0.5 s.
		Assert.Equal(2, page.Step());
		Host.Run(0.5f);
		Assert.Equal(3, page.Step());
	}

	static D.PourBatterLayer OpenPourBatter(out GamePageManager page)
	{
		page = MakeScenes.Open(3, () =>
		{
			GameDatas.Instance.m_shapeIndex = 1;
			// Runs before the layers open: shape 1 and the flavours of the five bowls, in bowl
			// order.
			GameDatas.Instance.m_flavorsIndex = new[] { 5, 1, 7, 3, 0 };
		}, E, E, E, PourBatter, E);
		Host.Run(1.8f);
		return (D.PourBatterLayer)page.m_layers[3];
	}

	/// <summary>Scoops the current bowl and carries the batter over a cavity; says whether the cavity lit up.</summary>
	static bool Carry(D.PourBatterLayer layer, int cavity)
	{
		// Drops the spoon on the Scoop spot to fill it, then holds it over the cavity for one
		// frame. The pointer stays down, so the caller must call PointerUp.
		Host.DragSprite(layer.m_spoon, Scoop);
		Host.Run(2f);
		Host.PointerDown(layer.m_spoon.transform.position);
		Host.PointerMove(Mould + Cavity(cavity));
		Host.Step();
		return layer.m_colorGuid.activeSelf;
	}

	[Fact]
	public void PourBatter_EachCavityKeepsTheColourOfTheBowlItWasFilledFrom()
	{
		var layer = OpenPourBatter(out var page);
		// The k-th carry takes flavour k of {5,1,7,3,0}. So cavity 3 gets 5, cavity 0 gets 1,
		// cavity 4 gets 7, cavity 1 gets 3 and cavity 2 gets 0, which reads {1,3,0,5,7} in cavity
		// order.
		int[] order = { 3, 0, 4, 1, 2 };
		foreach (int cavity in order)
		{
			Assert.True(Carry(layer, cavity));
			// The guide image named for the hovered cavity, numbered cavity + 1, lights up.
			Assert.Equal("soltevan/donut/tip/mould2_brighten" + (cavity + 1) + ".png", layer.m_colorGuid.GetComponent<DynamicAsset>().url);
			Host.PointerUp(Mould + Cavity(cavity));
			Host.Run(4.6f);
		}
		Assert.Equal(new[] { 1, 3, 0, 5, 7 }, GameDatas.Instance.m_flavorsIndex);
		Host.Run(3f);
		var batter = layer.m_module.GetComponent<Container>().foodRoot.transform;
		// Each cavity's batter image is numbered its flavour + 1. For example, flavour 1 in cavity
		// 0 gives 2.
		Assert.Equal(new[] { 2, 4, 1, 6, 8 }.Select(f => "ccats/soltevan/donut/flavor/module/" + f + ".png"),
			batter.Cast<Transform>().Select(b => b.GetComponent<DynamicAsset>().url));
		Assert.Equal(3, page.Step());
		Host.Run(0.6f);
		Assert.Equal(4, page.Step());
	}

	[Fact]
	public void PourBatter_AFilledCavityTakesNoOtherBowl()
	{
		var layer = OpenPourBatter(out _);
		Carry(layer, 0);
		Host.PointerUp(Mould + Cavity(0));
		Host.Run(4.6f);
		// Over the filled cavity 0 the guide stays off, and cavity 0 keeps flavour 5.
		Assert.False(Carry(layer, 0));
		Host.PointerUp(Mould + Cavity(0));
		Host.Run(3f);
		Assert.Equal(5, GameDatas.Instance.m_flavorsIndex[0]);
		Host.DragSprite(layer.m_spoon, Mould + Cavity(1));
		Host.Run(3f);
		// The bowl refused by cavity 0 still fills cavity 1 with its flavour 1.
		Assert.Equal(new[] { 5, 1 }, GameDatas.Instance.m_flavorsIndex.Take(2));
	}

	[Fact]
	public void AddGilter_AShakerTappedOverTheDonutGlittersItThenTheNextStep()
	{
		// Opens at step 6 with shape 2. The 6.1 s wait comes before the glitter bar is used.
		var page = MakeScenes.Open(6, () => GameDatas.Instance.m_shapeIndex = 2, E, E, E, E, E, E, AddGilter, E);
		var layer = (D.AddGilterLayer)page.m_layers[6];
		Host.Run(6.1f);
		var bar = layer.m_scrollview.GetComponent<DragItemScrollViewController>();
		Host.DragUI(bar.GetItem(3), layer.m_plate.transform.position);
		Assert.True(layer.m_bottle.activeSelf);
		// Dropping item 3 on the plate hides that item and brings out the shaker.
		Assert.False(bar.GetItem(3).activeSelf);
		Host.Tap(layer.m_bottle.transform.position);
		// The tap on the shaker records item 3 as the cream index.
		Assert.Equal(3, GameDatas.Instance.m_creamIndex);
		Host.Run(1.5f);
		Assert.Equal("ccats/donut/cake/gilter/3/4.png", layer.m_donutGilter.GetComponent<DynamicAsset>().url);
		Assert.Same(layer.m_donut.transform, layer.m_donutGilter.transform.parent);
		Assert.Equal(6, page.Step());
		Host.Run(0.5f);
		Assert.Equal(7, page.Step());
	}

	static D.DecorateLayer OpenDecorate(out GamePageManager page)
	{
		// Opens at step 7 with Decorate, Eat and Serve in slots 7 to 9. Eat finds the capture that
		// Decorate made.
		page = MakeScenes.Open(7, () => GameDatas.Instance.m_shapeIndex = 1, E, E, E, E, E, E, E, Decorate, Eat, Serve);
		Host.Run(1.5f);
		return (D.DecorateLayer)page.m_layers[7];
	}

	[Fact]
	public void Decorate_StickersOnTheDonutResetThenNextAndServeKeepsACopyForStepNine()
	{
		var layer = OpenDecorate(out var page);
		Host.Click(layer.m_typeScrollView.GetComponent<TypeScrollViewController>().m_content.transform.Find("candy").gameObject);
		var items = layer.m_decorateionScrollView.GetComponent<ScrollViewController>();
		Assert.Equal(12, items.m_content.transform.childCount);
		Host.Click(items.m_content.transform.GetChild(3).gameObject);
		// A tap on the donut places candy item 3. The tap at (4, 2.5), off the donut, places
		// nothing.
		Host.Tap(new Vector3(0.3f, 0.2f));
		Host.Tap(new Vector3(4, 2.5f));
		Assert.Equal(new[] { "decoration/candy/4.png" }, layer.m_decorations.Cast<Transform>().Select(d => d.GetComponent<DynamicAsset>().url));
		// One DynamicAsset object also appears under the layer, and it is gone after 2.2 s.
		Assert.Single(layer.transform.Cast<Transform>(), c => c.GetComponent<DynamicAsset>() != null);
		Host.Run(2.2f);
		Assert.DoesNotContain(layer.transform.Cast<Transform>(), c => c.GetComponent<DynamicAsset>() != null);
		ClickHud(GameUIManager.sReset);
		Assert.Equal(0, layer.m_decorations.childCount);
		Host.Tap(new Vector3(-0.5f, 0));
		Host.Tap(new Vector3(0.5f, 0));
		ClickHud(GameUIManager.sNext);
		Host.Run(1.5f);
		// Next hides Next, Reset and the type bar, and shows Eat and Serve.
		Assert.False(Shown(GameUIManager.sNext) || Shown(GameUIManager.sReset) || layer.m_typeScrollView.activeSelf);
		Assert.True(Shown(GameUIManager.sEat) && Shown(GameUIManager.sServe));
		// The capture is stored under its object's name, "Capture".
		Assert.True(GameDatas.Instance.m_captureDic.ContainsKey("Capture"));
		ClickHud(GameUIManager.sServe);
		var served = GameDatas.Instance.m_serveFood;
		Assert.False(served.activeSelf);
		// Serve keeps an inactive copy of the food, holding the two decorations placed after
		// Reset.
		Assert.Equal(2, served.transform.Find("Decorations").childCount);
		Host.Run(0.5f);
		Assert.Equal(9, page.Step());
	}

	[Fact]
	public void Decorate_TheExtraSprinklePiecesLandWhereTheDonutIsTapped()
	{
		var layer = OpenDecorate(out _);
		// The donut is moved to (1, 0), so a tap at (1.2, 0.2) lands on it.
		layer.m_fruit.transform.position = new Vector3(1, 0);
		Host.Click(layer.m_typeScrollView.GetComponent<TypeScrollViewController>().m_content.transform.Find("sprinkle").gameObject);
		Host.Click(layer.m_decorateionScrollView.GetComponent<ScrollViewController>().m_content.transform.GetChild(5).gameObject);
		var at = new Vector3(1.2f, 0.2f);
		Host.Tap(at);
		Assert.Equal(3, layer.m_decorations.childCount);
		// One tap with sprinkle item 5 places three pieces, each within 0.6 of the tap.
		Assert.All(layer.m_decorations.Cast<Transform>(), d => Assert.InRange(Vector3.Distance(d.position, at), 0, 0.6f));
	}

	[Fact]
	public void Eat_BitesUntilHalfIsGoneThenEatAgainAndNextBackToChoose()
	{
		var layer = OpenDecorate(out var page);
		ClickHud(GameUIManager.sNext);
		Host.Run(1f);
		ClickHud(GameUIManager.sEat);
		Host.Run(0.5f);
		Assert.Equal(8, page.Step());
		var eat = (D.EatLayer)page.m_layers[8];
		Assert.True(Shown(GameUIManager.sBack));
		// Six bites, at x -0.8, 0 and 0.8, each at y -0.5 and 0.5. Eat Again stays hidden before
		// every bite.
		foreach (var bite in new[] { -0.8f, 0, 0.8f }.SelectMany(x => new[] { new Vector3(x, -0.5f), new Vector3(x, 0.5f) }))
		{
			Assert.False(Shown(GameUIManager.sEatAgain));
			Host.Tap(bite);
		}
		Host.Run(0.5f);
		Assert.True(Shown(GameUIManager.sEatAgain) && Shown(GameUIManager.sNext));
		// After the bites, at most half of the captured food is left opaque. Eat Again restores it
		// to fully opaque.
		Assert.True(eat.m_capture.CaculateTransparentPercent("EatLayer") <= 0.5f);
		ClickHud(GameUIManager.sEatAgain);
		Assert.Equal(1f, eat.m_capture.CaculateTransparentPercent("EatLayer"));
		ClickHud(GameUIManager.sNext);
		Host.Run(1f);
		Assert.Equal("ChooseScene", GameScenes.LastScene);
	}

	[Fact]
	public void SauceBar_HoldsTheSaucesThenTheJamsAndBothDropOnTheSecondTarget()
	{
		SauceScrollViewController bar = null;
		GameObject donut = null;
		var dropped = new List<GameObject>();
		// This layer builder adds the donut and the sauce bar itself, then returns the Empty layer
		// for the page.
		MakeScenes.Open(0, root =>
		{
			donut = MakeScenes.Sprite("Donut", root, new Vector3(0, -1), 2f);
			bar = Bar<SauceScrollViewController>("SauceBar", root, "donut_sauce", root);
			bar.m_decType2 = "donut_jam";
			bar.m_prefab2 = Resources.Load<GameObject>("ccats/Prefab/UIDragItem");
			bar.m_actionTarget2 = donut;
			bar.onDragActionTriggerEvent += (go, col) => dropped.Add(go);
			return E(root);
		});
		var list = bar.GetItemList();
		Assert.Equal(10, list.Count);
		Assert.Equal("ccats/donut/sauce/1.png", list[0].GetComponent<DynamicAsset>().url);
		Assert.Equal("ccats/donut/jam/5.png", list[9].GetComponent<DynamicAsset>().url);
		// The bar lists five sauces with flag 0, then five jams with flag 1.
		Assert.Equal(new[] { 0, 0, 0, 0, 0, 1, 1, 1, 1, 1 }, list.Select(i => i.GetComponent<Bottle>().flag));
		Host.Run(6.1f);
		Vector3 slot = list[2].transform.position;
		Host.DragUI(list[2], new Vector3(3, 1));
		Host.Run(0.6f);
		Assert.Empty(dropped);
		// A drop at (3, 1), away from any target, fires no event and returns the item to its slot
		// within 0.001.
		Assert.True((slot - list[2].transform.position).magnitude < 0.001f);
		Host.DragUI(list[1], donut.transform.position);
		Host.DragUI(list[7], donut.transform.position);
		// A sauce and a jam dropped on the second target each fire one event, in the order they
		// were dropped.
		Assert.Equal(new[] { list[1], list[7] }, dropped);
	}

	// ---- the rules ----

	[Fact]
	public void MixFlour_AnIngredientDroppedWhileAnotherPoursGoesBack()
	{
		var page = MakeScenes.Open(0, MixFlour, E);
		var layer = (D.MixFlourLayer)page.m_layers[0];
		Vector3 shelf = layer.m_salt.transform.position;
		Host.DragSprite(layer.m_powder, layer.m_bowl.transform.position);
		Host.DragSprite(layer.m_salt, layer.m_bowl.transform.position);
		Host.Run(1f);
		// Salt dragged while the powder is still pouring returns to its shelf spot within 1 s.
		Assert.Equal(shelf, layer.m_salt.transform.position);
		Host.Run(2f);
		Assert.Equal(1, Foods(layer.m_bowl));
		// Only the powder has landed, so the eggs are still hidden.
		Assert.False(layer.m_egg0.activeSelf);
		Drop(layer.m_salt, layer.m_bowl);
		Assert.Equal(2, Foods(layer.m_bowl));
		Assert.True(layer.m_egg0.activeSelf);
	}

	[Fact]
	public void MixFlavor_AColourReleasedOffTheNextBowlLeavesTheTiltOff()
	{
		var layer = OpenMixFlavorPoured(out _);
		var bowls = layer.m_smallBowls.transform;
		var bar = layer.m_flavorScrollview.GetComponent<DragItemScrollViewController>();
		Host.Run(1.5f);
		Host.DragUI(bar.GetItem(2), bowls.GetChild(0).position);
		Host.Tap(layer.m_flavorBottle.transform.position);
		Host.Run(3.3f);
		Hold(layer.m_spoon, bowls.GetChild(0).position, 7f);
		Host.Run(1.5f);
		// The colour is released at (0, 0.5), not on bowl 1. The tilt that follows pours nothing,
		// and bowl 1 keeps only its batter.
		Host.DragUI(bar.GetItem(0), new Vector3(0, 0.5f));
		Host.Tilt(new Vector3(-0.6f, 0, 0));
		Host.Step();
		Host.Tilt(Vector3.zero);
		Host.Run(3.3f);
		Assert.Equal(1, Foods(bowls.GetChild(1).gameObject));
	}
}
