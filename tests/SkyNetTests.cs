/*
 * Checks the SkyNet bridge and its controller on a desktop player. Bridge calls run while it
 * reports disabled, and messages sent to the controller by name reach the manager, the purchase
 * hook and registered callbacks.
 */
using UnityEngine;
using Xunit;

public class SkyNetTests : PlayerTest
{
	private class Receiver : MonoBehaviour
	{
		/// <summary>
		/// Counts each status message the controller forwards to this object.
		/// </summary>
		public int updates;
		void OnSinaStatus() { updates++; }
	}

	[Fact]
	public void TheBridgeIsOffOnTheStandInAndTheControllerHandsOnWhatItReceives()
	{
		BuildSettings.BuildTarget = HVBuildTarget.SkyNet;
		StartManagers();
		Assert.False(SkyNet.IsEnabled());
		SkyNet.ShowDashboard();
		SkyNet.ShowLeaderboards();
		SkyNet.Dispose();

		GameObject controller = GameObject.Find("SkyNetSDKController");
		controller.SendMessage("Event_LoggedIn", "player1");
		Assert.Equal("player1", SkyNetManager.player);
		controller.SendMessage("Event_LoggedOut", "player1");
		Assert.Null(SkyNetManager.player);

		string purchased = null;
		// Static hook that receives the purchase data; Dispose clears it so it cannot reach other
		// tests.
		SkyNetSDKController.__productPurchased = data => purchased = data;
		controller.SendMessage("Event_ProductPurchased", SkyNetSDKController.ERROR_VALUE);
		Assert.Equal("<ERROR>", purchased);

		Receiver receiver = new GameObject("Receiver").AddComponent<Receiver>();
		// Registered by object name and method name, so it reaches Receiver's handler as a
		// message.
		SkyNet.SetSinaStatusUpdatedCallback("Receiver", "OnSinaStatus");
		SkyNetSDKController.SharedInstance().SinaStatusUpdated();
		Assert.Equal(1, receiver.updates);

		// A second controller removes itself.
		new GameObject("Second").AddComponent<SkyNetSDKController>();
		Player.RunFrame();
		Assert.Single(Object.FindObjectsOfType(typeof(SkyNetSDKController)));
	}

	public override void Dispose()
	{
		SkyNetSDKController.__productPurchased = null;
		base.Dispose();
	}
}
