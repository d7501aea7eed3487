/*
 * Checks what the analytics code puts in FlurryAndroid.events: a level's start entry carries the
 * code of the level's own type, and leaving the first state after launch reports a zero duration.
 */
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

	[Fact]
	public void TheFirstScreenMeasuresTheStartStateFromLaunch()
	{
		// As at launch, no state has been timed yet.
		typeof(AnalyticsManager).GetField("stateTimeStart", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, default(System.DateTime));
		StartManagers();
		FlurryAndroid.events.Clear();
		System.IO.StringWriter log = new System.IO.StringWriter();
		System.IO.TextWriter console = System.Console.Out;
		// Console output is captured so the logged line can be read with its parameters; the
		// finally puts the real writer back even when the wait fails.
		System.Console.SetOut(log);
		try
		{
			AnalyticsManager.State_Set(AnalyticsManager.AnalyticsState.MainMenu);
			Assert.True(Player.RunUntil(() => FlurryAndroid.events.Contains("State : Exit : Start"), 1000));
		}
		finally
		{
			System.Console.SetOut(console);
		}
		// Only the line's start is fixed: Time must be 0, and the FPS value is left open.
		Assert.Contains("ANALYTICS: State : Exit : Start {Time=0, FPS=", log.ToString());
	}
}
