using UnityEngine;

/*
 * ShiftData
 * Structure of data for a shift in the game
*/
public class ShiftData
{
	public ShiftPack shiftPack;

	public string name;
	public string description;
	public string sceneFilename;
	
	// required stars and medals for unlocking this level...
	public int starsToUnlock;
	public int medalsToUnlock;
	public int couponsToUnlock;

	// whether this level is only unlockable through iap (for full games or ios/android offer wall)
	public bool iapOnly;
	
	// whether this level is unlocked by the in-app game unlock purchase
	public bool iapUnlock;
	
	public bool lite; // whether or not it should show up in the lite version of the game
	
	// Player profile data of stars earned, medals earned, high score, etc...
	public int starsEarned = 0;
	public bool earnedSilverMedal = false;
	public bool earnedGoldMedal = false;
	public int highScore = 0;
	public int successfulPlaythroughs = 0;
	public int failedPlaythroughs = 0;
	
	public ShiftData() {
		name = "Untitled";
		description = "Undefined Level";
		// Defaults to the scene that was loaded when the object was created.
		sceneFilename = Application.loadedLevelName;
	}
	
	public int index {
		get {
			// Returns -1 when the shift is not in a pack.
			if (shiftPack != null)
				return shiftPack.GetShiftIndex(this);
			else
				return -1;
		}
	}
	
    public bool IsUnlocked()
    {
		// If we are the game unlock version, check to see if we have unlocked the game with iap once...
		if (BuildSettings.BuildVariant == HVBuildVariant.GameUnlock)
		{
			// For GameUnlock builds, a purchase-only level stays locked before purchase and an
			// iapUnlock level opens right after purchase; anything else falls through to the
			// profile check.
			if ((MoneyManager.GameUnlock_IsUnlocked() == false) && (iapOnly == true))
			{
				return false;
			}
			else if (MoneyManager.GameUnlock_IsUnlocked() && iapUnlock)
			{
				return true;
			}
		}

		// Lite version only unlock specific levels... whether or not we unlocked them...
        if (BuildSettings.BuildVariant == HVBuildVariant.Lite)
        {
            // Lite builds lock every non-lite level, whatever the profile records.
            if (!lite)
            {
                return false;
            }
        }

        return Managers.Profile.IsShiftUnlocked(GetShiftId());
    }
    
    public void SetUnlocked(bool isUnlocked)
    {
		Managers.Profile.UnlockShift(GetShiftId(), isUnlocked);
    }
	
	public bool HasCompleted()
	{
		return successfulPlaythroughs > 0;
	}
	
	public void SaveData()
	{
		Managers.Profile.SaveShiftData(this);
	}
		
	public void GetData()
	{
		Managers.Profile.LoadShiftData(this);
	}
	
	public string GetShiftId()
	{
		if (shiftPack != null) {
			// The ID is the pack id and the index, e.g. "pack1-3", so reordering shifts in a pack
			// changes which saved progress they map to.
			return shiftPack.id + "-" + shiftPack.GetShiftIndex(this);
		}
		
		return null;
	}
	
	/**
	 * Gets Medals associated with a specific level
	 */
	public int GetMedals()
	{
		// Returns 0 for no medal, 1 for silver only, 2 for gold only and 3 for both.
		int retMedalValue = 0;
		
		if (earnedSilverMedal && !earnedGoldMedal)
		{
			retMedalValue = 1;
		}
		else if (!earnedSilverMedal && earnedGoldMedal)
		{
			retMedalValue = 2;
		}
		else if (earnedSilverMedal && earnedGoldMedal)
		{
			retMedalValue = 3;
		}
		
		return retMedalValue;
	}
	
	public ShiftData Copy() {
		// iapOnly, iapUnlock and lite are left at their defaults in the copy.
		ShiftData level = new ShiftData();
		level.shiftPack = shiftPack;
		level.name = name;
		level.description = description;
		level.sceneFilename = sceneFilename;
		level.starsToUnlock = starsToUnlock;
		level.medalsToUnlock = medalsToUnlock;
		level.couponsToUnlock = couponsToUnlock;
		level.starsEarned = starsEarned;
		level.earnedSilverMedal = earnedSilverMedal;
		level.earnedGoldMedal = earnedGoldMedal;
		level.highScore = highScore;
		level.successfulPlaythroughs = successfulPlaythroughs;
		level.failedPlaythroughs = failedPlaythroughs;
		return level;
	}
}
