/*
 * Builds and shows the game's reward, generic, IAP and loading popups, and wires each popup's
 * buttons to game-state changes, analytics, Android back-button mappings and purchases. Three
 * static fields hold the single live instance of each popup kind. The Show methods create a popup
 * from a Resources prefab only while that field is null, so a request made while one is on screen
 * returns the existing popup and drops its own text and callbacks. The named Popup_ methods fill
 * in localized strings through LanguageManager and pass delegates. Opened callbacks usually save
 * and redirect the Android buttons, and closed callbacks restore them. For pack products, the
 * purchase result comes back through PackUnlock_Purchase_Callback, which opens the matching
 * confirmation popup.
 */
using UnityEngine;

public class PopupManager
{
	/// <summary>
	/// Parameterless callback type, used here only for the loading screen's completion callback.
	/// </summary>
	public delegate void PopupCallback();
    
    /// <summary>
    /// Tells the reward popup what kind of reward it shows. In Popup_Reward_PackUnlock only Stars
    /// and Medals select an unlock threshold as the displayed value; every other member leaves that
    /// value at 0.
    /// </summary>
    public enum RewardType
    {
        None,
        Stars,
        Medals,
        Purchase,
        Prefab
    }

    //Var to identify if rewards popup is being shown.
    public static BAG_RewardPopup popupReward = null;

    //Var to identify if IAP popup is being shown.
    public static BAG_IAPPopup popupIAP = null;

    //if the ramage or puzzle packs show popups in pack select, this is set to true so the high priority popup doesn't end up further down the line
    public static bool popupIAPPackSelectShown = false;


    /// <summary>
    /// The generic popup currently on screen, or null. A new generic popup is created only while
    /// this is null.
    /// </summary>
    public static BAG_GenericPopup popupGeneric = null;

	/// <summary>
	/// Single-instance factory for the reward popup. When popupReward is already set, Show is not
	/// called, so every argument, callbacks included, is ignored and the earlier popup is returned.
	/// A caller therefore cannot tell from the return value whether its own content was shown.
	/// </summary>
	public static BAG_RewardPopup PopUp_Show_Reward(RewardType pRewardType, string pRewardValue, string pTitle, GameObject pIcon, Vector3 pIconScale, string pMessage, string pButtonGoTitle, string pButtonContinueTitle, BAG_RewardPopup.RewardPopupCallback pOpenedCallback = null, BAG_RewardPopup.RewardPopupCallback pClosedCallback = null, BAG_RewardPopup.RewardPopupCallback pButtonGoCallback = null, BAG_RewardPopup.RewardPopupCallback pButtonContinueCallback = null)
	{
		//Create reward popup instance.
		if(popupReward == null)
		{
			// The prefab is loaded by path at runtime from a Resources folder, and a fresh
			// instance is created each time this branch runs.
			GameObject _popupReward = Object.Instantiate(Resources.Load("Common/Prefabs/BAG_UI_Panel_RewardPopup")) as GameObject;
			
			//Assign popup instance.
			popupReward = _popupReward.GetComponent<BAG_RewardPopup>();
			// The field is assigned before Show runs. Any call that reaches this method from
			// inside Show's callbacks therefore gets this popup back rather than creating a second
			// one.
			popupReward.Show(pRewardType, pRewardValue, pTitle, pIcon, pIconScale, pMessage, pButtonGoTitle, pButtonContinueTitle, pOpenedCallback, pClosedCallback, pButtonGoCallback, pButtonContinueCallback);
        }

		// This is either the popup just created or the one that was already up.
		return popupReward;
	}

    /// <summary>
    /// Follows the same single-instance rule as the reward popup, with one difference: pIcon is
    /// treated as owned by this call. Callers such as Popup_IAP_PurchaseConfirmed pass a freshly
    /// instantiated copy, so a rejected request does not leave an orphaned icon object in the
    /// scene.
    /// </summary>
    public static BAG_GenericPopup PopUp_Show_Generic(string pTitle, GameObject pIcon, Vector3 pIconScale, string pMessage, string pButtonGoTitle, string pButtonContinueTitle, BAG_GenericPopup.PopUpCallback pOpenedCallback, BAG_GenericPopup.PopUpCallback pClosedCallback, BAG_GenericPopup.PopUpCallback pGoButtonCallback, BAG_GenericPopup.PopUpCallback pContinueButtonCallback)
    {
        //Create generic popup instance.
        if (popupGeneric == null)
        {
            // This load path differs from the reward and IAP prefabs only in the panel name; the
            // prefab must sit under a Resources folder for Resources.Load to find it.
            GameObject _popupGeneric = Object.Instantiate(Resources.Load("Common/Prefabs/BAG_UI_Panel_GenericPopup")) as GameObject;

            //Assign popup instance.
            popupGeneric = _popupGeneric.GetComponent<BAG_GenericPopup>();
            // The caller's icon is handed to the new popup here, so from this point the popup, not
            // the caller, holds that object.
            popupGeneric.Show(pTitle, pIcon, pIconScale, pMessage, pButtonGoTitle, pButtonContinueTitle, pOpenedCallback, pClosedCallback, pGoButtonCallback, pContinueButtonCallback);
        }
        else if (pIcon != null)
        {
            // The popup on screen keeps its own icon; the copy made for this call is not shown.
            Object.Destroy(pIcon);
        }

        // A caller that gets an existing popup back must not rely on its own callbacks being
        // attached to it.
        return popupGeneric;
    }

    /// <summary>
    /// Single-instance factory for the IAP popup, which has two labelled buttons, each with its own
    /// callback. The opened and closed callbacks of an ignored request are never called, so any
    /// side effect placed in them does not happen. That includes the seen flags set by the trial
    /// popups below.
    /// </summary>
    public static BAG_IAPPopup Popup_Show_IAP(string pTitle, string pMessage, string pButtonLeftTitle, string pButtonRightTitle, BAG_IAPPopup.PopUpCallback pOpenedCallback, BAG_IAPPopup.PopUpCallback pClosedCallback, BAG_IAPPopup.PopUpCallback pLeftButtonCallback, BAG_IAPPopup.PopUpCallback pRightButtonCallback)
	{
		//Create IAP popup instance.
		if(popupIAP == null)
		{
			// A new IAP panel is instantiated from its prefab each time no IAP popup is live.
			GameObject _popupIAP = Object.Instantiate(Resources.Load("Common/Prefabs/BAG_UI_Panel_IAPPopup")) as GameObject;
			
			//Assign popup instance.
			popupIAP = _popupIAP.GetComponent<BAG_IAPPopup>();
			// Left and right button callbacks may be null. Several callers below pass null for the
			// left button so that it only closes the popup.
			popupIAP.Show(pTitle, pMessage, pButtonLeftTitle, pButtonRightTitle, pOpenedCallback, pClosedCallback, pLeftButtonCallback, pRightButtonCallback);
        }

		// This may be an IAP popup opened earlier by a different caller.
		return popupIAP;
	}

	/// <summary>
	/// Shows a new loading panel centred on the main camera and returns it. There is no
	/// single-instance guard, so each call adds another panel, and the caller owns the returned
	/// object.
	/// </summary>
	public static GameObject PopUp_Show_Loading(PopupManager.PopupCallback pCallback = null)
    {
		// Input is disabled before the panel appears. This method never turns it back on, so
		// whoever handles the finished load must re-enable it.
		Managers.Game.inputActive = false;

		//Fire loading screen.
		Vector3 _camWorldPos = Camera.main.ViewportToWorldPoint( new Vector3( 0.5f, 0.5f, 0 ) );
		// Only x and y come from the viewport centre. Depth is replaced with a fixed value so the
		// panel sits at a set distance regardless of where the camera is.
		_camWorldPos.z = -24.7f;
		
		// The prefab comes from Settings.Gui rather than Resources, so it is whatever the settings
		// object references at call time.
		GameObject _loadingScreen = Object.Instantiate(Settings.Gui.loadingPanelPrefab, _camWorldPos, Quaternion.identity) as GameObject;
		UIPanel _loadingPanel = _loadingScreen.GetComponent<UIPanel>();
        // The temporary delegate fires when the panel's transition ends. The null check inside it
        // is what allows pCallback to be omitted.
        _loadingPanel.AddTempTransitionDelegate((UIPanelBase panel, EZTransition transition) =>
        {
            if (pCallback != null)
                pCallback();
        });

		// The delegate is registered before BringIn starts the transition, so it is already
		// attached when that transition completes.
		_loadingPanel.BringIn();

        return _loadingScreen;
	}

    /// <summary>
    /// The endless title key is the same string as UNLOCKED_PACK_TITLE, so both branches of
    /// Popup_Reward_PackUnlock show the same title and differ only in button text.
    /// </summary>
    private const string UNLOCKED_ENDLESS_TITLE = "Reward.UnlockedPack.Title";
    private const string UNLOCKED_ENDLESS_CLOSE = "Reward.UnlockedEndless.Button.NotNow";
    private const string UNLOCKED_ENDLESS_OK = "Reward.UnlockedEndless.Button.TryIt";
    private const string UNLOCKED_PACK_TITLE = "Reward.UnlockedPack.Title";
    private const string UNLOCKED_PACK_CLOSE = "Reward.UnlockedPack.Button.NotNow";
    private const string UNLOCKED_PACK_OK = "Reward.UnlockedPack.Button.TryIt";
	/// <summary>
	/// Shows the reward popup for a newly unlocked pack. Its button behaviour depends on whether
	/// the pack is endless and on the game state at the moment Go is pressed. It is used both for
	/// threshold unlocks and, with RewardType.Purchase, after a successful pack purchase.
	/// </summary>
	public static void Popup_Reward_PackUnlock(ShiftPack pUnlockedPack, RewardType pRewardType)
    {
        //endless
        bool _endlessPack = pUnlockedPack.shifts.Count == 1;

		//Set some vars which will be used to set up this popup.
		int _rewardValue = 0;
		
		// The displayed value is chosen by reward type. For example, a pack with starsToUnlock 30
		// shown as Stars displays "30". A Purchase call matches neither branch, so it keeps 0 and
		// passes "0" to the popup.
		if(pRewardType == RewardType.Stars)
		{
			_rewardValue = pUnlockedPack.starsToUnlock;
        }
		else if(pRewardType == RewardType.Medals)
		{
			_rewardValue = pUnlockedPack.medalsToUnlock;
        }

        // Each button string starts empty and is replaced in both branches below, so after the
        // if/else every one holds a LanguageManager result.
        string _title = string.Empty;
        string _ok = string.Empty;
        string _close = string.Empty;

        // A pack counts as endless when its shift list holds exactly one entry; packs with zero or
        // several shifts take the regular pack wording.
        if (_endlessPack)
        {
            _title = LanguageManager.String_TryGetValue(UNLOCKED_PACK_TITLE);
            _ok = LanguageManager.String_TryGetValue(UNLOCKED_ENDLESS_OK);
            _close = LanguageManager.String_TryGetValue(UNLOCKED_ENDLESS_CLOSE);
        }
        else
        {
            _title = LanguageManager.String_TryGetValue(UNLOCKED_PACK_TITLE);
            _ok = LanguageManager.String_TryGetValue(UNLOCKED_PACK_OK);
            _close = LanguageManager.String_TryGetValue(UNLOCKED_PACK_CLOSE);
        }

		//Show up the rewards popup.
        PopUp_Show_Reward(pRewardType, _rewardValue.ToString(), _title, pUnlockedPack.packArtPrefab, Vector3.one * 0.68f, LanguageManager.String_TryGetValue(pUnlockedPack.unlockMessage), _ok, _close,
			delegate(BAG_RewardPopup pPopup)
			{
                // Both Android button slots passed here trigger Continue. This popup does not call
                // Android_Buttons_Save and passes no closed callback, so nothing here restores the
                // previous mapping. Only the Continue handler resets it, and only when a results
                // panel exists.
                DeviceManager.Android_Buttons_Set(new DeviceManager.AndroidButtonEvent(pPopup.Continue), null, new DeviceManager.AndroidButtonEvent(pPopup.Continue));
            },
			null,
            //go
			delegate(BAG_RewardPopup pPopup)
			{
                // Analytics receives the pack id minus one; for example, pack id 3 is reported as
                // 2.
                AnalyticsManager.PopUp_Reward_Event(pUnlockedPack.id - 1, AnalyticsManager.AnalyticsPopUpRewardButtonEvent.Go);

                //from pack select, directly into the pack
				if(Managers.Game.gameState == GameState.PACK_SELECT)
				{
                    // From pack select, Go navigates immediately. An endless pack opens straight
                    // into gameplay, and any other pack opens its shift list.
                    if (_endlessPack)
                    {
                        BAG_RewardPopup.GoToReward(pPopup, pUnlockedPack, GameState.GAMEPLAY);
                    }
                    else
				    {
                        // Non-endless packs land on shift select so the player picks a level
                        // first.
                        BAG_RewardPopup.GoToReward(pPopup, pUnlockedPack, GameState.SHIFT_SELECT);
                    }
                }
                //from results page, back to pack select
				else
				{
                    // Outside pack select, navigation is postponed until the popup has closed.
                    // This replaces whatever closed callback the popup held, which was null for
                    // this popup.
                    pPopup.__closed = delegate(BAG_RewardPopup pPopupClosed)
                    {
                        // Process returns whether a rating prompt was shown. If one was,
                        // navigation back to pack select runs from that prompt's callback, with
                        // the generic popup in place of the reward popup.
                        bool ratingShown = RatingManager.Process(true, true, true, delegate(BAG_GenericPopup pPopupGeneric)
                        {
                            BAG_RewardPopup.GoToReward(pPopupGeneric, pUnlockedPack, GameState.PACK_SELECT);
                        });

                        // When no rating prompt appeared, navigation happens here instead, so only
                        // one of the two GoToReward paths leads away from the popup.
                        if (!ratingShown)
                        {
                            BAG_RewardPopup.GoToReward(pPopup, pUnlockedPack, GameState.PACK_SELECT);
                        }
                    };
                }
			},
            //continue
			delegate(BAG_RewardPopup pPopup)
			{
                // Both checks cover states with no current shift or no results panel. When both
                // exist, the results panel reinstalls its own Android mapping, replacing the
                // Continue mapping set when the popup opened.
                if (Managers.Game.currentShift != null && Managers.Game.currentShift.resultsPanel != null)
                {
                    Managers.Game.currentShift.resultsPanel.AndroidButtons_Set();
                }

                // Continue reports the same pack index as Go, id minus one, with a different
                // button event.
                AnalyticsManager.PopUp_Reward_Event(pUnlockedPack.id - 1, AnalyticsManager.AnalyticsPopUpRewardButtonEvent.Continue);

                // Continue never navigates. After the popup closes it only offers the rating
                // prompt, passing no callback.
                pPopup.__closed = delegate(BAG_RewardPopup pPopupClosed)
                {
                    RatingManager.Process(true, true, true, null);
                };
			}
		);
	}

    /// <summary>
    /// Uses the same key as UNLOCKED_PACK_TITLE, so level-row unlocks show the pack-unlock title.
    /// </summary>
    private const string UNLOCKED_LEVELS_TITLE = "Reward.UnlockedPack.Title";
    private const string UNLOCKED_LEVELS_BODY = "Reward.UnlockedLevels.Message";
    private const string UNLOCKED_LEVELS_CLOSE = "Reward.UnlockedLevels.Button.Close";
    private const string UNLOCKED_LEVELS_OK = "Reward.UnlockedLevels.Button.Okay";
    /// <summary>
    /// Shows a reward popup when a row of levels unlocks. The row is described by its first level,
    /// whose starsToUnlock is the displayed value and whose pack supplies the icon at 1.2 scale. Go
    /// always ends at the shift select of that pack, while Continue stays put, so no state check is
    /// needed here.
    /// </summary>
    public static void Popup_Reward_LevelRowUnlock(ShiftData firstLevelInRow)
    {
        PopUp_Show_Reward(RewardType.Stars, firstLevelInRow.starsToUnlock.ToString(), LanguageManager.String_TryGetValue(UNLOCKED_LEVELS_TITLE), firstLevelInRow.shiftPack.packTypePrefab, Vector3.one * 1.2f, LanguageManager.String_TryGetValue(UNLOCKED_LEVELS_BODY), LanguageManager.String_TryGetValue(UNLOCKED_LEVELS_OK), LanguageManager.String_TryGetValue(UNLOCKED_LEVELS_CLOSE),
			delegate(BAG_RewardPopup pPopup)
			{
                // As in the pack popup, both Android slots trigger Continue and no restore is
                // arranged on close.
                DeviceManager.Android_Buttons_Set(new DeviceManager.AndroidButtonEvent(pPopup.Continue), null, new DeviceManager.AndroidButtonEvent(pPopup.Continue));
            },
			null,
			delegate(BAG_RewardPopup pPopup)
			{
                // Row analytics sends the pack index (id minus one) together with the first
                // level's index, identifying which row opened.
                AnalyticsManager.PopUp_Reward_Event(firstLevelInRow.shiftPack.id - 1, firstLevelInRow.index, AnalyticsManager.AnalyticsPopUpRewardButtonEvent.Go);

                // Navigation waits for the close, then follows the same rating-first pattern as
                // Popup_Reward_PackUnlock, with shift select as the target.
                pPopup.__closed = delegate(BAG_RewardPopup pPopupClosed)
                {
                    bool ratingShown = RatingManager.Process(true, true, true, delegate(BAG_GenericPopup pPopupGeneric)
                    {
                        BAG_RewardPopup.GoToReward(pPopupGeneric, firstLevelInRow.shiftPack, GameState.SHIFT_SELECT);
                    });

                    // Navigates directly only when no rating prompt took over.
                    if (!ratingShown)
                    {
                        BAG_RewardPopup.GoToReward(pPopup, firstLevelInRow.shiftPack, GameState.SHIFT_SELECT);
                    }
                };
            },
			delegate(BAG_RewardPopup pPopup)
			{
                // Same guard as in the pack popup: it restores the results panel's Android mapping
                // only when a current shift with a results panel exists.
                if (Managers.Game.currentShift != null && Managers.Game.currentShift.resultsPanel != null)
                {
                    Managers.Game.currentShift.resultsPanel.AndroidButtons_Set();
                }

                // Continue is reported with the same pack and row identifiers as Go.
                AnalyticsManager.PopUp_Reward_Event(firstLevelInRow.shiftPack.id - 1, firstLevelInRow.index, AnalyticsManager.AnalyticsPopUpRewardButtonEvent.Continue);

                // After Continue, the popup closes without navigation and only the rating prompt
                // is offered.
                pPopup.__closed = delegate(BAG_RewardPopup pPopupClosed)
                {
                    RatingManager.Process(true, true, true, null);
                };
            }
		);
    }

	/// <summary>
	/// Offered once after the pack 1 trial unless forceShow is set. The seen flag is written in the
	/// opened callback, not here. If another IAP popup is already up, this request is dropped, the
	/// flag stays false, and the next call tries again.
	/// </summary>
	public static void Popup_IAP_FinishedPack1Trial(bool forceShow)
	{
        if (Managers.Profile.IAP_SawTrialPopup_Get(1) && !forceShow)
			return;
		
		// The pack at index 1 is unlocked before the IAP popup is requested, so the unlock takes
		// effect even when the popup is not shown.
		Managers.Game.shiftPacks[1].SetUnlocked(true);

		Popup_Show_IAP(LanguageManager.String_TryGetValue("GameUnlock.Popup.Standard.Title"), LanguageManager.String_TryGetValue("GameUnlock.Popup.Standard.Message"), LanguageManager.String_TryGetValue("GameUnlock.Popup.Standard.UnlockButton"), LanguageManager.String_TryGetValue("GameUnlock.Popup.Standard.RampageButton"),
			delegate(BAG_IAPPopup pPopup)
			{
                // Save comes before Set, so the closed callback's Restore returns the mapping that
                // was active before this popup.
                DeviceManager.Android_Buttons_Save();
                // Here both Android slots press the right button, which moves the player into pack
                // 1 rather than dismissing the popup.
                DeviceManager.Android_Buttons_Set(new DeviceManager.AndroidButtonEvent(pPopup.RightButton), null, new DeviceManager.AndroidButtonEvent(pPopup.RightButton));
                // The flag is marked only once the popup has actually opened.
                Managers.Profile.IAP_SawTrialPopup_Set(1, true);
            },
			delegate(BAG_IAPPopup pPopup)
			{
                DeviceManager.Android_Buttons_Restore();
            },
			delegate(BAG_IAPPopup pPopup)
			{
				// The left button starts the game-unlock purchase with no result callback, so a
				// successful purchase opens no confirmation from here.
				MoneyManager.Purchase(MoneyManager.Product.GameUnlock, null);
			},
			delegate(BAG_IAPPopup pPopup)
			{
				// The current pack is set before the state change, so entering pack select already
				// sees pack 1 as current.
				Managers.Game.currentShiftPack = Managers.Game.shiftPacks[1];
				Managers.Game.SetState(GameState.PACK_SELECT);
			}
		);
	}
	/// <summary>
	/// Same flow as the pack 1 trial, with index 2 used for the seen flag, the unlocked pack and
	/// the pack entered from the right button.
	/// </summary>
	public static void Popup_IAP_FinishedPack2Trial(bool forceShow)
	{
        if (Managers.Profile.IAP_SawTrialPopup_Get(2) && !forceShow)
            return;

        // Pack 2 is unlocked whether or not the popup appears.
        Managers.Game.shiftPacks[2].SetUnlocked(true);

        Popup_Show_IAP(LanguageManager.String_TryGetValue("GameUnlock.Popup.Rampage.Title"), LanguageManager.String_TryGetValue("GameUnlock.Popup.Rampage.Message"), LanguageManager.String_TryGetValue("GameUnlock.Popup.Rampage.UnlockButton"), LanguageManager.String_TryGetValue("GameUnlock.Popup.Rampage.PuzzleButton"),
            delegate (BAG_IAPPopup pPopup)
            {
                DeviceManager.Android_Buttons_Save();
                // The back button again triggers the right button, which enters pack 2.
                DeviceManager.Android_Buttons_Set(new DeviceManager.AndroidButtonEvent(pPopup.RightButton), null, new DeviceManager.AndroidButtonEvent(pPopup.RightButton));
                Managers.Profile.IAP_SawTrialPopup_Set(2, true);
            },
            delegate (BAG_IAPPopup pPopup)
            {
                DeviceManager.Android_Buttons_Restore();
            },
            delegate (BAG_IAPPopup pPopup)
            {
                // As for pack 1, the purchase has no result callback here.
                MoneyManager.Purchase(MoneyManager.Product.GameUnlock, null);
            },
            delegate (BAG_IAPPopup pPopup)
            {
                // The current pack is assigned before the state switch, as in the pack 1 trial.
                Managers.Game.currentShiftPack = Managers.Game.shiftPacks[2];
                Managers.Game.SetState(GameState.PACK_SELECT);
            }
            );

	}
	/// <summary>
	/// Trial-complete popup for index 3. It unlocks nothing and swaps the button roles: the left
	/// button is the dismiss option with no callback, and the right button buys. The seen flag is
	/// again set only when the popup opens.
	/// </summary>
	public static void Popup_IAP_FinishedPack3Trial(bool forceShow)
	{
        if (Managers.Profile.IAP_SawTrialPopup_Get(3) && !forceShow)
            return;

		Popup_Show_IAP(LanguageManager.String_TryGetValue("GameUnlock.Popup.TrialComplete.Title"), LanguageManager.String_TryGetValue("GameUnlock.Popup.TrialComplete.Message"), LanguageManager.String_TryGetValue("GameUnlock.Popup.TrialComplete.NotNowButton"), LanguageManager.String_TryGetValue("GameUnlock.Popup.TrialComplete.UnlockButton"),
			delegate(BAG_IAPPopup pPopup)
			{
                DeviceManager.Android_Buttons_Save();
                // Back maps to the left, dismiss-only button, so pressing back closes the popup
                // without a purchase.
                DeviceManager.Android_Buttons_Set(new DeviceManager.AndroidButtonEvent(pPopup.LeftButton), null, new DeviceManager.AndroidButtonEvent(pPopup.LeftButton));
                Managers.Profile.IAP_SawTrialPopup_Set(3, true);
            },
			delegate(BAG_IAPPopup pPopup)
			{
                DeviceManager.Android_Buttons_Restore();
            },
			null,
			delegate(BAG_IAPPopup pPopup)
			{
                // The purchase has no result callback; any confirmation depends on MoneyManager.
                MoneyManager.Purchase(MoneyManager.Product.GameUnlock, null);
            }
		);
	}

	/// <summary>
	/// Shows the game-unlock upsell each time it is called, with no seen flag; it is skipped only
	/// when another IAP popup is already up.
	/// </summary>
	public static void Popup_IAP_Upsell()
	{
		Popup_Show_IAP(LanguageManager.String_TryGetValue("GameUnlock.Popup.UnlockUpsell.Title"), LanguageManager.String_TryGetValue("GameUnlock.Popup.UnlockUpsell.Message"), LanguageManager.String_TryGetValue("GameUnlock.Popup.UnlockUpsell.NotNowButton"), LanguageManager.String_TryGetValue("GameUnlock.Popup.UnlockUpsell.UnlockButton"),
			delegate(BAG_IAPPopup pPopup)
			{
                DeviceManager.Android_Buttons_Save();
                // Back maps to the left button, which has no callback and only closes the popup.
                DeviceManager.Android_Buttons_Set(new DeviceManager.AndroidButtonEvent(pPopup.LeftButton), null, new DeviceManager.AndroidButtonEvent(pPopup.LeftButton));
            },
			delegate(BAG_IAPPopup pPopup)
			{
                DeviceManager.Android_Buttons_Restore();
            },
			null,
			delegate(BAG_IAPPopup pPopup)
			{
				// The right button buys GameUnlock without a result callback.
				MoneyManager.Purchase(MoneyManager.Product.GameUnlock, null);
			}
		);
	}

	/// <summary>
	/// Confirms the game unlock with a generic popup showing the art of the pack at index 3. A new
	/// copy of that art is instantiated for every call, and PopUp_Show_Generic destroys the copy if
	/// a generic popup is already up. Continue sets pack 3 as current and moves to pack select.
	/// </summary>
	public static void Popup_IAP_PurchaseConfirmed()
	{
		ShiftPack _pack = Managers.Game.shiftPacks[3];
        PopUp_Show_Generic(LanguageManager.String_TryGetValue("GameUnlock.Popup.GameUnlocked.Title"), Object.Instantiate(_pack.packArtPrefab) as GameObject, Vector3.one * 0.6f, LanguageManager.String_TryGetValue("GameUnlock.Popup.GameUnlocked.Message"), LanguageManager.String_TryGetValue("GameUnlock.Popup.GameUnlocked.NotNowButton"), LanguageManager.String_TryGetValue("GameUnlock.Popup.GameUnlocked.TryItButton"),
			delegate(BAG_GenericPopup pPopup)
			{
                DeviceManager.Android_Buttons_Save();
                // Back triggers Continue, so back from this popup takes the player into pack 3's
                // pack select.
                DeviceManager.Android_Buttons_Set(new DeviceManager.AndroidButtonEvent(pPopup.Continue), null, new DeviceManager.AndroidButtonEvent(pPopup.Continue));
            },
			delegate(BAG_GenericPopup pPopup)
			{
                DeviceManager.Android_Buttons_Restore();
            },
			null,
			delegate(BAG_GenericPopup pPopup)
			{
				// As in the trial popups, the current pack is assigned before the state change.
				Managers.Game.currentShiftPack = Managers.Game.shiftPacks[3];
				Managers.Game.SetState(GameState.PACK_SELECT);
			}
		);
	}

	/// <summary>
	/// Locked-pack popup whose message shows how many stars are missing. Replace substitutes every
	/// "&lt;HOWMANY&gt;" in the localized text, so 12 puts "12" in each place; text without the
	/// token shows no number. Only the right button acts, starting the game-unlock purchase.
	/// </summary>
	public static void Popup_IAP_RampageLocked(int pStarsNeeded)
	{
		Popup_Show_IAP(LanguageManager.String_TryGetValue("GameUnlock.PopUp.RampageLocked.Title"), LanguageManager.String_TryGetValue("GameUnlock.PopUp.RampageLocked.Message").Replace("<HOWMANY>", pStarsNeeded.ToString()), LanguageManager.String_TryGetValue("GameUnlock.PopUp.RampageLocked.LetsGoButton"), LanguageManager.String_TryGetValue("GameUnlock.PopUp.RampageLocked.UnlockButton"),
			delegate(BAG_IAPPopup pPopup)
			{
                DeviceManager.Android_Buttons_Save();
                // Back maps to the left button, which has no callback and only closes the popup.
                DeviceManager.Android_Buttons_Set(new DeviceManager.AndroidButtonEvent(pPopup.LeftButton), null, new DeviceManager.AndroidButtonEvent(pPopup.LeftButton));
            },
			delegate(BAG_IAPPopup pPopup)
			{
                DeviceManager.Android_Buttons_Restore();
            },
			null,
			delegate(BAG_IAPPopup pPopup)
			{
				MoneyManager.Purchase(MoneyManager.Product.GameUnlock, null);
			}
		);
	}

	/// <summary>
	/// Same as the rampage variant, using the puzzle message keys and the same placeholder
	/// substitution and button roles.
	/// </summary>
	public static void Popup_IAP_PuzzleLocked(int pStarsNeeded)
	{
		Popup_Show_IAP(LanguageManager.String_TryGetValue("GameUnlock.PopUp.PuzzleLocked.Title"), LanguageManager.String_TryGetValue("GameUnlock.PopUp.PuzzleLocked.Message").Replace("<HOWMANY>", pStarsNeeded.ToString()), LanguageManager.String_TryGetValue("GameUnlock.PopUp.PuzzleLocked.LetsGoButton"), LanguageManager.String_TryGetValue("GameUnlock.PopUp.PuzzleLocked.UnlockButton"),
			delegate(BAG_IAPPopup pPopup)
			{
                DeviceManager.Android_Buttons_Save();
                // Back closes the popup through the left button, which does nothing else.
                DeviceManager.Android_Buttons_Set(new DeviceManager.AndroidButtonEvent(pPopup.LeftButton), null, new DeviceManager.AndroidButtonEvent(pPopup.LeftButton));
            },
			delegate(BAG_IAPPopup pPopup)
			{
                DeviceManager.Android_Buttons_Restore();
            },
			null,
			delegate(BAG_IAPPopup pPopup)
			{
				MoneyManager.Purchase(MoneyManager.Product.GameUnlock, null);
			}
		);
	}

    /// <summary>
    /// Title-less unlock offer for one pack product. Unlike the GameUnlock purchases above, the
    /// purchase reports back to PackUnlock_Purchase_Callback, so success opens the rampage
    /// confirmation and failure during gameplay returns to shift select.
    /// </summary>
    public static void Popup_PackUnlock_RampageLocked(int pStarsNeeded)
    {
        Popup_Show_IAP(string.Empty, LanguageManager.String_TryGetValue("LiteGameUnlock.PopUp.RampageLocked.Message").Replace("<HOWMANY>", pStarsNeeded.ToString()), LanguageManager.String_TryGetValue("LiteGameUnlock.PopUp.BackButton"), LanguageManager.String_TryGetValue("LiteGameUnlock.PopUp.UnlockButton"),
            delegate (BAG_IAPPopup pPopup)
            {
                DeviceManager.Android_Buttons_Save();
                DeviceManager.Android_Buttons_Set(new DeviceManager.AndroidButtonEvent(pPopup.LeftButton), null, new DeviceManager.AndroidButtonEvent(pPopup.LeftButton));
            },
            delegate (BAG_IAPPopup pPopup)
            {
                DeviceManager.Android_Buttons_Restore();
            },
            null,
            delegate (BAG_IAPPopup pPopup)
            {
                // The product chosen here is the key the shared purchase callback switches on.
                MoneyManager.Purchase(MoneyManager.Product.Rampage, PackUnlock_Purchase_Callback);
            }
        );
    }

    /// <summary>
    /// Puzzle counterpart of the rampage offer; a successful purchase leads to the puzzle
    /// confirmation through the shared callback.
    /// </summary>
    public static void Popup_PackUnlock_PuzzleLocked(int pStarsNeeded)
    {
        Popup_Show_IAP(string.Empty, LanguageManager.String_TryGetValue("LiteGameUnlock.PopUp.PuzzleLocked.Message").Replace("<HOWMANY>", pStarsNeeded.ToString()), LanguageManager.String_TryGetValue("LiteGameUnlock.PopUp.BackButton"), LanguageManager.String_TryGetValue("LiteGameUnlock.PopUp.UnlockButton"),
            delegate (BAG_IAPPopup pPopup)
            {
                DeviceManager.Android_Buttons_Save();
                DeviceManager.Android_Buttons_Set(new DeviceManager.AndroidButtonEvent(pPopup.LeftButton), null, new DeviceManager.AndroidButtonEvent(pPopup.LeftButton));
            },
            delegate (BAG_IAPPopup pPopup)
            {
                DeviceManager.Android_Buttons_Restore();
            },
            null,
            delegate (BAG_IAPPopup pPopup)
            {
                MoneyManager.Purchase(MoneyManager.Product.Puzzle, PackUnlock_Purchase_Callback);
            }
        );
    }

    /// <summary>
    /// Here the placeholder carries medals rather than stars. On success the shared callback shows
    /// the pack-unlock reward popup for the pack at index 3.
    /// </summary>
    public static void Popup_PackUnlock_UltimateBaggerLocked(int pMedalsNeeded)
    {
        Popup_Show_IAP(string.Empty, LanguageManager.String_TryGetValue("LiteGameUnlock.PopUp.UltimateBaggerLocked.Message").Replace("<HOWMANY>", pMedalsNeeded.ToString()), LanguageManager.String_TryGetValue("LiteGameUnlock.PopUp.BackButton"), LanguageManager.String_TryGetValue("LiteGameUnlock.PopUp.UnlockButton"),
            delegate (BAG_IAPPopup pPopup)
            {
                DeviceManager.Android_Buttons_Save();
                DeviceManager.Android_Buttons_Set(new DeviceManager.AndroidButtonEvent(pPopup.LeftButton), null, new DeviceManager.AndroidButtonEvent(pPopup.LeftButton));
            },
            delegate (BAG_IAPPopup pPopup)
            {
                DeviceManager.Android_Buttons_Restore();
            },
            null,
            delegate (BAG_IAPPopup pPopup)
            {
                MoneyManager.Purchase(MoneyManager.Product.UltimateBagger, PackUnlock_Purchase_Callback);
            }
        );
    }

    /// <summary>
    /// Medal-locked offer for EndlessRampage. On success the shared callback shows the pack-unlock
    /// reward popup for index 4.
    /// </summary>
    public static void Popup_PackUnlock_EndlessRampageLocked(int pMedalsNeeded)
    {
        Popup_Show_IAP(string.Empty, LanguageManager.String_TryGetValue("LiteGameUnlock.PopUp.EndlessRampageLocked.Message").Replace("<HOWMANY>", pMedalsNeeded.ToString()), LanguageManager.String_TryGetValue("LiteGameUnlock.PopUp.BackButton"), LanguageManager.String_TryGetValue("LiteGameUnlock.PopUp.UnlockButton"),
            delegate (BAG_IAPPopup pPopup)
            {
                DeviceManager.Android_Buttons_Save();
                DeviceManager.Android_Buttons_Set(new DeviceManager.AndroidButtonEvent(pPopup.LeftButton), null, new DeviceManager.AndroidButtonEvent(pPopup.LeftButton));
            },
            delegate (BAG_IAPPopup pPopup)
            {
                DeviceManager.Android_Buttons_Restore();
            },
            null,
            delegate (BAG_IAPPopup pPopup)
            {
                MoneyManager.Purchase(MoneyManager.Product.EndlessRampage, PackUnlock_Purchase_Callback);
            }
        );
    }

    /// <summary>
    /// Medal-locked offer for PowerSurge. On success the shared callback shows the pack-unlock
    /// reward popup for index 5.
    /// </summary>
    public static void Popup_PackUnlock_PowerSurgeLocked(int pMedalsNeeded)
    {
        Popup_Show_IAP(string.Empty, LanguageManager.String_TryGetValue("LiteGameUnlock.PopUp.PowerSurgeLocked.Message").Replace("<HOWMANY>", pMedalsNeeded.ToString()), LanguageManager.String_TryGetValue("LiteGameUnlock.PopUp.BackButton"), LanguageManager.String_TryGetValue("LiteGameUnlock.PopUp.UnlockButton"),
            delegate (BAG_IAPPopup pPopup)
            {
                DeviceManager.Android_Buttons_Save();
                DeviceManager.Android_Buttons_Set(new DeviceManager.AndroidButtonEvent(pPopup.LeftButton), null, new DeviceManager.AndroidButtonEvent(pPopup.LeftButton));
            },
            delegate (BAG_IAPPopup pPopup)
            {
                DeviceManager.Android_Buttons_Restore();
            },
            null,
            delegate (BAG_IAPPopup pPopup)
            {
                MoneyManager.Purchase(MoneyManager.Product.PowerSurge, PackUnlock_Purchase_Callback);
            }
        );
    }
    
    /// <summary>
    /// Level-row variant of the rampage offer. The caller's callback runs on the back (left)
    /// button, and the Android back button also presses that button, so it triggers the callback
    /// too.
    /// </summary>
    public static void Popup_PackUnlock_RampageLevelsLocked(int pStarsNeeded, BAG_IAPPopup.PopUpCallback pBackButtonCallback)
    {
        Popup_Show_IAP(string.Empty, LanguageManager.String_TryGetValue("LiteGameUnlock.PopUp.LevelsStarLocked.Message").Replace("<HOWMANY>", pStarsNeeded.ToString()), LanguageManager.String_TryGetValue("LiteGameUnlock.PopUp.BackButton"), LanguageManager.String_TryGetValue("LiteGameUnlock.PopUp.UnlockButton"),
            delegate (BAG_IAPPopup pPopup)
            {
                DeviceManager.Android_Buttons_Save();
                // Back maps to the left button, so it runs pBackButtonCallback as well.
                DeviceManager.Android_Buttons_Set(new DeviceManager.AndroidButtonEvent(pPopup.LeftButton), null, new DeviceManager.AndroidButtonEvent(pPopup.LeftButton));
            },
            delegate (BAG_IAPPopup pPopup)
            {
                DeviceManager.Android_Buttons_Restore();
            },
            pBackButtonCallback,
            delegate (BAG_IAPPopup pPopup)
            {
                MoneyManager.Purchase(MoneyManager.Product.Rampage, PackUnlock_Purchase_Callback);
            }
        );
    }

    /// <summary>
    /// Puzzle level-row variant. It uses the same message key as the rampage one, so the two differ
    /// only in the product bought.
    /// </summary>
    public static void Popup_PackUnlock_PuzzleLevelsLocked(int pStarsNeeded, BAG_IAPPopup.PopUpCallback pBackButtonCallback)
    {
        Popup_Show_IAP(string.Empty, LanguageManager.String_TryGetValue("LiteGameUnlock.PopUp.LevelsStarLocked.Message").Replace("<HOWMANY>", pStarsNeeded.ToString()), LanguageManager.String_TryGetValue("LiteGameUnlock.PopUp.BackButton"), LanguageManager.String_TryGetValue("LiteGameUnlock.PopUp.UnlockButton"),
            delegate (BAG_IAPPopup pPopup)
            {
                DeviceManager.Android_Buttons_Save();
                DeviceManager.Android_Buttons_Set(new DeviceManager.AndroidButtonEvent(pPopup.LeftButton), null, new DeviceManager.AndroidButtonEvent(pPopup.LeftButton));
            },
            delegate (BAG_IAPPopup pPopup)
            {
                DeviceManager.Android_Buttons_Restore();
            },
            pBackButtonCallback,
            delegate (BAG_IAPPopup pPopup)
            {
                MoneyManager.Purchase(MoneyManager.Product.Puzzle, PackUnlock_Purchase_Callback);
            }
        );
    }

    /// <summary>
    /// Confirmation after buying the rampage product. The pack at index 1 becomes current before
    /// the popup is requested, so the change applies even if another reward popup blocks this one.
    /// The displayed value is empty because the reward is a purchase.
    /// </summary>
    public static void Popup_PackUnlock_RampagePurchaseConfirmed()
	{
		Managers.Game.currentShiftPack = Managers.Game.shiftPacks[1];
        PopUp_Show_Reward(RewardType.Purchase, string.Empty, LanguageManager.String_TryGetValue("Reward.UnlockedPack.Title"), Managers.Game.shiftPacks[1].packArtPrefab, Vector3.one * 0.68f, LanguageManager.String_TryGetValue("LiteGameUnlock.PopUp.UnlockedRampage.Message"), LanguageManager.String_TryGetValue("LiteGameUnlock.PopUp.LetsGoButton"), LanguageManager.String_TryGetValue("LiteGameUnlock.PopUp.BackButton"),
			delegate(BAG_RewardPopup pPopup)
			{
                // Both Android slots trigger Continue; the closed callback restores the mapping
                // saved by whichever popup called Save earlier.
                DeviceManager.Android_Buttons_Set(new DeviceManager.AndroidButtonEvent(pPopup.Continue), null, new DeviceManager.AndroidButtonEvent(pPopup.Continue));
            },
			delegate(BAG_RewardPopup pPopup)
			{
                DeviceManager.Android_Buttons_Restore();
            },
			//go
			delegate(BAG_RewardPopup pPopup)
			{
				// Go opens the pack's shift list unless the game is already there, in which case
				// it just closes.
				if(Managers.Game.gameState != GameState.SHIFT_SELECT)
				{
					BAG_RewardPopup.GoToReward(pPopup, Managers.Game.shiftPacks[1], GameState.SHIFT_SELECT);
				}
			},
			//continue
			delegate(BAG_RewardPopup pPopup)
			{
				// Continue navigates only from gameplay; from any other state it just closes the
				// popup.
				if(Managers.Game.gameState == GameState.GAMEPLAY)
				{
					BAG_RewardPopup.GoToReward(pPopup, Managers.Game.shiftPacks[1], GameState.SHIFT_SELECT);
				}
			}
		);
	}
    /// <summary>
    /// Puzzle counterpart of the rampage confirmation, using the pack at index 2 for the current
    /// pack, icon and navigation.
    /// </summary>
    public static void Popup_PackUnlock_PuzzlePurchaseConfirmed()
	{
		Managers.Game.currentShiftPack = Managers.Game.shiftPacks[2];
        PopUp_Show_Reward(RewardType.Purchase, string.Empty, LanguageManager.String_TryGetValue("Reward.UnlockedPack.Title"), Managers.Game.shiftPacks[2].packArtPrefab, Vector3.one * 0.68f, LanguageManager.String_TryGetValue("LiteGameUnlock.PopUp.UnlockedPuzzle.Message"), LanguageManager.String_TryGetValue("LiteGameUnlock.PopUp.LetsGoButton"), LanguageManager.String_TryGetValue("LiteGameUnlock.PopUp.BackButton"),
			delegate(BAG_RewardPopup pPopup)
			{
                DeviceManager.Android_Buttons_Set(new DeviceManager.AndroidButtonEvent(pPopup.Continue), null, new DeviceManager.AndroidButtonEvent(pPopup.Continue));
            },
			delegate(BAG_RewardPopup pPopup)
			{
                DeviceManager.Android_Buttons_Restore();
            },
			//go
			delegate(BAG_RewardPopup pPopup)
			{
				// Go skips navigation when shift select is already showing.
				if(Managers.Game.gameState != GameState.SHIFT_SELECT)
				{
					BAG_RewardPopup.GoToReward(pPopup, Managers.Game.shiftPacks[2], GameState.SHIFT_SELECT);
				}
			},
			//continue
			delegate(BAG_RewardPopup pPopup)
			{
				// Continue leaves gameplay for shift select; in other states it only closes.
				if(Managers.Game.gameState == GameState.GAMEPLAY)
				{
					BAG_RewardPopup.GoToReward(pPopup, Managers.Game.shiftPacks[2], GameState.SHIFT_SELECT);
				}
			}
		);
	}

    /// <summary>
    /// Result handler for the pack purchases started above. On success it maps each product to its
    /// confirmation: Rampage and Puzzle have dedicated popups, and the three medal products reuse
    /// Popup_Reward_PackUnlock with packs 3, 4 and 5. Those are shown as Purchase, so their
    /// displayed value is "0". A successful product not listed in the switch shows nothing.
    /// </summary>
    private static void PackUnlock_Purchase_Callback(MoneyManager.Product pProduct, bool pSuccess)
    {
        if (pSuccess)
        {
            switch (pProduct)
            {
            case MoneyManager.Product.Rampage:
                Popup_PackUnlock_RampagePurchaseConfirmed();
                break;

            case MoneyManager.Product.Puzzle:
                Popup_PackUnlock_PuzzlePurchaseConfirmed();
                break;

            case MoneyManager.Product.UltimateBagger:
                // Index 3 matches the UltimateBagger offer; the endless-or-not choice inside
                // Popup_Reward_PackUnlock depends on that pack's shift count.
                Popup_Reward_PackUnlock(Managers.Game.shiftPacks[3], RewardType.Purchase);
                break;

            case MoneyManager.Product.EndlessRampage:
                Popup_Reward_PackUnlock(Managers.Game.shiftPacks[4], RewardType.Purchase);
                break;

            case MoneyManager.Product.PowerSurge:
                Popup_Reward_PackUnlock(Managers.Game.shiftPacks[5], RewardType.Purchase);
                break;
            }
        }
        else
        {
            // A failed or cancelled purchase moves the player from gameplay to shift select; in
            // any other state nothing changes.
            if (Managers.Game.gameState == GameState.GAMEPLAY)
            {
                Managers.Game.SetState(GameState.SHIFT_SELECT);
            }
        }
    }

	/// <summary>
	/// Lite-only notice: the right title is empty and both button callbacks are null, so the popup
	/// only informs and can only be dismissed.
	/// </summary>
	public static void Popup_Lite_RampageLocked(int pStarsNeeded)
	{
        Popup_Show_IAP(string.Empty, LanguageManager.String_TryGetValue("LiteGameUnlock.PopUp.RampageLocked.MessageShorter").Replace("<HOWMANY>", pStarsNeeded.ToString()), LanguageManager.String_TryGetValue("LiteGameUnlock.PopUp.BackButton"), string.Empty,
			delegate(BAG_IAPPopup pPopup)
			{
                DeviceManager.Android_Buttons_Save();
                // Back presses the left button, which only closes this popup.
                DeviceManager.Android_Buttons_Set(new DeviceManager.AndroidButtonEvent(pPopup.LeftButton), null, new DeviceManager.AndroidButtonEvent(pPopup.LeftButton));
            },
			delegate(BAG_IAPPopup pPopup)
			{
                DeviceManager.Android_Buttons_Restore();
            },
			null,
			null
		);
	}

	/// <summary>
	/// Puzzle counterpart of the lite rampage notice, also dismiss-only.
	/// </summary>
	public static void Popup_Lite_PuzzleLocked(int pStarsNeeded)
	{
        Popup_Show_IAP(string.Empty, LanguageManager.String_TryGetValue("LiteGameUnlock.PopUp.PuzzleLocked.MessageShorter").Replace("<HOWMANY>", pStarsNeeded.ToString()), LanguageManager.String_TryGetValue("LiteGameUnlock.PopUp.BackButton"), string.Empty,
			delegate(BAG_IAPPopup pPopup)
			{
                DeviceManager.Android_Buttons_Save();
                // Back presses the left button, closing the popup.
                DeviceManager.Android_Buttons_Set(new DeviceManager.AndroidButtonEvent(pPopup.LeftButton), null, new DeviceManager.AndroidButtonEvent(pPopup.LeftButton));
            },
			delegate(BAG_IAPPopup pPopup)
			{
                DeviceManager.Android_Buttons_Restore();
            },
			null,
			null
		);
	}

	/// <summary>
	/// Both buttons continue to the next shift of whatever pack is current when pressed. The right
	/// button first records analytics and sends the player to the paid version, then loads the next
	/// shift.
	/// </summary>
	public static void Popup_Lite_NextLevelLocked()
	{
		Popup_Show_IAP(string.Empty, LanguageManager.String_TryGetValue("LiteGameUnlock.PopUp.ContentUnavailable.NextLevel.Message"), LanguageManager.String_TryGetValue("LiteGameUnlock.PopUp.NotNowButton"), LanguageManager.String_TryGetValue("LiteGameUnlock.PopUp.LetsGoButton"),
			delegate(BAG_IAPPopup pPopup)
			{
                DeviceManager.Android_Buttons_Save();
                DeviceManager.Android_Buttons_Set(new DeviceManager.AndroidButtonEvent(pPopup.LeftButton), null, new DeviceManager.AndroidButtonEvent(pPopup.LeftButton));
            },
			delegate(BAG_IAPPopup pPopup)
			{
                DeviceManager.Android_Buttons_Restore();
            },
			delegate(BAG_IAPPopup pPopup)
			{
				// Not Now also advances, so declining the offer never blocks progress.
				Managers.Game.currentShiftPack.LoadNextShift();
			},
			delegate(BAG_IAPPopup pPopup)
			{
				AnalyticsManager.Lite_Set(AnalyticsManager.AnalyticsLite.NextLevelLocked);
				LiteManager.LinkToPaidVersion();
				// The next shift loads after the link call as well, so play continues after the
				// player returns.
				Managers.Game.currentShiftPack.LoadNextShift();
			}
		);
	}

	/// <summary>
	/// Shows the upsell at most once per profile. Here the flag is set before the popup is
	/// requested, so if another IAP popup is already up this one is lost for good, unlike the trial
	/// popups, which retry.
	/// </summary>
	public static void Popup_Lite_CompletedAllLevels()
	{
		if(Managers.Profile.Lite_SawGameFinishedPopup_Get())
			return;
		
		Managers.Profile.Lite_SawGameFinishedPopup_Set(true);

		Popup_Lite_Upsell(AnalyticsManager.AnalyticsLite.AllLevelsComplete);
	}

	/// <summary>
	/// pWhere is logged only if the player presses the right button; dismissing sends no analytics.
	/// </summary>
	public static void Popup_Lite_Upsell(AnalyticsManager.AnalyticsLite pWhere)
	{
		Popup_Show_IAP(string.Empty, LanguageManager.String_TryGetValue("LiteGameUnlock.PopUp.Upsell.Message"), LanguageManager.String_TryGetValue("LiteGameUnlock.PopUp.NotNowButton"), LanguageManager.String_TryGetValue("LiteGameUnlock.PopUp.LetsGoButton"),
			delegate(BAG_IAPPopup pPopup)
			{
                DeviceManager.Android_Buttons_Save();
                // Back maps to the left button, which has no callback and only closes.
                DeviceManager.Android_Buttons_Set(new DeviceManager.AndroidButtonEvent(pPopup.LeftButton), null, new DeviceManager.AndroidButtonEvent(pPopup.LeftButton));
            },
			delegate(BAG_IAPPopup pPopup)
			{
                DeviceManager.Android_Buttons_Restore();
            },
			null,
			delegate(BAG_IAPPopup pPopup)
			{
				// Analytics is recorded before the link call, so the event is logged even if
				// following the link takes the player away from the app.
				AnalyticsManager.Lite_Set(pWhere);
				LiteManager.LinkToPaidVersion();
			}
		);
	}

    /*
     * called from app
     */
    public static void Event_App_Suspend()
    {
        // Once the app is suspended the flag reads false again, so the next pack select is treated
        // as not yet having shown one of these pack popups.
        popupIAPPackSelectShown = false;
    }

}
