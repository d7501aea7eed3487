/*
 * Sets up the SkyNet bridge for the given Managers object. In SkyNet builds it creates a child
 * object holding the SkyNetSDKController, whose Awake runs on AddComponent and calls SkyNet.Init,
 * then routes login and logout events into the static player field.
 */
using UnityEngine;

public class SkyNetManager {

    public static string player = null;

    static Managers manager = null;

	public SkyNetManager() {}

    public static void Init(Managers oManager)
    {
        manager = oManager;

        if (BuildSettings.BuildTarget == HVBuildTarget.SkyNet)
        {
            GameObject objSkyNetSDK = new GameObject("SkyNetSDKController");
            objSkyNetSDK.transform.parent = manager.transform;
            objSkyNetSDK.AddComponent<SkyNetSDKController>();

            // Plain assignment replaces any handlers already on these delegates.
            SkyNetSDKController.__loggedIn = Event_LoggedIn;
            SkyNetSDKController.__loggedOut = Event_LoggedOut;
        }
    }

    public static void Dispose()
    {
        if (BuildSettings.BuildTarget == HVBuildTarget.SkyNet)
        {
            SkyNet.Dispose();
        }
    }

    static void Event_LoggedIn(string pData)
    {
        Debug.Log(">>>>>>>>>>>>>> " + pData + " : Logged In");
        player = pData;
    }

    static void Event_LoggedOut(string pData)
    {
        Debug.Log(">>>>>>>>>>>>>> " + pData + " : Logged Out");
        player = null;
    }
}
