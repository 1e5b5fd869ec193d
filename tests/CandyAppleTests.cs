// The Candy Apple page (CandyAppleMakeScene): each step through the page driver and the player's input,
// entered with GameDatas as the earlier steps leave it; then the rules (a missed tap drops the decoration, the eaten
// percentage shows Next).
using System;
using System.Linq;
using CandyApplePage;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using UI = GameUIManager;
using static MakeScenes;

/// <summary>
/// Each test builds only the layers under test with the builders below, pads the earlier steps with
/// empty layers through OpenAt, sets GameDatas as earlier steps would, and then drives the page
/// with Host's clock and input; a step number asserted with page.Step() is that layer's index in
/// the padded list.
/// </summary>
public class CandyAppleTests
{
	// ---- the layers as the scene holds them ----

	static BaseLayer ChooseFruit(Transform root)
	{
		var layer = MakeScenes.Layer<ChooseFruitLayer>(root);
		// The freezer gets a UIEffect that slides in from the left with autoShow set, so the fruit
		// test only runs time, 1.5 s, and then checks that the module was entered and the door
		// opened.
		var slide = MakeScenes.Freezer(layer.transform, new Vector3(-3, 0, 0)).GetComponent<UIEffect>();
		slide.appearDirection = UIEffect.AppearDirection.Left;
		slide.autoShow = true;
		layer.m_freezer = slide.gameObject;
		layer.m_basket = MakeScenes.Sprite("Basket", layer.transform, new Vector3(3, -1, 0), 2f);
		// Four fruits at x = -4, -3.3, -2.6 and -1.9, all aimed at the basket; the last argument
		// is the fruit's own index i, which the test reads back as m_flavorIndex (fruit 2 dropped
		// gives 2).
		layer.m_foodList = Enumerable.Range(0, 4)
			.Select(i => MakeScenes.Tool("Fruit" + i, layer.transform, new Vector3(-4 + 0.7f * i, -1, 0), layer.m_basket.transform, i)).ToArray();
		return layer;
	}

	static BaseLayer ChooseStick(Transform root)
	{
		var layer = MakeScenes.Layer<ChooseStickLayer>(root);
		// The stick bar and the Ok tick hang on the shared canvas, not under the layer, and both
		// start inactive; the stick test waits 1 s before it taps a cell.
		var view = GameScenes.Ui("StickScrollView", MakeScenes.Canvas);
		view.AddComponent<ScrollRect>().horizontal = true;
		Slide(view, UIEffect.AppearDirection.down);
		layer.m_scrollview = view.AddComponent<ScrollViewController>();
		layer.m_scrollview.m_decType = "candyapple_stick";
		layer.m_scrollview.m_content = GameScenes.Ui("Content", view.transform);
		layer.m_scrollview.m_itemPrefab = Cell("ca/Cell");
		layer.m_scrollview.m_pathPre = "ccats/candyapple/dec/stick_icon/";
		layer.m_scrollview.m_autoLoad = true;
		view.SetActive(false);
		layer.m_ok = GameScenes.Ui("Ok", MakeScenes.Canvas);
		layer.m_ok.SetActive(false);
		return layer;
	}

	static BaseLayer CutFruit(Transform root)
	{
		// Registers the prefabs CreamFruit0 to CreamFruit3 with Host, each a holder with four
		// pictures named "0" to "3" at x = -0.45, -0.15, 0.15 and 0.45, carrying the urls piece0
		// to piece3.
		for (int f = 0; f < 4; f++)
			Host.RegisterPrefab("soltevan/Prefab/CreamFruit" + f, () =>
			{
				var fruit = new GameObject("CreamFruit");
				for (int k = 0; k < 4; k++)
					Picture(k.ToString(), fruit.transform, new Vector3(0.3f * k - 0.45f, 0, 0)).GetComponent<DynamicAsset>().url = "candyapple/fruit/cut/piece" + k + ".png";
				return fruit;
			});
		// global:: makes the name resolve to the global CutFruitLayer even where the imported
		// CandyApplePage namespace declares a type of the same name; the same holds in the cut
		// test.
		var layer = MakeScenes.Layer<global::CutFruitLayer>(root);
		layer.m_board = MakeScenes.Sprite("Board", layer.transform, new Vector3(0, -1, 0), 3f);
		Slide(layer.m_board, UIEffect.AppearDirection.Left);
		layer.m_fruits = Child("Fruits", layer.transform, new Vector3(0, -0.8f, 0));
		layer.m_fruits.AddComponent<BoxCollider2D>().size = new Vector2(2, 1.5f);
		layer.m_knife = MakeScenes.Tool("Knife", layer.transform, new Vector3(4, 1, 0), layer.m_board.transform);
		// Order 20 draws the knife over the sprites of the same sorting layer that have a lower
		// order.
		layer.m_knife.GetComponent<SpriteRenderer>().sortingOrder = 20;
		Slide(layer.m_knife, UIEffect.AppearDirection.Right, true);
		layer.m_plate = Child("Plate", layer.transform, new Vector3(0, -2, 0));
		Slide(layer.m_plate, UIEffect.AppearDirection.down);
		layer.m_plate.AddComponent<Container>();
		return layer;
	}

	static BaseLayer StickFruit(Transform root)
	{
		var layer = MakeScenes.Layer<StickFruitLayer>(root);
		layer.m_plate = Child("Plate", layer.transform, new Vector3(-3, -2, 0));
		layer.m_plate.AddComponent<Container>();
		layer.m_stickFood = Child("StickFood", layer.transform, new Vector3(2, 0, 0));
		Slide(layer.m_stickFood, UIEffect.AppearDirection.Right, true);
		layer.m_fruit = MakeScenes.Sprite("Fruit", layer.transform, new Vector3(-3, -1.5f, 0));
		layer.m_stick = MakeScenes.Sprite("Stick", layer.m_stickFood.transform, new Vector3(2, 0.5f, 0), 0.5f);
		foreach (var go in new[] { layer.m_fruit, layer.m_stick })
		{
			go.AddComponent<DynamicAsset>();
			go.AddComponent<SpriteDrag>();
			// Each of the pair tests its collisions against the other: the fruit against the stick
			// and the stick against the fruit, so either one can be dragged onto the other.
			go.AddComponent<CollisionSpriteTool>().collidersContainer = (go == layer.m_fruit ? layer.m_stick : layer.m_fruit).transform;
			go.AddComponent<BaseObject>();
			go.AddComponent<SortLayerManager>();
		}
		return layer;
	}

	static BaseLayer MakeSyrup(Transform root)
	{
		var layer = MakeScenes.Layer<MakeSyrupLayer>(root);
		Transform t = layer.transform;
		layer.m_pot = MakeScenes.Sprite("Pot", t, new Vector3(0, -1, 0), 2f);
		layer.m_pot.AddComponent<Container>();
		layer.m_bowMat = new Material((Shader)null);
		layer.m_water = Pourer("Kettle", t, new Vector3(-4, 1, 0), layer.m_pot, 4);
		layer.m_sugarSpoon = Pourer("SugarSpoon", t, new Vector3(-4, -1, 0), layer.m_pot, 5);
		layer.m_corn = Pourer("Corn", t, new Vector3(4, 1, 0), layer.m_pot, 3);
		layer.m_sugar = Picture("Sugar", t, new Vector3(-5, -1.5f, 0));
		// Sugar, sugar spoon and corn start hidden; the syrup test expects the spoon and the corn
		// to be active once the kettle has been poured.
		foreach (var go in new[] { layer.m_sugar, layer.m_sugarSpoon, layer.m_corn })
		{
			Slide(go, UIEffect.AppearDirection.Left);
			go.SetActive(false);
		}
		// the bottle dropped from the bar stands by the pot: tilted it pours, tapped it drops chocolate
		layer.m_flavorBottle = Pourer("FlavorBottle", t, new Vector3(2, 1, 0), layer.m_pot, 0);
		layer.m_flavorBottle.AddComponent<Bottle>();
		// A tap on the bottle calls layer.PourFlavor; the chocolate case taps it four times and
		// expects 16 new pieces in the pot.
		layer.m_flavorBottle.AddComponent<SpriteTouch>().onClick.AddListener(layer.PourFlavor);
		Child("Cap", layer.m_flavorBottle.transform, new Vector3(0, 0.5f, 0));
		Child("cappos", layer.m_flavorBottle.transform, new Vector3(0, 0.5f, 0));
		layer.m_flavorBottle.SetActive(false);
		layer.m_spoon = MakeScenes.Tool("Spoon", t, new Vector3(3, -1, 0), layer.m_pot.transform, 2);
		layer.m_spoon.AddComponent<DynamicAsset>();
		Slide(layer.m_spoon, UIEffect.AppearDirection.Right);
		layer.m_spoon.SetActive(false);
		// The progress bar has no parent; the stir test reads the x scale of its first child as
		// the fill, about 0.5 after 10 s and 1 after 20.1 s.
		layer.m_progress = MakeScenes.Progress("Progress", null, UIEffect.AppearDirection.Up);

		layer.m_flavorScrollView = GameScenes.Ui("FlavorScrollView", MakeScenes.Canvas);
		layer.m_flavorScrollView.AddComponent<ScrollRect>().horizontal = true;
		Slide(layer.m_flavorScrollView, UIEffect.AppearDirection.down);
		var port = GameScenes.Ui("Viewport", layer.m_flavorScrollView.transform);
		// A disabled Mask clips nothing, so every item of the bar stays visible and can be
		// dragged.
		port.AddComponent<Mask>().enabled = false;
		var bar = layer.m_flavorScrollView.AddComponent<FlavorScrollViewController>();
		bar.m_content = GameScenes.Ui("Content", port.transform);
		bar.m_decType = "candyapple_syrup";
		bar.m_decType2 = "candyapple_chocolate";
		bar.m_prefab2 = Resources.Load<GameObject>("ccats/Prefab/UIDragItem");
		bar.m_pathPre = "soltevan/candyapple/flavor/";
		// Items of the bar act on the pot; the syrup test drops one at the pot's position.
		bar.m_actionTarget = layer.m_pot;
		bar.m_autoLoad = true;
		layer.m_flavorScrollView.SetActive(false);
		return layer;
	}

	static BaseLayer DipSyrup(Transform root)
	{
		var layer = MakeScenes.Layer<DipSyrupLayer>(root);
		layer.m_pan = MakeScenes.Sprite("Pan", layer.transform, new Vector3(-1, -1.5f, 0), 2.5f);
		layer.m_pan.AddComponent<Container>();
		// The pan's SpriteMask2 is checked after the dip: its maskRenderer list must hold exactly
		// the fruit pieces' renderers.
		layer.m_pan.AddComponent<SpriteMask2>();
		layer.m_plate = Child("Plate", layer.transform, new Vector3(3, -1, 0));
		Slide(layer.m_plate, UIEffect.AppearDirection.Right, true);
		// The stick food is a tool under the plate, aimed at the pan; the dip test drags it there
		// twice.
		layer.m_stickFood = MakeScenes.Tool("StickFood", layer.m_plate.transform, new Vector3(3, 0, 0), layer.m_pan.transform);
		layer.m_stickFood.AddComponent<DynamicAsset>();
		// The stick is not named "fruit…", so the dip test leaves it out when it gathers the raw
		// pieces.
		layer.m_stick = Picture("Stick", layer.m_stickFood.transform);
		return layer;
	}

	static BaseLayer Decorate(Transform root)
	{
		var layer = MakeScenes.Layer<DecorateLayer>(root);
		layer.m_typeScrollView = GameScenes.Ui("TypeScrollView", MakeScenes.Canvas);
		layer.m_typeScrollView.AddComponent<ScrollRect>();
		Slide(layer.m_typeScrollView, UIEffect.AppearDirection.Left);
		var types = layer.m_typeScrollView.AddComponent<TypeScrollViewController>();
		types.m_packageName = DecorationConfig.m_packageCandyApple;
		types.m_content = GameScenes.Ui("Content", layer.m_typeScrollView.transform);
		types.m_itemPrefab = Cell("ca/Cell");
		layer.m_banner = GameScenes.Ui("Banner", MakeScenes.Canvas);
		Slide(layer.m_banner, UIEffect.AppearDirection.down);
		// The item bar sits under the banner, so the banner hidden by Next takes the bar with it.
		layer.m_decorateionScrollView = GameScenes.Ui("DecorationScrollView", layer.m_banner.transform);
		layer.m_decorateionScrollView.AddComponent<ScrollRect>().horizontal = true;
		Slide(layer.m_decorateionScrollView, UIEffect.AppearDirection.down);
		var items = layer.m_decorateionScrollView.AddComponent<ScrollViewController>();
		items.m_content = GameScenes.Ui("Content", layer.m_decorateionScrollView.transform);
		items.m_itemPrefab = Cell("ca/Cell");
		items.m_pathPre = "ccats/decoration/icon/";
		layer.m_typeScrollView.SetActive(false);
		layer.m_banner.SetActive(false);

		layer.m_plate = Child("Plate", layer.transform, new Vector3(0, -0.5f, 0));
		layer.m_stick = Picture("Stick", layer.m_plate.transform, new Vector3(0, 0.4f, 0));
		layer.m_stickMask = Picture("StickMask", layer.m_stick.transform);
		layer.m_fruit = Picture("Fruit", layer.m_stick.transform);
		// The hierarchy Plate/Stick/Fruit/Decorations is the path that the serve case looks up in
		// the copy, under the name Plate(Clone).
		layer.m_decorations = Child("Decorations", layer.m_fruit.transform, new Vector3(0, 0.1f, 0)).transform;
		layer.m_foodShapCols = Child("Shapes", layer.m_stick.transform, new Vector3(0, 0.1f, 0));
		// All four shapes share one local point, so FruitOnPlate (shape 0) and the miss test
		// (shape 2) tap the same place on the fruit.
		for (int i = 0; i < 4; i++)
			MakeScenes.Sprite("Shape" + i, layer.m_foodShapCols.transform, Vector3.zero).transform.localPosition = new Vector3(0, -0.87f, 0);
		// Decorate, Eat and Display all call Capture(root), so layers on one page share a single
		// ScreenCaptureRect, and the shot taken at Decorate is the one that Eat bites.
		layer.m_capture = Capture(root);
		return layer;
	}

	static BaseLayer Eat(Transform root)
	{
		var layer = MakeScenes.Layer<EatLayer>(root);
		layer.m_plate = Child("Plate", layer.transform, new Vector3(0, -0.5f, 0));
		// The painter's canvas holds what is left of the food; the eat tests count its pixels with
		// alpha above 0.1.
		layer.m_foodRender = Child("FoodRender", layer.transform).AddComponent<RenderTexturePainter>();
		layer.m_stick = Picture("Stick", layer.m_foodRender.transform);
		layer.m_stickMask = Picture("StickMask", layer.m_stick.transform);
		layer.m_stickMask.SetActive(false);
		layer.m_tapEat = GameScenes.Ui("TapToEat", MakeScenes.Canvas);
		Slide(layer.m_tapEat, UIEffect.AppearDirection.Up);
		layer.m_tapEat.SetActive(false);
		layer.m_capture = Capture(root);
		// The shared capture gets this layer's painter, the one the bites erase.
		layer.m_capture.m_painter = layer.m_foodRender;
		return layer;
	}

	static BaseLayer Display(Transform root)
	{
		var layer = MakeScenes.Layer<DisplayLayer>(root);
		layer.m_candy = Child("Candy", layer.transform);
		layer.m_candy.AddComponent<Container>();
		layer.m_capture = Capture(root);
		// The capture rectangle runs from (-2, 2) to (2, -2), a 4 by 4 world square around the
		// candy.
		layer.m_capture.SetLefTopPosition(new Vector3(-2, 2, 0));
		layer.m_capture.SetRightBottomPosition(new Vector3(2, -2, 0));
		return layer;
	}

	static BaseLayer PourSyrup(Transform root)
	{
		var layer = MakeScenes.Layer<PourSyrupLayer>(root);
		layer.m_bottle = MakeScenes.Sprite("Bottle", layer.transform, new Vector3(2, -1, 0), 1.5f);
		layer.m_bottle.AddComponent<Container>();
		layer.m_matPot = new Material((Shader)null);
		// The pot pours into the bottle; the PourSyrup test expects the bottle's syrup picture
		// after 1 s and an empty pot afterwards.
		layer.m_pot = Pourer("Pot", layer.transform, new Vector3(-3, 0, 0), layer.m_bottle, 0);
		layer.m_pot.AddComponent<Container>();
		return layer;
	}

	// the capture of the plate that the decorate step takes and the eat step bites
	static ScreenCaptureRect Capture(Transform root)
	{
		// The first call creates "Capture" under root and later calls find it; without the lookup,
		// each layer would get its own capture.
		Transform found = root.Find("Capture");
		return found != null ? found.GetComponent<ScreenCaptureRect>() : Child("Capture", root).AddComponent<ScreenCaptureRect>();
	}

	// a tool that pours into its target when dropped on it
	static GameObject Pourer(string name, Transform parent, Vector3 position, GameObject target, int tag) =>
		PourTool(name, parent, position, target, tag, new Vector3(-1, 1.5f, 0));

	// the page with empty steps before the layers and one after, entered with GameDatas as the earlier steps leave it
	static GamePageManager OpenAt(int step, Action datas, params Func<Transform, BaseLayer>[] layers) =>
		MakeScenes.Open(step, datas, Enumerable.Repeat<Func<Transform, BaseLayer>>(MakeScenes.Empty, step).Concat(layers).Append(MakeScenes.Empty).ToArray());

	/// <summary>
	/// Builds the datas action that the page applies on opening: fruit goes into m_flavorIndex,
	/// stick into m_strawIndex, sauce into m_sauceIndex and type into m_flavorType; Entered(2) sets
	/// the flavour to 2 and the rest to 0.
	/// </summary>
	static Action Entered(int fruit, int stick = 0, int sauce = 0, int type = 0) => () =>
	{
		GameDatas datas = GameDatas.Instance;
		datas.m_flavorIndex = fruit;
		datas.m_strawIndex = stick;
		datas.m_sauceIndex = sauce;
		datas.m_flavorType = type;
	};


	// ---- one test a step ----

	[Fact]
	public void ChooseFruit_FreezerOpensAFruitInTheBasketIsTheFlavourAnotherSendsItBack()
	{
		// With step 0 the list is [ChooseFruit, Empty], so the layer is m_layers[0].
		var page = OpenAt(0, null, ChooseFruit);
		var layer = (ChooseFruitLayer)page.m_layers[0];
		Transform door = layer.m_freezer.GetComponent<Freezer>().m_door.transform;
		float closed = door.localPosition.y;
		Host.Run(1.5f);
		Assert.Equal("food1.0_core_glittercandyapple", ModuleManager.Instance.enteredModules.Last());
		// The door's local y rises by 3 from its closed value.
		Assert.Equal(closed + 3f, door.localPosition.y, 3);

		Vector3 basket = layer.m_basket.transform.position, home2 = layer.m_foodList[2].transform.position;
		// A fruit dropped in the basket becomes the flavour and stays at the basket, and Next
		// appears.
		Host.DragSprite(layer.m_foodList[2], basket);
		Host.Run(1.5f);
		Assert.Equal(2, GameDatas.Instance.m_flavorIndex);
		Near(basket, layer.m_foodList[2].transform.position);
		Assert.True(Shown(UI.sNext));

		// A second fruit replaces the first choice, and fruit 2 returns to home2, where it stood
		// before its drag.
		Host.DragSprite(layer.m_foodList[1], basket);
		Host.Run(1.5f);
		Assert.Equal(1, GameDatas.Instance.m_flavorIndex);
		Near(home2, layer.m_foodList[2].transform.position);

		ClickHud(UI.sNext);
		// Next moves the page from step 0 to step 1.
		Assert.Equal(1, page.Step());
	}

	[Fact]
	public void ChooseStick_ATappedStickGetsTheTickSlidesInAndIsWritten()
	{
		var page = OpenAt(0, null, ChooseStick);
		var layer = (ChooseStickLayer)page.m_layers[0];
		Host.Run(1f);
		// Cell 3 writes m_strawIndex 3 and shows stick/4.png; in these tests the stick picture is
		// the index plus one (4 gives 5.png, 2 gives 3.png, 6 gives 7.png).
		GameObject cell = layer.m_scrollview.m_content.transform.GetChild(3).gameObject;
		Host.Click(cell);
		Host.Run(0.6f);
		Assert.Equal(3, GameDatas.Instance.m_strawIndex);
		// The tick is reparented onto the cell that was tapped.
		Assert.Same(cell.transform, layer.m_ok.transform.parent);
		var stick = layer.GetComponentsInChildren<DynamicAsset>().Single();
		Assert.Equal("ccats/candyapple/dec/stick/4.png", stick.url);
		Near(new Vector3(0, -1.3f, 0), stick.transform.position);
		Assert.True(Shown(UI.sNext));

		ClickHud(UI.sNext);
		Assert.Equal(1, page.Step());
		// Leaving the step hides the stick bar.
		Assert.False(layer.m_scrollview.gameObject.activeSelf);
	}

	[Theory]
	[InlineData(0, 1)]
	[InlineData(1, 3)]
	[InlineData(2, 3)]
	[InlineData(3, 2)]
	public void CutFruit_KnifeOnTheBoardForEachCut_AppleLosesItsLeafOthersGoToThePlate(int fruit, int cuts)
	{
		// Step 2 gives [Empty, Empty, CutFruit, Empty]; the data rows give the cuts needed per
		// fruit: fruit 0 one, fruits 1 and 2 three, fruit 3 two.
		var page = OpenAt(2, Entered(fruit, 1), CutFruit);
		var layer = (global::CutFruitLayer)page.m_layers[2];
		Host.Run(1.2f);
		Transform first = layer.m_fruits.transform.GetChild(0).Find("main");
		// The x of piece "1" of the first fruit is recorded before any cut, so its later shift can
		// be measured.
		float leaf = first.Find("1").position.x;
		for (int i = 0; i < cuts; i++)
		{
			Host.DragSprite(layer.m_knife, layer.m_board.transform.position);
			Host.Run(1.2f);
		}
		Transform plateFood = layer.m_plate.GetComponent<Container>().foodRoot.transform;
		// Fruit 0 does not go to the plate: 0.4 s after the cut, piece "1" lies 8 units further
		// right, the page is at step 2 a second later, and the plate is hidden 0.4 s after that.
		if (fruit == 0)
		{
			Host.Run(0.4f);
			Assert.Equal(leaf + 8, first.Find("1").position.x, 3);
			Host.Run(1f);
			Assert.Equal(2, page.Step());
			Host.Run(0.4f);
			Assert.False(layer.m_plate.activeSelf);
		}
		else
		{
			// The other fruits have their holder moved under the plate's food root; the plate ends
			// with 6 children for fruit 2 and 1 for the rest, and only fruit 2 hides the holder.
			Host.Run(3.4f);
			Assert.Same(plateFood, layer.m_fruits.transform.parent);
			Assert.Equal(fruit == 2 ? 6 : 1, plateFood.childCount);
			Assert.Equal(fruit == 2, !layer.m_fruits.activeSelf);
			Assert.Equal(2, page.Step());
			Host.Run(0.6f);
		}
		// Every row ends at step 3.
		Assert.Equal(3, page.Step());
	}

	[Fact]
	public void StickFruit_TheStickPushedIntoTheApple()
	{
		// Step 3 with stick 4, so the stick shows 5.png; the apple (fruit 0) takes the stick
		// itself pushed onto it.
		var page = OpenAt(3, Entered(0, 4), StickFruit);
		var layer = (StickFruitLayer)page.m_layers[3];
		Assert.Equal("ccats/candyapple/dec/stick/5.png", layer.m_stick.GetComponent<DynamicAsset>().url);
		Host.Run(1.2f);
		Host.DragSprite(layer.m_stick, layer.m_fruit.transform.position);
		Host.Run(2.9f);
		// After 2.9 s the stick sits 1 unit above and 0.05 left of the fruit, and the page moves
		// from step 3 to step 4 two seconds later.
		Near(layer.m_fruit.transform.position + new Vector3(-0.05f, 1f, 0), layer.m_stick.transform.position);
		Assert.Equal(3, page.Step());
		Host.Run(2f);
		Assert.Equal(4, page.Step());
	}

	[Theory]
	[InlineData(1)]
	[InlineData(3)]
	public void StickFruit_ThreePiecesThreadedOnTheStick(int fruit)
	{
		var page = OpenAt(3, Entered(fruit, 4), StickFruit);
		var layer = (StickFruitLayer)page.m_layers[3];
		Transform plate = layer.m_plate.GetComponent<Container>().foodRoot.transform;
		// Fruits 1 and 3 start with five pieces on the plate.
		Assert.Equal(5, plate.childCount);
		Host.Run(1.2f);
		for (int i = 0; i < 3; i++)
		{
			Host.DragSprite(layer.m_fruit, layer.m_stick.transform.position);
			// Each drop hides plate piece i at once, before any time has run.
			Assert.False(plate.GetChild(i).gameObject.activeSelf);
			Host.Run(3.5f);
		}
		// The stick food ends with three "fruit…" pictures, {fruit}_0 to {fruit}_2, in that order.
		Assert.Equal(new[] { 0, 1, 2 }.Select(i => $"ccats/candyapple/fruit/stick/{fruit}_{i}.png"),
			layer.m_stickFood.GetComponentsInChildren<DynamicAsset>().Where(d => d.name.StartsWith("fruit")).Select(d => d.url));
		Host.Run(2f);
		Assert.Equal(4, page.Step());
	}

	[Theory]
	[InlineData(false, 3)]
	[InlineData(true, 2)]
	public void MakeSyrup_IngredientsAColourPouredByTiltOrChocolateByTapsThenStirred(bool chocolate, int flavour)
	{
		// Syrup is step 4; the pot must first hold pan_water0 and pan_water from the kettle, and
		// the spoon and corn must then appear.
		var page = OpenAt(4, Entered(0, 4), MakeSyrup);
		var layer = (MakeSyrupLayer)page.m_layers[4];
		Transform pot = layer.m_pot.GetComponent<Container>().foodRoot.transform;
		Host.DragSprite(layer.m_water, layer.m_pot.transform.position);
		Host.Run(2.5f);
		Assert.Equal(new[] { "ccats/soltevan/Ingredient/inbowl/pan_water0.png", "ccats/soltevan/Ingredient/inbowl/pan_water.png" },
			pot.GetComponentsInChildren<DynamicAsset>().Select(d => d.url));
		Assert.True(layer.m_sugarSpoon.activeSelf && layer.m_corn.activeSelf);
		foreach (var go in new[] { layer.m_sugarSpoon, layer.m_corn })
		{
			Host.DragSprite(go, layer.m_pot.transform.position);
			Host.Run(2.5f);
		}
		Assert.True(layer.m_flavorScrollView.activeSelf);

		// 6.5 s lets the flavour bar come in and fill before an item is taken from it.
		Host.Run(6.5f);
		var bar = layer.m_flavorScrollView.GetComponent<FlavorScrollViewController>();
		// Chocolate of flavour f is reached at bar index 11 + f (13 for f = 2); plain colour f at
		// index f (3 for f = 3); both write m_sauceIndex = f.
		GameObject item = bar.GetItem(chocolate ? 11 + flavour : flavour);
		Host.DragUI(item, layer.m_pot.transform.position);
		// One frame lets the drop be handled before the data are read.
		Host.Step();
		Assert.Equal(flavour, GameDatas.Instance.m_sauceIndex);
		Assert.Equal(chocolate ? 1 : 0, GameDatas.Instance.m_flavorType);
		// The dragged item is hidden and the flavour bottle appears at the pot.
		Assert.True(layer.m_flavorBottle.activeSelf && !item.activeSelf);
		int before = pot.childCount;
		if (chocolate)
		{
			for (int i = 0; i < 4; i++)
				Host.Tap(layer.m_flavorBottle.transform.position);
			// Four taps add 4 pieces each, 16 in all, and then the bottle is hidden.
			Assert.Equal(before + 16, pot.childCount);
			Assert.False(layer.m_flavorBottle.activeSelf);
		}
		else
		{
			// Tilting pours the colour; for flavour 3 the first new piece is color4-2.png.
			Host.Tilt(new Vector3(-0.5f, 0, 0));
			Host.Run(2.5f);
			Assert.Equal($"ccats/soltevan/candyapple/flavor/drop/color{flavour + 1}-2.png", pot.GetChild(before).GetComponent<DynamicAsset>().url);
		}
		// Either way of adding flavour brings the spoon and the progress bar.
		Assert.True(layer.m_spoon.activeSelf && layer.m_progress.activeSelf);

		Host.Run(1.2f);
		// The pointer is held from the spoon to the pot: 10 s of stirring fills about half the
		// bar, 20.1 s fills it.
		Host.PointerDown(layer.m_spoon.transform.position);
		Host.PointerMove(layer.m_pot.transform.position);
		Host.Run(10f);
		Assert.InRange(layer.m_progress.transform.GetChild(0).localScale.x, 0.45f, 0.55f);
		Host.Run(10.1f);
		Host.PointerUp(layer.m_pot.transform.position);
		Assert.Equal(1f, layer.m_progress.transform.GetChild(0).localScale.x);
		// The step stays 4 when the pointer is released and becomes 5 four seconds later.
		Assert.Equal(4, page.Step());
		Host.Run(4f);
		Assert.Equal(5, page.Step());
	}

	[Theory]
	[InlineData(0, 0, "1/5.png")]
	[InlineData(2, 1, "3/chocolate5.png")]
	public void DipSyrup_TheFruitOnItsStickDippedInThePanComesOutCoated(int fruit, int type, string coated)
	{
		// Step 5 with sauce 4; the pan shows /5.png for type 0 and /chocolate5.png for chocolate
		// (type 1).
		var page = OpenAt(5, Entered(fruit, 1, 4, type), DipSyrup);
		var layer = (DipSyrupLayer)page.m_layers[5];
		Assert.EndsWith(type == 0 ? "/5.png" : "/chocolate5.png", layer.m_pan.GetComponent<Container>().foodRoot.GetComponentInChildren<DynamicAsset>().url);
		var raw = layer.m_stickFood.transform.Cast<Transform>().Where(c => c.name.StartsWith("fruit")).Select(c => c.GetComponent<SpriteRenderer>()).ToList();
		// The apple is one raw piece; the other fruits are three.
		Assert.Equal(fruit == 0 ? 1 : 3, raw.Count);
		Host.Run(1.2f);
		Host.DragSprite(layer.m_stickFood, layer.m_pan.transform.position);
		Host.Run(5f);
		var coat = layer.m_stickFood.transform.Cast<Transform>().Last().GetComponent<DynamicAsset>();
		// The coat is the last child of the stick food: fruit 0 with sauce 4 gives 1/5.png, and
		// fruit 2 with chocolate gives 3/chocolate5.png.
		Assert.Equal("ccats/candyapple/flavor/fruit/" + coated, coat.url);
		Assert.Equal(1f, coat.GetComponent<SpriteRenderer>().color.a, 2);
		Assert.Equal(raw, layer.m_pan.GetComponent<SpriteMask2>().maskRenderer);
		// A second dip adds no second coat, and it leaves the raw pieces fully transparent.
		Host.DragSprite(layer.m_stickFood, layer.m_pan.transform.position);
		Host.Run(1.2f);
		Assert.Single(layer.m_stickFood.transform.Cast<Transform>(), c => c.GetComponent<DynamicAsset>().url == coat.url);
		Assert.All(raw, r => Assert.Equal(0f, r.color.a, 2));
		Assert.Equal(5, page.Step());
		Host.Run(0.4f);
		Assert.Equal(6, page.Step());
	}

	/// <summary>
	/// The layers are Decorate at 6, Eat at 7 and Serve at 8, with stick 2 and sauce 3 (fruit
	/// 1/4.png, stick 3.png).
	/// </summary>
	static GamePageManager OpenDecorate(int fruit = 0) => OpenAt(6, Entered(fruit, 2, 3), Decorate, Eat, MakeScenes.Serve);

	// picks a category and an item of the decorate bars
	static void Pick(DecorateLayer layer, int type, int item)
	{
		Host.Click(layer.m_typeScrollView.GetComponent<TypeScrollViewController>().m_content.transform.GetChild(type).gameObject);
		Host.Run(1.1f);
		Host.Click(layer.m_decorateionScrollView.GetComponent<ScrollViewController>().m_content.transform.GetChild(item).gameObject);
	}

	[Theory]
	[InlineData(false, 7)]
	[InlineData(true, 8)]
	public void Decorate_AnItemTappedOnSticksResetClearsNextCapturesThenEatOrServe(bool serve, int step)
	{
		var page = OpenDecorate();
		var layer = (DecorateLayer)page.m_layers[6];
		Assert.Equal("ccats/candyapple/flavor/fruit/1/4.png", layer.m_fruit.GetComponent<DynamicAsset>().url);
		Assert.Equal("ccats/candyapple/dec/stick/3.png", layer.m_stick.GetComponent<DynamicAsset>().url);
		Host.Run(1.2f);
		// Category 2, item 3 is decoration/fruit/4.png.
		Pick(layer, 2, 3);
		Vector3 fruit = FruitOnPlate(page);
		Host.Tap(fruit);
		var stuck = layer.m_decorations.GetComponentsInChildren<DynamicAsset>().Single();
		Assert.Equal("decoration/fruit/4.png", stuck.url);
		Near(fruit, stuck.transform.position);
		Host.Run(0.6f);
		// Reset removes every decoration stuck so far.
		ClickHud(UI.sReset);
		Assert.Equal(0, layer.m_decorations.childCount);

		Pick(layer, 1, 0);
		Host.Tap(fruit);
		ClickHud(UI.sNext);
		Assert.False(layer.m_banner.activeSelf);
		Host.Run(1.5f);
		// 1.5 s after Next, the capture is stored as "Capture": 400 by 400, with some visible
		// pixels.
		Texture2D shot = GameDatas.Instance.m_captureDic["Capture"];
		Assert.Equal(new[] { 400, 400 }, new[] { shot.width, shot.height });
		Assert.Contains(shot.GetPixels(), c => c.a > 0);
		Assert.True(Shown(UI.sEat) && Shown(UI.sServe));
		ClickHud(serve ? UI.sServe : UI.sEat);
		GameObject copy = GameDatas.Instance.m_serveFood;
		// Only Serve stores m_serveFood: a hidden copy with no parent that holds just the one
		// decoration left after Reset.
		Assert.Equal(serve, copy != null);
		if (serve)
			Assert.True(!copy.activeSelf && copy.transform.parent == null && copy.transform.Find("Plate(Clone)/Stick/Fruit/Decorations").childCount == 1);
		Host.Run(0.5f);
		Assert.Equal(step, page.Step());
	}

	// from the decorated fruit to the eat step: Next (the capture), then Eat
	static EatLayer ToEat(GamePageManager page)
	{
		// 1.2 s lets the decorate step come in; Next then takes the capture, which gets 1.5 s
		// before Eat.
		Host.Run(1.2f);
		ClickHud(UI.sNext);
		Host.Run(1.5f);
		ClickHud(UI.sEat);
		Host.Run(0.5f);
		Assert.Equal(7, page.Step());
		return (EatLayer)page.m_layers[7];
	}

	static Vector3 FruitOnPlate(GamePageManager page) => ((DecorateLayer)page.m_layers[6]).m_foodShapCols.transform.GetChild(0).position;

	[Fact]
	public void Eat_BitesTheCaptureEatAgainRestoresItNextGoesToChooseScene()
	{
		var page = OpenDecorate();
		EatLayer eat = ToEat(page);
		Assert.True(eat.m_tapEat.activeSelf);
		Near(new Vector3(0, -0.5f, 0), eat.m_foodRender.transform.position);
		// full is the count of canvas pixels with alpha above 0.1 before any bite.
		int full = eat.m_foodRender.canvas.GetPixels().Count(c => c.a > 0.1f);
		Host.Tap(FruitOnPlate(page));
		Host.Run(1f);
		Host.Tap(FruitOnPlate(page) + new Vector3(0, 0.9f, 0));
		// Two bites, one at the fruit and one 0.9 units above, leave fewer than half of those
		// pixels.
		Assert.True(eat.m_foodRender.canvas.GetPixels().Count(c => c.a > 0.1f) < full / 2);
		Assert.True(Shown(UI.sNext) && Shown(UI.sEatAgain));

		ClickHud(UI.sEatAgain);
		Host.Run(0.5f);
		// Eat Again restores the exact count and hides itself.
		Assert.Equal(full, eat.m_foodRender.canvas.GetPixels().Count(c => c.a > 0.1f));
		Assert.False(Shown(UI.sEatAgain));
		ClickHud(UI.sNext);
		Host.Run(1f);
		Assert.Equal("ChooseScene", GameScenes.LastScene);
	}

	[Fact]
	public void EatBack_ReturnsToTheDecoratedFruitWithEatAndServe()
	{
		var page = OpenDecorate();
		ToEat(page);
		Assert.True(Shown(UI.sBack));
		ClickHud(UI.sBack);
		// Back from Eat returns to step 6 with Eat and Serve shown and the banner still hidden.
		Assert.Equal(6, page.Step());
		Assert.True(Shown(UI.sEat) && Shown(UI.sServe));
		Assert.False(((DecorateLayer)page.m_layers[6]).m_banner.activeSelf);
	}

	[Theory]
	[InlineData(false, 6)]
	[InlineData(true, 7)]
	public void Display_TheFinishedAppleWithEatOrServe(bool serve, int step)
	{
		// Display at 5, Empty at 6 and Serve at 7, so Eat leads to 6 and Serve to 7; sauce 1 gives
		// fruit 1/2.png, and stick 6 gives 7.png.
		var page = OpenAt(5, Entered(0, 6, 1), Display, MakeScenes.Empty, MakeScenes.Serve);
		var layer = (DisplayLayer)page.m_layers[5];
		Assert.Equal("ccats/candyapple/flavor/fruit/1/2.png", layer.m_candy.GetComponent<Container>().foodRoot.GetComponentInChildren<DynamicAsset>().url);
		Assert.Equal("ccats/candyapple/dec/stick/7.png", layer.m_candy.transform.Find("stick").GetComponent<DynamicAsset>().url);
		Host.Run(0.5f);
		Assert.True(Shown(UI.sEat) && Shown(UI.sServe));
		ClickHud(serve ? UI.sServe : UI.sEat);
		if (serve)
		{
			Assert.False(GameDatas.Instance.m_serveFood.activeSelf);
			Assert.NotNull(GameDatas.Instance.m_serveFood.transform.Find("stick"));
		}
		else
			Assert.Contains(GameDatas.Instance.m_captureDic["Capture"].GetPixels(), c => c.a > 0);
		Host.Run(0.5f);
		Assert.Equal(step, page.Step());
	}

	[Fact]
	public void PourSyrup_ThePotOverTheBottleFillsIt()
	{
		var page = OpenAt(1, Entered(2), PourSyrup);
		var layer = (PourSyrupLayer)page.m_layers[1];
		Transform pot = layer.m_pot.GetComponent<Container>().foodRoot.transform;
		// Fruit 2 fills the pot with pot_water3_2.png, and the bottle receives syrup 3.png.
		Assert.Equal("ccats/soltevan/rockcandy/flavor/syrup/pot_water3_2.png", pot.GetComponentInChildren<DynamicAsset>().url);
		Host.DragSprite(layer.m_pot, layer.m_bottle.transform.position);
		Host.Run(1f);
		Assert.Equal("ccats/soltevan/rockcandy/flavor/syrup/3.png",
			layer.m_bottle.GetComponent<Container>().foodRoot.GetComponentInChildren<DynamicAsset>().url);
		Host.Run(1.5f);
		Assert.Equal(1, page.Step());
		Host.Run(1f);
		Assert.Equal(2, page.Step());
		// After step 2 begins, the pot's food root is empty.
		Assert.Equal(0, pot.childCount);
	}

	// ---- the rules ----

	[Fact]
	public void DecorateMiss_ATapOffTheFruitDropsTheItemAway()
	{
		var page = OpenDecorate(2);
		var layer = (DecorateLayer)page.m_layers[6];
		Host.Run(1.2f);
		// With no item picked, a tap on the fruit sticks nothing.
		Host.Tap(layer.m_foodShapCols.transform.GetChild(2).position);
		Assert.Equal(0, layer.m_decorations.childCount);
		Pick(layer, 0, 1);
		Vector3 miss = new Vector3(3, 2, 0);
		Host.Tap(miss);
		Assert.Equal(0, layer.m_decorations.childCount);
		// A missed item lands under the layer itself, not under Decorations, on the "UI" sorting
		// layer.
		var dropped = layer.transform.Cast<Transform>().Single(c => c.GetComponent<DynamicAsset>() != null);
		Assert.Equal("decoration/candy/2.png", dropped.GetComponent<DynamicAsset>().url);
		Assert.Equal("UI", dropped.GetComponent<SpriteRenderer>().sortingLayerName);
		Host.Run(1f);
		// It falls more than 5 units within 1 s and is destroyed by 2.1 s; Unity's == null is true
		// for a destroyed object, and Reset is not shown.
		Assert.True(dropped.position.y < miss.y - 5);
		Host.Run(1.1f);
		Assert.True(dropped == null);
		Assert.False(Shown(UI.sReset));

		// The pick survives the miss: tapping the fruit again sticks it without a new Pick.
		Host.Tap(layer.m_foodShapCols.transform.GetChild(2).position);
		Assert.Equal(1, layer.m_decorations.childCount);
	}

	[Fact]
	public void EatNext_ShowsOnlyOnceHalfOrLessIsLeftCheckedOnSlowBitesAndEverySixth()
	{
		var page = OpenDecorate();
		EatLayer eat = ToEat(page);
		Vector3 fruit = FruitOnPlate(page);
		// The Next button is fetched so that its activeSelf can be read directly.
		GameObject next = MakeScenes.Button(UI.sNext);
		Host.Tap(fruit + new Vector3(0.9f, 0, 0));
		// The value reported for the layer falls as food is eaten: one bite leaves it between 0.5
		// and 0.99.
		Assert.InRange(eat.m_capture.CaculateTransparentPercent(eat.name), 0.5f, 0.99f);
		Assert.False(next.activeSelf);
		// The quick taps land at y offsets 0, 0.3, 0.6 and 0.9 (0.3i - 0.6 for i = 2 to 5); the
		// value drops to 0.5 or less, yet Next stays hidden.
		for (int i = 2; i <= 5; i++)
			Host.Tap(fruit + new Vector3(0, 0.3f * i - 0.6f, 0));
		Assert.True(eat.m_capture.CaculateTransparentPercent(eat.name) <= 0.5f);
		Assert.False(next.activeSelf);
		// The sixth bite triggers the check, and Next and Eat Again appear.
		Host.Tap(fruit);
		Assert.True(next.activeSelf && Shown(UI.sEatAgain));
	}
}
