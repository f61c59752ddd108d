/*
 * Loads assets by path from downloaded bundles when DLC is on or the bundle is external, and from
 * Resources folders otherwise. Bundle files are named as the asset name plus the quality level,
 * with a .txt extension.
 */
using Assets.Scripts.AstroLords.Config;
using UnityEngine;
using System;

public class StreamedAssetLoader : AssetBundleLoader
{
    public StreamedAssetLoader(string remotePath, Action OnChecksumsDownloaded)
        : base(remotePath, ".txt", OnChecksumsDownloaded)
    {
    }

    protected override string AssetNameToAssetBundleName(string assetName, string qualityLevel)
    {
        return GetAssetBundleName(assetName, qualityLevel);
    }

    /// <summary>
    /// For example, ("Ship", "High") gives "ShipHigh"; being static, it can be called without a
    /// loader.
    /// </summary>
    public static string GetAssetBundleName(string assetName, string qualityLevel)
    {
        return assetName + qualityLevel;
    }

    /// <summary>
    /// Without DLC, an internal asset is looked up in Resources under the current quality, first in
    /// the Full folder and then in the Starter folder.
    /// </summary>
    public virtual UnityEngine.Object Load(string assetPath, string assetBundleName, bool isExternalBundle, Type type)
    {
        return (AppGlobalVariables.UseDLC || isExternalBundle)
                ? LoadFromAssetBundle(assetPath, assetBundleName, isExternalBundle, type)
                :
                Load(assetPath, type, QualityResourcesController.GetCurrResourceQuality(), "Full", "Starter")
                ;
    }

    public bool CanLoad(string assetPath)
    {
        // Always true without DLC; with DLC, the given string is checked as a key of the loaded
        // bundles.
        return AppGlobalVariables.UseDLC == false || CanLoadFromAssetBundle(assetPath);
    }

    /// <summary>
    /// Tries the primary folder and falls back to the alternate only when the first lookup returns
    /// null.
    /// </summary>
    protected UnityEngine.Object Load(string assetPath, Type type, string qualityLevel, string resourcesFolderType, string resourcesFolderTypeAlternate)
    {
        UnityEngine.Object asset = Load(assetPath, type, qualityLevel, resourcesFolderType);
        if (asset == null)
        {
            asset = Load(assetPath, type, qualityLevel, resourcesFolderTypeAlternate);
        }
        return asset;
    }

    protected UnityEngine.Object Load(string assetPath, Type type, string qualityLevel, string resourcesFolderType)
    {
        // Example: ("Ships/Fighter", "High", "Full") loads "High/Full/Ships/Fighter"; a null type
        // loads whatever asset has that path.
        assetPath = string.Format("{0}/{1}/{2}", qualityLevel, resourcesFolderType, assetPath);
        return type == null ? Resources.Load(assetPath) : Resources.Load(assetPath, type);
    }

    private UnityEngine.Object LoadFromAssetBundle(string assetPath, string assetBundleName, bool isExternalBundle, Type type)
    {
        // Null or empty names return null without touching the maps.
        if (string.IsNullOrEmpty(assetBundleName) || string.IsNullOrEmpty(assetPath)) return null;

        AssetBundle bundle = null;
        UnityEngine.Object asset = null;

        if (LoadedAssetBundles.ContainsKey(assetBundleName))
        {
            bundle = LoadedAssetBundles[assetBundleName];
            asset = type == null ? bundle.Load(assetPath) : bundle.Load(assetPath, type);
        }
        // If the named bundle is missing or lacks the asset, DLC.StarterAssetBundles may map the
        // name to another bundle, which is tried only if it is loaded.
        if (asset == null && DLC.StarterAssetBundles.ContainsKey(assetBundleName) && LoadedAssetBundles.ContainsKey(DLC.StarterAssetBundles[assetBundleName]))
        {
            bundle = LoadedAssetBundles[DLC.StarterAssetBundles[assetBundleName]];
            asset = type == null ? bundle.Load(assetPath) : bundle.Load(assetPath, type);
        }
        return asset;
    }

    private bool CanLoadFromAssetBundle(string assetBundleName)
    {
        return LoadedAssetBundles.ContainsKey(assetBundleName);
    }
}
