/*
 * Drives key presses and device orientation one frame at a time and checks how DeviceManager
 * handles the Android buttons and the turning of the screen.
 */
using UnityEngine;
using Xunit;

public class DeviceTests : PlayerTest
{
	private static void Press(KeyCode key)
	{
		// One frame after each press lets DeviceManager see the key.
		Input.PressKey(key);
		Player.RunFrame();
	}

	[Fact]
	public void TheAndroidKeysCallTheCallbacksSetAndSaveRestoreAndFlushKeepAndClearThem()
	{
		StartManagers();
		Managers.Game.inputActive = true;
		string heard = "";
		DeviceManager.Android_Buttons_Set(() => heard += "back ", () => heard += "search ", () => heard += "menu ");
		Press(KeyCode.Escape);
		Press(KeyCode.Menu);
		Press(KeyCode.F2);
		// Set takes back, search and menu callbacks in that order; pressing Escape, Menu and F2
		// fires back, menu and search.
		Assert.Equal("back menu search ", heard);

		DeviceManager.Android_Buttons_Save();
		DeviceManager.Android_Buttons_Set(() => heard += "popup ");
		Press(KeyCode.Escape);
		// The popup set has only a back callback, so Menu adds nothing before Restore brings the
		// saved three back.
		Press(KeyCode.Menu);
		DeviceManager.Android_Buttons_Restore();
		Press(KeyCode.Escape);
		Assert.Equal("back menu search popup back ", heard);

		// Locked keys and keys while input is off do nothing; after a flush nothing answers.
		DeviceManager.androidButtonsLocked = true;
		Press(KeyCode.Escape);
		DeviceManager.androidButtonsLocked = false;
		Managers.Game.inputActive = false;
		Press(KeyCode.Escape);
		Managers.Game.inputActive = true;
		DeviceManager.Android_Buttons_Flush();
		Press(KeyCode.Escape);
		Assert.Equal("back menu search popup back ", heard);
	}

	[Fact]
	public void TheScreenTurnsWithTheDeviceInPortraitOnly()
	{
		StartManagers();
		Input.deviceOrientationValue = DeviceOrientation.PortraitUpsideDown;
		Player.RunFrame();
		Assert.Equal(ScreenOrientation.PortraitUpsideDown, Screen.orientation);
		Assert.Equal(DeviceOrientation.PortraitUpsideDown, DeviceManager.ScreenDirection);

		Input.deviceOrientationValue = DeviceOrientation.LandscapeLeft;
		// Landscape is ignored, and the screen stays upside-down portrait.
		Player.RunFrame();
		Assert.Equal(ScreenOrientation.PortraitUpsideDown, Screen.orientation);
		Assert.Null(DeviceHelper.IOSDevice_Get());
	}
}
