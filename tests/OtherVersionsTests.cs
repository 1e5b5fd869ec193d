// Screens from other versions of the game (yogurt, ice cream, ice cubes, juice cutter). No route reaches
// them: each test builds the scene that would hold the screen, enters it with GameDatas as the scene before leaves it,
// and drives its job once through the page driver and the player's input.
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;
using static MakeScenes;

/// <summary>
/// Tests for screens that no route reaches. Each test opens a page through MakeScenes.Open, whose
/// first argument is the index in page.m_layers of the layer under test, and whose optional lambda
/// fills GameDatas before the page is entered. It then drives that layer with Host drags, taps and
/// clock runs, and asserts on DynamicAsset urls, positions, visibility and page.Step().
/// </summary>
public class OtherVersionsTests
{
	// ---- the layers as their scenes hold them ----

	/// <summary>A tool in front of the others (drawn on top, so a touch takes it first), sliding in and out.</summary>
	static GameObject Tool(string name, Transform parent, Vector3 position, Transform targets, int tag = 0)
	{
		// Hides MakeScenes.Tool within this class, so every tool built here also gets a
		// DynamicAsset, which lets tests read the url it shows, and a UIEffect for its slide in
		// and out.
		var go = MakeScenes.Tool(name, parent, position, targets, tag);
		go.GetComponent<SpriteRenderer>().sortingOrder = 20;
		go.AddComponent<DynamicAsset>();
		go.AddComponent<UIEffect>();
		return go;
	}

	/// <summary>
	/// Tweened positions rarely land on exact floats, so positions count as equal within 0.01 world
	/// units.
	/// </summary>
	static bool Near(Vector3 a, Vector3 b) => Vector3.Distance(a, b) < 0.01f;

	/// <summary>Yogurt: the bowl, heavy cream and the yogurt spoon (both pour into it), the board, knife and fruit
	/// (hidden until the cutting), the whisk and the electric mixer with their icons, the stir area and the bar.</summary>
	static BaseLayer MixCream(Transform root)
	{
		// The cream fruit prefab is a group of four pictures named "0" to "3" at x = 0.3 * k -
		// 0.45, which is -0.45, -0.15, 0.15 and 0.45. The cutting assertion measures from slice
		// 0's starting -0.45.
		Host.RegisterPrefab("soltevan/Prefab/CreamFruit0", () =>
		{
			var fruit = new GameObject("CreamFruit");
			for (int k = 0; k <= 3; k++)
				Picture(k.ToString(), fruit.transform, new Vector3(0.3f * k - 0.45f, 0, 0));
			return fruit;
		});
		var layer = MakeScenes.Layer<YogurtPage.MixCreamLayer>(root);
		var t = layer.transform;
		// The layer is given a material built on the Sprites/Default shader.
		layer.bowlMat = new Material(Shader.Find("Sprites/Default"));
		layer.m_bowl = MakeScenes.Sprite("Bowl", t, new Vector3(0, -1, 0), 2.5f);
		layer.m_bowl.AddComponent<Container>();
		layer.m_bowl.AddComponent<UIEffect>().appearDirection = UIEffect.AppearDirection.down;
		// The stir area sits under the bowl, so it moves with the bowl. Both mixing icons and both
		// mixing tools target it.
		layer.m_mixCollider = MakeScenes.Sprite("MixArea", layer.m_bowl.transform, layer.m_bowl.transform.position, 1.5f);
		// Heavy cream and the yogurt spoon both pour into the bowl, at offsets (-1, 1.5) and (1,
		// 1.5). The test drags them in this order and expects two food urls, one for each.
		layer.m_haveCream = Tool("HeavyCream", t, new Vector3(-4, 2, 0), layer.m_bowl.transform, 1);
		Pourer(layer.m_haveCream, layer.m_bowl, new Vector3(-1, 1.5f, 0));
		layer.m_yogurt = Picture("Yogurt", t, new Vector3(4, 2.5f, 0));
		layer.m_yogurt.AddComponent<UIEffect>();
		layer.m_yogurtSpoon = Tool("YogurtSpoon", t, new Vector3(4, 1, 0), layer.m_bowl.transform, 0);
		Pourer(layer.m_yogurtSpoon, layer.m_bowl, new Vector3(1, 1.5f, 0));

		layer.m_board = Picture("Board", t, new Vector3(0, -1, 0));
		layer.m_board.AddComponent<UIEffect>();
		layer.m_fruits = Child("Fruits", t, new Vector3(0, -0.8f, 0));
		layer.m_fruits.AddComponent<BoxCollider2D>().size = new Vector2(2, 1.5f);
		layer.m_knife = Tool("Knife", t, new Vector3(4, 1, 0), layer.m_fruits.transform, 3);
		// The cutting props start hidden. The mix test expects the knife to be shown only after
		// both pours have run.
		foreach (var go in new[] { layer.m_board, layer.m_fruits, layer.m_knife })
			go.SetActive(false);

		// Each icon shares its tag with the tool it stands for: 4 for the whisk, 5 for the mixer.
		layer.m_mixToolNormalIcon = Tool("WhiskIcon", t, new Vector3(-3.5f, 1.5f, 0), layer.m_mixCollider.transform, 4);
		layer.m_mixToolElectricIcon = Tool("MixerIcon", t, new Vector3(3.5f, 1.5f, 0), layer.m_mixCollider.transform, 5);
		layer.m_mixToolNormal = Tool("Whisk", t, new Vector3(-2.5f, 2.5f, 0), layer.m_mixCollider.transform, 4);
		layer.m_mixToolElectric = Tool("Mixer", t, new Vector3(2.5f, 2.5f, 0), layer.m_mixCollider.transform, 5);
		// Only the electric mixer carries an Agitator, with a Stick picture half a unit below it.
		layer.m_mixToolElectric.AddComponent<Agitator>().m_stick = Picture("Stick", layer.m_mixToolElectric.transform, new Vector3(0, -0.5f, 0));
		// The bar's fill is read from its child "Bar"; the mix test expects a localScale.x of 1
		// when stirring ends.
		layer.m_progress = MakeScenes.Progress("MixProgress");
		return layer;
	}

	/// <summary>The ice-cream machine (its cover, the syrup shown in it, the switch) and the bowl of mixture poured into it.</summary>
	static BaseLayer PourMix(Transform root)
	{
		var layer = MakeScenes.Layer<YogurtPage.PourMixLayer>(root);
		var t = layer.transform;
		layer.m_machine = MakeScenes.Sprite("Machine", t, new Vector3(0, 0, 0), 3f);
		layer.m_syrup = Picture("Syrup", layer.m_machine.transform, new Vector3(0, 0.3f, 0));
		// The syrup starts fully transparent. The pour test later expects it to show the mixture's
		// url.
		layer.m_syrup.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);
		layer.m_cover = Picture("Cover", layer.m_machine.transform, new Vector3(0, 1.5f, 0));
		layer.m_switch = MakeScenes.Sprite("Switch", layer.m_machine.transform, new Vector3(1.2f, -1.2f, 0), 0.5f);
		// The switch is drawn at order 5. It gets a DynamicAsset, so its url can be checked, and a
		// SpriteTouch, so Host.Tap reaches it.
		layer.m_switch.GetComponent<SpriteRenderer>().sortingOrder = 5;
		layer.m_switch.AddComponent<DynamicAsset>();
		layer.m_switch.AddComponent<SpriteTouch>();
		// The bowl of mixture is a draggable tool targeting the machine, with the default tag 0.
		// It pours at offset (-1, 2).
		layer.m_bowl = Tool("Bowl", t, new Vector3(4, -2, 0), layer.m_machine.transform);
		layer.m_bowl.AddComponent<Container>();
		Pourer(layer.m_bowl, layer.m_machine, new Vector3(-1, 2, 0));
		return layer;
	}

	/// <summary>The machine's body with the three places of its parts, and five parts below it (tags 0-2 the parts in
	/// order, 3-4 decoys); part 0 lights up when it is in.</summary>
	static BaseLayer PackageMachine(Transform root)
	{
		var layer = MakeScenes.Layer<PackageMachineLayer>(root);
		var t = layer.transform;
		var machine = MakeScenes.Sprite("Machine", t, new Vector3(0, 0.5f, 0), 3f);
		layer.m_utilsPos = new GameObject[3];
		// The three places stack at local y = 1, 0 and -1 on the machine. Their renderers are off,
		// so only their positions count.
		for (int i = 0; i < 3; i++)
		{
			layer.m_utilsPos[i] = Picture("Place" + i, machine.transform, new Vector3(0, 1 - i, 0));
			layer.m_utilsPos[i].GetComponent<SpriteRenderer>().enabled = false;
		}
		layer.m_utils = new GameObject[5];
		for (int i = 0; i < 5; i++)
			layer.m_utils[i] = Tool("Part" + i, t, new Vector3(-4 + 2 * i, -2.8f, 0), machine.transform, i);
		// Part 0 gets a "Light" child that starts hidden. The test expects it to show once all
		// three parts are in.
		Child("Light", layer.m_utils[0].transform);
		layer.m_utils[0].transform.GetChild(0).gameObject.SetActive(false);
		return layer;
	}

	/// <summary>The freezer (door and switch wired to it in the scene), the ice mould and the freeze bar.</summary>
	static BaseLayer FreezeWater(Transform root)
	{
		var layer = MakeScenes.Layer<FreezeWaterLayer>(root);
		var t = layer.transform;
		// MakeScenes.Freezer builds the door, switch and glass that the freeze tests tap and
		// inspect through the Freezer component.
		layer.m_freezer = MakeScenes.Freezer(t, new Vector3(-1, 0, 0)).gameObject;
		layer.m_model = Picture("Mould", t, new Vector3(-1, -0.3f, 0));
		layer.m_model.AddComponent<Container>();
		// With disAppearAffterEffect false, the mould's UIEffect is kept from acting after it
		// disappears.
		layer.m_model.AddComponent<UIEffect>().disAppearAffterEffect = false;
		layer.m_progress = MakeScenes.Progress("FreezeProgress");
		return layer;
	}

	/// <summary>The ice mould and the kettle that pours into it (both shown by the layer).</summary>
	static BaseLayer PourWater(Transform root)
	{
		var layer = MakeScenes.Layer<PourWaterLayer>(root);
		var t = layer.transform;
		layer.m_model = MakeScenes.Sprite("Mould", t, new Vector3(0, -1.5f, 0), 3f);
		layer.m_model.AddComponent<DynamicAsset>();
		layer.m_model.AddComponent<Container>();
		layer.m_model.AddComponent<UIEffect>();
		layer.m_water = Tool("Kettle", t, new Vector3(4, 1.5f, 0), layer.m_model.transform);
		Pourer(layer.m_water, layer.m_model, Vector3.zero);
		// The mould and the kettle both start inactive. The pour test only drags after running one
		// second, by which time the layer has shown them.
		layer.m_model.SetActive(false);
		layer.m_water.SetActive(false);
		return layer;
	}

	/// <summary>The list of ice moulds (water_module) on the canvas and its tick.</summary>
	static BaseLayer ChooseWaterModule(Transform root)
	{
		var layer = MakeScenes.Layer<ChooseWaterModuleLayer>(root);
		var canvas = MakeScenes.Canvas;
		var view = GameScenes.Ui("MouldScrollView", canvas);
		var scroll = view.AddComponent<ScrollRect>();
		scroll.viewport = (RectTransform)GameScenes.Ui("Viewport", view.transform).transform;
		// The viewport's Mask is present but disabled, so clipping plays no part in the test.
		scroll.viewport.gameObject.AddComponent<Mask>().enabled = false;
		view.AddComponent<UIEffect>().appearDirection = UIEffect.AppearDirection.down;
		var bar = view.AddComponent<ScrollViewController>();
		bar.m_content = GameScenes.Ui("Content", scroll.viewport);
		bar.m_itemPrefab = Cell("test/MouldItem");
		// With m_autoLoad on, the controller fills m_content from the "water_module" data using
		// m_itemPrefab. The test expects 8 cells.
		bar.m_decType = "water_module";
		bar.m_pathPre = "soltevan/tool/module/mold/";
		bar.m_autoLoad = true;
		view.SetActive(false);
		layer.m_modelScrollView = view;
		layer.m_ok = GameScenes.Ui("Ok", canvas);
		// The tick starts hidden. A chosen cell later becomes its parent.
		layer.m_ok.SetActive(false);
		return layer;
	}

	/// <summary>Juice: the board, the knife, the fruit area and the bowl the pieces fall into (shown at the end).</summary>
	static BaseLayer CutJuiceFruit(Transform root)
	{
		// Registers 11 flavours × 2 variants × 2 kinds = 44 prefab paths, such as
		// "soltevan/Prefab/fruit10_0" and "soltevan/Prefab/2fruit10_1". Each one builds an
		// unparented picture named "FruitPiece", which is the name the bowl count looks for.
		for (int f = 1; f <= 11; f++)
			for (int even = 0; even < 2; even++)
				foreach (string kind in new[] { "fruit", "2fruit" })
					Host.RegisterPrefab("soltevan/Prefab/" + kind + f + "_" + even, () => Picture("FruitPiece", null));
		var layer = MakeScenes.Layer<CandyApplePage.CutFruitLayer>(root);
		var t = layer.transform;
		// m_fruitPath is the prefix of the expected fruit url. Flavour 9 gives
		// "juice_machine/fruits/fruit10_0.png".
		layer.m_fruitPath = "juice_machine/fruits/fruit";
		layer.m_board = Picture("Board", t, new Vector3(0, -1, 0));
		layer.m_board.AddComponent<UIEffect>();
		layer.m_fruits = Child("Fruits", t, new Vector3(0, -0.8f, 0));
		layer.m_fruits.AddComponent<BoxCollider2D>().size = new Vector2(2, 1.5f);
		layer.m_fruits.AddComponent<UIEffect>();
		layer.m_knife = Tool("Knife", t, new Vector3(4, 1, 0), layer.m_fruits.transform);
		layer.m_bowl = Picture("Bowl", t, new Vector3(-3, -2, 0));
		layer.m_bowl.AddComponent<Container>();
		layer.m_bowl.AddComponent<UIEffect>();
		// The board, fruit, knife and bowl all start hidden and are left to the layer to show.
		foreach (var go in new[] { layer.m_board, layer.m_fruits, layer.m_knife, layer.m_bowl })
			go.SetActive(false);
		return layer;
	}

	// ---- one test per screen ----

	[Fact]
	public void MixCream_CreamYogurtAndCutFruitInTheBowlStirredUntilTheBarIsFull()
	{
		// Sets m_creamIndex to 0 before the page opens. The expected urls heavy_cream1 and yogurt2
		// follow from it.
		var page = MakeScenes.Open(0, () => GameDatas.Instance.m_creamIndex = 0, MixCream, MakeScenes.Empty);
		var layer = (YogurtPage.MixCreamLayer)page.m_layers[0];
		// The whisk icon is hidden until the pours and the cutting are done.
		Assert.False(layer.m_mixToolNormalIcon.activeSelf);
		Host.DragSprite(layer.m_haveCream, layer.m_bowl.transform.position);
		// Each pour is given its run time (2.5 s, then 3 s) before the next drag, so the pours
		// never overlap.
		Host.Run(2.5f);
		Host.DragSprite(layer.m_yogurtSpoon, layer.m_bowl.transform.position);
		Host.Run(3f);
		Assert.Equal(new[] { "ccats/Ingredient/inbowl/heavy_cream1.png", "ccats/Ingredient/inbowl/yogurt2.png" }, FoodUrls(layer.m_bowl));
		Assert.Equal("ccats/Ingredient/yogurt_spoon0.png", layer.m_yogurtSpoon.GetComponent<DynamicAsset>().url);
		Assert.True(layer.m_knife.activeSelf);
		// While the fruit is being cut, the bowl is hidden.
		Assert.False(layer.m_bowl.activeSelf);

		Transform fruit = layer.m_fruits.transform.Find("Fruit/main");
		// Three cuts, each given 1.2 s. The fruit's slices start at -0.45, -0.15, 0.15 and 0.45.
		for (int i = 0; i < 3; i++)
		{
			Host.DragSprite(layer.m_knife, layer.m_fruits.transform.position);
			Host.Run(1.2f);
		}
		Assert.Equal(-0.45f + 0.5f, fruit.Find("0").localPosition.x, 3);	// the first slice moved off
		Host.Run(4f);
		// Four seconds after the last cut, the whole fruit group has moved under the bowl's food
		// root.
		Assert.Same(layer.m_bowl.GetComponent<Container>().foodRoot.transform, layer.m_fruits.transform.parent);
		Assert.True(layer.m_mixToolElectricIcon.activeSelf);

		// Choosing the whisk hides the mixer icon and shows the progress bar.
		Host.DragSprite(layer.m_mixToolNormalIcon, layer.m_mixCollider.transform.position);
		Host.Run(1.1f);
		Assert.False(layer.m_mixToolElectricIcon.activeSelf);
		Assert.True(layer.m_progress.activeSelf);
		// The pointer is held down on the whisk and kept over the stir area. The page stays at
		// step 0 after 9.8 s and reaches step 1 by 10.1 s, so the stir ends in between.
		Host.PointerDown(layer.m_mixToolNormal.transform.position);
		Host.PointerMove(layer.m_mixCollider.transform.position);
		Host.Run(9.8f);
		Assert.Equal(0, page.Step());
		Host.Run(0.3f);
		Assert.Equal(1, page.Step());
		// After release, the last food url in the bowl is the final stir picture and the bar is
		// full.
		Host.PointerUp(layer.m_mixCollider.transform.position);
		Assert.Equal("ccats/make_cream/stir/1_3.png", FoodUrls(layer.m_bowl).Last());
		Assert.Equal(1f, layer.m_progress.transform.Find("Bar").localScale.x, 3);
	}

	[Fact]
	public void PourMix_TheMixtureInTheMachineAndTheSwitchMakeTheIceCreamUnlockItAndLeaveTheSubScene()
	{
		// Opens an empty page only so that "/GameLayer" exists to stand as the scene before.
		MakeScenes.Open(0, MakeScenes.Empty);
		// the step that opens the machine's sub-scene hides its own scene and leaves it in m_preSceneObj
		GameObject pre = GameObject.Find("/GameLayer");
		GameDatas.Instance.m_preSceneObj = pre;
		pre.SetActive(false);
		// Cream index 2 shows in the expected urls as stir/3_3, cream/3_2, and the unlock entry 2.
		GameDatas.Instance.m_creamIndex = 2;
		YogurtPage.PourMixLayer layer = null;
		// The machine scene is built by a registered factory. It captures the layer in a local
		// variable so the assertions can reach it after LoadScene.
		Host.RegisterScene("IceCreamMachineScene", () =>
		{
			var scene = new GameObject("IceCreamMachine");
			var root = new GameObject("MachineLayer");
			root.transform.SetParent(scene.transform, false);
			root.AddComponent<GamePageManager>().m_layers.Add(layer = (YogurtPage.PourMixLayer)PourMix(root.transform));
		});
		SceneManager.LoadScene("IceCreamMachineScene", LoadSceneMode.Additive);
		Host.Run(1f);
		Assert.Equal(new[] { "ccats/make_cream/stir/3_3.png" }, FoodUrls(layer.m_bowl));
		DynamicAsset machineSwitch = layer.m_switch.GetComponent<DynamicAsset>();
		Host.Tap(layer.m_switch.transform.position);
		// A tap before the pour leaves the switch with no url.
		Assert.Null(machineSwitch.url);	// the switch waits for the mixture

		Host.DragSprite(layer.m_bowl, layer.m_machine.transform.position);
		Host.Run(2.5f);
		// After the pour, the syrup shows the same stir picture the bowl held.
		Assert.Equal("ccats/make_cream/stir/3_3.png", layer.m_syrup.GetComponent<DynamicAsset>().url);
		Host.Tap(layer.m_switch.transform.position);
		// A tap now boots the machine. After 2.1 s the syrup turns into the finished cream
		// picture.
		Assert.Equal("ccats/make_cream/machine/boot2.png", machineSwitch.url);
		Host.Run(2.1f);
		Assert.Equal("ccats/make_cream/cream/3_2.png", layer.m_syrup.GetComponent<DynamicAsset>().url);
		Host.Run(4f);
		// About 6 s after the tap, index 2 has been added to m_icecreamUnlock and the switch shows
		// boot0, while the sub-scene is still active.
		Assert.Equal(new[] { 2 }, GameDatas.Instance.m_icecreamUnlock);
		Assert.Equal("ccats/make_cream/machine/boot0.png", machineSwitch.url);
		Assert.True(layer.gameObject.activeInHierarchy);
		Host.Run(1f);
		// One second later the sub-scene's root is inactive and the hidden scene from
		// m_preSceneObj is active again.
		Assert.False(layer.transform.root.gameObject.activeSelf);
		Assert.True(pre.activeSelf);
	}

	[Fact]
	public void PackageMachine_PartsInOrderSpinIntoPlace_DecoysAndPartsOutOfTurnGoBack()
	{
		var page = MakeScenes.Open(0, PackageMachine, MakeScenes.Empty);
		var layer = (PackageMachineLayer)page.m_layers[0];
		// Finds a part by its BaseObject tag. Single throws unless exactly one part has that tag.
		GameObject Part(int tag) => layer.m_utils.Single(u => u.GetComponent<BaseObject>().tag == tag);
		// Every drag ends over the middle place; the parts still have to settle on their own
		// places.
		Vector3 machine = layer.m_utilsPos[1].transform.position;
		Host.Run(1f);
		// Decoy tag 3, and part 1 before part 0, are both dragged in. Each is expected back at its
		// start within 0.5 s.
		foreach (int tag in new[] { 3, 1 })
		{
			Vector3 from = Part(tag).transform.position;
			Host.DragSprite(Part(tag), machine);
			Host.Run(0.5f);
			Assert.True(Near(from, Part(tag).transform.position));
		}
		// In order 0, 1, 2, each part ends on its own place within 1.5 s, and its SpriteDrag is
		// disabled so it can't be moved again.
		for (int tag = 0; tag < 3; tag++)
		{
			Host.DragSprite(Part(tag), machine);
			Host.Run(1.5f);
			Assert.True(Near(layer.m_utilsPos[tag].transform.position, Part(tag).transform.position));
			Assert.False(Part(tag).GetComponent<SpriteDrag>().enabled);
		}
		Assert.True(Part(0).transform.GetChild(0).gameObject.activeSelf);
		// The step changes between 0 and 0.9 s after the last part, and by then both decoys are
		// hidden.
		Assert.Equal(0, page.Step());
		Host.Run(0.9f);
		Assert.Equal(1, page.Step());
		Assert.False(Part(3).activeSelf || Part(4).activeSelf);
	}

	/// <summary>The door tapped shut, then the switch tapped on.</summary>
	static void CloseAndSwitchOn(Freezer freezer)
	{
		Host.Tap(freezer.m_door.transform.position);
		// The door is given 0.6 s to close before the switch is tapped.
		Host.Run(0.6f);
		Host.Tap(freezer.m_switch.transform.position);
	}

	[Fact]
	public void FreezeWater_SwitchedOffInTime_IceInTheMouldThenTheNextStep()
	{
		// Shape index 5 shows up as "6" in the expected paths, and that mould has five cavities.
		var page = MakeScenes.Open(1, () => GameDatas.Instance.m_shapeIndex = 5, MakeScenes.Empty, FreezeWater, MakeScenes.Empty);
		var layer = (FreezeWaterLayer)page.m_layers[1];
		var freezer = layer.m_freezer.GetComponent<Freezer>();
		Assert.Equal("ccats/tool/module/mold/6.png", layer.m_model.GetComponent<DynamicAsset>().url);
		Assert.Equal(Enumerable.Range(1, 5).Select(i => "ccats/tool/module/6/water" + i + ".png"), FoodUrls(layer.m_model));
		Host.Tap(freezer.m_switch.transform.position);
		// Because the door is still open, the first tap on the switch does not start freezing.
		Assert.False(layer.m_progress.activeSelf);	// the switch waits for the door
		CloseAndSwitchOn(freezer);
		Assert.True(layer.m_progress.activeSelf);
		// 7.1 s counts as in time: the switch tap is followed by ice in all five cavities and a
		// step change within about 2.7 s.
		Host.Run(7.1f);
		Host.Tap(freezer.m_switch.transform.position);
		Host.Run(2.3f);
		Assert.Equal(Enumerable.Range(1, 5).Select(i => "ccats/tool/module/6/ice" + i + ".png"), FoodUrls(layer.m_model));
		Assert.Equal(1, page.Step());
		Host.Run(0.4f);
		Assert.Equal(2, page.Step());
	}

	[Fact]
	public void FreezeWater_TooLate_TheIceCracksAndTheFreezerStartsAgainWithWater()
	{
		var page = MakeScenes.Open(1, () => GameDatas.Instance.m_shapeIndex = 0, MakeScenes.Empty, FreezeWater, MakeScenes.Empty);
		var layer = (FreezeWaterLayer)page.m_layers[1];
		var freezer = layer.m_freezer.GetComponent<Freezer>();
		// Shape index 0 maps to module 1, which has four cavities.
		CloseAndSwitchOn(freezer);
		Host.Run(7f + 4.5f);	// past the 4 s after the OK mark
		Host.Tap(freezer.m_switch.transform.position);
		// After a late tap and 6 s, the page stays on step 1. The mould is back to water, the
		// glass is transparent again and the door can be tapped again, ready for another try.
		Host.Run(6f);
		Assert.Equal(1, page.Step());
		Assert.Equal(Enumerable.Range(1, 4).Select(i => "ccats/tool/module/1/water" + i + ".png"), FoodUrls(layer.m_model));
		Assert.Equal(0f, freezer.m_glass.GetComponent<SpriteRenderer>().color.a);
		Assert.True(freezer.m_door.GetComponent<BoxCollider2D>().enabled);
	}

	[Fact]
	public void PourWater_TheKettleOverTheMouldFillsEachCavityThenTheNextStep()
	{
		// Shape index 1 maps to mould 2.png. Each 2.5 s pour adds exactly one water url, up to
		// four.
		var page = MakeScenes.Open(1, () => GameDatas.Instance.m_shapeIndex = 1, MakeScenes.Empty, PourWater, MakeScenes.Empty);
		var layer = (PourWaterLayer)page.m_layers[1];
		Host.Run(1f);
		Assert.Equal("soltevan/tool/module/mold/2.png", layer.m_model.GetComponent<DynamicAsset>().url);
		for (int i = 1; i <= 4; i++)
		{
			Host.DragSprite(layer.m_water, layer.m_model.transform.position);
			Host.Run(2.5f);
			Assert.Equal(i, FoodUrls(layer.m_model).Length);
		}
		// The filled cavity urls carry both prefixes, "ccats/soltevan/".
		Assert.Equal(Enumerable.Range(1, 4).Select(i => "ccats/soltevan/tool/module/2/water" + i + ".png"), FoodUrls(layer.m_model));
		Assert.Equal(1, page.Step());
		Host.Run(0.5f);
		Assert.Equal(2, page.Step());
	}

	[Fact]
	public void ChooseWaterModule_ATappedMouldIsTheShapeAndNextGoesOn()
	{
		var page = MakeScenes.Open(0, ChooseWaterModule, MakeScenes.Empty);
		var layer = (ChooseWaterModuleLayer)page.m_layers[0];
		Host.Run(1f);
		Transform content = layer.m_modelScrollView.GetComponent<ScrollViewController>().m_content.transform;
		Assert.Equal(8, content.childCount);
		// Clicks the sixth cell, index 5. After 0.6 s that index is the shape, and the tick has
		// moved under that cell.
		Host.Click(content.GetChild(5).gameObject);
		Host.Run(0.6f);
		Assert.Equal(5, GameDatas.Instance.m_shapeIndex);
		Assert.Same(content.GetChild(5), layer.m_ok.transform.parent);
		// The chosen mould is then shown as the layer's only DynamicAsset, centred at x = 0, with
		// the path built from index 5 as "6.png".
		var mould = layer.GetComponentsInChildren<DynamicAsset>().Single();
		Assert.Equal("soltevan/tool/module/mold/6.png", mould.url);
		Assert.Equal(0f, mould.transform.position.x, 3);
		Assert.True(MakeScenes.Button(GameUIManager.sNext).activeSelf);
		// Next moves to step 1 and hides the tick again.
		Host.Click(MakeScenes.Button(GameUIManager.sNext));
		Assert.Equal(1, page.Step());
		Assert.False(layer.m_ok.activeSelf);
	}

	[Theory]
	[InlineData(9, 1, 5)]	// one fruit in five slices
	[InlineData(4, 3, 1)]	// three small fruits, one cut each
	public void JuiceCutFruit_TheKnifeCutByCut_ThePiecesFallIntoTheBowlThenTheNextStep(int flavor, int fruits, int cuts)
	{
		// The flavour index picks the fruit url: flavour 9 gives fruit10_0 and flavour 4 gives
		// fruit5_0.
		var page = MakeScenes.Open(1, () => GameDatas.Instance.m_flavorIndex = flavor, MakeScenes.Empty, CutJuiceFruit, MakeScenes.Empty);
		var layer = (CandyApplePage.CutFruitLayer)page.m_layers[1];
		Assert.Equal(fruits, layer.m_fruits.transform.childCount);
		Assert.Equal("juice_machine/fruits/fruit" + (flavor + 1) + "_0.png", layer.m_fruits.transform.GetChild(0).Find("main").GetComponent<DynamicAsset>().url);
		// The drag count is fruits × cuts: 1 × 5 = 5 for flavour 9, and 3 × 1 = 3 for flavour 4.
		for (int i = 0; i < fruits * cuts; i++)
		{
			Host.DragSprite(layer.m_knife, layer.m_fruits.transform.position);
			Host.Run(1.2f);
		}
		// Right after the last cut, flavour 9 has five "piece" children under the fruit and
		// flavour 4 has none.
		Assert.Equal(flavor == 9 ? 5 : 0, layer.m_fruits.GetComponentsInChildren<Transform>().Count(p => p.name.StartsWith("piece")));
		Host.Run(2f);
		Assert.False(layer.m_fruits.activeSelf);
		// In both cases eight registered FruitPiece pictures land in the bowl 2 s later.
		Assert.Equal(8, layer.m_bowl.transform.Cast<Transform>().Count(c => c.name.StartsWith("FruitPiece")));
		Host.Run(2.6f);
		Assert.Equal(1, page.Step());
		Host.Run(0.4f);
		Assert.Equal(2, page.Step());
	}

	[Fact]
	public void JuiceCutFruit_StartedAgainForTheOtherGroupLaysItsFruitOutAfresh()
	{
		// Group 1 with flavour 1 points at the fruits2 set. The scene after is MakeScenes.Back, so
		// the page can be sent back to this step.
		var page = MakeScenes.Open(1, () =>
		{
			GameDatas.Instance.m_flavorIndex = 1;
			GameDatas.Instance.m_juiceMachineGroup = 1;
		}, MakeScenes.Empty, CutJuiceFruit, MakeScenes.Back);
		var layer = (CandyApplePage.CutFruitLayer)page.m_layers[1];
		Assert.Equal("juice_machine/fruits2/fruit2_0.png", layer.m_fruits.transform.GetChild(0).Find("main").GetComponent<DynamicAsset>().url);
		for (int i = 0; i < 3; i++)
		{
			Host.DragSprite(layer.m_knife, layer.m_fruits.transform.position);
			Host.Run(1.2f);
		}
		Host.Run(5f);
		// After the three cuts and 5 s, the page has moved on to step 2.
		Assert.Equal(2, page.Step());

		// GameDatas is changed before going back, so re-entering the step has to read it again.
		GameDatas.Instance.m_flavorIndex = 9;
		GameDatas.Instance.m_juiceMachineGroup = 0;
		ClickHud(GameUIManager.sBack);
		Assert.Equal(1, page.Step());
		// Re-entered, the layer shows the group 0 fruit for flavour 9. The fruit group's rotation
		// is reset to 0.
		Assert.Equal("juice_machine/fruits/fruit10_0.png", layer.m_fruits.transform.GetChild(0).Find("main").GetComponent<DynamicAsset>().url);
		Near(new Vector3(0, -0.8f, 0), layer.m_fruits.transform.localPosition);
		Assert.Equal(0f, layer.m_fruits.transform.eulerAngles.z, 3);
	}
}
