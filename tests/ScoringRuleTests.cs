/*
 * Runs each scoring-rules component under a bare single-bag mode object and checks its effect on
 * the star goal's value or a time limit's remaining seconds. Level builds the managers, goal and
 * mode, plus a milk grocery whose data every fired event carries. BagDone sends a finished bag
 * with a fullness and a duration from 0 to the given seconds. Time-limit tests read the private
 * remaining time by reflection.
 */
using System;
using Object = UnityEngine.Object;
using UnityEngine;
using Xunit;

/// Each rule set, in its star mode, through the events the game fires.
public class ScoringRuleTests : PlayerTest
{
	private BAG_StarGoal goal;
	private GroceryData milk;

	private void Level<TGoal>(Type rules) where TGoal : BAG_StarGoal
	{
		StartManagers();
		goal = SceneObjects.StarGoal<TGoal>();
		SceneObjects.Level<BAG_SingleBagMode>(rules, goal);
		// A 1 by 2 cell milk grocery at the origin; only its data is used.
		milk = SceneObjects.Grocery(GroceryType.MILK, 1, 2, Vector3.zero).groceryData;
	}

	private static void Fire(EventBase e) { Managers.Events.FireEvent(e); }
	private void Added() { Fire(new EventGroceryAdded(milk)); }
	private void Broken() { Fire(new EventGroceryBroken(milk)); }
	private void Fell() { Fire(new EventGroceryFellOffConveyor(milk)); }

	private static void BagDone(float fullness, float seconds)
	{
		Fire(new EventBase(EventKind.EventBagCheckFinished, new BagData { fullnessPercent = fullness, bagStartTime = 0f, bagEndTime = seconds }));
	}

	/// A time limit with its timer bar on the (hidden) HUD, as a level in play shows it.
	private static BAG_GoalTimeLimit TimeLimit()
	{
		// The HUD must exist first, since the limit shows its timer bar there.
		SceneObjects.Hud();
		BAG_GoalTimeLimit limit = new GameObject("TimeLimit").AddComponent<BAG_GoalTimeLimit>();
		limit.timeLimit = 60f;
		limit.showTimer = true;
		// One frame lets the new limit start before Show.
		Player.RunFrame();
		limit.Show();
		// One frame in PLACEMENT, then back to INTRO. The tests below expect the remaining time to
		// change only through the rules and AddTime.
		Managers.Game.currentShift.gameplayState = GameplayState.PLACEMENT;
		Player.RunFrame();
		Managers.Game.currentShift.gameplayState = GameplayState.INTRO;
		return limit;
	}

	private static float TimeLeft(BAG_GoalTimeLimit limit)
	{
		// GetField returns null for a missing field, so a renamed field would throw here.
		return (float)typeof(BAG_GoalTimeLimit).GetField("timeRemaining", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(limit);
	}

	[Fact]
	public void TheDefaultRulesScorePointsAndBagsInScoreMode()
	{
		Level<BAG_GoalScore>(typeof(BAG_DefaultScoringHooks));
		Added();
		Assert.Equal(10f, goal.goalValue);
		Broken();
		Fell();
		// From 10, a break and a fall bring the value to 0. A further break leaves it at 0, so the
		// score does not go below zero.
		Assert.Equal(0f, goal.goalValue);
		Broken();
		Assert.Equal(0f, goal.goalValue);

		// 90% full in 3 s: 500 for fullness and the full 500 time bonus; 50% in 20 s: 10 less a second past 5.
		BagDone(95f, 3f);
		Assert.Equal(1000f, goal.goalValue);
		BagDone(50f, 20f);
		Assert.Equal(1350f, goal.goalValue);
		BagDone(100f, 100f);
		// The third bag adds 1000, from 1350 to 2350.
		Assert.Equal(2350f, goal.goalValue);
	}

	[Fact]
	public void TheDefaultRulesCountItemsInSaveMode()
	{
		Level<BAG_GoalItemsBagged>(typeof(BAG_SingleBagScoringHooks));
		Added();
		Added();
		Broken();
		Assert.Equal(2f, goal.goalValue);
		Fell();
		Assert.Equal(1f, goal.goalValue);
		BagDone(100f, 1f);
		// A finished bag leaves the item count unchanged.
		Assert.Equal(1f, goal.goalValue);
	}

	[Fact]
	public void FiveBreaksWithinASecondAreADerby()
	{
		Level<BAG_GoalDestroyGroceries>(typeof(BAG_RampageScoringHooks));
		for (int i = 0; i < 5; i++) Broken();
		// Five quick breaks give a point each plus 5 for the derby.
		Assert.Equal(5f + 5f, goal.goalValue);
		for (int i = 0; i < 4; i++) Broken();
		Player.RunSeconds(1.5f);
		Broken();
		// Four quick breaks plus one after 1.5 s add 5 more, 10 + 4 + 1 = 15, with no second
		// derby.
		Assert.Equal(15f, goal.goalValue);
	}

	[Fact]
	public void RampageRulesPayForBreaksAndNotForBags()
	{
		Level<BAG_GoalScore>(typeof(BAG_RampageScoringHooks));
		Broken();
		Added();
		Assert.Equal(20f, goal.goalValue);
		BagDone(100f, 1f);
		// The finished bag adds nothing to the 20 already scored.
		Assert.Equal(20f, goal.goalValue);
	}

	[Fact]
	public void ExpressLaneRulesCostAPointABreakAndPayEveryBagAStrike()
	{
		Level<BAG_GoalScore>(typeof(BAG_ExpressLaneScoringHooks));
		BAG_GoalDontBreakGrocery strikes = new GameObject("Strikes").AddComponent<BAG_GoalDontBreakGrocery>();
		strikes.maxBrokenGroceries = 3;
		strikes.showStrikes = true;
		Added();
		Added();
		// Five breaks within a second: a point each and no derby penalty in this mode.
		for (int i = 0; i < 5; i++) Broken();
		// The 15 is what the two added items leave after five breaks at a point each; five breaks
		// meet a three-strike end condition.
		Assert.Equal(15f, goal.goalValue);
		Assert.True(strikes.EndConditionsMet());

		BagDone(96f, 1f);
		BagDone(96f, 1f);
		Assert.Equal(15f + 2 * (500f + 500f + 20f), goal.goalValue);
		// Each finished bag takes back a strike, so after two the end condition is no longer met.
		Assert.False(strikes.EndConditionsMet());
	}

	[Fact]
	public void PowerSurgeRulesTradeInTime()
	{
		Level<BAG_GoalScore>(typeof(BAG_PowerSurgeScoringHooks));
		BAG_GoalTimeLimit limit = TimeLimit();
		// From the 60 s limit this leaves 30 s.
		limit.AddTime(-30f);
		Broken();
		// A break costs 5 s (30 to 25), and a fall costs 2 s (25 to 23).
		Assert.Equal(25f, TimeLeft(limit), 1);
		Fell();
		Assert.Equal(23f, TimeLeft(limit), 1);
		BagDone(80f, 1f);
		// An 80% bag adds 15 s (23 to 38), and a 30% bag adds 10 s (38 to 48).
		Assert.Equal(38f, TimeLeft(limit), 1);
		BagDone(30f, 1f);
		Assert.Equal(48f, TimeLeft(limit), 1);
	}

	[Fact]
	public void RampageLaneRulesCountBreaksAndPayTimeForCombos()
	{
		Level<BAG_GoalDestroyGroceries>(typeof(BAG_RampageLaneScoringHooks));
		BAG_GoalTimeLimit limit = TimeLimit();
		// From the 60 s limit this leaves 10 s; the three breaks come 0.5 s apart.
		limit.AddTime(-50f);
		for (int i = 0; i < 3; i++)
		{
			Broken();
			Player.RunSeconds(0.5f);
		}
		Assert.Equal(3f, goal.goalValue);
		// Each break counts one toward the goal, and the remaining time does not run down over
		// these seconds.
		Assert.Equal(10f, TimeLeft(limit), 1);

		// The combo ends once no break follows within 2 s: three in a row earn 5 s.
		Player.RunSeconds(2.5f);
		Assert.Equal(15f, TimeLeft(limit), 1);
		Assert.Equal(3, Managers.Game.currentShift.scoringRules.highestCombo);
		BagDone(100f, 1f);
		// A finished bag does not change the break count.
		Assert.Equal(3f, goal.goalValue);
	}
}
