// The make-scene framework (page driver, layers, drag tools, bars, pour, mix, progress) through
// GummyCandyMakeScene steps 0-2: the flavour syrup, the mould, the pour into the mould.
using System;
using System.Collections.Generic;
using System.Linq;
using GummyCandyPage;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;
using static MakeScenes;

/// <summary>
/// Tests the make-scene framework through GummyCandyMakeScene steps 0 to 2. Syrup, Moulds and
/// PourSyrup each build one step's layer with its fields wired, and MakeScenes.Open takes the
/// starting step and one builder per step. Chosen gives a step that only writes the flavour and
/// shape indexes into GameDatas, so a later step can be opened on its own. Each test feeds input
/// through Host (UI and sprite drags, taps, tilts, pointer events) and advances time with Host.Run.
/// It then checks layer activity, DynamicAsset urls, the food images in containers, GameDatas and
/// page.Step().
/// </summary>
public class GummyFrameworkTests
{
	/// <summary>
	/// The bowl is placed here, and drags are dropped here, so a drop lands on the bowl.
	/// </summary>
	static readonly Vector3 BowlPos = new Vector3(0, 0.5f, 0);

	// ---- the layers as GummyCandyMakeScene holds them ----

	/// <summary>Step 0: the flavour bar (locks by its RewardManager) on the canvas; the bowl, the jello bag (a tap pours
	/// it), the kettle, the spoon and the stir bar, each hidden until its turn.</summary>
	static BaseLayer Syrup(Transform root)
	{
		var layer = MakeScenes.Layer<MakeSyrupLayer>(root);
		var t = layer.transform;
		var canvas = MakeScenes.Canvas;
		layer.m_bowMat = new Material(Shader.Find("Sprites/Default"));
		layer.m_bowl = MakeScenes.Sprite("Bowl", t, BowlPos, 2f);
		// The bowl is a Container drawn in the "Make" sorting layer, and the poured food images
		// collect in it.
		layer.m_bowl.AddComponent<Container>().m_sortingLayerName = "Make";

		var bar = GameScenes.Ui("FlavorScrollView", canvas);
		bar.transform.position = new Vector3(0, -3f, 0);
		bar.AddComponent<ScrollRect>().horizontal = true;
		bar.AddComponent<UIEffect>();
		var viewport = GameScenes.Ui("Viewport", bar.transform);
		// With the Mask disabled, the viewport does not clip its items.
		viewport.AddComponent<Mask>().enabled = false;
		var scroll = bar.AddComponent<DragItemScrollViewController>();
		scroll.m_content = GameScenes.Ui("Content", viewport.transform);
		// Items dropped from this bar act on the bowl.
		scroll.m_actionTarget = layer.m_bowl;
		scroll.m_decType = "gummy_flavor";
		scroll.m_pathPre = "ccats/gummycandy/flavor/icon/jello";
		scroll.m_pathSuf = "";
		scroll.m_cellSize = new Vector2(1.2f, 1.2f);
		scroll.m_spacing = new Vector2(0.2f, 0.2f);
		scroll.m_autoLoad = true;
		// This RewardManager starts with an empty item list and no lock key, unlike the one
		// LockedBar builds.
		var locks = bar.AddComponent<RewardManager>();
		locks.m_utils = new List<GameObject>();
		locks.m_lockContent = UnlockManager.UnlockContent.UnlockDecoration;
		// The bar starts hidden. The tests wait 6.1 seconds for it to slide in before dragging.
		bar.SetActive(false);
		layer.m_flavorScrollView = bar;

		layer.m_flavorBag = MakeScenes.Sprite("FlavorBag", t, new Vector3(-2.5f, 2.5f, 0));
		layer.m_flavorBag.AddComponent<DynamicAsset>();
		// Tapping the bag calls PourFlavor, a second way to pour besides the tilt.
		layer.m_flavorBag.AddComponent<SpriteTouch>().onClick.AddListener(layer.PourFlavor);
		Pourer(layer.m_flavorBag, layer.m_bowl, new Vector3(-1, 1.5f, 0));
		layer.m_water = MakeScenes.Tool("Kettle", t, new Vector3(3.5f, 1f, 0), layer.m_bowl.transform, 4);
		layer.m_water.AddComponent<DynamicAsset>();
		Pourer(layer.m_water, layer.m_bowl, new Vector3(1, 1.5f, 0));
		layer.m_spoon = MakeScenes.Tool("Spoon", t, new Vector3(3.5f, -1.5f, 0), layer.m_bowl.transform, 2);
		layer.m_spoon.AddComponent<DynamicAsset>();
		layer.m_spoon.AddComponent<UIEffect>();
		layer.m_progress = MakeScenes.Progress("Progress");
		// These three start hidden. The tests show the kettle appears after the packet pours, and
		// the spoon and progress after the water.
		foreach (var go in new[] { layer.m_flavorBag, layer.m_water, layer.m_spoon })
			go.SetActive(false);
		return layer;
	}

	/// <summary>Step 1: the mould list (a vertical grid) on the canvas and its tick.</summary>
	static BaseLayer Moulds(Transform root)
	{
		var layer = MakeScenes.Layer<ChooseModuleLayer>(root);
		var canvas = MakeScenes.Canvas;
		var view = GameScenes.Ui("ModuleScrollView", canvas);
		view.AddComponent<ScrollRect>().vertical = true;
		view.AddComponent<UIEffect>();
		var scroll = view.AddComponent<ScrollViewController>();
		scroll.m_content = GameScenes.Ui("Content", view.transform);
		scroll.m_content.AddComponent<GridLayoutGroup>();
		// Each mould cell is made from the test/ModuleItem cell.
		scroll.m_itemPrefab = Cell("test/ModuleItem");
		scroll.m_decType = "gummy_module";
		scroll.m_pathPre = "ccats/gummycandy/tool/module/icon";
		scroll.m_pathSuf = "";
		scroll.m_autoLoad = true;
		view.SetActive(false);
		layer.m_scrollview = scroll;
		layer.m_ok = GameScenes.Ui("Ok", canvas);
		// The tick starts hidden and shows only once a mould is tapped.
		layer.m_ok.SetActive(false);
		return layer;
	}

	/// <summary>Step 2: the mould (the pot's target) and the pot of syrup with its pouring stream.</summary>
	static BaseLayer PourSyrup(Transform root)
	{
		var layer = MakeScenes.Layer<PourSyrupLayer>(root);
		layer.m_matPot = new Material(Shader.Find("Sprites/Default"));
		layer.m_module = MakeScenes.Sprite("Module", layer.transform, new Vector3(0, -1.5f, 0), 3f);
		layer.m_module.AddComponent<DynamicAsset>();
		layer.m_module.AddComponent<Container>();
		layer.m_pot = MakeScenes.Tool("Pot", layer.transform, new Vector3(4f, 2f, 0), layer.m_module.transform);
		layer.m_pot.AddComponent<Container>();
		layer.m_pot.AddComponent<UIEffect>();
		Pourer(layer.m_pot, layer.m_module, Vector3.zero);
		// The batter picture under the pot starts hidden.
		Hidden(Picture("Batter", layer.m_pot.transform));
		return layer;
	}

	/// <summary>A step before, leaving the flavour and mould choices in GameDatas as steps 0-1 do.</summary>
	static Func<Transform, BaseLayer> Chosen(int flavor, int shape) => root =>
	{
		// These writes happen when the page builds this step, before the later steps read
		// GameDatas.
		GameDatas.Instance.m_flavorIndex = flavor;
		GameDatas.Instance.m_shapeIndex = shape;
		return MakeScenes.Empty(root);
	};

	static DragItemScrollViewController Bar(MakeSyrupLayer layer) => layer.m_flavorScrollView.GetComponent<DragItemScrollViewController>();

	// ---- the jobs ----

	[Fact]
	public void MakeSyrup_PacketTiltedKettlePouredSpoonStirred_WritesTheFlavourShowsTheSyrupAndMovesOn()
	{
		// Starts at step 0 with Empty as step 1, so the page has a step to move on to.
		var page = MakeScenes.Open(0, Syrup, MakeScenes.Empty);
		var layer = (MakeSyrupLayer)page.m_layers[0];
		Assert.Equal("food1.0_core_gummycandies", ModuleManager.Instance.enteredModules.Last());
		Host.Run(6.1f);	// the bar slides in; its items drag once it stops
		// Dropping item 2 on the bowl records flavour 2 and switches the bag's url to jello2.
		Host.DragUI(Bar(layer).GetItem(2), BowlPos);
		Assert.Equal(2, GameDatas.Instance.m_flavorIndex);
		Assert.Equal("ccats/gummycandy/flavor/bag/jello2.png", layer.m_flavorBag.GetComponent<DynamicAsset>().url);
		// A tilt of -0.5 on x, with two seconds run, pours the packet and brings in the kettle.
		Host.Tilt(new Vector3(-0.5f, 0, 0));
		Host.Run(2f);
		Assert.True(layer.m_water.activeSelf);
		Host.DragSprite(layer.m_water, BowlPos);
		Host.Run(2f);
		// After the packet and the water, the bowl holds two food images, packet first.
		Assert.Equal(new[] { "ccats/gummycandy/flavor/bowl/jello2_1.png", "ccats/Ingredient/inbowl/pot_water0.png" }, FoodUrls(layer.m_bowl));
		Assert.True(layer.m_spoon.activeSelf && layer.m_progress.activeSelf);

		// The pointer is held on the spoon and moved over the bowl so that frames keep stirring.
		Host.PointerDown(layer.m_spoon.transform.position);
		Host.PointerMove(BowlPos);
		Host.Run(7.5f);	// 400 stirring frames over the bowl, then the old layers fade out
		Assert.Equal(new[] { "ccats/gummycandy/flavor/syrup/stir3.png" }, FoodUrls(layer.m_bowl));
		Assert.Equal(1f, layer.m_progress.transform.Find("Bar").localScale.x, 3);
		// With the pointer still down, the page stays on step 0. After the release and 1.5 seconds
		// it is on step 1.
		Assert.Equal(0, page.Step());
		Host.PointerUp(BowlPos);
		Host.Run(1.5f);
		Assert.Equal(1, page.Step());
	}

	[Fact]
	public void ChooseModule_TappedMouldIsTickedSlidesInAndNextMovesOn()
	{
		var page = MakeScenes.Open(1, MakeScenes.Empty, Moulds, MakeScenes.Empty);
		var layer = (ChooseModuleLayer)page.m_layers[1];
		Host.Run(1f);
		// Child 2 is the third mould, so the shape index becomes 2 and its url ends in 3.png.
		var item = layer.m_scrollview.m_content.transform.GetChild(2).gameObject;
		Host.Click(item);
		Host.Run(0.6f);
		Assert.True(layer.m_ok.activeSelf);
		// The tick is moved under the tapped item.
		Assert.Same(item.transform, layer.m_ok.transform.parent);
		Assert.Equal(2, GameDatas.Instance.m_shapeIndex);
		var mould = layer.GetComponentsInChildren<DynamicAsset>().Single();
		Assert.Equal("ccats/gummycandy/tool/module/3.png", mould.url);
		// After 0.6 seconds the chosen mould has slid to x = 0.
		Assert.Equal(0f, mould.transform.position.x, 3);
		Assert.True(MakeScenes.Button(GameUIManager.sNext).activeSelf);
		Host.Click(MakeScenes.Button(GameUIManager.sNext));
		Host.Run(1.1f);
		Assert.Equal(2, page.Step());
		Assert.False(layer.m_scrollview.gameObject.activeSelf);
	}

	[Fact]
	public void PourSyrup_FourPoursFillTheMouldsCavitiesThenMovesOn()
	{
		// Flavour 2 and mould 3 are chosen, so the module url below ends in 4.png.
		var page = MakeScenes.Open(2, Chosen(2, 3), MakeScenes.Empty, PourSyrup, MakeScenes.Empty);
		var layer = (PourSyrupLayer)page.m_layers[2];
		Assert.Equal("ccats/gummycandy/tool/module/4.png", layer.m_module.GetComponent<DynamicAsset>().url);
		// The pot starts with the stirred syrup image that step 0 ends on.
		Assert.Equal(new[] { "ccats/gummycandy/flavor/syrup/stir3.png" }, FoodUrls(layer.m_pot));
		// Each drag onto the mould adds exactly one food image, checked after every pour.
		for (int i = 1; i <= 4; i++)
		{
			Host.DragSprite(layer.m_pot, layer.m_module.transform.position);
			Host.Run(2.5f);
			Assert.Equal(i, FoodUrls(layer.m_module).Length);
		}
		Assert.All(FoodUrls(layer.m_module), url => Assert.Equal("ccats/gummycandy/flavor/syrup/3/graph4.png", url));
		var cavities = layer.m_module.GetComponent<Container>().foodRoot.transform.Cast<Transform>().Select(c => c.localPosition).ToArray();
		// The cavities come in the order top-left, top-right, bottom-left, bottom-right. They are
		// not centred on x: -0.65 against 0.59.
		Near(new Vector3(-0.65f, 0.58f), cavities[0]);
		Near(new Vector3(0.59f, 0.58f), cavities[1]);
		Near(new Vector3(-0.65f, -0.58f), cavities[2]);
		Near(new Vector3(0.59f, -0.58f), cavities[3]);
		// Straight after the fourth pour the page is still on step 2. Two seconds later it is on
		// step 3.
		Assert.Equal(2, page.Step());
		Host.Run(2f);
		Assert.Equal(3, page.Step());
	}

	// ---- the rules they rest on ----

	[Fact]
	public void LockedFlavour_AsksForTheUnlockAdAndIsNotPoured()
	{
		var page = MakeScenes.Open(0, Syrup, MakeScenes.Empty);
		var layer = (MakeSyrupLayer)page.m_layers[0];
		Host.Run(6.1f);
		// Item 1 carries a lock, unlike items 0 and 2 used in the other tests.
		var item = Bar(layer).GetItem(1);
		Assert.NotNull(GameScenes.LockOn(item));
		Vector3 slot = item.transform.localPosition;
		Host.DragUI(item, BowlPos);
		Host.Tilt(new Vector3(-0.5f, 0, 0));
		Host.Run(2f);
		// Dropping a locked item brings up the reward ad instead of pouring it.
		Assert.NotNull(Object.FindObjectOfType<RewardAds>());
		// The locked item goes back to its own slot in the bar, and the bag, the bowl and the
		// kettle stay untouched.
		Assert.Same(Bar(layer).m_content.transform, item.transform.parent);
		Near(slot, item.transform.localPosition);
		Assert.False(layer.m_flavorBag.activeSelf);
		Assert.Empty(FoodUrls(layer.m_bowl));
		Assert.False(layer.m_water.activeSelf);
	}

	[Fact]
	public void ReleasedOffTheBowl_PacketGoesBackToTheBarAndKettleToItsPlace()
	{
		var page = MakeScenes.Open(0, Syrup, MakeScenes.Empty);
		var layer = (MakeSyrupLayer)page.m_layers[0];
		Host.Run(6.1f);
		var item = Bar(layer).GetItem(0);
		Vector3 slot = item.transform.localPosition;
		// The drop at (3, 2.5) is off the bowl, so the item returns within 0.6 seconds and no bag
		// appears.
		Host.DragUI(item, new Vector3(3f, 2.5f, 0));
		Host.Run(0.6f);
		Assert.Same(Bar(layer).m_content.transform, item.transform.parent);
		Near(slot, item.transform.localPosition);
		Assert.False(layer.m_flavorBag.activeSelf);

		Host.DragUI(item, BowlPos);
		Host.Tap(layer.m_flavorBag.transform.position);	// a tap pours the packet too
		Host.Run(2f);
		Vector3 kettle = layer.m_water.transform.position;
		// Released off the bowl, the kettle goes back to where it stood, and no water reaches the
		// bowl.
		Host.DragSprite(layer.m_water, new Vector3(-3f, -1f, 0));
		Host.Run(0.5f);
		Near(kettle, layer.m_water.transform.position);
		Assert.Equal(new[] { "ccats/gummycandy/flavor/bowl/jello0_1.png" }, FoodUrls(layer.m_bowl));
		// Without water the spoon never appears.
		Assert.False(layer.m_spoon.activeSelf);
	}

	[Fact]
	public void GoBack_ReturnsToTheStepBeforeWhichStartsAgain()
	{
		// Step 2 is built by MakeScenes.Back, and its Back button is the one clicked below.
		var page = MakeScenes.Open(1, MakeScenes.Empty, Moulds, MakeScenes.Back);
		var layer = (ChooseModuleLayer)page.m_layers[1];
		Host.Run(1f);
		Host.Click(layer.m_scrollview.m_content.transform.GetChild(0).gameObject);
		Host.Click(MakeScenes.Button(GameUIManager.sNext));
		Host.Run(1.1f);
		Assert.Equal(2, page.Step());
		Host.Click(MakeScenes.Button(GameUIManager.sBack));
		Host.Run(0.6f);
		Assert.Equal(1, page.Step());
		// Going back shows step 1's layer and scroll view again and hides step 2's layer.
		Assert.True(layer.gameObject.activeSelf && layer.m_scrollview.gameObject.activeSelf);
		Assert.False(page.m_layers[2].gameObject.activeSelf);
		// Next works again after the return, so the step really starts over.
		Host.Click(MakeScenes.Button(GameUIManager.sNext));
		Host.Run(1.1f);
		Assert.Equal(2, page.Step());
	}

	[Fact]
	public void ItemBar_AVerticalBarIsSizedForItsItemsAndHoldsThemInside()
	{
		// A scene is opened only for its canvas. The bar is then built by hand.
		MakeScenes.Open(0, MakeScenes.Empty);
		var bar = GameScenes.Ui("Bar", MakeScenes.Canvas);
		// With horizontal turned off, the items are laid out in one column.
		bar.AddComponent<ScrollRect>().horizontal = false;
		var scroll = bar.AddComponent<DragItemScrollViewController>();
		scroll.m_content = GameScenes.Ui("Content", bar.transform);
		scroll.m_actionTarget = bar;
		scroll.m_decType = "gummy_flavor";
		scroll.m_cellSize = new Vector2(1.2f, 1.2f);
		scroll.m_spacing = new Vector2(0.2f, 0.2f);
		scroll.m_autoLoad = true;
		// One step runs the controller's Start, where m_autoLoad fills the content.
		Host.Step();
		Vector2 size = scroll.m_content.GetComponent<RectTransform>().sizeDelta;
		// Each item takes the cell height 1.2 plus spacing 0.2, which is 1.4. Five items, for
		// example, give a content height of 7.
		Assert.Equal(scroll.GetItemList().Count * 1.4f, size.y, 3);
		Assert.All(scroll.GetItemList(), item =>
		{
			// Items hang downward from the content's top edge, so x runs from 0 to the width and y
			// from minus the height to 0.
			Assert.InRange(item.transform.localPosition.x, 0, size.x);
			Assert.InRange(item.transform.localPosition.y, -size.y, 0);
		});
	}

	[Fact]
	public void Mix_TheScheduleReportsEachQuarterOfTheStirInTurn()
	{
		// Host is reset and no scene is opened. The mix manager is driven on its own.
		Host.Reset();
		MixMananger mix = MixMananger.Instance;
		mix.Reset();
		mix.m_mixNumbs = 3;
		var steps = new List<int>();
		// The schedule callback records each report in order.
		mix.onScheduleCallbackEvent = steps.Add;
		for (int i = 0; i < 300; i++)
			mix.DoMix(false);
		// With m_mixNumbs at 3, 300 DoMix calls report 1, 2, 3 and 4, each once.
		Assert.Equal(new[] { 1, 2, 3, 4 }, steps);
	}
}
