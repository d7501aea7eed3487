/*
 * Plays single-bag levels with no input until the RESULTS state. It checks what the round records:
 * the shift data, the next shift's unlock and the values in profile0.txt, stored under keys made
 * of the shift id and a BAG_Profile suffix.
 */
using UnityEngine;
using Xunit;

public class RoundTests : PlayerTest
{
	[Fact]
	public void ASingleBagLevelPlaysToItsEndAndSavesItsResults()
	{
		StartManagers();
		ShiftPack pack = Managers.Game.shiftPacks[0];
		Managers.Game.currentShiftPack = pack;
		pack.currentShiftIndex = 0;
		SceneObjects.StartLevel("SingleBagLevel.prefab", "BAG_Standard_01").playButton.Tap();

		Assert.True(Player.RunUntil(() => Managers.Game.currentShift.gameplayState == GameplayState.RESULTS, 30 * 60));
		// Sixty more frames let the results be recorded before they are read.
		Player.RunFrames(60);

		// Two bagged items and a quick bag: the time bonus gives 500 points, two stars; nothing broke, so the silver medal.
		ShiftData shift = pack.shifts[0];
		Assert.Equal(1, shift.successfulPlaythroughs);
		Assert.Equal(500, shift.highScore);
		Assert.Equal(2, shift.starsEarned);
		Assert.True(shift.earnedSilverMedal);
		Assert.False(shift.earnedGoldMedal);
		Assert.True(pack.IsShiftUnlocked(1));

		Managers.Profile.Save();
		DataFile saved = new DataFile(System.IO.Path.Combine(dataPath, "profile0.txt"));
		// "1-0" is the id of the first pack's shift at index 0, and "1-1" the next one, now
		// unlocked.
		Assert.Equal(500, saved.GetInt("1-0" + BAG_Profile.highScore, 0));
		Assert.Equal(2, saved.GetInt("1-0" + BAG_Profile.stars, 0));
		Assert.True(saved.GetBool("1-0" + BAG_Profile.medal1, false));
		Assert.True(saved.GetBool("1-1" + BAG_Profile.unlocked, false));
	}

	[Fact]
	public void ALevelOfNoPackPlaysToItsResults()
	{
		StartManagers();
		SceneObjects.StartLevel("SingleBagLevel.prefab", "BAG_Loose_Level").playButton.Tap();
		// A level loaded outside any pack has no pack, yet its playthrough is still counted.
		Assert.Null(Managers.Game.currentShift.shiftData.shiftPack);

		Assert.True(Player.RunUntil(() => Managers.Game.currentShift.gameplayState == GameplayState.RESULTS, 30 * 60));
		Assert.Equal(1, Managers.Game.currentShift.shiftData.successfulPlaythroughs);
	}
}
