/*
 * A single persistent MonoBehaviour that the native SkyNet side calls by method name. Each Event_
 * method forwards its string to the matching static delegate when one is set, and
 * SinaStatusUpdated relays to a GameObject and method registered earlier. Awake makes the first
 * instance the shared one and initializes SkyNet, so SharedInstance returns null until then. The
 * static delegates are set from outside, for example by SkyNetManager.
 */
using UnityEngine;

public class SkyNetSDKController : MonoBehaviour
{
	// Variables
	public const string ERROR_VALUE  = "<ERROR>";
	
	public string pkgName;
	
	/// <summary>
	/// Counts every Awake, including duplicates that then destroy themselves.
	/// </summary>
	private static int  _instanceNo 			= 0;
	
	private int ptr_getVersion;
	private int ptr_getNickname;
	private int ptr_getUserId;
	
	static SkyNetSDKController instance = null;

    public static SkyNetAPIEvent __productsSynced;
    public static SkyNetAPIEvent __productPurchased;
    public static SkyNetAPIEvent __productConsumed;
    public static SkyNetAPIEvent __loggedIn;
    public static SkyNetAPIEvent __loggedOut;
	public static SkyNetAPIEvent __dashboardAppear;
	public static SkyNetAPIEvent __dashboardDisappear;

    //this is the object and method we send a message to in SinaStatusUpdated() (Java xplatform callback)
    string sinaStatusUpdatedCallbackObjectName;
    string sinaStatusUpdatedCallbackMethodName;

	
	// Properties
	public static SkyNetSDKController SharedInstance()
	{
		return instance;
	}
	
	// Callbacks
	void Awake ()
	{
		++_instanceNo;
		
		if( instance )
		{
			// A later instance destroys its whole GameObject, not just this component, so the
			// first one stays the only live controller.
			Destroy(gameObject);
		}
		else
		{
			instance = this;
			DontDestroyOnLoad(gameObject);
            SkyNet.Init();
		}
	}
	
	void Start ()
	{
		if (BuildSettings.BuildTarget == HVBuildTarget.SkyNet)
		{
			if (!SkyNet.IsEnabled())
			{
				return;
			}
			// Runs only in SkyNet builds on Android, attaching the calling thread to the Java VM
			// before native calls.
			AndroidJNI.AttachCurrentThread();
		}
	}
	
	// this lets you specify the object name and method name to call when SinaStatusUpdated is called
	public void SetSinaStatusUpdatedCallback(string objectName, string methodName)
	{
		sinaStatusUpdatedCallbackObjectName = objectName;
		sinaStatusUpdatedCallbackMethodName = methodName;
	}
	
	//called from Java xplatform callback
	public void SinaStatusUpdated()
	{
		// The target is looked up by name on each call, so it must exist in the loaded scene when
		// the event arrives; a missing object is only logged.
		GameObject callbackGameObject = GameObject.Find(sinaStatusUpdatedCallbackObjectName);
		if(callbackGameObject != null)
		{
			SkyNet.SkyNetLog("SkyNetSDKController.SinaStatusUpdated: will send message to " + sinaStatusUpdatedCallbackObjectName +  "." + sinaStatusUpdatedCallbackMethodName);	
			callbackGameObject.SendMessage(sinaStatusUpdatedCallbackMethodName);		
		}
		else
		{
			SkyNet.SkyNetLog("SkyNetSDKController.SinaStatusUpdated: " + sinaStatusUpdatedCallbackObjectName + " not found");	
		}
		
	}
	
	// NATIVE CALLBACKS
	public void Event_LoggedIn( string pData )
	{
		if( __loggedIn != null )
		{
			__loggedIn( pData );
		}
	}
	
	public void Event_LoggedOut( string pData )
	{
		if( __loggedOut != null )
		{
			__loggedOut( pData );
		}
	}
	
	public void Event_ProductPurchased( string pData )
	{
		if( __productPurchased != null )
		{
			__productPurchased( pData );
		}
	}

	public void Event_ProductConsumed( string pData )
	{
		if( __productConsumed != null )
		{
			__productConsumed( pData );
		}
	}

	public void Event_ProductsSynced( string pData )
	{
		if( __productsSynced != null )
		{
			__productsSynced( pData );
		}
	}
	
	public void Event_DashboardAppear( string pData )
	{
		if( __dashboardAppear != null )
		{
			__dashboardAppear( pData );
		}
	}
	
	public void Event_DashboardDisappear( string pData )
	{
		if( __dashboardDisappear != null )
		{
			__dashboardDisappear( pData );
		}
	}
	
	// DELEGATE
	public delegate void SkyNetAPIEvent( string pData );	
}
