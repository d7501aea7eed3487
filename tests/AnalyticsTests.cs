using UnityEngine;
using Xunit;

public class AnalyticsTests : PlayerTest
{
	[Fact]
	public void ALevelIsLoggedUnderItsOwnTypeName()
	{
		StartManagers();
		FlurryAndroid.events.Clear();
		SceneObjects.Level<BAG_SingleBagMode>(typeof(BAG_ExpressLaneScoringHooks), SceneObjects.ScoreGoal(100, 200, 300));
		Assert.Equal(LevelType.UltimateBagger, Managers.Game.currentShift.levelType);

		Assert.True(Player.RunUntil(() => FlurryAndroid.events.Contains("Level : Start : 03 ULB -001"), 1000));
		Assert.DoesNotContain("Level : Start : 03 ENR -001", FlurryAndroid.events);
	}
}
