// Boot → Launch → Home.
using System.Linq;
using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void Boot_LoadsLaunchPageBesideTheFirstScene()
	{
		Host.Reset();
		GameScenes.Boot();
		Host.Step();
		// Only LaunchPage should be loaded on top of the first scene, and that scene's EmptyScene
		// object should remain.
		Assert.Equal(new[] { "LaunchPage" }, Host.LoadedScenes);
		Assert.NotNull(GameObject.Find("EmptyScene"));
		Assert.NotNull(Object.FindObjectOfType<LaunchPageManager>());
	}

	[Fact]
	public void Launch_ReachesHomeAfterTheLoadingDelayNotBefore()
	{
		Host.Reset();
		// An audio setting of 0 should mute the listener and set the music volume to 0.5.
		PlayerPrefs.SetInt("audio", 0);
		GameScenes.Boot();
		Host.Run(5f);
		// Home must not be loaded at 5 s but must be the last scene by 5.3 s.
		Assert.DoesNotContain("HomeScene", Host.LoadedScenes);
		Assert.Equal(0, AudioListener.volume);
		Assert.Equal(0.5f, AudioManager.Instance.bgMusicVolume);
		Host.Run(0.3f);
		Assert.Equal("HomeScene", GameScenes.LastScene);
		Assert.Equal(4, DecorationConfig.Instance.Decorations["gummy_flavor"].totalCount);
	}

	[Theory]
	[InlineData(false, 1, true)]
	[InlineData(true, 1, false)]
	[InlineData(false, 4, false)]
	public void Home_ShowsFourButtonsAfter4sAndAsksTheAdOnlyWhereAllowed(bool adRemoved, int bannerSceneIdx, bool ad)
	{
		Host.Reset();
		PluginManager.Instance.IsAdRemovedByIAP = adRemoved;
		PluginManager.Instance.showBannerSceneIdx = bannerSceneIdx;
		GameScenes.Open("HomeScene");
		Host.Run(3.8f);
		Assert.All(GameScenes.HomeButtons, b => Assert.False(GameScenes.Button(b).activeSelf));
		Host.Run(0.5f);
		Assert.All(GameScenes.HomeButtons, b => Assert.True(GameScenes.Button(b).activeSelf));
		Assert.False(GameScenes.Button(GameUIManager.sHome).activeSelf);
		// An ad is asked for only when ads are not removed and the banner scene index is 1; the
		// other two rows ask for none.
		Assert.Equal(ad ? new[] { 2722 } : new int[0], PluginManager.Instance.adsPlugin.askedAds);
		Assert.Equal("food1.0_home", ModuleManager.Instance.enteredModules.Last());
		Assert.False(GameDatas.Instance.m_moduleBack);
	}
}
