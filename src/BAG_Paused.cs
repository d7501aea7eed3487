/*
 * Builds and runs the pause panel for the current shift. Start fills the shift name, pack icon,
 * star row, best score and medal display once, and creates an optional social dashboard button
 * that stays hidden until needed. Show and Hide do not deactivate the panel. Instead they move it
 * between (0, 0, -16) on screen and x = -30 off screen, while switching the overlay, music volume,
 * ads and Android key handlers. Resume hides the panel and unpauses, and Restart and LevelSelect
 * unpause and leave behind a loading popup. Each of the three removes the tap listener that Show
 * adds.
 */
using UnityEngine;
using System;

public class BAG_Paused : MonoBehaviour {
	
	public SpriteText shiftNameLabel;
	public SpriteText shiftNameLabelShadow;
	public Transform iconPosition;
	
	public PackedSprite[] starSprites;
	public SpriteText scoreLabel;
	public BAG_MedalsUI medalsComponent;

	public Transform headerTransform;
	
	public UIPanel levelSelectButtonPanel;
	public UIButton levelSelectButton;
	
	public UIPanel restartButtonPanel;
	public UIButton restartButton;

	public UIPanel playButtonPanel;
	public UIButton playButton;
	
	public GameObject openfeintButtonPrefab;
	
	private PackedSprite modeIconSprite;
	private UIButton openfeintButton;
	
	/// <summary>
	/// Runs once before the panel's first frame, so the labels, stars and score reflect the shift
	/// data at that moment and are not refreshed on later pauses.
	/// </summary>
	private void Start() {
		if (Managers.Game.currentShift.shiftData != null) {
			LanguageLocaliseSpriteTextValue shiftNameMultiLocaliseValue = shiftNameLabel.GetComponent<LanguageLocaliseSpriteTextValue>();
			shiftNameMultiLocaliseValue.key = Managers.Game.currentShift.shiftData.name;
			shiftNameMultiLocaliseValue.Refresh(); 
			
			LanguageLocaliseSpriteTextValue shiftNameShadowMultiLocaliseValue = shiftNameLabelShadow.GetComponent<LanguageLocaliseSpriteTextValue>();
			shiftNameShadowMultiLocaliseValue.key = Managers.Game.currentShift.shiftData.name;
			shiftNameShadowMultiLocaliseValue.Refresh();
		}
		
		if (Managers.Game.currentShiftPack != null && Managers.Game.currentShiftPack.packTypePrefab != null) {
			GameObject modeIconGO = Instantiate(Managers.Game.currentShiftPack.packTypePrefab, iconPosition.position, Quaternion.identity) as GameObject;
			modeIconGO.transform.parent = transform;
			modeIconSprite = modeIconGO.GetComponent<PackedSprite>();
			// Smaller icon than on the intro panel, at 2.8 by 2.9 units.
			modeIconSprite.SetSize(2.8f, 2.9f);
		}
		
		if (Managers.Game.currentShift.shiftData != null) {
			// starsEarned must not exceed starSprites.Length, or the indexing throws.
			for (int i = 0; i < Managers.Game.currentShift.shiftData.starsEarned; i++) {
				starSprites[i].SetState(1);
			}
			
			if (Managers.Game.currentShift.shiftData.highScore > 0) {
				if (Managers.Game.currentShift.scoringRules.starMode == StarMode.TIME) {
					// Seconds shown as m:ss from TimeSpan's components, so 125 gives "2:05"; whole
					// hours are dropped.
					TimeSpan timeSpan = TimeSpan.FromSeconds(Managers.Game.currentShift.shiftData.highScore);
					scoreLabel.Text = String.Format("{0:D1}:{1:D2}", timeSpan.Minutes, timeSpan.Seconds);
				}
				else {
					// Groups thousands with at least two digits, so 1234567 gives "1,234,567" and
					// 7 gives "07".
					scoreLabel.Text = String.Format("{0:0,0}", Managers.Game.currentShift.shiftData.highScore);
				}
			}
			else {
				scoreLabel.Text = "- - -";
			}
			
			Bounds scoreBounds = scoreLabel.renderer.bounds;
			for (int i = 0; i < starSprites.Length; i++) {
				scoreBounds.Encapsulate(starSprites[i].renderer.bounds);
			}
			
			GameObject centered = new GameObject("Centered_Object");
			centered.transform.parent = scoreLabel.transform.parent;
			
			// The panel's own world position is subtracted from the bounds centre before the
			// result becomes the pivot's world position. For example, a centre at (2, 1, -16) with
			// the panel at (1, 0, -16) gives (1, 1, 0), and x is then zeroed below.
			centered.transform.position = scoreBounds.center - transform.position;
			
			for (int i = 0; i < starSprites.Length; i++) {
				starSprites[i].transform.parent = centered.transform;
			}
			scoreLabel.transform.parent = centered.transform;
			
			Vector3 centeredPos = centered.transform.position;
			centeredPos.x = 0f;
			centered.transform.position = centeredPos;
			
			// The current shift data sets the medal state directly; nothing is animated on this
			// panel.
			medalsComponent.Setup(Managers.Game.currentShift.shiftData);
		}
		
		// The dashboard button is spawned with no parent, so it does not move with the panel. That
		// is why Show and Hide toggle it separately. It sits 0.3 units right of and above the
		// Top_Right_Slot1 anchor, at the panel's depth, and that anchor must exist.
		if (SocialGamingManager.IsSocialPlatformAvailable(SocialGamingManager.SocialPlatform.OpenFeint) == true) {
			GameObject openfeintButtonGO = Instantiate(openfeintButtonPrefab) as GameObject;
			openfeintButton = openfeintButtonGO.GetComponent<UIButton>();
			openfeintButtonGO.transform.position = transform.position;
			Vector3 topRight = GameObject.Find("Top_Right_Slot1").transform.position;
			topRight.z = transform.position.z;
			topRight.x += 0.3f;
			topRight.y += 0.3f;
			openfeintButtonGO.transform.position = topRight;
			openfeintButton.SetInputDelegate(OpenFeintButtonDelegate);
			openfeintButton.Hide(true);
		}

		
		playButton.SetInputDelegate(PlayButtonDelegate);
		restartButton.SetInputDelegate(RestartButtonDelegate);
		levelSelectButton.SetInputDelegate(LevelSelectButtonDelegate);

	}
	
	public void Show() {
		AdvertManager.Banner_Show(AdvertManager.BannerAdType.CenterBottom);
		// The back key leaves for level select and the third handler resumes. Hide hands the keys
		// back to the shift.
		DeviceManager.Android_Buttons_Set(LevelSelect, null, Resume);
		Managers.EZGUI.AddMouseTouchPtrListener(OnTouchDelegate);
		Managers.Gui.SetPanelOverlay(new Color(0f,0f,0f,0.8f));
		// Showing is done by moving the panel onto the screen at depth -16; Hide moves it back off
		// to x = -30.
		transform.position = new Vector3(0f, 0f, -16f);
		
		if (SocialGamingManager.IsSocialPlatformAvailable(SocialGamingManager.SocialPlatform.OpenFeint) == true) {
			openfeintButton.Hide(false);
		}
		
		// Music is dimmed to 0.2 while paused, and Hide restores it to 1.
		Managers.Audio.SetMusicVolume(0.2f);
		
		if (BuildSettings.BuildVariant == HVBuildVariant.Lite) {
			LiteManager.Banner_Show(false, LiteManager.LiteBannerDelegate_Pause);
		}
	}
	
	/// <summary>
	/// Restores the shift's own Android key handlers, clears the overlay and parks the panel off
	/// screen. It neither unpauses nor removes the tap listener; Resume does both before calling
	/// it.
	/// </summary>
	public void Hide() {
		Managers.Game.currentShift.AndroidButtons_Set();
		Managers.Gui.SetPanelOverlay(Color.clear);
		transform.position = new Vector3(-30f, 0f, -16f);
		
		if (SocialGamingManager.IsSocialPlatformAvailable(SocialGamingManager.SocialPlatform.OpenFeint) == true) {
			openfeintButton.Hide(true);
		}
		
		Managers.Audio.SetMusicVolume(1f);
	}
	
	private void Resume() {
		Managers.Game.currentShift.AndroidButtons_Set();
		Managers.Gui.PlayForwardButtonPress();
		Managers.EZGUI.RemoveMouseTouchPtrListener(OnTouchDelegate);
		Managers.Game.UnpauseGame();
		AdvertManager.Banner_Hide();
		if (BuildSettings.BuildVariant == HVBuildVariant.Lite) {
			LiteManager.Banner_Hide(false);
		}
		Hide();
	}
	
	/// <summary>
	/// Unlike Resume, this does not call Hide. Input is turned off and the level is reset behind a
	/// loading popup.
	/// </summary>
	public void Restart() {
		Managers.Game.inputActive = false;
		Managers.Gui.PlayForwardButtonPress();
		Managers.EZGUI.RemoveMouseTouchPtrListener(OnTouchDelegate);
		Managers.Game.UnpauseGame();
		AdvertManager.Banner_Hide();
		if (BuildSettings.BuildVariant == HVBuildVariant.Lite) {
			LiteManager.Banner_Hide(false);
		}
		PopupManager.PopUp_Show_Loading(null);
		Managers.Game.ResetLevel();
	}
	
	private void LevelSelect() {
		Managers.Game.inputActive = false;
		Managers.Gui.PlayBackwardButtonPress();
		Managers.EZGUI.RemoveMouseTouchPtrListener(OnTouchDelegate);
		Managers.Game.UnpauseGame();
		AdvertManager.Banner_Hide();
		if (BuildSettings.BuildVariant == HVBuildVariant.Lite) {
			LiteManager.Banner_Hide(false);
		}
		PopupManager.PopUp_Show_Loading(null);
		// Standard, Rampage and Puzzle levels return to shift selection, and any other level type
		// returns to pack selection.
		if (Managers.Game.currentShift.levelType == LevelType.Standard || Managers.Game.currentShift.levelType == LevelType.Rampage || Managers.Game.currentShift.levelType == LevelType.Puzzle) {
			Managers.Game.SetState(GameState.SHIFT_SELECT);
		}
		else {
			Managers.Game.SetState(GameState.PACK_SELECT);
		}
	}
	
	private void OnTouchDelegate(POINTER_INFO ptr) {
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP) {
			// A tap on empty space or on any object that is not exactly a UIButton resumes the
			// game. It goes through PlayButtonDelegate, so the resume analytics event is logged
			// too. Unlike the intro, a tap with no target also counts.
			if (ptr.targetObj == null || ptr.targetObj.GetType() != typeof(UIButton)) {
				PlayButtonDelegate(ref ptr);
			}
		}
	}
	
	/// <summary>
	/// Each button delegate logs its analytics event before acting, and only on a tap.
	/// </summary>
	public void PlayButtonDelegate(ref POINTER_INFO ptr) {
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP) {
			AnalyticsManager.ButtonEvent_Set(AnalyticsManager.AnalyticsButtonEvent.LevelPauseResume);
			Resume();
		}
	}
	
	public void LevelSelectButtonDelegate(ref POINTER_INFO ptr) {
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP) {
			AnalyticsManager.ButtonEvent_Set(AnalyticsManager.AnalyticsButtonEvent.LevelPauseLevels);
			LevelSelect();
		}
	}
	
	public void RestartButtonDelegate(ref POINTER_INFO ptr) {
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP) {
			AnalyticsManager.ButtonEvent_Set(AnalyticsManager.AnalyticsButtonEvent.LevelPauseRestart);
			Restart();
		}
	}
	
	public void OpenFeintButtonDelegate(ref POINTER_INFO ptr) {
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP) {
			SocialGamingManager.Dashboard_Show();
		}
	}
}
