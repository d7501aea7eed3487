/*
 * Builds a pack of shifts from a text asset and answers unlock and progress questions about it.
 * The constructor parses the file, unlocks the first shift and the pack when they have no
 * requirements, then records which rows of four shifts are locked by medals, stars, IAP or lite.
 * Unlock state is read from and written to Managers.Profile by id, and the build variant can
 * override it for the pack. currentShiftIndex starts at -1, and LoadNextShift advances it while
 * switching the game state.
 */
using System.Collections.Generic;
using UnityEngine;

using System;

[Serializable]
public class ShiftPack
{
	
	public string packName;
	public string packDescription;
	public int id;
	
	public int starsToUnlock;
	public int medalsToUnlock;
	public int couponsToUnlock;
	
	public bool iapOnly;
	public bool iapUnlock;
	public bool lite;
	
	/// <summary>
	/// Index of the shift being played; parsing leaves it at -1, so GetShiftData throws until it is
	/// set to a valid index.
	/// </summary>
	public int currentShiftIndex;
	public List<ShiftData> shifts;
    public GameObject packArtPrefab;
    public GameObject packIconPrefab;
    public GameObject packTypePrefab;
    public string unlockMessage;
    public string[] rowUnlockMessages;

    public GameObject shiftSelectStagePrefab;
	public Color shiftSelectStageColor;
    public GameObject[] shiftSelectGroceryPrefabs;
	
	public int[] rowLockedMedals;		// how many medals are required to unlock each row
	public int[] rowLockedStars;		// how many stars are required to unlock each row
	public bool[] rowLockedIAP;			// record which rows are locked as IAP
	public bool[] rowLockedLite;		// record which rows are locked as lite

	public ShiftPack(TextAsset shiftList)
	{
		// Four rows are tracked. DetectLockedRows fills these arrays, so they must exist before it
		// runs, and rows it finds unlocked keep the zero or false set here.
		rowLockedMedals = new int[4];
		rowLockedStars = new int[4];
		rowLockedIAP = new bool[4];
		rowLockedLite = new bool[4];
		for(int i = 0; i < 4; i++)
		{
			rowLockedMedals[i] = 0;
			rowLockedStars[i] = 0;
			rowLockedIAP[i] = false;
			rowLockedLite[i] = false;
		}
		
		// The list has to exist before parsing adds shifts to it.
		shifts = new List<ShiftData>();
		ParseShiftList(shiftList);
		
		// The file must define at least one shift. Only medals and stars are checked here, so a
		// first shift needing only coupons still starts unlocked.
		if(shifts[0].medalsToUnlock == 0 && shifts[0].starsToUnlock == 0)
		{
			shifts[0].SetUnlocked(true);
		}

		// The pack-level values come from properties before the first shift header. With none
		// given both are 0, and the pack is unlocked in the profile on every construction.
		if(medalsToUnlock <= 0 && starsToUnlock <= 0) { SetUnlocked(true); }
		
		// Runs after the first-shift unlock, so that shift already counts as unlocked when rows
		// are checked.
		DetectLockedRows();
	}

	/// <summary>
	/// -1 means not yet found; the index getter fills it on first success.
	/// </summary>
	private int _index = -1;
	
	public int index
	{
		get {
			// The search compares references against Managers.Game.shiftPacks and caches the first
			// match. When this pack is not in that array the result stays -1 and the search
			// repeats on each read.
			if(_index <= -1)
			{
				for(int i = 0; i < Managers.Game.shiftPacks.Length; i++)
				{
					if(Managers.Game.shiftPacks[i] == this)
					{
						_index = i;
						break;
					}
				}
			}
			return _index;
		}
	}
	
	public bool IsUnlocked()
	{
		// In GameUnlock builds, an iapOnly pack is locked until the game unlock is bought, and an
		// iapUnlock pack opens once it is. In Lite builds a pack without the lite flag is always
		// locked. Every other case falls through to the profile.
		if(BuildSettings.BuildVariant == HVBuildVariant.GameUnlock)
		{
			if(!MoneyManager.GameUnlock_IsUnlocked() && iapOnly) { return false; }
			else if(MoneyManager.GameUnlock_IsUnlocked() && iapUnlock) { return true; }
		}
		else if(BuildSettings.BuildVariant == HVBuildVariant.Lite)
		{
			if(!lite) { return false; }
		}

		return Managers.Profile.IsPackUnlocked(id);
	}
	
	public void SetUnlocked(bool shouldUnlock)
	{
        // Only the profile flag changes, so IsUnlocked can still report locked when the build
        // variant overrides it.
        Managers.Profile.UnlockPack(id, shouldUnlock);
	}
	
	// Get total number of stars earned by the player by completing this pack
	public int GetStarsEarned()
	{
		int returnValue = 0;
		
		for(int i = 0; i < shifts.Count; i++)
		{
			returnValue += shifts[i].starsEarned;
		}
		
		return returnValue;
	}

	public int GetMedalsEarned()
	{
		int returnValue = 0;
		
		// Silver and gold are counted separately, giving 0 to 2 per shift.
		for(int i = 0; i < shifts.Count; i++)
		{
			if(shifts[i].earnedSilverMedal)
			{
				returnValue += 1;
			}
			if(shifts[i].earnedGoldMedal)
			{
				returnValue += 1;
			}
		}
		
		return returnValue;
	}
	
	// Get the percentage of shifts the player has completed in the pack
	public float GetFinished()
	{
		int shiftsCompleted = 0;
		for(int i = 0; i < shifts.Count; i++)
		{
			if(shifts[i].starsEarned > 0)
			{
				shiftsCompleted += 1;
			}
		}
		// A shift counts once it has any stars, e.g. 3 of 12 shifts gives 0.25. With no shifts
		// this is 0/0, which is NaN for floats.
		return (float)shiftsCompleted/(float)shifts.Count;
	}
	
	public float GetComplete()
	{
		int currentStars = 0;
		int totalStars = 0;
		for(int i = 0; i < shifts.Count; i++)
		{
			// Each shift is worth 5 points: its stars plus up to 2 medal points, where gold only
			// adds when silver is also earned. E.g. 3 stars with silver and gold give 5 of 5; 3
			// stars with gold alone give 3.
			currentStars += shifts[i].starsEarned + (shifts[i].earnedSilverMedal ? (shifts[i].earnedGoldMedal ? 2 : 1) : 0);
			totalStars += 5;
		}
		return (float)currentStars/(float)totalStars;
	}
	
	public int GetCompletionPercent()
	{
		// Unlike GetComplete, a gold medal counts here even without silver, so the two can differ.
		// E.g. 12 shifts with 30 stars and 8 medals give 38 of 60 = 63.33, truncated to 63.
		int stars = GetStarsEarned() + GetMedalsEarned();
		int totalStars = shifts.Count * 5;
		float percent = (float)stars/(float)totalStars * 100f;
		return (int)percent;
	}
	
	public void LoadNextShift()
	{
		// The loading popup is shown on every path, before the state change.
		PopupManager.PopUp_Show_Loading(null);
		// A locked next shift sends the player back to shift selection without moving
		// currentShiftIndex.
		if((currentShiftIndex + 1) < shifts.Count && !shifts[currentShiftIndex + 1].IsUnlocked())
		{
			Managers.Game.SetState(GameState.SHIFT_SELECT);
			return;
		}
		currentShiftIndex += 1;
		// Past the last shift (e.g. index 15 becoming 16 in a 16-shift pack), the player returns
		// to shift selection, or to pack selection for a single-shift pack, and the index is left
		// out of range.
		if(currentShiftIndex >= shifts.Count)
		{
			if(shifts.Count > 1)
			{
				Managers.Game.SetState(GameState.SHIFT_SELECT);
			}
			else 
			{
				Managers.Game.SetState(GameState.PACK_SELECT);
			}
		}
		else {
			Managers.Game.SetState(GameState.GAMEPLAY);
		}
	}

	public bool IsShiftUnlocked(int index)
	{
		// Indexes past the end give false; a negative index is not checked and throws.
		if(index >= shifts.Count) { return false; }
		return shifts[index].IsUnlocked();
	}

	public bool IsNextShiftUnlocked()
	{
		if(currentShiftIndex + 1 >= shifts.Count) { return false; }
		return shifts[currentShiftIndex + 1].IsUnlocked();
	}

	public bool AttemptUnlockNextShift()
	{
		// The next shift is unlocked only when it has no medal, star or coupon requirement. The
		// result is true when it is or becomes unlocked, and currentShiftIndex does not move.
		if(currentShiftIndex + 1 >= shifts.Count) { return false; }
		ShiftData nextShift = shifts[currentShiftIndex + 1];
		if(nextShift.IsUnlocked()) { return true; }
		if(nextShift.medalsToUnlock > 0 || nextShift.starsToUnlock > 0 || nextShift.couponsToUnlock > 0)
		{
			return false;
		}
		nextShift.SetUnlocked(true);
		return true;
	}
	
	// Trial mode
	public bool CompletedTrialLevels()
	{
		// Packs with id 1, 2 and 3 need their first 8, 4 and 4 shifts completed; any other id
		// needs none and returns true. The pack must hold at least that many shifts.
		int requiredLevels = 0;
		switch(id)
		{
			case 1:
				requiredLevels = 8; 
				break;
			case 2:
				requiredLevels = 4; 
				break;
			case 3:
				requiredLevels = 4; 
				break;
		}
		
		for(int i = 0; i < requiredLevels; i++)
		{
			if(!shifts[i].HasCompleted()) { return false; }
		}
		
		return true;
	}

	public enum LockState
	{
		Unlocked,
		GameUnlock,
		Lite,
		Stars,
		Medals
	}
	
	public ShiftData GetShiftData()
	{
		return shifts[currentShiftIndex];
	}

	public int GetShiftIndex(ShiftData shift)
	{
		// Returns -1 when the shift is not in this pack.
		return shifts.IndexOf(shift);
	}
	
	private void DetectLockedRows()
	{
		// Shifts are laid out in up to four rows of four, so only the first 16 are checked.
		// indexTo clamps a short last row: with 10 shifts, row 2 covers 8-9 and row 3 is skipped.
		for(int row = 0; row < 4; row++)
		{
			int indexFrom = row * 4;
			int indexTo = Mathf.Min(indexFrom + 4, shifts.Count);
			
			if(indexFrom < shifts.Count)
			{
				// check medals
				int expectedMedals = shifts[indexFrom].medalsToUnlock;
				// A row is medal-locked only when its first shift needs medals and every shift in
				// it is still locked and needs the same count. E.g. shifts 4-7 all needing 6
				// medals set rowLockedMedals[1] to 6; otherwise the entry stays 0.
				if(expectedMedals > 0)
				{
					bool rowLocked = true;
					for(int i = indexFrom; i < indexTo; i++)
					{
						if(shifts[i].IsUnlocked()) { rowLocked = false; }
						if(shifts[i].medalsToUnlock != expectedMedals) { rowLocked = false; }
					}
					
					if(rowLocked)
					{
						rowLockedMedals[row] = expectedMedals;
					}
				}
				
				// check stars
				int expectedStars = shifts[indexFrom].starsToUnlock;
				// Stars follow the same rule as medals.
				if(expectedStars > 0)
				{
					bool rowLocked = true;
					for(int i = indexFrom; i < indexTo; i++)
					{
						if(shifts[i].IsUnlocked()) { rowLocked = false; }
						if(shifts[i].starsToUnlock != expectedStars) { rowLocked = false; }
					}
					
					if(rowLocked)
					{
						rowLockedStars[row] = expectedStars;
					}
				}
				
                if (BuildSettings.BuildVariant == HVBuildVariant.GameUnlock)
                {
                    // check lock from iap
                    bool locked = true;
                    // locked takes each shift's iapOnly in turn, and the loop stops at the first
                    // false, so a row is IAP-locked only when all its shifts are iapOnly.
                    for (int i = indexFrom; i < indexTo; i++)
                    {
                        locked = shifts[i].iapOnly;
                        if (!locked) break;
                    }
                    rowLockedIAP[row] = locked;
                }
				if(BuildSettings.BuildVariant == HVBuildVariant.Lite)
				{
					// check lock from lite (does not have section)
					bool locked = true;
					// A row is lite-locked only when none of its shifts has the lite flag.
					for(int i = indexFrom; i < indexTo; i++)
					{
						locked = !shifts[i].lite;
						if(!locked) { break; }
					}
					rowLockedLite[row] = locked;
				}
			}
		}
	}

    // SHIFT PACK FILE FORMAT
    //
    // line 1: pack name
    // line 2: pack description
    //
    // pack properties (before the first shift):
    // id=
    // iapOnly=
    // iapUnlock=
    // lite=
    // starsToUnlock=
    // starsToUnlockIAP=
    // medalsToUnlock=
    // medalsToUnlockIAP=
    // couponsToUnlock=
    //
    // [ sceneFilename ]
    // name=
    // desc=
    // iapOnly=
    // iapUnlock=
    // lite=
    // starsToUnlock=
    // starsToUnlockIAP=
    // medalsToUnlock=
    // medalsToUnlockIAP=
    // couponsToUnlock=

    void ParseShiftList(TextAsset shiftList)
    {
        // Splits on '\n' and strips '\r', so files with either line ending load. The first two
        // lines are always the pack name and description, so the file needs at least two lines.
        string[] lines = shiftList.text.Split('\n');
        packName = lines[0].Replace("\r", string.Empty);
        packDescription = lines[1].Replace("\r", string.Empty);

        // While null, properties apply to the pack; after a bracket line they apply to that shift.
        // name and desc write to the shift without a null check, so they are only valid after a
        // header.
        ShiftData curShift = null;

        // parse properties
        for (int i = 2; i < lines.Length; i++)
        {
            // add shifts
            if (lines[i].Contains("[") && lines[i].Contains("]"))
            {
                curShift = new ShiftData();
                shifts.Add(curShift);
                // The scene name is the text between the first '[' and the first ']', untrimmed,
                // e.g. "[abc]" gives "abc".
                curShift.sceneFilename = lines[i].Substring(lines[i].IndexOf('[') + 1, (lines[i].IndexOf(']') - lines[i].IndexOf('[') - 1));
                curShift.shiftPack = this;
                // The profile load runs right after the header, before the shift's properties are
                // read, so only sceneFilename and shiftPack are set at that point.
                Managers.Profile.LoadShiftData(curShift);
            }
            // parse properties
            else if (lines[i].Contains("="))
            {
                string[] info = lines[i].Split('=');
                // Lines with more than one '=' split into more parts and are skipped without a
                // message. Keys are lowercased but not trimmed, so "id =" falls to the default
                // case.
                if (info.Length == 2)
                {
                    info[1] = info[1].Replace("\r", string.Empty);		// this line fixes reading files saved using windows. it cuts out the occasional \r character at the end of a property.
                    switch (info[0].ToLower())
                    {
                        case ("name"):
                            {
                                curShift.name = info[1];
                                break;
                            }
                        case ("desc"):
                            {
                                curShift.description = info[1];
                                break;
                            }
                        case ("id"):
                            {
                                // int.Parse throws on a bad value, unlike the TryParse calls
                                // elsewhere. id always sets the pack id, even after a shift
                                // header.
                                id = int.Parse(info[1]);
                                break;
                            }
                        case ("iaponly"):
                            {
                                if (curShift == null)
                                {
                                    // bool.TryParse sets false on an unreadable value, so a typo
                                    // clears the flag rather than leaving it.
                                    bool.TryParse(info[1].Trim(), out this.iapOnly);
                                }
                                else
                                {
                                    bool.TryParse(info[1].Trim(), out curShift.iapOnly);
                                }
                                break;
                            }
                        case ("iapunlock"):
                            {
                                if (curShift == null)
                                {
                                    bool.TryParse(info[1].Trim(), out this.iapUnlock);
                                }
                                else
                                {
                                    bool.TryParse(info[1].Trim(), out curShift.iapUnlock);
                                }
                                break;
                            }
                        case ("lite"):
                            {
                                if (curShift == null)
                                {
                                    bool.TryParse(info[1].Trim(), out this.lite);
                                }
                                else
                                {
                                    bool.TryParse(info[1].Trim(), out curShift.lite);
                                }
                                break;
                            }
                        case ("starstounlock"):
                            {
                                int starsToUnlock;
                                if (curShift == null)
                                {
                                    int.TryParse(info[1].Trim(), out starsToUnlock);
                                    // Only a zero value is replaced, so the first non-zero setting
                                    // wins. In GameUnlock and Lite builds starsToUnlockIAP
                                    // replaces the value outright, so it wins in either order:
                                    // starsToUnlock=10 then starsToUnlockIAP=5 gives 5, and the
                                    // reverse order also gives 5.
                                    if (this.starsToUnlock == 0)
                                    {
                                        this.starsToUnlock = starsToUnlock;
                                    }
                                }
                                else
                                {
                                    int.TryParse(info[1].Trim(), out starsToUnlock);
                                    if (curShift.starsToUnlock == 0)
                                    {
                                        curShift.starsToUnlock = starsToUnlock;
                                    }
                                }
                                break;
                            }
                        case ("starstounlockiap"):
                            {
                                // In other builds the IAP variants are ignored.
                                if (BuildSettings.BuildVariant == HVBuildVariant.GameUnlock || BuildSettings.BuildVariant == HVBuildVariant.Lite)
                                {
                                    if (curShift == null)
                                    {
                                        int starsToUnlock;
                                        int.TryParse(info[1].Trim(), out starsToUnlock);
                                        this.starsToUnlock = starsToUnlock;
                                    }
                                    else
                                    {
                                        int starsToUnlock;
                                        int.TryParse(info[1].Trim(), out starsToUnlock);
                                        curShift.starsToUnlock = starsToUnlock;
                                    }
                                }
                                break;
                            }
                        case ("medalstounlock"):
                            {
                                int medalsToUnlock;
                                if (curShift == null)
                                {
                                    int.TryParse(info[1].Trim(), out medalsToUnlock);
                                    // Medals use the same first-non-zero rule as stars, with the
                                    // IAP value overriding in GameUnlock and Lite builds.
                                    if (this.medalsToUnlock == 0)
                                    {
                                        this.medalsToUnlock = medalsToUnlock;
                                    }
                                }
                                else
                                {
                                    int.TryParse(info[1].Trim(), out medalsToUnlock);
                                    if (curShift.medalsToUnlock == 0)
                                    {
                                        curShift.medalsToUnlock = medalsToUnlock;
                                    }
                                }
                                break;
                            }
                        case ("medalstounlockiap"):
                            {
                                if (BuildSettings.BuildVariant == HVBuildVariant.GameUnlock || BuildSettings.BuildVariant == HVBuildVariant.Lite)
                                {
                                    if (curShift == null)
                                    {
                                        int medalsToUnlock;
                                        int.TryParse(info[1].Trim(), out medalsToUnlock);
                                        this.medalsToUnlock = medalsToUnlock;
                                    }
                                    else
                                    {
                                        int medalsToUnlock;
                                        int.TryParse(info[1].Trim(), out medalsToUnlock);
                                        curShift.medalsToUnlock = medalsToUnlock;
                                    }
                                }
                                break;
                            }
                        case ("couponstounlock"):
                            {
                                // Coupons always overwrite, so the last line in the section wins.
                                if (curShift == null)
                                {
                                    int couponsToUnlock;
                                    int.TryParse(info[1].Trim(), out couponsToUnlock);
                                    this.couponsToUnlock = couponsToUnlock;
                                }
                                else
                                {
                                    int couponsToUnlock;
                                    int.TryParse(info[1].Trim(), out couponsToUnlock);
                                    curShift.couponsToUnlock = couponsToUnlock;
                                }
                                break;
                            }
                        default:
                            {
                                // Unknown keys are logged as errors and parsing continues.
                                Debug.LogError("Unknown property in shift list: " + info[0]);
                                break;
                            }
                    }
                }
            }
        }

        currentShiftIndex = -1;
    }
}
