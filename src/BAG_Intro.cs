/*
 * Shows a pre-level intro panel and keeps it up until the player dismisses it. Show fills the name
 * labels, mode label, star row, best score and medal display from the game manager's current
 * shift. It then wires the two buttons, a global tap listener and the Android back key, and loops
 * each frame until showIntro turns false. Every dismiss path (play button, tap on a non-button
 * object, level select) starts Hide. Hide fades the children over 0.5 seconds and then clears
 * showIntro, which lets Show deactivate the whole object, so Show must be running as a coroutine
 * for Hide to end it.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class BAG_Intro : MonoBehaviour {
	
	public SpriteText shiftNameLabel;
	public SpriteText shiftNameLabelShadow;
	public SpriteText modeNameLabel;
	public Transform iconPosition;
	
	public PackedSprite[] starSprites;
	public SpriteText scoreLabel;
	public BAG_MedalsUI medalsComponent;
	
	public Transform headerTransform;
	
	public UIPanel levelSelectButtonPanel;
	public UIButton levelSelectButton;
	
	public UIPanel playButtonPanel;
	public UIButton playButton;
	
	private PackedSprite modeIconSprite;
	
	/// <summary>
	/// Set at the start of Show and cleared only by Hide once its fade has run; Show's wait loop
	/// polls it every frame.
	/// </summary>
	private bool showIntro;
	
	private void OnEnable() {
	}
	
	private void OnDisable() {
	}
	
	/// <summary>
	/// Coroutine that returns only after Hide clears showIntro. startShiftData is passed to the
	/// medals component, which uses it to set the initial medal state without animation.
	/// </summary>
	public IEnumerator Show(BAG_StarGoal starGoal, BAG_Goal[] medals, ShiftData startShiftData) {
		showIntro = true;
		// Screen-width layout runs first, so the ad offsets from PositionUIForAds are added on top
		// of these positions rather than replaced by them.
		PositionUIForScreenWidth();
		if (AdvertManager.IsDisplayingBanner() == true) {
			PositionUIForAds();
		}
		
		Managers.Gui.SetPanelOverlay(new Color(0.75f, 0.89f, 0.93f, 0.85f));

		// Without shift data the name labels keep their prefab text, and the star, score and medal
		// block further down is skipped by the same check.
		if (Managers.Game.currentShift.shiftData != null) {
			LanguageLocaliseSpriteTextValue shiftNameMultiLocaliseValue = shiftNameLabel.GetComponent<LanguageLocaliseSpriteTextValue>();
			shiftNameMultiLocaliseValue.key = Managers.Game.currentShift.shiftData.name;
			shiftNameMultiLocaliseValue.Refresh(); 
			
			LanguageLocaliseSpriteTextValue shiftNameShadowMultiLocaliseValue = shiftNameLabelShadow.GetComponent<LanguageLocaliseSpriteTextValue>();
			shiftNameShadowMultiLocaliseValue.key = Managers.Game.currentShift.shiftData.name;
			shiftNameShadowMultiLocaliseValue.Refresh();
		}
		
		LanguageLocaliseSpriteTextValue modeMultiLocaliseValue = modeNameLabel.GetComponent<LanguageLocaliseSpriteTextValue>();
		// The mode key is chosen in this order: a pack holding exactly one shift counts as endless
		// whatever its mode, and otherwise the exact runtime type decides. Because the comparison
		// is by exact type, a subclass of any of these modes falls through to the undefined text.
		if (Managers.Game.currentShiftPack != null && Managers.Game.currentShiftPack.shifts.Count == 1) {
			modeMultiLocaliseValue.key = "Gameplay.Intro.Pack.Endless";
		}
		else if (Managers.Game.currentShift.GetType() == typeof(BAG_SingleBagMode)) {
			BAG_SingleBagMode shift = Managers.Game.currentShift as BAG_SingleBagMode;
			if (shift.puzzleMode == true) {
				modeMultiLocaliseValue.key = "GamePlay.Intro.Pack.Puzzle";
			}
			else {
				modeMultiLocaliseValue.key = "GamePlay.Intro.Pack.Standard";
			}
		}
		else if (Managers.Game.currentShift.GetType() == typeof(BAG_RampageMode)) {
			modeMultiLocaliseValue.key = "GamePlay.Intro.Pack.Rampage";
		}
		else if (Managers.Game.currentShift.GetType() == typeof(BAG_MultiBagMode)) {
			modeMultiLocaliseValue.key = "GamePlay.Intro.Pack.Multi";
		}
		else {
			modeNameLabel.Text = "Undefined Mode!";
		}
		modeMultiLocaliseValue.Refresh();
		
		// The pack's type icon is spawned at iconPosition and parented to this panel so it
		// deactivates with it, then forced to 3.5 by 3.6 units.
		if (Managers.Game.currentShiftPack != null && Managers.Game.currentShiftPack.packTypePrefab != null) {
			GameObject modeIconGO = Instantiate(Managers.Game.currentShiftPack.packTypePrefab, iconPosition.position, Quaternion.identity) as GameObject;
			modeIconGO.transform.parent = transform;
			modeIconSprite = modeIconGO.GetComponent<PackedSprite>();
			modeIconSprite.SetSize(3.5f, 3.6f);
		}
		
		if (Managers.Game.currentShift.shiftData != null) {
			// Lights the first starsEarned sprites. starsEarned must not exceed
			// starSprites.Length, or the indexing throws.
			for (int i = 0; i < Managers.Game.currentShift.shiftData.starsEarned; i++) {
				starSprites[i].SetState(1);
			}
			
			if (Managers.Game.currentShift.shiftData.highScore > 0) {
				// Time scores are seconds shown as m:ss using TimeSpan's minute and second
				// components, so 75 becomes "1:15". Whole hours are dropped, so 3700 shows as
				// "1:40".
				if (Managers.Game.currentShift.scoringRules.starMode == StarMode.TIME) {
					TimeSpan timeSpan = TimeSpan.FromSeconds(Managers.Game.currentShift.shiftData.highScore);
					scoreLabel.Text = String.Format("{0:D1}:{1:D2}", timeSpan.Minutes, timeSpan.Seconds);
				}
				else {
					// The custom format groups thousands and keeps at least two digits, so 12345
					// gives "12,345" and 5 gives "05"; the separator follows the current culture.
					// A score of zero or below falls to the placeholder instead.
					scoreLabel.Text = String.Format("{0:0,0}", Managers.Game.currentShift.shiftData.highScore);
				}
			}
			else {
				scoreLabel.Text = "- - -";
			}
			
			// Grows the score label's bounds to take in every star, so the whole row can be
			// centred as one block.
			Bounds scoreBounds = scoreLabel.renderer.bounds;
			for (int i = 0; i < starSprites.Length; i++) {
				scoreBounds.Encapsulate(starSprites[i].renderer.bounds);
			}
			
			// A new pivot is placed at the block's centre, and the stars and label are reparented
			// under it. Setting transform.parent keeps world positions, so nothing moves until the
			// pivot itself moves.
			GameObject centered = new GameObject("Centered_Object");
			centered.transform.parent = scoreLabel.transform.parent;
			
			centered.transform.position = scoreBounds.center;
			
			for (int i = 0; i < starSprites.Length; i++) {
				starSprites[i].transform.parent = centered.transform;
			}
			scoreLabel.transform.parent = centered.transform;
			
			// Zeroing the pivot's world x centres the star and score block horizontally on x = 0.
			// For example, a block centre at x = 1.2 shifts every element left by 1.2.
			Vector3 centeredPos = centered.transform.position;
			centeredPos.x = 0f;
			centered.transform.position = centeredPos;
			
			medalsComponent.Setup(startShiftData);
		}
		
		// Each dismiss path removes the tap listener added here, so it stops firing once the intro
		// is leaving.
		playButton.SetInputDelegate(PlayButtonDelegate);
		levelSelectButton.SetInputDelegate(LevelSelectButtonDelegate);
		Managers.EZGUI.AddMouseTouchPtrListener(OnTouchDelegate);

		GetComponent<UIPanel>().BringIn();

		AdvertManager.Banner_Show(AdvertManager.BannerAdType.CenterBottom);

		// The Android back key takes the same route as the level-select button.
		DeviceManager.Android_Buttons_Set(GoTo_LevelSelect, null, null);
		Managers.Game.inputActive = true;
		
		while(showIntro == true) {
			yield return null;
		}
		
		// Reached only after Hide's fade; deactivates this object and every child, including the
		// spawned icon and the centring pivot.
		gameObject.SetActiveRecursively(false);
	}
	
	/// <summary>
	/// Blocks input first, then gives every child sprite and text a 0.5 second linear fade of alpha
	/// to 0. Only after waiting out the fade does it clear showIntro, which lets Show finish.
	/// </summary>
	public IEnumerator Hide() {
		Managers.Game.inputActive = false;
		StartCoroutine(Managers.Gui.HidePanelOverlay(0.5f));
		
		SpriteBase[] sprites = GetComponentsInChildren<SpriteBase>();
		for (int i = 0; i < sprites.Length; i++) {
			// The colour is copied so that only alpha changes and RGB is kept as the fade target.
			Color spriteColor = sprites[i].Color;
			spriteColor.a = 0;
			FadeSprite.Do(sprites[i], EZAnimation.ANIM_MODE.To, spriteColor, EZAnimation.linear, 0.5f, 0f, null, null);
		}
		
		SpriteText[] texts = GetComponentsInChildren<SpriteText>();
		for (int i = 0; i < texts.Length; i++) {
			Color textColor = texts[i].Color;
			textColor.a = 0;
			FadeText.Do(texts[i], EZAnimation.ANIM_MODE.To, textColor, EZAnimation.linear, 0.5f, 0f, null, null);
		}
		
		yield return new WaitForSeconds(0.5f);

		showIntro = false;
		
		yield break;
	}
	
	/// <summary>
	/// Shared by the level-select button and the Android back key. Standard, Rampage and Puzzle
	/// levels return to shift selection, and any other level type returns to pack selection.
	/// </summary>
	private void GoTo_LevelSelect() {
		Managers.Gui.PlayBackwardButtonPress();
		Managers.EZGUI.RemoveMouseTouchPtrListener(OnTouchDelegate);
		StartCoroutine(Hide());
		PopupManager.PopUp_Show_Loading(null);
		AdvertManager.Banner_Hide();
		if (Managers.Game.currentShift.levelType == LevelType.Standard || Managers.Game.currentShift.levelType == LevelType.Rampage || Managers.Game.currentShift.levelType == LevelType.Puzzle) {
			Managers.Game.SetState(GameState.SHIFT_SELECT);
		}
		else {
			Managers.Game.SetState(GameState.PACK_SELECT);
		}
	}
	
	private void PositionUIForScreenWidth() {
		// Needs scene objects named Bottom_Left_Slot1 and Bottom_Right_Slot1, because
		// GameObject.Find gives null otherwise and the .transform access throws. The anchors' x
		// insets each button panel 0.3 units from its screen side, so an anchor at x = -5 puts the
		// level-select panel at x = -4.7.
		Vector3 topLeft = GameObject.Find("Bottom_Left_Slot1").transform.position;
		
		Vector3 panelPos = levelSelectButtonPanel.transform.localPosition;
		panelPos.x = topLeft.x + 0.3f;
		levelSelectButtonPanel.transform.localPosition = panelPos;
		
		panelPos = headerTransform.localPosition;
		panelPos.x = -6f;
		headerTransform.localPosition = panelPos;
		
		Vector3 topRight = GameObject.Find("Bottom_Right_Slot1").transform.position;
		panelPos = playButtonPanel.transform.localPosition;
		panelPos.x = topRight.x - 0.3f;
		playButtonPanel.transform.localPosition = panelPos;
	}
	
	private void PositionUIForAds() {
		// While a banner shows, the medals rise by half the ad height and the button panels by 0.9
		// of it, each shrunk to 90%. With adHeight 1 the moves are 0.5 and 0.9 units. Translate
		// moves along each transform's local axes.
		medalsComponent.transform.Translate(0, AdvertManager.adHeight * 0.5f, 0);
		medalsComponent.transform.localScale *= 0.9f;
		
		levelSelectButtonPanel.transform.localScale *= 0.9f;
		levelSelectButtonPanel.transform.Translate(0, AdvertManager.adHeight * 0.9f, 0);
						
		playButtonPanel.transform.localScale *= 0.9f;
		playButtonPanel.transform.Translate(0, AdvertManager.adHeight * 0.9f, 0);
	}

	private void OnTouchDelegate(POINTER_INFO ptr) {
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP) {
			// Only a tap on a real object that is not exactly a UIButton dismisses the intro. A
			// tap on nothing does nothing, and button taps are left to the button delegates.
			if (ptr.targetObj != null && ptr.targetObj.GetType() != typeof(UIButton)) {
				Managers.Gui.PlayForwardButtonPress();
				Managers.EZGUI.RemoveMouseTouchPtrListener(OnTouchDelegate);
				StartCoroutine(Hide());
				AdvertManager.Banner_Hide();
			}
		}
	}
	
	public void PlayButtonDelegate(ref POINTER_INFO ptr) {
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP) {
			// The button is disabled at once, so a second tap cannot start another Hide.
			playButton.controlIsEnabled = false;
			Managers.Gui.PlayForwardButtonPress();
			Managers.EZGUI.RemoveMouseTouchPtrListener(OnTouchDelegate);
			StartCoroutine(Hide());
			AdvertManager.Banner_Hide();
		}
	}
	
	public void LevelSelectButtonDelegate(ref POINTER_INFO ptr) {
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP) {
			GoTo_LevelSelect();
		}
	}
}
