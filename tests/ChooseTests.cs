// The Choose screen, the HUD buttons and scene changes.
using System.Linq;
using UnityEngine;
using Xunit;

public class ChooseTests
{
	/// <summary>
	/// Card 0 waits 3.5 s before leaving and cards 1 to 4 wait 2.5 s. For card 1 the scene is still
	/// ChooseScene after 2.4 s and has moved on by 2.7 s.
	/// </summary>
	[Theory]
	[InlineData(0, 3.5f)]
	[InlineData(1, 2.5f)]
	[InlineData(2, 2.5f)]
	[InlineData(3, 2.5f)]
	[InlineData(4, 2.5f)]
	public void TapOnACard_AsksForItsFoodSceneAfterTheDelay(int card, float delay)
	{
		Host.Reset();
		GameDatas.Instance.m_flavorIndex = 2;
		GameScenes.Open("ChooseScene");
		// Opening ChooseScene sets the flavour index back to -1, whatever value it held before.
		Assert.Equal(-1, GameDatas.Instance.m_flavorIndex);
		Assert.Equal("food1.0_select", ModuleManager.Instance.enteredModules.Last());
		Host.Run(5f);
		Host.Click(Object.FindObjectOfType<ChooseSceneController>().m_chooseList[card]);
		Assert.Equal(card, GameDatas.Instance.m_packageIndex);
		Host.Run(delay - 0.1f);
		Assert.Equal("ChooseScene", GameScenes.LastScene);
		Host.Run(0.3f);
		// The food scene always comes after the transition scene and never straight from
		// ChooseScene.
		Assert.Equal(new[] { "ChooseScene", MySceneManager.TransitionScene, GameScenes.Foods[card] }, Host.LoadedScenes);
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void BackFromAFood_CountsALevelAsksTheBackAdAndRateUsOnTheThird(bool rated)
	{
		Host.Reset();
		// The count starts at 2, so one more return from a food makes it 3.
		PlayerPrefs.SetInt("lv_complete_count", 2);
		if (rated)
			UnlockManager.instance.SaveRateused();
		// This flag marks the scene as opened on the way back from a food. Without it, the count
		// would not change and no ad would be asked for.
		GameDatas.Instance.m_moduleBack = true;
		GameScenes.Open("ChooseScene");
		Host.Run(0.2f);
		Assert.Equal(3, UnlockManager.instance.GetLvCompleteCount());
		Assert.Equal(new[] { AdsType.INTERSTITIALBACK_END }, PluginManager.Instance.adsPlugin.askedAds);
		// The rate-us popup appears only when the player has not rated yet.
		Assert.Equal(!rated, Object.FindObjectOfType<RateUsPopUp>() != null);
	}

	[Fact]
	public void HudHome_ChangesSceneOnlyOnOk()
	{
		Host.Reset();
		GameScenes.Open("ChooseScene");
		Host.Run(1.5f);
		GameObject home = GameScenes.Button(GameUIManager.sHome);
		Host.Click(home);
		// Cancel closes the popup and leaves the scene alone. Only OK, two lines below, reloads
		// ChooseScene.
		Host.Click(Object.FindObjectOfType<PopupLayer>().m_cancelBtn);
		Host.Run(1f);
		Assert.Equal(new[] { "ChooseScene" }, Host.LoadedScenes);
		Host.Click(home);
		Host.Click(Object.FindObjectOfType<PopupLayer>().m_okBtn);
		Host.Run(0.5f);
		Assert.Equal(new[] { "ChooseScene", MySceneManager.TransitionScene, "ChooseScene" }, Host.LoadedScenes);
	}

	[Fact]
	public void HudHide_SlidesTheButtonOutRefusesItsTapAndDeactivatesItAtTheEnd()
	{
		Host.Reset();
		GameScenes.Open("ChooseScene");
		Host.Run(1.5f);
		GameObject home = GameScenes.Button(GameUIManager.sHome);
		Vector3 shown = home.transform.position;
		Object.FindObjectOfType<GameUIManager>().ShowButton(GameUIManager.sHome, false);
		Host.Run(0.5f);
		Assert.True(home.activeSelf);
		// After 0.5 s the button is still active and partway down its slide, between 0.01 and 1
		// unit below where it started.
		Assert.InRange(home.transform.position.y, shown.y - 1f, shown.y - 0.01f);
		Host.Click(home);
		// A tap during the slide opens no popup.
		Assert.Null(Object.FindObjectOfType<PopupLayer>());
		Host.Run(0.6f);
		Assert.False(home.activeSelf);
		// By 1.1 s the slide is over: the button is exactly 1 unit lower and inactive.
		Assert.Equal(shown.y - 1f, home.transform.position.y, 3);
	}

	[Fact]
	public void HudPolicyAndRate_OpenThePageAndRecordTheRating()
	{
		Host.Reset();
		GameScenes.Open("HomeScene");
		Host.Run(4.5f);
		Host.Click(GameScenes.Button(GameUIManager.sHomePolicy));
		Host.Run(0.6f);
		Host.Click(GameScenes.Button(GameUIManager.sHomeRate));
		Host.Click(Object.FindObjectOfType<RateUsPopUp>().m_rateBtn);
		Assert.Equal(new[] { "https://www.samplestudio.example/privacy-policy/", "market://details?id=candy" }, Application.OpenedURLs);
		Assert.True(UnlockManager.instance.GetRateused());
	}

	[Fact]
	public void Start_ReachesChooseSceneThroughTheTransitionScene()
	{
		Host.Reset();
		GameScenes.Open("HomeScene");
		Host.Run(4.5f);
		Host.Click(GameScenes.Button(GameUIManager.sHomeStart));
		Host.Run(0.9f);
		// 0.9 s after the Start tap nothing new has loaded. By 1.2 s the transition scene and
		// ChooseScene have loaded.
		Assert.Equal(new[] { "HomeScene" }, Host.LoadedScenes);
		Host.Run(0.3f);
		Assert.Equal(new[] { "HomeScene", MySceneManager.TransitionScene, "ChooseScene" }, Host.LoadedScenes);
		Assert.NotNull(Object.FindObjectOfType<ChooseSceneController>());
	}
}
