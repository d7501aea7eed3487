/*
 * Static build configuration choices, plus a builder that packs them into a diagnostic code
 * string.
 */
using UnityEngine;

public class BuildSettings {
	public const string ANDROID_PUBLISHING_KEY = "com.example.bagit.android";
	
	public static HVBuildTarget BuildTarget			 = HVBuildTarget.Android;
	public static HVBuildLanguage BuildLanguage		 = HVBuildLanguage.SansChinese;
	public static HVBuildType BuildType			 	 = HVBuildType.Publish;
	public static HVBuildAdvertising BuildAdvertising;
	public static HVBuildVariant BuildVariant		 = HVBuildVariant.PackUnlock;
	public static HVBuildSocialGaming BuildSocialGaming = HVBuildSocialGaming.PlatformSpecific; 

	/// <summary>
	/// Joins letter-tagged fields, each enum cast to int; for example, version "1.0", integer 5 and
	/// all enums 0 give "V1.0:5T0L0Y0A0V0S0:" followed by the device model and OS. BuildAdvertising
	/// has no initializer, so it reads as 0.
	/// </summary>
	public static string BuildCode() {
		var code = "V" + Settings.Debug.versionNumber + ":" + Settings.Debug.versionInteger
			+ "T" + (int)BuildTarget
			+ "L" + (int)BuildLanguage
			+ "Y" + (int)BuildType
			+ "A" + (int)BuildAdvertising
			+ "V" + (int)BuildVariant
			+ "S" + (int)BuildSocialGaming
			+ ":" + SystemInfo.deviceModel
			+ ":" + SystemInfo.operatingSystem;
		return code;
	}
}
