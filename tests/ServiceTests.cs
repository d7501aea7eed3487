/*
 * Drives the game's service managers on a desktop player and checks their effects through what the
 * service counterparts record: banner visibility and position, analytics events, the rating popup
 * and opened links, submitted scores and the lite banner's slide. Build settings and screen size
 * are shared static state. Each is set before StartManagers where it matters, and the screen size
 * is put back after it changes.
 */
using UnityEngine;
using Xunit;

public class ServiceTests : PlayerTest
{
	[Fact]
	public void BannersShowAndHideAndNoInterstitialIsEverShown()
	{
		// Set before StartManagers, which already creates the banner and leaves it hidden.
		BuildSettings.BuildAdvertising = HVBuildAdvertising.MobClix;
		StartManagers();
		Assert.True(MobclixAndroid.bannerCreated);
		Assert.True(MobclixAndroid.bannerHidden);

		AdvertManager.Banner_Show(AdvertManager.BannerAdType.CenterBottom);
		Assert.False(MobclixAndroid.bannerHidden);
		AdvertManager.Banner_Interrupt();
		Assert.True(MobclixAndroid.bannerHidden);
		AdvertManager.Banner_Resume();
		Assert.False(MobclixAndroid.bannerHidden);
		// A turn of the device centres the shown banner on the new screen's bottom.
		Assert.Equal(new Vector2(0f, 430f), MobclixAndroid.bannerPosition);
		// Portrait 320x480 becomes 480x320. Y falls from 430 to 270 by the 160 of height lost, and
		// x rises from 0 to 80, half of the 160 of width gained.
		Screen.width = 480;
		Screen.height = 320;
		try
		{
			AdvertManager.Event_Orientation_Change();
			Assert.Equal(new Vector2(80f, 270f), MobclixAndroid.bannerPosition);
		}
		finally
		{
			// Restored even when an assert fails, so later tests see portrait again.
			Screen.width = 320;
			Screen.height = 480;
		}
		Assert.False(MobclixAndroid.bannerHidden);
		AdvertManager.Banner_Hide();
		Assert.True(MobclixAndroid.bannerHidden);

		for (int i = 0; i < 2; i++)
		{
			// Run twice, each time with 20 frames to act, and the startup scene stays loaded.
			SceneObjects.RunCoroutine(AdvertManager.Interstitial_Show_Coroutine());
			Player.RunFrames(20);
			Assert.Equal("BAG_Startup", Application.loadedLevelName);
		}
	}

	[Fact]
	public void ASessionAScreenAndALevelReachTheAnalyticsService()
	{
		StartManagers();
		Assert.NotNull(FlurryAndroid.sessionKey);
		// Cleared so the checks below see only the events from these calls.
		FlurryAndroid.events.Clear();

		AnalyticsManager.State_Set(AnalyticsManager.AnalyticsState.MainMenu);
		ShiftData shift = Managers.Game.shiftPacks[0].shifts[2];
		AnalyticsManager.Level_Start(shift, LevelType.Standard);
		AnalyticsManager.Level_Finish(shift, LevelFailType.None, 120, 2, 0, 1, "MILK");

		// Waits, up to 1000, for the success event before checking the earlier ones; pack 0, shift
		// 2 and a Standard level read as 00 STD 002.
		Assert.True(Player.RunUntil(() => FlurryAndroid.events.Exists(e => e.StartsWith("Level : Success")), 1000));
		Assert.Contains("State : Enter : Main Menu", FlurryAndroid.events);
		Assert.Contains("Level : Start : 00 STD 002", FlurryAndroid.events);
	}

	[Fact]
	public void TheRatePromptWaitsForItsTimeAndSessionsAndItsButtonOpensTheStore()
	{
		StartManagers();
		// One session of 1.5 hours is not enough; seven more empty sessions make it enough, but
		// only when the first argument is true.
		Managers.Profile.Analytics_SaveOnQuit(1.5f * 3600f);
		Assert.False(RatingManager.Process(true, false, false, null));
		Assert.True(PopupManager.popupGeneric == null);

		for (int i = 0; i < 7; i++) Managers.Profile.Analytics_SaveOnQuit(0f);
		Assert.False(RatingManager.Process(false, false, false, null));
		Assert.True(RatingManager.Process(true, false, false, null));
		BAG_GenericPopup popup = PopupManager.popupGeneric;
		Assert.Equal("Would you rate it?", popup.messageLabel.Text);

		Player.RunFrame();
		// Tapping go opens the store page and records the state as Rated.
		popup.goButton.Tap();
		Assert.Contains("market://details?id=com.garsania.bagit", Player.OpenedURLs);
		Assert.Equal(RatingManager.RatingState.Rated, Managers.Profile.Rating_State_Get());
	}

	[Fact]
	public void TheRatePromptShowsOnceASessionAndMeasuresPlayFromItself()
	{
		StartManagers();
		// One session of 2.5 hours is enough on its own; a new session with no further play keeps
		// the prompt away.
		Managers.Profile.Analytics_SaveOnQuit(2.5f * 3600f);
		Assert.True(RatingManager.Process(true, false, false, null));
		// A new session with no play since the unanswered prompt.
		RatingManager.Event_Session_Start();
		Assert.False(RatingManager.Process(true, false, false, null));

		// Enough play since the prompt brings it back, once in the session.
		Managers.Profile.Analytics_SaveOnQuit(2.5f * 3600f);
		Assert.True(RatingManager.Process(true, false, false, null));
		// Already shown in this session, so the same play again is refused.
		Managers.Profile.Analytics_SaveOnQuit(2.5f * 3600f);
		Assert.False(RatingManager.Process(true, false, false, null));
	}

	[Fact]
	public void OnADesktopPlayerNoSocialPlatformTakesScores()
	{
		StartManagers();
		Assert.Equal(SocialGamingManager.SocialPlatform.None, SocialGamingManager.PrimaryPlatform);
		for (int i = 0; i < 7; i++) Assert.Equal(string.Empty, SocialGamingManager.Leaderboards_IDFromPackIndex(i));
		SocialGamingManager.Leaderboards_ReportScore_Stars(12);
		Assert.Empty(OpenFeintFacade.SubmittedScores);
	}

	[Fact]
	public void TheLiteBannerShowsAndHidesAndLinksToThePaidVersion()
	{
		BuildSettings.BuildVariant = HVBuildVariant.Lite;
		StartManagers();
		LiteManager.Banner_Show(false, LiteManager.LiteBannerDelegate_Pause);
		GameObject banner = GameObject.Find("Lite_Banner(Clone)");
		float hidden = banner.transform.position.y;
		// Real-time sleep lets the slide advance: after 600 ms the banner has risen 4 units.
		System.Threading.Thread.Sleep(600);
		Player.RunFrame();
		Assert.Equal(hidden + 4f, banner.transform.position.y, 3);

		banner.GetComponent<UIButton3D>().Tap();
		Assert.Contains("market://details?id=YOUR_PACKAGE_NAME", Player.OpenedURLs);

		LiteManager.Banner_Hide(true);
		System.Threading.Thread.Sleep(50);
		Player.RunFrame();
		Assert.Equal(hidden, banner.transform.position.y, 3);

		// Changing the build target afterwards changes the store link that the same call opens.
		BuildSettings.BuildTarget = HVBuildTarget.Amazon;
		LiteManager.LinkToPaidVersion();
		Assert.Contains("http://www.amazon.com/gp/mas/dl/android?p=YOUR_PACKAGE_NAME", Player.OpenedURLs);
	}
}
