// GummyCandyMakeScene steps 3-8: the freezer, the sugar, the candy box, the scale, the display and the eating,
// each entered with GameDatas as steps 0-2 leave it (flavour, mould), then the freezer's, the scale's and the bag's rules.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Freeze = GummyCandyPage.FreezeLayer;
using Spread = GummyCandyPage.SpreadSugarLayer;
using AddCandy = GummyCandyPage.AddCandyLayer;
using Display = GummyCandyPage.DisplayLayer;
using Eat = GummyCandyPage.EatLayer;
using static MakeScenes;

/// <summary>
/// Drives steps 3 to 9 of one page: ten builders, in list order, become the page's layers, so a
/// layer's index in that list is the step number asserted with Step(). Earlier runs first and
/// creates the floor and the gift box, which AddStep, WeighStep, DisplayStep and EatStep then wire
/// into their layers. The m_ fields keep each built layer so a test can reach its tools after Open
/// returns.
/// </summary>
public class GummyMakeTests
{
	/// <summary>
	/// Zero-based indexes written into GameDatas; the picture paths below use them plus one, so
	/// Flavor 1 and Shape 2 give the folder "2" and the file "3.png".
	/// </summary>
	const int Flavor = 1, Shape = 2;
	/// <summary>
	/// Registered as a prefab in Earlier and loaded back in AddStep; this only works because
	/// Earlier is the first builder to run.
	/// </summary>
	const string CellPath = "test/CandyBox";

	/// <summary>
	/// Set by Open; the tests read the current step from it after driving taps and time.
	/// </summary>
	GamePageManager m_page;
	/// <summary>
	/// Created once in Earlier and shared by every later step, so the candies placed in the box
	/// stay with it from weighing through eating.
	/// </summary>
	GameObject m_box, m_ground;
	Freeze m_freeze;
	Spread m_spread;
	AddCandy m_add;
	WeighCandyLayer m_weigh;
	Eat m_eat;

	// ---- GummyCandyMakeScene from step 3 on, as its scene holds it ----

	/// <summary>Opens the page at a step; the gift box under /GameLayer holds <paramref name="candies"/> candies as
	/// AddCandyLayer leaves them (dynamic bodies, draggable when allowed, tagged Enemy).</summary>
	GamePageManager Open(int start, int candies = 0)
	{
		// The builder order fixes the step indexes: Earlier is 0, the two Empty layers are 1 and
		// 2, FreezeStep is 3, and so on until Serve at 9. A new builder inserted here shifts every
		// step number the tests assert.
		m_page = MakeScenes.Open(start, root => Earlier(root, candies), MakeScenes.Empty, MakeScenes.Empty,
			FreezeStep, SpreadStep, AddStep, WeighStep, DisplayStep, EatStep, MakeScenes.Serve);
		return m_page;
	}

	/// <summary>Steps 0-2 (flavour, mould, pour) as they leave GameDatas; the floor and the gift box the steps share.</summary>
	BaseLayer Earlier(Transform root, int candies)
	{
		GameDatas.Instance.m_flavorIndex = Flavor;
		GameDatas.Instance.m_shapeIndex = Shape;
		// The cell prefab a candy-box bar instantiates: a UI image shown by path, with a trigger
		// collider so a dropped spoon can hit it.
		Host.RegisterPrefab(CellPath, () =>
		{
			var cell = GameScenes.Ui("CandyBox", null);
			cell.AddComponent<Image>();
			cell.AddComponent<DynamicAsset>();
			cell.AddComponent<CandyBox>();
			cell.AddComponent<BoxCollider2D>().isTrigger = true;
			return cell;
		});
		// A wide, thin floor; a candy that leaves the bag falls onto it, and the candy-dropped
		// test expects such a candy to be destroyed.
		m_ground = MakeScenes.Sprite("Ground", root, new Vector3(0, -3.6f, 0));
		m_ground.GetComponent<BoxCollider2D>().size = new Vector2(20, 0.4f);
		m_ground.AddComponent<Ground>();

		// The box stays still during the other steps: its drag is turned off here, and the steps
		// that move it switch it back on.
		m_box = MakeScenes.Sprite("GiftBox", root, new Vector3(2.5f, -1.2f, 0), 2f);
		m_box.GetComponent<BoxCollider2D>().isTrigger = true;
		var container = m_box.AddComponent<Container>();
		m_box.AddComponent<SpriteDrag>().enabled = false;
		m_box.AddComponent<CollisionSpriteTool>();
		// The collider is a thin strip across the bottom of the 2-unit box, from local y -1 to
		// -0.9, so dynamic candies come to rest inside the box and do not fall through it.
		var floor = Child("Col", m_box.transform).AddComponent<PolygonCollider2D>();
		floor.points = new[] { new Vector2(-1, -1), new Vector2(1, -1), new Vector2(1, -0.9f), new Vector2(-1, -0.9f) };
		// A trigger raised 0.3 above the centre, the drop target for the spoon (AddCandy drags the
		// spoon to BoxCol).
		var target = Child("BoxCol", m_box.transform, new Vector3(0, 0.3f, 0)).AddComponent<BoxCollider2D>();
		target.size = new Vector2(2, 1.4f);
		target.isTrigger = true;
		Child("front", m_box.transform).AddComponent<SpriteRenderer>();
		for (int i = 1; i <= 4; i++)
		{
			// Four hidden quadrant pieces: i=1 at (-0.5, 0.5), 2 at (0.5, 0.5), 3 at (-0.5, -0.5),
			// 4 at (0.5, -0.5). The display test expects Slice1 to be active once step 7 starts.
			var slice = Child("Slice" + i, m_box.transform, new Vector3(i % 2 == 0 ? 0.5f : -0.5f, i > 2 ? -0.5f : 0.5f, 0));
			slice.AddComponent<SpriteRenderer>();
			slice.SetActive(false);
		}
		for (int i = 0; i < candies; i++)
		{
			// Candies are laid out in rows of nine: i=10 gives column 1 and row 1, so the local
			// point is (-0.6, -0.45). The path is built from Flavor+1 and Shape+1, giving
			// ".../after/2/3.png".
			GameObject food = container.AddFood("gummycandy/candy/after/" + (Flavor + 1) + "/" + (Shape + 1) + ".png", null, false, 3,
				new Vector2(-0.8f + 0.2f * (i % 9), -0.7f + 0.25f * (i / 9)));
			food.AddComponent<Rigidbody2D>();
			food.AddComponent<CircleCollider2D>().radius = 0.15f;
			var drag = food.AddComponent<SpriteDrag>();
			drag.enabled = false;
			drag.dropIgnoreBottom = false;
			drag.dragIgnoreTop = false;
			food.transform.localScale = Vector3.one * 0.6f;
			// The eat test collects the freed candies by this tag, so it has to match what the eat
			// layer looks for.
			food.tag = "Enemy";
		}
		return MakeScenes.Empty(root);
	}

	/// <summary>Step 3: the freezer (door and switch wired to it in the scene) with the mould and the bar.</summary>
	BaseLayer FreezeStep(Transform root)
	{
		m_freeze = MakeScenes.Layer<Freeze>(root);
		var t = m_freeze.transform;
		// Built as a child of the layer, so the freezer is shown and hidden together with step 3.
		m_freeze.m_freezer = MakeScenes.Freezer(t, new Vector3(-1, 0, 0)).gameObject;
		m_freeze.m_module = Picture("Module", t, new Vector3(-1, -0.3f, 0));
		m_freeze.m_module.AddComponent<Container>();
		// Keeps the mould active after its effect leaves.
		m_freeze.m_module.AddComponent<UIEffect>().disAppearAffterEffect = false;
		m_freeze.m_progress = MakeScenes.Progress("Progress", t);
		return m_freeze;
	}

	/// <summary>Step 4: the sugar bag over the sieve, the plate, the mould (both pour onto their target) and the sugar box.</summary>
	BaseLayer SpreadStep(Transform root)
	{
		m_spread = MakeScenes.Layer<Spread>(root);
		var t = m_spread.transform;
		m_spread.m_plate = Child("Plate", t);
		m_spread.m_plate.AddComponent<BoxCollider2D>().size = new Vector2(3, 2);
		m_spread.m_plate.AddComponent<Container>();
		m_spread.m_plate.AddComponent<UIEffect>();
		m_spread.m_sieve = MakeScenes.Sprite("Sieve", t, new Vector3(0, 2, 0), 1.5f);
		m_spread.m_sieve.AddComponent<Container>();
		m_spread.m_sieve.AddComponent<SpriteTouch>().onClick.AddListener(m_spread.OnSieveClick);
		m_spread.m_sieve.AddComponent<UIEffect>();
		// Both pour tools tip at the same offset and spout; the sugar bag pours into the sieve and
		// the mould pours onto the plate.
		m_spread.m_sugar = Slide(PourTool("SugarBag", t, new Vector3(-3, 2, 0), m_spread.m_sieve, 0, Tip, Spout), UIEffect.AppearDirection.None);
		m_spread.m_module = Slide(PourTool("Mould", t, new Vector3(-3, -1.5f, 0), m_spread.m_plate, 0, Tip, Spout), UIEffect.AppearDirection.None);
		m_spread.m_module.AddComponent<Container>();
		m_spread.m_sugarBox = MakeScenes.Sprite("SugarBox", t, new Vector3(3.5f, -2.5f, 0));
		// Starts hidden; the spread test expects it to show once the mould has been poured onto
		// the plate.
		m_spread.m_sugarBox.SetActive(false);
		return m_spread;
	}

	/// <summary>Step 5: the candy-box bar (locks by its RewardManager), the spoon with a bowl the candies rest in.</summary>
	BaseLayer AddStep(Transform root)
	{
		m_add = MakeScenes.Layer<AddCandy>(root);
		var t = m_add.transform;
		var view = GameScenes.Ui("CandyScrollView", t);
		view.transform.position = new Vector3(-3, 2.5f, 0);
		view.AddComponent<ScrollRect>().vertical = false;
		var content = GameScenes.Ui("Content", view.transform);
		content.AddComponent<GridLayoutGroup>();
		var bar = view.AddComponent<CandyBoxScrollViewController>();
		bar.m_decType = "gummy_candy";
		bar.m_content = content;
		// The same cell prefab serves as the bar's item and, on the next statements, as the
		// layer's candy prefab.
		bar.m_itemPrefab = Resources.Load<GameObject>(CellPath);
		bar.m_pathPre = "ccats/gummycandy/candy/other/";
		bar.m_pathSuf = "";
		bar.m_autoLoad = true;
		view.AddComponent<RewardManager>().m_lockContent = UnlockManager.UnlockContent.UnlockDecoration;
		m_add.m_candyScrollView = view;
		m_add.m_candyPrefab = Resources.Load<GameObject>(CellPath);
		// The spoon's collision targets are the bar's cells, so dropping the spoon on a cell is
		// what scoops candies from it.
		m_add.m_spoon = MakeScenes.Tool("Spoon", t, new Vector3(-4, -1, 0), content.transform);
		m_add.m_spoon.AddComponent<Container>();
		m_add.m_spoon.AddComponent<UIEffect>();
		// A thin collider just below the spoon's centre; the scooped candies rest on it while the
		// spoon is carried.
		Child("Bowl", m_add.m_spoon.transform, new Vector3(0, -0.2f, 0)).AddComponent<BoxCollider2D>().size = new Vector2(0.5f, 0.1f);
		// These are the objects Earlier created, not copies, so what AddCandy puts in the box is
		// what Weigh weighs.
		m_add.m_box = m_box;
		m_add.m_ground = m_ground;
		return m_add;
	}

	/// <summary>Step 6: the scale (needle and label) the gift box is dragged onto.</summary>
	BaseLayer WeighStep(Transform root)
	{
		m_weigh = MakeScenes.Layer<WeighCandyLayer>(root);
		var scale = MakeScenes.Sprite("Pesare", m_weigh.transform, new Vector3(-2, -1.5f, 0), 2f);
		scale.GetComponent<BoxCollider2D>().isTrigger = true;
		var pesare = scale.AddComponent<Pesare>();
		pesare.m_body = scale;
		pesare.m_point = Child("Needle", scale.transform, new Vector3(0, 0.5f, 0));
		pesare.m_tip = GameScenes.Ui("Tip", scale.transform);
		pesare.m_tip.AddComponent<Text>();
		pesare.m_tip.SetActive(false);
		// Points the box's collision tool at the scale, so dropping the box onto the scale counts
		// as a hit.
		m_box.GetComponent<CollisionSpriteTool>().collidersContainer = scale.transform;
		m_weigh.m_pesare = scale;
		m_weigh.m_bag = m_box;
		m_weigh.m_ground = m_ground;
		return m_weigh;
	}

	BaseLayer DisplayStep(Transform root)
	{
		var layer = MakeScenes.Layer<Display>(root);
		layer.m_box = m_box;
		return layer;
	}

	BaseLayer EatStep(Transform root)
	{
		m_eat = MakeScenes.Layer<Eat>(root);
		m_eat.m_box = m_box;
		m_eat.m_tapEat = GameScenes.Ui("TapEat", m_eat.transform);
		m_eat.m_tapEat.AddComponent<UIEffect>();
		return m_eat;
	}

	/// <summary>Where the sugar bag and the mould tip over their target, and their spout.</summary>
	static readonly Vector3 Tip = new Vector3(-0.5f, 1f, 0), Spout = new Vector3(0.3f, 0.3f, 0);

	/// <summary>
	/// Candy children of a Container live under its foodRoot, not directly under the object.
	/// </summary>
	static Transform Foods(GameObject container) => container.GetComponent<Container>().foodRoot.transform;

	/// <summary>The needle's turn, -180..180 degrees.</summary>
	static float Needle(Pesare pesare) => (pesare.m_point.transform.localEulerAngles.z % 360 + 540) % 360 - 180;

	Freezer Freezer => m_freeze.m_freezer.GetComponent<Freezer>();

	/// <summary>The door tapped shut, then the switch tapped on.</summary>
	void CloseAndSwitchOn()
	{
		Host.Tap(Freezer.m_door.transform.position);
		// Gives the door time to finish moving before the switch is tapped; the first freeze test
		// shows a switch tap with the door open does nothing.
		Host.Run(0.6f);
		Host.Tap(Freezer.m_switch.transform.position);
	}

	// ---- one test per step ----

	[Fact]
	public void Freeze_TheSwitchFreezesTheSyrupAndATapInTimeTakesTheMouldOut()
	{
		Open(3);
		// Before freezing, the mould holds four syrup pieces whose path carries the flavour and
		// shape folders.
		Assert.Equal(Enumerable.Repeat("ccats/gummycandy/flavor/syrup/2/graph3.png", 4), FoodUrls(m_freeze.m_module));
		Host.Tap(Freezer.m_switch.transform.position);
		Assert.False(m_freeze.m_progress.activeSelf);	// the switch waits for the door
		CloseAndSwitchOn();
		Assert.True(m_freeze.m_progress.activeSelf);
		// Switching on changes all four pieces to the frozen "before" candy pictures.
		Assert.Equal(4, FoodUrls(m_freeze.m_module).Count(u => u == "ccats/gummycandy/candy/before/2/3.png"));
		// After 7.1 s the glass is fully opaque, which is the point where the tap on the switch
		// counts as in time.
		Host.Run(7.1f);
		Assert.Equal(1f, Freezer.m_glass.GetComponent<SpriteRenderer>().color.a, 2);
		Host.Tap(Freezer.m_switch.transform.position);
		// The tap leads to step 4 after a delay: it has not moved after 3.9 s but has after a
		// further 0.2 s.
		Host.Run(3.9f);
		Assert.Equal(3, m_page.Step());
		Host.Run(0.2f);
		Assert.Equal(4, m_page.Step());
	}

	[Fact]
	public void SpreadSugar_SugarShakenOverThePlateThenEachRubbedCandyIsSugaredAndTheStepMovesOn()
	{
		Open(4);
		Host.DragSprite(m_spread.m_sugar, m_spread.m_sieve.transform.position);
		Host.Run(2.5f);
		// Dropping the bag over the sieve leaves exactly one sugar food in the sieve.
		Assert.Single(Foods(m_spread.m_sieve).Cast<Transform>());
		for (int i = 0; i < 40; i++)
		{
			// Shakes the device left and right on alternate frames for 40 frames to sift the sugar
			// onto the plate.
			Host.Tilt(new Vector3(i % 2 == 0 ? 0.5f : -0.5f, 0, 0));
			Host.Step();
		}
		Host.Run(4.2f);
		Assert.Single(Foods(m_spread.m_plate).Cast<Transform>());	// sugar on the plate
		Host.DragSprite(m_spread.m_module, new Vector3(-1.3f, -0.9f, 0));	// on the plate's edge, where it stays
		Host.Run(2.5f);
		var candies = m_spread.m_plate.GetComponentsInChildren<SpriteDrag>().ToList();
		// Pouring the mould releases its four candies as draggable children of the plate.
		Assert.Equal(4, candies.Count);
		Assert.True(m_spread.m_sugarBox.activeSelf);
		foreach (var candy in candies)
		{
			Vector3 at = candy.transform.position;
			Host.PointerDown(at);
			// Each candy is rubbed with 51 moves of ±0.2 units and then given 1.4 s to change its
			// picture.
			for (int i = 0; i <= 50; i++)
				Host.PointerMove(at + new Vector3(i % 2 == 0 ? 0.2f : -0.2f, 0, 0));
			Host.PointerUp(at);
			Host.Run(1.4f);
		}
		Assert.All(candies, c => Assert.Equal("soltevan/gummycandy/candy/after/2/3.png", c.GetComponent<DynamicAsset>().url));
		Assert.Equal(5, m_page.Step());
	}

	[Fact]
	public void AddCandy_TheMadeGummyIsABoxTheSpoonScoopsThreeAndPoursThemIntoTheGiftBox()
	{
		Open(5);
		Host.Run(0.3f);
		// The step records the made gummy once, with the shape index before the flavour index.
		Assert.Equal(new[] { new STGummyCandy(Shape, Flavor) }, GameDatas.Instance.m_gunmmyCandy);
		Transform content = m_add.m_candyScrollView.GetComponent<CandyBoxScrollViewController>().m_content.transform;
		// The made gummy sits first among the eleven cells, and the flag of -1 below marks that
		// cell.
		Assert.Equal(11, content.childCount);
		for (int i = 0; i < content.childCount; i++)	// what the grid layout does in the scene
			content.GetChild(i).localPosition = new Vector3(1.2f * i, 0, 0);
		GameObject made = content.GetChild(0).gameObject;
		Assert.Equal(-1, made.GetComponent<BaseObject>().flag);
		Host.DragSprite(m_add.m_spoon, made.transform.position);
		Host.Run(1.7f);
		// One scoop from the made cell puts three candies on the spoon.
		Assert.Equal(3, Foods(m_add.m_spoon).childCount);
		Host.DragSprite(m_add.m_spoon, m_box.transform.Find("BoxCol").position);
		Host.Run(2.5f);
		Assert.Equal(Enumerable.Repeat("ccats/gummycandy/candy/after/2/3.png", 3), FoodUrls(m_box));
		Assert.All(Foods(m_box).Cast<Transform>(), c => Assert.True(c.position.y > m_box.transform.position.y - 1));	// resting in the box
		Assert.True(Shown(GameUIManager.sNext));
		ClickHud(GameUIManager.sNext);
		Host.Run(0.5f);
		Assert.Equal(6, m_page.Step());
	}

	[Fact]
	public void Weigh_TheBagOnTheScaleTurnsTheNeedleAndBackReturnsToTheCandyBox()
	{
		// Starts with three candies already in the bag, as AddCandy leaves them.
		Open(6, 3);
		Host.DragSprite(m_box, m_weigh.m_pesare.transform.position);
		Host.Run(2.5f);
		var pesare = m_weigh.m_pesare.GetComponent<Pesare>();
		Assert.Equal("Weak", pesare.m_tip.GetComponent<Text>().text);
		// The needle turns 180/40 degrees per candy: 3 × 4.5 = -13.5 degrees.
		Assert.Equal(-3 * 180f / 40, Needle(pesare), 1);
		Assert.True(Shown(GameUIManager.sNext) && Shown(GameUIManager.sBack));
		ClickHud(GameUIManager.sBack);
		// Back leads from step 6 to step 5 at once, and the box is placed at the point asserted
		// next instead of staying on the scale.
		Assert.Equal(5, m_page.Step());
		Assert.Equal(new Vector3(-0.89f, -2.06f, 0), m_box.transform.position);
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void Display_EatMovesOnAndServeShowsACopyOfTheBoxAtTheServeStepWhoseNextGoesToChoose(bool serve)
	{
		Open(7, 3);
		Host.Run(0.5f);
		Assert.True(Shown(GameUIManager.sEat) && Shown(GameUIManager.sServe));
		Assert.True(m_box.transform.Find("Slice1").gameObject.activeSelf);
		ClickHud(serve ? GameUIManager.sServe : GameUIManager.sEat);
		Host.Run(0.5f);
		// Serve jumps over the eat step straight to index 9, where Serve sits in Open's builder
		// list.
		Assert.Equal(serve ? 9 : 8, m_page.Step());
		GameObject served = GameDatas.Instance.m_serveFood;
		Assert.Equal(serve, served != null);
		if (serve)
		{
			Assert.True(served.activeSelf && served.transform.parent == null);
			Assert.Equal(0, Foods(served).childCount);	// the copy is emptied
			Assert.Equal(3, Foods(m_box).childCount);
			Assert.True(Shown(GameUIManager.sNext));
			ClickHud(GameUIManager.sNext);
			Host.Run(1f);
			Assert.Equal("ChooseScene", GameScenes.LastScene);
		}
	}

	[Fact]
	public void Eat_TheBoxOpensEachTappedCandyIsEatenThenEatAgainRefillsAndNextGoesToChoose()
	{
		Open(8, 3);
		Host.Run(0.6f);
		// The tap lands 0.7 units above the box's centre, where it tears the paper.
		Host.Tap(m_box.transform.position + new Vector3(0, 0.7f, 0));
		var tear = Resources.Load<AudioClip>(SoundConifgs.Sound_paper_tear);
		Assert.Single(AudioManager.Instance.GetComponents<AudioSource>(), s => s.clip == tear && s.isPlaying);
		Host.Run(2f);
		Assert.False(m_box.activeSelf);
		// Once the box is hidden, its candies sit directly under the eat layer and are found by
		// the tag Earlier gave them.
		var candies = m_eat.transform.Cast<Transform>().Where(c => c.CompareTag("Enemy")).Select(c => c.gameObject).ToList();
		Assert.Equal(3, candies.Count);
		foreach (var candy in candies)
		{
			// Next stays hidden until every candy has been eaten.
			Assert.False(Shown(GameUIManager.sNext));
			Host.Tap(candy.transform.position);
			Assert.False(candy.activeSelf);
		}
		Assert.True(Shown(GameUIManager.sEatAgain) && Shown(GameUIManager.sNext));
		ClickHud(GameUIManager.sEatAgain);
		Assert.True(m_box.activeSelf);
		// Eat again puts the same candy objects back in the box, in the same order.
		Assert.Equal(candies, Foods(m_box).Cast<Transform>().Select(c => c.gameObject));
		Assert.All(candies, c => Assert.True(c.activeSelf));
		ClickHud(GameUIManager.sNext);
		Assert.Equal("ChooseScene", GameScenes.LastScene);
	}

	// ---- the rules ----

	[Fact]
	public void Freeze_ALateTapIsIgnoredAndTheFreezerResetsForAnotherTry()
	{
		Open(3);
		CloseAndSwitchOn();
		// 7 s reaches the OK mark; 4.5 s more is past the window.
		Host.Run(7f + 4.5f);	// past the 4 s after the OK mark
		Host.Tap(Freezer.m_switch.transform.position);
		Host.Run(6f);
		Assert.Equal(3, m_page.Step());
		// A late tap resets the attempt: the syrup pictures are back, the glass is clear and the
		// door can be tapped again.
		Assert.Equal(Enumerable.Repeat("ccats/gummycandy/flavor/syrup/2/graph3.png", 4), FoodUrls(m_freeze.m_module));
		Assert.Equal(0f, Freezer.m_glass.GetComponent<SpriteRenderer>().color.a);
		Assert.True(Freezer.m_door.GetComponent<BoxCollider2D>().enabled);
		CloseAndSwitchOn();
		Host.Run(7.1f);
		Host.Tap(Freezer.m_switch.transform.position);
		Host.Run(4.1f);
		Assert.Equal(4, m_page.Step());
	}

	/// <summary>
	/// The thirds of forty are about 13.3 and 26.7: 13 is under the first and reads Weak, 14 is
	/// between them and reads Perfect!, 27 is over the second and reads Too Much.
	/// </summary>
	[Theory]
	[InlineData(13, "Weak")]
	[InlineData(14, "Perfect!")]
	[InlineData(27, "Too Much")]
	public void Weigh_TheLabelFollowsTheThirdsOfFortyCandiesAndNextMovesOnAtAnyWeight(int candies, string label)
	{
		Open(6, candies);
		Host.DragSprite(m_box, m_weigh.m_pesare.transform.position);
		Host.Run(2.5f);
		Assert.Equal(candies, Foods(m_box).childCount);
		Assert.Equal(label, m_weigh.m_pesare.GetComponent<Pesare>().m_tip.GetComponent<Text>().text);
		ClickHud(GameUIManager.sNext);
		// Next moves on whatever the label says.
		Assert.Equal(7, m_page.Step());
	}

	[Fact]
	public void Weigh_ACandyDroppedBesideTheBagLeavesItFallsAndTheWeightDrops()
	{
		Open(6, 14);
		Host.DragSprite(m_box, m_weigh.m_pesare.transform.position);
		Host.Run(2.5f);
		var pesare = m_weigh.m_pesare.GetComponent<Pesare>();
		Assert.Equal("Perfect!", pesare.m_tip.GetComponent<Text>().text);
		Transform foods = Foods(m_box);
		GameObject near = foods.GetChild(0).gameObject, aside = foods.GetChild(1).gameObject;
		// A drop half a unit from the centre stays in the bag, and the candy is put back at the
		// box's x.
		Host.DragSprite(near, m_box.transform.position + new Vector3(0.5f, 0.5f, 0));
		Assert.Equal(foods, near.transform.parent);
		Assert.Equal(m_box.transform.position.x, near.transform.position.x, 3);
		// A drop two units aside takes the candy out of the bag; with no parent it falls under
		// physics.
		Host.DragSprite(aside, m_box.transform.position + new Vector3(2f, 0.5f, 0));
		Assert.Null(aside.transform.parent);
		Host.Run(2f);
		Assert.True(aside == null);	// it hit the ground
		Assert.Equal(13, foods.childCount);
		Assert.Equal("Weak", pesare.m_tip.GetComponent<Text>().text);
		// The weight is read again after the loss: 13 candies give -13 × 4.5 = -58.5 degrees.
		Assert.Equal(-13 * 180f / 40, Needle(pesare), 1);
	}
}
