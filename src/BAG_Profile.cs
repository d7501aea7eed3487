using UnityEngine;

/// <summary>
/// Per-profile store over a single DataFile. The setters here only call DataFile setters. Save,
/// Erase, UnlockAll and the Android branch of the constructor are the only places that flush or
/// back up.
/// </summary>
public class BAG_Profile
{
	public enum CantProgressPopUpType
	{
		Medals,
		Stars,
	}

	/// <summary>
	/// Per-pack and per-shift keys are the id plus one of these suffixes, e.g. shift "2-5" +
	/// highScore gives "2-5_highScore". SaveUtil.MergeDataFiles builds the same keys, so renaming a
	/// suffix orphans values already saved.
	/// </summary>
	public const string unlocked = "_unlocked";                 // When a shift/level is unlocked
	public const string highScore = "_highScore";               // The highest score earned by the player on the shift/level
	public const string stars = "_stars";                       // The number of stars earned by the player on the shift/level
	public const string medal1 = "_medal1";                     // Whether the player has earned medal 1 for the shift/level
	public const string medal2 = "_medal2";                     // Whether the player has earned medal 2 for the shift/level
	public const string successfulPlaythroughs = "_successfulPlaythroughs"; 	// Number of successful playthroughs
	public const string failedPlaythroughs = "_failedPlaythroughs";           // Number of failed playthroughs

	/// <summary>
	/// Running totals that SaveShiftData bumps. GetTotalStarsEarned, GetTotalMedalsEarned and the
	/// leaderboard reports do not read them; they sum the packs instead.
	/// </summary>
	private const string starCount = "starCount";	                          // Total stars
	private const string medalCount = "medalCount";                           // Total medals
	private const string settingsAudio = "settingsAudio";                     // Volume
	private const string settingsLanguage = "settingsLanguage";               // Language
	private const string settingsGameCenterAttempts = "settingsGameCenterAttempts"; // Game center connect attempts
    private const string CANT_PROGRESS_TITLE = "Popup.CantProgress.Title";
    private const string CANT_PROGRESS_MESSAGE = "Popup.CantProgress.Message";
    private const string CANT_PROGRESS_CLOSE = "Popup.CantProgress.Button.Close";
    private const string CANT_PROGRESS_OK = "Popup.CantProgress.Button.Okay";

	private const string ANALYTICS_LAUNCHCOUNT = "analyticsLaunchCount";
	private const string ANALYTICS_TOTALTIME = "analyticsTotalTime";

	private const string RATING_STATE = "ratingState";
	private const string RATING_TIME = "ratingTime";
	private const string RATING_LAUNCHCOUNT = "ratingLaunchCount";
	private const string RATING_SHOWCOUNT = "ratingShowCount";
    private const string RATING_VERSION = "ratingVersion";
	private const string RATING_QUEUED = "ratingQueued";

	/// <summary>
	/// Public because SaveUtil.MergeDataFiles reads and writes it. The string itself is the save
	/// key, so changing it drops the purchase flag from existing saves.
	/// </summary>
	public const string IAP_GAMEUNLOCK_UNLOCKED = "iapu";
	private const string IAP_SAWTRIALPOPUP1 = "sawtrialpopup1";
	private const string IAP_SAWTRIALPOPUP2 = "sawtrialpopup2";
	private const string IAP_SAWTRIALPOPUP3 = "sawtrialpopup3";
	private const string IAP_POPUPTIMER = "iapPopupTimer";

	private const string LITE_SAWGAMECOMPLETEDPOPUP = "sawgamecompletedpopup";

	private DataFile saveData;

	/// <summary>
	/// Constructor
	/// </summary>
	public BAG_Profile(string profileName)
	{
		// On Android the profile is rebuilt from the internal, external and backup files before
		// first use. Other platforms open the internal file directly, with no merge or backup.
		if (Application.platform == RuntimePlatform.Android)
		{
			//	Merge external and internal save data
			DataFile mergedFile = SaveUtil.MergeInternalExternalSaveData(profileName);
			mergedFile.Flush(true);	//write it all to internal storage to overwrite all current save data
			
			//	Force a backup of the save data at start, so if its corrupted the game won't crash on startup
			saveData = SaveUtil.MergeBackupSaveData(profileName);
			saveData.SaveBackup();
		}
		else
		{
			string path = SaveUtil.GetInternalDataPath();
			saveData = new DataFile(path + "/" + profileName + ".txt");
		}
		
        Util.Log("Using save data at location: " + saveData.filePath);

        // Written on every construction. Erase reads it back so that wiping progress keeps the
        // profile name.
        saveData.SetString("name", profileName);
    }

    /// <summary>
    /// Saves data to persistent storage.
    /// dont flush here, want to keep the backup save file from being overwritten
    /// </summary>
    public void Save()
    {
        saveData.Flush(false);
    }

    /// <summary>
    /// Clears data from persistent storage.
    /// </summary>
    public void Erase()
    {
		// Everything except "name" is removed, then flushed straight away.
		string playerName = saveData.GetString("name");
        saveData.DeleteAll();
		saveData.SetString("name", playerName);
        Save();
    }

    /// <summary>
    /// Grabs the player's total number of stars earned in the game.
    /// </summary>
    /// <returns>Number of stars earned.</returns>
    public int GetTotalStarsEarned()
    {
        int total = 0;
        // Returns 0 when the packs are not set up yet.
        if (Managers.Game.shiftPacks != null)
            for (int i = 0; i < Managers.Game.shiftPacks.Length; i++)
                total += Managers.Game.shiftPacks[i].GetStarsEarned();

        return total;
    }

    /// <summary>
    /// Grabs the player's total number of medals earned in the game.
    /// </summary>
    /// <returns>Number of medals earned.</returns>
    public int GetTotalMedalsEarned()
    {
        int total = 0;
        if (Managers.Game.shiftPacks != null)
            for (int i = 0; i < Managers.Game.shiftPacks.Length; i++)
                total += Managers.Game.shiftPacks[i].GetMedalsEarned();

        return total;
    }

    // SAVE CODE //

    /// <summary>
    /// Checks whether the player has unlocked a particular pack.
    /// </summary>
    /// <param name="packId">Key for pack in the SAVE file.</param>
    /// <returns>True if the pack has been unlocked.</returns>
    public bool IsPackUnlocked(int packId)
    {
        return saveData.GetBool(packId + unlocked, false);
    }

    /// <summary>
    /// Tells the save utility to unlock or lock a pack.
    /// Doesn't immediately save to disk.
    /// </summary>
    /// <param name="packId"></param>
    /// <param name="isUnlocked"></param>
    public void UnlockPack(int packId, bool isUnlocked)
    {
        saveData.SetBool(packId + unlocked, isUnlocked);
    }


    // SHIFT SAVE //

    /// <summary>
    /// Checks whether the player has unlocked a particular shift.
    /// </summary>
    /// <param name="shiftId">Key for shift in the SAVE file.</param>
    /// <returns>True if the shift has been unlocked.</returns>
    public bool IsShiftUnlocked(string shiftId)
    {
        return saveData.GetBool(shiftId + unlocked, false);
    }

    /// <summary>
    /// Tells the save utility to unlock or lock a particular shift.
    /// Doesn't immediately save to disk.
    /// </summary>
    /// <param name="shiftId">Key for shift in the SAVE file.</param>
    /// <param name="isUnlocked">True to unlock the shift, false to lock it.</param>
    public void UnlockShift(string shiftId, bool isUnlocked)
    {
        saveData.SetBool(shiftId + unlocked, isUnlocked);
    }

    /// <summary>
    /// Adds the data from the shift to the save file.
    /// </summary>
    /// <param name="shift">The shift's data.</param>
    public void SaveShiftData(ShiftData shift)
    {
        string shiftId = shift.GetShiftId();

        // Score
        saveData.SetInt(shiftId + highScore, shift.highScore);

        // Star count
        int previousStars = saveData.GetInt(shiftId + stars, 0);
        // Only gains are recorded. Previous 2 and now 3 adds 1 to starCount and stores 3. Previous
        // 3 and now 1 changes nothing, so a worse replay never lowers stars.
        int starDiff = shift.starsEarned - previousStars;
        if (starDiff > 0)
        {
            int saveStars = saveData.GetInt(starCount);
            saveStars += starDiff;
            saveData.SetInt(starCount, saveStars);
            saveData.SetInt(shiftId + stars, shift.starsEarned);
        }

        // Medal count
        bool previousSilver = saveData.GetBool(shiftId + medal1);
        bool previousGold = saveData.GetBool(shiftId + medal2);
        int medalDiff = 0;
        // Each medal adds to medalCount once, the first time it is earned. A stored medal is never
        // cleared here.
        if (previousSilver == false && shift.earnedSilverMedal == true)
        {
            medalDiff++;
            saveData.SetBool(shiftId + medal1, true);
        }
        if (previousGold == false && shift.earnedGoldMedal == true)
        {
            medalDiff++;
            saveData.SetBool(shiftId + medal2, true);
        }

        if (medalDiff > 0)
        {
            int saveMedals = saveData.GetInt(medalCount);
            saveMedals += medalDiff;
            saveData.SetInt(medalCount, saveMedals);
        }

        // Report scores to all the leaderboards
        SocialGamingManager.Leaderboards_ReportScore_Stars(GetTotalStarsEarned());
        SocialGamingManager.Leaderboards_ReportScore_Medals(GetTotalMedalsEarned());

        // Playthrough counts are copied as given, not added to the stored values, so the caller
        // owns the running count.
        saveData.SetInt(shiftId + successfulPlaythroughs, shift.successfulPlaythroughs);
        saveData.SetInt(shiftId + failedPlaythroughs, shift.failedPlaythroughs);
    }

    /// <summary>
    /// Loads save data from the existing shift gameplay where possible.
    /// </summary>
    /// <param name="shift"></param>
    public void LoadShiftData(ShiftData shift)
    {
        string shiftId = shift.GetShiftId();
        shift.highScore = saveData.GetInt(shiftId + highScore, 0);
        shift.starsEarned = saveData.GetInt(shiftId + stars, 0);
        
        shift.earnedSilverMedal = saveData.GetBool(shiftId + medal1, false);
        shift.earnedGoldMedal = saveData.GetBool(shiftId + medal2, false);
        shift.successfulPlaythroughs = saveData.GetInt(shiftId + successfulPlaythroughs, 0);
        shift.failedPlaythroughs = saveData.GetInt(shiftId + failedPlaythroughs, 0);
    }

	// CANT PROGRESS POPUPS //
	public void PopUp_CantProgress(CantProgressPopUpType pType, int pCount)
	{
		string tResource = string.Empty;
		string tResult = string.Empty;
		GameObject tIconObject = GameObject.Instantiate( Resources.Load("Common/Icons/BAG_UI_Panel_Icon_Locked") ) as GameObject;

		tResource = ( pType == CantProgressPopUpType.Medals ) ? "StarIcon" : "MedalIcon";
		tIconObject.GetComponentInChildren<SpriteText>().Text = pCount.ToString();
        int currentCount = 0;
        if (pType == CantProgressPopUpType.Medals)
        {
            currentCount = GetTotalMedalsEarned();
        }
        else
        {
            currentCount = GetTotalStarsEarned();
        }
        // Shortfall shown to the player, e.g. pCount 30 with 24 earned gives 6. It is not clamped,
        // so an already-met requirement shows 0 or less.
        int diff = pCount - currentCount;
        tResult = LanguageManager.String_TryGetValue(CANT_PROGRESS_MESSAGE).Replace("<HOWMANY>", diff.ToString()).Replace("<WHAT>", (pType == CantProgressPopUpType.Medals) ? LanguageManager.String_TryGetValue("Popup.CantProgress.Medals"): LanguageManager.String_TryGetValue("Popup.CantProgress.Stars"));

		// Hides the direct child whose name matches tResource. Only immediate children are
		// searched.
		foreach (Transform tIcon in tIconObject.transform)
		{
			if (tIcon.name == tResource)
			{
				tIcon.GetComponent<PackedSprite>().Hide( true );
			}
		}

		PopupManager.PopUp_Show_Generic( LanguageManager.String_TryGetValue(CANT_PROGRESS_TITLE).Replace("<WHAT>", (pType == CantProgressPopUpType.Medals) ? LanguageManager.String_TryGetValue("Popup.CantProgress.Medals"): LanguageManager.String_TryGetValue("Popup.CantProgress.Stars")), tIconObject, Vector3.one, tResult, LanguageManager.String_TryGetValue(CANT_PROGRESS_OK), string.Empty,

		pPopup =>
        {
            // While the popup is open, the Android buttons are routed to its Continue.
            DeviceManager.Android_Buttons_Set(pPopup.Continue, null, pPopup.Continue);
        },
		null,
		
		pPopup => {
			// Fades the overlay out over 0.5 seconds and returns to pack selection.
			pPopup.StartCoroutine( Managers.Gui.HidePanelOverlay( 0.5f ) );
			Managers.Game.SetState( GameState.PACK_SELECT );
		},

        pPopup =>
        {
            // Hands the Android buttons back to the results panel, if a shift with one is showing.
            if (Managers.Game.currentShift != null && Managers.Game.currentShift.resultsPanel != null)
                Managers.Game.currentShift.resultsPanel.AndroidButtons_Set();
        });
	}

	public void UnlockAll()
	{
		foreach( var pack in Managers.Game.shiftPacks )
		{
			pack.SetUnlocked( true );

			for( int i = 0; i < pack.shifts.Count; i++ )
				pack.shifts[i].SetUnlocked( true );

			// rowLockedMedals is indexed by the length of rowLockedStars, so it must be at least
			// as long.
			for( int i = 0; i < pack.rowLockedStars.Length; i++ )
			{
				pack.rowLockedStars[i] = 0;
				pack.rowLockedMedals[i] = 0;
			}
		}

		Save();
	}

	public int GetUnlocked()
	{
		int count = 0;

		foreach( var pack in Managers.Game.shiftPacks )
		for( int i = 0; i < pack.shifts.Count; i++ )
		{
			ShiftData data = pack.shifts[i];
			count += data.IsUnlocked() ? 1 : 0;
		}

		return count;
	}

	public int GetCompleted()
	{
		int count = 0;

		foreach( var pack in Managers.Game.shiftPacks )
		for( int i = 0; i < pack.shifts.Count; i++ )
		{
			ShiftData data = pack.shifts[i];
			// A shift counts as completed after at least one successful playthrough; unlocked
			// alone is not enough.
			count += data.successfulPlaythroughs > 0 ? 1 : 0;
		}

		return count;
	}

	public void Settings_SetAudio( bool pAudioOn )
	{
		saveData.SetBool( settingsAudio, pAudioOn );
	}

	public bool Settings_GetAudio()
	{
		// Audio defaults to on until a value has been stored.
		bool result = true;
		if( saveData.HasKey( settingsAudio ) )
			result = saveData.GetBool( settingsAudio );

		return result;
	}

    public void Settings_SetLanguage(string language)
    {
        saveData.SetString(settingsLanguage, language);
    }

    public string Settings_GetLanguage()
    {
        // "None" is returned when no language has been chosen yet.
        return saveData.GetString(settingsLanguage, "None");
    }

    public void Settings_SetGameCenterAttempts( int attempts )
    {
        saveData.SetInt(settingsGameCenterAttempts, attempts);
    }

    public int Settings_GetGameCenterAttempts()
    {
        return saveData.GetInt(settingsGameCenterAttempts, 0);
    }

	/// <summary>
	/// Analytics stuff
	/// </summary>
	public void Analytics_SaveOnQuit(float pSessionTime)
	{
		// Launch count and total time both grow only when this runs, so a session that ends
		// without it is not counted.
		saveData.SetInt(ANALYTICS_LAUNCHCOUNT, Analytics_LaunchCount() + 1);
		saveData.SetFloat(ANALYTICS_TOTALTIME, Analytics_TotalTime() + pSessionTime);
	}

	public int Analytics_LaunchCount()
	{
		int result = 0;
		if( saveData.HasKey( ANALYTICS_LAUNCHCOUNT ) )
			result = saveData.GetInt( ANALYTICS_LAUNCHCOUNT );

		return result;
	}

	public float Analytics_TotalTime()
	{
		float result = 0.0f;
		if( saveData.HasKey( ANALYTICS_TOTALTIME ) )
			result = saveData.GetFloat( ANALYTICS_TOTALTIME );

		return result;
	}

	public RatingManager.RatingState Rating_State_Get()
	{
		// The state is stored as its int value. Reordering or inserting RatingState members
		// changes how existing saves read.
		RatingManager.RatingState result = RatingManager.RatingState.Virgin;
		if( saveData.HasKey( RATING_STATE ) )
			result = (RatingManager.RatingState) saveData.GetInt( RATING_STATE );

		return result;
	}

	public float Rating_Time_Get()
	{
		float result = 0.0f;
		if( saveData.HasKey( RATING_TIME ) )
			result = saveData.GetFloat( RATING_TIME );

		return result;
	}

	public bool Rating_Queue_Get()
	{
		bool result = false;
		if( saveData.HasKey( RATING_QUEUED ) )
			result = saveData.GetBool( RATING_QUEUED );

		return result;
	}

	public int Rating_LaunchCount_Get()
	{
		int result = 0;
		if( saveData.HasKey( RATING_LAUNCHCOUNT ) )
			result = saveData.GetInt( RATING_LAUNCHCOUNT );

		return result;
	}

	public int Rating_ShowCount_Get()
	{
		int result = 0;
		if( saveData.HasKey( RATING_SHOWCOUNT ) )
			result = saveData.GetInt( RATING_SHOWCOUNT );

		return result;
	}

    public string Ratings_Version_Get()
    {
        // With no stored version, the current build's version is returned, so a fresh profile
        // looks up to date.
        string result = Settings.Debug.versionNumber;
        if (saveData.HasKey(RATING_VERSION))
            result = saveData.GetString(RATING_VERSION);

        return result;
    }

	public void Rating_Set( float pLastTime, int pLaunchCount, int pShowCount )
	{
		saveData.SetFloat( RATING_TIME, pLastTime );
		saveData.SetInt( RATING_LAUNCHCOUNT, pLaunchCount);
		saveData.SetInt( RATING_SHOWCOUNT, pShowCount);
        saveData.SetString(RATING_VERSION, Settings.Debug.versionNumber);
		// Recording a rating prompt also clears any queued request.
		saveData.SetBool( RATING_QUEUED, false );
	}

	public void Rating_State_Set( RatingManager.RatingState pState )
	{
		saveData.SetInt( RATING_STATE, (int)pState );
	}

	public void Rating_Queue_Set( bool xQueue )
	{
		saveData.SetBool( RATING_QUEUED, xQueue );
	}

	public void Rating_ShowCount_Set( int pCount )
	{
		saveData.SetInt( RATING_SHOWCOUNT, pCount );
	}

	public bool IAP_GameUnlock_Unlocked_Get()
	{
		bool result = false;
		if( saveData.HasKey( IAP_GAMEUNLOCK_UNLOCKED ) )
			result = saveData.GetBool( IAP_GAMEUNLOCK_UNLOCKED );

		return result;
	}

	public void IAP_GameUnlock_Unlocked_Set( bool pValue )
	{
		saveData.SetBool( IAP_GAMEUNLOCK_UNLOCKED, pValue );
	}

	public void IAP_SawTrialPopup_Set(int index, bool sawIt)
	{
		// Only indices 1 to 3 map to keys. Other indices are ignored by the setter and read as
		// false.
		if (index == 1)
			saveData.SetBool(IAP_SAWTRIALPOPUP1, sawIt);
		else if (index == 2)
			saveData.SetBool(IAP_SAWTRIALPOPUP2, sawIt);
		else if (index == 3)
			saveData.SetBool(IAP_SAWTRIALPOPUP3, sawIt);
	}

	public bool IAP_SawTrialPopup_Get(int index)
	{
		if (index == 1)
			return saveData.GetBool(IAP_SAWTRIALPOPUP1, false);
		else if (index == 2)
			return saveData.GetBool(IAP_SAWTRIALPOPUP2, false);
		else if (index == 3)
			return saveData.GetBool(IAP_SAWTRIALPOPUP3, false);
		return false;
	}

	public float IAP_PopupTimer_Get()
	{
		// Defaults to 0 when never set.
		float time = saveData.GetFloat(IAP_POPUPTIMER, 0f);
		return time;
	}

	public void IAP_PopupTimer_Set(float time)
	{
		saveData.SetFloat(IAP_POPUPTIMER, time);
	}

	public void Lite_SawGameFinishedPopup_Set(bool sawIt)
	{
		saveData.SetBool(LITE_SAWGAMECOMPLETEDPOPUP, sawIt);
	}

	public bool Lite_SawGameFinishedPopup_Get()
	{
		return saveData.GetBool(LITE_SAWGAMECOMPLETEDPOPUP, false);
	}
    
}
