using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Resource bundle allows us to define a set
/// of assets to be loaded/unloaded independently
/// from other sets.
/// </summary>
public class ResourceBundle
{
    /// <summary>
    /// System bundles survive ResourceManager.Unload() and are only released by Unload(true).
    /// </summary>
    public ResourceManager.BundleType type;

    private string[] paths;
    private Object[] assets;

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="pBundleType">Resource bundle type.</param>
    /// <param name="assetList">List of file paths for resources in this bundle (local to Resources folder).</param>
    public ResourceBundle(ResourceManager.BundleType pBundleType, string[] assetList)
    {
        this.type = pBundleType;
        // Keeps the caller's array, not a copy, so later edits to it change what Load reads.
        this.paths = assetList;
    }

    /// <summary>
    /// Loads the bundle into memory by pulling the assets
    /// from the Resources folder into an object array.
    /// </summary>
    public void Load()
    {
        // Only load the bundle of assets if they're not already loaded.
        if (assets == null)
        {
            // A path that Resources.Load cannot find leaves a null entry; RetrieveAsset skips
            // these.
            assets = new Object[paths.Length];

            for (int i = 0; i < assets.Length; i++)
                assets[i] = Resources.Load(paths[i]);
        }
    }

    /// <summary>
    /// Releases the bundle from memory.
    /// </summary>
    public void Unload()
    {
        if (assets != null)
        {
            for (int i = 0; i < assets.Length; i++)
                assets[i] = null;

            assets = null;
            // Dropping the references first lets the engine free these assets. Assets still
            // referenced elsewhere stay loaded.
            Resources.UnloadUnusedAssets();
        }
    }

    /// <summary>
    /// Retrieves an asset if it exists within our bundle.
    /// </summary>
    /// <param name="name">An asset name.</param>
    /// <returns>The asset if found, returns null otherwise.</returns>
    public Object RetrieveAsset(string name)
    {
        if (assets == null)
        {
            Debug.LogError("Trying to retrieve asset " + name + " from bundle, but the bundle isn't loaded!");
            return null;
        }

        Object obj = null;

        for (int i = 0; i < assets.Length; ++i)
        {
            // Matches the loaded asset's name, not its path, and the first match wins.
            if (assets[i] != null && string.Compare(name, assets[i].name) == 0)
            {
                obj = assets[i];
                break;
            }
        }

        if (obj == null)
        {
            Debug.LogError("Asset called " + name + " was not found in the loaded bundle!");
        }

        return obj;
    }
}
