/*
 * Holds version and server identifiers and debug display toggles; BuildCode reads both version
 * fields.
 */
using UnityEngine;

public class BAG_DebugSettings : MonoBehaviour
{
	public string versionNumber;
	public int versionInteger;
	public string bundleID;
	public string serverURL;
	public bool showFPS = false;
	public bool showWeight = false;
	public bool displayGridVisualization = false;
}
