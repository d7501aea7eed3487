using UnityEngine;
using Xunit;

public class GroupingTests : PlayerTest
{
	[Fact]
	public void EachLevelStartsTheGroupingCapsAgain()
	{
		StartManagers();
		Group breakfast = Managers.Grouping.groups[0];
		breakfast.levelTriggerCount = breakfast.maxTriggersPerLevel;

		SceneObjects.Level<BAG_SingleBagMode>(typeof(BAG_SingleBagScoringHooks), SceneObjects.ScoreGoal(100, 200, 300));
		Assert.Equal(0, breakfast.levelTriggerCount);
	}
}
