/*
 * Runs the main menu panel of the frontend. Awake strips the spilt grocery down to a display prop,
 * and Start wires the buttons, lays out the UI for screen width and any ad banner, and in the Lite
 * build adds a tappable "LITE" tag to the logo. Enter is a coroutine that sets the logo and button
 * panels to zero scale, grows them in, and starts the SpiltAnim loop; Exit reverses this in a way
 * that depends on the next state. Taps change the game state, and the Android buttons open a quit
 * pop-up that rebinds itself until the player quits or cancels.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/*************************************************************
	BAG_MainMenu - Main menu Frontend panel script
*************************************************************/
public class BAG_MainMenu : MonoBehaviour
{

	/// <summary>
	/// Supplies the panel manager and the door open and close calls used by Enter and Exit.
	/// </summary>
	public BAG_Frontend frontend;

  // PLAY Button
	public UIPanel playButtonPanel;
	public UIButton playButton;

    // OPTIONS Button
    public UIPanel optionsButtonPanel;
	public UIButton optionsButton;
	public UIPanel optionsPanel;
	public BAG_Options optionsScript;

    // INFO Button
	public UIPanel infoButtonPanel;
	public UIButton infoButton;

    // LOGO
	public SpriteRoot logoSprite;
	public UIButton3D logoButton;

	// LANGUAGE
	public GameObject languageButtonGO;
	public UIButton3D languageButton;
	public BAG_LanguageSelect languageSelectScript;
	
    // SPILT GROCERY
	public BAG_Grocery spiltGrocery;
	/// <summary>
	/// The latest tweens started by SpiltAnim, kept so Exit can stop them. Both stay null until the
	/// first loop cycle runs.
	/// </summary>
	private AnimatePosition groceryIn, groceryOut;

    //######################################################

	void Awake()
	{
		// Cleanup 'Grocery' for spilt Grocery animation
		Destroy(spiltGrocery.transform.FindChild("Collision_Placement").gameObject);
		// With no Rigidbody, physics no longer acts on the prop, so only the scripted position
		// tweens move it.
		Destroy(spiltGrocery.GetComponent<Rigidbody>());
		Destroy(spiltGrocery.GetComponent<BAG_Fragility>());
	}

	void Start()
	{
		// Register delegates
		playButton.SetInputDelegate(PlayButtonDelegate);
		// The options and language buttons are handled by those scripts' own delegates, not by
		// this class.
		optionsButton.SetInputDelegate(optionsScript.OptionsButtonDelegate);
		infoButton.SetInputDelegate(InfoButtonDelegate);
        languageButton.SetInputDelegate(languageSelectScript.LanguageSelectButtonDelegate);

		// Resize for width
		PositionUIForScreenWidth();

		// Resize for Ads banner
		if(AdvertManager.IsDisplayingBanner())
			PositionUIForAds();

		// Add a text eg. "Lite" to logo so it can animate in/out
		if(BuildSettings.BuildVariant == HVBuildVariant.Lite)
		{
			var lLiteText = new GameObject("Lite_Text").AddComponent<SpriteText>();
			lLiteText.gameObject.layer = LayerMask.NameToLayer("HUD");
			lLiteText.renderer.material = Managers.EZGUI.defaultFontMaterial;
			lLiteText.SetCharacterSize(1f);
			lLiteText.CharacterSpacing = 1f;
			lLiteText.text = "LITE";
			lLiteText.SetColor(new Color(1f, 0.93f, 0.71f, 1f));
			lLiteText.SetAnchor(SpriteText.Anchor_Pos.Middle_Center);
			lLiteText.SetAlignment(SpriteText.Alignment_Type.Center);
			lLiteText.transform.parent = logoSprite.transform;
			// Parenting to the logo means the tag scales with the logo's grow from zero and fade;
			// the scale is reset to one after parenting.
			lLiteText.transform.localPosition = new Vector3(2.8f, -2.6f, -1f);
			lLiteText.transform.Rotate(0f, 0f, 10f);
			lLiteText.transform.localScale = Vector3.one;

			// Make the logo a button to show a PopUp
			logoButton = logoSprite.GetComponent<UIButton3D>();
			logoButton.SetInputDelegate(LiteUpsellDelegate);
		}
	}

	public IEnumerator Enter(GameState fromState)
	{
		// Panel 0 is shown at once so the animated pieces below have a parent panel on screen.
		frontend.panelManager.BringInImmediate(0);
        optionsScript.Hide();

		// Zero scale is the starting point that BringIn and Enter_Logo grow from, so repeat visits
		// look the same.
		logoSprite.transform.localScale = Vector3.zero;
		playButtonPanel.transform.localScale = Vector3.zero;
		optionsButtonPanel.transform.localScale = Vector3.zero;
		infoButtonPanel.transform.localScale = Vector3.zero;

		// Coming from GAME_INIT, the doors shut instantly and the screen fades in after a
		// 0.1s pause. Coming from pack select, the doors close over one second instead.
		if(fromState == GameState.GAME_INIT)
		{
			frontend.CloseDoors(0f);
			yield return new WaitForSeconds(0.1f);
			StartCoroutine (Managers.Gui.FadeIn(1.0f));
		}

		if(fromState == GameState.PACK_SELECT)
			frontend.CloseDoors(1f);

		Enter_Logo();
		playButtonPanel.BringIn();
		optionsButtonPanel.BringIn();
		infoButtonPanel.BringIn();

		// SpiltAnim moves down another 10 before its first yield, so the prop starts 20 units
		// lower in its local axes.
		spiltGrocery.transform.Translate(Vector3.down * 10);
		StartCoroutine("SpiltAnim");

		languageSelectScript.BringIn();
		
		if(BuildSettings.BuildVariant == HVBuildVariant.Lite)
		{
			// The tag is hidden at once before the delayed show, so it animates in from hidden
			// each time.
			optionsScript.HideLiteButton(0f, 0f);
			optionsScript.ShowLiteButton (0.5f, 1.5f);
		}

		AnalyticsManager.State_Set(AnalyticsManager.AnalyticsState.MainMenu);
		AdvertManager.Banner_Show(AdvertManager.BannerAdType.CenterBottom);

		// Try to authenticate / sign-in player with Game Centre / Google Play
		SocialGamingManager.TryAuthenticatePlayer();

		// Android back button event
		AndroidButtons_Set();

		// Input is enabled only after every entry step is in place.
		Managers.Game.inputActive = true;
	}

	public IEnumerator Exit (GameState toState)
	{
		optionsScript.Hide();
		languageSelectScript.Dismiss();
		languageSelectScript.HideFlags();

        // The prop bounces back to the off-screen point that SpiltAnim starts from, taking 1s
        // after a 0.2s delay.
        AnimatePosition.Do(spiltGrocery.gameObject, EZAnimation.ANIM_MODE.To, new Vector3(4f, -20f, 5f), EZAnimation.bounceOut, 1f, 0.2f, null, null);

		// Only the PACK_SELECT path waits, for the one-second door and fade. CREDITS and other
		// states finish at once.
		if(toState == GameState.PACK_SELECT)
		{
			Exit_Logo();
			playButtonPanel.Dismiss();
			optionsButtonPanel.Dismiss();
			infoButtonPanel.Dismiss();

			if(BuildSettings.BuildVariant == HVBuildVariant.Lite)
				optionsScript.HideLiteButton(0.5f, 0f);

			frontend.OpenDoors(1f);
			StartCoroutine(Managers.Gui.FadeOut(1.0f, Color.white));
			yield return new WaitForSeconds(1f);
		}
		else if(toState == GameState.CREDITS)
		{
			frontend.CloseDoors(0f);
			AdvertManager.Banner_Hide();

			if(BuildSettings.BuildVariant == HVBuildVariant.Lite)
				optionsScript.HideLiteButton(0f, 0f);
		}

		if(groceryIn!=null)
			groceryIn.Stop();
		if(groceryOut!=null)
			groceryOut.Stop();
		// StopCoroutine with a string stops only coroutines started by the same string, which is
		// how Enter starts SpiltAnim.
		StopCoroutine("SpiltAnim");

		frontend.panelManager.DismissImmediate();
	}

	/*************************************************************
		SPILT GROCERY ANIMATION
	*************************************************************/
	private IEnumerator SpiltAnim()
	{
		spiltGrocery.transform.Translate(Vector3.down * 10);

		// The state is checked once per cycle, so a cycle in progress finishes unless Exit stops
		// it. Each cycle lasts 4–10s of random wait plus 12.5s.
		while(Managers.Game.gameState == GameState.MAIN_MENU)
		{
			yield return new WaitForSeconds(UnityEngine.Random.Range (4f, 10f));

			// Look down
			if(spiltGrocery.groceryAnim != null)
				spiltGrocery.groceryAnim.StopFaceAnim(ReactionType.LookDown);
			// From below the screen up to its spot, and back down after the cry.
			groceryIn = AnimatePosition.Do(spiltGrocery.gameObject, EZAnimation.ANIM_MODE.FromTo, new Vector3(4f, -20f, 5f), new Vector3(4f, -10f, 5f), EZAnimation.bounceIn, 2.5f, 0f, null, null);

			// The 2.5s rise fits inside this 3.5s wait, so the cry starts after the prop has
			// arrived.
			yield return new WaitForSeconds (3.5f);

			// Cry
			if(spiltGrocery.groceryAnim != null)
				spiltGrocery.groceryAnim.PlayFaceAnim(ReactionType.LookDown, true);

			yield return new WaitForSeconds (5f);
			// The 4s wait below covers this 2.5s drop before the next random pause.
			groceryOut = AnimatePosition.Do(spiltGrocery.gameObject, EZAnimation.ANIM_MODE.FromTo, new Vector3(4f, -10f, 5f), new Vector3(4f, -20f, 5f), EZAnimation.bounceOut, 2.5f, 0f, null, null);

			yield return new WaitForSeconds (4f);
		}
	}

	/*************************************************************
		ANIMATE LOGO
	*************************************************************/
	private void Enter_Logo()
	{
		// Scale and alpha are reset first so the spring grow (0.6s) and fade-in (0.5s) each start
		// from nothing after a 0.2s delay.
		logoSprite.transform.localScale = Vector3.zero;
		logoSprite.SetColor(new Color(1f, 1f, 1f, 0f));
		AnimateScale.Do(logoSprite.gameObject, EZAnimation.ANIM_MODE.To, Vector3.one, EZAnimation.spring, 0.6f, 0.2f, null, null);
		FadeSpriteAlpha.Do(logoSprite, EZAnimation.ANIM_MODE.To, Color.white, EZAnimation.linear, 0.5f, 0.2f, null, null);
	}

	private void Exit_Logo()
	{
		// The exit shrink (0.3s, 0.1s delay) and fade (0.2s, 0.2s delay) finish well inside the
		// one-second wait in Exit.
		AnimateScale.Do(logoSprite.gameObject, EZAnimation.ANIM_MODE.To, Vector3.zero, EZAnimation.cubicIn, 0.3f, 0.1f, null, null);
		FadeSpriteAlpha.Do(logoSprite, EZAnimation.ANIM_MODE.To, new Color(1f, 1f, 1f, 0f), EZAnimation.linear, 0.2f, 0.2f, null, null);
	}

	/*************************************************************
		POSITIONING & BUTTONS
	*************************************************************/
	private void PositionUIForScreenWidth()
	{
		// GameObject.Find returns null if a slot object is missing, so both slots must exist in
		// the scene before Start.
		Vector3 leftPosition = GameObject.Find("Bottom_Left_Slot1").transform.position;
		Vector3 rightPosition = GameObject.Find("Bottom_Right_Slot1").transform.position;

		Vector3 pos = optionsButtonPanel.transform.localPosition;
		pos.x = leftPosition.x;
		optionsButtonPanel.transform.localPosition = pos;

		// Options, Stats & Achievements button must be on top of options menu background
		optionsPanel.transform.position = optionsButtonPanel.transform.position + (Vector3.forward * 1f);

		pos = infoButtonPanel.transform.localPosition;
		pos.x = rightPosition.x;
		infoButtonPanel.transform.localPosition = pos;

		// Repositon the language select flags
		if(languageButtonGO.active)
		{
			// The viewport point (1,1) is the top-right of the main camera, so its x is the right
			// screen edge. Only x changes.
			Vector3 aspectPos = Camera.main.ViewportToWorldPoint(Vector3.one);
			languageButtonGO.transform.position = new Vector3(aspectPos.x, languageButtonGO.transform.position.y, languageButtonGO.transform.position.z);
		}
	}

	private void PositionUIForAds()
	{
		// The logo and play button rise by 30% of the banner height, while the corner buttons and
		// options panel rise by the full height.
		logoSprite.transform.Translate(0f, AdvertManager.adHeight*0.3f, 0f, Space.World);
		playButtonPanel.transform.Translate(0f, AdvertManager.adHeight*0.3f, 0f, Space.World);

		optionsButtonPanel.transform.Translate(0f, AdvertManager.adHeight, 0f, Space.World);
		optionsPanel.transform.Translate(0f, AdvertManager.adHeight, 0f, Space.World);
		infoButtonPanel.transform.Translate(0f, AdvertManager.adHeight, 0f, Space.World);
	}

	/// <summary>
	/// Only TAP acts. Any other pointer event passed to the delegate is ignored.
	/// </summary>
	public void PlayButtonDelegate(ref POINTER_INFO ptr)
	{
		if(ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			Managers.Gui.PlayForwardButtonPress();

			// The sound is loaded from the frontend bundle by name and cast to AudioClip before
			// the state changes to pack select.
			Managers.Audio.PlaySound((AudioClip)ResourceManager.frontendBundle.RetrieveAsset("BAG_SFX_UI_FrontEnd_GroceryDoorsOpen_01"));
			Managers.Game.SetState(GameState.PACK_SELECT);
		}
	}

	public void InfoButtonDelegate(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			Managers.Gui.PlayForwardButtonPress();
			Managers.Game.SetState(GameState.CREDITS);
		}
	}

	/*************************************************************
		MONETISATION
	*************************************************************/

	// Sales pitch for "Premium" - triggered by tapping on LITE logo
	public void LiteUpsellDelegate(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			PopupManager.Popup_Lite_Upsell(AnalyticsManager.AnalyticsLite.MainMenuLogo);
		}
	}

	/// <summary>
	/// The back handler opens the quit pop-up. The pop-up's first callback rebinds the device
	/// buttons: the first handler quits and the third hides the pop-up and calls this method again.
	/// </summary>
	public void AndroidButtons_Set()
	{
		DeviceManager.Android_Buttons_Set(
			delegate
			{
				var pop = PopupManager.PopUp_Show_Generic(LanguageManager.String_TryGetValue("Popup.Quit.Title"), Instantiate(Resources.Load("Common/Icons/BAG_UI_Panel_Icon_Quit")) as GameObject, Vector3.one, LanguageManager.String_TryGetValue("Popup.Quit.Message"), LanguageManager.String_TryGetValue("Popup.Quit.Button.Yes"), LanguageManager.String_TryGetValue("Popup.Quit.Button.No"),
					delegate(BAG_GenericPopup pPopup)
					{
						DeviceManager.Android_Buttons_Set(
							delegate
							{
								pPopup.__closed = delegate(BAG_GenericPopup pPopupClosed)
								{
									// The shutdown flag is set only when the fade to black
									// completes, and that fade runs only after the pop-up has
									// closed.
									Managers.Gui.FadeToBlack(delegate(EZAnimation anim) { Managers.triggerShutDown = true; });
								};
								pPopup.Hide();
							},
							null,
							delegate
							{
								pPopup.Hide();
								// Calling this method again restores the binding that opens the
								// quit pop-up.
								AndroidButtons_Set();
							}
						);
					},
					null,
					delegate(BAG_GenericPopup pPopup)
					{
						// Setting __closed before the pop-up closes makes closing it lead to the
						// fade and shutdown.
						pPopup.__closed = delegate(BAG_GenericPopup pPopupClosed)
						{
							Managers.Gui.FadeToBlack(delegate(EZAnimation anim) { Managers.triggerShutDown = true; });
						};
					},
					delegate(BAG_GenericPopup pPopup)
					{
						// Rebinds the back button to the quit pop-up once this pop-up callback
						// runs.
						AndroidButtons_Set();
					}
				);

				// Name this pop-up
				pop.data = "Quit Pop-Up";
			},
			null,
			null
		);
	}
}
