using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This is the local keeper for analytics events that push data to Flurry Analytics. It's job is to interface with the Flurry
/// manager in a clean way that can segregate events into discrete parameters that can be queried. The key is to keep event names
/// limited (ideally &lt; 100), and establish enough parameters that certain event can capture rich diagnostics data without resorting
/// to bloating the event name. The second components of this class is that is provides internal tracking between events in order
/// augment the diagnostic gathering ability.
/// </summary>
public class AnalyticsManager {

    /// <summary>
    /// The order must match STATE_NAMES, which is indexed by these values.
    /// </summary>
    public enum AnalyticsState : int {
        Start,
        Quit,
        Suspend,
        MainMenu,
        Customize,
        Credits,
        AisleSelect,
        LevelSelect,
        Level,
    };
    
    public enum AnalyticsButtonEvent : int {
        Options, SoundOn, SoundOff, Play, Facebook, Twitter, Website, FeedbackGeneral, FeedbackLevel, Recommend,
        LevelPauseLevels, LevelPauseRestart, LevelPauseResume, Trailer, LevelHUDRestart,
        GameCenterMainMenu, GameCenterUltimateBagger, GameCenterEndlessRampage, GameCenterPowerSurge,
    };

    /// <summary>
    /// The order must match SESSION_LASTLEVELSTATUS.
    /// </summary>
    public enum AnalyticsLastLevelState : int {
        None, Success, Failure,
    }

    /// <summary>
    /// The order must match LEVEL_END_NAMES, which Session_Stop indexes with these values.
    /// </summary>
    public enum AnalyticsLevelEnd : int {
        NextLevel, LevelSelect, InPlay,
    }

    public enum AnalyticsLevelEndType : int {
        Normal, QuitApp, SuspendApp,
    }

    /// <summary>
    /// The order must match SESSION_ENDTYPE_NAMES.
    /// </summary>
    public enum AnalyticsSessionEndType : int {
        Suspend, Quit       
    }

    /// <summary>
    /// The order must match POPUP_REWARD_BUTTONEVENT_NAMES.
    /// </summary>
    public enum AnalyticsPopUpRewardButtonEvent : int {
        Go, Continue,
    }

    /// <summary>
    /// The order must match POPUP_RATE_BUTTONEVENT_NAMES.
    /// </summary>
    public enum AnalyticsPopUpRateButtonEvent : int {
        Yes, Later,
    }
    
    /// <summary>
    /// The order must match LITE_NAMES.
    /// </summary>
    public enum AnalyticsLite : int {
        MainMenuLogo, MainMenuButton, PackSelectUpsellIcon, PackSelectUltimateBagger, PackSelectEndlessRampage,
        PackSelectPowerSurge, LevelSelectAvailible, BannerResults, BannerPause, AllLevelsComplete, NextLevelLocked,
    }
    
    
    /* Private variables */

    static string[] LEVEL_TYPE_NAMES = { "Standard", "Rampage", "Puzzle", "Endless Express Lane", "Endless Rampage Lane", "Endless Power Surge" };
    static string[] LEVEL_TYPE_ABBREVIATIONS = { "STD", "RAM", "PUZ", "ULB", "ENR", "POS" };
    static string[] LEVEL_END_NAMES = { "Next Level", "Level End", "In Play" };
    static string[] LEVEL_ENDTYPE_NAMES = { "Normal", "Exit App", "Suspend App" };
    static string[] STATE_NAMES = { "Start", "Quit", "Suspend", "Main Menu", "Customize", "Credits", "Aisle Select", "Level Select", "Level" };
    static string[] BUTTON_EVENT_NAMES = { "Options", "SoundOn", "SoundOff", "Start", "Facebook", "Twitter", "Website",
                                           "Feedback General", "Feedback Level", "Recommend",
                                           "Level Pause Levels", "Level Pause Restart", "Level Pause Resume", "Trailer",
                                           "Level HUD Restart", "Game Center Main Menu", "Game Center Ultimate Bagger",
                                           "Game Center Endless Rampage", "Game Center Power Surge" };
    static string[] GROCERY_NAMES = { "None", "Milk", "Cereal", "Banana_L", "Banana_R", "OJ", "Chips", "Watermelon", "Baguette", "Eggs" };
    static string[] FAIL_TYPE_NAMES = { "NoStar", "Time", "Strikes", "Other" };
    static string[] SESSION_ENDTYPE_NAMES = { "Suspend", "Quit" };
    static string[] SESSION_LASTLEVELSTATUS = { "None", "Success", "Failure" };
    static string[] POPUP_REWARD_BUTTONEVENT_NAMES = { "Go", "Continue" };
    static string[] POPUP_RATE_BUTTONEVENT_NAMES = { "Yes", "Later" }; 
    static string[] POPUP_RATE_STATE_NAMES = { "Virgin", "Later", "Rated" }; 
    static string[] POPUP_RATE_TRIGGER_NAMES = { "Session", "Time", "Unlock" }; 
    static string[] LITE_NAMES = { "Main Menu Logo", "Main Menu Button", "Pack Select Upsell Icon",
                                    "Pack Select Ultimate Bagger", "Pack Select Endless Rampage", "Pack Select Power Surge",
                                    "Level Select Availible", "Banner Results", "Banner Pause", "All Levels Complete",
                                    "Next Level Locked" };
    /// <summary>
    /// Counts of completed levels that trigger a milestone event. They must match the count
    /// exactly, so 51 fires only at 51.
    /// </summary>
    static int[] COMPLETED_THRESHOLDS = { 4, 8, 12, 16, 20, 24, 28, 32, 36, 40, 44, 48, 51 };
    
    /* Analytics service private fields */
        
    const string KEY_ANDROID = "YOUR_FLURRY_ANDROID_KEY";
    const string KEY_ANDROID_DEBUG = "YOUR_FLURRY_ANDROID_DEBUG_KEY";
    const string KEY_IOS = "YOUR_FLURRY_IOS_KEY";
    const string KEY_IOS_DEBUG = "YOUR_FLURRY_IOS_DEBUG_KEY";
    const bool DEBUG = true;

    /// <summary>
    /// Size budget for one safe flush, compared against the sum of CalculateSize values.
    /// </summary>
    const int STACK_THRESHOLD = 512;
    
    const string LABEL_DELIMETER = " : ";
    const string LABEL_STATE = "State";
    const string LABEL_STATE_ENTER = "State : Enter";
    const string LABEL_STATE_EXIT = "State : Exit";
    const string LABEL_LEVEL = "Level";
    const string LABEL_LEVEL_START = "Level : Start";
    const string LABEL_LEVEL_RESUME = "Level : Resume";
    const string LABEL_LEVEL_END = "Level : End";
    const string LABEL_LEVEL_RESTART = "Level : Restart";
    const string LABEL_LEVEL_SUCCESS = "Level : Success";
    const string LABEL_LEVEL_FAIL = "Level : Fail";
    const string LABEL_LEVEL_ONESTAR = "Level : One Star";
    const string LABEL_LEVEL_TWOSTAR = "Level : Two Star";
    const string LABEL_LEVEL_THREESTAR = "Level : Three Star";
    const string LABEL_LEVEL_THRESHOLD = "Level : Level Threshold ";
    const string LABEL_LEVEL_MEDALSILVER = "Level : Silver Medal";
    const string LABEL_LEVEL_MEDALGOLD = "Level : Gold Medal";
    const string LABEL_LEVEL_MEDALBOTH = "Level : Both Medals";
    const string LABEL_BUTTONEVENT = "Button";
    const string LABEL_LEVELPACKEVENT = "Level Pack";
    const string LABEL_LEVELPACKEVENT_OPEN = "Level Pack : Open";
    const string LABEL_LEVELPACKEVENT_SCAN = "Level Pack : Scan";
    const string LABEL_LEVELPACKEVENT_UNLOCK = "Level Pack : Unlock";
    const string LABEL_LEVELPACKEVENT_FINISHED = "Level Pack : Finished";
    const string LABEL_SESSION = "Session";
    const string LABEL_SESSION_END = "Session : End";
    const string LABEL_SESSION_TYPEPLAYCOUNT = "Session : Type Play Count";
    const string LABEL_SESSION_LASTLEVEL = "Session : Last Level";
    const string LABEL_POPUP = "Popup";
    const string LABEL_POPUP_REWARD = "Popup : Reward";
    const string LABEL_POPUP_RATE = "Popup : Rate";
    const string LABEL_LITE = "Lite";
    const string LABEL_TEST = "TEST";
    const string PARAM_TIME = "Time";
    const string PARAM_FPS = "FPS";
    const string PARAM_FROM = "From";
    const string PARAM_NAME = "Name";
    const string PARAM_TYPE = "Type";
    const string PARAM_STARS = "Stars";
    const string PARAM_SCORE = "Score";
    const string PARAM_MEDALS = "Medals";
    const string PARAM_TOTALSTARS = "TotalStars";
    const string PARAM_TOTALMEDALS = "TotalMedals";
    const string PARAM_DELTASTARS = "DeltaStars";
    const string PARAM_DELTAMEDALS = "DeltaMedals";
    const string PARAM_COMPLETE = "Complete";
    const string PARAM_ATTEMPTS = "Attempts";
    const string PARAM_COUNT = "Count";
    const string PARAM_ACTION = "Action";
    const string PARAM_EXITLEVEL = "ExitLevel";
    const string PARAM_CONDITION = "Condition";
    const string PARAM_STATE = "State";
    const string PARAM_HIGHSCORE = "HighScore";
    const string PARAM_FAIL = "Fail";
    const string PARAM_SUCCESS = "Success";
    const string PARAM_RESTART = "Restart";
    const string PARAM_END = "EndWhere";
    const string PARAM_ENDTYPE = "EndType";
    const string PARAM_BROKEN = "ItemsBroken";
    const string PARAM_MOSTBROKEN = "BrokenList";
    const string PARAM_FAILTYPE = "FailedBy";
    
    const string PARAM_SESSION_LAUNCHCOUNT = "LaunchCount";
    const string PARAM_SESSION_SOUND = "Sound";
    const string PARAM_SESSION_ENDTYPE = "ExitType";
    const string PARAM_SESSION_LANGUAGE = "Language";
    
    /// <summary>
    /// True between Session_Start and Session_Stop. It guards against starting or stopping a
    /// session twice.
    /// </summary>
    static bool running = false;

    static DateTime sessionTimeStart;    
    
    static AnalyticsLastLevelState sessionLastLevelState = AnalyticsLastLevelState.None;
    static AnalyticsLevelEnd sessionLastLevelEnd;
    static LevelType sessionLastLevelType;

    static bool iosSessionStarted = false;

    static int sessionStartStars = 0;
    static int sessionStartMedals = 0;
    /// <summary>
    /// -1 until a level is finished in this session.
    /// </summary>
    static int sessionLastLevelID = -1;

    // Level Track
    static bool levelSessionActive = false;

    static DateTime levelSessionTimeStart;
    static int levelSessionFramesStart = 0;

    /// <summary>
    /// -1 means no level has been started yet.
    /// </summary>
    static int levelID = -1;
    static int levelIDPrevious = -1;
    static LevelType levelType;

    static DateTime levelTimeStart;
    static int levelFramesStart = 0;

    static int levelStarsStart = 0;
    static int levelScoreStart = 0;
    static int levelMedalsStart = 0;

    static int levelStarsLast = 0;
    static int levelScoreLast = 0;
    static int levelMedalsLast = 0;

    static int levelFails = 0;
    static int levelRestarts = 0;
    static int levelSuccess = 0;

    static int[] levelTypeCounts = new int[6];
    static float[] levelTypeTimes = new float[6];

    static bool levelPackScanned = false;

    // State track
    static AnalyticsState state = AnalyticsState.Start;
    /// <summary>
    /// Kept only from real state changes, so resuming returns to the last screen before the
    /// suspend.
    /// </summary>
    static AnalyticsState statePrevious = AnalyticsState.Start;

    static DateTime stateTimeStart;    
    static int stateFramesStart = 0;    
    
    // Buffer overflow testing
    static int testTickCount = 0;
    static int testFlurryLogCount = 0;

    // Log finalize testing
    static List<string> testUniqueEvents = new List<string>();

    // Stack buffer
    static bool logStackActive = true;
    static List<AnalyticsLogEvent> logStack = new List<AnalyticsLogEvent>();
    /// <summary>
    /// Kept equal to logStack.Count after every add and remove.
    /// </summary>
    static int logStackCount = 0;
    static int logStackTick = 0;


    /// <summary>
    /// Start the service learn the state of the game. 
    /// </summary>
    public static void Init() {
        state = AnalyticsState.Start;
        stateTimeStart = DateTime.Now;
        stateFramesStart = Time.frameCount;
        levelID = -1;
        Session_Start();
    }

    public static void LogEvent(string pEventName, Dictionary<string, string> pParameters) {
        // Nothing in this class sets logStackActive to false, so every event goes through the
        // queue and reaches Flurry later, from Stack_Update or Stack_FlushAllSafely.
        if (logStackActive) {
            Stack_Add(pEventName, pParameters);
        }
        else if(pParameters != null) {
            LogFlurryEvent(pEventName, pParameters);
        }
        else {
            LogFlurryEvent(pEventName);
        }
    }

    /// <summary>
    /// Centralized point to record a flurry event with the log that gets flushed once a session is completed.
    /// </summary>
    public static void LogFlurryEvent(string pEventName) {
        Util.Log("ANALYTICS: " + pEventName);

        FlurryAndroid.logEvent(pEventName);
    }
    
    /// <summary>
    /// Convert the dictionary passed by flurry event into a string for debugging.
    /// </summary>
    static string Util_RenderDictionary(Dictionary<string, string> pParams) {

        List<string> arr = new List<string>();
        foreach (KeyValuePair<string, string> param in pParams) {
            arr.Add(param.Key + "=" + param.Value);
        }
        return string.Join(", ", arr.ToArray());
    }
    
    /// <summary>
    /// Centralized point to record a flurry event with the log that gets flushed once a session is completed.
    /// </summary>
    public static void LogFlurryEvent(string pEventName, Dictionary<string, string> pParameters) {

        Util.Log("ANALYTICS: " + pEventName + " {" + Util_RenderDictionary(pParameters) + "}");

        FlurryAndroid.logEvent(pEventName, pParameters);
    }

    /// <summary>
    /// Update analytics service, called from staged Update function with other managed objects.
    /// </summary>
    public static void Update() {
        Stack_Update();
    }
    
    /// <summary>
    /// Method to proccess the log stack, pop one and only one log event per update. This makes sure that our event buffering doesn't
    /// overflow like it did before. Only way to do this reliably is to pop one event and try to send, it tick passes, then check if
    /// another one can be sent, so on and so forth. When we exceed server log capacity, we have to wait until next session.
    /// </summary>
    static void Stack_Update() {
        // Sends at most one queued event per call, oldest first, so a backlog drains at one event
        // per frame instead of all at once.
        if (logStackCount > 0) {
            logStackTick = 0;
            logStack[0].Flush();
            logStack.RemoveAt(0);
            logStackCount = logStack.Count;
        }
    }

    /// <summary>
    /// Method to add an event to the log stack for gradual pushing. We want to avoid dumping everything at once, as certain
    /// device reconditions can cause the flow of messages to bottle neck a little, so thus we have a log buffer. This uses 
    /// FIFO logic.
    /// </summary>
    static void Stack_Add(string pEventName, Dictionary<string, string> pParameters) {
        AnalyticsLogEvent evt = new AnalyticsLogEvent(pEventName, pParameters);
        logStack.Add(evt);
        logStackCount = logStack.Count;
    }

    /// <summary>
    /// This function will send as many events as possible but not exceed the max buffer that stalled events from coming in. 
    /// 
    /// This doesn't prevent the flood, as sometimes the flood is based on the number of events recorded, but it is something
    /// we can use to mitigate the issue for most cases.
    /// </summary>
    static void Stack_FlushAllSafely() {
        // Sends queued events from the front until the next event's size would bring the running
        // total to STACK_THRESHOLD or more. Events left over stay queued for later Update calls.
        // Sizes 200, 200, 200 send two events (400) and stop at the third (600).
        int tally = 0;
        while(logStackCount > 0) {
            tally += logStack[0].CalculateSize();
            // The comparison is strict, so a batch totalling exactly 512 stops before its last
            // event.
            if(tally < STACK_THRESHOLD) {
                logStack[0].Flush();
                logStack.RemoveAt(0);
                logStackCount = logStack.Count;
            }
            else {
                break;
            }
        }
    }

    public static void Session_Start() {
        // The running guard makes repeated starts harmless. A second call before Session_Stop
        // changes nothing, including the session start time.
        if (!running) {

            // Start session with flurry
            if (BuildSettings.BuildType == HVBuildType.Publish) {
                FlurryAndroid.onStartSession(KEY_ANDROID);
            }
            else {
                FlurryAndroid.onStartSession(KEY_ANDROID_DEBUG);
            }

            // Set up tracking for session variables.
            sessionTimeStart = DateTime.Now;
            sessionLastLevelState = AnalyticsLastLevelState.None;
            // -1 marks the totals as not yet captured. Session_SetTotalCounts fills them on the
            // first State_Set, after the profile can be read.
            sessionStartStars = -1;
            sessionStartMedals = -1;
            
            levelPackScanned = false;
            // Six slots, one per level type. LevelType values must stay in 0..5 to index these
            // arrays and the level type name tables.
            levelTypeCounts = new int[6];
            levelTypeTimes = new float[6];

            running = true;

            // The rating tracker follows the same session boundaries as analytics, starting here
            // and ending in Session_Stop.
            RatingManager.Event_Session_Start();
        }
    }

    public static void Session_Stop(AnalyticsSessionEndType pEndType) {
        Dictionary<string, string> param = new Dictionary<string, string>();
        int i;

        if (running) {
            RatingManager.Event_Session_End();

            // Session variables
            float time = Util_SafeDeltaTime(sessionTimeStart);
            // The elapsed time is saved to the profile first, so Session_TotalPlayTime reads the
            // stored total in later sessions.
            Managers.Profile.Analytics_SaveOnQuit(time);
            param.Add(PARAM_TIME, Math.Round(time).ToString());         // Time elapsed
            param.Add(PARAM_SESSION_LAUNCHCOUNT, Managers.Profile.Analytics_LaunchCount().ToString());     // Launch count
            param.Add(PARAM_SESSION_SOUND, Managers.Profile.Settings_GetAudio().ToString());    // Sound setting
            param.Add(PARAM_DELTASTARS, (Managers.Profile.GetTotalStarsEarned() - sessionStartStars).ToString());
            param.Add(PARAM_DELTAMEDALS, (Managers.Profile.GetTotalMedalsEarned() - sessionStartMedals).ToString());
            // pEndType indexes SESSION_ENDTYPE_NAMES, so the enum order must match that array.
            param.Add(PARAM_SESSION_ENDTYPE, SESSION_ENDTYPE_NAMES[(int)pEndType]);    // Type of exit
            if (LanguageManager.language != null) {
                param.Add(PARAM_SESSION_LANGUAGE, LanguageManager.language.code);    // Language
            }

            LogEvent(LABEL_SESSION_END, param);

            // Push the play count types played. 
            for (i = 0; i < levelTypeCounts.Length; i++) {
                param.Clear();
                param.Add(PARAM_TIME, Math.Round(levelTypeTimes[i]).ToString());
                param.Add(PARAM_COUNT, levelTypeCounts[i].ToString());
                LogEvent(LABEL_SESSION_TYPEPLAYCOUNT + LABEL_DELIMETER + Level_MakePackName((LevelType)i), param);
            }

            // The state of the game on quit:
            // Level being played.
            // Success or failure
            // Restart count
            if (sessionLastLevelState != AnalyticsLastLevelState.None) {
                param.Clear();
                param.Add(PARAM_TIME, Math.Round(time).ToString());
                param.Add(PARAM_NAME, Level_MakeName(sessionLastLevelID, sessionLastLevelType));
                param.Add(PARAM_TYPE, LEVEL_TYPE_NAMES[(int)sessionLastLevelType]);
                param.Add(PARAM_EXITLEVEL, Level_MakeName(levelID, levelType));
                param.Add(PARAM_FAIL, levelFails.ToString());
                param.Add(PARAM_SUCCESS, levelSuccess.ToString());
                param.Add(PARAM_RESTART, levelRestarts.ToString());
                // sessionLastLevelEnd is only set by Level_End. It reads its default, NextLevel,
                // when no level has ended yet this session.
                param.Add(PARAM_END, LEVEL_END_NAMES[(int)sessionLastLevelEnd]);
                LogEvent(LABEL_SESSION_LASTLEVEL + LABEL_DELIMETER + SESSION_LASTLEVELSTATUS[(int)sessionLastLevelState], param);
            }
            else {
                param.Clear();
                param.Add(PARAM_TIME, Math.Round(time).ToString());
                LogEvent(LABEL_SESSION_LASTLEVEL + LABEL_DELIMETER + SESSION_LASTLEVELSTATUS[(int)sessionLastLevelState], param);
            }

            // Flush
            Stack_FlushAllSafely();
            FlurryAndroid.onEndSession();

            running = false;
        }
    }

    /// <summary>
    /// Calculate the total play time of the game. Should be saved with flurry data.
    /// </summary>
    public static float Session_TotalPlayTime() {
        return Managers.Profile.Analytics_TotalTime() + Util_SafeDeltaTime(sessionTimeStart);
    }

    /// <summary>
    /// Capture the star and medal totals at the start of the session, if they haven't been captured yet.
    /// </summary>
    static void Session_SetTotalCounts() {
        // Runs on every State_Set but reads the profile only once per session, so the deltas in
        // Session_Stop cover the whole session.
        if(sessionStartStars == -1 || sessionStartMedals == -1) {
            sessionStartStars = Managers.Profile.GetTotalStarsEarned();
            sessionStartMedals = Managers.Profile.GetTotalMedalsEarned();
        }
    }

    public static void State_Set(AnalyticsState pState) {

        Dictionary<string, string> param = new Dictionary<string, string>();

        Session_SetTotalCounts();

        // Only collect data and report if this is changing states.
        if (state != pState) {
            
            // Need to collect level status if the level state changing, switch it over, 
            // Levels can only be exited through like state ... 
            if (state == AnalyticsState.Level) {
                // The level is closed before the state exit is logged, so "Level : End" comes
                // before "State : Exit : Level" in the queue.
                Level_Quit(pState);
            }

            // Collect some meta data for the state, i.e. how long was it active and what was the FPS
            float time = Util_SafeDeltaTime(stateTimeStart);
            int framesDelta = Time.frameCount - stateFramesStart;
            // Average frame rate over the time spent in the state. For example, 600 frames over 10
            // seconds gives 60.
            int fps = (int)Math.Round((double)(framesDelta / time));

            param.Add(PARAM_TIME, Math.Round(time).ToString());
            param.Add(PARAM_FPS, fps.ToString());
            LogEvent(LABEL_STATE_EXIT + LABEL_DELIMETER + STATE_NAMES[(int)state], param);

            param.Clear();
            param.Add(PARAM_FROM, STATE_NAMES[(int)state]);
            LogEvent(LABEL_STATE_ENTER + LABEL_DELIMETER + STATE_NAMES[(int)pState], param);

            // Event_App_Resume reads statePrevious to return to the screen shown before a suspend.
            statePrevious = state;
            state = pState;

            // The timers are reset only after both events are queued, so the exit event measures
            // the old state.
            stateTimeStart = DateTime.Now;
            stateFramesStart = Time.frameCount;
        }
    }

    public static string Level_MakeName(int pLevelIndex, LevelType pType) {
        // The level index is padded to three digits after the pack name. Type 1 with index 7 gives
        // "01 RAM 007".
        return Level_MakePackName(pType) + " " + pLevelIndex.ToString("D3");
    }

    public static string Level_MakePackName(LevelType pType) {
        // The numeric prefix keeps pack names in type order when sorted as text. Type 0 gives "00
        // STD".
        return ((int)pType).ToString("D2") + " " + LEVEL_TYPE_ABBREVIATIONS[(int)pType];
    }

    public static void Level_Start(ShiftData pShiftData, LevelType pType) {
        Dictionary<string, string> param = new Dictionary<string, string>();

        // Starting the same level again counts as a restart only while a play is in progress.
        // Starting it again after Level_Finish logs a start without a restart.
        if (levelID == pShiftData.index && levelType == pType) {
            if (levelSessionActive) {
                Level_Restart();
            }
        }
        else {

            // Flush the log if different level was started.
            if (levelID >= 0) {
                Level_End(AnalyticsLevelEnd.NextLevel, AnalyticsLevelEndType.Normal);
            }

            levelFails = 0;
            levelRestarts = 0;
            levelSuccess = 0;

            levelID = pShiftData.index;
            // This is kept for Level_Resume, which restores levelID from it after the app resumes.
            levelIDPrevious = levelID;
            levelType = pType;

            levelTimeStart = DateTime.Now;
            levelFramesStart = Time.frameCount;

            // Collect level metrics
            levelScoreStart = pShiftData.highScore;
            levelStarsStart = pShiftData.starsEarned;
            levelMedalsStart = pShiftData.GetMedals();

            levelStarsLast = levelStarsStart;
            levelScoreLast = levelScoreStart;
            levelMedalsLast = levelMedalsStart;
        }

        param.Add(PARAM_HIGHSCORE, levelScoreStart.ToString());
        param.Add(PARAM_STARS, levelStarsStart.ToString());
        param.Add(PARAM_MEDALS, levelMedalsStart.ToString());
        LogEvent(LABEL_LEVEL_START + LABEL_DELIMETER + Level_MakeName(levelID, levelType), param);

        levelSessionActive = true;
        // Incremented on every start, restarts included, so the per-type count is the number of
        // plays, not the number of distinct levels.
        levelTypeCounts[(int)levelType]++;

        // The play timer is separate from levelTimeStart. It resets on each start or restart,
        // while levelTimeStart covers all plays of the same level.
        levelSessionTimeStart = DateTime.Now;
        levelSessionFramesStart = Time.frameCount;
    }


    /// <summary>
    /// Resets the timers without logging a start, so the time spent suspended is not counted for
    /// the level.
    /// </summary>
    public static void Level_Resume() {
        levelID = levelIDPrevious;

        levelTimeStart = DateTime.Now;
        levelFramesStart = Time.frameCount;

        // Collect level metrics, copy lasts
        levelStarsStart = levelStarsLast;
        levelScoreStart = levelScoreLast;
        levelMedalsStart = levelMedalsLast;

        levelSessionTimeStart = DateTime.Now;
        levelSessionFramesStart = Time.frameCount;
    }

    static void Level_Restart() {
        Dictionary<string, string> param = new Dictionary<string, string>();
        param.Add(PARAM_HIGHSCORE, levelScoreStart.ToString());
        param.Add(PARAM_STARS, levelStarsStart.ToString());
        param.Add(PARAM_MEDALS, levelMedalsStart.ToString());
        LogEvent(LABEL_LEVEL_RESTART + LABEL_DELIMETER + Level_MakeName(levelID, levelType), param);

        // Incremented after the event is queued, so the restart event does not count itself.
        levelRestarts++;
    }

    public static void Level_Finish(ShiftData pShiftData, LevelFailType pFail, int pScore, int pStars, int pMedals, int pItemsBroken, 
                                    string pBrokenItemList) {
        Dictionary<string, string> param = new Dictionary<string, string>();
        // Clearing this marks the play as finished. Level_Quit then reports LevelSelect instead of
        // InPlay, and the next start of the same level is not counted as a restart.
        levelSessionActive = false;


        // Send level status message with meta data.
        float time = Util_SafeDeltaTime(levelSessionTimeStart);
        int framesDelta = Time.frameCount - levelSessionFramesStart;
        int fps = (int)Math.Round((double)(framesDelta / time));

        param.Add(PARAM_TIME, Math.Round(time).ToString());
        param.Add(PARAM_FPS, fps.ToString());
        param.Add(PARAM_SCORE, pScore.ToString());
        param.Add(PARAM_STARS, pStars.ToString());
        param.Add(PARAM_MEDALS, pMedals.ToString());
        param.Add(PARAM_BROKEN, pItemsBroken.ToString());
        param.Add(PARAM_MOSTBROKEN, pBrokenItemList);

        // LevelFailType.None means success. Any other value indexes FAIL_TYPE_NAMES, so that
        // enum's order must match the array.
        if (pFail == LevelFailType.None) {
            levelSuccess++;
            LogEvent(LABEL_LEVEL_SUCCESS + LABEL_DELIMETER + Level_MakeName(levelID, levelType), param);
            sessionLastLevelState = AnalyticsLastLevelState.Success;
        }
        else {
            levelFails++;
            param.Add(PARAM_FAILTYPE, FAIL_TYPE_NAMES[(int)pFail]);
            LogEvent(LABEL_LEVEL_FAIL + LABEL_DELIMETER + Level_MakeName(levelID, levelType), param);
            sessionLastLevelState = AnalyticsLastLevelState.Failure;
        }

        sessionLastLevelID = levelID;
        sessionLastLevelType = levelType;

        // Send milestones if this is a bump
        int i;
        // Logs each star level reached for the first time. This relies on pShiftData still holding
        // the saved values from before this play. Going from 1 saved star to 3 logs both "Two
        // Star" and "Three Star".
        for (i = 1; i <= 3; i++) {
            if (pStars >= i && pShiftData.starsEarned < i) {
                Level_StarDeltaFirstTime(i);
            }
        }

        // The same first-time check as for stars, for medal levels 1 to 3.
        for (i = 1; i <= 3; i++) {
            if (pMedals >= i && pShiftData.GetMedals() < i) {
                Level_MedalDeltaFirstTime(i);
            }
        }

        // Only a first successful playthrough can trigger a milestone, and only when the completed
        // count equals a threshold exactly.
        if(pShiftData.successfulPlaythroughs == 0 && pFail == LevelFailType.None) {
            int comp = Managers.Profile.GetCompleted();
            for (i = 0; i < COMPLETED_THRESHOLDS.Length; i++) {
                if (COMPLETED_THRESHOLDS[i] == comp) {
                    Level_LevelCompletionThreshold(COMPLETED_THRESHOLDS[i]);
                }
            }
        }

        // These last values feed Level_End and become the baseline after Level_Resume.
        levelStarsLast = pStars;
        levelScoreLast = pScore;
        levelMedalsLast = pMedals;
    }

    static void Level_End(AnalyticsLevelEnd pEndBy, AnalyticsLevelEndType pEndType) {
        Dictionary<string, string> param = new Dictionary<string, string>();

        float time = Util_SafeDeltaTime(levelTimeStart);
        int framesDelta = Time.frameCount - levelFramesStart;
        int fps = (int)Math.Round((double)(framesDelta / time));

        param.Add(PARAM_TIME, Math.Round(time).ToString());
        param.Add(PARAM_FPS, fps.ToString());

        param.Add(PARAM_SCORE, levelScoreLast.ToString());
        param.Add(PARAM_STARS, levelStarsLast.ToString());
        param.Add(PARAM_MEDALS, levelMedalsLast.ToString());

        param.Add(PARAM_FAIL, levelFails.ToString());
        param.Add(PARAM_SUCCESS, levelSuccess.ToString());
        param.Add(PARAM_RESTART, levelRestarts.ToString());
        // Enum ToString gives member names such as "NextLevel" and "QuitApp", not the display
        // names in LEVEL_END_NAMES.
        param.Add(PARAM_END, pEndBy.ToString());
        param.Add(PARAM_ENDTYPE, pEndType.ToString());

        LogEvent(LABEL_LEVEL_END + LABEL_DELIMETER + Level_MakeName(levelID, levelType), param);

        // Set some session stats
        levelTypeTimes[(int)levelType] += time;
        sessionLastLevelEnd = pEndBy;
    }

    static void Level_Quit(AnalyticsState pToState) {
        // The default is LevelSelect, for leaving after a finished play. A play still in progress
        // is reported as InPlay.
        AnalyticsLevelEnd end = AnalyticsLevelEnd.LevelSelect;
        AnalyticsLevelEndType endType = AnalyticsLevelEndType.Normal;

        if (levelSessionActive) {
            end = AnalyticsLevelEnd.InPlay;
        }

        // Only quitting or suspending the app changes the end type. Any other screen counts as a
        // normal exit.
        switch (pToState) {
            case AnalyticsState.Quit:
                endType = AnalyticsLevelEndType.QuitApp;
                break;
            case AnalyticsState.Suspend:
                endType = AnalyticsLevelEndType.SuspendApp;
                break;
            default:
                endType = AnalyticsLevelEndType.Normal;
                break;
        }
        Level_End(end, endType);
    }

    static void Level_StarDeltaFirstTime(int pStarCount) {
        Dictionary<string, string> param = new Dictionary<string, string>();

        float time = Util_SafeDeltaTime(levelTimeStart);
        param.Add(PARAM_TIME, Math.Round(time).ToString());
        // Attempts are the sum of successes, fails and restarts for this level so far.
        param.Add(PARAM_ATTEMPTS, (levelSuccess + levelFails + levelRestarts).ToString());
        param.Add(PARAM_RESTART, levelRestarts.ToString());
        param.Add(PARAM_FAIL, levelFails.ToString());
        param.Add(PARAM_SUCCESS, levelSuccess.ToString());

        // pStarCount must be 1 to 3, because it indexes this three-entry array as pStarCount - 1.
        string[] names = { LABEL_LEVEL_ONESTAR, LABEL_LEVEL_TWOSTAR, LABEL_LEVEL_THREESTAR };

        LogEvent(names[pStarCount-1] + LABEL_DELIMETER + Level_MakeName(levelID, levelType), param);

    }

    static void Level_MedalDeltaFirstTime(int pMedalCount) {
        Dictionary<string, string> param = new Dictionary<string, string>();

        float time = Util_SafeDeltaTime(levelTimeStart);
        param.Add(PARAM_TIME, Math.Round(time).ToString());
        param.Add(PARAM_ATTEMPTS, (levelSuccess + levelFails + levelRestarts).ToString());
        param.Add(PARAM_RESTART, levelRestarts.ToString());
        param.Add(PARAM_FAIL, levelFails.ToString());
        param.Add(PARAM_SUCCESS, levelSuccess.ToString());

        // pMedalCount must be 1 to 3. The third entry is the event for holding both medals.
        string[] names = { LABEL_LEVEL_MEDALSILVER, LABEL_LEVEL_MEDALGOLD, LABEL_LEVEL_MEDALBOTH };

        LogEvent(names[pMedalCount - 1] + LABEL_DELIMETER + Level_MakeName(levelID, levelType), param);
    }

    
    static void Level_LevelCompletionThreshold(int pThreshold) {
        Dictionary<string, string> param = new Dictionary<string, string>();

        param.Add(PARAM_TOTALMEDALS, Managers.Profile.GetTotalMedalsEarned().ToString());
        param.Add(PARAM_TOTALSTARS, Managers.Profile.GetTotalStarsEarned().ToString());

        // The threshold number is appended to the label, for example "Level : Level Threshold 12".
        LogEvent(LABEL_LEVEL_THRESHOLD + pThreshold.ToString(), param);
    }
    
    public static void ButtonEvent_Set(AnalyticsButtonEvent oEvent) {
        Dictionary<string, string> param = new Dictionary<string, string>();

        // Estimate the time based on the session start, this is just to give us an idea about figuring out how long it takes a user to get to the game or
        // within the game. Notably this doesn't cover quick play menu tweaking between level instances.
        float time = Util_SafeDeltaTime(sessionTimeStart);
        param.Add(PARAM_TIME, Math.Round(time).ToString());

        // The enum value indexes BUTTON_EVENT_NAMES, so both must keep the same order. Play is
        // reported as "Start".
        LogEvent(LABEL_BUTTONEVENT + LABEL_DELIMETER + BUTTON_EVENT_NAMES[(int)oEvent], param);
    }

    /// <summary>
    /// Set the state of which screen was the LITE advertisement interface clicked on. There's a couple of different ways to do this button based, thus
    /// this one accounts for all variations.
    /// </summary>
    public static void Lite_Set(AnalyticsLite oEvent) {
        Dictionary<string, string> param = new Dictionary<string, string>();

        param.Add(PARAM_TYPE, LITE_NAMES[(int)oEvent]);

        LogEvent(LABEL_LITE, param);
    }

    public static void PopUp_Reward_Event(int pPackID, AnalyticsPopUpRewardButtonEvent pEvent) {
        PopUp_Reward_Event(pPackID, -1, pEvent);
    }
    
    public static void PopUp_Reward_Event(int pPackID, int pLevelID, AnalyticsPopUpRewardButtonEvent pEvent) {
        Dictionary<string, string> param = new Dictionary<string, string>();

        // A negative pLevelID names only the pack. pPackID is used directly as a LevelType value.
        string name = pLevelID >= 0 ? Level_MakeName(pLevelID, (LevelType)pPackID) : Level_MakePackName((LevelType)pPackID);

        float time = Util_SafeDeltaTime(sessionTimeStart);
        param.Add(PARAM_TIME, Math.Round(time).ToString());
        param.Add(PARAM_ACTION, POPUP_REWARD_BUTTONEVENT_NAMES[(int)pEvent]);
        param.Add(PARAM_TOTALSTARS, Managers.Profile.GetTotalStarsEarned().ToString());
        param.Add(PARAM_TOTALMEDALS, Managers.Profile.GetTotalMedalsEarned().ToString());
        // Name and Type describe the level tracked last, not the pack or level the pop-up is
        // about.
        param.Add(PARAM_NAME, Level_MakeName(levelID, levelType));
        param.Add(PARAM_TYPE, LEVEL_TYPE_NAMES[(int)levelType]);

        LogEvent(LABEL_POPUP_REWARD + LABEL_DELIMETER + name, param);

        param.Clear();
        param.Add(PARAM_TIME, Math.Round(time).ToString());
        param.Add(PARAM_TOTALSTARS, Managers.Profile.GetTotalStarsEarned().ToString());
        param.Add(PARAM_TOTALMEDALS, Managers.Profile.GetTotalMedalsEarned().ToString());
        param.Add(PARAM_NAME, Level_MakeName(levelID, levelType));
        param.Add(PARAM_TYPE, LEVEL_TYPE_NAMES[(int)levelType]);

        // The same pop-up is logged a second time with the chosen button in the event name, so it
        // can be counted without reading the Action parameter.
        LogEvent(LABEL_POPUP_REWARD + LABEL_DELIMETER + name + LABEL_DELIMETER + POPUP_REWARD_BUTTONEVENT_NAMES[(int)pEvent], param);
    }

    /// <summary>
    /// Notifes Flurry of a ratings request, so we can comapre against how many users actually rate and how the circumsance of that request
    /// may have caused the user to do it.
    /// </summary>
    public static void PopUp_Rate_Event(AnalyticsPopUpRateButtonEvent pEvent, RatingManager.RatingTrigger pTrigger, RatingManager.RatingState pState) {
        Dictionary<string, string> param = new Dictionary<string, string>();

        // Calculate session time too.
        float time = Util_SafeDeltaTime(sessionTimeStart);
        param.Add(PARAM_TIME, Math.Round(time).ToString());
        param.Add(PARAM_STATE, POPUP_RATE_STATE_NAMES[(int)pState]);
        param.Add(PARAM_CONDITION, POPUP_RATE_TRIGGER_NAMES[(int)pTrigger]);
        param.Add(PARAM_NAME, Level_MakeName(levelID, levelType));
        param.Add(PARAM_TYPE, LEVEL_TYPE_NAMES[(int)levelType]);
        param.Add(PARAM_SESSION_LAUNCHCOUNT, Managers.Profile.Analytics_LaunchCount().ToString());

        LogEvent(LABEL_POPUP_RATE + LABEL_DELIMETER + POPUP_RATE_BUTTONEVENT_NAMES[(int)pEvent], param);
    }


    public static void LevelPackEvent_Set(string pPackName) {
        Dictionary<string, string> param = new Dictionary<string, string>();

        float time = Util_SafeDeltaTime(sessionTimeStart);
        param.Add(PARAM_TIME, Math.Round(time).ToString());

        LogEvent(LABEL_LEVELPACKEVENT_OPEN + LABEL_DELIMETER + pPackName, param);
    }

    public static void LevelPackEvent_Scan() {
        Dictionary<string, string> param = new Dictionary<string, string>();

        // Logged at most once per session. Session_Start clears the flag.
        if (!levelPackScanned) {
            float time = Util_SafeDeltaTime(sessionTimeStart);
            param.Add(PARAM_TIME, Math.Round(time).ToString());

            LogEvent(LABEL_LEVELPACKEVENT_SCAN, param);

            levelPackScanned = true;
        }
    }

    public static void LevelPackEvent_Unlock(string pPackName) {
        Dictionary<string, string> param = new Dictionary<string, string>();

        float time = Util_SafeDeltaTime(sessionTimeStart);
        param.Add(PARAM_TIME, Math.Round(time).ToString());
        param.Add(PARAM_TOTALSTARS, Managers.Profile.GetTotalStarsEarned().ToString());
        param.Add(PARAM_TOTALMEDALS, Managers.Profile.GetTotalMedalsEarned().ToString());
        param.Add(PARAM_SESSION_LAUNCHCOUNT, Managers.Profile.Analytics_LaunchCount().ToString());

        LogEvent(LABEL_LEVELPACKEVENT_UNLOCK + LABEL_DELIMETER + pPackName, param);
    }

    public static void LevelPackEvent_Finish(ShiftPack pLevelPack) {
        Dictionary<string, string> param = new Dictionary<string, string>();

        param.Add(PARAM_TOTALSTARS, Managers.Profile.GetTotalStarsEarned().ToString());
        param.Add(PARAM_TOTALMEDALS, Managers.Profile.GetTotalMedalsEarned().ToString());
        param.Add(PARAM_STARS, pLevelPack.GetStarsEarned().ToString());
        param.Add(PARAM_MEDALS, pLevelPack.GetMedalsEarned().ToString());
        param.Add(PARAM_COMPLETE, pLevelPack.GetComplete().ToString());
        param.Add(PARAM_SESSION_LAUNCHCOUNT, Managers.Profile.Analytics_LaunchCount().ToString());

        // Pack ids start at 1 and LevelType values start at 0, so pack id 1 is reported as "00
        // STD".
        LogEvent(LABEL_LEVELPACKEVENT_FINISHED + LABEL_DELIMETER + Level_MakePackName((LevelType)(pLevelPack.id-1)), param);
    }

    static float Util_SafeDeltaTime(DateTime oTime) {
        // Clamped to zero, so a clock set backwards gives 0 instead of a negative time.
        return Mathf.Max(((float)(DateTime.Now.Subtract(oTime).TotalSeconds)), 0);
    }

    public static void Test_FlurryBufferOverflow() {
        testTickCount++;
        // Every 21st call queues five large test events.
        if (testTickCount > 20) {
            testTickCount = 0;
            testFlurryLogCount++;
            Util.Log("Log event: " + testFlurryLogCount);
            Test_LogEvent_ComplexParam();
            Test_LogEvent_ComplexParam();
            Test_LogEvent_ComplexParam();
            Test_LogEvent_ComplexParam();
            Test_LogEvent_ComplexParam();
        }
    }


    static void Test_LogEvent_SingleParam() {
        Dictionary<string, string> param = new Dictionary<string, string>();

        param.Add("ParamString16", "0123456789ABCDEF");

        LogEvent(LABEL_TEST, param);
    }

    static void Test_LogEvent_ComplexParam() {
        Dictionary<string, string> param = new Dictionary<string, string>();

        param.Add("ParamString0", "0123456789ABCDEF0123456789ABCDEF0123456789ABCDEF0123456789ABCDEF0123456789ABCDEF");
        param.Add("ParamString1", "0123456789ABCDEF0123456789ABCDEF0123456789ABCDEF0123456789ABCDEF0123456789ABCDEF");
        param.Add("ParamString2", "0123456789ABCDEF0123456789ABCDEF0123456789ABCDEF0123456789ABCDEF0123456789ABCDEF");
        param.Add("ParamString3", "0123456789ABCDEF0123456789ABCDEF0123456789ABCDEF0123456789ABCDEF0123456789ABCDEF");
        param.Add("ParamString4", "0123456789ABCDEF0123456789ABCDEF0123456789ABCDEF0123456789ABCDEF0123456789ABCDEF");
        param.Add("ParamString5", "0123456789ABCDEF0123456789ABCDEF0123456789ABCDEF0123456789ABCDEF0123456789ABCDEF");
        param.Add("ParamString6", "0123456789ABCDEF0123456789ABCDEF0123456789ABCDEF0123456789ABCDEF0123456789ABCDEF");
        param.Add("ParamString7", "0123456789ABCDEF0123456789ABCDEF0123456789ABCDEF0123456789ABCDEF0123456789ABCDEF");
        param.Add("ParamString8", "0123456789ABCDEF0123456789ABCDEF0123456789ABCDEF0123456789ABCDEF0123456789ABCDEF");
        param.Add("ParamString9", "0123456789ABCDEF0123456789ABCDEF0123456789ABCDEF0123456789ABCDEF0123456789ABCDEF");

        LogEvent(LABEL_TEST, param);
    }
    
    /// <summary>
    /// Record each distinct event name once, so the set of events can be reviewed later.
    /// </summary>
    static void Test_TallyLogEvents(string pName) {
        // Keeps one entry per distinct name. The list search is linear in the number of names
        // already stored.
        if (!testUniqueEvents.Contains(pName)) {
            testUniqueEvents.Add(pName);
        }
    }

    /// <summary>
    /// Test for quickly dumping a log to see if we can do analysis without using the flurry interface.
    /// </summary>
    static void Test_TallyLogEvents_Flush() {
        // Sorting groups the names by label prefix in the dump.
        testUniqueEvents.Sort();
        string tallyText = string.Join("\n", testUniqueEvents.ToArray());
        // Overwrites any earlier dump at the same path under Application.dataPath.
        File.WriteAllText(Application.dataPath + "/AnalyticsDump.txt", tallyText);
    }

    /// <summary>
    /// Event for the resign active delegate messaging filtered through the game manager.  It basically calls Session_Stop with the suspend
    /// flag. Note this will get called prior to events like in-calls or SMS notifications, which means in certain instance our session stops and
    /// resumes versus the tuple associated with quitting and relaunching.
    /// </summary>
    public static void Event_App_Suspend() {
        // The Suspend state is set first so the level end and state exit events are queued while
        // the session is still running. Session_Stop then flushes them and ends the session.
        State_Set(AnalyticsState.Suspend);
        Session_Stop(AnalyticsSessionEndType.Suspend);
    }

    /// <summary>
    /// Call when application resumes, this unlike suspend only gets called when a determined quit has occured.
    /// </summary>
    public static void Event_App_Resume() {
        // The session must be restarted before State_Set, or the state enter event would be queued
        // with no Flurry session open.
        Session_Start();
        // Because suspending set statePrevious to the screen shown before the suspend, this
        // returns tracking to that screen and logs its exit from Suspend.
        State_Set(statePrevious);
        // Timers are reset only when the player returns into a level. On other screens the level
        // fields keep their old values.
        if(state == AnalyticsState.Level) {
            Level_Resume();
        }
    }

    /// <summary>
    /// Event for the applicaiton quiting prematurely.
    /// </summary>
    public static void Event_App_Quit() {
        State_Set(AnalyticsState.Quit);
        Session_Stop(AnalyticsSessionEndType.Quit);
    }
}
