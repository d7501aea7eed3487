/*
 * Fires game events through the event manager at each goal component and reads its medal and end
 * conditions. For the star goals the tests set goalValue and read the stars earned. Goal<T> starts
 * the managers and builds a single-bag level with a 100/200/300 score goal. It spawns a milk and
 * an eggs grocery into the fields read by the tests, then adds the goal under test to a new
 * object. Assertions follow FireEvent with no frames run, so the goals must update within the
 * event. Only the time-based goals need the player to run seconds.
 */
using UnityEngine;
using Xunit;

/// Each goal's medal and end conditions on both sides of its threshold, and the star goals.
public class GoalTests : PlayerTest
{
	/// <summary>
	/// Filled by Goal&lt;T&gt;, and null in a test that does not call it.
	/// </summary>
	private GroceryData milk, eggs;

	private T Goal<T>() where T : BAG_Goal
	{
		StartManagers();
		SceneObjects.Level<BAG_SingleBagMode>(typeof(BAG_SingleBagScoringHooks), SceneObjects.ScoreGoal(100, 200, 300));
		milk = SceneObjects.Grocery(GroceryType.MILK, 1, 2, Vector3.zero).groceryData;
		eggs = SceneObjects.Grocery(GroceryType.EGGS, 2, 1, new Vector3(3, 0, 0)).groceryData;
		return new GameObject(typeof(T).Name).AddComponent<T>();
	}

	private static void Fire(EventBase e) { Managers.Events.FireEvent(e); }
	/// <summary>
	/// Wraps only a fullness percentage in a bag-finished event, the one value the bag goals read.
	/// </summary>
	private static void BagFinished(float fullness) { Fire(new EventBase(EventKind.EventBagFinished, new BagData { fullnessPercent = fullness })); }

	[Fact]
	public void DontBreakHoldsUpToItsLimitOfItsGroceries()
	{
		BAG_GoalDontBreakGrocery goal = Goal<BAG_GoalDontBreakGrocery>();
		goal.maxBrokenGroceries = 1;
		goal.groceryToAvoidBreaking = GroceryType.EGGS;
		// Only eggs count here, so the milk break is ignored. One egg broken is within the limit
		// of 1, so the medal holds and the shift has not ended.
		Fire(new EventGroceryBroken(milk));
		Fire(new EventGroceryBroken(eggs));
		Assert.True(goal.MedalConditionsMet());
		Assert.False(goal.EndConditionsMet());
		// An egg falling off the conveyor counts as well, giving 2 against a limit of 1, which
		// loses the medal and meets the end condition.
		Fire(new EventGroceryFellOffConveyor(eggs));
		Assert.False(goal.MedalConditionsMet());
		Assert.True(goal.EndConditionsMet());
	}

	[Fact]
	public void BreakGroceryNeedsItsCountOfItsGroceries()
	{
		BAG_GoalBreakGrocery goal = Goal<BAG_GoalBreakGrocery>();
		goal.numBrokenGroceries = 2;
		goal.groceryToBreak = GroceryType.MILK;
		// Only milk counts: after one milk and one egg break the count is 1 of 2. End conditions
		// read true while the count is short and false once it is reached.
		Fire(new EventGroceryBroken(milk));
		Fire(new EventGroceryBroken(eggs));
		Assert.False(goal.MedalConditionsMet());
		Assert.True(goal.EndConditionsMet());
		Fire(new EventGroceryBroken(milk));
		Assert.True(goal.MedalConditionsMet());
		Assert.False(goal.EndConditionsMet());
	}

	[Fact]
	public void BagGoalsCountAndMeasureFinishedBags()
	{
		BAG_GoalBagCount count = Goal<BAG_GoalBagCount>();
		count.maxNumBags = 2;
		BAG_GoalAverageBagFullness average = new GameObject("Average").AddComponent<BAG_GoalAverageBagFullness>();
		average.bagFullnessThreshold = 60f;
		BAG_GoalSingleBagFullness single = new GameObject("Single").AddComponent<BAG_GoalSingleBagFullness>();
		single.bagFullnessThreshold = 75f;

		// Two bags meet the limit of 2, so the medal holds until a third bag. The average is
		// (50+80)/2 = 65, at least 60. The 80 bag already passes the single-bag threshold of 75.
		BagFinished(50f);
		BagFinished(80f);
		Assert.True(count.MedalConditionsMet());
		Assert.False(count.EndConditionsMet());
		Assert.True(average.MedalConditionsMet());
		Assert.True(single.MedalConditionsMet());

		// A third bag breaks the limit of 2 and drops the average to (50+80+20)/3 = 50, below 60.
		// The single-bag goal stays met.
		BagFinished(20f);
		Assert.False(count.MedalConditionsMet());
		Assert.False(average.MedalConditionsMet());
		Assert.True(single.MedalConditionsMet());
	}

	[Fact]
	public void BaggedCountsAddsAndTakesBackBreaks()
	{
		BAG_GoalGroceriesBagged goal = Goal<BAG_GoalGroceriesBagged>();
		goal.numberToBag = 2;
		goal.decrementOnGroceryBroken = true;
		Fire(new EventGroceryAdded(milk));
		Assert.False(goal.MedalConditionsMet());
		Fire(new EventGroceryAdded(eggs));
		// A grocery falling off the conveyor does not subtract, so two added still meet 2.
		Fire(new EventGroceryFellOffConveyor(milk));
		Assert.True(goal.MedalConditionsMet());
		// With decrementOnGroceryBroken set, a break subtracts one, leaving 1 of 2.
		Fire(new EventGroceryBroken(eggs));
		Assert.False(goal.MedalConditionsMet());
	}

	[Fact]
	public void ASmashStreakNeedsItsBreaksWithinItsTime()
	{
		BAG_GoalSmashStreak goal = Goal<BAG_GoalSmashStreak>();
		goal.numBrokenGroceries = 3;
		goal.timeLimit = 1f;
		for (int i = 0; i < 3; i++)
		{
			Fire(new EventGroceryBroken(milk));
			// Breaks 1.2 seconds apart are each beyond the 1-second limit, so no streak reaches 3.
			Player.RunSeconds(1.2f);
		}
		Assert.False(goal.MedalConditionsMet());
		for (int i = 0; i < 3; i++)
		{
			Fire(new EventGroceryBroken(milk));
			// Breaks 0.3 seconds apart put all three within the 1-second limit.
			Player.RunSeconds(0.3f);
		}
		Assert.True(goal.MedalConditionsMet());
	}

	[Fact]
	public void TheTimeLimitRunsOnlyInPlayAndEndsTheShiftAtZero()
	{
		BAG_GoalTimeLimit goal = Goal<BAG_GoalTimeLimit>();
		goal.timeLimit = 1f;
		// Outside placement the clock does not run, so 2 seconds pass without ending the shift.
		Player.RunSeconds(2f);
		Assert.False(goal.EndConditionsMet());
		Managers.Game.currentShift.gameplayState = GameplayState.PLACEMENT;
		Player.RunSeconds(0.5f);
		Assert.False(goal.EndConditionsMet());
		Assert.True(goal.MedalConditionsMet());
		// 0.5 + 0.6 = 1.1 seconds of placement pass the 1-second limit, ending the shift with the
		// medal still held. A further 1.1 seconds loses the medal.
		Player.RunSeconds(0.6f);
		Assert.True(goal.EndConditionsMet());
		Assert.True(goal.MedalConditionsMet());
		Player.RunSeconds(1.1f);
		Assert.False(goal.MedalConditionsMet());
	}

	[Fact]
	public void UprightAndComboGoalsReadTheShift()
	{
		BAG_GoalGroceriesUpright upright = Goal<BAG_GoalGroceriesUpright>();
		BAG_Customer customer = SceneObjects.Inactive("Customer", typeof(BAG_Customer)).GetComponent<BAG_Customer>();
		Managers.Game.currentShift.customers = new[] { customer };
		BagData bag = new BagData { groceries = new System.Collections.Generic.List<GroceryData> { milk } };
		customer.customerData.bags.Add(bag);
		Assert.True(upright.MedalConditionsMet());
		milk.orientation = Orientation.LEFT;
		// Turning the bagged milk left fails the upright check.
		Assert.False(upright.MedalConditionsMet());
		upright.groceryToHaveUpright = GroceryType.EGGS;
		// Once the target is eggs, which are in no bag, the leftward milk no longer matters.
		Assert.True(upright.MedalConditionsMet());

		BAG_GoalDestructionCombo combo = new GameObject("Combo").AddComponent<BAG_GoalDestructionCombo>();
		combo.comboLength = 2;
		Fire(new EventGroceryBroken(milk));
		Player.RunSeconds(0.5f);
		// Half a second after a single break, the combo of 2 is not met.
		Assert.False(combo.MedalConditionsMet());
		Fire(new EventGroceryBroken(milk));
		Player.RunSeconds(2.5f);
		// After a second break and 2.5 seconds more, the combo of 2 counts.
		Assert.True(combo.MedalConditionsMet());
	}

	[Fact]
	public void StarGoalsGiveStarsAtTheirThresholds()
	{
		StartManagers();
		BAG_GoalScore score = SceneObjects.ScoreGoal(100, 200, 300);
		float[] percents = new float[3];
		score.goalValue = 99;
		// 99 is below the first threshold of 100, so no star is earned.
		Assert.Equal(0, score.GetStarsAchieved());
		score.goalValue = 250;
		Assert.Equal(2, score.GetStarsAchieved());
		score.GetStarPercents(ref percents);
		// At 250 the first two stars are full and the third is (250-200)/(300-200) = 0.5.
		Assert.Equal(new[] { 1f, 1f, 0.5f }, percents);
		score.goalValue = 300;
		Assert.Equal(3, score.GetStarsAchieved());
		// The star index is zero-based, so index 1 gives the second threshold, 200.
		Assert.Equal(200f, score.GetStarValue(1));

		BAG_GoalItemsBagged items = SceneObjects.StarGoal<BAG_GoalItemsBagged>();
		items.baggedForOneStar = 2; items.baggedForTwoStars = 4; items.baggedForThreeStars = 6;
		items.goalValue = 4;
		// 4 bagged reaches the two-star count of 4 but not the three-star count of 6.
		Assert.Equal(2, items.GetStarsAchieved());

		BAG_GoalDestroyGroceries destroyed = SceneObjects.StarGoal<BAG_GoalDestroyGroceries>();
		destroyed.destroyedForOneStar = 1; destroyed.destroyedForTwoStars = 5; destroyed.destroyedForThreeStars = 10;
		destroyed.goalValue = 0;
		Assert.Equal(0, destroyed.GetStarsAchieved());
		destroyed.goalValue = 10;
		Assert.Equal(3, destroyed.GetStarsAchieved());

		// Elapsed time: quicker is better, and a time past every threshold still earns one star.
		BAG_GoalTimeElapsed elapsed = SceneObjects.StarGoal<BAG_GoalTimeElapsed>();
		elapsed.oneStarSeconds = 90; elapsed.twoStarSeconds = 60; elapsed.threeStarSeconds = 30;
		// 45 seconds is within 60 but not 30, so two stars.
		elapsed.goalValue = 45;
		Assert.Equal(2, elapsed.GetStarsAchieved());
		elapsed.goalValue = 200;
		Assert.Equal(1, elapsed.GetStarsAchieved());
		// Index 1 is the two-star time of 60 seconds, formatted as minutes and seconds.
		Assert.Equal("1:00", elapsed.GetFormattedStarValue(1));
	}
}
