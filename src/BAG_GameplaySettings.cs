/*
 * Holds inspector-assigned prefabs, materials and tuning numbers for gameplay scenes;
 * Settings.Setup takes it from the BAG_GlobalSettings resource, and Settings.Gameplay returns it.
 */
using UnityEngine;

public class BAG_GameplaySettings : MonoBehaviour
{
	/// <summary>
	/// Manager and scene-piece prefabs; a slot left unassigned stays null.
	/// </summary>
	public GameObject ezguiManagerPrefab = null;
	public GameObject guiManagerPrefab = null;
    public GameObject dragManagerPrefab = null;
	public GameObject groupingManagerPrefab = null;
    public GameObject cameraPrefab = null;
    public GameObject baseEnvironmentPrefab = null;
    public GameObject storeBackgroundPrefab = null;
    public GameObject conveyorPrefab = null;
    public GameObject bagPrefab = null;
    public GameObject fragilityTimerPrefab = null;
	public GameObject scoreParticleSystem = null;
	public GameObject textEffectPrefab = null;
	public Material glowEffectMaterial = null;
	public PhysicMaterial groceryColliderMaterial = null;
	public float grocerySettleTime = 0.5f;
	public float delayBeforeStoppingTimer = 0.5f;
	public float stressTimerValue = 4.0f;
	public float stressTimerValueBagging = 2.0f;
}
