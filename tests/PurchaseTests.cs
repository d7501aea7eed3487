/*
 * Checks MoneyManager.Purchase on the default and iPhone build targets. The callback reports
 * success only when IABAndroid marks the product owned, and the answer comes frames later, not
 * during the call. A processing icon shown while waiting is gone afterwards. Dispose clears the
 * owned marks and MoneyManager's static purchase list so a sale does not carry into the next test.
 */
using UnityEngine;
using Xunit;

public class PurchaseTests : PlayerTest
{
	[Fact]
	public void AnUnpaidPurchaseUnlocksNothing()
	{
		StartManagers();
		Player.RunFrames(2);
		bool? answer = null;

		MoneyManager.Purchase(MoneyManager.Product.Rampage, (product, success) => answer = success);
		Assert.NotNull(GameObject.Find("ProcessingIcon(Clone)"));
		Player.RunFrames(2);

		Assert.False(answer);
		Assert.False(Managers.Game.shiftPacks[1].IsUnlocked());
		Assert.Null(GameObject.Find("ProcessingIcon(Clone)"));
	}

	[Fact]
	public void AnIPhoneBuildsPurchaseIsAnsweredUnpaidByStoreKit()
	{
		// The target is set before StartManagers so the managers start as an iPhone build.
		BuildSettings.BuildTarget = HVBuildTarget.iPhone;
		StartManagers();
		Player.RunFrames(2);
		bool? answer = null;

		MoneyManager.Purchase(MoneyManager.Product.Rampage, (product, success) => answer = success);
		Assert.Null(answer);
		Player.RunFrames(2);

		Assert.False(answer);
		Assert.Null(GameObject.Find("ProcessingIcon(Clone)"));
		Assert.False(Managers.Game.shiftPacks[1].IsUnlocked());
	}

	[Fact]
	public void APurchaseIsAnsweredByThisBuildsStoreOnly()
	{
		StartManagers();
		Player.RunFrames(2);
		// Marking this product owned before the purchase is what makes the answer true.
		IABAndroid.MarkOwned("bagit_iap_packunlock_puzzle");
		bool? answer = null;

		MoneyManager.Purchase(MoneyManager.Product.Puzzle, (product, success) => answer = success);
		Assert.Null(answer);
		Player.RunFrames(2);

		Assert.True(answer);
		Assert.True(Managers.Game.shiftPacks[2].IsUnlocked());
		// Buying Puzzle unlocks pack 3 along with its later shifts, up to index 15.
		Assert.True(Managers.Game.shiftPacks[2].IsShiftUnlocked(15));
	}

	public override void Dispose()
	{
		IABAndroid.ClearOwned();
		// What the store sold stays with this game run only.
		((System.Collections.Generic.List<MoneyManager.Product>)typeof(MoneyManager).GetField("purchases", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).GetValue(null)).Clear();
		base.Dispose();
	}
}
