/*
 * Builds web addresses from two base constants and page paths and hands each one to OpenURL, which
 * logs it and passes it to Application.OpenURL. The app-event methods only write a log line. The
 * store links put BuildSettings.ANDROID_PUBLISHING_KEY after a folder for each store.
 */
using UnityEngine;

/// <summary>
/// Opens the game's web pages: store pages, the site, feedback and social pages.
/// </summary>
public static class WWWManager
{
	#region Addresses

	private const string SITE_URL = "http://www.example.com/";
	private const string STORE_URL = "http://store.example.com/";

	#endregion

	#region App Events

	public static void Init()
	{
		Util.Log("WWWManager: Init");
	}

	public static void Event_App_Suspend()
	{
		Util.Log("WWWManager: suspended");
	}

	public static void Event_App_Resume()
	{
		Util.Log("WWWManager: resumed");
	}

	#endregion

	#region Pages

	/// <summary>
	/// Every page method ends here, so a change to logging or opening here reaches all of them.
	/// </summary>
	public static void OpenURL(string pURL)
	{
		Util.Log("WWWManager: opening " + pURL);
		Application.OpenURL(pURL);
	}

	/// <summary>
	/// The address is opened as given, with no base address added in front.
	/// </summary>
	public static void OpenStore(string pURL)
	{
		OpenURL(pURL);
	}

	public static void OpenNookStore()
	{
		OpenURL(STORE_URL + "nook/" + BuildSettings.ANDROID_PUBLISHING_KEY);
	}

	public static void OpenSamsungStore()
	{
		OpenURL(STORE_URL + "samsung/" + BuildSettings.ANDROID_PUBLISHING_KEY);
	}

	public static void OpenTMobileStore()
	{
		OpenURL(STORE_URL + "tmobile/" + BuildSettings.ANDROID_PUBLISHING_KEY);
	}

	public static void OpenFuhuStore()
	{
		OpenURL(STORE_URL + "fuhu/" + BuildSettings.ANDROID_PUBLISHING_KEY);
	}

	public static void Trailer_Show()
	{
		OpenURL(SITE_URL + "trailer");
	}

	public static void Feedback_Show()
	{
		OpenURL(SITE_URL + "feedback");
	}

	public static void FeedbackLevel_Show(string pLevelName)
	{
		// The level name is URL-escaped so that spaces or '&' in it keep the query intact; a null
		// name sends an empty level.
		OpenURL(SITE_URL + "feedback?level=" + WWW.EscapeURL(pLevelName ?? ""));
	}

	public static void Referral_Show()
	{
		OpenURL(SITE_URL + "referral");
	}

	public static void GarsaNia_Show()
	{
		OpenURL(SITE_URL);
	}

	public static void Facebook_Show()
	{
		OpenURL("http://www.facebook.example.com/");
	}

	public static void Twitter_Show()
	{
		OpenURL("http://twitter.example.com/");
	}

	#endregion
}
