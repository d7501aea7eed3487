using UnityEngine;
using System.Xml.Serialization;

/// <summary>
/// Save Utility
/// </summary>
public class SaveUtil
{
    public SaveUtil()
    {

    }

	/// <summary>
	/// Off Android this is persistentDataPath, the same value as GetExternalDataPath, so both merge
	/// inputs read the same location.
	/// </summary>
	public static string GetInternalDataPath()
	{
		string path = Application.persistentDataPath;
		if( Application.platform == RuntimePlatform.Android )
			path = GetAndroidLocalPath(); 	//Always get the local path to the internal storage folder
		return path;
	}

	public static string GetExternalDataPath()
	{
		string path = Application.persistentDataPath;
		if( Application.platform == RuntimePlatform.Android )
			path = GetAndroidExternalPath(); 	//Get the public storage folder

		return path;
	}

	// Merges the external save data with the internal save data, internal storage takes priority
	public static DataFile MergeInternalExternalSaveData(string saveFileName)
	{
		string internalPath = GetInternalDataPath();
		string externalPath = GetExternalDataPath();
		DataFile data1 = new DataFile(internalPath + "/" + saveFileName + ".txt");
		DataFile data2 = new DataFile(externalPath + saveFileName + ".txt");
		Util.Log ("Searching for data file at " + data1.filePath);
		Util.Log("Searching for data file at " + data2.filePath);	
		// The internal file is both the target and the first source, so the merge rewrites it in
		// memory. Per shift, each key is read from both files before saveTo is written, which
		// keeps this in-place use sound.
		return MergeDataFiles (data1, data1, data2);
	}

	// Merges the backup save data with the regular save data, takes priority higher progress
	public static DataFile MergeBackupSaveData(string saveFileName)
	{
		string internalPath = GetInternalDataPath();
		DataFile originalSaveData = new DataFile(internalPath + "/" + saveFileName + ".txt");
		DataFile backupSaveData = new DataFile(internalPath + "/" + saveFileName + "_backup.txt" );
		// Same in-place pattern with the backup as the second source. This result is what the
		// profile then uses.
		return MergeDataFiles( originalSaveData, originalSaveData, backupSaveData );
	}

	// Returns a new datafile, merged based on a couple files given
	// Incorporates unlock priority (a pack/shift that is unlocked overrides a still locked pack/shift)
	// Incorporates highest scores/medals attained
	public static DataFile MergeDataFiles(DataFile saveTo, DataFile dataFile1, DataFile dataFile2)
	{
		// The merged value is the larger of the two for scores, stars and playthrough counts, and
		// an OR for unlocks and medals. Counts take the maximum, not the sum, so merging never
		// double-counts plays.
		Util.Log ("Merging:\n" + dataFile1.filePath + "\n" + dataFile2.filePath);
		
		// Loop through all the game packs
		int numPacks = 6; // This is a constant, add packs here
		// Packs are keyed 1 to 6. Packs 1 to 3 have shifts 0 to 15 and later packs only shift 0.
		// Keys outside these ranges are never merged.
		for (int pack = 1; pack <= numPacks; pack++)
		{
			string packString = pack.ToString();
			
			bool unlock1 = dataFile1.GetBool(packString + BAG_Profile.unlocked, false);
			bool unlock2 = dataFile2.GetBool(packString + BAG_Profile.unlocked, false);
			
			// Only proceed with analyzing the shifts if one of the packs was unlocked.
			if (unlock1 || unlock2)
			{
				// Unlock the pack for the merged save.
				saveTo.SetBool(packString + BAG_Profile.unlocked, true);
				
				// Number of shifts, add more packs here if you need to (possibly by using a rank/shift array)
				int numRepeat = 16;
				if (pack > 3)
				{
					numRepeat = 1;
				}
				
				// In pack 1, once one shift is locked in both files, every later shift of that
				// pack is saved as locked with zeroed stats. For example, shifts 0 to 2 unlocked
				// and 3 locked leaves 4 to 15 locked even if unlocked in either file.
				bool usedBackup = false;
				// Loop through the shifts
				for (int shift = 0; shift < numRepeat; ++shift)
				{
					string shiftString = packString + "-" + shift.ToString();
					
					// Unlocked status
					bool shiftUnlock1 = dataFile1.GetBool(shiftString + BAG_Profile.unlocked, false);
					bool shiftUnlock2 = dataFile2.GetBool(shiftString + BAG_Profile.unlocked, false);
					
					int score = 0;
					int stars = 0;
					bool medal1 = false;
					bool medal2 = false;
					int successfulplaythroughs = 0;
					int failedplaythroughs = 0;
					
					// Only analyze the file if the shift was unlocked.
					if (shiftUnlock1 || shiftUnlock2)
					{
						if (pack == 1 && usedBackup)
						{
							saveTo.SetBool(shiftString + BAG_Profile.unlocked, false);
						}
						else
						{
							// Set the shift to unlocked status
							saveTo.SetBool(shiftString + BAG_Profile.unlocked, true);
							
							
							
							// Analysing highScore
							int shiftScore1 = dataFile1.GetInt(shiftString + BAG_Profile.highScore, 0);
							int shiftScore2 = dataFile2.GetInt(shiftString + BAG_Profile.highScore, 0);
							if (shiftScore1 > shiftScore2)
								score = shiftScore1;
							else
								score = shiftScore2;
							
							// Analysing number of stars
							int starCount1 = dataFile1.GetInt(shiftString + BAG_Profile.stars, 0);
							int starCount2 = dataFile2.GetInt(shiftString + BAG_Profile.stars, 0);
							if (starCount1 > starCount2)
								stars = starCount1;
							else
								stars = starCount2;
							
							// Analyzing medal1
							bool earnedMedal1_1 = dataFile1.GetBool(shiftString + BAG_Profile.medal1, false);
							bool earnedMedal1_2 = dataFile2.GetBool(shiftString + BAG_Profile.medal1, false);
							if (earnedMedal1_1 || earnedMedal1_2)
								medal1 = true;
							
							// Analyzing medal2
							bool earnedMedal2_1 = dataFile1.GetBool(shiftString + BAG_Profile.medal2, false);
							bool earnedMedal2_2 = dataFile2.GetBool(shiftString + BAG_Profile.medal2, false);
							if (earnedMedal2_1 || earnedMedal2_2)
								medal2 = true;
							
							// Analyzing successful Playthroughs
							int successesPlayed1 = dataFile1.GetInt(shiftString + BAG_Profile.successfulPlaythroughs, 0);
							int successesPlayed2 = dataFile2.GetInt(shiftString + BAG_Profile.successfulPlaythroughs, 0);
							if (successesPlayed1 > successesPlayed2)
								successfulplaythroughs = successesPlayed1;
							else
								successfulplaythroughs = successesPlayed2;
							
							// Analyzing failed Playthroughs
							int failsPlayed1 = dataFile1.GetInt(shiftString + BAG_Profile.failedPlaythroughs, 0);
							int failsPlayed2 = dataFile2.GetInt(shiftString + BAG_Profile.failedPlaythroughs, 0);
							if (failsPlayed1 > failsPlayed2)
								failedplaythroughs = failsPlayed1;
							else
								failedplaythroughs = failsPlayed2;
						}
					}
					else if (pack == 1 && !usedBackup)
					{
						usedBackup = true;
					}
					
					// Hand off the data to the saveTo
					saveTo.SetInt(shiftString + BAG_Profile.highScore, score);
					saveTo.SetInt(shiftString + BAG_Profile.stars, stars);
					saveTo.SetBool(shiftString + BAG_Profile.medal1, medal1);
					saveTo.SetBool(shiftString + BAG_Profile.medal2, medal2);
					saveTo.SetInt(shiftString + BAG_Profile.successfulPlaythroughs, successfulplaythroughs);
					saveTo.SetInt(shiftString + BAG_Profile.failedPlaythroughs, failedplaythroughs);
				}
			}
		}
		
		bool unlockfull1 = dataFile1.GetBool(BAG_Profile.IAP_GAMEUNLOCK_UNLOCKED, false);
		bool unlockfull2 = dataFile2.GetBool(BAG_Profile.IAP_GAMEUNLOCK_UNLOCKED, false);
		// The purchase flag can only be set by a merge, never cleared.
		if (unlockfull1 || unlockfull2)
		{
			saveTo.SetBool(BAG_Profile.IAP_GAMEUNLOCK_UNLOCKED, true);
		}
		
		return saveTo;
	}

	public static string GetAndroidLocalPath()
	{
		string data = string.Empty;
		// Instantiate the nativeLibrary class and ask for the activity.
		using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
		// The activity... call the function within it let's ask it nicely.
		using (AndroidJavaClass njc = new AndroidJavaClass("com.garsania.utils.Net"))
		{
			data = njc.CallStatic<string>("GetLocalPath", jo);
		}
		
		return data;
	}

	public static string GetAndroidExternalPath()
	{
		string data = string.Empty;
		// Instantiate the nativeLibrary class and ask for the activity.
		using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
		// The activity... call the function within it let's ask it nicely.
		using (AndroidJavaClass njc = new AndroidJavaClass("com.garsania.utils.Net"))
		{
			data = njc.CallStatic<string>("GetExternalPath", jo);
		}
		
		return data;
	}
}
