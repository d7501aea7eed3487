/*
 * Plays placed single-bag levels frame by frame. The tests check the belt's order and spacing, and
 * the laser and edge belts that send groceries off its end. They drag by simulated touches into or
 * away from the bag, and run a freezer stage's door, fog and locked rows. Each test readies a
 * level through a helper, then advances time with Player and checks state and heard events.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// The belt of a placed single-bag level: the customer's groceries in order, moved along, removed at its end.
public class BeltTests : PlayerTest
{
	/// <summary>
	/// These are filled in event order by the listeners Level adds, so tests compare them with the
	/// expected sequence of grocery types.
	/// </summary>
	private readonly List<GroceryType> spawned = new List<GroceryType>();
	private readonly List<GroceryType> fell = new List<GroceryType>();

	/// <summary>
	/// Returns the Shift's conveyor settings so a test can change the belt before Play starts the
	/// shift; the 60-second limit outlasts the six seconds each test runs.
	/// </summary>
	private BAG_ConveyorSettings Level()
	{
		StartManagers();
		Application.LoadLevel("BAG_Standard_01");
		Player.RunFrame();
		SceneObjects.Place("SingleBagLevel.prefab");
		GameObject.Find("TimeLimit").GetComponent<BAG_GoalTimeLimit>().timeLimit = 60f;
		// The spawn event carries the grocery itself in userInfo, while the fell-off event carries
		// its data, hence the two different casts.
		Managers.Events.AddListener(e => spawned.Add(((BAG_Grocery)e.userInfo).groceryData.groceryType), EventKind.EventGrocerySpawned);
		Managers.Events.AddListener(e => fell.Add(((EventGroceryFellOffConveyor)e).groceryData.groceryType), EventKind.EventGroceryFellOffConveyor);
		return GameObject.Find("Shift").GetComponent<BAG_ConveyorSettings>();
	}

	private void Play()
	{
		Managers.Game.SetState(GameState.GAMEPLAY);
		Assert.True(Player.RunUntil(() => Object.FindObjectOfType(typeof(BAG_Intro)) != null, 100));
		Player.RunFrames(3);
		((BAG_Intro)Object.FindObjectOfType(typeof(BAG_Intro))).playButton.Tap();
		Assert.True(Player.RunUntil(() => Managers.Game.currentShift.gameplayState == GameplayState.PLACEMENT, 100));
	}

	[Fact]
	public void TheBeltTakesTheCustomersGroceriesInOrderAndStopsThemAtItsEnd()
	{
		Level();
		Play();
		Player.RunSeconds(6f);
		Assert.Equal(new[] { GroceryType.MILK, GroceryType.EGGS, GroceryType.MILK }, spawned);
		Assert.Empty(fell);

		// The first waits a unit short of the end of the belt, sitting on it; the next keeps 1.5 units behind it.
		List<BAG_Grocery> onBelt = new List<BAG_Grocery>((BAG_Grocery[])Object.FindObjectsOfType(typeof(BAG_Grocery)));
		onBelt.RemoveAll(g => g.state != GroceryState.ONCONVEYOR);
		// Sorted by right edge, largest first, so onBelt[0] is the grocery nearest the belt's end.
		onBelt.Sort((a, b) => b.GetColliderBounds().max.x.CompareTo(a.GetColliderBounds().max.x));
		Assert.Equal(3, onBelt.Count);
		// The right edge of the camera's view in world space stands for the end of the belt.
		float rightEnd = Camera.main.ViewportToWorldPoint(Vector3.one).x;
		Assert.InRange(onBelt[0].GetColliderBounds().max.x, rightEnd - 1.2f, rightEnd - 0.8f);
		Assert.Equal(6f, onBelt[0].GetColliderBounds().min.y, 3);
		Assert.InRange(onBelt[0].GetColliderBounds().min.x - onBelt[1].GetColliderBounds().max.x, 1.3f, 1.7f);
	}

	[Fact]
	public void TheLaserRemovesWhatReachesIt()
	{
		// The settings are changed before Play; with the trap on, each of the three groceries is
		// reported as fallen, in order.
		Level().addDeathTrap = true;
		Play();
		Player.RunSeconds(6f);
		Assert.Equal(new[] { GroceryType.MILK, GroceryType.EGGS, GroceryType.MILK }, fell);
		Assert.Empty(Player.Errors);
	}

	[Fact]
	public void AnEdgeBeltRunsItsGroceriesOffItsEnd()
	{
		Level().conveyorType = ConveyorType.Edge;
		Play();
		Player.RunSeconds(6f);
		Assert.Equal(new[] { GroceryType.MILK, GroceryType.EGGS, GroceryType.MILK }, fell);
		Assert.False(Managers.Game.currentShift.conveyor.HasGroceries());
	}
}

/// Dragging with touches as a player's finger would, on a placed single-bag level.
public class DragTests : PlayerTest
{
	private BAG_Grocery grocery;

	/// Plays the level until the first grocery waits at the end of the belt.
	private void Level()
	{
		StartManagers();
		BAG_Intro intro = SceneObjects.StartLevel("SingleBagLevel.prefab", "BAG_Standard_01");
		GameObject.Find("TimeLimit").GetComponent<BAG_GoalTimeLimit>().timeLimit = 60f;
		intro.playButton.Tap();
		Assert.True(Player.RunUntil(() => Managers.Game.currentShift.gameplayState == GameplayState.PLACEMENT, 100));
		Player.RunSeconds(3f);
		foreach (BAG_Grocery g in (BAG_Grocery[])Object.FindObjectsOfType(typeof(BAG_Grocery)))
		{
			// The grocery farthest right among those on the belt is the first in line.
			if (g.state == GroceryState.ONCONVEYOR && (grocery == null || g.transform.position.x > grocery.transform.position.x)) grocery = g;
		}
	}

	private void Drag(Vector3 to)
	{
		SceneObjects.Finger(TouchPhase.Began, grocery.GetColliderBounds().center);
		Assert.True(Managers.GroceryDrag.IsDraggingGrocery());
		for (int i = 0; i < 30; i++) SceneObjects.Finger(TouchPhase.Moved, to);
		SceneObjects.Finger(TouchPhase.Ended, to);
		// Touches are emptied so the frame run next sees no finger at all.
		Input.touchesValue = new Touch[0];
		Player.RunFrame();
	}

	[Fact]
	public void AGroceryDraggedOverTheBagLandsInItAndScores()
	{
		Level();
		Drag(Managers.Game.currentShift.grid.transform.position + new Vector3(1f, 1f, 0));
		Player.RunSeconds(1f);
		Assert.True(grocery.isBagged);
		Assert.NotEqual(GroceryState.ONCONVEYOR, grocery.state);
		Assert.True(Managers.Game.currentShift.scoringRules.score > 0);
		Assert.Empty(Player.Errors);
	}

	[Fact]
	public void AGroceryLetGoAwayFromTheBagGoesBackOnTheBelt()
	{
		Level();
		Vector3 onBelt = grocery.transform.position;
		// Let go two units left and four up, away from the bag; the grocery returns to the belt at
		// its old height.
		Drag(onBelt + new Vector3(-2f, 4f, 0));
		Assert.False(grocery.isBagged);
		Assert.Equal(GroceryState.ONCONVEYOR, grocery.state);
		Assert.Equal(onBelt.y, grocery.transform.position.y, 3);
		Assert.Equal(0f, Managers.Game.currentShift.scoringRules.score);
	}

	[Fact]
	public void ATouchBetweenTwoGroceriesTakesTheNearerOne()
	{
		Level();
		// The touch misses both; the nearer item lies below to the left, the other above, wide and farther off.
		Vector3 touch = new Vector3(0f, 1f, 0f);
		// From centre to touch is about 1.70 for near against 3.04 for far.
		BAG_Grocery near = SceneObjects.Grocery(GroceryType.EGGS, 1, 1, touch + new Vector3(-1.2f, -1.2f, 0), typeof(BAG_Fragility));
		BAG_Grocery far = SceneObjects.Grocery(GroceryType.CEREAL, 4, 1, touch + new Vector3(-3f, 0.5f, 0), typeof(BAG_Fragility));
		Util.SetLayerRecursively(near.gameObject, "InBag");
		Util.SetLayerRecursively(far.gameObject, "InBag");
		SceneObjects.Finger(TouchPhase.Began, touch);
		Assert.Same(near, Managers.GroceryDrag.draggedGrocery);
	}
}

public class StageFreezerTests : PlayerTest
{
	[Fact]
	public void TheFreezerOpensItsDoorRunsItsFogAndShowsItsLockedRows()
	{
		StartManagers();
		ResourceManager.frontendBundle.Load();
		// The object starts inactive so the freezer's fields can be filled before activation runs
		// its setup.
		GameObject go = SceneObjects.Inactive("Freezer", typeof(BAG_StageFreezer));
		BAG_StageFreezer freezer = go.GetComponent<BAG_StageFreezer>();
		freezer.doorGO = new GameObject("Door");
		Sprite fog = new GameObject("Fog").AddComponent<Sprite>();
		fog.pixelDimensions = new Vector2(10, 10);
		freezer.fogSprites = new[] { fog };
		freezer.fogMovementSpeeds = new[] { 4f };
		freezer.overlaySprites = new SimpleSprite[3];
		for (int i = 0; i < 3; i++)
		{
			freezer.overlaySprites[i] = new GameObject("Row" + i).AddComponent<SimpleSprite>();
			freezer.overlaySprites[i].transform.position = new Vector3(0, 2 * i, 0);
		}
		go.SetActive(true);

		Player.RunSeconds(1.2f);
		Assert.Equal(20f, freezer.doorGO.transform.position.x, 3);
		// At speed 4, 1.2 seconds move the fog by 4.8, inside the expected 4 to 5.
		Assert.InRange(fog.lowerLeftPixel.x, 4f, 5f);
		Player.RunSeconds(4f);
		// By 5.2 seconds a steady 4 a second would give 20.8, so a value under 20 shows the offset
		// coming back round.
		Assert.True(fog.lowerLeftPixel.x < 20f);

		freezer.EnableRow(0);
		freezer.EnableRow(1);
		freezer.DisableRow(1);
		Bounds locked = freezer.GetDisabledRowBounds();
		// Rows at heights 2 and 4 are not enabled after these calls; the locked bounds reach half
		// a unit past them, 1.5 to 4.5.
		Assert.Equal(1.5f, locked.min.y, 3);
		Assert.Equal(4.5f, locked.max.y, 3);
	}
}
