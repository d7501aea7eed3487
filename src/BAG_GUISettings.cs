/*
 * Holds inspector-assigned prefab references for menu panels, HUD pieces and medal displays;
 * Settings.Setup takes this component from the BAG_GlobalSettings resource, and Settings.Gui
 * returns it.
 */
using UnityEngine;

public class BAG_GUISettings : MonoBehaviour {
    /// <summary>
    /// Every prefab field starts as null, so a slot left unassigned in the inspector is still null
    /// when read.
    /// </summary>
    public GameObject introPanelPrefab = null;
    public GameObject resultsPanelPrefab = null;
	public GameObject pausePanelPrefab = null;
	public GameObject loadingPanelPrefab = null;
	public GameObject processingIcon = null;

    public GameObject hudPrefab = null;
	public GameObject anchorPrefab = null;
	public GameObject scorePrefab = null;
	public GameObject itemsDestroyedPrefab = null;
	public GameObject itemsSavedPrefab = null;
	public GameObject timerPrefab = null;
	public GameObject timerBarPrefab = null;
	public GameObject strikeContainerPrefab = null;
	public GameObject strikePrefab = null;
    public GameObject bagButtonPrefab = null;
	public GameObject bagButtonParPrefab = null;

	/// <summary>
	/// Highlight, star bonus, padlock and medal prefabs, kept apart from the HUD prefabs above.
	/// </summary>
	public GameObject highlightPrefab = null;
	public GameObject starBonusPrefab = null;
	public GameObject starPadlockPrefab = null;
	public GameObject bagFullnessMedalPrefab = null;
	public GameObject dontBreakMedalPrefab = null;
	public GameObject groupingMedalPrefab = null;
	public GameObject bagCountMedalPrefab = null;
	public GameObject uprightMedalPrefab = null;
	public GameObject smashStreakMedalPrefab = null;
	public GameObject timeLimitMedalPrefab = null;
}
