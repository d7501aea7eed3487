/*
 * Static device queries: an iOS lookup typed as a nullable IOSDevice, and the Android API level
 * fetched from a static Java method.
 */
using UnityEngine;

//-----------------------------------------------------------

public class DeviceHelper
{
	//-----------------------------------------------------------
	// CONSTANTS

	const string	IOSDEVICE_STRING_IPHONE	= "iphone";
	const string	IOSDEVICE_STRING_IPAD	= "ipad";
	
	//-----------------------------------------------------------
	// TYPES

	public DeviceHelper() { }
	
	public enum IOSDevice
	{
		iPhone,
		iPhone4,
		iPad
	}
	
	//-----------------------------------------------------------
	// PUBLIC METHODS

	public static IOSDevice?		IOSDevice_Get()
	{
        // The result stays null on every path, so callers must handle null.
        IOSDevice? returnValue;
        returnValue = null;
		
		string deviceModel = SystemInfo.deviceModel;
		
		return returnValue;
	}
	
	//-----------------------------------------------------------
	
	public static int		AndroidDevice_GetAPILevel()
	{
		int returnValue = -1;
		
		// The Java class wrapper is disposed when the using block ends, and the -1 default is
		// replaced by whatever the Java APIVersion method returns.
		using(AndroidJavaClass jc = new AndroidJavaClass("com.garsania.utils.Net"))
		{
			returnValue = jc.CallStatic<int>("APIVersion");
		}
		
		return returnValue;
	}
	
	//-----------------------------------------------------------
}
