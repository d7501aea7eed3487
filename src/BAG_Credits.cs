/*
 * Drives the credits screen: Start caches its localized labels, registers with LanguageManager and
 * wires button delegates, then hides the erase, unlock and purchase tools outside debug builds and
 * hides the website and social buttons on one build target. Enter runs as a coroutine that brings
 * in frontend panel 1, sets the analytics state, maps the Android back button, lays out the
 * buttons against two scene slot objects and turns input on; Exit dismisses the panel. The back
 * button and the Android back key both end in GoTo_MainMenu. Debug builds also get Update key
 * shortcuts that copy the local profile0.txt to and from a server text file keyed by the device's
 * identifier.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Registered with LanguageManager in Text_Init and removed in OnDestroy; Refresh is what writes
/// the localized strings into the cached labels.
/// </summary>
public class BAG_Credits : MonoBehaviour, ILanguageRuntimeAsset 
{
	public UIButton			backButton;
	public UIButton			websiteButton;
	public UIButton			twitterButton;
	public UIButton			facebookButton;
	public SpriteText		versionNumberLabel;
	
	/// <summary>
	/// Debug tools: their delegates are attached only in debug builds, and Start disables and hides
	/// them in every other build.
	/// </summary>
	public UIButton			eraseButton;
	public UIButton			unlockButton;
	public UIButton			purchaseButton;
	/// <summary>
	/// Shows a confirmation message when one of the debug buttons is tapped.
	/// </summary>
	public SpriteText		resultText;
	
	public BAG_MainMenu		mainMenuScript;
	public UIPanelManager	frontendPanelManager;
	
	/// <summary>
	/// These label fields are looked up from child transforms in Text_Init and rewritten by each
	/// Refresh.
	/// </summary>
	private SpriteText 		textTitle;
	
	private SpriteText		textAlbert;
	private SpriteText		textAmos;
	private SpriteText		textCharley;
	private SpriteText		textClark;
	private SpriteText		textDavid;
	private SpriteText		textRoger;
	private SpriteText		textMusicAudio;
	private SpriteText		textKole;
	
	private int 			secretMenuCount = 0;
	private int 			secretSearchCount = 0;
	private int				secretTime = 0;
	private bool			secretActive = false;
	
	private Rect 			secretBoundsSave = new Rect(0, 0, 20, 20);
	private Rect 			secretBoundsLoad = new Rect(0, 0, 20, 20);
	
	#region unity_callbacks
	void Start () 
	{
		Text_Init();
		
		Buttons_Init();
		
		if(BuildSettings.BuildType != HVBuildType.Debug)
		{
			eraseButton.controlIsEnabled = false;
			eraseButton.Hide(true);
			
			unlockButton.controlIsEnabled = false;
			unlockButton.Hide(true);
			
			purchaseButton.controlIsEnabled = false;
			purchaseButton.Hide(true);
		}
		
		// On this target the website and social buttons are disabled and hidden; the social
		// buttons' child PackedSprite icons must be hidden separately as well.
		if(BuildSettings.BuildTarget == HVBuildTarget.Fuhu)
		{
			facebookButton.controlIsEnabled = false;
			facebookButton.Hide(true);
			facebookButton.GetComponentInChildren<PackedSprite>().Hide(true);
			
			twitterButton.controlIsEnabled = false;
			twitterButton.Hide(true);
			twitterButton.GetComponentInChildren<PackedSprite>().Hide(true);
			
			websiteButton.controlIsEnabled = false;
			websiteButton.Hide(true);
		}
	}
	
	void Update () 
	{	
		// swapping files for migrating old save data
		if(BuildSettings.BuildType == HVBuildType.Debug 
			&& Managers.Game.gameState == GameState.CREDITS)
		{
			// Menu or F15 reads the whole local profile0.txt and saves it on the server under the
			// device's unique identifier plus "_profile0".
			if(Input.GetKeyDown(KeyCode.Menu) || Input.GetKeyDown(KeyCode.F15))
			{	
				System.IO.StreamReader streamReader = null; 
				streamReader = new System.IO.StreamReader(SaveUtil.GetInternalDataPath() + "/profile0.txt");
				string s_content = streamReader .ReadToEnd(); 
				streamReader .Close();
			
				ServerUtils.TextFile_Save(SystemInfo.deviceUniqueIdentifier + "_profile0", s_content);
			}
			
			// F2 reverses that: the server copy overwrites profile0.txt (WriteLine adds a trailing
			// line break), the backup file is deleted and the app force-quits.
			if(Input.GetKeyDown(KeyCode.F2))
			{
				string s_content = ServerUtils.TextFile_Get(SystemInfo.deviceUniqueIdentifier + "_profile0");
				
				System.IO.StreamWriter streamWriter = System.IO.File.CreateText(SaveUtil.GetInternalDataPath () + "/profile0.txt");
				streamWriter.WriteLine(s_content);
				streamWriter.Close();

				
				System.IO.File.Delete(SaveUtil.GetInternalDataPath() + "/profile0_backup.txt");
				
				Managers.ForceQuit();
			}
		}
	}
	
	/// <summary>
	/// Coroutine that finishes after one yielded frame. The Android back callback flushes the
	/// registered buttons before returning to the main menu; the other two callbacks are null.
	/// </summary>
	public IEnumerator Enter(GameState fromState)
	{	
		frontendPanelManager.BringInImmediate(1);
		
		AnalyticsManager.State_Set(AnalyticsManager.AnalyticsState.Credits);
		
		DeviceManager.Android_Buttons_Set(delegate{
			DeviceManager.Android_Buttons_Flush();
			GoTo_MainMenu();
		}, null, null);
		
		// Layout is redone on each entry, reading the slot objects' current positions.
		PositionScreenElements();
		
		Managers.Game.inputActive = true;
		
		yield return null;
	}
	
	/// <summary>
	/// Dismisses the panel at once, then yields one frame.
	/// </summary>
	public IEnumerator Exit(GameState toState)
	{
		frontendPanelManager.DismissImmediate();
		yield return null;
	}
	#endregion
	
	void GoTo_MainMenu()
	{
		Managers.Game.SetState(GameState.MAIN_MENU);
	}
	
	/// <summary>
	/// Only x changes; y and z keep their local values, and the slot x, read as a world position,
	/// is written into localPosition. Example: a lower-right slot at x = 10 puts the website button
	/// at 10, twitter at 7.75, facebook at 5.45 and the version label at 11.
	/// </summary>
	void PositionScreenElements()
	{
		// find the screen slot positions and set the screen elements accordingly
		Vector3 lowerLeftPos 	= GameObject.Find("Bottom_Left_Slot1").transform.position;
		Vector3 lowerRightPos 	= GameObject.Find("Bottom_Right_Slot1").transform.position;
		
		Vector3 newPos;
		
		// left
		newPos = backButton.transform.localPosition;
		newPos.x = lowerLeftPos.x;
		backButton.transform.localPosition = newPos;
		
		// right
		newPos = websiteButton.transform.localPosition;
		newPos.x = lowerRightPos.x;
		websiteButton.transform.localPosition = newPos;
		
		newPos.x -= 2.25f;
		twitterButton.transform.localPosition = newPos;
		
		newPos.x -= 2.3f;
		facebookButton.transform.localPosition = newPos;
		
		// release version
		newPos = versionNumberLabel.transform.localPosition;
		newPos.x = lowerRightPos.x + 1;
		versionNumberLabel.transform.localPosition = newPos;
	}
		
	#region buttons_delegate
	/// <summary>
	/// Every button delegate here acts only on TAP; other pointer events pass through with no
	/// effect.
	/// </summary>
	public void BackButtonDelegate(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			Managers.Gui.PlayBackwardButtonPress();
			GoTo_MainMenu();
		}
	}
	
	public void WebsiteButtonDelegate(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{ 
			AnalyticsManager.ButtonEvent_Set(AnalyticsManager.AnalyticsButtonEvent.Website);
			WWWManager.GarsaNia_Show();
		}
	}
	
	public void FacebookButtonDelegate(ref POINTER_INFO ptr)
	{	
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			AnalyticsManager.ButtonEvent_Set(AnalyticsManager.AnalyticsButtonEvent.Facebook);
			WWWManager.Facebook_Show();
		}		
	}
	
	public void TwitterButtonDelegate(ref POINTER_INFO ptr)
	{	
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			AnalyticsManager.ButtonEvent_Set(AnalyticsManager.AnalyticsButtonEvent.Twitter);
			WWWManager.Twitter_Show();
		}		
	}
	
	public void EraseButtonDelegate(ref POINTER_INFO ptr)
	{	
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			// The message is set first; after the profile is erased, shift pack data is reloaded
			// through Managers.Game.
			resultText.Text = "All Data Erased!";
			
			Managers.Profile.Erase();
			Managers.Game.LoadShiftPackData();
		}
	}
	
	public void UnlockButtonDelegate(ref POINTER_INFO ptr)
	{	
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			resultText.Text = "Unlocked everything!";
			Managers.Profile.UnlockAll();
		}		
	}
	
	public void PurchaseButtonDelegate(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			resultText.Text = "Game purchased!";
			// Requests the game-unlock product through MoneyManager with a null callback.
			MoneyManager.Purchase(MoneyManager.Product.GameUnlock, null);
		}
	}
	
	#region languages
	void Text_Init()
	{
		// FindChild returns null for a missing path, so a renamed child makes the .gameObject
		// access throw.
		textTitle = transform.FindChild("0_CompanyLabel").gameObject.GetComponent<SpriteText>();
		
		textAlbert = transform.FindChild("3_GarsaNiaNames/1_Quentin").gameObject.GetComponent<SpriteText>();
		textAmos = transform.FindChild("3_GarsaNiaNames/2_Felix").gameObject.GetComponent<SpriteText>();
		textCharley = transform.FindChild("3_GarsaNiaNames/3_Hector").gameObject.GetComponent<SpriteText>();
		textClark = transform.FindChild("3_GarsaNiaNames/4_Ivo").gameObject.GetComponent<SpriteText>();
		textDavid = transform.FindChild("3_GarsaNiaNames/5_Lars").gameObject.GetComponent<SpriteText>();
		textRoger = transform.FindChild("3_GarsaNiaNames/6_Otto").gameObject.GetComponent<SpriteText>();
		
		// The music label is the 5_AudioNames object itself; the next label is one of its
		// children.
		textMusicAudio = transform.FindChild("5_AudioNames").gameObject.GetComponent<SpriteText>();
		textKole = transform.FindChild("5_AudioNames/1_Milo").gameObject.GetComponent<SpriteText>();
		// Registered with LanguageManager, then Refresh fills the labels once with the current
		// language.
		LanguageManager.Assets_Runtime_Add(this);
		
		Refresh();
	}
	
	public void Refresh()
	{
		// Each key fills the label passed by ref; keys and fields pair up as Text_Init found them.
		LanguageManager.String_SetSpriteText("Credits.StudioName", ref textTitle);
		
		LanguageManager.String_SetSpriteText("Credits.Quentin",ref textAlbert);
		LanguageManager.String_SetSpriteText("Credits.Felix",ref textAmos);
		LanguageManager.String_SetSpriteText("Credits.Hector",ref textCharley);
		LanguageManager.String_SetSpriteText("Credits.Ivo",ref textClark);
		LanguageManager.String_SetSpriteText("Credits.Lars",ref textDavid);
		LanguageManager.String_SetSpriteText("Credits.Otto",ref textRoger);
		
		LanguageManager.String_SetSpriteText("Credits.Music", ref textMusicAudio);
		LanguageManager.String_SetSpriteText("Credits.Milo", ref textKole);
	}
	
	/// <summary>
	/// Undoes the registration made in Text_Init.
	/// </summary>
	public void OnDestroy()
	{
		LanguageManager.Assets_Runtime_Remove(this);
	}
	#endregion
	
	void Buttons_Init()
	{
		// init the buttons behaviors
		backButton.SetInputDelegate(BackButtonDelegate);
		websiteButton.SetInputDelegate(WebsiteButtonDelegate);
		facebookButton.SetInputDelegate(FacebookButtonDelegate);
		twitterButton.SetInputDelegate(TwitterButtonDelegate);
		
		// if internal
		if(BuildSettings.BuildType == HVBuildType.Debug)
		{
			eraseButton.SetInputDelegate(EraseButtonDelegate);
			unlockButton.SetInputDelegate(UnlockButtonDelegate);
			purchaseButton.SetInputDelegate(PurchaseButtonDelegate);
		}
	}
	#endregion
}
