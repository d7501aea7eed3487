/*
 * Checks the Managers singleton in four ways. Reading its properties builds every manager and the
 * shared scene objects. A second CreateManagers call leaves the first set as the only one. A scene
 * load, a pause and a quit each write the profile to disk. The profile checks read the file back
 * through a new BAG_Profile on "profile0", not the live one.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class ManagersTests : PlayerTest
{
	[Fact]
	public void FirstAccessBringsUpEveryManager()
	{
		// StartManagers is not called here, so these first property reads are what must build
		// everything.
		Assert.NotNull(Managers.Game);
		Assert.NotNull(Managers.Profile);
		Assert.NotNull(Managers.Audio);
		Assert.NotNull(Managers.Events);
		Assert.NotNull(Managers.EZGUI);
		Assert.NotNull(Managers.Gui);
		Assert.NotNull(Managers.GroceryDrag);
		Assert.NotNull(Managers.Grouping);
		Assert.NotNull(Managers.IAdManager);
		Assert.NotNull(Managers.MobclixManager);
		Assert.NotNull(Managers.MobclixAndroidManager);
		Assert.NotNull(Settings.Audio);
		Assert.NotNull(Settings.Gameplay);
		Assert.NotNull(Settings.Gui);
		Assert.Equal("1.0.0", Settings.Debug.versionNumber);
		Assert.NotNull(GameObject.FindWithTag("Cameras"));
		Assert.NotNull(Camera.main);
		Assert.Equal("English", LanguageManager.language.name);
		Player.RunFrames(2);
		// Two frames let the managers' start-up run, which must log no errors.
		Assert.Empty(Player.Errors);
		Assert.Equal(6, Managers.Game.shiftPacks.Length);
	}

	[Fact]
	public void ASecondSetLeavesTheFirstInPlace()
	{
		StartManagers();
		Managers first = Managers.instance;
		GameManager game = Managers.Game;

		Managers.CreateManagers();
		Player.RunFrame();

		Assert.Same(first, Managers.instance);
		Assert.Same(game, Managers.Game);
		// Only one Managers object and one camera rig remain after the second call.
		Assert.Single(Object.FindObjectsOfType(typeof(Managers)));
		Assert.Single(GameObject.FindGameObjectsWithTag("Cameras"));
	}

	[Fact]
	public void ASceneLoadKeepsTheManagersAndSavesTheProfile()
	{
		StartManagers();
		GameManager game = Managers.Game;
		Managers.Profile.UnlockPack(5, true);

		// The profile change before this load is expected on disk once the load has run a frame.
		Application.LoadLevel("BAG_Standard_01");
		Player.RunFrame();

		Assert.Same(game, Managers.Game);
		Assert.NotNull(Camera.main);
		Assert.True(new BAG_Profile("profile0").IsPackUnlocked(5));
	}

	[Fact]
	public void PauseAndQuitSaveTheProfile()
	{
		StartManagers();
		Managers.Profile.UnlockPack(4, true);
		// Pausing the player writes the profile; quitting does the same for the later change.
		Player.Pause(true);
		Assert.True(new BAG_Profile("profile0").IsPackUnlocked(4));

		Managers.Profile.UnlockPack(6, true);
		Player.Quit();
		Assert.True(new BAG_Profile("profile0").IsPackUnlocked(6));
	}
}
