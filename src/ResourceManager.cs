/*
 * Groups asset paths into bundles and loads or releases them as sets. Init creates each static
 * bundle and registers all six in the bundles array, which Swap and Unload then walk, so Init must
 * run before either of them. Swap drops every Scene bundle before loading the requested ones. The
 * one System bundle stays in memory unless Unload(true) is called.
 */
using UnityEngine;

/// <summary>
/// Common resource manager will allow us to load/unload
/// scenes and manage our bundled resources more efficiently.
/// </summary>
public class ResourceManager
{
    /// <summary>
    /// System bundles survive Swap and Unload(); Scene bundles are released by both.
    /// </summary>
    public enum BundleType
    {
        System,
        Scene
    }

    /// <summary>
    /// Holds the shared UI sounds; as the only System bundle, it stays loaded across scene swaps.
    /// </summary>
    public static ResourceBundle commonBundle;

    public static ResourceBundle frontendBundle;

    public static ResourceBundle gameplayBundle;
    public static ResourceBundle standardBundle;
    public static ResourceBundle rampageBundle;
    public static ResourceBundle puzzleBundle;

    /// <summary>
    /// Filled by Init and null until then, so calling Unload or Swap first throws a
    /// NullReferenceException.
    /// </summary>
    public static ResourceBundle[] bundles;

    /// <summary>
    /// Constructor
    /// </summary>
    public ResourceManager()
    {
        
    }

    /// <summary>
    /// Instantiates all the resources bundles.
    /// </summary>
    public static void Init()
    {
        commonBundle = new ResourceBundle(BundleType.System, new string[] {
            "Common/SFX/BAG_SFX_UI_General_Click_02",
            "Common/SFX/BAG_SFX_UI_General_Click_Back_02",
            "Common/SFX/BAG_SFX_UI_General_PageSwipe_04",
            "Common/SFX/BAG_SFX_UI_FrontEnd_PopUp_GiftAcquired_01",
            "Common/SFX/BAG_SFX_UI_FrontEnd_PopUp_Ribbon_02",
            "Common/SFX/BAG_SFX_UI_FrontEnd_PopUp_Unwrap_01",
            "Common/SFX/BAG_SFX_UI_FrontEnd_PopUp_NewContentUnlock_03"
        });

        // Paths are relative to a Resources folder. A path with no asset leaves a null slot in the
        // loaded bundle, which RetrieveAsset skips over.
        frontendBundle = new ResourceBundle(BundleType.Scene, new string[] {
            "Frontend/Music/BAG_Music_Menus_MainTheme_AllMldy_01",
            "Frontend/Music/BAG_Music_Menus_MainTheme_Intro",
            "Frontend/SFX/BAG_SFX_UI_FrontEnd_FreezerDoorOpen_02",
            "Frontend/SFX/BAG_SFX_UI_FrontEnd_GroceryDoorsOpen_01",
            "Frontend/Textures/BAG_UI_Main_Door",
            "Frontend/Textures/ComingSoon",
            "Frontend/Textures/Endless_PowerSurge",
            "Frontend/Textures/Endless_Rampage",
            "Frontend/Textures/Endless_Standard",
            "Frontend/Textures/FreshSqueeze",
            "Frontend/Textures/UdderMayhem",
            "Frontend/Textures/GotSpilt"
        });

        gameplayBundle = new ResourceBundle(BundleType.Scene, new string[] {
            "Gameplay/SFX/BAG_SFX_Event_BagExit_Great_02",
            "Gameplay/SFX/BAG_SFX_Event_BaggingMode_03",
            "Gameplay/SFX/BAG_SFX_Event_LaserKill_03",
            "Gameplay/SFX/BAG_SFX_Obj_Gameplay_Drop_01",
            "Gameplay/SFX/BAG_SFX_Obj_Gameplay_Drop_03",
            "Gameplay/SFX/BAG_SFX_Obj_Gameplay_Rotate_01",
            "Gameplay/SFX/BAG_SFX_Obj_Worried_04",
            "Gameplay/SFX/BAG_SFX_UI_HUD_Star_Appear_02",
            "Gameplay/SFX/BAG_SFX_UI_HUD_Star_Arrive_02",
            "Gameplay/SFX/BAG_SFX_Obj_Warning_Countdown_Long_04",
            "Gameplay/SFX/BAG_SFX_UI_Results_ScoreRoll_02",
            "Gameplay/SFX/BAG_SFX_Event_Shift_Complete_Vox_01",
            "Gameplay/SFX/BAG_SFX_Event_Shift_Fail_Vox_01",
            "Gameplay/SFX/BAG_SFX_UI_Results_Star1_04",
            "Gameplay/SFX/BAG_SFX_UI_Results_Star2_04",
            "Gameplay/SFX/BAG_SFX_UI_Results_Star3_04",
            "Gameplay/SFX/BAG_SFX_UI_Results_Medal_Unlock_01",
            "Gameplay/SFX/BAG_SFX_UI_Results_Medal_02",
            "Gameplay/SFX/BAG_SFX_UI_Results_Medal_03",
            "Gameplay/SFX/BAG_SFX_Obj_Impact_Heavy_01",
        });

        standardBundle = new ResourceBundle(BundleType.Scene, new string[] {
            "Standard/Music/Bag_Music_Gameplay_F_01_Layer1",
            "Standard/Music/Bag_Music_Gameplay_F_01_Layer3",
        });

        rampageBundle = new ResourceBundle(BundleType.Scene, new string[] {
            "Rampage/Music/Bag_Music_Rampage_C_02",
        });

        puzzleBundle = new ResourceBundle(BundleType.Scene, new string[] {
            "Puzzle/Music/Bag_Music_Puzzle_01",
        });

        // Unload only releases bundles listed here, so a new bundle must be added to this array as
        // well as created above.
        bundles = new ResourceBundle[] { commonBundle, frontendBundle, gameplayBundle, standardBundle, rampageBundle, puzzleBundle };
    }

    /// <summary>
    /// Unloads all non-system resource bundles, then loads the given bundles.
    /// </summary>
    public static void Swap(ResourceBundle[] aBundlesToLoad)
    {
        // Unloading first means a Scene bundle that is passed in while already loaded is released
        // and read again from Resources. An already loaded System bundle is kept, because its Load
        // does nothing when assets are present.
        Unload();

        // Every element must be non-null; a bundle field that Init has not yet assigned throws
        // here.
        for (int i = 0; i < aBundlesToLoad.Length; i++)
            aBundlesToLoad[i].Load();
    }

    /// <summary>
    /// Unloads all non-system resource bundles from memory.
    /// </summary>
    public static void Unload()
    {
        Unload(false);
    }

    /// <summary>
    /// Unloads all non-system resource bundles from memory, and the system ones too if xAll is set.
    /// </summary>
	public static void Unload(bool xAll)
    {
        // The condition reduces to type != System || xAll. Each bundle that is actually unloaded
        // calls Resources.UnloadUnusedAssets, so a full unload runs it once for every loaded
        // bundle.
        for (int i = 0; i < bundles.Length; i++)
            if (bundles[i].type != BundleType.System || (bundles[i].type == BundleType.System && xAll == true))
                bundles[i].Unload();
    }
}
