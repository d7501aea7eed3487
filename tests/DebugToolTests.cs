/*
 * Runs the debug tools against a local TextFileServer, reads a bundle from the data folder, checks
 * the start of the build code, and shows the FPS label only when the debug setting asks.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class DebugToolTests : PlayerTest
{
	private readonly TextFileServer server = new TextFileServer();

	/// <summary>
	/// The server is disposed before the base class cleans up the player.
	/// </summary>
	public override void Dispose()
	{
		server.Dispose();
		base.Dispose();
	}

	private void PointAtTheServer()
	{
		StartManagers();
		Settings.Debug.serverURL = server.Url;
	}

	[Fact]
	public void ATextFileSavedOnTheServerIsReadBack()
	{
		PointAtTheServer();
		ServerUtils.TextFile_Save("device_profile0", "starCount=12\nname=profile0");
		Assert.Equal("starCount=12\nname=profile0", ServerUtils.TextFile_Get("device_profile0"));
		// A file that does not exist reads back as an empty string, not null.
		Assert.Equal("", ServerUtils.TextFile_Get("no such file"));
	}

	[Fact]
	public void TheTimeLogIsUploadedUnderItsName()
	{
		PointAtTheServer();
		DebugUtils.TimeLog_Start();
		new GameObject("Loader").AddComponent<DebugUtils_Timer>();
		Player.RunFrame();
		DebugUtils.TimeLog_Stop();

		System.DateTime now = System.DateTime.Now;
		string log = null;
		// The upload is named by hour, minute and second without zero padding, so each of the last
		// five seconds up to now is tried as its name.
		for (int s = 0; s < 5 && log == null; s++)
		{
			System.DateTime t = now.AddSeconds(-s);
			log = server["TimeTrial_" + SystemInfo.deviceUniqueIdentifier + " " + t.Hour + "_" + t.Minute + "_" + t.Second];
		}
		Assert.NotNull(log);
		Assert.Contains("Delta: 0 START\n", log);
		Assert.Contains("Loader Awake()\n", log);
		Assert.Contains("Loader Start()\n", log);
		Assert.EndsWith("STOP\n", log);
	}

	[Fact]
	public void ABundleStoredUnderTheDataFolderIsReadFromThereAndKept()
	{
		string name = BundleRetriever.inst.AddPlatformToBundleName("levels.bundle");
		Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, "Bundles"));
		// The file sits under the platform-specific name the retriever asks for; the last check
		// shows it is not overwritten.
		File.WriteAllBytes(Path.Combine(Application.persistentDataPath, "Bundles", name), new byte[] { 1, 2, 3 });

		SceneObjects.RunCoroutine(BundleRetriever.inst.RetrieveAssetBundle("levels.bundle"));
		Assert.True(Player.RunUntil(() => BundleRetriever.inst.bundle != null, 300));
		Assert.Equal(name, BundleRetriever.inst.bundle.name);
		Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(Path.Combine(Application.persistentDataPath, "Bundles", name)));
	}

	[Fact]
	public void TheBuildCodeCarriesTheVersionAndTheBuildNumbers()
	{
		StartManagers();
		Assert.StartsWith("V1.0.0:100T2L" + (int)BuildSettings.BuildLanguage + "Y2A0V2S1:", BuildSettings.BuildCode());
	}
}

public class ShowFpsTests : PlayerTest
{
	[Fact]
	public void TheFrameRateShowsOnlyWhenTheDebugSettingAsks()
	{
		StartManagers();
		SpriteText label = new GameObject("FPS").AddComponent<SpriteText>();
		ShowFPS fps = label.gameObject.AddComponent<ShowFPS>();
		Player.RunFrame();
		Assert.True(label.IsHidden());
		Assert.False(fps.enabled);

		// The first component disabled itself with the setting off, so a fresh one is added after
		// turning the setting on.
		Settings.Debug.showFPS = true;
		SpriteText shown = new GameObject("FPS2").AddComponent<SpriteText>();
		shown.gameObject.AddComponent<ShowFPS>();
		Player.RunSeconds(0.6f);
		Assert.EndsWith(" FPS", shown.Text);
		Assert.False(shown.IsHidden());
	}
}
