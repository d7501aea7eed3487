/*
 * Drives a single-bag level placed from SingleBagLevel.prefab through its intro, pause panel and
 * results screens, and checks labels, gameplay state and which scene reloads. Level must run first
 * in each test: it starts the managers and sets the current pack and shift before the scene loads,
 * so labels and unlocks come from that shift. Results builds on Level. It taps Play, then waits
 * until the results replay button is enabled, so the failure tests can read labels and tap buttons
 * straight away.
 */
using UnityEngine;
using Xunit;

/// The intro, pause and results panels of a placed single-bag level.
public class LevelPanelTests : PlayerTest
{
	/// <summary>
	/// Set by Level to the intro panel once the level shows; every test reaches Play through it.
	/// </summary>
	private BAG_Intro intro;

	private void Level()
	{
		StartManagers();
		// The pack and shift index are chosen before the load so the intro names this shift
		// ("Shift 1-1") and a win or loss applies to this pack's next shift.
		ShiftPack pack = Managers.Game.shiftPacks[0];
		Managers.Game.currentShiftPack = pack;
		pack.currentShiftIndex = 0;
		intro = SceneObjects.StartLevel("SingleBagLevel.prefab", "BAG_Standard_01");
	}

	[Fact]
	public void TheIntroWaitsUntilTheScreenIsTapped()
	{
		Level();
		Assert.Equal("Shift 1-1", intro.shiftNameLabel.Text);
		Assert.Equal("- - -", intro.scoreLabel.Text);
		// Three seconds pass with no tap, and the intro must still hold the shift in INTRO rather
		// than start on a timer.
		Player.RunSeconds(3f);
		Assert.Equal(GameplayState.INTRO, Managers.Game.currentShift.gameplayState);

		// A tap that lands on something other than a button goes on, as Play does.
		UIButton3D somewhere = new GameObject("Somewhere").AddComponent<UIButton3D>();
		Managers.EZGUI.SendPointerEvent(new POINTER_INFO { evt = POINTER_INFO.INPUT_EVENT.TAP, targetObj = somewhere });
		// The wait's result is asserted, so a wait that runs out fails the test instead of going
		// on.
		Assert.True(Player.RunUntil(() => Managers.Game.currentShift.gameplayState == GameplayState.PLACEMENT, 60));
		// The intro may be destroyed (a destroyed Unity object compares equal to null) or only
		// deactivated; either passes.
		Assert.True(intro == null || !intro.gameObject.activeSelf);

		// Once play has started, a tap is the game's again: the intro no longer hides and stops input.
		Managers.EZGUI.SendPointerEvent(new POINTER_INFO { evt = POINTER_INFO.INPUT_EVENT.TAP, targetObj = somewhere });
		Player.RunSeconds(1f);
		// Input must stay active after the second tap, so the intro no longer swallows it.
		Assert.True(Managers.Game.inputActive);
	}

	[Fact]
	public void PausingShowsThePanelWhichResumesAndRestarts()
	{
		Level();
		intro.playButton.Tap();
		Assert.True(Player.RunUntil(() => Managers.Game.currentShift.gameplayState == GameplayState.PLACEMENT, 60));
		BAG_HUD hud = Managers.Game.currentShift.hud;
		// The panel is found once and checked across both pauses; while hidden it sits at x -30,
		// and shown it is at x 0.
		BAG_Paused paused = (BAG_Paused)Object.FindObjectOfType(typeof(BAG_Paused));

		hud.pauseButton.Tap();
		Assert.True(Managers.Game.gamePaused);
		// Pausing also freezes game time.
		Assert.Equal(0f, Time.timeScale);
		Assert.Equal(0f, paused.transform.position.x);
		paused.playButton.Tap();
		Assert.False(Managers.Game.gamePaused);
		Assert.Equal(-30f, paused.transform.position.x);

		// The handler is attached before Restart is tapped so it catches the name of the scene the
		// restart loads.
		string reloaded = null;
		Player.LevelLoaded += level => reloaded = level;
		hud.pauseButton.Tap();
		paused.restartButton.Tap();
		Assert.False(Managers.Game.gamePaused);
		// The restart is flagged on the game manager as well as unpausing.
		Assert.True(Managers.Game.restartedShift);
		Assert.True(Player.RunUntil(() => reloaded != null, 90));
		Assert.Equal("BAG_Standard_01", reloaded);
	}

	[Fact]
	public void TheResultsTallyTheScoreIntoStarsAndShowTheMedals()
	{
		Level();
		intro.playButton.Tap();
		// The level is left up to 30 * 60 frames to play out on its own, with no input.
		Assert.True(Player.RunUntil(() => Object.FindObjectOfType(typeof(BAG_Results)) != null, 30 * 60));
		BAG_Results results = (BAG_Results)Object.FindObjectOfType(typeof(BAG_Results));
		// Next stays disabled while the tally is still running.
		Assert.False(results.nextButton.controlIsEnabled);

		// The tally rolls on the wall clock; a touch let go skips it to the end.
		Player.RunFrames(2);
		Input.touchesValue = new[] { new Touch { phase = TouchPhase.Began } };
		Player.RunFrame();
		// Clearing the touches is the release that ends the touch begun a frame earlier.
		Input.touchesValue = new Touch[0];
		Assert.True(Player.RunUntil(() => results.nextButton.controlIsEnabled, 30 * 30));

		// The star thresholds are 20, 40 and 1,000. The score of 500 passes the first two, so
		// those fills are at full scale, and the third stays at zero.
		Assert.Equal(new[] { "20", "40", "1,000" }, System.Array.ConvertAll(results.starValueLabels, l => l.Text));
		Assert.Equal(Vector3.one, results.starFillSprites[0].transform.localScale);
		Assert.Equal(Vector3.one, results.starFillSprites[1].transform.localScale);
		Assert.Equal(Vector3.zero, results.starFillSprites[2].transform.localScale);
		Assert.Contains(results.GetComponentsInChildren<SpriteText>(), l => l.Text == "500");
		// The silver medal's sprite is shown.
		Assert.False(results.medalsComponent.silverMedal.GetComponentInChildren<PackedSprite>().IsHidden());
	}

	/// Plays the level to its results, once their buttons take taps.
	private BAG_Results Results()
	{
		intro.playButton.Tap();
		Assert.True(Player.RunUntil(() => Object.FindObjectOfType(typeof(BAG_Results)) != null, 30 * 60));
		BAG_Results results = (BAG_Results)Object.FindObjectOfType(typeof(BAG_Results));
		// Waiting on the replay button lets the tally finish, as the Next button shows in the
		// tally test.
		Assert.True(Player.RunUntil(() => results.replayButton.controlIsEnabled, 30 * 30));
		Player.RunFrames(2);
		return results;
	}

	[Fact]
	public void ALevelFailedOnTimeShowsWhyAndItsTimeLimitInItsResults()
	{
		Level();
		// With blocking on failure, the level's timeout becomes a failed result, which also keeps
		// the next shift locked.
		GameObject.Find("TimeLimit").GetComponent<BAG_GoalTimeLimit>().progressionResult = ProgressionResult.Block_Progression_OnFailure;
		BAG_Results results = Results();

		Assert.Equal("Time ran out.", results.failureLabel.Text);
		Assert.Equal("0:04", GameObject.Find("ResultsIcon(Clone)").GetComponentInChildren<SpriteText>().Text);
		// A blocked failure leaves shift index 1 of the first pack locked.
		Assert.False(Managers.Game.shiftPacks[0].IsShiftUnlocked(1));
	}

	[Fact]
	public void ALevelFailedOnItsBagCountShowsItAndTakesATapOnReplay()
	{
		Level();
		// The level's end conditions also hold a bag count of none, which the bag finished at the end of time breaks.
		BAG_GoalBagCount bagCount = new GameObject("BagCount").AddComponent<BAG_GoalBagCount>();
		// A maximum of zero bags with blocking failure means the first finished bag fails the
		// level.
		bagCount.maxNumBags = 0;
		bagCount.progressionResult = ProgressionResult.Block_Progression_OnFailure;
		BAG_BaseMode mode = Managers.Game.currentShift;
		// Both arrays are replaced together, each keeping its first entry and adding the same
		// goal, so conditions and goals stay index-aligned.
		mode.endConditions = new[] { mode.endConditions[0], bagCount.gameObject };
		mode.endConditionGoals = new[] { mode.endConditionGoals[0], bagCount };
		BAG_Results results = Results();

		Assert.Equal("You used too many bags.", results.failureLabel.Text);
		Assert.Equal("0", GameObject.Find("ResultsBagCount(Clone)").GetComponentInChildren<SpriteText>().Text);
		string reloaded = null;
		Player.LevelLoaded += level => reloaded = level;
		// Replay reloads the same level scene, which the handler catches by name.
		results.replayButton.Tap();
		Assert.True(Player.RunUntil(() => reloaded != null, 90));
		Assert.Equal("BAG_Standard_01", reloaded);
	}
}

public class TutorialFadeTests : PlayerTest
{
	[Fact]
	public void ATutorialHintFadesInWhenTheShiftStartsAndOutAfterItsTime()
	{
		StartManagers();
		GameObject hint = new GameObject("Hint");
		SimpleSprite sprite = hint.AddComponent<SimpleSprite>();
		hint.AddComponent<BAG_TutorialFadeInOut>();
		Player.RunFrame();
		// On its first frame, before any event, the hint's sprite is made fully transparent.
		Assert.Equal(0f, sprite.Color.a);

		// The shift-start event begins the fade: alpha is 0.5 after 1.1 s and back to 0 after 5.3
		// s in all, checked to three decimal places.
		Managers.Events.FireEvent(new EventBase(EventKind.EventShiftStarted));
		Player.RunSeconds(1.1f);
		Assert.Equal(0.5f, sprite.Color.a, 3);
		Player.RunSeconds(4.2f);
		Assert.Equal(0f, sprite.Color.a, 3);
	}
}
