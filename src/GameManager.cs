/*
 * Runs the game's screen state machine and holds the shift pack data. SetState records the
 * previous state, turns input off and starts one transition coroutine. Each coroutine loads the
 * frontend scene when needed, runs Exit on the screen being left and Enter on the new one, then
 * fires the one-shot transition callback. The gameplay transition instead fades to black through
 * Managers.Gui, may show an interstitial advert, loads the current shift's scene and fades back
 * in. The pack data is read from a Resources prefab at Start and used to find the current shift
 * and to unlock packs and shifts by star and medal counts.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameManager : MonoBehaviour
{
    #region public variables
    public GameState prevState;
    public GameState gameState;
    public bool inputActive
    {
        get { return _inputActive; }
        set { _inputActive = value;}
    }
    /// <summary>
    /// The callback receives the state that was just left.
    /// </summary>
    public delegate void StateTransitionCallback(GameState fromState);

    public BAG_BaseMode currentShift = null;
    public bool restartedShift = false;
    public ShiftPack currentShiftPack;
    public ShiftPack[] shiftPacks;
    public bool gamePaused = false;
    public StateTransitionCallback __stateTransitionEnded;

    public UIPanelBase loadingPanel;
    #endregion

    #region private variables
    private bool _inputActive = false;
    #endregion

    #region Unity methods
    void Start()
    {
        // Pack data is loaded before any state is entered. The scene name picks the first state:
        // the frontend scene opens the main menu, a level scene goes to gameplay, and the startup
        // scene gets no state here.
        LoadShiftPackData();
        if (Application.loadedLevelName == "BAG_Frontend")
            SetState(GameState.MAIN_MENU);
        else if (Application.loadedLevelName != "BAG_Startup")
            SetState(GameState.GAMEPLAY);
    }

    void OnDisable()
    {
        Destroy(currentShift);
        currentShift = null;
    }
    #endregion

    #region state machine
    public void SetState(GameState newState)
    {
        SetState(newState, false);
    }

    public void SetState(GameState newState, bool forceLevelReload)
    {
        // Input is switched off at the start of every transition, and nothing in this class
        // switches it back on.
        inputActive = false;

        // Example: SetState(CREDITS) called while in MAIN_MENU leaves prevState = MAIN_MENU, so
        // DoCredits runs the main menu's Exit before the credits' Enter.
        prevState = gameState;
        gameState = newState;

        switch (newState)
        {
            case GameState.MAIN_MENU:
                StartCoroutine(DoMainMenu(prevState, forceLevelReload));
                break;
            case GameState.CREDITS:
                StartCoroutine(DoCredits(prevState, forceLevelReload));
                break;
            case GameState.PACK_SELECT:
                StartCoroutine(DoPackSelect(prevState, forceLevelReload)); 
                break;
            case GameState.SHIFT_SELECT:
                StartCoroutine(DoShiftSelect(prevState, forceLevelReload));
                break;
            case GameState.GAMEPLAY:
                StartCoroutine(DoGameplay(prevState, forceLevelReload));
                break;
            // Any other state is only recorded: no coroutine runs and the transition callback does
            // not fire.
            default:
                break;
        }
    }
    #endregion

    #region gameState transition functions
    public IEnumerator DoMainMenu(GameState fromState, bool forceLevelReload)
    {
        if(Application.loadedLevelName != "BAG_Frontend" || forceLevelReload) //only load the level if we need to (if not from main menu, or if explicitly told to)
            yield return StartCoroutine(DoLoadFrontend());

        // Coming from GAME_INIT means the game has just started, so the menu intro plays once before
        // the looping theme.
        if (fromState == GameState.GAME_INIT)
        {
            ResourceManager.frontendBundle.Load();
            AudioClip introTrack = (AudioClip)ResourceManager.frontendBundle.RetrieveAsset("BAG_Music_Menus_MainTheme_Intro");
            AudioClip[] loopingTracks = { (AudioClip)ResourceManager.frontendBundle.RetrieveAsset("BAG_Music_Menus_MainTheme_AllMldy_01") };
            Managers.Audio.PlayMusicSequence("menu.startup", introTrack, loopingTracks, true, 0, false);
        }

        if (fromState == GameState.PACK_SELECT)
        {
            BAG_PackSelect packSelectScript = FindObjectOfType(typeof(BAG_PackSelect)) as BAG_PackSelect;
            yield return StartCoroutine(packSelectScript.Exit(GameState.MAIN_MENU));
        }

        // FindObjectOfType needs the screen's script to exist in the loaded scene. The callback
        // fires only after its Enter coroutine has finished.
        BAG_MainMenu mainMenuScript = FindObjectOfType(typeof(BAG_MainMenu)) as BAG_MainMenu;
        yield return StartCoroutine(mainMenuScript.Enter(fromState));

        FireTransitionEnded(fromState);
    }
    
    public IEnumerator DoCredits(GameState fromState, bool forceLevelReload)
    {
        if(Application.loadedLevelName != "BAG_Frontend" || forceLevelReload) //only load the level if we need to (if not from main menu, or if explicitly told to)
            yield return StartCoroutine(DoLoadFrontend());

        // Only a main menu exit is run here; arriving from any other state goes straight to Enter.
        if (fromState == GameState.MAIN_MENU)
        {
            BAG_MainMenu mainMenuScript = FindObjectOfType(typeof(BAG_MainMenu)) as BAG_MainMenu;
            yield return StartCoroutine(mainMenuScript.Exit(GameState.CREDITS));
        }

        BAG_Credits creditsScript = FindObjectOfType(typeof(BAG_Credits)) as BAG_Credits;
        yield return StartCoroutine(creditsScript.Enter(fromState));

        FireTransitionEnded(fromState);
    }
    
    public IEnumerator DoPackSelect(GameState fromState, bool forceLevelReload)
    {
        if(Application.loadedLevelName != "BAG_Frontend" || forceLevelReload) //only load the level if we need to (if not from main menu, or if explicitly told to)
            yield return StartCoroutine(DoLoadFrontend());
        if (fromState == GameState.MAIN_MENU)
        {
            BAG_MainMenu mainMenuScript = FindObjectOfType(typeof(BAG_MainMenu)) as BAG_MainMenu;
            yield return StartCoroutine(mainMenuScript.Exit(GameState.PACK_SELECT));
        }
        else if (fromState == GameState.SHIFT_SELECT)
        {
            BAG_ShiftSelect shiftSelectScript = FindObjectOfType(typeof(BAG_ShiftSelect)) as BAG_ShiftSelect;
            yield return StartCoroutine(shiftSelectScript.Exit(GameState.PACK_SELECT));
        }

        BAG_PackSelect packSelectScript = FindObjectOfType(typeof(BAG_PackSelect)) as BAG_PackSelect;
        yield return StartCoroutine(packSelectScript.Enter(fromState));

        FireTransitionEnded(fromState);
    }
    
    public IEnumerator DoShiftSelect(GameState fromState, bool forceLevelReload)
    {
        if(Application.loadedLevelName != "BAG_Frontend" || forceLevelReload) //only load the level if we need to (if not from main menu, or if explicitly told to)
            yield return StartCoroutine(DoLoadFrontend());

        if (fromState == GameState.PACK_SELECT)
        {
            BAG_PackSelect packSelectScript = FindObjectOfType(typeof(BAG_PackSelect)) as BAG_PackSelect;
            yield return StartCoroutine(packSelectScript.Exit(GameState.SHIFT_SELECT));
        }
        else if (fromState == GameState.SHIFT_SELECT)
        {
            // Moving from SHIFT_SELECT to itself exits and then re-enters the same screen.
            BAG_ShiftSelect shiftSelectRef = FindObjectOfType(typeof(BAG_ShiftSelect)) as BAG_ShiftSelect;
            yield return StartCoroutine(shiftSelectRef.Exit(GameState.SHIFT_SELECT));
        }
        else if (fromState == GameState.GAMEPLAY)
        {
            // Coming back from a level restarts the looping menu theme with no intro.
            AudioClip[] loopingTracks = { (AudioClip)ResourceManager.frontendBundle.RetrieveAsset("BAG_Music_Menus_MainTheme_AllMldy_01") };
            Managers.Audio.PlayMusicSequence("menu.gameplay", null, loopingTracks, true, 1f, true);
        }

        BAG_ShiftSelect shiftSelectScript = FindObjectOfType(typeof(BAG_ShiftSelect)) as BAG_ShiftSelect;
        yield return StartCoroutine(shiftSelectScript.Enter(fromState));

        FireTransitionEnded(fromState);
    }
    
    public IEnumerator DoGameplay(GameState fromState, bool forceLevelReload)
    {
        float fadeOutTime = 0.5f;
        // A restart (GAMEPLAY to GAMEPLAY) and the very first load keep the current music playing.
        if (fromState != GameState.GAME_INIT && fromState != GameState.GAMEPLAY)
            Managers.Audio.StopMusic(fadeOutTime);

        if (fromState == GameState.SHIFT_SELECT)
        {
            BAG_ShiftSelect shiftSelectScript = FindObjectOfType(typeof(BAG_ShiftSelect)) as BAG_ShiftSelect;
            yield return StartCoroutine(shiftSelectScript.Exit(GameState.GAMEPLAY));
        }
        else if (fromState == GameState.PACK_SELECT)
        {
            BAG_PackSelect packSelectScript = FindObjectOfType(typeof(BAG_PackSelect)) as BAG_PackSelect;
            yield return StartCoroutine(packSelectScript.Exit(GameState.GAMEPLAY));
        }
        else if (fromState == GameState.GAMEPLAY)
        {
            // A restart fades to black and waits the 0.5 s here. Leaving a select screen relies on
            // that screen's Exit instead.
            yield return StartCoroutine(Managers.Gui.FadeOut(fadeOutTime, Color.black));
        }

        // Snaps to full black whichever path led here, so the scene swap below is hidden.
        Managers.Gui.SetFadeOverlay(Color.black);

        // This reads the field, which equals fromState unless another SetState ran during the
        // waits above.
        if (prevState != GameState.GAME_INIT) //if this is the first time loading a level, don't actually swap anything; just load the first scene
        {
            // With no current pack, the scene already loaded is simply loaded again.
            if (currentShiftPack != null)
            {
                if (currentShiftPack.shifts.Count == 1) //if this pack has exactly one level, always advert between the menu and the level
                    currentShiftPack.currentShiftIndex = 0;

                // currentShiftIndex must be a valid index into the pack's shifts list.
                string newLevelFilename = currentShiftPack.shifts[currentShiftPack.currentShiftIndex].sceneFilename;
                //only show an interstitial between a transition from menu to gameplay OR if there is ever a level change (so restart mid-level doesn't show interstitials)
                if (Application.loadedLevelName != newLevelFilename) //if we are transitioning between specific menu and level
                {
                    // Example: restarting shift 2 of a three-shift pack keeps the same scene name
                    // and a count of 3, so no advert shows. Replaying a one-shift pack's only
                    // level shows one every time.
                    yield return StartCoroutine(AdvertManager.Interstitial_Show_Coroutine());
                }
                else if (currentShiftPack.shifts.Count == 1) //if there is only one level in this pack, show an advert between "frontend / level" / replay of level
                {
                    yield return StartCoroutine(AdvertManager.Interstitial_Show_Coroutine());
                }

                Application.LoadLevel(newLevelFilename);
            }
            else
                Application.LoadLevel(Application.loadedLevelName);
        }

        // Waits out the load, then fades in over 0.8 s and waits for that fade before firing the
        // callback. On the first load nothing was loaded here, so this just uncovers the opening
        // scene.
        while (Application.isLoadingLevel)
            yield return null;

        yield return StartCoroutine(Managers.Gui.FadeIn(0.8f));

        FireTransitionEnded(fromState);
    }

    public IEnumerator DoLoadFrontend()
    {
        float fadeOutTime = 0.5f;
        Managers.Audio.StopMusic(fadeOutTime);
        yield return StartCoroutine(Managers.Gui.FadeOut(fadeOutTime, Color.black));
        Managers.Gui.SetFadeOverlay(Color.black);

        if (Application.loadedLevelName != "BAG_Startup")
        {
            yield return StartCoroutine(AdvertManager.Interstitial_Show_Coroutine());
        }

        //swap to the frontend resources
        ResourceManager.Swap(new ResourceBundle[] { ResourceManager.frontendBundle });
        yield return null;
        Application.LoadLevel("BAG_Frontend");
        while (Application.isLoadingLevel)
            yield return null;

        // The fade-in is started but not waited for, so the caller's Exit and Enter run while the
        // screen is still uncovering.
        StartCoroutine(Managers.Gui.FadeIn(0.5f));

        // Every pass through here restarts the menu loop. DoShiftSelect starts it again straight
        // after when coming from gameplay.
        AudioClip[] loopingTracks = { (AudioClip)ResourceManager.frontendBundle.RetrieveAsset("BAG_Music_Menus_MainTheme_AllMldy_01") };
        Managers.Audio.PlayMusicSequence("menu.gameplay", null, loopingTracks, true, 1f, true);
    }
    #endregion

    #region state transition events
    /// <summary>
    /// The callback is one-shot; it is cleared before firing, so callers must register again for
    /// each transition, and may do so from inside the callback.
    /// </summary>
    void FireTransitionEnded(GameState fromState)
    {
        if (__stateTransitionEnded != null)
        {
            StateTransitionCallback callback = __stateTransitionEnded;
            __stateTransitionEnded = null;
            callback(fromState);
        }
    }
    #endregion

    #region pack / shift selection
    public void LoadShift(int shiftIndex)
    {
        // currentShiftPack must be set. The index is not range-checked here; DoGameplay uses it to
        // pick the scene.
        currentShiftPack.currentShiftIndex = shiftIndex;
        SetState(GameState.GAMEPLAY);
    }

    public void ResetLevel()
    {
        // The flag is never cleared in this class. The reload goes through the GAMEPLAY
        // transition, which from GAMEPLAY fades out and keeps the music.
        restartedShift = true;
        SetState(GameState.GAMEPLAY);
    }
    #endregion

    #region pause
    public void PauseGame()
    {
        // A time scale of 0 stops scaled time, but GUIManager's overlays keep fading because they
        // time themselves on the wall clock. The event's boolean carries the new paused state.
        Time.timeScale = 0f;
        gamePaused = true;
        Managers.Events.FireEvent(new EventBase(EventKind.EventGamePaused, true));
    }

    public void UnpauseGame()
    {
        Time.timeScale = 1f;
        gamePaused = false;
        Managers.Events.FireEvent(new EventBase(EventKind.EventGamePaused, false));
    }
    #endregion

    #region data load toolkit
    public void LoadShiftPackData()
    {
        // Each call builds a fresh array of new ShiftPack objects. currentShiftPack is not updated
        // and may still point at a pack from an earlier array.
        GameObject shiftPackData = Resources.Load("BAG_ShiftPacks", typeof(GameObject)) as GameObject;
        BAG_PackSelectDataProvider packSelectData = shiftPackData.GetComponent<BAG_PackSelectDataProvider>();

        shiftPacks = new ShiftPack[packSelectData.shiftPacks.Length];
        for (int i = 0; i < packSelectData.shiftPacks.Length; i++)
        {
            // Each pack is built from its text file, then the art, message and stage fields are
            // copied from the provider entry, with rowGroceryPrefabs stored as
            // shiftSelectGroceryPrefabs.
            shiftPacks[i] = new ShiftPack(packSelectData.shiftPacks[i].packTextFile);
            shiftPacks[i].packArtPrefab = packSelectData.shiftPacks[i].packArtPrefab;
            shiftPacks[i].packIconPrefab = packSelectData.shiftPacks[i].packIconPrefab;
            shiftPacks[i].packTypePrefab = packSelectData.shiftPacks[i].packTypePrefab;
            shiftPacks[i].unlockMessage = packSelectData.shiftPacks[i].unlockMessage;
            shiftPacks[i].rowUnlockMessages = packSelectData.shiftPacks[i].rowUnlockMessages;
            shiftPacks[i].shiftSelectGroceryPrefabs = packSelectData.shiftPacks[i].rowGroceryPrefabs;
            shiftPacks[i].shiftSelectStagePrefab = packSelectData.shiftPacks[i].shiftSelectStagePrefab;
            shiftPacks[i].shiftSelectStageColor = packSelectData.shiftPacks[i].shiftSelectStageColor;
        }
    }

    public ShiftData FindShiftData()
    {
        // With a current pack set, the answer comes from that pack alone and the loaded scene is
        // not checked.
        if (currentShiftPack != null)
            return currentShiftPack.GetShiftData();
        else
        { 
            // Otherwise every pack is searched for a shift whose scene file is the loaded scene,
            // and the first match becomes the current pack and index. Example: if the loaded scene
            // is the third shift of some pack, that pack becomes current with index 2.
            if (shiftPacks == null || shiftPacks.Length <= 0)
                LoadShiftPackData();

            foreach (ShiftPack sp in shiftPacks)
            {
                for (int i = 0; i < sp.shifts.Count; i++)
                {
                    if (sp.shifts[i].sceneFilename == Application.loadedLevelName)
                    {
                        currentShiftPack = sp;
                        currentShiftPack.currentShiftIndex = i;
                        return sp.shifts[i];
                    }
                }
            }
        }
        // With no match, currentShiftPack stays null and a fresh, empty ShiftData is returned
        // rather than null.
        return new ShiftData(); // return empty shift data
    } 

    //Call whenever a level has been completed off of cracked. Will unlock the most qualified level.
    public List<ShiftPack> UnlockQualifiedPacks(int currentStars, int currentMedals)
    {
        // Every locked pack that meets a threshold is unlocked in the same call. The returned list
        // holds just those packs and is empty when none qualify.
        List<ShiftPack> unlockedPacks = new List<ShiftPack>();

        for (int i = 0; i < shiftPacks.Length; i++)
        {
            if (!shiftPacks[i].IsUnlocked())
            {
                // The medal threshold is tried first, and a threshold of 0 disables that route.
                // Example: medalsToUnlock 0 and starsToUnlock 30 with 32 stars unlocks the pack by
                // stars.
                if (shiftPacks[i].medalsToUnlock > 0 && currentMedals >= shiftPacks[i].medalsToUnlock)
                {
                    shiftPacks[i].SetUnlocked(true);
                    unlockedPacks.Add(shiftPacks[i]);
                }
                else if (shiftPacks[i].starsToUnlock > 0 && currentStars >= shiftPacks[i].starsToUnlock)
                {
                    shiftPacks[i].SetUnlocked(true);
                    unlockedPacks.Add(shiftPacks[i]);
                }
            }
        }

        for (int i = 0; i < unlockedPacks.Count; i++)
        {
            // One analytics unlock event is sent per newly unlocked pack, after all unlocks are
            // done.
            AnalyticsManager.LevelPackEvent_Unlock(unlockedPacks[i].packName);
        }

        return unlockedPacks;
    }

    //Call whenever a level has been completed off of cracked, or when levels are played in such a way that medals unlock them. Will unlock ALL qualified levels. 
    public List<ShiftData> UnlockQualifiedLevels(int currentStars, int currentMedals)
    {
        List<ShiftData> unlocks = new List<ShiftData>();

        // The same rules are applied to every shift in every pack, whether or not its pack is
        // unlocked. shiftPacks must already be loaded.
        for (int i = 0; i < shiftPacks.Length; i++)
        {
            for (int j = 0; j < shiftPacks[i].shifts.Count; j++)
            {
                ShiftData sd = shiftPacks[i].shifts[j];
                if (!sd.IsUnlocked())
                {
                    if (sd.medalsToUnlock > 0 && currentMedals >= sd.medalsToUnlock)
                    {
                        sd.SetUnlocked(true);
                        unlocks.Add(sd);
                    }
                    else if (sd.starsToUnlock > 0 && currentStars >= sd.starsToUnlock)
                    {
                        sd.SetUnlocked(true);
                        unlocks.Add(sd);
                    }
                }
            }
        }

        return unlocks;
    }
    #endregion
}
