/*
 * Builds bags in a single-bag level and checks the grid under them: cells taken by bagged
 * groceries, fullness, free positions, and removal on breaking. It also checks dropping until a
 * grocery rests, and the bag button that hands over to a new bag in a multi-bag level.
 */
using UnityEngine;
using Xunit;

public class BagTests : PlayerTest
{
	private BAG_SingleBagMode mode;
	private Vector3 origin;

	/// <summary>
	/// Records the grid's world position in origin, from which the tests measure placement offsets.
	/// </summary>
	private void LevelWithBag()
	{
		StartManagers();
		mode = SceneObjects.Level<BAG_SingleBagMode>(typeof(BAG_SingleBagScoringHooks), SceneObjects.ScoreGoal(100, 200, 300));
		// As SetupEnvironment and SetupBag do at the level's start.
		mode.backgroundGO = (GameObject)Object.Instantiate(Settings.Gameplay.storeBackgroundPrefab);
		mode.NewBag();
		origin = mode.grid.transform.position;
	}


	[Fact]
	public void GroceriesTakeTheirCellsAndTheBagCountsItsFullness()
	{
		LevelWithBag();
		BAG_Grocery milk = SceneObjects.Bagged("Milk.prefab", 0, 0);
		BAG_Grocery eggs = SceneObjects.Bagged("Eggs.prefab", 1, 0);
		Player.RunFrame();

		BAG_Grid grid = mode.grid;
		Assert.Same(milk, grid.grid[0, 0]);
		Assert.Same(milk, grid.grid[0, 1]);
		Assert.Same(eggs, grid.grid[2, 0]);
		Assert.Null(grid.grid[1, 1]);
		Assert.Equal(new[] { milk.groceryData, eggs.groceryData }, mode.bag.bagData.groceries);
		// Milk and eggs take 4 cells of the 96 counted, about 4.167 percent, compared to three
		// decimals.
		Assert.Equal(4f / 96f * 100f, mode.bag.bagData.GetFullnessPercentage(grid.gridX, grid.gridY), 3);

		BAG_Grocery cereal = SceneObjects.Place<BAG_Grocery>("Cereal.prefab", origin + new Vector3(0, 5, 0));
		Assert.False(grid.IsPositionFree(origin + new Vector3(1, 0, 0), cereal));
		Assert.True(grid.IsPositionFree(origin + new Vector3(1, 1, 0), cereal));
		// Milk sits on rows 0 and 1, so bottom row plus top row gives 0 + 1.
		Assert.Equal(1, grid.GetBottomRow(milk) + grid.GetTopRow(milk));

		// A broken grocery leaves the bag.
		Managers.Events.FireEvent(new EventGroceryBroken(eggs.groceryData));
		Player.RunFrame();
		Assert.Null(grid.grid[2, 0]);
		Assert.Single(mode.bag.bagData.groceries);
	}

	[Fact]
	public void AReleasedGroceryDropsACellAtATimeOntoWhatIsBelow()
	{
		LevelWithBag();
		BAG_Grocery milk = SceneObjects.Bagged("Milk.prefab", 0, 0);
		BAG_Grocery eggs = SceneObjects.Bagged("Eggs.prefab", 0, 6);
		// Eggs bagged at row 6 hang free, and after the mode enters PLACEMENT they must fall until
		// they rest on the milk's top at row 2, two units above origin.
		mode.gameplayState = GameplayState.PLACEMENT;
		Player.RunFrames(2);
		Assert.True(eggs.falling);
		Assert.True(Player.RunUntil(() => !eggs.falling && eggs.transform.position.y - origin.y < 2.5f, 120));
		Assert.Equal(origin.y + 2f, eggs.GetColliderBounds().min.y, 3);
		Assert.Same(eggs, mode.grid.grid[0, 2]);
		Assert.False(milk.falling);
	}

	[Fact]
	public void TheBagButtonFinishesAMinimallyFullBagAndANewBagComes()
	{
		StartManagers();
		SceneObjects.StartLevel("MultiBagLevel.prefab", "BAG_Standard_02").playButton.Tap();
		BAG_BaseMode mode = Managers.Game.currentShift;
		Assert.True(Player.RunUntil(() => mode.gameplayState == GameplayState.PLACEMENT, 100));

		BAG_BagButton button = mode.hud.bagButton;
		UIButton tap = button.GetComponent<UIButton>();
		Assert.Equal("2", button.bagParLabel.Text);
		Assert.False(tap.controlIsEnabled);

		// Eight cereals fill two thirds of the bag: past its 40% minimum.
		BAG_Bag first = mode.bag;
		for (int x = 0; x < 8; x += 2)
			for (int y = 0; y < 6; y += 3)
				SceneObjects.Bagged("Cereal.prefab", x, y);
		Player.RunSeconds(0.6f);
		Assert.True(tap.controlIsEnabled);

		tap.Tap();
		// The tap switches to BAGCHECK at once, before any frame is run.
		Assert.Equal(GameplayState.BAGCHECK, mode.gameplayState);
		Assert.False(tap.controlIsEnabled);
		// mode.bag != first shows the finished bag was replaced by a fresh one.
		Assert.True(Player.RunUntil(() => mode.bag != first, 30 * 10));

		// A grocery bagged while the full bag still launches goes to the new bag alone, and stays there.
		BAG_Grocery late = SceneObjects.Bagged("Cereal.prefab", 0, 0);
		Assert.DoesNotContain(late.groceryData, first.bagData.groceries);
		Player.RunSeconds(2.5f);
		// late != null is used rather than Assert.NotNull, so a Unity object destroyed meanwhile
		// counts as missing.
		Assert.True(late != null);
		Assert.Contains(late.groceryData, mode.bag.bagData.groceries);
		Assert.True(Player.RunUntil(() => button.bagCountLabel.Text == "2", 30 * 5));
	}
}
