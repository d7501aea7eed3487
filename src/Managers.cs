using UnityEngine;

/// <summary>
/// Holds the one set of managers for the game. It survives scene loads and rebuilds itself when any
/// accessor finds a missing manager.
/// </summary>
public class Managers : MonoBehaviour
{
	#region Public Singletons
	
	public static Managers instance = null;
	
	#endregion

	#region Private Variables
	
	private static GameManager gameManager;
	private static BAG_Profile profile;
	private static AudioManager audioManager;
	private static EventManager eventManager;
	private static UIManager ezguiManager;
	private static GUIManager guiManager;
	private static BAG_GroceryDrag groceryDragManager;
	private static GroupingManager groupingManager; 
	private static AdManager iAdManager;
	private static MobclixManager mobclixManager;
	private static GameCenterManager gameCenterManager;
	private static MobclixAndroidManager mobclixAndroidManager;
	
	private static bool forceQuit = false;
	private static bool shuttingDown = false;

	public static bool triggerShutDown = false;
	
	private GameObject cameraGO;

	#endregion

	#region Public Properties

	public static GameManager Game
	{
		get
		{
			if (gameManager == null)
			{
				CreateManagers();
			}
			
			return gameManager;
		}
	}

	public static BAG_Profile Profile
	{
		get
		{
			if (profile == null)
			{
				CreateManagers();
			}
			
			return profile;
		}
	}

	public static AudioManager Audio
	{
		get
		{
			if (audioManager == null)
			{
				CreateManagers();
			}
			
			return audioManager;
		}
	}

	public static EventManager Events
	{
		get
		{
			if (eventManager == null)
			{
				CreateManagers();
			}
			
			return eventManager;
		}
	}

	public static UIManager EZGUI
	{
		get
		{
			if (ezguiManager == null)
			{
				CreateManagers();
			}
			
			return ezguiManager;
		}
	}

	public static GUIManager Gui
	{
		get
		{
			if (guiManager == null)
			{
				CreateManagers();
			}
			
			return guiManager;
		}
	}

	public static BAG_GroceryDrag GroceryDrag
	{
		get
		{
			if (groceryDragManager == null)
			{
				CreateManagers();
			}
			
			return groceryDragManager;
		}
	}

	public static GroupingManager Grouping
	{
		get
		{
			if (groupingManager == null)
			{
				CreateManagers();
			}
			
			return groupingManager;
		}
	}

	public static AdManager IAdManager
	{
		get
		{
			if (iAdManager == null)
			{
				CreateManagers();
			}
			
			return iAdManager;
		}
	}

	public static MobclixManager MobclixManager
	{
		get
		{
			if (mobclixManager == null)
			{
				CreateManagers();
			}
			
			return mobclixManager;
		}
	}

	public static GameCenterManager GameCenterManager
	{
		get
		{
			if (gameCenterManager == null)
			{
				CreateManagers();
			}
			
			return gameCenterManager;
		}
	}
	
	public static MobclixAndroidManager MobclixAndroidManager
	{
		get
		{
			if (mobclixAndroidManager == null)
			{
				CreateManagers();
			}
			
			return mobclixAndroidManager;
		}
	}

	#endregion

	#region Public Methods

	/// <summary>
	/// Does nothing during shutdown, so reading an accessor while quitting won't spawn new
	/// managers.
	/// </summary>
	public static void CreateManagers()
	{
		if (shuttingDown == false)
		{
		
			GameObject go = new GameObject("Managers");
			Managers manager = go.AddComponent<Managers>();
		
			// AddComponent runs Awake, which already does this setup. The second call returns at
			// once through the instance check.
			manager.ManagerSetup();
		}
	}

	#endregion

	#region MonoBehavior Handlers

	private void Awake()
	{
		ManagerSetup();
	}
	
	private void Start()
	{
		if (BuildSettings.BuildAdvertising != HVBuildAdvertising.None)
		{
			AdvertManager.Init();
		}
		
		if (BuildSettings.BuildVariant == HVBuildVariant.Lite)
		{
			AdvertManager.adHeight = LiteManager.LITE_BANNER_SIZE; 
		}
	}

	private void OnLevelWasLoaded (int level)
	{
		// If we are the second instance to become awake but not the singleton
		// object of the game then exit otherwise all of the cameras may be
		// deleted from the following code segment. Be sure to check GameManager
		// in the DontDestroyOnLoad group as this can be a concern as well.
		if (instance != this)
		{
			return;
		}
	
		// Find all of the game objects that are tagged as cameras, and destroy
		// any that are not the saved camera game object so that there is only
		// one camera present at any time. 
		GameObject[] cams = GameObject.FindGameObjectsWithTag("Cameras");
		
		// Walks backwards while destroying items found by the tag search.
		for (int i = cams.Length - 1; i >= 0; i--)
		{
			if (cams[i] != cameraGO)
			{
				Destroy(cams[i]);
			}
		}

		// save game data
		Profile.Save();
		
		MoneyManager.Event_LevelLoaded();
	}

	void OnApplicationPause(bool paused)
	{
		if (paused)
		{
			AnalyticsManager.Event_App_Suspend();
			WWWManager.Event_App_Suspend();
			AdvertManager.Event_App_Suspend();
			MoneyManager.Event_App_Suspend();
			PopupManager.Event_App_Suspend();
	
			Profile.Save();
		}
		else
		{
			WWWManager.Event_App_Resume();
			AnalyticsManager.Event_App_Resume();
			AdvertManager.Event_App_Resume();
			MoneyManager.Event_App_Resume();
		}
	}

	void OnApplicationQuit ()
	{
		// If force quit is true, then we do not want to run any necessary
		// clean up code for this singleton managers class. 
		if (forceQuit == false)
		{
			// Set first, so accessors used by the cleanup below don't make new managers.
			shuttingDown = true;

			MoneyManager.Event_App_Quit();
			AnalyticsManager.Event_App_Quit();
			AdvertManager.Dispose();
			SocialGamingManager.Dispose();
			SkyNetManager.Dispose();
			Profile.Save();
		}
	}
	
	void Update()
	{
		if (triggerShutDown)
		{
			Application.Quit();
		}
		else
		{
			DeviceManager.Update();
		}
	
		AnalyticsManager.Update();
		AdvertManager.Update();
		SocialGamingManager.Update();
		LanguageManager.Update();
	
		MoneyManager.Update();
	
		if (BuildSettings.BuildVariant == HVBuildVariant.Lite)
		{
			LiteManager.Update();
		}
	}

	#endregion

	#region Private Methods

	public void ManagerSetup()
	{
		if (instance == this)
		{
			return;
		}
			
			
		// A duplicate removes itself, so there is only ever one manager set.
		if (instance != null)
		{
			Destroy(this.gameObject);
		}
		else
		{
			// The singleton is assigned before the subsystems are built, so accessors used during
			// setup don't start a second setup.
			instance = this;

			// Init() before anything else (eg other gameObject Awake() functions where some depend on data loading)
			DataManager.Init();
			
			// Init() before anything else (will cause others to set their tracking status to false)
			AnalyticsManager.Init(); 
			
			// Setup resource manager before anyone else.
			ResourceManager.Init();
	
			// Setup the object that the common bundle will reside on.
			ResourceManager.commonBundle.Load();
			
			// Setup the settings object that acts as a container for all settings
			// of a specific type related to this game. 
			Settings settings = gameObject.AddComponent<Settings>();
	
			settings.Setup();
			 
			GameObject go = new GameObject("AudioManager");
			go.transform.parent = transform;
			audioManager = go.AddComponent<AudioManager>();

			// The event manager is a plain object, not a component, so it has no GameObject of its
			// own.
			eventManager = new EventManager();

			cameraGO = GameObject.FindGameObjectWithTag("Cameras");
			if(cameraGO == null)
			{
				// Uses an existing tagged camera when there is one. This saved camera is the one
				// scene loads keep.
				cameraGO = Instantiate(Settings.Gameplay.cameraPrefab) as GameObject;
			}
			
			GameObject tempGO = Instantiate(Settings.Gameplay.ezguiManagerPrefab) as GameObject;
			tempGO.name = "EZGUIManager";
			tempGO.transform.parent = transform;
			ezguiManager = tempGO.GetComponent<UIManager>();
			
			tempGO = Instantiate(Settings.Gameplay.guiManagerPrefab) as GameObject;
			tempGO.name = "GUIManager";
			tempGO.transform.parent = transform;
			guiManager = tempGO.GetComponent<GUIManager>();

			tempGO = Instantiate(Settings.Gameplay.dragManagerPrefab) as GameObject;
			tempGO.name = "DragManager";
			tempGO.transform.parent = transform;
			groceryDragManager = tempGO.GetComponent<BAG_GroceryDrag>();

			// The grouping manager's OnEnable uses the event manager during instantiation, so
			// events must already be set up here.
			tempGO = Instantiate(Settings.Gameplay.groupingManagerPrefab) as GameObject;
			tempGO.name = "GroupingManager";
			tempGO.transform.parent = transform;
			groupingManager = tempGO.GetComponent<GroupingManager>();
			
			go = new GameObject("GameManager");
			go.transform.parent = transform;
			gameManager = go.AddComponent<GameManager>();

			go = new GameObject("iAdManager");
			go.transform.parent = transform;
			iAdManager = go.AddComponent<AdManager>();
			
			go = new GameObject("MobclixIOSManager");
			go.transform.parent = transform;
			mobclixManager = go.AddComponent<MobclixManager>();

			go = new GameObject("MobclixAndroidManager");
			go.transform.parent = transform;
			mobclixAndroidManager = go.AddComponent<MobclixAndroidManager>();

			profile = new BAG_Profile("profile0");
	
			// The camera lives outside this hierarchy, so it must be kept across loads on its own.
			DontDestroyOnLoad(cameraGO);
			DontDestroyOnLoad(gameObject);
	
			// send the manager to the skynet singleton to allow sktweening via the MonoBehaviour
			// ExecuteTweening() method in the SkyNetManager singleton class. 
			SkyNetManager.Init(this);
			
			WWWManager.Init();
			SocialGamingManager.Init();
	
			MoneyManager.Init(this);
			
			// Setup to set the initial language settings for the game.
			LanguageManager.SetInitialLanguage();

			if (BuildSettings.BuildVariant == HVBuildVariant.Lite)
			{
				LiteManager.Init();
			}
		}
	}

	public static void ForceQuit ()
	{
		// Skips the cleanup in OnApplicationQuit.
		forceQuit = true;
		Application.Quit();
	}

	#endregion

}
