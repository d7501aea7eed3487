/*
 * Opening the startup scene begins a level load, and one frame later the frontend is loaded.
 */
using UnityEngine;
using Xunit;

public class StartTests : PlayerTest
{
	[Fact]
	public void StartUpLoadsTheFrontend()
	{
		Player.Open("BAG_Startup", typeof(BAG_StartUp));
		Assert.True(Application.isLoadingLevel);
		Player.RunFrame();
		Assert.Equal("BAG_Frontend", Application.loadedLevelName);
	}
}
