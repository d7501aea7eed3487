/*
 * Loads a platform-specific asset bundle through a lazily created shared instance, preferring a
 * cached copy under the persistent data path over the remote location. A caller runs
 * RetrieveAssetBundle as a coroutine and reads the bundle field once it finishes; each successful
 * load rewrites the cached file with the downloaded bytes.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;

public class BundleRetriever 
{
	private static readonly string localBundleLocation = Application.persistentDataPath + "/Bundles/";
	private static readonly string remoteBundleLocation = "https://bundles.example/test/";
	private static BundleRetriever instance;
	
	~BundleRetriever(){
		instance = null;
	}
	
	/// <summary>
	/// A second construction only logs; the first object stays the shared instance and the new one
	/// is not registered.
	/// </summary>
	public BundleRetriever(){
		if(instance != null){
			Util.Log("BundleRetriever instance is not null");
		} else {
			instance = this;
		}
	}
	
	public static BundleRetriever inst {
		get {
			if (instance == null) {
				new BundleRetriever();
			}
			return instance;
		}
	}
	
	public IEnumerator RetrieveAssetBundle (string bundleName) {
        WWW download = null;                   
        string downloadPath = string.Empty;                   
        // The cache lookup, the load path and the saved file all use the converted name, so a file
        // written here is found by the next request for the same name.
        bundleName = AddPlatformToBundleName(bundleName);
		if (IsBundleStoredLocally(bundleName)) {
			Util.Log("Bundle is stored locally.");
			downloadPath = "file://" + localBundleLocation + bundleName;
		}else {
			Util.Log("Bundle is stored remotely.");
			downloadPath = remoteBundleLocation + bundleName;
		}
		Util.Log("Downloading " + downloadPath);
        download = new WWW(downloadPath);
		yield return download;
		Util.Log("Download finished.");
		// On failure bundle is set to null and nothing is written, so any older cached file stays
		// in place.
		if (download.assetBundle != null){
			Util.Log("Asset bundle downloaded successfully.");
			bundle = download.assetBundle;
			if(!Directory.Exists(localBundleLocation)) {
				Directory.CreateDirectory(localBundleLocation);
			}
			FileStream saveStream = new FileStream(localBundleLocation + bundleName, FileMode.Create);
			saveStream.Write(download.bytes, 0, download.bytes.Length);
			saveStream.Close();
		} else {
			bundle = null;
		}
    }
	
	private bool IsBundleStoredLocally(string bundleName) {
		string filePath = localBundleLocation + bundleName;
		if (File.Exists(filePath)) {
			Util.Log("File exists at "+filePath);
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Cuts the name at its first dot and adds a platform suffix plus .unity3d: "menu.pack" on
	/// Android gives "menu_android.unity3d", "menu" on a Windows player gives "menu_apple.unity3d",
	/// and other platforms get no suffix.
	/// </summary>
	public string AddPlatformToBundleName (string bundleName) {		
		int extensionIndex = bundleName.IndexOf(".");
		string newName = bundleName;	
		if (extensionIndex != -1) {		
			newName = bundleName.Substring(0, extensionIndex);
		}
		if (Application.platform == RuntimePlatform.IPhonePlayer || 
			Application.platform == RuntimePlatform.OSXEditor || 
			Application.platform == RuntimePlatform.WindowsEditor || 
			Application.platform == RuntimePlatform.WindowsPlayer) {
				newName += "_apple";
		}
		if (Application.platform == RuntimePlatform.Android) {
			newName += "_android";
		}
		newName += ".unity3d";
		return newName;
	}
	
	public AssetBundle bundle;
}
