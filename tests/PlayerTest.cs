using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// Each test starts from a reset player with a persistent data folder of its own, and leaves the
/// shipped build settings as it found them.
public abstract class PlayerTest : IDisposable
{
	protected readonly string dataPath = Path.Combine(Path.GetTempPath(), "bag-tests-" + Guid.NewGuid().ToString("N"));
	private readonly HVBuildVariant variant = BuildSettings.BuildVariant;
	private readonly HVBuildTarget target = BuildSettings.BuildTarget;
	private readonly HVBuildAdvertising advertising = BuildSettings.BuildAdvertising;

	protected PlayerTest()
	{
		Player.Reset(dataPath);
	}

	/// As the game comes up: the start scene is open and the managers are built and started.
	protected void StartManagers()
	{
		Player.Open("BAG_Startup");
		Managers.CreateManagers();
		Player.RunFrame();
	}

	public virtual void Dispose()
	{
		// The game run ends as the player's does, its session with it.
		Player.Quit();
		BuildSettings.BuildVariant = variant;
		BuildSettings.BuildTarget = target;
		BuildSettings.BuildAdvertising = advertising;
		// A quit leaves the managers shut down for good; the next test's game starts afresh.
		typeof(Managers).GetField("shuttingDown", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, false);
		Player.Reset(dataPath);
		if (Directory.Exists(dataPath)) Directory.Delete(dataPath, true);
	}
}
