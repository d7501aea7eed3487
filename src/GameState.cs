/// <summary>
/// Top-level game screens, with GAME_INIT at zero and the rest numbered upward.
/// </summary>
public enum GameState
{
	GAME_INIT = 0,
	MAIN_MENU,
	MODE_SELECT,
	PACK_SELECT,
	SHIFT_SELECT,
	GAMEPLAY,
	CREDITS
}

public enum GameplayState
{
	INTRO = 0,
	PLACEMENT,
	BAGCHECK,
	RESULTS
}
