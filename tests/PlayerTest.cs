using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// Each test starts from a reset player with a persistent data folder of its own.
public abstract class PlayerTest : IDisposable
{
	protected readonly string dataPath = Path.Combine(Path.GetTempPath(), "bag-tests-" + Guid.NewGuid().ToString("N"));

	protected PlayerTest()
	{
		Player.Reset(dataPath);
	}

	public virtual void Dispose()
	{
		Player.Reset();
		if (Directory.Exists(dataPath)) Directory.Delete(dataPath, true);
	}
}
