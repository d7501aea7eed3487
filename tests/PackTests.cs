/*
 * Checks how the game reads its six shift packs and their shifts, and how packs and shifts unlock
 * by stars, medals and build variant.
 */
using System.Collections.Generic;
using Xunit;

public class PackTests : PlayerTest
{
	[Fact]
	public void PacksAndShiftsAreReadAsTheFilesSay()
	{
		StartManagers();
		ShiftPack[] packs = Managers.Game.shiftPacks;

		// Pack ids run 1 to 6 in array order, so a pack's index is its id minus one.
		Assert.Equal(new[] { 1, 2, 3, 4, 5, 6 }, System.Array.ConvertAll(packs, p => p.id));
		Assert.Equal("Rampage", packs[1].packName);
		Assert.Equal(20, packs[1].starsToUnlock);
		Assert.Equal(30, packs[5].medalsToUnlock);
		Assert.Equal(16, packs[0].shifts.Count);
		Assert.Single(packs[3].shifts);
		Assert.Equal("BAG_Standard_05", packs[0].shifts[4].sceneFilename);
		Assert.Equal("Shift.1.5.Name", packs[0].shifts[4].name);
		// GetShiftId is zero-based within the pack: the fifth shift (index 4) of pack 1 gives
		// "1-4", while its name key reads 1.5.
		Assert.Equal("1-4", packs[0].shifts[4].GetShiftId());

		// A pack with no cost and the first shift of each pack start unlocked; rows with a star cost are summed up.
		Assert.True(packs[0].IsUnlocked());
		Assert.False(packs[1].IsUnlocked());
		Assert.True(packs[0].IsShiftUnlocked(0));
		Assert.False(packs[0].IsShiftUnlocked(1));
		// Each row threshold is 8 stars above the one before.
		Assert.Equal(new[] { 0, 8, 16, 24 }, packs[0].rowLockedStars);
	}

	[Fact]
	public void UnlockQualifiedPacksAndLevelsUnlockByStarsAndMedalsOnly()
	{
		StartManagers();
		GameManager game = Managers.Game;

		// With 20 stars and 10 medals, packs 2 and 4 qualify. Only newly unlocked packs are
		// returned, so the same call again returns none, and raising the totals to 30 and 20 adds
		// packs 3 and 5.
		List<ShiftPack> packs = game.UnlockQualifiedPacks(20, 10);
		Assert.Equal(new[] { 2, 4 }, packs.ConvertAll(p => p.id));
		Assert.Empty(game.UnlockQualifiedPacks(20, 10));
		Assert.Equal(new[] { 3, 5 }, game.UnlockQualifiedPacks(30, 20).ConvertAll(p => p.id));

		// Eight stars and no medals unlock four shifts of the first pack, reaching index 4 but not
		// 8, and a repeat unlocks nothing new.
		List<ShiftData> levels = game.UnlockQualifiedLevels(8, 0);
		Assert.Equal(4, levels.Count);
		Assert.True(game.shiftPacks[0].IsShiftUnlocked(4));
		Assert.False(game.shiftPacks[0].IsShiftUnlocked(8));
		Assert.Empty(game.UnlockQualifiedLevels(8, 0));
	}

	[Fact]
	public void LiteAndGameUnlockBuildsApplyTheirOwnLocks()
	{
		StartManagers();
		ShiftPack[] packs = Managers.Game.shiftPacks;
		// The profile unlocks are set before switching variants, so any lock seen afterwards comes
		// from the variant.
		packs[3].SetUnlocked(true);
		packs[0].shifts[8].SetUnlocked(true);

		BuildSettings.BuildVariant = HVBuildVariant.Lite;
		Assert.True(packs[0].IsUnlocked());
		Assert.False(packs[3].IsUnlocked());
		Assert.False(packs[0].shifts[8].IsUnlocked());

		// The game is not bought: purchase-only packs and shifts stay locked whatever the profile says.
		BuildSettings.BuildVariant = HVBuildVariant.GameUnlock;
		Assert.False(packs[3].IsUnlocked());
		Assert.False(packs[0].shifts[8].IsUnlocked());
		Assert.True(packs[0].IsUnlocked());
	}
}
