/*
 * Static bridge to the SkyNet SDK on Android. Init stores the current Unity activity and starts
 * the SDK with the API key and secret, and each other call invokes the Java method of the same
 * name on that activity. When IsEnabled is false, every call is skipped and logged instead, and
 * IsPlayerAuthenticated returns false. Dispose releases the activity reference.
 */
using UnityEngine;

public class SkyNet  {
	private static AndroidJavaObject currentActivity;
	
	/// <summary>
	/// Read only inside Init, so any change must be made before Init runs.
	/// </summary>
	public static string API_KEY = "YOUR_API_KEY";
	public static string API_SECRET = "YOUR_API_SECRET";
	
	public SkyNet() {}
	
	public static void Init() 
	{
		if(!IsEnabled())
		{
			return;
		}

		// SkyNetSDKController.Awake calls this for the first controller; every enabled call below
		// uses currentActivity and needs this to have run first.
		AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        currentActivity = jc.GetStatic<AndroidJavaObject>("currentActivity");
		currentActivity.Call("initSkyNetSDK", API_KEY, API_SECRET);
	}
	
	public static void SetSinaStatusUpdatedCallback(string objectName, string methodName)
	{
		// Unlike the other calls, this does not check IsEnabled. It needs a controller to have run
		// Awake, since SharedInstance is null before that.
		SkyNetSDKController.SharedInstance().SetSinaStatusUpdatedCallback(objectName, methodName);
	}

	public static void ShowAchievements() {
		if(IsEnabled()) 
		{
			currentActivity.Call("showAchievements");
		} 
		else 
		{
			SkyNetLog("SkyNet.ShowAchievements called: method will be ignored in simulator");
		}
	}
	
	public static void ShowChallenges () {
		if(IsEnabled()) 
		{
			currentActivity.Call("showChallenges");
		} 
		else 
		{
			SkyNetLog("SkyNet.ShowChallenges called: method will be ignored in simulator");
		}		
	}
	
	public static void ShowDashboard () {
		if(IsEnabled()) 
		{
			currentActivity.Call("showDashboard");
		} 
		else 
		{
			SkyNetLog("SkyNet.ShowDashboard called: method will be ignored in simulator");
		}
	}
	
	public static void ShowLeaderboards () {
		if(IsEnabled()) 
		{
			currentActivity.Call("showLeaderboards");
		} 
		else 
		{
			SkyNetLog("SkyNet.ShowLeaderboards called: method will be ignored in simulator");
		}
	}
	
	public static void ShowLeaderboard (string leaderboardIdentifier) {
		if(IsEnabled()) 
		{
			currentActivity.Call("showLeaderboard", leaderboardIdentifier);
		} 
		else 
		{
			SkyNetLog("SkyNet.ShowLeaderboard called: method will be ignored in simulator");
		}
	}
	
	public static bool IsPlayerAuthenticated () {
		// Starts false, so a disabled build reports no signed-in player.
		bool returnValue = false;
		
		if(IsEnabled()) 
		{
			returnValue = currentActivity.Call<bool>("isPlayerAuthenticated");
		} 
		else 
		{
			SkyNetLog("SkyNet.IsPlayerAuthenticated called: method will be ignored in simulator");
		}
		
		return returnValue;
	}
	
	public static void Logout() {
		if(IsEnabled()) 
		{
			currentActivity.Call("logout");
		} 
		else 
		{
			SkyNetLog("SkyNet.Logout called: method will be ignored in simulator");
		}
	}

	public static void ReportScore(int score, string leaderboardIdentifier) {
		if(IsEnabled()) 
		{
			currentActivity.Call("reportScore", score, leaderboardIdentifier);
		} 
		else 
		{
			SkyNetLog("SkyNet.ReportScore called: method will be ignored in simulator");
		}		
	}
	
	// Update achievement progress
	public static void UpdateAchievement (float percentage, string achievementIdentifier)
	{
		if(IsEnabled()) 
		{
			currentActivity.Call("updateAchievement", percentage, achievementIdentifier);
		} 
		else 
		{
			SkyNetLog("SkyNet.UpdateAchievement called: method will be ignored in simulator");
		}
	}
	
	// when the status is updated, SkyNetSDKController.SinaStatusUpdated() forwards it to the registered callback
    public static void UpdateSinaStatus(string message)
	{
		if(IsEnabled())
		{
			currentActivity.Call("updateSinaStatus", message);
		} 
		else 
		{
			SkyNetLog("SkyNet.UpdateSinaStatus called: method will be ignored in simulator");
		}
	}
	
	public static void PurchaseProduct(string productID)
	{
		if(IsEnabled())
		{
			currentActivity.Call("purchaseProduct", productID);
		} 
		else 
		{
			SkyNetLog("SkyNet.PurchaseProduct called: method will be ignored in simulator");
		}
	}
	
	public static bool IsEnabled()
	{
		// Both must hold: in the editor or on other platforms the platform check fails, and on
		// Android the build target must be SkyNet.
		if (Application.platform == RuntimePlatform.Android && BuildSettings.BuildTarget == HVBuildTarget.SkyNet)
		{
			return true;
		}
		
		return false;
	}
	
	public	static void SkyNetLog(string s)
	{
		Debug.Log("UnitySkyNetLog:" + s);
	}
	
	public static void Dispose()
	{
		if(currentActivity != null)
		{
			currentActivity.Dispose();
			// Nulling the field means Init must run again before the enabled calls above can be
			// used.
			currentActivity = null;
		}
	}
}
