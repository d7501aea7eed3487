/*
 * Checks BAG_Profile persistence in the test's own data folder. Values saved by one instance are
 * read by a new instance of the same name. Erase clears them but keeps the name line in
 * player.txt. Save changes player.txt while player_backup.txt keeps its earlier value.
 */
using System.IO;
using Xunit;

public class ProfileTests : PlayerTest
{
	[Fact]
	public void ValuesSavedByOneProfileAreReadByTheNext()
	{
		BAG_Profile profile = new BAG_Profile("player");
		profile.UnlockPack(2, true);
		profile.UnlockShift("2-5", true);
		profile.Settings_SetLanguage("French");
		// Saving on quit with 0.1 s counts one launch and adds 0.1 s to the total, as the next
		// profile reads back.
		profile.Analytics_SaveOnQuit(0.1f);
		profile.IAP_PopupTimer_Set(12.345678f);
		profile.Save();

		BAG_Profile next = new BAG_Profile("player");
		Assert.True(next.IsPackUnlocked(2));
		Assert.False(next.IsPackUnlocked(3));
		Assert.True(next.IsShiftUnlocked("2-5"));
		Assert.Equal("French", next.Settings_GetLanguage());
		Assert.Equal(1, next.Analytics_LaunchCount());
		Assert.Equal(0.1f, next.Analytics_TotalTime());
		// The timer value is expected back exactly, not rounded.
		Assert.Equal(12.345678f, next.IAP_PopupTimer_Get());
	}

	[Fact]
	public void EraseClearsTheValuesAndKeepsTheName()
	{
		BAG_Profile profile = new BAG_Profile("player");
		profile.UnlockPack(4, true);
		profile.Save();
		profile.Erase();

		BAG_Profile next = new BAG_Profile("player");
		Assert.False(next.IsPackUnlocked(4));
		Assert.Contains("name=player", File.ReadAllLines(Path.Combine(dataPath, "player.txt")));
	}

	[Fact]
	public void SaveLeavesTheBackupAsItWas()
	{
		DataFile file = new DataFile(Path.Combine(dataPath, "player.txt"));
		// Pack 1 is written as unlocked straight to the file; the profile then relocks it and
		// saves.
		file.SetBool("1" + BAG_Profile.unlocked, true);
		file.Flush(true);

		BAG_Profile profile = new BAG_Profile("player");
		profile.UnlockPack(1, false);
		profile.Save();

		Assert.False(new BAG_Profile("player").IsPackUnlocked(1));
		// The backup still reads the earlier unlocked value.
		Assert.True(new DataFile(Path.Combine(dataPath, "player_backup.txt")).GetBool("1" + BAG_Profile.unlocked, false));
	}
}
