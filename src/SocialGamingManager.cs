/*
 * Routes social gaming calls, such as dashboards, leaderboards and score reports, to one primary
 * platform chosen at startup. Init selects SkyNet if it is available, otherwise OpenFeint, in
 * which case it creates the facade and initializes it. GameCenter is never chosen by Init. Almost
 * every public method first checks that the build enables social gaming, then dispatches on
 * primaryPlatform, so calls made before Init, or on builds without a platform, do nothing or
 * return false. The OpenFeint helpers use the facade created in Init and skip all work inside the
 * editor.
 */
using System;

using UnityEngine;

public class SocialGamingManager
{
	public const int DISPLAY_PLATFORM_TIMER_VALUE = 5;

	public enum SocialPlatform
	{
		None,
		GameCenter,
		OpenFeint,
		SkyNet
	}

	public static string OPENFEINT_NAME = "Bag It!";
	public static string OPENFEINT_KEY = "YOUR_OPENFEINT_KEY";
	public static string OPENFEINT_SECRET = "YOUR_OPENFEINT_SECRET";
	public static string OPENFEINT_ID = "YOUR_OPENFEINT_APP_ID";
	
	public static string OPENFEINT_LEADERBOARD_ULTIMATEBAGGER = "1066487"; //Endless
	public static string OPENFEINT_LEADERBOARD_ENDLESSRAMPAGE = "1066497"; //Endless
	public static string OPENFEINT_LEADERBOARD_POWERSURGE = "1066507"; //Endless
	
	public static string GAMECENTER_LEADERBOARD_ULTIMATEBAGGER = "BAGIT_ENDLESS_ULTIMATEBAGGER";
	public static string GAMECENTER_LEADERBOARD_ENDLESSRAMPAGE = "BAGIT_ENDLESS_ENDLESSRAMPAGE";
	public static string GAMECENTER_LEADERBOARD_POWERSURGE = "BAGIT_ENDLESS_POWERSURGE";

	/// <summary>
	/// Each of these arrays is indexed by (int)SocialPlatform: 0 None, 1 GameCenter, 2 OpenFeint, 3
	/// SkyNet. The enum order and the array order must therefore stay in step. For example,
	/// OpenFeint reads index 2 of the medals array. Empty strings fill the slots of platforms that
	/// have no leaderboard.
	/// </summary>
	public static string[] LEADERBOARDS_MEDALS_IDS = { string.Empty, "BAGIT_MEDALS_TOTAL", "1068327", string.Empty };
	public static string[] LEADERBOARDS_STARS_IDS = { string.Empty, "BAGIT_STARS_TOTAL", "1068317", string.Empty };
	/// <summary>
	/// The outer index is the platform and the inner index is the endless pack, offset by 3, as
	/// used in Leaderboards_IDFromPackIndex.
	/// </summary>
	public static string[][] LEADERBOARDS_ENDLESS_IDS = {
		new string[] { string.Empty, string.Empty, string.Empty },
		new string[] { GAMECENTER_LEADERBOARD_ULTIMATEBAGGER, GAMECENTER_LEADERBOARD_ENDLESSRAMPAGE, GAMECENTER_LEADERBOARD_POWERSURGE },
		new string[] { OPENFEINT_LEADERBOARD_ULTIMATEBAGGER, OPENFEINT_LEADERBOARD_ENDLESSRAMPAGE, OPENFEINT_LEADERBOARD_POWERSURGE },
		new string[] { string.Empty, string.Empty, string.Empty }
	};

	/// <summary>
	/// Set only by Init and reset to None by Dispose. Every dispatch below depends on it.
	/// </summary>
	private static SocialPlatform primaryPlatform = SocialPlatform.None;
	private static bool haveAskedForAuthentication = false;
	private static bool playerLoggedIn = false;
	private static int authenticationAttempts = 0;
	private static int displayingPlatformTimer = 0;

	public static SocialPlatform PrimaryPlatform
	{
		get { return primaryPlatform; }
	}

	private static OpenFeintFacade openFeint = null;

	/// <summary>
	/// Only the PlatformSpecific build setting picks a platform. SkyNet takes priority over
	/// OpenFeint. The facade is created once and reused if Init runs again.
	/// </summary>
	public static void Init()
	{
		if( BuildSettings.BuildSocialGaming == HVBuildSocialGaming.PlatformSpecific )
		{
			if( IsSocialPlatformAvailable( SocialGamingManager.SocialPlatform.SkyNet ) )
				primaryPlatform = SocialGamingManager.SocialPlatform.SkyNet;
			else if( IsSocialPlatformAvailable( SocialGamingManager.SocialPlatform.OpenFeint ) )
			{
				primaryPlatform = SocialGamingManager.SocialPlatform.OpenFeint;
				
				if( openFeint == null )
				{
					openFeint = new OpenFeintFacade();
				}
				
				OpenFeint_Init();
			}
		}
	}
	
	public static void Dispose()
	{
		if( BuildSettings.BuildSocialGaming == HVBuildSocialGaming.PlatformSpecific )
		{
			if( primaryPlatform == SocialPlatform.OpenFeint )
			{
				openFeint.Dispose();	
			}
		}
		
		primaryPlatform = SocialGamingManager.SocialPlatform.None;
	}
	
	public static void Update()
	{
	}
	
	/// <summary>
	/// Returns false for every platform, None included, when the build disables social gaming.
	/// GameCenter requires an iPhone player, OpenFeint requires Android on a non-SkyNet target, and
	/// SkyNet requires that build target with the service enabled.
	/// </summary>
	public static bool IsSocialPlatformAvailable( SocialPlatform platform )
	{
		bool available = false;
		
		if( BuildSettings.BuildSocialGaming != HVBuildSocialGaming.None )
		{
			switch( platform )
			{
			case SocialPlatform.None:
				available = true;
				break;
			case SocialPlatform.GameCenter:
				if( Application.platform == RuntimePlatform.IPhonePlayer )
				{
					available = GameCenterBinding.isGameCenterAvailable();
				}
				else
				{
					available = false;
				}
				break;
			case SocialPlatform.OpenFeint:
				if( Application.platform == RuntimePlatform.Android && BuildSettings.BuildTarget != HVBuildTarget.SkyNet )
				{
					available = true;
				}
				else
				{
					available = false;
				}
				break;
			case SocialPlatform.SkyNet:
				if( BuildSettings.BuildTarget == HVBuildTarget.SkyNet )
				{
					available = SkyNet.IsEnabled();
				}
				else
				{
					available = false;
				}
				break;
			}
		}
		
		return available;
	}
	
	public static bool IsPlayerAuthenticated()
	{
		if( BuildSettings.BuildSocialGaming != HVBuildSocialGaming.None )
		{
			if( primaryPlatform == SocialPlatform.SkyNet )
			{
				if( SkyNet.IsEnabled() )
				{
					return SkyNet.IsPlayerAuthenticated();
				}
			}
			else if( primaryPlatform == SocialPlatform.OpenFeint )
			{
				// For OpenFeint this reports true without asking the facade whether the user is
				// logged in.
				return true;
			}
		}
		
		return false;
	}
	
	public static void TryAuthenticatePlayer()
	{
		if( BuildSettings.BuildSocialGaming != HVBuildSocialGaming.None )
		{
		}
	}
	
	public static void AuthenticatePlayer()
	{
		if( BuildSettings.BuildSocialGaming != HVBuildSocialGaming.None )
		{
		}
	}
	
	public static void AuthenticationLockoutPopup()
	{
		PopupManager.PopUp_Show_Generic(
			LanguageManager.String_TryGetValue("GameCenter.PopUp.Disabled.Title"),
			UnityEngine.Object.Instantiate(Resources.Load("Common/Icons/BAG_UI_Panel_Icon_Quit")) as GameObject,
			Vector3.one * 0.6f,
			LanguageManager.String_TryGetValue("GameCenter.PopUp.Disabled.Description"),
			LanguageManager.String_TryGetValue("GameCenter.PopUp.Disabled.Button"),
			string.Empty,
			null,
			null,
			null,
			null
		);
	}
	
	public static void Dashboard_Show()
	{
		if( BuildSettings.BuildSocialGaming != HVBuildSocialGaming.None )
		{
			if( primaryPlatform == SocialPlatform.SkyNet )
			{
				SkyNet.ShowDashboard();
			}
			else if( primaryPlatform == SocialPlatform.OpenFeint )
			{
				OpenFeint_ViewDashboard();
			}
		}
	}
	
	public static bool Leaderboards_Available()
	{
		if( BuildSettings.BuildSocialGaming != HVBuildSocialGaming.None )
		{
			if( primaryPlatform == SocialPlatform.SkyNet )
				return false;
			else if( primaryPlatform == SocialPlatform.OpenFeint )
				return true;
		}
		
		return false;
	}
	
	public static void Leaderboards_ShowDefault( GameCenterLeaderboardTimeScope timeScope )
	{
		if( BuildSettings.BuildSocialGaming != HVBuildSocialGaming.None )
		{
		}
	}
	
	public static void Leaderboards_Show( string leaderboardID )
	{
		if( BuildSettings.BuildSocialGaming != HVBuildSocialGaming.None )
		{
			if( primaryPlatform == SocialPlatform.SkyNet )
			{
				
			}
			else if( primaryPlatform == SocialPlatform.OpenFeint )
			{
				OpenFeint_ShowLeaderboard( leaderboardID );
			}
		}
	}
	
	public static void Leaderboards_ReportScore( string pLeaderboardID, float pScore )
	{
		if( BuildSettings.BuildSocialGaming != HVBuildSocialGaming.None )
		{
			if( primaryPlatform == SocialPlatform.SkyNet )
			{
				
			}
			else if( primaryPlatform == SocialPlatform.OpenFeint )
			{
				// The float score is truncated toward zero by the int cast, so 12.9 becomes 12.
				OpenFeint_ReportScore( (int) pScore, pLeaderboardID );
			}
		}
	}
	
	public static void Leaderboards_ReportScore_Medals( float pValue )
	{
		// The ID comes from the current platform's slot. With no platform, slot 0 is empty, and
		// the report call then does nothing because neither platform branch matches.
		Leaderboards_ReportScore( Leaderboards_CustomizeID( LEADERBOARDS_MEDALS_IDS [(int) primaryPlatform] ), pValue );
	}
	
	public static void Leaderboards_ReportScore_Stars( float pValue )
	{
		Leaderboards_ReportScore( Leaderboards_CustomizeID( LEADERBOARDS_STARS_IDS [(int) primaryPlatform] ), pValue );
	}
	
	/// <summary>
	/// Only pack indexes 3 to 5 have leaderboards. For example, pack 4 on OpenFeint reads inner
	/// index 1, the endless rampage ID. Any other index, or a build without social gaming, yields
	/// an empty string.
	/// </summary>
	public static string Leaderboards_IDFromPackIndex( int pPackIndex )
	{
		string leaderboardID = string.Empty;
		if( BuildSettings.BuildSocialGaming != HVBuildSocialGaming.None && pPackIndex >= 3 && pPackIndex <= 5 )
		{
			leaderboardID = LEADERBOARDS_ENDLESS_IDS [(int) primaryPlatform] [pPackIndex - 3];
			leaderboardID = Leaderboards_CustomizeID( leaderboardID );
		}
		
		return leaderboardID;
	}
	
	private static string Leaderboards_CustomizeID( string pLeaderboardID )
	{
		// Both platform branches leave the ID unchanged, so the input is returned as is.
		string leaderboardID = pLeaderboardID;
		if( primaryPlatform == SocialPlatform.SkyNet )
		{
		}
		else if( primaryPlatform == SocialPlatform.OpenFeint )
		{
		}
		
		return leaderboardID;
	}
	
	public static void Achievements_Show()
	{
	}
	
	public static void GameCenter_ShowLeaderboard( string leaderboardID, GameCenterLeaderboardTimeScope timeScope )
	{
	}

	/// <summary>
	/// A successful login resets the attempt counter both in memory and in the saved profile.
	/// </summary>
	private static void GameCenter_Event_PlayerAuthenticated()
	{
		playerLoggedIn = true;
		
		Util.Log( "SocialGamingManager: Player named " + GameCenterBinding.playerAlias() + " has authenticated successfully." );
		
        // Reset attempts
        
        authenticationAttempts = 0;
        Managers.Profile.Settings_SetGameCenterAttempts(authenticationAttempts);
	}

	private static void GameCenter_Event_PlayerFailedToAuthenticate( string error )
	{
		playerLoggedIn = false;
		
		Util.Log( "SocialGamingManager: Player failed to authenticate with error: " + error );
		
        // The counter stops at 3 and only grows when the error text contains "cancelled", compared
        // in lower case. Other failures leave it unchanged.
        if( authenticationAttempts < 3 ) {
            
            if (error.ToLower().Contains("cancelled")) {
                
                authenticationAttempts++;
                Util.Log("Failed to authenticate " + authenticationAttempts + " times.");
                Managers.Profile.Settings_SetGameCenterAttempts(authenticationAttempts);
            }
        }
	}
	
	private static void GameCenter_Event_PlayerLoggedOut()
	{
		playerLoggedIn = false;
		
		Util.Log( "SocialGamingManager: Player has logged out." );
	}

	/// <summary>
	/// Runs the facade initialization only outside the editor, when no user is logged in and the
	/// facade is not already initialized. Repeated calls are therefore cheap. The facade must
	/// already exist, which Init guarantees for OpenFeint.
	/// </summary>
	public static void OpenFeint_Init()
	{
		if( Application.isEditor == false )
		{
			if( openFeint.isUserLoggedIn() == false )
			{
				if( !openFeint.isInitialized() )
				{
					OpenFeint_Init_Do();
				}
			}
		}
	}
	
	public static void OpenFeint_Init_Do()
	{
		openFeint.Init( OPENFEINT_NAME, OPENFEINT_KEY, OPENFEINT_SECRET, OPENFEINT_ID, 1 );
	}
	
	public static void OpenFeint_ReportScore( int score, string leaderboard )
	{
		if( Application.isEditor == false )
		{
			Debug.Log( "OpenFeint_ReportScore: " + score + " : " + leaderboard );
	
			// Initialization is attempted before submitting. The score is sent only if a user is
			// logged in afterwards; otherwise it is dropped.
			OpenFeint_Init();
			
	        if( openFeint.isUserLoggedIn() == true )
	        {
				Debug.Log( "openFeint.SubmitScore: " + score + " : " + leaderboard );
				openFeint.SubmitScore(leaderboard, score);
	        }
		}
	}
	
	public static void OpenFeint_ShowLeaderboard( string pLeaderboard )
	{
		if( Application.isEditor == false )
		{
	        if( openFeint.isUserLoggedIn() == true )
	        {
			    openFeint.LaunchDashboardWithLeaderboardID( pLeaderboard );
	        }
			else
			{
				// If no one is logged in, an uninitialized facade only gets initialized and no
				// dashboard opens on this call. An initialized facade opens the general dashboard
				// instead of the leaderboard.
				if( !openFeint.isInitialized() )
				{
					OpenFeint_Init_Do();
				}
				else
				{
					openFeint.OpenDashboard();
				}
			}
		}
	}
	
	public static void OpenFeint_ViewDashboard()
	{
		if( Application.isEditor == false )
		{
			// Initializing first lets the dashboard open even when this is the first OpenFeint
			// call of the session.
			OpenFeint_Init();
			
			openFeint.OpenDashboard();
		}
	}
}
