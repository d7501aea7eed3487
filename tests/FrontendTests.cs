/*
 * Drives the frontend scene through the test player, from the startup scene to the menus. Each
 * test boots, taps buttons on the live screens and waits for the game manager to finish a state
 * transition. The shared `ended` field is written by a hook on the game manager with the state a
 * transition left, so it must be cleared before each wait, and Boot and WaitForTransition both do
 * this. Screens are found by type in the scene, and shift slots by the number on their label.
 * Assertions read labels, positions, loaded levels, saved profile values and the URLs the player
 * recorded.
 */
using UnityEngine;
using Xunit;

/// The frontend scene's screens, placed as the scene holds them, run from the start as the game does.
public class FrontendTests : PlayerTest
{
	/// <summary>
	/// Holds the state the last finished transition left, as reported by the game manager's
	/// `__stateTransitionEnded` hook, and is null when no transition has ended since it was
	/// cleared.
	/// </summary>
	private GameState? ended;

	/// The start scene loads the frontend, whose objects bring up the managers; the game enters the main menu.
	private void Boot(System.Action beforeStart = null)
	{
		// Opening the startup scene and running a single frame is expected to have loaded the
		// frontend level, which the next assertion checks.
		Player.Open("BAG_Startup", typeof(BAG_StartUp));
		Player.RunFrame();
		Assert.Equal("BAG_Frontend", Application.loadedLevelName);
		SceneObjects.Place("Frontend.prefab");
		// The callback runs once the frontend objects exist but before any frame has run them, so
		// it can change data their start-up will read.
		if (beforeStart != null) beforeStart();
		// The hook is installed before any frames run so the first transition, from GAME_INIT, is
		// not missed.
		Managers.Game.__stateTransitionEnded = from => ended = from;
		// Gives up after its limit of 300 and fails the test if no transition has ended by then.
		Assert.True(Player.RunUntil(() => ended != null, 300));
		Assert.Equal(GameState.GAME_INIT, ended);
		Assert.Equal(GameState.MAIN_MENU, Managers.Game.gameState);
		// Cleared so that a later wait does not see the boot transition.
		ended = null;
	}

	/// <summary>
	/// Returns the first live object of the type, or null if none is in the scene.
	/// </summary>
	private T Screen<T>() where T : Object { return (T)Object.FindObjectOfType(typeof(T)); }

	private void WaitForTransition(GameState to)
	{
		// Clears the field and reinstalls the hook, so only a transition ending after this call
		// counts. It then checks the state the game landed in, not the state it left.
		ended = null;
		Managers.Game.__stateTransitionEnded = from => ended = from;
		Assert.True(Player.RunUntil(() => ended != null, 600));
		Assert.Equal(to, Managers.Game.gameState);
	}

	/// <summary>
	/// Finds the shift button whose shift label reads the one-based number, so Slot(0) matches "1"
	/// and Slot(7) matches "8". Returns null when no slot carries that number.
	/// </summary>
	private static UIButton3D Slot(int shift)
	{
		foreach (UIButton3D b in Object.FindObjectsOfType(typeof(UIButton3D)))
		{
			if (b.GetComponent<BAG_ShiftSelectData>() != null && b.GetComponent<BAG_ShiftSelectData>().shiftNumber.Text == (shift + 1).ToString()) return b;
		}
		return null;
	}

	[Fact]
	public void FromTheStartToGameplay()
	{
		Boot();
		Assert.True(Managers.Game.inputActive);
		string loaded = null;
		// Records the name of the last level loaded from here on, so the test can check which
		// scene the first shift opens.
		Player.LevelLoaded += level => loaded = level;

		Screen<BAG_MainMenu>().playButton.Tap();
		WaitForTransition(GameState.PACK_SELECT);

		// The packs are listed, the coming-soon card last; the first pack is open and taking it goes to its shifts.
		BAG_PackSelect packSelect = Screen<BAG_PackSelect>();
		PackSelectIcon[] icons = (PackSelectIcon[])Object.FindObjectsOfType(typeof(PackSelectIcon));
		// The count covers every pack card in the scene, including the coming-soon card.
		Assert.Equal(7, icons.Length);
		PackSelectIcon first = System.Array.Find(icons, i => i.GetPack() == Managers.Game.shiftPacks[0]);
		// On a fresh profile the open pack reads 0% and the locked pack shows its star requirement
		// of 20.
		Assert.Contains(first.GetComponentsInChildren<SpriteText>(), t => t.Text == "0%");
		PackSelectIcon locked = System.Array.Find(icons, i => i.GetPack() == Managers.Game.shiftPacks[1]);
		Assert.Contains(locked.GetComponentsInChildren<SpriteText>(), t => t.Text == "20");
		Assert.Equal("0", packSelect.starLabel.Text);
		first.tapButton.Tap();
		WaitForTransition(GameState.SHIFT_SELECT);
		// Taking a pack makes it the game's current pack.
		Assert.Same(Managers.Game.shiftPacks[0], Managers.Game.currentShiftPack);

		// Sixteen slots: the first is new, the rest of its row locked; the rows behind stars show what they need.
		Assert.NotNull(Slot(0));
		// Only buttons carrying shift-select data are counted, so other buttons on the screen are
		// left out.
		Assert.Equal(16, System.Array.FindAll((UIButton3D[])Object.FindObjectsOfType(typeof(UIButton3D)), b => b.GetComponent<BAG_ShiftSelectData>() != null).Length);
		Assert.Equal(3, Object.FindObjectsOfType(typeof(RowLock)).Length);
		Assert.Equal("0%", Screen<BAG_ShiftSelect>().percentageLabel.Text);

		Slot(0).Tap();
		WaitForTransition(GameState.GAMEPLAY);
		// The first slot of the first pack loads its level and sets the shift index to 0.
		Assert.Equal("BAG_Standard_01", loaded);
		Assert.Equal(0, Managers.Game.currentShiftPack.currentShiftIndex);
	}

	[Fact]
	public void APackOfEightShiftsShowsItsEightSlots()
	{
		Boot();
		// Removes shifts 8 to 15 of the sixteen after boot but before the shift screen is built,
		// leaving indices 0 to 7.
		Managers.Game.shiftPacks[0].shifts.RemoveRange(8, 8);
		Screen<BAG_MainMenu>().playButton.Tap();
		WaitForTransition(GameState.PACK_SELECT);
		System.Array.Find((PackSelectIcon[])Object.FindObjectsOfType(typeof(PackSelectIcon)), i => i.GetPack() == Managers.Game.shiftPacks[0]).tapButton.Tap();
		WaitForTransition(GameState.SHIFT_SELECT);
		// Slot(7) is the one labelled "8", the last shift left.
		Assert.NotNull(Slot(7));
		Assert.Equal(8, System.Array.FindAll((UIButton3D[])Object.FindObjectsOfType(typeof(UIButton3D)), b => b.GetComponent<BAG_ShiftSelectData>() != null).Length);
		Assert.Empty(Player.Errors);
	}

	[Fact]
	public void ALockedPackTellsTheStarsStillNeeded()
	{
		Boot();
		Screen<BAG_MainMenu>().playButton.Tap();
		WaitForTransition(GameState.PACK_SELECT);
		// Swiped to the second pack, Rampage, which needs 20 stars.
		Screen<BAG_PackSelect>().packSelectScrollList.ScrollToItem(1, 0f);
		PackSelectIcon[] icons = (PackSelectIcon[])Object.FindObjectsOfType(typeof(PackSelectIcon));
		// A tap on a locked pack opens the purchase popup instead of changing state, so no
		// transition is awaited.
		System.Array.Find(icons, i => i.GetPack() == Managers.Game.shiftPacks[1]).tapButton.Tap();
		// The fresh profile has 0 stars, so all 20 that the pack needs are still missing.
		Assert.Equal("Earn 20 more stars to open Rampage, or unlock the full game.", PopupManager.popupIAP.messageLabel.Text);
		Assert.Equal("Unlock", PopupManager.popupIAP.rightButton.Text);
	}

	[Fact]
	public void TheDoorsCarryTheirTextureOpenForPackSelectAndCloseBackOnTheMainMenu()
	{
		Boot();
		BAG_Frontend frontend = Screen<BAG_Frontend>();
		// On the first boot the managers made in the frontend's Awake start first, so the frontend bundle is loaded for its doors.
		Assert.Equal("BAG_UI_Main_Door", frontend.leftDoorSprite.renderer.material.mainTexture.name);
		Assert.Equal("BAG_UI_Main_Door", frontend.rightDoorSprite.renderer.material.mainTexture.name);
		Screen<BAG_MainMenu>().playButton.Tap();
		WaitForTransition(GameState.PACK_SELECT);
		// Running 1.5 seconds lets the door slide finish before the positions are read.
		Player.RunSeconds(1.5f);
		// The open doors sit at x -10 and 10, compared to three decimal places.
		Assert.Equal(-10f, frontend.leftDoorSprite.transform.localPosition.x, 3);
		Assert.Equal(10f, frontend.rightDoorSprite.transform.localPosition.x, 3);

		Screen<BAG_PackSelect>().backButton.Tap();
		WaitForTransition(GameState.MAIN_MENU);
		Player.RunSeconds(1.5f);
		// Back on the main menu both doors return to x 0.
		Assert.Equal(0f, frontend.leftDoorSprite.transform.localPosition.x, 3);
		Assert.Equal(0f, frontend.rightDoorSprite.transform.localPosition.x, 3);
	}

	[Fact]
	public void OptionsToggleTheSoundAndSaveIt()
	{
		Boot();
		BAG_MainMenu menu = Screen<BAG_MainMenu>();
		// The options button answers a press event rather than a tap.
		menu.optionsButton.Send(POINTER_INFO.INPUT_EVENT.PRESS);
		Player.RunSeconds(0.3f);
		// After 0.3 seconds the options have opened and the sound button sits at y 2.5.
		Assert.Equal(2.5f, menu.optionsScript.soundButton.transform.localPosition.y, 3);

		menu.optionsScript.soundButton.Tap();
		// One tap turns effects off in both the live settings and the saved profile, and shows the
		// icon's frame 1. A second tap turns them back on and shows frame 0.
		Assert.False(Settings.Audio.sfxEnabled);
		Assert.False(Managers.Profile.Settings_GetAudio());
		Assert.Equal(1, menu.optionsScript.soundToggleIcon.CurAnimIndex);
		menu.optionsScript.soundButton.Tap();
		Assert.True(Settings.Audio.sfxEnabled);
		Assert.Equal(0, menu.optionsScript.soundToggleIcon.CurAnimIndex);

		menu.optionsScript.trailerButton.Tap();
		// The player records opened URLs, so the assertion checks the trailer link was requested.
		Assert.Contains("http://www.example.com/trailer", Player.OpenedURLs);
		menu.optionsButton.Send(POINTER_INFO.INPUT_EVENT.PRESS);
		Player.RunSeconds(0.3f);
		// A second press closes the options and the sound button returns to y 0.
		Assert.Equal(0f, menu.optionsScript.soundButton.transform.localPosition.y, 3);
	}

	[Fact]
	public void TheLanguagePickerSwitchesTheLanguage()
	{
		Boot();
		BAG_MainMenu menu = Screen<BAG_MainMenu>();
		// The two flag buttons are found by object name.
		UIButton3D[] flags = System.Array.FindAll((UIButton3D[])Object.FindObjectsOfType(typeof(UIButton3D)), b => b.name == "FlagButton");
		Assert.Equal(2, flags.Length);
		Assert.Equal(0, menu.languageSelectScript.mainFlagIcon.CurAnimIndex);

		// With no language set, the flags open around the main flag's.
		LanguageManager.language = null;
		menu.languageButton.Tap();
		Player.RunSeconds(0.3f);
		// The flag showing frame 1 is taken as the French one, as the assertions on the language
		// name below bear out.
		UIButton3D french = System.Array.Find(flags, f => ((PackedSprite)f.Data).CurAnimIndex == 1);
		// With no language set, this flag has opened to y -2.
		Assert.Equal(-2f, french.transform.localPosition.y, 3);
		french.Tap();
		// The tap sets the live language, saves it to the profile and moves the main flag to the
		// same frame.
		Assert.Equal("French", LanguageManager.language.name);
		Assert.Equal("French", Managers.Profile.Settings_GetLanguage());
		Assert.Equal(1, menu.languageSelectScript.mainFlagIcon.CurAnimIndex);
	}

	[Fact]
	public void WithOneLanguageTheMenuComesUpWithoutItsPicker()
	{
		// Strips every language but English after the frontend is placed and before its start-up
		// runs. The picker's object then comes up inactive and nothing logs an error.
		Boot(() => LanguageManager.data.RemoveAll(d => d.languageName != "English"));
		Assert.False(Screen<BAG_MainMenu>().languageSelectScript.gameObject.active);
		Assert.Empty(Player.Errors);
	}

	[Fact]
	public void CreditsComeAndGo()
	{
		Boot();
		Screen<BAG_MainMenu>().infoButton.Tap();
		WaitForTransition(GameState.CREDITS);
		BAG_Credits credits = Screen<BAG_Credits>();
		// While the credits show, the panel manager's current panel is the credits' parent panel.
		// After going back it is the main menu's parent panel.
		Assert.Same(credits.transform.parent.GetComponent<UIPanel>(), credits.frontendPanelManager.CurrentPanel);
		Assert.Equal("1.0", credits.versionNumberLabel.Text);
		// The erase button stays hidden on this screen.
		Assert.True(credits.eraseButton.IsHidden());
		credits.websiteButton.Tap();
		Assert.Contains("http://www.example.com/", Player.OpenedURLs);

		credits.backButton.Tap();
		WaitForTransition(GameState.MAIN_MENU);
		Assert.Same(Screen<BAG_MainMenu>().transform.parent.GetComponent<UIPanel>(), credits.frontendPanelManager.CurrentPanel);
	}

	[Fact]
	public void AResetReloadsTheLevel()
	{
		Boot();
		Managers.Game.currentShiftPack = Managers.Game.shiftPacks[0];
		Screen<BAG_MainMenu>().playButton.Tap();
		WaitForTransition(GameState.PACK_SELECT);
		int loads = 0;
		// Counts every level load from here on: the shift load and the reset's reload together
		// give 2.
		Player.LevelLoaded += level => loads++;
		Managers.Game.currentShiftPack = Managers.Game.shiftPacks[3];
		// LoadShift on the fourth pack loads its level directly, without going through the shift
		// screen.
		Managers.Game.LoadShift(0);
		WaitForTransition(GameState.GAMEPLAY);
		Assert.Equal("BAG_UltimateBagger", Application.loadedLevelName);
		Managers.Game.ResetLevel();
		WaitForTransition(GameState.GAMEPLAY);
		Assert.Equal(2, loads);
		// A reset marks the shift as restarted.
		Assert.True(Managers.Game.restartedShift);
	}

	[Fact]
	public void ALockedRowOfAnOpenPackOffersItsUnlockAndButtonsIgnoreSpam()
	{
		// A profile where the rampage pack is open.
		DataFile profile = new DataFile(System.IO.Path.Combine(dataPath, "profile0.txt"));
		// The profile's unlocked key is prefixed with "2" and set true, then written to disk
		// before Boot so the profile loads with it.
		profile.SetBool("2" + BAG_Profile.unlocked, true);
		profile.Flush(false);
		Boot();

		BAG_MainMenu menu = Screen<BAG_MainMenu>();
		menu.optionsButton.Send(POINTER_INFO.INPUT_EVENT.PRESS);
		menu.optionsScript.feedbackButton.Tap();
		// Two quick taps on the feedback button must open its URL only once. Assert.Single checks
		// that exactly one recorded URL equals it.
		menu.optionsScript.feedbackButton.Tap();
		Assert.Single(Player.OpenedURLs, "http://www.example.com/feedback");

		menu.playButton.Tap();
		WaitForTransition(GameState.PACK_SELECT);
		PackSelectIcon rampage = System.Array.Find((PackSelectIcon[])Object.FindObjectsOfType(typeof(PackSelectIcon)), i => i.GetPack() == Managers.Game.shiftPacks[1]);
		// A swipe brings the rampage card to the middle, then a tap takes it.
		Screen<BAG_PackSelect>().packSelectScrollList.ScrollToItem(1, 0.3f);
		rampage.tapButton.Tap();
		WaitForTransition(GameState.SHIFT_SELECT);

		RowLock rowLock = (RowLock)Object.FindObjectOfType(typeof(RowLock));
		// The first row lock of this pack shows that 28 stars are needed.
		Assert.Equal("28", rowLock.GetComponentInChildren<SpriteText>().Text);
		Player.RunFrame();
		rowLock.GetComponentInChildren<UIButton3D>().Tap();
		Assert.True(PopupManager.popupIAP != null);
		// Tapping the lock's button opens the purchase popup, whose message repeats the same 28.
		Assert.Contains("28", PopupManager.popupIAP.messageLabel.Text);
	}
}
