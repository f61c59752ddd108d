/*
 * A coroutine that runs one whole pass of the downloader. It first unloads the scenes and bundles
 * marked to go, then starts each preloading coroutine on the shared MonoBehaviourInstance and
 * waits for it to finish, so only one preload runs at a time and they run in the order of the
 * lists. Every list may be null, which means there is nothing of that kind to do.
 */
using System.Collections;

public partial class DLCDownloader
{
    /// <summary>
    /// Unloads what is to go, then brings in the atlases, the scene bundles, the asset bundles and
    /// the external bundles, one after another; each step skips what is already there.
    /// </summary>
    private IEnumerator Running()
    {
        // This is set before the unloading and cleared only after the last external bundle, so it
        // covers the whole pass.
        IsDownloading = true;

        if (_sceneBundlesToUnload != null)
            foreach (string sceneName in _sceneBundlesToUnload)
                DLC.UnloadScene(sceneName);
        if (_assetBundlesToUnload != null)
            foreach (string assetName in _assetBundlesToUnload)
                DLC.Unload(assetName);

        // A yield return of the started coroutine makes this coroutine wait until that one ends,
        // so the atlases are in place before any bundle is preloaded.
        yield return MonoBehaviourInstance.Instance.StartCoroutine(PreloadingAtlases());

        if (_sceneBundlesToCache != null)
            foreach (string sceneName in _sceneBundlesToCache)
                if (_sceneBundlesToLoad == null || !_sceneBundlesToLoad.Contains(sceneName))
                    yield return MonoBehaviourInstance.Instance.StartCoroutine(PreloadingScene(sceneName, false));
        if (_assetBundlesToCache != null)
            foreach (string assetName in _assetBundlesToCache)
                if (_assetBundlesToLoad == null || !_assetBundlesToLoad.Contains(assetName))
                    yield return MonoBehaviourInstance.Instance.StartCoroutine(PreloadingAsset(assetName, false));

        if (_sceneBundlesToLoad != null)
            foreach (string sceneName in _sceneBundlesToLoad)
                yield return MonoBehaviourInstance.Instance.StartCoroutine(PreloadingScene(sceneName, true));
        if (_assetBundlesToLoad != null)
            foreach (string assetName in _assetBundlesToLoad)
                yield return MonoBehaviourInstance.Instance.StartCoroutine(PreloadingAsset(assetName, true));

        if (_externalBundlesToDownload != null)
            foreach (ExternalDownloadingTask task in _externalBundlesToDownload)
                yield return MonoBehaviourInstance.Instance.StartCoroutine(PreloadingExternalAssetAsset(task.AssetName, task.Size));

        IsDownloading = false;
    }
}
