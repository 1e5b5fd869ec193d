// The Rock Candy page (RockCandyMakeScene) and the Lollipop page (LolipopMakeScene): each step through the
// page driver and the player's input, entered with GameDatas as the earlier steps (and the choosers that are not in
// the code) leave it; then the rules (the lemon needs both taps, the pot takes no second ingredient while one pours).
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;
using Lolly = LolipopPage;
using Rock = RockCandyPage;
using static MakeScenes;

/// <summary>
/// Each test opens a page with MakeScenes.Open(start step, optional GameDatas setup, layer
/// builders...), takes the layer at the same index as its builder (the setup Action is not
/// counted), drives it through Host and checks page.Step(). For example, Open(1, Left(2), Other,
/// PourSyrup, Other) puts the PourSyrup layer at m_layers[1].
/// </summary>
public class RockLolipopTests
{
	// ---- what the earlier steps (and the choosers not in the code) leave in GameDatas ----

	static Action Left(int flavor, int straw = 0, int shape = 0, int sprinkle = 0) => () =>
	{
		// Returned as a deferred Action, so nothing is written to the singleton until Open invokes
		// it; the straw, shape and sprinkle indices default to 0 when a test leaves them out.
		GameDatas data = GameDatas.Instance;
		data.m_flavorIndex = flavor;
		data.m_strawIndex = straw;
		data.m_shapeIndex = shape;
		data.m_sprinkleIndex = sprinkle;
	};

	// a step this test does not reach (or a chooser that is not in the code)
	static BaseLayer Other(Transform root) => MakeScenes.Empty(root);

	// ---- the pieces of the scenes ----

	static GameObject Slides(GameObject go, bool auto = true) => Slide(go, UIEffect.AppearDirection.Right, auto);

	// a tool that tips over the target to pour from its spout
	static GameObject Pourer(string name, Transform parent, Vector3 position, GameObject target, int tag) =>
		PourTool(name, parent, position, target, tag, new Vector3(0.8f, 1.2f, 0), new Vector3(-0.3f, 0.3f, 0));

	static GameObject Pot(Transform parent)
	{
		var pot = MakeScenes.Sprite("Pot", parent, new Vector3(0, -1.5f, 0), 2f);
		// The Container gives the pot a foodRoot, which Food reads to check what has been poured
		// in.
		pot.AddComponent<Container>();
		return pot;
	}

	// the jar bar under the canvas; its cells are CandyBottles
	static GameObject FlavorBar(string decType, string pathPre, GameObject pot)
	{
		// The cell factory must be registered before the Resources.Load below, or m_prefab would
		// not resolve to this built cell. Each FlavorBar call registers it again under the same
		// path.
		Host.RegisterPrefab("rl/CandyBottle", () =>
		{
			var cell = GameScenes.Ui("CandyBottle", null);
			cell.AddComponent<Image>();
			cell.AddComponent<BaseObject>();
			cell.AddComponent<DynamicAsset>();
			cell.AddComponent<UGUIDrag>();
			cell.AddComponent<DragTool>();
			var candy = GameScenes.Ui("Candy", cell.transform);
			candy.AddComponent<Image>();
			candy.AddComponent<DynamicAsset>();
			// m_candy is the child Image whose url the tests read, for example icon/6.png for item
			// 5 under the rock prefix.
			cell.AddComponent<CandyBottle>().m_candy = candy;
			return cell;
		});
		// This needs a root object named Canvas; without one, GameObject.Find returns null and
		// reading .transform throws.
		var view = GameScenes.Ui("FlavorScrollView", GameObject.Find("/Canvas").transform);
		view.transform.position = new Vector3(0, 3, 0);
		view.AddComponent<ScrollRect>().horizontal = true;
		Slides(view, false);
		var bar = view.AddComponent<CandyBottleScrollViewController>();
		var port = GameScenes.Ui("Viewport", view.transform);
		// With the Mask disabled, the viewport does not clip cells that lie outside it.
		port.AddComponent<Mask>().enabled = false;
		bar.m_content = GameScenes.Ui("Content", port.transform);
		bar.m_actionTarget = pot;
		// The tests expect cell urls to be the prefix plus a one-based number plus the suffix and
		// .png: rock item 5 gives "soltevan/rockcandy/flavor/icon/6.png".
		bar.m_decType = decType;
		bar.m_pathPre = pathPre;
		bar.m_pathSuf = "";
		bar.m_cellSize = new Vector2(1, 1.5f);
		bar.m_prefab = Resources.Load<GameObject>("rl/CandyBottle");
		// m_autoLoad is set last, after the content, target, paths, size and prefab it relies on
		// are all assigned.
		bar.m_autoLoad = true;
		return Hidden(view);
	}

	static GameObject FlavorBottle(Transform parent, GameObject pot, UnityAction onTap)
	{
		// onTap is the layer's PourFlavor, so tapping the bottle hands control back to the layer.
		var bottle = Touchable("FlavorBottle", parent, new Vector3(-2, 1.5f, 0), onTap);
		MakeScenes.Pourer(bottle, pot, Vector3.zero, new Vector3(0, 0.5f, 0));
		Picture("Cap", bottle.transform, new Vector3(0, 0.6f, 0));
		Child("cappos", bottle.transform, new Vector3(0, 0.5f, 0));
		// The lollipop test reads this child's url to check the chosen powder, for example
		// jar_powder2.png for index 1.
		Picture("Candy", bottle.transform);
		return Hidden(bottle);
	}

	// the drop destroys the lemon; its drag-end callback (OnDragEnd) touches it backDuring later: in Unity a
	// MissingReferenceException that DOTween's safe mode logs, here an exception, so it comes back at once
	static GameObject Lemon(Transform parent, GameObject pot)
	{
		// Tag 3 marks the lemon as a tool for the pot. The spoon uses 2 and the kettle 4.
		var lemon = MakeScenes.Tool("Lemon", parent, new Vector3(-3.5f, -1.8f, 0), pot.transform, 3);
		lemon.GetComponent<SpriteDrag>().backDuring = 0;
		return lemon;
	}

	static GameObject Spoon(Transform parent, GameObject pot)
	{
		var spoon = MakeScenes.Tool("Spoon", parent, new Vector3(3.5f, -2.5f, 0), pot.transform, 2);
		// The DynamicAsset lets the spoon be given a url like the other tools.
		spoon.AddComponent<DynamicAsset>();
		return Hidden(Slides(spoon, false));
	}

	// ---- the layers as the scenes hold them ----

	static BaseLayer RockSyrup(Transform root)
	{
		// This builds the rock variant, which sets the lemon on a LemonPlate that slides in; the
		// lollipop variant hides the lemon itself.
		var layer = MakeScenes.Layer<Rock.MakeSyrupLayer>(root);
		Transform t = layer.transform;
		layer.m_pot = Pot(t);
		layer.m_bowMat = Resources.Load<Material>("soltevan/Material/Bowl");
		layer.m_flavorScrollView = FlavorBar("rockcandy_flavor", "soltevan/rockcandy/flavor/icon/", layer.m_pot);
		layer.m_flavorBottle = FlavorBottle(t, layer.m_pot, layer.PourFlavor);
		layer.m_water = Hidden(Pourer("Kettle", t, new Vector3(3.5f, 0.5f, 0), layer.m_pot, 4));
		layer.m_LemonPlate = Slides(Picture("LemonPlate", t, new Vector3(-3.5f, -2, 0)), false);
		// The lemon is made a child of the plate before the plate is hidden, so it appears and
		// disappears with the plate.
		layer.m_Lemon = Lemon(layer.m_LemonPlate.transform, layer.m_pot);
		Hidden(layer.m_LemonPlate);
		// The button routes taps to OnLemonClick; the tests tap it twice before the spoon appears.
		layer.m_lemonButton = Hidden(Touchable("LemonButton", t, new Vector3(1.5f, 1, 0), layer.OnLemonClick));
		layer.m_lemonButton.AddComponent<SpriteTouchScale>();
		layer.m_spoon = Spoon(t, layer.m_pot);
		layer.m_progress = MakeScenes.Progress("Progress", t, UIEffect.AppearDirection.Right);
		return layer;
	}

	static BaseLayer LollySyrup(Transform root)
	{
		// This builds the same parts as RockSyrup with the lollipop paths. The lemon has no plate
		// here, so it is hidden on its own.
		var layer = MakeScenes.Layer<Lolly.MakeSyrupLayer>(root);
		Transform t = layer.transform;
		layer.m_pot = Pot(t);
		layer.m_bowMat = Resources.Load<Material>("soltevan/Material/Bowl");
		layer.m_flavorScrollView = FlavorBar("lolipop_flavor", "soltevan/lolipop/flavor/jar", layer.m_pot);
		layer.m_flavorBottle = FlavorBottle(t, layer.m_pot, layer.PourFlavor);
		layer.m_water = Hidden(Pourer("Kettle", t, new Vector3(3.5f, 0.5f, 0), layer.m_pot, 4));
		layer.m_Lemon = Hidden(Lemon(t, layer.m_pot));
		layer.m_lemonButton = Hidden(Touchable("LemonButton", t, new Vector3(1.5f, 1, 0), layer.OnLemonClick));
		layer.m_lemonButton.AddComponent<SpriteTouchScale>();
		layer.m_spoon = Spoon(t, layer.m_pot);
		layer.m_progress = MakeScenes.Progress("Progress", t, UIEffect.AppearDirection.Right);
		return layer;
	}

	static BaseLayer PourSyrup(Transform root)
	{
		// The bottle is the pour target, tagged 0.
		var layer = MakeScenes.Layer<Rock.PourSyrupLayer>(root);
		layer.m_bottle = MakeScenes.Sprite("Bottle", layer.transform, new Vector3(1.5f, -1.5f, 0), 1.5f);
		layer.m_bottle.AddComponent<Container>();
		layer.m_pot = Slides(Pourer("Pot", layer.transform, new Vector3(-3, 1, 0), layer.m_bottle, 0));
		// The pot also needs a Container, because the test checks that it holds the syrup before
		// it is poured.
		layer.m_pot.AddComponent<Container>();
		layer.m_matPot = Resources.Load<Material>("soltevan/Material/Pot");
		return layer;
	}

	static BaseLayer StickCandy(Transform root)
	{
		var layer = MakeScenes.Layer<Rock.StickCandyLayer>(root);
		layer.m_plate = Slides(MakeScenes.Sprite("SugarPlate", layer.transform, new Vector3(0, -1.5f, 0), 2f), false);
		// The stick uses the Tool default tag and targets the sugar plate. Slides here shows it
		// automatically, whereas the plate does not.
		layer.m_stick = Slides(MakeScenes.Tool("Stick", layer.transform, new Vector3(-3.5f, 1, 0), layer.m_plate.transform));
		layer.m_stick.AddComponent<DynamicAsset>();
		// The test reads this child's alpha to follow the coating: 0.7 after 255 rubbing moves.
		layer.m_candy = Picture("Coating", layer.m_stick.transform);
		return layer;
	}

	static BaseLayer DipSyrup(Transform root)
	{
		var layer = MakeScenes.Layer<Rock.DipSyrupLayer>(root);
		Transform t = layer.transform;
		layer.m_bottle = Slides(MakeScenes.Sprite("Bottle", t, new Vector3(0, -1.5f, 0), 1.5f), false);
		layer.m_bottle.AddComponent<Container>();
		// The stick, clamp and hammer all target the bottle, with tags 0, 1 and 2 in the order
		// they are used.
		layer.m_stick = Slides(MakeScenes.Tool("Stick", t, new Vector3(-3.5f, 1, 0), layer.m_bottle.transform, 0));
		layer.m_stick.AddComponent<DynamicAsset>();
		layer.m_stickCandy2 = Picture("Crystals", layer.m_bottle.transform);
		// The crystals start fully transparent; the test expects alpha 1 once the sand clock has
		// run out.
		layer.m_stickCandy2.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);
		layer.m_clamp = Hidden(Slides(MakeScenes.Tool("Clamp", t, new Vector3(3.5f, 1, 0), layer.m_bottle.transform, 1)));
		layer.m_tool = Hidden(Slides(MakeScenes.Tool("Hammer", t, new Vector3(3.5f, -2, 0), layer.m_bottle.transform, 2)));
		layer.m_toolParticle = Child("ToolParticle", t);
		layer.m_toolParticle.AddComponent<Particle2DSystem>();
		layer.m_drop = Picture("Drop", t, new Vector3(0, -1, 0));
		var clock = Slides(Child("SandClock", t, new Vector3(3, 2, 0))).AddComponent<SandClock>();
		clock.m_body = Picture("Body", clock.transform);
		clock.m_up = Picture("Up", clock.transform);
		clock.m_down = Picture("Down", clock.transform);
		clock.m_particle = Child("Sand", clock.transform);
		clock.m_particle.AddComponent<Particle2DSystem>();
		// These are the y bounds for the clock's upper and lower sand; the test expects m_down to
		// rest at m_downMaxY (-0.2) when the wait is over.
		clock.m_upMaxY = 0.3f;
		clock.m_downMinY = -0.5f;
		clock.m_downMaxY = -0.2f;
		layer.m_sandClock = Hidden(clock.gameObject);
		return layer;
	}

	// one capture object for the Display and Eat steps: it captures the candy and hands it to the eating canvas
	static ScreenCaptureRect Capture(Transform root)
	{
		// Display and Eat both call this with the same root, so the second call finds the first
		// object and both layers share one ScreenCaptureRect. Display sets its m_target and Eat
		// sets its m_painter.
		Transform found = root.Find("Capture");
		if (found != null)
			return found.GetComponent<ScreenCaptureRect>();
		var capture = Child("Capture", root).AddComponent<ScreenCaptureRect>();
		// The capture rectangle spans 4 by 4 world units, centred on the origin.
		capture.m_leftTop = new Vector3(-2, 2, 0);
		capture.m_rightBottom = new Vector3(2, -2, 0);
		return capture;
	}

	static BaseLayer Display(Transform root)
	{
		var layer = MakeScenes.Layer<Rock.DisplayLayer>(root);
		layer.m_candy = Child("Candy", layer.transform);
		layer.m_candy.AddComponent<Container>();
		layer.m_capture = Capture(root);
		// The captured area is this layer's Candy object, whose Container holds the finished rock.
		layer.m_capture.m_target = layer.m_candy;
		return layer;
	}

	static BaseLayer Eat(Transform root)
	{
		var layer = MakeScenes.Layer<Rock.EatLayer>(root);
		// The painter is what the shared capture draws into, and what the bites are taken from.
		layer.m_foodRender = Child("Food", layer.transform).AddComponent<RenderTexturePainter>();
		layer.m_stick = Picture("Stick", layer.transform, new Vector3(0, -1.7f, 0));
		layer.m_tapEat = Slides(Child("TapToEat", layer.transform, new Vector3(0, 2, 0)), false);
		layer.m_drop = Hidden(Picture("Drop", layer.transform));
		layer.m_capture = Capture(root);
		layer.m_capture.m_painter = layer.m_foodRender;
		return layer;
	}

	static BaseLayer Freeze(Transform root)
	{
		var layer = MakeScenes.Layer<Lolly.FreezeLayer>(root);
		Transform t = layer.transform;
		// The freezer is built at x -1, the same x as the mould below, which lines the two up.
		var slide = MakeScenes.Freezer(t, new Vector3(-1, 0, 0)).GetComponent<UIEffect>();
		slide.autoShow = true;
		slide.appearDirection = UIEffect.AppearDirection.Right;
		// both come back after a late freeze, so they stay active when they slide out
		layer.m_freezer = slide.gameObject;
		layer.m_module = Slides(Picture("Mould", t, new Vector3(-1, -0.5f, 0)), false);
		layer.m_module.GetComponent<UIEffect>().disAppearAffterEffect = false;
		layer.m_module.AddComponent<Container>();
		layer.m_decorations = Child("Decorations", t);
		layer.m_progress = MakeScenes.Progress("Progress", t, UIEffect.AppearDirection.Right);
		return layer;
	}

	// ---- the player's hands ----

	static string Url(GameObject go) => go.GetComponent<DynamicAsset>().url;

	/// <summary>
	/// This returns the children of foodRoot in sibling order, so Last() is the last child and
	/// Single() fails if there is more than one piece.
	/// </summary>
	static GameObject[] Food(GameObject container) =>
		container.GetComponent<Container>().foodRoot.transform.Cast<Transform>().Select(c => c.gameObject).ToArray();

	// waits for the jar bar, drags jar `index` onto the pot and tilts the device
	static void AddFlavour(GameObject barView, GameObject pot, int index)
	{
		// The wait lets the jar bar slide in and load its cells before the drag. The tilt is held
		// for exactly one Step and then levelled before the final run.
		Host.Run(6.5f);
		Host.DragUI(barView.GetComponent<CandyBottleScrollViewController>().GetItem(index), pot.transform.position);
		Host.Tilt(new Vector3(-0.5f, 0, 0));
		Host.Step();
		Host.Tilt(Vector3.zero);
		Host.Run(2.5f);
	}

	static void Pour(GameObject tool, GameObject into)
	{
		// The 2.5 seconds let the pour finish before the next action.
		Host.DragSprite(tool, into.transform.position);
		Host.Run(2.5f);
	}

	// takes the tool and moves it to and fro over the target, one move a frame
	static void Rub(GameObject tool, GameObject target, int frames)
	{
		// Each frame alternates ±0.3 in x around the target, starting at +0.3. With 905 frames
		// that gives 453 moves right and 452 left.
		Vector3 at = target.transform.position;
		Host.PointerDown(tool.transform.position);
		for (int i = 0; i < frames; i++)
			Host.PointerMove(at + new Vector3(i % 2 == 0 ? 0.3f : -0.3f, 0, 0));
		Host.PointerUp(at);
	}

	// ---- Rock Candy: one test a step ----

	[Fact]
	public void RockSyrup_JarTiltedKettleLemonSqueezedStirredUntilTheBarIsFull_NextStep()
	{
		var page = MakeScenes.Open(0, RockSyrup, Other);
		var layer = (Rock.MakeSyrupLayer)page.m_layers[0];
		// Opening the page records its module as the last entered one.
		Assert.Equal("food1.0_core_rockcandy", ModuleManager.Instance.enteredModules.Last());

		// Jar 3 sets m_flavorIndex to 3. The file numbers are one higher, so the bottle and bowl
		// show 4.png.
		AddFlavour(layer.m_flavorScrollView, layer.m_pot, 3);
		GameObject jar = layer.m_flavorScrollView.GetComponent<CandyBottleScrollViewController>().GetItem(5);
		Assert.Equal("soltevan/rockcandy/flavor/icon/6.png", Url(jar.GetComponent<CandyBottle>().m_candy));
		Assert.Equal(3, GameDatas.Instance.m_flavorIndex);
		Assert.Equal("soltevan/rockcandy/flavor/bottle/4.png", Url(layer.m_flavorBottle));
		Assert.EndsWith("rockcandy/flavor/bowl/4.png", Url(Food(layer.m_pot).Last()));
		Assert.True(layer.m_water.activeSelf && layer.m_LemonPlate.activeSelf);

		Pour(layer.m_water, layer.m_pot);
		// The lemon is dropped first, and the two taps on the button that then appears squeeze it.
		Host.DragSprite(layer.m_Lemon, layer.m_pot.transform.position);
		Host.Tap(layer.m_lemonButton.transform.position);
		Host.Tap(layer.m_lemonButton.transform.position);
		Host.Run(2.5f);
		Assert.True(layer.m_spoon.activeSelf);

		// 905 moves fill the bar to 1 and turn the pot's syrup into pot_water4_2. The step only
		// changes after the 2.1-second wait.
		Rub(layer.m_spoon, layer.m_pot, 905);
		Assert.Equal(1f, layer.m_progress.GetComponent<Progress>().m_bar.transform.localScale.x, 3);
		Assert.Equal("soltevan/rockcandy/flavor/syrup/pot_water4_2.png", Url(Food(layer.m_pot).Last()));
		Assert.Equal(0, page.Step());
		Host.Run(2.1f);
		Assert.Equal(1, page.Step());
	}

	[Fact]
	public void PourSyrup_ThePotOverTheBottleFillsItWithTheFlavoursSyrup_NextStep()
	{
		// Flavour 2 from Left shows up as file number 3, both in the pot's syrup and in the bottle
		// after the pour.
		var page = MakeScenes.Open(1, Left(2), Other, PourSyrup, Other);
		var layer = (Rock.PourSyrupLayer)page.m_layers[1];
		Host.Run(1.5f);
		Assert.EndsWith("syrup/pot_water3_2.png", Url(Food(layer.m_pot).Single()));

		Host.DragSprite(layer.m_pot, layer.m_bottle.transform.position);
		Host.Run(1.2f);
		Assert.EndsWith("rockcandy/flavor/syrup/3.png", Url(Food(layer.m_bottle).Single()));
		Host.Run(1f);
		Assert.Equal(1, page.Step());
		Host.Run(0.8f);
		Assert.Equal(2, page.Step());
	}

	[Fact]
	public void StickCandy_TheStickRubbedOnTheSugarGetsCoatedOver510Moves_NextStep()
	{
		// Straw index 4 gives stick5.png.
		var page = MakeScenes.Open(3, Left(0, 4), Other, Other, Other, StickCandy, Other);
		var layer = (Rock.StickCandyLayer)page.m_layers[3];
		Host.Run(1.5f);
		Assert.Equal("soltevan/rockcandy/stick/stick5.png", Url(layer.m_stick));

		Rub(layer.m_stick, layer.m_plate, 255);
		Host.Run(0.5f);
		Assert.Equal(0.7f, layer.m_candy.GetComponent<SpriteRenderer>().color.a, 3);
		// After the further 260 moves, 515 in all, the stick's SpriteDrag is disabled, which ends
		// the rubbing.
		Rub(layer.m_stick, layer.m_plate, 260);
		Assert.False(layer.m_stick.GetComponent<SpriteDrag>().enabled);
		Host.Run(2.3f);
		Assert.Equal(3, page.Step());
		Host.Run(0.4f);
		Assert.Equal(4, page.Step());
	}

	[Fact]
	public void DipSyrup_StickInClippedTheSandClockRunsWhileCrystalsGrowThenFiveHits_NextStep()
	{
		// Left(1, 2) gives straw stick3.png and flavour syrup 2.png.
		var page = MakeScenes.Open(4, Left(1, 2), Other, Other, Other, Other, DipSyrup, Other);
		var layer = (Rock.DipSyrupLayer)page.m_layers[4];
		var clock = layer.m_sandClock.GetComponent<SandClock>();
		Host.Run(1.5f);
		Assert.Equal("soltevan/rockcandy/stick/stick3.png", Url(layer.m_stick));
		Assert.EndsWith("rockcandy/flavor/syrup/2.png", Url(Food(layer.m_bottle).Single()));

		Host.DragSprite(layer.m_stick, layer.m_bottle.transform.position);
		// The 2.8-second wait lets the stick settle before the clamp is dragged in.
		Host.Run(2.8f);
		Host.DragSprite(layer.m_clamp, layer.m_bottle.transform.position);
		// After 16 seconds the hammer is still hidden. It appears only after 17.5, with the clock
		// drained and the crystals opaque.
		Host.Run(16f);
		Assert.False(layer.m_tool.activeSelf);
		Host.Run(1.5f);
		Assert.Equal(clock.m_downMaxY, clock.m_down.transform.localPosition.y, 3);
		Assert.Equal(1f, layer.m_stickCandy2.GetComponent<SpriteRenderer>().color.a, 3);
		Assert.True(layer.m_tool.activeSelf);

		Host.Run(1.5f);
		Vector3 bottle = layer.m_bottle.transform.position;
		Host.PointerDown(layer.m_tool.transform.position);
		// Each hit presses on the bottle for two frames and then swings 2 units right; five hits
		// turn the bottle's last piece into rock/2_1.png.
		for (int hit = 0; hit < 5; hit++)
		{
			Host.PointerMove(bottle);
			Host.PointerMove(bottle);
			Host.PointerMove(bottle + new Vector3(2, 0, 0));
		}
		Host.PointerUp(bottle);
		Host.Run(0.6f);
		Assert.EndsWith("rock/2_1.png", Url(Food(layer.m_bottle).Last()));
		Assert.Equal(1f, Food(layer.m_bottle).Last().GetComponent<SpriteRenderer>().color.a, 3);
		Host.Run(2.2f);
		Assert.Equal(4, page.Step());
		Host.Run(0.4f);
		Assert.Equal(5, page.Step());
	}

	[Fact]
	public void Display_ServeKeepsAHiddenCopyOfTheCandyAndAsksForStep7()
	{
		// Display is at index 5, Eat at 6 and Serve at 7, so the Serve button should lead to step
		// 7.
		var page = MakeScenes.Open(5, Left(1, 2), Other, Other, Other, Other, Other, Display, Eat, MakeScenes.Serve);
		Host.Run(1f);
		Assert.True(MakeScenes.Button(GameUIManager.sEat).activeSelf);
		ClickHud(GameUIManager.sServe);
		GameObject copy = GameDatas.Instance.m_serveFood;
		// The served copy is kept inactive in GameDatas.
		Assert.False(copy.activeSelf);
		Host.Run(0.5f);
		Assert.Equal(7, page.Step());
		Assert.NotNull(copy.transform.Find("stick"));
		// the copy shows the picture (a copy keeps no url: Instantiate copies serialized fields only)
		Sprite food = copy.transform.Find("foodmask/foodRoot").GetChild(0).GetComponent<SpriteRenderer>().sprite;
		Assert.EndsWith("rockcandy/rock/2.png", food.texture.name);
	}

	[Fact]
	public void Eat_TheCapturedCandyIsBittenUntil60PercentIsLeft_NextGoesToChoose()
	{
		// The Eat button leads from Display to step 6. The Eat layer uses the same stick as
		// Display and the texture the capture stored under "Capture".
		var page = MakeScenes.Open(5, Left(1, 2), Other, Other, Other, Other, Other, Display, Eat, MakeScenes.Serve);
		var layer = (Rock.EatLayer)page.m_layers[6];
		Host.Run(1f);
		ClickHud(GameUIManager.sEat);
		Host.Run(1f);
		Assert.Equal(6, page.Step());
		Assert.Equal("soltevan/rockcandy/stick/stick3.png", Url(layer.m_stick));
		Assert.Same(GameDatas.Instance.m_captureDic["Capture"], layer.m_capture.m_texture);

		// A bite on the corner is not enough to reveal Next. The second, central bite brings the
		// candy down to where Next and EatAgain show.
		Host.Tap(new Vector3(0.5f, -0.6f, 0));	// a corner of the candy
		Host.Run(1f);
		Assert.False(MakeScenes.Button(GameUIManager.sNext).activeSelf);
		Host.Tap(new Vector3(0, -0.1f, 0));
		Host.Run(1f);
		Assert.True(MakeScenes.Button(GameUIManager.sNext).activeSelf);
		Assert.True(MakeScenes.Button(GameUIManager.sEatAgain).activeSelf);

		ClickHud(GameUIManager.sNext);
		Host.Run(0.5f);
		// Next leaves the page for ChooseScene.
		Assert.Equal("ChooseScene", GameScenes.LastScene);
	}

	// ---- Lollipop: one test a step ----

	[Fact]
	public void LollySyrup_JarTiltedKettleLemonSqueezedStirredUntilTheBarIsFull_NextStep()
	{
		var page = MakeScenes.Open(0, LollySyrup, Other);
		var layer = (Lolly.MakeSyrupLayer)page.m_layers[0];
		Assert.Equal("food1.0_core_sparklelollipops", ModuleManager.Instance.enteredModules.Last());

		// Jar 1 gives powder file 2.
		AddFlavour(layer.m_flavorScrollView, layer.m_pot, 1);
		Assert.Equal(1, GameDatas.Instance.m_flavorIndex);
		Assert.Equal("soltevan/lolipop/flavor/jar_powder2.png", Url(layer.m_flavorBottle.transform.Find("Candy").gameObject));
		Assert.EndsWith("lolipop/syrup/pot_powder2_1.png", Url(Food(layer.m_pot).Last()));

		Pour(layer.m_water, layer.m_pot);
		Host.DragSprite(layer.m_Lemon, layer.m_pot.transform.position);
		Host.Tap(layer.m_lemonButton.transform.position);
		Host.Tap(layer.m_lemonButton.transform.position);
		Host.Run(2.5f);

		// The lollipop bar fills in 405 moves, against 905 for rock. The step changes only after
		// 3.9 seconds.
		Rub(layer.m_spoon, layer.m_pot, 405);
		Assert.Equal(1f, layer.m_progress.GetComponent<Progress>().m_bar.transform.localScale.x, 3);
		Assert.Equal("soltevan/lolipop/syrup/liquid2_2.png", Url(Food(layer.m_pot).Last()));
		Host.Run(3.9f);
		Assert.Equal(0, page.Step());
		Host.Run(0.2f);
		Assert.Equal(1, page.Step());
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void Freeze_DoorSwitchThenSwitchAgainInTimeGivesThePopTooLateStartsAgain(bool inTime)
	{
		// the mould, sprinkle and stick choosers are not in the code: steps 1-3 hold their places and choices
		var page = MakeScenes.Open(4, Left(2, 5, 1, 3), Other, Other, Other, Other, Freeze, Other);
		// The freezer comes from MakeScenes.Freezer, so its door and switch are read from the
		// Freezer component.
		var layer = (Lolly.FreezeLayer)page.m_layers[4];
		var freezer = layer.m_freezer.GetComponent<Freezer>();
		Transform door = freezer.m_door.transform;
		Host.Run(1.5f);
		// The expected files are mod1.png for shape 1 and stick/6.png for straw 5.
		Assert.Equal("soltevan/lolipop/module/mod1.png", Url(layer.m_module));
		Assert.EndsWith("dec/icon/stick/6.png", Url(layer.m_module.transform.Find("stick").gameObject));
		// The door starts at local y 3, moves to 0 when tapped, and returns to 3 once the freeze
		// ends either way.
		Assert.Equal(3f, door.localPosition.y, 3);

		Host.Tap(door.position);
		Host.Run(0.6f);
		Assert.Equal(0f, door.localPosition.y, 3);
		Host.Tap(freezer.m_switch.transform.position);
		// After 7.2 seconds of freezing the bar is near 0.7, and the third food piece is
		// pop2_3.png.
		Host.Run(7.2f);
		Assert.InRange(layer.m_progress.GetComponent<Progress>().m_bar.transform.localScale.x, 0.69f, 0.72f);
		Assert.EndsWith("lolipop/pop/pop2_3.png", Url(Food(layer.m_module)[2]));
		if (inTime)
		{
			// The switch is pressed again before the freeze runs out; the mould then slides to y
			// -3.2, the door returns and the step goes on to 5.
			Host.Run(2f);
			Host.Tap(freezer.m_switch.transform.position);
			Host.Run(2.1f);
			Near(new Vector3(0, -3.2f, 0), layer.m_module.transform.localPosition);
			Assert.Equal(3f, door.localPosition.y, 3);
			Host.Run(2f);
			Assert.Equal(5, page.Step());
		}
		else
		{
			// Left alone, the freeze expires and the step stays at 4. The mould is reset to its
			// two base pieces, the door can be tapped again, the switch collider is off and the
			// bar is empty.
			Host.Run(11f);
			Assert.Equal(4, page.Step());
			Assert.Equal(new[] { "mod_liqued3.png", "spackle4.png" }, Food(layer.m_module).Select(f => Url(f).Split('/').Last()));
			Assert.Equal(3f, door.localPosition.y, 3);
			Assert.True(freezer.m_door.GetComponent<SpriteTouch>().enabled);
			Assert.False(freezer.m_switch.GetComponent<BoxCollider2D>().enabled);
			Assert.Equal(0f, layer.m_progress.GetComponent<Progress>().m_bar.transform.localScale.x, 3);
		}
	}

	// ---- the rules ----

	[Fact]
	public void LollyLemon_OneTapIsNotEnoughTheStirringWaitsForTheSecond()
	{
		var page = MakeScenes.Open(0, LollySyrup, Other);
		var layer = (Lolly.MakeSyrupLayer)page.m_layers[0];
		// Here the water is poured after only one tap, which shows that the kettle alone does not
		// bring the spoon.
		AddFlavour(layer.m_flavorScrollView, layer.m_pot, 0);
		Host.DragSprite(layer.m_Lemon, layer.m_pot.transform.position);
		Host.Tap(layer.m_lemonButton.transform.position);
		Pour(layer.m_water, layer.m_pot);
		Host.Run(2.5f);
		Assert.False(layer.m_spoon.activeSelf);
		Assert.True(layer.m_lemonButton.activeSelf);

		Host.Tap(layer.m_lemonButton.transform.position);
		Host.Run(2.5f);
		Assert.True(layer.m_spoon.activeSelf);
		// This uses Unity's == operator, which reports a destroyed object as null; the button is
		// destroyed after the second tap, though the reference remains.
		Assert.True(layer.m_lemonButton == null);
	}

	[Fact]
	public void RockPour_TheLemonDroppedWhileTheKettlePoursGoesBackAndIsTakenAfter()
	{
		var page = MakeScenes.Open(0, RockSyrup, Other);
		var layer = (Rock.MakeSyrupLayer)page.m_layers[0];
		AddFlavour(layer.m_flavorScrollView, layer.m_pot, 0);
		// The lemon's start position is recorded so the test can check that it comes back there.
		Vector3 home = layer.m_Lemon.transform.position;
		Host.DragSprite(layer.m_water, layer.m_pot.transform.position);
		Host.DragSprite(layer.m_Lemon, layer.m_pot.transform.position);
		Host.Run(0.5f);
		// PourIngredient.isPouring is static and still true half a second into the kettle's pour;
		// a lemon dropped then returns home and does not bring up the button.
		Assert.True(PourIngredient.isPouring);
		Near(home, layer.m_Lemon.transform.position);
		Assert.False(layer.m_lemonButton.activeSelf);

		Host.Run(2f);
		// After the pour ends, the same drop is accepted and the squeeze button appears.
		Host.DragSprite(layer.m_Lemon, layer.m_pot.transform.position);
		Assert.True(layer.m_lemonButton.activeSelf);
	}

	[Theory]
	[InlineData(false, 450)]
	[InlineData(true, 200)]
	public void Lemon_SqueezedWhileTheKettlePoursTheSpoonComesOnceAndStirsAtItsRate(bool lolly, int halfBar)
	{
		var page = MakeScenes.Open(0, lolly ? LollySyrup : RockSyrup, Other);
		// The layer is dynamic so both MakeSyrupLayer types share this code. Its fields are
		// converted to GameObject at runtime.
		dynamic layer = page.m_layers[0];
		// Here lemon is the squeeze button, not the lemon tool.
		GameObject pot = layer.m_pot, lemon = layer.m_lemonButton;
		AddFlavour(layer.m_flavorScrollView, pot, 0);
		Host.DragSprite(layer.m_Lemon, pot.transform.position);
		Host.DragSprite(layer.m_water, pot.transform.position);
		Host.Tap(lemon.transform.position);
		Host.Tap(lemon.transform.position);
		Host.Run(2.5f);
		GameObject progress = layer.m_progress;
		// halfBar plus 2 moves should leave the bar about half full: rock takes 450 of its 905 and
		// lollipop 200 of its 405, showing that the spoon comes only once even when the lemon is
		// squeezed during the pour.
		Rub(layer.m_spoon, pot, halfBar + 2);
		Assert.InRange(progress.GetComponent<Progress>().m_bar.transform.localScale.x, 0.45f, 0.55f);
	}
}
