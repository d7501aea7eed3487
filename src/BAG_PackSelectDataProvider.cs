/*
 * Holds per-pack configuration edited in the Unity inspector. PackData groups a pack's text file,
 * prefabs, unlock messages and stage colour, and the provider component exposes an array of them.
 */
using UnityEngine;

[System.Serializable]
public class PackData
{
    public string			name;
    public TextAsset		packTextFile;
    public GameObject		packArtPrefab;
    public GameObject		packIconPrefab;
	public GameObject		packTypePrefab;
	public string			unlockMessage;
	public string[]			rowUnlockMessages;
	public GameObject[]		rowGroceryPrefabs;
	public GameObject		shiftSelectStagePrefab;
	public Color			shiftSelectStageColor 	= new Color(0.0f, 0.55f, 0.79f);
}

public class BAG_PackSelectDataProvider : MonoBehaviour
{
    public PackData[]		shiftPacks;
}
