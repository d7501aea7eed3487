/*
 * Checks the GUI manager's fade overlay and text effects, and the HUD's stars and pause button, on
 * freshly started managers. The fades are timed by the wall clock, so those tests sleep the thread
 * past the fade and then run frames to let the fade finish.
 */
using UnityEngine;
using Xunit;

public class HudTests : PlayerTest
{
	[Fact]
	public void GuiFadesReachTheirColour()
	{
		StartManagers();
		SimpleSprite fade = GameObject.Find("Fade_Overlay").GetComponent<SimpleSprite>();
		Player.RunFrame();
		// After one frame the overlay is solid black.
		Assert.Equal(Color.black, fade.Color);

		// The fades run on the wall clock, as they must go on while the game is paused.
		Managers.Gui.StartCoroutine(Managers.Gui.FadeIn(0.2f));
		Player.RunFrame();
		Assert.NotEqual(Color.clear, fade.Color);
		// Sleeping 250 ms outlasts the 0.2-second fade, and the three frames let the coroutine see
		// it has ended.
		System.Threading.Thread.Sleep(250);
		Player.RunFrames(3);
		Assert.Equal(Color.clear, fade.Color);
		// A faded-in overlay turns off both its renderer and its collider.
		Assert.False(fade.GetComponent<Renderer>().enabled);
		Assert.False(fade.GetComponent<Collider>().enabled);

		Managers.Gui.StartCoroutine(Managers.Gui.FadeOut(0.2f, Color.black));
		// The collider is back on before any frame runs, since StartCoroutine runs the fade up to
		// its first yield.
		Assert.True(fade.GetComponent<Collider>().enabled);
		System.Threading.Thread.Sleep(250);
		Player.RunFrames(3);
		Assert.Equal(Color.black, fade.Color);
	}

	[Fact]
	public void ATextEffectPlaysAndRemovesItself()
	{
		StartManagers();
		BAG_TextEffect effect = Managers.Gui.CreateTextVFX(new Vector3(0, 0, -4), "+250", Color.green, 0f);
		Assert.Equal("+250", effect.GetComponent<SpriteText>().Text);
		Player.RunSeconds(0.5f);
		// Half a second in, the effect has grown to full scale. By two seconds it has destroyed
		// its object and compares equal to null.
		Assert.Equal(Vector3.one, effect.transform.localScale);
		Player.RunSeconds(1.5f);
		Assert.True(effect == null);
	}

	[Fact]
	public void TheHudStarsFollowTheScoreAndFlyInWhenEarned()
	{
		StartManagers();
		BAG_GoalScore goal = SceneObjects.ScoreGoal(100, 200, 300);
		BAG_SingleBagMode mode = SceneObjects.Level<BAG_SingleBagMode>(typeof(BAG_SingleBagScoringHooks), goal);
		BAG_HUD hud = SceneObjects.Hud();
		hud.ShowHUD();
		Player.RunFrame();
		// The width of a fully earned HUD star.
		float full = 0.8f;
		Assert.Equal(0f, hud.stars[0].width);

		goal.goalValue = 150;
		Player.RunFrame();
		Assert.Equal(full, hud.stars[0].width, 3);
		// A score of 150 fills the first star and half the second: (150-100)/(200-100) = 0.5. The
		// third stays empty.
		Assert.Equal(full / 2f, hud.stars[1].width, 3);
		Assert.Equal(0f, hud.stars[2].width);
		// Earning the first star spawns a star-bonus clone, which is gone after 3 seconds.
		Assert.NotNull(GameObject.Find("StarBonus(Clone)"));
		Player.RunSeconds(3f);
		Assert.Null(GameObject.Find("StarBonus(Clone)"));

		// The pause button pauses the game and shows the pause panel.
		hud.pauseButton.Tap();
		Assert.True(Managers.Game.gamePaused);
		// The pause panel is moved to (0, 0, -16) when shown.
		Assert.Equal(new Vector3(0f, 0f, -16f), ((BAG_Paused)Object.FindObjectOfType(typeof(BAG_Paused))).transform.position);
	}
}
