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

	private BAG_BaseMode mode;


	/// The bag is finished and taken away, and a new one comes, as the bag check does.
	private void NextBag()
	{
		Managers.Events.FireEvent(new EventBase(EventKind.EventBagFinished, mode.bag.bagData));
		Object.Destroy(mode.bag.gameObject);
		mode.NewBag();
		Player.RunFrame();
	}

	[Fact]
	public void TouchingGroceriesOfAGroupTriggerItOnceWithinItsCaps()
	{
		StartManagers();
		BAG_GoalScore score = SceneObjects.ScoreGoal(100, 200, 300);
		mode = SceneObjects.Level<BAG_SingleBagMode>(typeof(BAG_SingleBagScoringHooks), score);
		BAG_GoalGroupGroceries goal = new GameObject("GroupGoal").AddComponent<BAG_GoalGroupGroceries>();
		goal.predefinedGroup = new Group("Breakfast");
		mode.goals = new BAG_Goal[] { goal };
		mode.NewBag();
		mode.gameplayState = GameplayState.PLACEMENT;
		Group breakfast = Managers.Grouping.groups[0];

		// Milk and cereal apart: no grouping.
		SceneObjects.Bagged("Milk.prefab", 0, 0);
		SceneObjects.Bagged("Cereal.prefab", 4, 0);
		Player.RunFrames(3);
		Assert.Equal(0, breakfast.levelTriggerCount);
		Assert.False(goal.MedalConditionsMet());

		// A cereal dropped beside the milk triggers it once when it lands, and its bonus comes after its delay.
		SceneObjects.Bagged("Cereal.prefab", 1, 4);
		Player.RunSeconds(1f);
		Assert.Equal(1, breakfast.levelTriggerCount);
		Assert.True(goal.MedalConditionsMet());
		Assert.Contains((BAG_TextEffect[])Object.FindObjectsOfType(typeof(BAG_TextEffect)), e => e.GetComponent<SpriteText>().Text == "Breakfast!\n+50");
		Player.RunSeconds(1f);
		Assert.Equal(10f + 20f + 20f + 50f, score.goalValue);

		// A second pair in the same bag is over the bag's cap; after the bag it counts again, up to the level's cap.
		SceneObjects.Bagged("Milk.prefab", 7, 0);
		SceneObjects.Bagged("Cereal.prefab", 5, 6);
		Player.RunSeconds(1f);
		Assert.Equal(1, breakfast.levelTriggerCount);
		// Without a cap per bag a new pair fires, though the used pair is found first.
		breakfast.maxTriggersPerBag = 0;
		SceneObjects.Bagged("Milk.prefab", 3, 6);
		Player.RunSeconds(1f);
		Assert.Equal(2, breakfast.levelTriggerCount);
		breakfast.maxTriggersPerBag = 1;
		breakfast.levelTriggerCount = 1;
		NextBag();
		SceneObjects.Bagged("Milk.prefab", 0, 0);
		SceneObjects.Bagged("Cereal.prefab", 1, 4);
		Player.RunSeconds(1f);
		Assert.Equal(2, breakfast.levelTriggerCount);

		breakfast.levelTriggerCount = breakfast.maxTriggersPerLevel;
		NextBag();
		SceneObjects.Bagged("Milk.prefab", 0, 0);
		SceneObjects.Bagged("Cereal.prefab", 1, 4);
		Player.RunSeconds(1f);
		Assert.Equal(breakfast.maxTriggersPerLevel, breakfast.levelTriggerCount);
	}
}
