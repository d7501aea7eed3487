using UnityEngine;
using Xunit;

/// The frontend scene's screens, placed as the scene holds them, run from the start as the game does.
public class FrontendTests : PlayerTest
{
	private GameState? ended;

	/// The start scene loads the frontend, whose objects bring up the managers; the game enters the main menu.
	private void Boot()
	{
		Player.Open("BAG_Startup", typeof(BAG_StartUp));
		Player.RunFrame();
		Assert.Equal("BAG_Frontend", Application.loadedLevelName);
		SceneObjects.Place("Frontend.prefab");
		Managers.Game.__stateTransitionEnded = from => ended = from;
		Assert.True(Player.RunUntil(() => ended != null, 300));
		Assert.Equal(GameState.GAME_INIT, ended);
		Assert.Equal(GameState.MAIN_MENU, Managers.Game.gameState);
		ended = null;
	}

	private T Screen<T>() where T : Object { return (T)Object.FindObjectOfType(typeof(T)); }

	private void WaitForTransition(GameState to)
	{
		ended = null;
		Managers.Game.__stateTransitionEnded = from => ended = from;
		Assert.True(Player.RunUntil(() => ended != null, 600));
		Assert.Equal(to, Managers.Game.gameState);
	}

	private static UIButton3D Slot(int shift)
	{
		foreach (UIButton3D b in Object.FindObjectsOfType(typeof(UIButton3D)))
		{
			if (b.GetComponent<BAG_ShiftSelectData>() != null && b.GetComponent<BAG_ShiftSelectData>().shiftNumber.Text == (shift + 1).ToString()) return b;
		}
		return null;
	}

	[Fact]
	public void FromTheStartToGameplay()
	{
		Boot();
		Assert.True(Managers.Game.inputActive);
		string loaded = null;
		Player.LevelLoaded += level => loaded = level;

		Screen<BAG_MainMenu>().playButton.Tap();
		WaitForTransition(GameState.PACK_SELECT);

		// The packs are listed, the coming-soon card last; the first pack is open and taking it goes to its shifts.
		BAG_PackSelect packSelect = Screen<BAG_PackSelect>();
		PackSelectIcon[] icons = (PackSelectIcon[])Object.FindObjectsOfType(typeof(PackSelectIcon));
		Assert.Equal(7, icons.Length);
		PackSelectIcon first = System.Array.Find(icons, i => i.GetPack() == Managers.Game.shiftPacks[0]);
		Assert.Contains(first.GetComponentsInChildren<SpriteText>(), t => t.Text == "0%");
		PackSelectIcon locked = System.Array.Find(icons, i => i.GetPack() == Managers.Game.shiftPacks[1]);
		Assert.Contains(locked.GetComponentsInChildren<SpriteText>(), t => t.Text == "20");
		Assert.Equal("0", packSelect.starLabel.Text);
		first.tapButton.Tap();
		WaitForTransition(GameState.SHIFT_SELECT);
		Assert.Same(Managers.Game.shiftPacks[0], Managers.Game.currentShiftPack);

		// Sixteen slots: the first is new, the rest of its row locked; the rows behind stars show what they need.
		Assert.NotNull(Slot(0));
		Assert.Equal(16, System.Array.FindAll((UIButton3D[])Object.FindObjectsOfType(typeof(UIButton3D)), b => b.GetComponent<BAG_ShiftSelectData>() != null).Length);
		Assert.Equal(3, Object.FindObjectsOfType(typeof(RowLock)).Length);
		Assert.Equal("0%", Screen<BAG_ShiftSelect>().percentageLabel.Text);

		Slot(0).Tap();
		WaitForTransition(GameState.GAMEPLAY);
		Assert.Equal("BAG_Standard_01", loaded);
		Assert.Equal(0, Managers.Game.currentShiftPack.currentShiftIndex);
	}
}
