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

		Assert.True(Player.RunUntil(() => FlurryAndroid.events.Exists(e => e.StartsWith("Level : Start")), 1000));
		Assert.Contains("Level : Start : 03 ULB -001", FlurryAndroid.events);
	}
}
