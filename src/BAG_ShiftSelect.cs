/*
 * Builds and tears down the shift-selection screen for the current shift pack: a stage with
 * sixteen slots on four shelves of four, a decorative grocery per slot, a button per shift, and
 * row locks over shelves the player cannot yet play. Enter runs SetupShiftSelect, whose steps must
 * run in order because LoadStage fills shiftSlots, which every later step uses for positions, and
 * LoadGroceries fills shiftButtonGroceries, which LoadButtons darkens for locked shifts. Exit
 * waits out the fade, then destroys what those steps created using the same arrays and the
 * rowUnlockGameObjects list. A tap on a shift button loads that shift by its slot index, and the
 * back button and Android back both lead to pack select.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BAG_ShiftSelect : MonoBehaviour {
    /// <summary>
    /// Number of slots on the stage; slot i sits on shelf i / 4, so slots 0–3 are shelf 0 and 12–15
    /// are shelf 3, and a pack with more shifts shows only its first sixteen.
    /// </summary>
    private const int SLOTS = 16;

    public GameObject shiftNumberPrefab;
    public GameObject shiftLockedButtonPrefab;
    public GameObject shiftNewButtonPrefab;
    public GameObject shiftSelectButtonPrefab;
    public GameObject shiftRowLockPrefab;
    public GameObject iapRowLockPrefab;

    public UIPanel backButtonPanel;
    public UIButton backButton;

    public UIPanel starPanel;
    public SpriteText starLabel;
    public UIPanel medalPanel;
    public SpriteText medalLabel;
    public SpriteText percentageLabel;

    public UIPanelManager frontendPanelManager;

    public Material stageBackgroundMaterial;
    public Material blackMaterial;

    private GameObject stage;
    private BAG_StageFreezer stageFreezer;
    /// <summary>
    /// Indexed by slot and filled from the stage objects named Grocery_1 to Grocery_16; these are
    /// the spawn points for groceries, buttons and row locks.
    /// </summary>
    private Transform[] shiftSlots;
    /// <summary>
    /// An entry stays null for slots past the pack's shift count and for Lite-locked rows, so
    /// readers check for null.
    /// </summary>
    private UIButton3D[] shiftButtons;
    private BAG_Grocery[] shiftButtonGroceries;
    /// <summary>
    /// Row lock objects spawned by LoadRowLocks, kept so Exit can destroy them and clear the list
    /// for the next visit.
    /// </summary>
    private List<GameObject> rowUnlockGameObjects;

    private SpriteText liteUpsellText;
    private UIButton3D liteUpsellButton;

    // Use this for initialization
    IEnumerator Start() {
        // The arrays are allocated once here and refilled by SetupShiftSelect on every Enter.
        rowUnlockGameObjects = new List<GameObject>();
        shiftSlots = new Transform[SLOTS];
        shiftButtons = new UIButton3D[SLOTS];
        shiftButtonGroceries = new BAG_Grocery[SLOTS];

        backButton.SetInputDelegate(BackButtonDelegate);

        // wait 1 frame so the camera has time to resize
        yield return null;

        PositionUIForScreenWidth();

        // With a banner showing, the back button is shrunk and lifted above it.
        if(AdvertManager.IsDisplayingBanner()) {
            PositionUIForAds();
        }

        // Coming back from gameplay, input is turned on here, while Enter turns it on for every
        // other previous state.
        if(Managers.Game.prevState == GameState.GAMEPLAY) {
            Managers.Game.inputActive = true;
        } 
    }

    public IEnumerator Enter(GameState fromState) {
        frontendPanelManager.BringInImmediate(4);
        StartCoroutine(Managers.Gui.FadeIn(0.5f));

        // The whole screen is built synchronously while the fade started above runs.
        SetupShiftSelect();

        AnalyticsManager.State_Set(AnalyticsManager.AnalyticsState.LevelSelect);

        AdvertManager.Banner_Show(AdvertManager.BannerAdType.CenterBottom);

        // The Android back button goes to pack select without the inputActive check that the
        // on-screen back button makes.
        DeviceManager.Android_Buttons_Set(delegate() { GoTo_PackSelect(); });

        if(Managers.Game.prevState != GameState.GAMEPLAY) {
            Managers.Game.inputActive = true;
        } 

        yield break;
    }

    public IEnumerator Exit(GameState toState) {
        // Input is turned off first so no tap can start another transition during the fade.
        Managers.Game.inputActive = false;
        StartCoroutine(Managers.Gui.FadeOut(0.5f, Color.black));

        if(toState == GameState.GAMEPLAY) {
            PopupManager.PopUp_Show_Loading();
        }

        // wait for fade out
        yield return new WaitForSeconds(0.6f);

        // The 0.6-second wait outlasts the 0.5-second fade, so objects disappear only once the
        // screen is dark; every grocery and button is then destroyed, skipping empty slots.
        for(int i = 0; i < shiftButtonGroceries.Length; i++) {
            if(shiftButtonGroceries[i] != null) {
                Destroy(shiftButtonGroceries[i].gameObject);
            }

            if(shiftButtons[i] != null) {
                Destroy(shiftButtons[i].gameObject);
            }
        }

        for(int i = 0; i < rowUnlockGameObjects.Count; i++) {
            Destroy(rowUnlockGameObjects[i]);
        }
        // Cleared so the next visit starts with an empty list.
        rowUnlockGameObjects.Clear();

        if(liteUpsellText != null) {
            Destroy(liteUpsellText.gameObject);
        }

        if(liteUpsellButton != null) {
            Destroy(liteUpsellButton.gameObject);
        }

        Destroy(stage);

        // The banner stays up when going back to pack select and is hidden only when entering
        // gameplay.
        if(toState == GameState.GAMEPLAY) {
            AdvertManager.Banner_Hide();
        }

        frontendPanelManager.DismissImmediate();
    }

    private void GoTo_PackSelect() {
        Managers.Gui.PlayBackwardButtonPress();
        Managers.Game.SetState(GameState.PACK_SELECT);
    }

    // this function is needed because the back button is placed in the bottom left corner of the screen, which is different on ipad vs iphone
    private void PositionUIForScreenWidth() {
        // The back button and star panel take the x of the bottom-left anchor, the medal panel
        // that of the bottom-right; only x changes, so heights stay as authored.
        Vector3 bl = GameObject.Find("Bottom_Left_Slot1").transform.position;
        Vector3 br = GameObject.Find("Bottom_Right_Slot1").transform.position;

        Vector3 pos = backButtonPanel.transform.localPosition;
        pos.x = bl.x;
        backButtonPanel.transform.localPosition = pos;

        pos = starPanel.transform.localPosition;
        pos.x = bl.x;
        starPanel.transform.localPosition = pos;

        pos = medalPanel.transform.localPosition;
        pos.x = br.x;
        medalPanel.transform.localPosition = pos;
    }

    private void PositionUIForAds() {
        // Scales the back button panel to 80% and moves it up by 80% of the ad height along the
        // panel's own axes, since Translate defaults to self space.
        backButtonPanel.transform.localScale *= 0.8f;
        backButtonPanel.transform.Translate(0f, AdvertManager.adHeight * 0.8f, 0f);
    }

    // load stage from current shift pack
    // this also spawns the background blocker panel colliders and backing
    private void LoadStage() {
        // The prefab's own position is used as an offset from this object, and the stage is
        // parented here so it moves with the screen.
        stage = Instantiate(Managers.Game.currentShiftPack.shiftSelectStagePrefab, transform.TransformPoint(Managers.Game.currentShiftPack.shiftSelectStagePrefab.transform.position), Managers.Game.currentShiftPack.shiftSelectStagePrefab.transform.rotation) as GameObject;
        stage.transform.parent = transform;
        stageFreezer = stage.GetComponent<BAG_StageFreezer>();

        // Dividing a Color by 2 halves all four channels, alpha included, giving a dimmed version
        // of the pack colour.
        stageBackgroundMaterial.color = Managers.Game.currentShiftPack.shiftSelectStageColor / 2f;

        // Looked up by name after the stage exists, so the stage prefab must contain Grocery_1
        // through Grocery_16; slot i uses Grocery_(i+1).
        for(int i = 0; i < SLOTS; i++) {
            shiftSlots[i] = GameObject.Find("Grocery_" + (i + 1)).transform;
        }
    }

    // load groceries into stage
    // these are just copies of the actual grocery items
    private void LoadGroceries() {
        // Each shelf uses one prefab from the pack, so all four slots on a shelf show the same
        // grocery; a null prefab leaves that shelf's slots without one.
        for(int i = 0; i < SLOTS; i++) {
            if(i >= Managers.Game.currentShiftPack.shifts.Count) {
                break;
            }

            // shelf number
            int shelf = i / 4;
            if(Managers.Game.currentShiftPack.shiftSelectGroceryPrefabs[shelf] != null) {
                //  create the grocery
                GameObject obj = Instantiate(Managers.Game.currentShiftPack.shiftSelectGroceryPrefabs[shelf], shiftSlots[i].position, Quaternion.identity) as GameObject;
                // destroy the collision meshes and rigidbody and fragility
                Destroy(obj.transform.FindChild("Collision_Dynamic").gameObject);
                // Removing the collision children, rigidbody and fragility makes the copy a static
                // display model that takes no part in physics.
                Destroy(obj.transform.FindChild("Collision_Placement").gameObject);
                Destroy(obj.rigidbody);
                Destroy(obj.GetComponent<BAG_Fragility>());
                // set layer
                Util.SetLayerRecursively(obj, LayerMask.NameToLayer("HUD"));
                // grab the grocery
                shiftButtonGroceries[i] = obj.GetComponent<BAG_Grocery>();
                // reparent the button
                shiftButtonGroceries[i].transform.parent = transform;

                // Stored by slot index and parented here so LoadButtons can darken it and Exit can
                // destroy it; some grocery types are then lowered to sit on the shelf.
                PositionGroceryOnShelf(shiftButtonGroceries[i]);
            }
        }
    }

    // load select buttons for unlocked shifts
    private void LoadButtons() {
        for(int i = 0; i < shiftButtonGroceries.Length; i++) {
            // Packs with fewer than sixteen shifts leave the remaining slots empty.
            if(i >= Managers.Game.currentShiftPack.shifts.Count) {
                break;
            }

            // get shelf
            int shelf = i / 4;
            ShiftData currShift = Managers.Game.currentShiftPack.shifts[i];
            GameObject obj = null;

            // Unlocked shifts get a tappable button, the plain select button once completed,
            // otherwise the "new" variant with its panel brought in; locked shifts instead have
            // their grocery tinted black.
            if(currShift.IsUnlocked()) {
                // show something special if this is a brand new shift
                if(currShift.HasCompleted()) {
                    obj = Instantiate(shiftSelectButtonPrefab, shiftSlots[i].position, Quaternion.identity) as GameObject;
                } else {
                    obj = Instantiate(shiftNewButtonPrefab, shiftSlots[i].position, Quaternion.identity) as GameObject;
                    obj.GetComponent<BAG_ShiftSelectData>().newPanel.BringIn();
                }
                
                shiftButtons[i] = obj.GetComponent<UIButton3D>();
                // Data holds the slot index, which ShiftButtonDelegate casts back to int to choose
                // the shift to load.
                shiftButtons[i].Data = i;
                shiftButtons[i].SetInputDelegate(ShiftButtonDelegate);

                shiftButtons[i].transform.parent = transform;
            } else {
                // set the grocery to be invisible
                shiftButtonGroceries[i].bodyRenderer.material.color = Color.black;
                shiftButtonGroceries[i].faceRenderer.material.color = Color.black;

                // A locked slot shows the numbered prefab when its shelf has a medal or star
                // requirement, or in the GameUnlock build when the row is purchase-locked and not
                // yet bought; otherwise it shows the plain locked button.
                bool gameUnlockIfLocked = false;
                // Figure out if we should display the GameUnlock prompt or not;
                if(Managers.Game.currentShiftPack.rowLockedMedals[shelf] > 0 || Managers.Game.currentShiftPack.rowLockedStars[shelf] > 0) {
                    gameUnlockIfLocked = true;
                }
                if(BuildSettings.BuildVariant == HVBuildVariant.GameUnlock && !MoneyManager.GameUnlock_IsUnlocked() && Managers.Game.currentShiftPack.rowLockedIAP[shelf]) {
                    gameUnlockIfLocked = true;
                }
                // In the Lite build a Lite-locked row gets no button at all, leaving
                // shiftButtons[i] null so PopulateShiftSelectData skips it.
                if(BuildSettings.BuildVariant == HVBuildVariant.Lite && Managers.Game.currentShiftPack.rowLockedLite[shelf]) {
                    //disable row w/o extra button.
                    continue;
                }

                // Neither locked prefab receives Data or an input delegate, so tapping a locked
                // slot calls nothing in this class.
                if(gameUnlockIfLocked) {
                    obj = Instantiate(shiftNumberPrefab, shiftSlots[i].position, Quaternion.identity) as GameObject;

                    shiftButtons[i] = obj.GetComponent<UIButton3D>();
                    shiftButtons[i].transform.parent = transform;
                } else {
                    obj = Instantiate(shiftLockedButtonPrefab, shiftSlots[i].position, Quaternion.identity) as GameObject;

                    shiftButtons[i] = obj.GetComponent<UIButton3D>();
                    shiftButtons[i].transform.parent = transform;
                }
            }
        }
    }

    // set star and medal earned text based on completion
    private void PopulateShiftSelectData() {
        // Fills each button's number, stars and medal, skipping slots with no button; the number
        // is one-based, so slot 0 reads "1".
        for(int i = 0; i < shiftButtonGroceries.Length; i++) {
            if(i >= Managers.Game.currentShiftPack.shifts.Count) {
                break;
            }
            ShiftData currShift = Managers.Game.currentShiftPack.shifts[i];
            if(shiftButtons[i] != null) {
                BAG_ShiftSelectData data = shiftButtons[i].GetComponent<BAG_ShiftSelectData>();
                data.SetShiftNumber((i + 1).ToString());
                data.SetStarsEarned(currShift.starsEarned);
                data.SetMedalsEarned(currShift.earnedSilverMedal, currShift.earnedGoldMedal);
            }
        }
    }

    // the logic for the IAP gibberish is duplicated between this and the PackSelect
    // because such is the duality of man
    private void LoadRowLocks() {
        // Records whether any row was hidden by a Lite lock, so the upsell is shown once after the
        // loop rather than once per row.
        bool hadLiteLock = false;
        // Row i is judged by its first shift, index i * 4, so row 2 depends on shift 8; the first
        // matching branch wins: past the shift count or unlocked, then purchase lock, then Lite
        // lock, then medal or star lock, else enabled.
        for(int i = 0; i < 4; i++) {
            // if we have previously unlocked the shift or the shift is the first shift in the row
            if(i * 4 >= Managers.Game.currentShiftPack.shifts.Count || Managers.Game.currentShiftPack.shifts[i * 4].IsUnlocked()) {
                stageFreezer.EnableRow(i);
            } else if(BuildSettings.BuildVariant == HVBuildVariant.GameUnlock && !MoneyManager.GameUnlock_IsUnlocked() && Managers.Game.currentShiftPack.rowLockedIAP[i]) {
                // Parenting before the move makes the offsets apply in this object's space: x goes
                // to 0, y rises by 0.4 × 4 = 1.6 and z drops by 4.
                GameObject obj = Instantiate(iapRowLockPrefab, shiftSlots[i * 4].position, Quaternion.identity) as GameObject;
                obj.transform.parent = transform;
                // reposition object so it looks nice
                Vector3 pos = obj.transform.localPosition;
                pos.x = 0f;
                pos.y += 0.4f * 4f;
                pos.z -= 4f;
                obj.transform.localPosition = pos;

                rowUnlockGameObjects.Add(obj);

                stageFreezer.DisableRow(i);
            } else if(BuildSettings.BuildVariant == HVBuildVariant.Lite && Managers.Game.currentShiftPack.rowLockedLite[i]) {  //hide row làyer
                // No lock object is spawned for Lite rows; the upsell text placed over the
                // disabled rows stands in for it.
                stageFreezer.DisableRow(i);
                hadLiteLock = true;
            } else if(Managers.Game.currentShiftPack.rowLockedMedals[i] > 0 || Managers.Game.currentShiftPack.rowLockedStars[i] > 0) {
                // Placed the same way as the purchase lock; when both a medal and a star
                // requirement are set, the medal requirement is the one used.
                GameObject obj = Instantiate(shiftRowLockPrefab, shiftSlots[i * 4].position, Quaternion.identity) as GameObject;
                obj.transform.parent = transform;
                // reposition object so it looks nice
                Vector3 pos = obj.transform.localPosition;
                pos.x = 0f;
                pos.y += 0.4f * 4f;
                pos.z -= 4f;
                obj.transform.localPosition = pos;

                // set the number on the object + tint to red if we've earned enough
                // determine if blocker is star or medals
                string iconToDisable = string.Empty;

                // medal lock
                if(Managers.Game.currentShiftPack.rowLockedMedals[i] > 0) {
                    // set islockicon to medal
                    iconToDisable = "StarIcon";
                    
                    // show how many needed
                    obj.GetComponentInChildren<SpriteText>().Text = Managers.Game.currentShiftPack.rowLockedMedals[i].ToString();

                    // set neededcollectibles
                    int remainingMedals = Managers.Game.currentShiftPack.rowLockedMedals[i] - Managers.Profile.GetTotalMedalsEarned();
                    // The label shows the full requirement while SetNeededCollectibles gets what
                    // is still missing: a row needing 10 medals with 7 earned passes 3, and a
                    // player with 12 passes -2.
                    obj.GetComponent<RowLock>().SetNeededCollectibles(remainingMedals);
                }
                // star lock
                else if(Managers.Game.currentShiftPack.rowLockedStars[i] > 0) {
                    // set islockicon to star
                    iconToDisable = "MedalIcon";

                    // show how many needed
                    obj.GetComponentInChildren<SpriteText>().Text = Managers.Game.currentShiftPack.rowLockedStars[i].ToString();

                    // set neededcollectibles
                    int remainingStars = Managers.Game.currentShiftPack.rowLockedStars[i] - Managers.Profile.GetTotalStarsEarned();
                    obj.GetComponent<RowLock>().SetNeededCollectibles(remainingStars);
                }

                // hide the opposite icon
                foreach(Transform t in obj.transform) {
                    // Only direct children are checked; a medal lock hides StarIcon and a star
                    // lock hides MedalIcon.
                    if(string.Compare(t.name, iconToDisable) == 0) {
                        t.GetComponent<PackedSprite>().Hide(true);
                    }
                }

                // add to list for memory clean up
                rowUnlockGameObjects.Add(obj);
    
                // engage temple mount stage blockers
                stageFreezer.DisableRow(i);
            } else {
                // A row whose first shift is locked but has no lock that applies to this build is
                // left enabled.
                stageFreezer.EnableRow(i);
            }
       }


        // The Lite Ad should be displayed, thus a lite upload and not itself.
        if(BuildSettings.BuildVariant == HVBuildVariant.Lite && hadLiteLock) {
            //display add
            DisplayLiteUpsell();
        }
    }

    /// <summary>
    /// Called from Enter; when no pack is selected it logs an error and returns after only
    /// repositioning the UI. The load steps below must keep their order, since each reads arrays
    /// the previous one filled.
    /// </summary>
    public void SetupShiftSelect() {
        PositionUIForScreenWidth();

        if(Managers.Game.currentShiftPack == null) {
            Debug.LogError("On the shift select screen without first selecting a pack!  This shouldn't be possible during normal gameplay!");
            return;
        }

        if(Managers.Game.currentShiftPack.shifts.Count > SLOTS) {
            Debug.LogWarning("Too many shifts in this shift pack - only displaying the first 16!");
        }

        // set completion percent text
        percentageLabel.Text = Managers.Game.currentShiftPack.GetCompletionPercent() + "%";
        // The star and medal totals are profile-wide, while the percentage is for the current pack
        // only.
        starLabel.Text = string.Format("{0}", Managers.Profile.GetTotalStarsEarned());
        medalLabel.Text = string.Format("{0}", Managers.Profile.GetTotalMedalsEarned());

        LoadStage();
        LoadGroceries();
        LoadButtons();

        PopulateShiftSelectData();
        LoadRowLocks();
    }

    // position groceries on their shelf several styles
    private void PositionGroceryOnShelf(BAG_Grocery grocery) {
        // Milk is lowered 0.305 × 4 = 1.22 units and OJ 0.135 × 4 = 0.54 units along their own
        // down axis; other types stay at the slot position.
        switch (grocery.groceryData.groceryType) {
            case GroceryType.MILK:
                grocery.transform.Translate(Vector3.down * 0.305f * 4f);
                break;
            case GroceryType.OJ:
                grocery.transform.Translate(Vector3.down * 0.135f * 4f);
                break;
            default:
                break;
        }
    }

    // Display string to user.  Once clicked, this connects
    // to the paid version.
    private void DisplayLiteUpsell() {
        // The text and its tap area are centred on the combined bounds of the disabled rows as
        // reported by the stage freezer.
        Bounds bounds = stageFreezer.GetDisabledRowBounds();

        // create the sprite text object
        liteUpsellText = new GameObject("Lite_Text").AddComponent<SpriteText>();
        // Built in code on the HUD layer with the default font; the shown words come from the
        // localisation key set below.
        liteUpsellText.gameObject.layer = LayerMask.NameToLayer("HUD");
        liteUpsellText.renderer.material = Managers.EZGUI.defaultFontMaterial;
        liteUpsellText.SetCharacterSize(1.2f);
        liteUpsellText.CharacterSpacing = 1.0f;
        liteUpsellText.SetColor(new Color(0.91f, 0.49f, 0.22f, 0.9f));
        LanguageLocaliseSpriteText lloc = liteUpsellText.gameObject.AddComponent<LanguageLocaliseSpriteText>();
        lloc.overrideKey = "LiteGameUnlock.Messaging.LockedOverlay";
        liteUpsellText.SetAnchor(SpriteText.Anchor_Pos.Middle_Center);
        liteUpsellText.SetAlignment(SpriteText.Alignment_Type.Center);

        liteUpsellText.transform.parent = transform;
        liteUpsellText.transform.position = bounds.center;
        // Tilted 10 degrees and moved 3 units along world -z from the bounds centre, with the
        // local scale reset last, after parenting.
        liteUpsellText.transform.Rotate(0f, 0f, 10f);
        liteUpsellText.transform.Translate(0f, 0f, -3f, Space.World);
        liteUpsellText.transform.localScale = Vector3.one;

        // create the button underneath the text
        BoxCollider bCollider = new GameObject("Lite_Text_Button").AddComponent<BoxCollider>();
        bCollider.gameObject.layer = LayerMask.NameToLayer("HUD");
        bCollider.transform.parent = transform;
        // The tap area takes the disabled rows' extents but is centred on the text.
        bCollider.extents = bounds.extents;
        bCollider.center = liteUpsellText.renderer.bounds.center;
        liteUpsellButton = bCollider.gameObject.AddComponent<UIButton3D>();
        liteUpsellButton.SetInputDelegate(LiteUpsellDelegate);
    }

    /// <summary>
    /// Only a tap counts; it logs an analytics event and hands off to LiteManager to open the paid
    /// version.
    /// </summary>
    private void LiteUpsellDelegate(ref POINTER_INFO ptr) {
        if(ptr.evt == POINTER_INFO.INPUT_EVENT.TAP) {
            AnalyticsManager.Lite_Set(AnalyticsManager.AnalyticsLite.LevelSelectAvailible);
            LiteManager.LinkToPaidVersion();
        }
    }

    private void ShiftButtonDelegate(ref POINTER_INFO ptr) {
        if(ptr.evt == POINTER_INFO.INPUT_EVENT.TAP) {
            // Data is the slot index set in LoadButtons, which matches the index into the pack's
            // shift list.
            int shift = (int)((UIButton3D)ptr.targetObj).Data;
            Managers.Game.LoadShift(shift);
            Managers.Gui.PlayForwardButtonPress();
        }
    }

    private void BackButtonDelegate(ref POINTER_INFO ptr) {
        if(ptr.evt == POINTER_INFO.INPUT_EVENT.TAP) {
            // Clearing inputActive before leaving makes repeated taps, or taps while Exit has
            // input off, do nothing.
            if(Managers.Game.inputActive) {
                Managers.Game.inputActive = false;
                GoTo_PackSelect();
            }
        }
    }
}
