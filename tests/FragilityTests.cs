/*
 * Checks the fragility stress timer on its own, and the weight that bagged milk puts on eggs
 * below. At the break line the eggs break at once. At the stress line a timer starts and breaks
 * them when it ends, and below both lines nothing breaks.
 */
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
		// Four seconds less 1.2 leaves 2.8, shown as 3.
		Assert.Equal("3", timer.timerLabel.Text);

		timer.PauseTimer();
		Player.RunSeconds(5f);
		// Five paused seconds exceed the 4-second timer, yet the timer still exists.
		Assert.True(timer != null);
		Assert.Equal("3", timer.timerLabel.Text);

		timer.ResumeTimer();
		Player.RunSeconds(1f);
		// Resumed from 2.8, one more second leaves 1.8, shown as 2.
		Assert.Equal("2", timer.timerLabel.Text);
		Assert.Empty(Player.Errors);
	}
}

public class WeightTests : PlayerTest
{
	private BAG_SingleBagMode mode;
	private int breaks;


	/// <summary>
	/// Eggs take row 0 and each milk sits two rows above the last, at rows 1, 3 and 5, so all the
	/// weight rests on the eggs.
	/// </summary>
	private BAG_Grocery EggsUnderMilk(int milks)
	{
		StartManagers();
		mode = SceneObjects.Level<BAG_SingleBagMode>(typeof(BAG_SingleBagScoringHooks), SceneObjects.ScoreGoal(100, 200, 300));
		mode.NewBag();
		Managers.Events.AddListener(e => breaks++, EventKind.EventGroceryBroken);
		BAG_Grocery eggs = SceneObjects.Bagged("Eggs.prefab", 0, 0);
		for (int i = 0; i < milks; i++) SceneObjects.Bagged("Milk.prefab", 0, 1 + 2 * i);
		mode.gameplayState = GameplayState.PLACEMENT;
		return eggs;
	}

	[Fact]
	public void WeightAtTheBreakThresholdBreaksTheGroceryBelow()
	{
		// Three milks of weight 4 pass 12 down: past the eggs' 10, so they break at once.
		BAG_Grocery eggs = EggsUnderMilk(3);
		// Three frames let the weight from above reach the eggs.
		Player.RunFrames(3);
		Assert.Equal(12f, eggs.fragility.weightFromAbove);
		Assert.True(eggs.groceryData.isBroken);
		Assert.Equal(1, breaks);
		Assert.Empty(Player.Errors);
	}

	[Fact]
	public void WeightPastTheStressThresholdBreaksWhenItsTimerRunsOut()
	{
		// Two milks pass 8: the stress line, not the break line.
		BAG_Grocery eggs = EggsUnderMilk(2);
		Player.RunFrames(3);
		Assert.Equal(8f, eggs.fragility.weightFromAbove);
		Assert.False(eggs.groceryData.isBroken);
		Player.RunSeconds(1f);
		Assert.NotNull(Object.FindObjectOfType(typeof(BAG_FragilityTimer)));
		Assert.False(eggs.groceryData.isBroken);
		Player.RunSeconds(4f);
		Assert.True(eggs.groceryData.isBroken);
		Assert.Null(Object.FindObjectOfType(typeof(BAG_FragilityTimer)));

		// One milk stays under the stress line.
		Player.Reset(dataPath);
		// breaks is a field of the test and is not reset by Player.Reset, so it is zeroed by hand
		// before the second level.
		breaks = 0;
		eggs = EggsUnderMilk(1);
		Player.RunSeconds(6f);
		Assert.Equal(4f, eggs.fragility.weightFromAbove);
		Assert.Equal(0, breaks);
	}
}
