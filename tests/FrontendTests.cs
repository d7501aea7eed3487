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

	[Fact]
	public void FromTheStartToGameplay()
	{
		Boot();
		Assert.True(Managers.Game.inputActive);
		int loads = 0;
		Player.LevelLoaded += level => loads++;

		Managers.Game.__stateTransitionEnded = from => ended = from;
		Screen<BAG_MainMenu>().playButton.Tap();
		Assert.True(Player.RunUntil(() => ended != null, 300));
		Assert.Equal(GameState.PACK_SELECT, Managers.Game.gameState);
		Assert.Equal(0, loads);
	}
}
