/*
 * Writes the version string from the debug settings into the attached SpriteText, in a form chosen
 * by build type; other build types leave the label unchanged.
 */
using UnityEngine;

public class ShowVersionNumber : MonoBehaviour
{
	SpriteText versionNumberLabel;
	
	// Use this for initialization
	void Start ()
	{
		versionNumberLabel = GetComponent<SpriteText>();
		if(versionNumberLabel != null)
		{
			if(BuildSettings.BuildType == HVBuildType.Publish)
			{
				string versionNumber = Settings.Debug.versionNumber;
				// Cuts before the second dot, e.g. "1.2.3" becomes "1.2". The version needs at
				// least two dots, or Substring gets -1 and throws.
				int indexFinal = versionNumber.IndexOf(".", (versionNumber.IndexOf(".")+1));
                versionNumberLabel.Text	= versionNumber.Substring(0, indexFinal);
			}
			else if(BuildSettings.BuildType == HVBuildType.Release)
			{
				versionNumberLabel.Text	= Settings.Debug.versionNumber + " RC";
			}
			else if(BuildSettings.BuildType == HVBuildType.Debug)
			{
				versionNumberLabel.Text	= Settings.Debug.versionNumber + " D";
			}
		}
	}
}
