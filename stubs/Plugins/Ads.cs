// Stand-in for the ad SDKs (iAd, Mobclix on iOS and Android): no ad is ever ready; banners keep their shown/hidden state.
using System;
using UnityEngine;

public class AdManager : MonoBehaviour
{
}

public class MobclixManager : MonoBehaviour
{
}

public class MobclixAndroidManager : MonoBehaviour
{
	/// Never raised here: no ad loads.
	public static event Action adDidLoadEvent;
}

public enum MobclixAndroidAd
{
	iPhone_320x50 = 0,
	iPhone_300x250,
	iPad_728x90
}

public static class MobclixAndroid
{
	/// Stand-in only: whether a banner has been created, where, and whether it is hidden.
	public static bool bannerCreated;
	public static Vector2 bannerPosition;
	public static bool bannerHidden = true;

	public static void setRefreshTime(long seconds) { }
	public static float getScreenDensity() { return 1f; }
	public static void createBanner(MobclixAndroidAd type, float x, float y) { bannerCreated = true; bannerPosition = new Vector2(x, y); }
	public static void destroyBanner() { bannerCreated = false; bannerHidden = true; }
	public static void hideBanner(bool hide) { bannerHidden = hide; }
	public static void requestFullScreenAd() { }
	public static bool isFullScreenAdReady() { return false; }
	public static void displayFullScreenAd() { }
}
