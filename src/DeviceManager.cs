/*
 * Static helpers polled once per frame through Update: they lock the screen to the device's
 * portrait orientation and dispatch Escape, Menu and F2 presses to replaceable callbacks for the
 * Android back, menu and search buttons. Init runs first so the stored orientation starts as
 * Unknown and the first portrait reading fires the orientation event. Callbacks live in one
 * current set plus one saved set that Save and Restore copy between.
 */
using UnityEngine;

public class DeviceManager
{
    #region auxiliary classes/enums

    public delegate void AndroidButtonEvent();
    
    #endregion

    #region attributes

    public static DeviceOrientation orientation;

    public static bool androidButtonsLocked = false;

    #endregion

    #region static

    #region properties

    /// <summary>
    /// Any screen orientation other than the two portrait ones is reported as Portrait.
    /// </summary>
    public static DeviceOrientation ScreenDirection {
        get {
            switch (Screen.orientation) {
                case ScreenOrientation.Portrait:
                    return DeviceOrientation.Portrait; 
                case ScreenOrientation.PortraitUpsideDown:
                    return DeviceOrientation.PortraitUpsideDown; 
                default:
                    return DeviceOrientation.Portrait; 
            }       
        }
    }
    
    #endregion

    #region methods

    #region init, dispose

    public static void Init()
    {
        orientation = DeviceOrientation.Unknown;
    }

    public static void Dispose()
    {
    }

    #endregion

    #region update

    public static void Update()
    {
        Input_Update();

        // Only portrait and upside-down readings are acted on; landscape, face-up and similar
        // readings leave the stored orientation unchanged, so the screen keeps its last portrait
        // setting and no event fires.
        if (orientation != Input.deviceOrientation) {
            if (Input.deviceOrientation == DeviceOrientation.Portrait || Input.deviceOrientation == DeviceOrientation.PortraitUpsideDown) {
                if (Input.deviceOrientation == DeviceOrientation.Portrait) {
                    Screen.orientation = ScreenOrientation.Portrait;
                } else if (Input.deviceOrientation == DeviceOrientation.PortraitUpsideDown) {
                    Screen.orientation = ScreenOrientation.PortraitUpsideDown;
                }
                orientation = Input.deviceOrientation;
                Event_Orientation_Change();
            }
        }
    }

    #endregion

    #region android buttons

    static AndroidButtonEvent __back;
    static AndroidButtonEvent __search;
    static AndroidButtonEvent __menu;
    static AndroidButtonEvent __saved_back;
    static AndroidButtonEvent __saved_search;
    static AndroidButtonEvent __saved_menu;
    /// <summary>
    /// Clears only the current callbacks; the saved set is untouched, so a later Restore brings
    /// them back.
    /// </summary>
    public static void Android_Buttons_Flush() {
        __back = null;
        __search = null;
        __menu = null;
    }
    public static void Android_Buttons_Set(AndroidButtonEvent pBackCallback, AndroidButtonEvent pSearchCallback = null, AndroidButtonEvent pMenuCallback = null) {
        __back = pBackCallback;
        __search = pSearchCallback;
        __menu = pMenuCallback;
    }
    public static void Android_Buttons_Save() {
        __saved_back = __back;
        __saved_search = __search;
        __saved_menu = __menu;
    }
    /// <summary>
    /// The saved set is cleared after copying, so a second Restore without a Save in between sets
    /// every callback to null.
    /// </summary>
    public static void Android_Buttons_Restore() {
        __back = __saved_back;
        __search = __saved_search;
        __menu = __saved_menu;
        __saved_back = null;
        __saved_search = null;
        __saved_menu = null;
    }

    #endregion

    #region input

    private static void Input_Update()
    {
        // The else-if chain handles at most one button per frame, with Escape taking precedence;
        // nothing fires while game input is inactive or the buttons are locked.
        if (Managers.Game.inputActive && !androidButtonsLocked) {
            if (Input.GetKeyDown(KeyCode.Escape)) {
                Event_Button_Android_Back();
            } else if (Input.GetKeyDown(KeyCode.Menu)) {
                Event_Button_Android_Menu();
            } else if (Input.GetKeyDown(KeyCode.F2)) {
                Event_Button_Android_Search();
            }
        }
    }

    private static void Input_Scan()
    {
        // Logs the name of each key code from 0 to 511 pressed this frame.
        for (int keyIndex = 0; keyIndex < 512; keyIndex++) {
            KeyCode key = (KeyCode)keyIndex;
            if (Input.GetKeyDown(key)) {
                Util.Log(">>> " + key.ToString());
            }
        }
    }
    
    #endregion

    #region events

    private static void Event_Button_Android_Back()
    {
        if (__back != null) {__back();}
    }

    private static void Event_Button_Android_Search()
    {
        if (__search != null) {__search();}
    }

    private static void Event_Button_Android_Menu()
    {
        if (__menu != null) {__menu();}
    }

    /// <summary>
    /// Called only after Screen.orientation has been set to the new portrait value.
    /// </summary>
    private static void Event_Orientation_Change()
    {
        AdvertManager.Event_Orientation_Change();
    }

    #endregion
    #endregion
    #endregion
}
