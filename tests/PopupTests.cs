/*
 * Exercises PopupManager's generic, reward, IAP and loading popups. Showing one fills its labels
 * and wires a callback per button plus a close callback. A couple of frames after a button tap the
 * popup is destroyed and PopupManager's reference reads null. While a generic or IAP popup is
 * open, another Show call returns the same instance.
 */
using UnityEngine;
using Xunit;

public class PopupTests : PlayerTest
{
	[Fact]
	public void TheGenericPopupShowsItsTextsAndItsButtonsCallBackAndCloseIt()
	{
		StartManagers();
		string pressed = null;
		bool closed = false;
		BAG_GenericPopup popup = PopupManager.PopUp_Show_Generic("Quit?", null, Vector3.one, "Really?", "Yes", "No",
			null, p => closed = true, p => pressed = "go", p => pressed = "continue");

		// The second call returns the open popup and leaves its texts unchanged, as the header
		// check below shows.
		Assert.Same(popup, PopupManager.PopUp_Show_Generic("Other", null, Vector3.one, "", "A", "B", null, null, null, null));
		Assert.Equal("Quit?", popup.headerLabel.Text);
		Assert.Equal("Really?", popup.messageLabel.Text);
		Assert.Equal("Yes", popup.goButton.Text);
		Player.RunFrames(2);
		// Input stays active while the popup is open.
		Assert.True(Managers.Game.inputActive);

		popup.continueButton.Tap();
		Assert.Equal("continue", pressed);
		Player.RunFrames(2);
		Assert.True(closed);
		// This uses Unity's overloaded equality, which is true once the object is destroyed even
		// though the variable still holds it.
		Assert.True(popup == null);
		Assert.True(PopupManager.popupGeneric == null);

		// A button with no label is hidden.
		BAG_GenericPopup next = PopupManager.PopUp_Show_Generic("Note", null, Vector3.one, "", "OK", "", null, null, p => pressed = "ok", null);
		// After the close, a new instance is made.
		Assert.NotSame(popup, next);
		Assert.False(next.continueButton.gameObject.activeSelf);
		Player.RunFrame();
		next.goButton.Tap();
		Assert.Equal("ok", pressed);
	}

	[Fact]
	public void TheRewardAndIAPPopupsCallBackAndClose()
	{
		StartManagers();
		string pressed = null;
		BAG_RewardPopup reward = PopupManager.PopUp_Show_Reward(PopupManager.RewardType.Stars, "20", "Unlocked", null, Vector3.one,
			"New pack", "Try it", "Not now", null, null, p => pressed = "go", p => pressed = "continue");
		Assert.Equal("20", reward.bannerLabel.Text);
		// A Stars reward shows the star icon and hides the medal icon.
		Assert.False(reward.starIcon.IsHidden());
		Assert.True(reward.medalIcon.IsHidden());
		Player.RunFrame();
		reward.goButton.Tap();
		Assert.Equal("go", pressed);
		Player.RunFrames(2);
		Assert.True(PopupManager.popupReward == null);

		BAG_IAPPopup iap = PopupManager.Popup_Show_IAP("Buy", "Unlock the game?", "Not now", "Buy", null, null, p => pressed = "left", p => pressed = "right");
		Assert.Same(iap, PopupManager.Popup_Show_IAP("x", "y", "a", "b", null, null, null, null));
		Assert.Equal("Unlock the game?", iap.messageLabel.Text);
		Player.RunFrame();
		iap.rightButton.Tap();
		Assert.Equal("right", pressed);
		Player.RunFrames(2);
		Assert.True(PopupManager.popupIAP == null);
	}

	[Fact]
	public void PullingTheRibbonOfTheRewardGiftShowsItsMessage()
	{
		StartManagers();
		BAG_RewardPopup reward = PopupManager.PopUp_Show_Reward(PopupManager.RewardType.Stars, "20", "Unlocked", null, Vector3.one,
			"New pack", "Try it", "Not now", null, null, null, null);
		Player.RunFrames(2);
		// The message stays hidden until the ribbon is pulled.
		Assert.False(reward.messageLabel.gameObject.activeInHierarchy);

		Vector3 ribbon = reward.pullCollider.bounds.center;
		// The drag starts at the ribbon collider's centre and ends two world units below it, one
		// frame per phase through Finger.
		SceneObjects.Finger(TouchPhase.Began, ribbon);
		SceneObjects.Finger(TouchPhase.Moved, ribbon + Vector3.down * 2f);
		SceneObjects.Finger(TouchPhase.Ended, ribbon + Vector3.down * 2f);
		// The touches are cleared so no finger stays down during the wait.
		Input.touchesValue = new Touch[0];
		Player.RunSeconds(1f);
		Assert.True(reward.messageLabel.gameObject.activeInHierarchy);
		Assert.Equal("New pack", reward.messageLabel.Text);
		Assert.False(reward.congratsGO.activeInHierarchy);
	}

	[Fact]
	public void TheLoadingPanelCallsBackOnceShown()
	{
		StartManagers();
		bool shown = false;
		GameObject loading = PopupManager.PopUp_Show_Loading(() => shown = true);
		// Input is turned off while the loading panel comes up; the callback runs within two
		// frames.
		Assert.False(Managers.Game.inputActive);
		Player.RunFrames(2);
		Assert.True(shown);
		Assert.NotNull(loading.GetComponent<UIPanel>());
	}
}
