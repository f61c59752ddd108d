/*
 * Prepares DLC content by preloading atlases, scene bundles, asset bundles and external bundles
 * while reporting one combined progress value. The constructor stores the lists of bundles to
 * cache, load or unload and the external tasks, then sizes a YieldProgressMonitor with the weight
 * TotalSize computes for them. Run starts the Running coroutine on the shared
 * MonoBehaviourInstance. Each preloading coroutine returns early if its work is already done;
 * otherwise it opens a monitor step weighted by the bundle size, with a live progress callback,
 * waits for DLC and then closes the step. TotalSize uses the same skip tests, so skipped work adds
 * no weight.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class DLCDownloader
{
    /// <summary>
    /// Fixed progress weight for atlas preloading, in the same units as the bundle sizes it is
    /// summed with in TotalSize.
    /// </summary>
    private const float AtlasesWeight = 28.2f;

    private readonly YieldProgressMonitor _progressMonitor;
    private readonly List<string> _sceneBundlesToCache;
    private readonly List<string> _assetBundlesToCache;
    private readonly List<string> _sceneBundlesToUnload;
    private readonly List<string> _assetBundlesToUnload;
    private readonly List<string> _sceneBundlesToLoad;
    private readonly List<string> _assetBundlesToLoad;
    private readonly List<ExternalDownloadingTask> _externalBundlesToDownload;
    private readonly bool _loadAtlases;

    public DLCDownloader(bool loadAtlases, List<string> sceneBundlesToCache, List<string> assetBundlesToCache,
        List<string> sceneBundlesToLoad, List<string> assetBundlesToLoad, List<string> sceneBundlesToUnload,
        List<string> assetBundlesToUnload, List<ExternalDownloadingTask> externalBundlesToDownload)
    {
        _loadAtlases = loadAtlases;
        _sceneBundlesToCache = sceneBundlesToCache;
        _assetBundlesToCache = assetBundlesToCache;
        _sceneBundlesToLoad = sceneBundlesToLoad;
        _assetBundlesToLoad = assetBundlesToLoad;
        _sceneBundlesToUnload = sceneBundlesToUnload;
        _assetBundlesToUnload = assetBundlesToUnload;
        _externalBundlesToDownload = externalBundlesToDownload;
        // The total is computed here from the current loaded and cached state, so work already
        // finished before Run adds nothing to the denominator.
        _progressMonitor = new YieldProgressMonitor(TotalSize(loadAtlases, sceneBundlesToCache, assetBundlesToCache,
            sceneBundlesToLoad, assetBundlesToLoad, externalBundlesToDownload));
        if (DLC.Instance.DetailedLog)
        {
            Debug.Log("DLCDownloader ctor, sceneBundlesToCache = " + LogStringList(sceneBundlesToCache) +
                      ", assetBundlesToCache=" + LogStringList(assetBundlesToCache) +
                      ", sceneBundlesToLoad=" + LogStringList(sceneBundlesToLoad) +
                      ", assetBundlesToLoad=" + LogStringList(assetBundlesToLoad) +
                      ", sceneBundlesToUnload=" + LogStringList(sceneBundlesToUnload) +
                      ", assetBundlesToUnload=" + LogStringList(assetBundlesToUnload));
        }
    }

    public bool IsDownloading { get; private set; }

    public float Progress
    {
        get { return _progressMonitor != null ? _progressMonitor.Progress : 0f; }
    }

    /// <summary>
    /// Null and empty lists both give "(empty list)"; ["a","b"] gives "list=(a,b,)" with a trailing
    /// comma.
    /// </summary>
    private string LogStringList(List<string> list)
    {
        if (list == null || list.Count == 0)
            return "(empty list)";

        string result = "list=(";
        foreach (string item in list)
            result = result + item + ",";
        result += ")";
        return result;
    }

    public Coroutine Run()
    {
        return MonoBehaviourInstance.Instance.StartCoroutine(Running());
    }

    private IEnumerator PreloadingAtlases()
    {
        // Skips when the requested state already holds: atlases loaded when loading them, or
        // atlases cached when only caching them.
        if (_loadAtlases && AtlasManager.AreAtlasesLoaded || !_loadAtlases && AtlasManager.AreAtlasesCached)
            yield break;

        // Tells the loading screen that new content is coming only when the atlases are not cached
        // yet.
        if (!AtlasManager.AreAtlasesCached)
            LoadingSceneController.Instance.OnLoadingNewContent();

        // The step weight equals the AtlasesWeight that TotalSize added, and the callback lets
        // Progress move smoothly within this step.
        _progressMonitor.OnYieldStart(AtlasesWeight, () => AtlasManager.AtlasPreloadingProgress);
        yield return MonoBehaviourInstance.Instance.StartCoroutine(AtlasManager.PreloadingAtlasTextures(_loadAtlases));
        _progressMonitor.OnYieldEnd();
    }

    private IEnumerator PreloadingScene(string sceneName, bool loadAssets)
    {
        // With loadAssets the scene must be available to skip; without it, a cached bundle is
        // enough.
        if (loadAssets && DLC.IsSceneAvailable(sceneName) || !loadAssets && DLC.IsSceneBundleCached(sceneName))
            yield break;

        _progressMonitor.OnYieldStart(DLC.GetSceneBundleSize(sceneName), () => DLC.GetScenePreloadingProgress(sceneName));
        yield return DLC.PreloadScene(sceneName, loadAssets);
        // In cache-only mode the scene is unloaded right after preloading, so it is not kept
        // loaded, because the skip test for this mode checks only the cache.
        if (!loadAssets)
            DLC.UnloadScene(sceneName);
        _progressMonitor.OnYieldEnd();
    }

    private IEnumerator PreloadingAsset(string assetName, bool loadAssets)
    {
        if (loadAssets && DLC.IsAvailable(assetName) || !loadAssets && DLC.IsAssetBundleCached(assetName))
            yield break;

        _progressMonitor.OnYieldStart(DLC.GetAssetBundleSize(assetName), () => DLC.GetAssetPreloadingProgress(assetName));
        yield return DLC.Preload(assetName, false);
        if (!loadAssets)
            DLC.Unload(assetName);
        _progressMonitor.OnYieldEnd();
    }

    /// <summary>
    /// No skip check here: every external task is preloaded, with its given Size as the weight,
    /// which matches TotalSize adding every task's Size.
    /// </summary>
    private IEnumerator PreloadingExternalAssetAsset(string assetName, float size)
    {
        _progressMonitor.OnYieldStart(size, () => DLC.GetAssetPreloadingProgress(assetName));
        yield return DLC.Preload(assetName, true);
        _progressMonitor.OnYieldEnd();
    }

    private static float TotalSize(bool loadAtlases, List<string> sceneBundlesToCache, List<string> assetBundlesToCache,
        List<string> sceneBundlesToLoad, List<string> assetBundlesToLoad, List<ExternalDownloadingTask> externalBundlesToDownload)
    {
        float total = 0f;
        // Uses the same conditions as the early exit in PreloadingAtlases, negated, so atlases
        // count only when that coroutine will do work.
        total += loadAtlases && !AtlasManager.AreAtlasesLoaded || !loadAtlases && !AtlasManager.AreAtlasesCached ? AtlasesWeight : 0f;

        if (sceneBundlesToCache != null)
        {
            // Names that are also in the load list are dropped here because the load sum counts
            // them. Except also removes duplicates. For example, cache [A, B] with load [B] counts
            // only A here, and only if A is not cached.
            IEnumerable<string> scenesToCache = System.Linq.Enumerable.Except<string>(sceneBundlesToCache, sceneBundlesToLoad ?? new List<string>());
            total += System.Linq.Enumerable.Sum<string>(
                System.Linq.Enumerable.Where<string>(scenesToCache, s => !DLC.IsSceneBundleCached(s)),
                s => DLC.GetSceneBundleSize(s));
        }

        if (assetBundlesToCache != null)
        {
            IEnumerable<string> assetsToCache = System.Linq.Enumerable.Except<string>(assetBundlesToCache, assetBundlesToLoad ?? new List<string>());
            total += System.Linq.Enumerable.Sum<string>(
                System.Linq.Enumerable.Where<string>(assetsToCache, a => !DLC.IsAssetBundleCached(a)),
                a => DLC.GetAssetBundleSize(a));
        }

        // Load lists are summed without removing duplicates, and only entries not yet available
        // count.
        if (sceneBundlesToLoad != null)
        {
            total += System.Linq.Enumerable.Sum<string>(
                System.Linq.Enumerable.Where<string>(sceneBundlesToLoad, s => !DLC.IsSceneAvailable(s)),
                s => DLC.GetSceneBundleSize(s));
        }

        if (assetBundlesToLoad != null)
        {
            total += System.Linq.Enumerable.Sum<string>(
                System.Linq.Enumerable.Where<string>(assetBundlesToLoad, a => !DLC.IsAvailable(a)),
                a => DLC.GetAssetBundleSize(a));
        }

        if (externalBundlesToDownload != null)
        {
            foreach (ExternalDownloadingTask task in externalBundlesToDownload)
                total += task.Size;
        }

        return total;
    }

    public struct ExternalDownloadingTask
    {
        public readonly string AssetName;
        public readonly float Size;

        public ExternalDownloadingTask(string assetName, float size)
        {
            AssetName = assetName;
            Size = size;
        }
    }
}
