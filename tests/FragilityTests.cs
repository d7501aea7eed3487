using UnityEngine;
using Xunit;

public class FragilityTests : PlayerTest
{
	[Fact]
	public void TheStressTimerHoldsWhilePausedAndGoesOnWhenResumed()
	{
		StartManagers();
		SceneObjects.Level<BAG_SingleBagMode>(typeof(BAG_SingleBagScoringHooks), SceneObjects.ScoreGoal(100, 200, 300));
		BAG_Fragility fragility = SceneObjects.Grocery(GroceryType.EGGS, 1, 1, Vector3.zero, typeof(BAG_Fragility)).GetComponent<BAG_Fragility>();
		BAG_FragilityTimer timer = ((GameObject)Object.Instantiate(Settings.Gameplay.fragilityTimerPrefab)).GetComponent<BAG_FragilityTimer>();
		Player.RunFrame();

		timer.StartTimer(4f, fragility);
		Player.RunSeconds(1.2f);
		Assert.Equal("3", timer.timerLabel.Text);

		timer.PauseTimer();
		Player.RunSeconds(5f);
		Assert.True(timer != null);
		Assert.Equal("3", timer.timerLabel.Text);

		timer.ResumeTimer();
		Player.RunSeconds(1f);
		Assert.Equal("2", timer.timerLabel.Text);
		Assert.Empty(Player.Errors);
	}
}
