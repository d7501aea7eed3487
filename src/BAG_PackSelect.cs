/*
 * Drives the pack-selection screen, a horizontally snapping scroll list with one icon per shift
 * pack. Start builds the icons, wires the button delegates and lays out the corner panels. Enter
 * and Exit are coroutines run on screen transitions; Enter refreshes the icons and scrolls to the
 * current pack. Snap callbacks keep lastSnappedContainer and the leaderboard button in step with
 * the centred icon. Taps are accepted only on that centred icon and are routed by build variant to
 * play the pack, show an unlock or upsell popup, or link to the paid version.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BAG_PackSelect : MonoBehaviour {
	public UIScrollList packSelectScrollList;
	public SpriteText headerLabel;
	public UIPanel backButtonPanel;
    public UIButton backButton;
	public UIPanel leaderboardsPanel;
    public UIButton leaderboardsButton;
	public UIPanel starPanel;
	public SpriteText starLabel;
	public UIPanel medalPanel;
	public SpriteText medalLabel;
	public UIPanelManager frontendPanelManager;
	public GameObject comingSoonPackPrefab;
	public GameObject liteUpsellPackPrefab;
	public GameObject padlockPrefab;
	public GameObject iapPadlockPrefab;
	public GameObject percentagePrefab;
	public GameObject highScorePrefab;

	/// <summary>
	/// Filled in the same order as items are created in the scroll list, so PositionListAtPack can
	/// use an index here as the scroll-list item index.
	/// </summary>
	private List<PackSelectIcon> packSelectIcons;
	/// <summary>
	/// Container of the item currently centred; taps and the leaderboards button act only on the
	/// icon whose listContainer matches it.
	/// </summary>
	private UIListItemContainer lastSnappedContainer;
	private AudioClip listSwipeSound;
	/// <summary>
	/// Set once an unlocked pack is chosen so that further taps are ignored until Enter clears it.
	/// </summary>
	private bool listItemTapped = false;
	/// <summary>
	/// Guard flag for ShowLeaderboardButton and HideLeaderboardButton, so a panel transition only
	/// starts when the visibility actually changes.
	/// </summary>
	private bool leaderboardsButtonVisible = true;

	// Use this for initialization
	void Start ()
    {
		CreatePackIcons();
		backButton.SetInputDelegate(BackButtonDelegate);
        leaderboardsButton.SetInputDelegate(LeaderboardsButtonDelegate);
        PositionUIForScreenWidth();
		if(AdvertManager.IsDisplayingBanner()){
			PositionUIForAds();
		}

		listSwipeSound = (AudioClip)ResourceManager.commonBundle.RetrieveAsset("BAG_SFX_UI_General_PageSwipe_04");
	}

	public IEnumerator Enter(GameState fromState)
    {
		// Shows the panel at index 3 of the frontend panel manager at once, with no transition.
		frontendPanelManager.BringInImmediate(3);
		if(fromState == GameState.MAIN_MENU){
			StartCoroutine(Managers.Gui.FadeIn(1f));
		}else if(fromState == GameState.SHIFT_SELECT){
			StartCoroutine(Managers.Gui.FadeIn(1f));
		}

		RefreshPackIcons();
		backButtonPanel.BringIn();
		// A null current pack scrolls the list to item 0.
		PositionListAtPack(Managers.Game.currentShiftPack);

		// Linear search for the current pack's position in shiftPacks; if no pack matches, index 0
		// is used.
		int currentPackIndex = 0;
		for (int i = 0; i < Managers.Game.shiftPacks.Length; i++) {
			if(Managers.Game.shiftPacks[i] == Managers.Game.currentShiftPack){
				currentPackIndex = i;
				break;
			}
		}
        if(SocialGamingManager.Leaderboards_Available() && SocialGamingManager.Leaderboards_IDFromPackIndex(currentPackIndex) != string.Empty)
        {
            // Cleared first so that ShowLeaderboardButton passes its guard and always brings the
            // panel in here.
            leaderboardsButtonVisible = false;
            ShowLeaderboardButton();
        }
        else
        {
            leaderboardsButtonVisible = false;
            // Scaling to zero hides the panel without running a dismiss transition.
            leaderboardsPanel.transform.localScale = Vector3.zero;
        }
		for(int i = 0; i < packSelectIcons.Count; i++){
			packSelectIcons[i].AnimateIn();
		}
		starLabel.Text = string.Format("{0}", Managers.Profile.GetTotalStarsEarned());
		medalLabel.Text = string.Format("{0}", Managers.Profile.GetTotalMedalsEarned());

		AnalyticsManager.State_Set(AnalyticsManager.AnalyticsState.AisleSelect);

		// Routes the Android back button straight to GoTo_MainMenu, without the inputActive check
		// that the on-screen back button makes.
		DeviceManager.Android_Buttons_Set(()=>GoTo_MainMenu(), null, null);

		listItemTapped = false;

        Managers.Game.inputActive = true;
		AdvertManager.Banner_Show(AdvertManager.BannerAdType.CenterBottom);

		// In GameUnlock builds that are still locked, the upsell popup appears at most once per
		// popupIAPPackSelectShown flag, and only on odd launch counts. For example, launch 3 gives
		// mod 1 and shows it after 0.7 seconds, while launch 4 gives mod 0 and does not.
		if(fromState == GameState.MAIN_MENU &&
			BuildSettings.BuildVariant == HVBuildVariant.GameUnlock &&
			!MoneyManager.GameUnlock_IsUnlocked())
		{
			int launchCount = Managers.Profile.Analytics_LaunchCount();
			int mod = launchCount % 2;

			if(PopupManager.popupIAPPackSelectShown == false &&
				launchCount > 0 && mod == 1)
			{
				yield return new WaitForSeconds(0.7f);

				PopupManager.popupIAPPackSelectShown = true;
				PopupManager.Popup_IAP_Upsell();
			}
		}
	}

	public IEnumerator Exit(GameState toState)
    {
        backButtonPanel.Dismiss();
        // The leaderboard panel is hidden only for an authenticated player; otherwise it keeps its
        // current state.
        if(SocialGamingManager.IsPlayerAuthenticated())
        {
            HideLeaderboardButton();
        }

		if(toState == GameState.GAMEPLAY){
			AdvertManager.Banner_Hide();
		}

		for(int i = 0; i < packSelectIcons.Count; i++){
			packSelectIcons[i].AnimateOut();
		}

        // Lite builds forget the chosen pack when returning to the main menu, so the next Enter
        // scrolls to the first item.
        if(BuildSettings.BuildVariant == HVBuildVariant.Lite && toState == GameState.MAIN_MENU){
            Managers.Game.currentShiftPack = null;
        }

        // Shift select and gameplay fade to black over 0.5 seconds, and gameplay also shows a
        // loading popup; every other target simply waits the same 0.5 seconds so the icon
        // animations can play before the panels are dismissed.
        if(toState == GameState.SHIFT_SELECT||
			toState == GameState.GAMEPLAY)
        {
			if(toState == GameState.GAMEPLAY){
				PopupManager.PopUp_Show_Loading(null);
			}
			yield return StartCoroutine(Managers.Gui.FadeOut(0.5f, Color.black));
		}else{
			yield return new WaitForSeconds(0.5f);
		}

		frontendPanelManager.DismissImmediate();
	}

	void CreatePackIcons()
    {
		packSelectIcons = new List<PackSelectIcon>();

		// Lite builds put the upsell item first. It has no pack, so a tap on it reaches
		// ListItemInputDelegate_Lite with null and links to the paid version.
		if(BuildSettings.BuildVariant == HVBuildVariant.Lite)
        {
			UIListItemContainer container = (UIListItemContainer)packSelectScrollList.CreateItem(liteUpsellPackPrefab);
			PackSelectIcon t = container.GetComponent<PackSelectIcon>();
			if(t != null)
            {
				t.tapButton = container.GetComponentInChildren<UIButton3D>();
				t.tapButton.SetInputDelegate(ListItemInputDelegate);
				t.listContainer = container;
				t.packSelect = this;
				packSelectIcons.Add(t);
			}
		}

		for(int x = 0; x < Managers.Game.shiftPacks.Length; x++)
        {
			// On iOS Lite builds, packs not marked lite are left out of the list entirely. Other
			// Lite targets still list them, and tapping one links to the paid version.
			if(BuildSettings.BuildVariant == HVBuildVariant.Lite &&
				(BuildSettings.BuildTarget == HVBuildTarget.iOSUniversal || BuildSettings.BuildTarget == HVBuildTarget.iPhone) &&
				!Managers.Game.shiftPacks[x].lite)
			{
				continue;
			}
			UIListItemContainer container = (UIListItemContainer)packSelectScrollList.CreateItem(Managers.Game.shiftPacks[x].packIconPrefab);
			PackSelectIcon t = container.GetComponent<PackSelectIcon>();
			if(t != null)
            {
				t.SetPack(Managers.Game.shiftPacks[x]);
				t.tapButton = container.GetComponentInChildren<UIButton3D>();
				t.tapButton.SetInputDelegate(ListItemInputDelegate);
				t.listContainer = container;
				t.packSelect = this;
				packSelectIcons.Add(t);
			}
		}

		// Full builds end the list with a coming-soon item. It has no pack, so the locked-pack
		// handlers return early on its null pack.
		if(BuildSettings.BuildVariant != HVBuildVariant.Lite)
        {
			UIListItemContainer container = (UIListItemContainer)packSelectScrollList.CreateItem(comingSoonPackPrefab);
			PackSelectIcon t = container.GetComponent<PackSelectIcon>();
			if(t != null)
            {
				t.tapButton = container.GetComponentInChildren<UIButton3D>();
				t.tapButton.SetInputDelegate(ListItemInputDelegate);
				t.listContainer = container;
				t.packSelect = this;
				packSelectIcons.Add(t);
			}
		}
	}

	void RefreshPackIcons()
    {
		for(int i = 0; i < packSelectIcons.Count; i++){
			packSelectIcons[i].RefreshFromPackState();
		}
	}

	void PositionListAtPack(ShiftPack pack)
    {
		// The loop has no break, so the last icon whose pack matches wins; a null pack or no match
		// leaves index 0.
		int i = 0;
		if(pack != null)
        {
			for (int x = 0; x < packSelectIcons.Count; x++) {
				if(packSelectIcons[x].GetPack() == pack){
					i = x;
				}
			}
		}

        // The snap delegate is removed around the programmatic scroll and selection so that this
        // move is not handled by ListItemSnappedDelegate, which would play the swipe sound and log
        // a scan. lastSnappedContainer is set directly instead.
        packSelectScrollList.RemoveItemSnappedDelegate(ListItemSnappedDelegate);
		packSelectScrollList.ScrollToItem(i, 0f);
		packSelectScrollList.SetSelectedItem(i);
		lastSnappedContainer = (UIListItemContainer)(packSelectScrollList.SelectedItem);
        packSelectScrollList.AddItemSnappedDelegate(ListItemSnappedDelegate);
	}

	void PositionUIForScreenWidth()
    {
		// The corner anchors are re-placed against the camera before their slot positions are
		// read, so the x values match the current screen width.
		GameObject.Find("Bottom_Left").GetComponent<EZScreenPlacement>().SetCamera();
		GameObject.Find("Bottom_Right").GetComponent<EZScreenPlacement>().SetCamera();
		Vector3 bottomLeft = GameObject.Find("Bottom_Left_Slot1").transform.position;
		Vector3 bottomRight = GameObject.Find("Bottom_Right_Slot1").transform.position;
		Vector3 newPos;

		// Only the x of each panel is changed. The back and star panels take the bottom-left
		// slot's world x as their local x, and the leaderboards and medal panels take the
		// bottom-right slot's.
		newPos = backButtonPanel.transform.localPosition;
		newPos.x = bottomLeft.x;
		backButtonPanel.transform.localPosition = newPos;

		newPos = leaderboardsPanel.transform.localPosition;
		newPos.x = bottomRight.x;
		leaderboardsPanel.transform.localPosition = newPos;

		newPos = starPanel.transform.localPosition;
		newPos.x = bottomLeft.x;
		starPanel.transform.localPosition = newPos;

		newPos = medalPanel.transform.localPosition;
		newPos.x = bottomRight.x;
		medalPanel.transform.localPosition = newPos;
	}

	void PositionUIForAds()
    {
		// Navigation UI
		headerLabel.transform.Translate(0, AdvertManager.adHeight * 0.2f, 0, Space.World);
		packSelectScrollList.transform.Translate(0, AdvertManager.adHeight * 0.2f, 0, Space.World);
		backButtonPanel.transform.Translate(0, AdvertManager.adHeight, 0, Space.World);
		leaderboardsPanel.transform.Translate(0, AdvertManager.adHeight, 0, Space.World);
	}

    void ShowLeaderboardButton()
    {
        if(!leaderboardsButtonVisible)
        {
            // The opposite (dismiss) transition is stopped first so that a half-finished hide does
            // not fight the bring-in.
            EZTransition trans = leaderboardsPanel.GetTransition(UIPanelManager.SHOW_MODE.DismissForward);
            trans.StopSafe();
            leaderboardsPanel.BringIn();
            leaderboardsButtonVisible = true;
        }
    }

    void HideLeaderboardButton()
    {
        if(leaderboardsButtonVisible)
        {
            EZTransition trans = leaderboardsPanel.GetTransition(UIPanelManager.SHOW_MODE.BringInForward);
            trans.StopSafe();
            leaderboardsPanel.Dismiss();
            leaderboardsButtonVisible = false;
        }
    }

	public void ListItemInputDelegate(ref POINTER_INFO ptr)
    {
		// A tap whose horizontal drift exceeds 50 units is treated as a swipe. For example, an
		// origPos.x of 300 and a devicePos.x of 240 gives 60, so the tap is dropped.
		if(ptr.evt == POINTER_INFO.INPUT_EVENT.TAP){
			Vector3 dist = ptr.origPos - ptr.devicePos;
			if(Mathf.Abs(dist.x) > 50f){
				Util.Log("PackScrollList: Aborting tap - too much movement.");
				return;
			}

			UIButton3D button = (UIButton3D)ptr.targetObj;
			PackSelectIcon packIcon = null;
			for(int i = 0; i < packSelectIcons.Count; i++){
				if(packSelectIcons[i].tapButton == button){
					packIcon = packSelectIcons[i];
					break;
				}
			}
			if(packIcon == null){
				return;
			}
			// Only the centred icon reacts, so tapping a neighbour that is partly visible does
			// nothing.
			if(packIcon.listContainer != lastSnappedContainer){
				return;
			}

			if(listItemTapped == false)
            {
				// An unlocked pack plays whatever the build. Locked packs and items with no pack
				// are routed by variant, and GameUnlock builds that have been bought fall back to
				// the PackUnlock popups.
				if(packIcon.GetPack() != null && packIcon.GetPack().IsUnlocked())
                {
					ListItemInputDelegate_Unlocked(packIcon.GetPack());
                }
                else if(BuildSettings.BuildVariant == HVBuildVariant.GameUnlock)
                {
                    if(!MoneyManager.GameUnlock_IsUnlocked())
                    {
                        ListItemInputDelegate_GameUnlock(packIcon.GetPack());
                    }
                    else
                    {
                        ListItemInputDelegate_PackUnlock(packIcon.GetPack());
                    }
                }
                else if(BuildSettings.BuildVariant == HVBuildVariant.Lite)
                {
                    ListItemInputDelegate_Lite(packIcon.GetPack());
                }
                else if(BuildSettings.BuildVariant == HVBuildVariant.PackUnlock)
                {
                    ListItemInputDelegate_PackUnlock(packIcon.GetPack());
                }
			}
		}
	}

	void ListItemInputDelegate_Unlocked(ShiftPack pSelectedPack)
    {
        Managers.Gui.PlayForwardButtonPress();
        Managers.Game.currentShiftPack = pSelectedPack;
		AnalyticsManager.LevelPackEvent_Set(Managers.Game.currentShiftPack.packName);
		listItemTapped = true;

		// A pack with a single shift loads shift 0 directly and skips the shift-select screen.
		if(Managers.Game.currentShiftPack.shifts.Count == 1){
			Managers.Game.LoadShift(0);
		}else{
			Managers.Game.SetState(GameState.SHIFT_SELECT);
		}
	}

	void ListItemInputDelegate_GameUnlock(ShiftPack pSelectedPack)
    {
        if(pSelectedPack == null)
        {
            return;
        }
		// Packs marked iapOnly always get the purchase upsell. Ids 2 and 3 show how many stars are
		// still needed; for example, starsToUnlock 30 with 12 earned gives 18. Other ids show
		// nothing.
		if(pSelectedPack.iapOnly)
		{
			PopupManager.Popup_IAP_Upsell();
		}
		else if(pSelectedPack.id == 2)
		{
            // Rampage
            int amtStarsNeed = pSelectedPack.starsToUnlock - Managers.Profile.GetTotalStarsEarned();
			PopupManager.Popup_IAP_RampageLocked(amtStarsNeed);
		}
        else if(pSelectedPack.id == 3)
        {
            // Puzzle
            int amtStarsNeed = pSelectedPack.starsToUnlock - Managers.Profile.GetTotalStarsEarned();
            PopupManager.Popup_IAP_PuzzleLocked(amtStarsNeed);
        }
	}

	void ListItemInputDelegate_PackUnlock(ShiftPack pSelectedPack)
    {
		if(pSelectedPack == null)
        {
            return;
        }
		// Both shortfalls are computed up front. Ids 2 and 3 report stars, ids 4 to 6 report
		// medals, and other ids show no popup.
		int amtStarsNeed = pSelectedPack.starsToUnlock - Managers.Profile.GetTotalStarsEarned();
		int amtMedalsNeed = pSelectedPack.medalsToUnlock - Managers.Profile.GetTotalMedalsEarned();
		switch(pSelectedPack.id)
        {
        case 2:
			// Rampage
			PopupManager.Popup_PackUnlock_RampageLocked(amtStarsNeed);
            break;
		case 3:
			// Puzzle
			PopupManager.Popup_PackUnlock_PuzzleLocked(amtStarsNeed);
			break;
        case 4:
            PopupManager.Popup_PackUnlock_UltimateBaggerLocked(amtMedalsNeed);
            break;
        case 5:
            PopupManager.Popup_PackUnlock_EndlessRampageLocked(amtMedalsNeed);
            break;
        case 6:
            PopupManager.Popup_PackUnlock_PowerSurgeLocked(amtMedalsNeed);
            break;
        }
    }

    void ListItemInputDelegate_Lite(ShiftPack pSelectedPack)
    {
        // IF: Link to the paid version
        if(pSelectedPack == null)
        {
            AnalyticsManager.Lite_Set(AnalyticsManager.AnalyticsLite.PackSelectUpsellIcon);
            LiteManager.LinkToPaidVersion();
        }
        else if(!pSelectedPack.lite)
        {
            // Ids 4 to 6 record which pack prompted the upsell. Every non-lite pack, including
            // other ids, then links to the paid version.
            switch(pSelectedPack.id)
            {
                case 4:
                    AnalyticsManager.Lite_Set(AnalyticsManager.AnalyticsLite.PackSelectUltimateBagger);
                    break;
                case 5:
                    AnalyticsManager.Lite_Set(AnalyticsManager.AnalyticsLite.PackSelectEndlessRampage);
                    break;
				case 6:
					AnalyticsManager.Lite_Set(AnalyticsManager.AnalyticsLite.PackSelectPowerSurge);
					break;
			}
            LiteManager.LinkToPaidVersion();
        }
        // ELSE IF: Show locked popup
        else if(pSelectedPack.id == 2)
        {
            // Rampage
            int amtStarsNeed = pSelectedPack.starsToUnlock - Managers.Profile.GetTotalStarsEarned();
            PopupManager.Popup_Lite_RampageLocked(amtStarsNeed);
        }
        else if(pSelectedPack.id == 3)
        {
            // Puzzle
            int amtStarsNeed = pSelectedPack.starsToUnlock - Managers.Profile.GetTotalStarsEarned();
            PopupManager.Popup_Lite_PuzzleLocked(amtStarsNeed);
        }
    }

	public void ListItemSnappedDelegate(IUIListObject obj)
    {
		UIListItemContainer container = (UIListItemContainer)obj;
		PackSelectIcon packIcon = null;
		// Snapping back onto the item that is already centred changes nothing, so the sound and
		// analytics do not repeat.
		if(obj == lastSnappedContainer)
        {
			return;
		}

		// Play the swipe sound
		Managers.Audio.PlaySound(listSwipeSound);
		AnalyticsManager.LevelPackEvent_Scan();

		// Tells the previously centred icon it left and the new one it arrived, then checks
		// whether the new icon's pack has a leaderboard ID.
		for (int x = 0; x < packSelectIcons.Count; x++) {
			if(packSelectIcons[x].listContainer == lastSnappedContainer){
				packSelectIcons[x].SnappedAway();
			}else if(packSelectIcons[x].listContainer == container){
				packSelectIcons[x].SnappedTo();
				packIcon = packSelectIcons[x];
			}
		}

        if(SocialGamingManager.Leaderboards_Available() && packIcon.GetPack() != null && SocialGamingManager.Leaderboards_IDFromPackIndex(packIcon.GetPack().index) != string.Empty)
        {
            ShowLeaderboardButton();
        }
        else
        {
            HideLeaderboardButton();
        }
		
		// Updated last so that the loop above can still find the previous container.
		lastSnappedContainer = container;
	}

	public void BackButtonDelegate(ref POINTER_INFO ptr)
    {
		if(ptr.evt == POINTER_INFO.INPUT_EVENT.TAP && Managers.Game.inputActive)
        {
            // Cleared before leaving so that repeated taps during the transition are ignored;
            // Enter sets it back to true.
            Managers.Game.inputActive = false;
			GoTo_MainMenu();
		}
	}

	void GoTo_MainMenu()
    {
        Managers.Gui.PlayBackwardButtonPress();
        Managers.Game.SetState(GameState.MAIN_MENU);
	}

    public void LeaderboardsButtonDelegate(ref POINTER_INFO ptr)
    {
        if(ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
        {
            PackSelectIcon packIcon = null;
            for(int i = 0; i < packSelectIcons.Count; i++)
            {
                if(packSelectIcons[i].listContainer == lastSnappedContainer)
                {
                    packIcon = packSelectIcons[i];
                    break;
                }
            }
            if(packIcon != null && packIcon.GetPack() != null && SocialGamingManager.Leaderboards_IDFromPackIndex(packIcon.GetPack().index) != string.Empty)
            {
				// The UltimateBagger event is the default, so pack ids other than 4 to 6 are
				// logged under it.
				AnalyticsManager.AnalyticsButtonEvent analyticsEventID = AnalyticsManager.AnalyticsButtonEvent.GameCenterUltimateBagger;

				switch (packIcon.GetPack().id)
                {
				case 4:
					analyticsEventID = AnalyticsManager.AnalyticsButtonEvent.GameCenterUltimateBagger;
					break;
				case 5:
					analyticsEventID = AnalyticsManager.AnalyticsButtonEvent.GameCenterEndlessRampage;
					break;
				case 6:
					analyticsEventID = AnalyticsManager.AnalyticsButtonEvent.GameCenterPowerSurge;
					break;
				}
				AnalyticsManager.ButtonEvent_Set(analyticsEventID);

                SocialGamingManager.Leaderboards_Show(SocialGamingManager.Leaderboards_IDFromPackIndex(packIcon.GetPack().index));
            }
        }
    }
}
