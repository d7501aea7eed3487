/*
 * Slides a single banner prefab between an off-screen and an on-screen spot, and sends taps on it
 * to the store page for the current build target. Banner_Show and Banner_Hide create the banner on
 * first use, take its current position as the start, pick a target and reset the timer. Update is
 * then expected every frame to move the banner toward that target. All state is static, so every
 * caller shares the one banner.
 */
using System;
using UnityEngine;

public class LiteManager
{
  #region Public Constants

	public const float LITE_BANNER_SIZE = 2.2f; 

  #endregion

	#region Private Variables

	private static GameObject liteBanner = null;
	private static Vector3 liteBannerHidePos;
	private static Vector3 liteBannerShowPos;
  private static AnimatePosition liteBannerAnim;

	private static Vector3 liteBannerStartPos;
	private static Vector3 liteBannerTargetPos;
	private static float liteBannerAnimDuration;
	private static float liteBannerAnimTimer;

	private static DateTime prevTime;

	#endregion

	#region Public Methods

  public static void Init()
  {
  }

  public static void Update()
  {
	// DateTime.Now gives wall-clock time, so the slide does not follow Unity's time scale.
	float deltaTime = (float) DateTime.Now.Subtract(prevTime).TotalSeconds;
	prevTime = DateTime.Now;
	
	if (liteBanner != null)
	{
		if (liteBannerAnimTimer < liteBannerAnimDuration)
		{
			liteBannerAnimTimer += deltaTime;
			// Vector3.Lerp clamps t to 0..1, so the last frame's overshoot lands exactly on the
			// target; with duration 0.5 and timer 0.25 the banner sits halfway.
			liteBanner.transform.position = Vector3.Lerp(liteBannerStartPos, liteBannerTargetPos, liteBannerAnimTimer / liteBannerAnimDuration);
		}
	}
  }

	public static void Banner_Show(bool immediate, EZInputDelegate oCallback)
	{
		if (liteBanner == null)
		{
			Banner_Init();
		}
		
		// Starting from the current position lets a call made mid-slide reverse smoothly instead
		// of jumping.
		liteBannerStartPos = liteBanner.transform.position;
		liteBannerTargetPos = liteBannerShowPos;

		liteBanner.GetComponent<UIButton3D>().SetInputDelegate(oCallback);

		if (immediate)
		{
			// Any frame of 0.01 seconds or more pushes t to 1, so the banner reaches its target on
			// the next Update.
			liteBannerAnimDuration = 0.01f;
		}
		else
		{
			liteBannerAnimDuration = 0.5f;
		}
		liteBannerAnimTimer = 0.0f;
	}
	
	
	public static void Banner_Hide(bool immediate)
	{
		if (liteBanner == null)
		{
			Banner_Init();
		}
		
		liteBannerStartPos = liteBanner.transform.position;
		liteBannerTargetPos = liteBannerHidePos;

		liteBanner.GetComponent<UIButton3D>().SetInputDelegate(null);
		
		if (immediate)
		{
			liteBannerAnimDuration = 0.01f;
		}
		else
		{
			liteBannerAnimDuration = 0.5f;
		}
		liteBannerAnimTimer = 0.0f;
	}
		
	public static void LinkToPaidVersion()
	{
		switch(BuildSettings.BuildTarget)
		{
		case HVBuildTarget.iOSUniversal:
			// A null device type fails the iPad test and gets the regular listing.
			DeviceHelper.IOSDevice? iosDeviceType = DeviceHelper.IOSDevice_Get();
	
			if (iosDeviceType != null && iosDeviceType == DeviceHelper.IOSDevice.iPad)
			{
				WWWManager.OpenURL("itms-apps://itunes.apple.com/us/app/bag-it!-hd/idAPP_STORE_ID_HD?ls=1&mt=8");
			}
			else
			{
				// Hardcoded path to the iTunes BagIt app.
				WWWManager.OpenURL("itms-apps://itunes.apple.com/us/app/bag-it!/idAPP_STORE_ID?mt=8");
			}
			break;
		case HVBuildTarget.Android:
			WWWManager.OpenURL("market://details?id=YOUR_PACKAGE_NAME");
			break;
		case HVBuildTarget.Amazon:
			// Open the BagIt! app on the Amazon app store.
			WWWManager.OpenStore("http://www.amazon.com/gp/mas/dl/android?p=YOUR_PACKAGE_NAME");
			break;
		case HVBuildTarget.Nook:
			WWWManager.OpenNookStore();                                                      
			break;
		case HVBuildTarget.Fuhu:
			WWWManager.OpenFuhuStore();
			break;
		default:
			Debug.Log("No lite link provided for target " + BuildSettings.BuildTarget);
			break;
		}
	}
	
  #endregion
	
  #region Private Methods

	private static void Banner_Init()
	{
		GameObject obj = Resources.Load("Lite/Prefabs/Lite_Banner") as GameObject;
		liteBanner = UnityEngine.Object.Instantiate(obj) as GameObject;
		
		// Viewport (0.5, 0) is the bottom center of the main camera's view; the hidden spot is 4
		// units lower, where the banner first appears.
		liteBannerShowPos = Camera.main.ViewportToWorldPoint(new Vector3(0.5f, 0.0f, 0.0f));
		liteBannerShowPos.z = -20.0f;

		liteBannerHidePos = liteBannerShowPos;
		liteBannerHidePos.y -= 4.0f;
		
		liteBanner.transform.position = liteBannerHidePos;
	}

	public static void LiteBannerDelegate_Results(ref POINTER_INFO ptr)
	{
		// Only a tap opens the store; other pointer events are ignored.
		switch (ptr.evt)
		{
		case POINTER_INFO.INPUT_EVENT.TAP:
			AnalyticsManager.Lite_Set(AnalyticsManager.AnalyticsLite.BannerResults);
			LinkToPaidVersion();
			break;
		}
	}

	public static void LiteBannerDelegate_Pause(ref POINTER_INFO ptr)
	{
		switch (ptr.evt)
		{
		case POINTER_INFO.INPUT_EVENT.TAP:
			AnalyticsManager.Lite_Set(AnalyticsManager.AnalyticsLite.BannerPause);
			LinkToPaidVersion();
			break;
		}
	}

	#endregion
}
