/*
 * Decides whether to show a rate-the-app popup, shows it, and records the player's answer in the
 * profile. Process is the entry point: it reads the saved rating state, the play time and launch
 * count since the last prompt, and the build settings, then tests them against a per-build,
 * per-state threshold table. When every check passes, it saves a new baseline and calls Show,
 * whose button callbacks update the state and may open a store page through Launch.
 * Event_Session_Start must run at each session start, because the prompt is limited to one per
 * session.
 */
using UnityEngine;

// ------------------------------------------------------------------------------
// Public Data Structures
//

public class RatingManager {

    public const bool DEBUG = false;

    // State & Trigger Enums
    public enum RatingState { Virgin, Later, Rated }
    public enum RatingTrigger { Session, Time, Unlock }

    // Condition Checker
    private static bool conditionSession = false;
    private static bool conditionTime = false;
    private static bool conditionUnlock = false;

	// ------------------------------------------------------------------------------
	// Profiles and Text
	//
	
    #region Rating System
    
    // Profiles: One Element for each (HVBuildVariant x RatingState) indexed by (variant, state)
    
    public struct RatingProfile {
            
        public int sessions;
        public float interval;
        public float minTime;
            
        public RatingProfile(int pSessions, float pInterval, float pMinTime) {
            this.sessions = pSessions;
            this.interval = pInterval;
            this.minTime = pMinTime;
        }
    }
        
    /// <summary>
    /// Rows are indexed by build variant (0 full, 1 Lite) and columns by RatingState (Virgin 0,
    /// Later 1, Rated 2); each entry holds launches needed, hours of play for the time condition,
    /// and minimum hours before any prompt. For example, a full-build player in the Later state
    /// needs 2 hours (7200 after the 60*60 scaling) before anything is checked. A Lite player also
    /// needs 16 launches or 4 hours. Lite rows use 0 sessions, so their session condition holds
    /// whenever the launch difference is not negative.
    /// </summary>
    private static readonly RatingProfile[,] STATE_PROFILES = new RatingProfile[,] {
        { new RatingProfile(8, 2, 1), new RatingProfile(16, 4, 2), new RatingProfile(32, 8, 1) },
        { new RatingProfile(0, 0.5f, 0.5f), new RatingProfile(0, 1f, 1f), new RatingProfile(0, 3, 3) }
    };

    // Text
    
    public struct RatingText {
    
        public string title;
        public string message;
            
        public RatingText(string pTitle, string pMessage) {
            
            this.title = pTitle;
            this.message = pMessage;
        }
    }
    
    /// <summary>
    /// Indexed by the message index chosen in Process, so it must keep three entries in this order.
    /// Only the message key is passed to the popup.
    /// </summary>
    private static RatingText[] TEXT = new RatingText[] {
    
        new RatingText("Rating.Message0.Title", "Rating.Message0.Body"), // Virgin
        new RatingText("Rating.Message1.Title", "Rating.Message1.Body"), // Later
        new RatingText("Rating.Message2.Title", "Rating.Message2.Body") // New Version
    };
    
    #endregion

	// ------------------------------------------------------------------------------
	// Controller
	//
	
	#region Process
    
    private static bool sessionHasShown = false;
	
	/// <summary>
	/// Returns true only when the popup was shown on this call. The condition fields set here are
	/// read later by Show's button callbacks to label the analytics event. Play time and launch
	/// count are measured from the baseline saved by ResetAndSave at the last prompt.
	/// </summary>
	public static bool Process(bool pStarThreshold, bool pEarnedGoldMedal, bool pUnlockedPack, BAG_GenericPopup.PopUpCallback pClosedCallback) {

		bool show = false;
		
		// Get State
		
		RatingState state = Managers.Profile.Rating_State_Get();
		// Maps the build variant onto the row index of STATE_PROFILES.
		int variant = BuildSettings.BuildVariant == HVBuildVariant.Lite ? 1 : 0;

		// Check for first-time per-session start
		
		float playTime = AnalyticsManager.Session_TotalPlayTime() - Managers.Profile.Rating_Time_Get();
	
		// Blocks a second prompt in the same session and excludes some build target and variant
		// combinations entirely.
		if (!sessionHasShown && BuildSettings.BuildTarget != HVBuildTarget.SkyNet && BuildSettings.BuildTarget != HVBuildTarget.Fuhu && (BuildSettings.BuildVariant != HVBuildVariant.Lite || BuildSettings.BuildTarget != HVBuildTarget.Nook)) {
			
			if (playTime > (RatingManager.STATE_PROFILES[variant, (int) state].minTime * 60 * 60)) {
				
			    // Reached time thresh
			    
				if (pStarThreshold || pEarnedGoldMedal) { // Only show if the player has hit some rewardworthy target
					
					// Check Conditions
					
					int sessionCount = Managers.Profile.Analytics_LaunchCount() - Managers.Profile.Rating_LaunchCount_Get();
					
					// The three conditions are alternatives. Any one of them, together with the
					// minimum-time gate and a reward, is enough to prompt.
					conditionSession = sessionCount >= RatingManager.STATE_PROFILES[variant, (int) state].sessions;
					conditionTime = playTime >= (RatingManager.STATE_PROFILES[variant, (int) state].interval * 60 * 60);
					// A queued unlock from an earlier call counts here, so a pack unlock that was
					// deferred can trigger the prompt later from the menu.
					conditionUnlock = pUnlockedPack || Managers.Profile.Rating_Queue_Get();
					
					// Show?
				
					if (conditionUnlock || conditionTime || conditionSession) {
						
						// A Rated player reaches the prompt only when the stored rating version
						// differs from the current version number.
						if (state == RatingState.Later || state == RatingState.Virgin || (state == RatingState.Rated && Managers.Profile.Ratings_Version_Get() != Settings.Debug.versionNumber)) { // Rated users may return with a new version
						
							// On a pack unlock, the request is only queued and show stays false;
							// the popup waits for a later call without the unlock flag.
							if (pUnlockedPack) { // Don't interrupt, try to show when the player has returned to the menu.
						
								Managers.Profile.Rating_Queue_Set(true);
								
							} else {
								
								// Select Text: Reset User to Standard and start rating over again after a major change in the app
								
								int messageIndex = Managers.Profile.Ratings_Version_Get() != Settings.Debug.versionNumber ? 2 : Managers.Profile.Rating_ShowCount_Get() % ((int) state + 1);
        
								// The message index is computed before this reset, so it uses the
								// show count from before the increment. A changed version gives
								// index 2. Otherwise Virgin gives count % 1 = 0, and Later
								// alternates count % 2 between 0 and 1. A Rated player with an
								// unchanged version is filtered out above, so Rated always gets 2.
								// The reset moves the time and launch baselines to now, which
								// restarts the thresholds.
								ResetAndSave();
								show = true;
								sessionHasShown = true;
								Show(pClosedCallback, messageIndex);
							}
						}
					}
				}
			}
		}

		return show;		
	}
	
	/// <summary>
	/// The message index must be 0 to 2 for the TEXT table. The state is captured when the popup
	/// opens, so the Later button can tell whether the player was already Rated.
	/// </summary>
	public static void Show(BAG_GenericPopup.PopUpCallback pClosedCallback, int pMessageIndex) {
		
		RatingState oState = Managers.Profile.Rating_State_Get();
		
		RatingText text = RatingManager.TEXT[pMessageIndex];
			
		PopupManager.PopUp_Show_Generic(
			string.Empty,
			UnityEngine.Object.Instantiate(Resources.Load("Common/Icons/BAG_UI_Panel_Icon_Rate")) as GameObject,
			Vector3.one,
			LanguageManager.String_GetValue(text.message),
			LanguageManager.String_GetValue("Rating.Button.Rate"),
			LanguageManager.String_GetValue("Rating.Button.Later"),
			null,
			pClosedCallback,
			delegate(BAG_GenericPopup pPopup) {
				
				// Yes
				
				// Analytics (Pass which condition was met)
				AnalyticsManager.PopUp_Rate_Event(AnalyticsManager.AnalyticsPopUpRateButtonEvent.Yes, conditionSession ? RatingTrigger.Session : conditionTime ? RatingTrigger.Time : RatingTrigger.Unlock, Managers.Profile.Rating_State_Get());

				// Save/Launch
				Managers.Profile.Rating_State_Set(RatingState.Rated);
				// The Rate button sets the state to Rated before opening the store. The analytics
				// trigger reports Session first, then Time, otherwise Unlock, based on the last
				// values Process set.
				Launch();
			},
			delegate(BAG_GenericPopup pPopup) {

				// No
				
				// Analytics (Pass which condition was met)
				AnalyticsManager.PopUp_Rate_Event(AnalyticsManager.AnalyticsPopUpRateButtonEvent.Later, conditionSession ? RatingTrigger.Session : conditionTime ? RatingTrigger.Time : RatingTrigger.Unlock, Managers.Profile.Rating_State_Get());

				// Declining keeps a Rated player Rated, so the Rated row and its version check
				// still apply. Any other state becomes Later.
				Managers.Profile.Rating_State_Set(oState == RatingState.Rated ? RatingState.Rated : RatingState.Later);
			}
		);
	}
	
	/// <summary>
	/// Opens the store that matches the build target, falling back to a market URI. The Lite
	/// variant selects the lite package identifier.
	/// </summary>
	private static void Launch() {
        
        if (BuildSettings.BuildTarget == HVBuildTarget.Nook) {
            WWWManager.OpenNookStore();
        } else if (BuildSettings.BuildTarget == HVBuildTarget.SamsungAndroid) {
            WWWManager.OpenSamsungStore();
        } else if (BuildSettings.BuildTarget == HVBuildTarget.Amazon) {
            WWWManager.OpenStore(BuildSettings.BuildVariant == HVBuildVariant.Lite ? "http://www.amazon.com/gp/mas/dl/android?p=com.garsania.bagit.lite" : "http://www.amazon.com/gp/mas/dl/android?p=com.garsania.bagit");
        } else if ( BuildSettings.BuildTarget == HVBuildTarget.TMobile ) {
			WWWManager.OpenTMobileStore();
		} else {
            WWWManager.OpenURL(BuildSettings.BuildVariant == HVBuildVariant.Lite ? "market://details?id=com.garsania.bagit.lite" : "market://details?id=com.garsania.bagit");
        }
	}
	
	/// <summary>
	/// Saves the current total play time and launch count as the new baselines and increments the
	/// show count in one profile write.
	/// </summary>
	private static void ResetAndSave() {
		
		// Save time: Current play session
		// Save launchCount: Launch Count
		// Increment showCount;
		
		Managers.Profile.Rating_Set(AnalyticsManager.Session_TotalPlayTime(), Managers.Profile.Analytics_LaunchCount(), Managers.Profile.Rating_ShowCount_Get() + 1);
	}
	
	#endregion
	
	/// <summary>
	/// Clears the once-per-session flag so that Process may prompt again.
	/// </summary>
	public static void Event_Session_Start() {
		
		sessionHasShown = false;
	}
	
	public static void Event_Session_End() {
	}
}
