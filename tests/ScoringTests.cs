using UnityEngine;
using Xunit;

public class ScoringTests : PlayerTest
{
	private void Add(BAG_Grocery grocery, float secondsLater)
	{
		Player.RunSeconds(secondsLater);
		Managers.Events.FireEvent(new EventGroceryAdded(grocery.groceryData));
	}

	[Fact]
	public void SpeedBaggerPaysWhenItsItemsCameWithinItsTimeLimit()
	{
		StartManagers();
		BAG_GoalScore goal = SceneObjects.ScoreGoal(100, 200, 300);
		SceneObjects.Level<BAG_SingleBagMode>(typeof(BAG_SingleBagScoringHooks), goal);
		BAG_Grocery milk = SceneObjects.Grocery(GroceryType.MILK, 1, 2, Vector3.zero);

		// Items 3.5 s apart never fill a queue within its limit: plain points only.
		for (int i = 0; i < 4; i++) Add(milk, 3.5f);
		Assert.Equal(40f, goal.goalValue);

		// The last four added within 3 s pay the speed bagger bonus, and its queue starts again.
		for (int i = 0; i < 3; i++) Add(milk, 0.5f);
		Assert.Equal(70f + 250f, goal.goalValue);
		Assert.Contains((BAG_TextEffect[])Object.FindObjectsOfType(typeof(BAG_TextEffect)), e => e.GetComponent<SpriteText>().Text == "Speed Bagger!\n+250");
		for (int i = 0; i < 3; i++) Add(milk, 0.5f);
		Assert.Equal(100f + 250f, goal.goalValue);

		// The fourth since the bonus pays it again, and the last eight within 6 s pay the super bonus.
		Add(milk, 0.5f);
		Assert.Equal(110f + 250f + 250f + 500f, goal.goalValue);
		Assert.Empty(Player.Errors);
	}
}
