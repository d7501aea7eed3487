/*
 * Checks that a tap on the pause panel hitting no button resumes the game and restores normal time
 * scale.
 */
using UnityEngine;
using Xunit;

public class PanelTests : PlayerTest
{
	[Fact]
	public void ATapOutsideTheButtonsResumesThePausedGame()
	{
		StartManagers();
		SceneObjects.Level<BAG_SingleBagMode>(typeof(BAG_SingleBagScoringHooks), SceneObjects.ScoreGoal(100, 200, 300));
		BAG_Paused paused = SceneObjects.Inactive("Pause", typeof(BAG_Paused)).GetComponent<BAG_Paused>();
		// The script is disabled before activation so its Start and Update do not run; the pause
		// and Show are done by hand.
		paused.enabled = false;
		paused.gameObject.SetActive(true);

		Managers.Game.PauseGame();
		paused.Show();
		Managers.EZGUI.SendPointerEvent(new POINTER_INFO { evt = POINTER_INFO.INPUT_EVENT.TAP });

		Assert.False(Managers.Game.gamePaused);
		Assert.Equal(1f, Time.timeScale);
	}
}
