/*
 * Static access point for the global settings components. Setup loads the BAG_GlobalSettings and
 * BAG_DebugSettings resources and caches their components. Each accessor calls
 * Managers.CreateManagers while its cache is still null, then returns the cache.
 */
using UnityEngine;

public class Settings : MonoBehaviour
{
	// Global Settings
	static private BAG_AudioSettings audioSettings = null;
	static public BAG_AudioSettings Audio
	{
		get {
			if (audioSettings == null) Managers.CreateManagers();
			return audioSettings;
		}
	}
	static private BAG_GameplaySettings gameplaySettings = null;
	static public BAG_GameplaySettings Gameplay
	{
		get {
			if (gameplaySettings == null) Managers.CreateManagers();
			return gameplaySettings;
		}
	}
	static private BAG_GUISettings guiSettings = null;
	static public BAG_GUISettings Gui
	{
		get {
			if (guiSettings == null) Managers.CreateManagers();
			return guiSettings;
		}
	}

	static private BAG_DebugSettings debugSettings = null;
	static public BAG_DebugSettings Debug
	{
		get {
			if (debugSettings == null) Managers.CreateManagers();
			return debugSettings;
		}
	}

	/// <summary>
	/// If a resource is missing, Resources.Load returns null, and the GetComponent call after it
	/// throws.
	/// </summary>
	public void Setup()
	{
		GameObject globalSettings = Resources.Load("BAG_GlobalSettings", typeof(GameObject)) as GameObject;
		audioSettings = globalSettings.GetComponent<BAG_AudioSettings>();
		gameplaySettings = globalSettings.GetComponent<BAG_GameplaySettings>();
		guiSettings = globalSettings.GetComponent<BAG_GUISettings>();

		GameObject debugSettings = Resources.Load("BAG_DebugSettings", typeof(GameObject)) as GameObject;
		Settings.debugSettings = debugSettings.GetComponent<BAG_DebugSettings>();

		DontDestroyOnLoad(gameObject);
	}

}
