/*
 * Drives banner and full-screen ads through the MobclixAndroid plugin, all from static state.
 * Every show is gated on the build's advertising setting and on whether a GameUnlock build has
 * been unlocked. Init sets the refresh rate, hooks the ad-loaded event, creates a hidden banner at
 * the bottom centre and requests the first full-screen ad. Update must then run once per frame to
 * count down the interstitial cooldown and to re-request after a display. The banner state moves
 * between Hidden, Visible and Interrupted, so Banner_Resume, app resume and orientation changes
 * know whether to rebuild or reshow the banner.
 */
using UnityEngine;
using System;
using System.Collections;

public class AdvertManager
{
	public enum BannerAdType
	{
		CenterBottom
	}

	public enum BannerAdState
	{
		Hidden,
		Interrupted,
		Visible,
	}

	public enum AdProvider
	{
		None,
		Mobclix,
		iAd,
	}

	private const string MOBCLIX_APP_ID = "YOUR_MOBCLIX_APP_ID";
	private const float AD_REFRESH_RATE = 30f;
	/// <summary>
	/// Seconds of cooldown after a shown interstitial before Interstitial_ShouldShow allows
	/// another.
	/// </summary>
	private const float INTERSTITIAL_INTERVAL = 120f;
	private const float IAD_REQUEST_INTERVAL = 5f;
	private const bool DEBUG = false;

	private static DeviceHelper.IOSDevice? oDevice = null;
	private static AdProvider bannerAdProvider = AdProvider.None;
	private static BannerAdState centerBottomAdState = BannerAdState.Hidden;
	private static bool waitingForiAd = false;
	private static float iAdRequestTimeout = 0f;
	private static bool skipFirstInterstitial = true;
	private static bool justDisplayedInterstitial = false;
	/// <summary>
	/// Counted in Update calls, not in seconds.
	/// </summary>
	private static int requestNewInterstitialTimer = 0;
	private static DateTime prevTime;
	/// <summary>
	/// Counts down in wall-clock seconds measured by Update; zero or below means the cooldown has
	/// passed.
	/// </summary>
	private static float interstitialTimer = 0f;
	private static bool iAdInterstitialsSupported = false;
	public static float adHeight;

	public static void Init()
	{
		MobclixAndroid.setRefreshTime((long)AD_REFRESH_RATE);
		MobclixAndroidManager.adDidLoadEvent += Event_MobClix_AdDidLoad;
		// Update measures elapsed time from this value, so Init must run before the first Update.
		prevTime = DateTime.Now;
		// An unlocked GameUnlock build stops here, so no banner is created and no ad is requested.
		if (BuildSettings.BuildVariant == HVBuildVariant.GameUnlock && MoneyManager.GameUnlock_IsUnlocked()) return;
		Banner_CenterBottom_Init();
		Interstitial_Request();
	}

	public static void Dispose()
	{
		if (BuildSettings.BuildAdvertising != HVBuildAdvertising.None)
		{
			MobclixAndroid.hideBanner(true);
			MobclixAndroid.destroyBanner();
		}
	}

	public static void Update()
	{
		// Uses DateTime.Now rather than frame time, so a gap between Update calls is still counted
		// at the next call.
		float timeBetweenFrames = (float)DateTime.Now.Subtract(prevTime).TotalSeconds;
		prevTime = DateTime.Now;

		//If there is a current interstitial timer, decrement it
		if (interstitialTimer > 0f)
		{
			interstitialTimer -= timeBetweenFrames;
		}

		if (justDisplayedInterstitial)
		{
			// Five Update calls after Interstitial_Show, a new full-screen ad is requested.
			requestNewInterstitialTimer--;
			if (requestNewInterstitialTimer <= 0)
			{
				Interstitial_Request();
				justDisplayedInterstitial = false;
			}
		}
	}

	#region CenterBottom
	public static void Banner_Show(BannerAdType pType)
	{
		// An unlocked GameUnlock build hides the banner instead of showing it.
		if (BuildSettings.BuildVariant == HVBuildVariant.GameUnlock && MoneyManager.GameUnlock_IsUnlocked())
		{
			Banner_Hide();
			return;
		}
		if (BuildSettings.BuildAdvertising != HVBuildAdvertising.None)
		{
			switch (pType)
			{
				case BannerAdType.CenterBottom:
					centerBottomAdState = BannerAdState.Visible;
					Banner_CenterBottom_Show();
					break;
			}
		}
	}
	private static void Banner_CenterBottom_Show()
	{
		MobclixAndroid.hideBanner(false);
	}
	public static void Banner_Hide()
	{
		if (BuildSettings.BuildAdvertising != HVBuildAdvertising.None)
		{
			MobclixAndroid.hideBanner(true);
			centerBottomAdState = BannerAdState.Hidden;
			waitingForiAd = false;
		}
	}
	public static void Banner_Interrupt()
	{
		// Banner_Hide sets Hidden first, and this overwrites it, so Banner_Resume can tell a pause
		// apart from a real hide.
		Banner_Hide();
		centerBottomAdState = BannerAdState.Interrupted;
	}
	public static void Banner_Resume()
	{
		//Only resume if we were interrupted
		if (centerBottomAdState == BannerAdState.Interrupted)
			Banner_Show(BannerAdType.CenterBottom);
	}
	private static void Banner_CenterBottom_Init()
	{
		// The banner is 320 by 50 density-scaled units. With density 1.5 on an 800 by 480 screen
		// it is placed at x = 400 - 240 = 160 and y = 480 - 75 = 405, centred at the bottom, and
		// created hidden.
		float scale = MobclixAndroid.getScreenDensity();
		/*
		 * 		320x50 Banner		mdpi
		 * 		480x76 Banner		hdpi
		 * 		320x50 Banner		iphone 3gs
		 * 		640x100 Banner		retina
		 * 		1024x90 Leaderboard	ipad
		 */
		MobclixAndroid.createBanner(MobclixAndroidAd.iPhone_320x50, Screen.width * 0.5f - 160f * scale, Screen.height - 50f * scale);
		// Stored in camera world units; needs Camera.main.
		adHeight = PixelHeightToWorldHeight(50f * scale);
		MobclixAndroid.hideBanner(true);

		bannerAdProvider = AdProvider.Mobclix;
		centerBottomAdState = BannerAdState.Hidden;
	}
	#endregion

	#region Interstitial
	public static void Interstitial_Request()
	{
		if (BuildSettings.BuildVariant == HVBuildVariant.GameUnlock && MoneyManager.GameUnlock_IsUnlocked()) return;
		if (BuildSettings.BuildAdvertising != HVBuildAdvertising.None)
		{
			MobclixAndroid.requestFullScreenAd();
		}
	}
	private static bool Interstitial_ShouldShow()
	{
		if (BuildSettings.BuildVariant == HVBuildVariant.GameUnlock && MoneyManager.GameUnlock_IsUnlocked()) return false;

		if (BuildSettings.BuildAdvertising != HVBuildAdvertising.MobClix)
		{
			return false;
		}
		else
		{
			//Skip the first interstitial
			if (skipFirstInterstitial)
			{
				// The first check only clears this flag and the cooldown, so the first display
				// chance is passed over and the coroutine requests an ad instead.
				skipFirstInterstitial = false;
				interstitialTimer = 0f;
				return false;
			}
			if (interstitialTimer > 0f)
			{
				return false;
			}
			if (!MobclixAndroid.isFullScreenAdReady())
			{
				return false;
			}
			return true;
		}
	}
	public static IEnumerator Interstitial_Show_Coroutine()
	{
		if (BuildSettings.BuildVariant == HVBuildVariant.GameUnlock && MoneyManager.GameUnlock_IsUnlocked()) yield break;
		if (Interstitial_ShouldShow())
		{
			// Loads a separate scene and waits for it to finish, plus 0.3 seconds, before
			// displaying the ad.
			UnityEngine.Application.LoadLevel("BAG_Interstitial");
			while (UnityEngine.Application.isLoadingLevel)
			{
				yield return null;
			}
			yield return new WaitForSeconds(0.3f);
			Interstitial_Show();
		}
		else
		{
			// When no ad is shown, a fresh request keeps one loading for the next try.
			Interstitial_Request();
		}
	}
	private static void Interstitial_Show()
	{
		bool shownInterstitial = false;

		// Try to display your ad
		if (MobclixAndroid.isFullScreenAdReady())
		{
			MobclixAndroid.displayFullScreenAd();
			shownInterstitial = true;
		}

		// Reset the ad timer and hide the banner if applicable
		if (shownInterstitial)
		{
			interstitialTimer = INTERSTITIAL_INTERVAL;
			// A visible banner is hidden and marked Interrupted so Banner_Resume can bring it
			// back.
			if (centerBottomAdState == BannerAdState.Visible)
			{
				MobclixAndroid.hideBanner(true);
				centerBottomAdState = BannerAdState.Interrupted;
			}
		}
		// Set even when no ad was ready, so a re-request follows either way.
		justDisplayedInterstitial = true;
		requestNewInterstitialTimer = 5;
	}
	#endregion

	#region Utility
	/// <summary>
	/// Answers from build settings alone, not from the banner state.
	/// </summary>
	public static bool IsDisplayingBanner()
	{
		if (BuildSettings.BuildAdvertising != HVBuildAdvertising.None)
		{
			if (BuildSettings.BuildVariant == HVBuildVariant.GameUnlock && MoneyManager.GameUnlock_IsUnlocked()) return false;

			return true;
		}
		return false;
	}

	public static float PixelHeightToWorldHeight(float pixelHeight)
	{
		// Returns the world-space height spanned by pixelHeight screen pixels above the bottom
		// edge of Camera.main.
		Vector3 BL = Camera.main.ScreenToWorldPoint(Vector3.zero);
		return Mathf.Abs(Camera.main.ScreenToWorldPoint(new Vector3(0f, pixelHeight, 0f)).y - BL.y);
	}
	#endregion

	#region Events
	public static void Event_App_Suspend()
	{
	}
	public static void Event_App_Resume()
	{
		// Rebuilds the banner before showing it again; Banner_Show then marks it Visible even if
		// it was Interrupted.
		if (centerBottomAdState == BannerAdState.Visible || centerBottomAdState == BannerAdState.Interrupted)
		{
			Banner_Hide();
			Banner_CenterBottom_Init();
			Banner_Show(BannerAdType.CenterBottom);
		}
	}
	public static void Event_Orientation_Change()
	{
		// Only a Visible banner is rebuilt, so it is re-placed for the new screen size.
		if (centerBottomAdState == BannerAdState.Visible)
		{
			Banner_Hide();
			Banner_CenterBottom_Init();
			Banner_Show(BannerAdType.CenterBottom);
		}
	}
	static void Event_MobClix_AdDidLoad()
	{
		// Hides the banner again when an ad loads while the state is Hidden, keeping the plugin's
		// banner in line with that state.
		if (centerBottomAdState == BannerAdState.Hidden)
		{
			Banner_Hide();
		}
	}
	public static void Event_iAd_Available()
	{
	}
	public static void Event_iAd_Unavailable()
	{
	}
	public static void iAdStateChange(bool iAdVisible)
	{
		if (iAdVisible)
			Event_iAd_Available();
		else
			Event_iAd_Unavailable();

		waitingForiAd = false;
	}
	#endregion
}
