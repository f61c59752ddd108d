/*
 * Downloads, caches and tracks Unity asset bundles for DLC content, and leaves subclasses to map
 * an asset name and quality level to a bundle file name. When DLC is on, the constructor starts
 * fetching a JSON checksum table, retrying and switching server on failure. PreloadAssetBundle
 * checks that table, falling back to the quality-independent name, and then starts a coroutine on
 * DLC.Instance. That coroutine downloads through the Unity cache, retries, and moves the bundle
 * from the loading map to the loaded map. Three dictionaries keyed by the caller's bundle name
 * hold this state and answer the progress, availability and unloading queries.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;
using Assets.Scripts.AstroLords.Config;
using LitJson;
using UnityEngine;
using Random = UnityEngine.Random;

public abstract class AssetBundleLoader
{
    protected string RemotePath;
    protected string FileExtension;

    /// <summary>
    /// Raised only after the bundle is stored in LoadedAssetBundles, so handlers can already load
    /// from it.
    /// </summary>
    public event Action<string> AssetBundleLoadedEvent;  // gets name of assetbundle loaded as parameter
    /// <summary>
    /// Invoked after each successful checksum download; may be null.
    /// </summary>
    private Action _OnChecksumsDownloaded;
    /// <summary>
    /// Set false at the start of each checksum attempt and true on success; it ends the retry loop.
    /// </summary>
    private bool _checksumDownloadSuccess;

    /// <summary>
    /// These maps are keyed by the caller's bundle name, not the quality-qualified file name. A
    /// name sits in LoadingAssetBundles from PreloadAssetBundle until it loads, fails or is
    /// stopped, and in DownloadingProcesses only while a request is in flight.
    /// </summary>
    protected Dictionary<string, AssetBundle> LoadedAssetBundles          = new Dictionary<string, AssetBundle>();
    protected Dictionary<string, Coroutine>   LoadingAssetBundles         = new Dictionary<string, Coroutine>();
    protected Dictionary<string, WWW>         DownloadingProcesses        = new Dictionary<string, WWW>();
    /// <summary>
    /// Keyed by the quality-qualified name from AssetNameToAssetBundleName, with values passed as
    /// the CRC to LoadFromCacheOrDownload; the whole table is replaced on each checksum download.
    /// </summary>
    protected Dictionary<string, uint>        Checksums                   = new Dictionary<string, uint>();
    /// <summary>
    /// The same result is used both to look up Checksums and to build the download path, so the two
    /// must agree.
    /// </summary>
    protected abstract string AssetNameToAssetBundleName(string assetName, string qualityLevel);

    protected AssetBundleLoader(string remotePath, string fileExtension, Action OnChecksumsDownloaded)
    {
        _OnChecksumsDownloaded = OnChecksumsDownloaded;
        FileExtension                   = fileExtension;
        RemotePath                      = remotePath;

        // Fields are assigned first because StartCoroutine runs the checksum routine up to its
        // first yield at once, and that part reads RemotePath. DLC.Instance must exist whenever a
        // loader is built with DLC on.
        if (AppGlobalVariables.UseDLC)
        {
            DLC.Instance.StartCoroutine(LoadChecksumsByURL());
        }
    }

    /// <summary>
    /// Lists loaded and then loading bundle names, each section headed by its count.
    /// </summary>
    public string LogState()
    {
        var retStr = "Loaded bundle names count = " + LoadedAssetBundles.Count + ";\n";
        foreach (var bundleName in LoadedAssetBundles.Keys)
        {
            retStr += " - " + bundleName + "\n";
        }

        retStr += "Currently loading bundles count = " + LoadingAssetBundles.Count + ";\n";
        foreach (var bundleName in LoadingAssetBundles.Keys)
        {
            retStr += " - " + bundleName + "\n";
        }

        return retStr;
    }

    /// <summary>
    /// Only requests built after this call use the new path; both retry loops reread RemotePath on
    /// every attempt.
    /// </summary>
    public void SetRemotePath(string remotePath)
    {
        RemotePath = remotePath;
    }
    
    /// <summary>
    /// Makes up to DLCChecksumesDownloadTryCount attempts, each against the RemotePath current at
    /// that attempt. On success it replaces Checksums and calls the callback. Once all attempts
    /// fail it stops, leaving Checksums unchanged.
    /// </summary>
    public IEnumerator LoadChecksumsByURL()
    {
       int tryInd = 0; 
       do
       {
            string url = RemotePath;
            _checksumDownloadSuccess = false; 
            // The random query value gives each attempt a distinct URL, so an earlier cached
            // response is not reused.
            string checksumPath = Path.Combine(url, "checksums.txt") + "?" + Random.Range(0, int.MaxValue);

            Debug.Log("---------------loading checksums by url " + checksumPath);
            using (WWW www = new WWW(checksumPath))
            {
                yield return www;

                if (string.IsNullOrEmpty(www.error))
                {
                    string json = www.text;
                    Debug.Log("Checksums: " + json);
                    // The text must be a JSON object of names to unsigned numbers, for example
                    // {"ShipHigh": 123}; a null parse result becomes an empty table.
                    Dictionary<string, uint> checksums = JsonMapper.ToObject<Dictionary<string, uint>>(json) ?? new Dictionary<string, uint>();

                    Checksums = checksums;
                    _checksumDownloadSuccess = true;
                    if(_OnChecksumsDownloaded != null)
                        _OnChecksumsDownloaded();
                }
                else
                {
                    Debug.Log("Checksum download error = " + www.error + " for url = " + checksumPath);
                }
            }
           if (!_checksumDownloadSuccess)
           {
               tryInd++;
               // Switches server only if RemotePath was not changed elsewhere during this attempt,
               // so one failure here causes at most one switch.
               if (RemotePath == url)
               {
                  DLC.ChangeDLCServer();      
               }
               if (tryInd >= AppGlobalConstants.DLCChecksumesDownloadTryCount) { Debug.Log("Tried to download checksums for bundles at path " + RemotePath + " " + tryInd + " times with no luck");   yield break;     }
           }

       }
       while (!_checksumDownloadSuccess);            
    }

    /// <summary>
    /// Returns null when DLC is off for an internal bundle, when the bundle is already loaded, or
    /// when no checksum exists for either quality. If a load is already running it returns that
    /// coroutine, so callers can yield on the result in every other case.
    /// </summary>
    public Coroutine PreloadAssetBundle(string assetBundleName, bool isExternalBundle, bool loadContentsToMemory)
    {
        if (!AppGlobalVariables.UseDLC && !isExternalBundle)
        {
            return null;
        }

        if (IsAvailable(assetBundleName))
        {
            Debug.LogWarning(assetBundleName + " is already available. Don't preload it.");
            return null;
        }

        if (IsPreloading(assetBundleName))
        {
            Debug.LogWarning(assetBundleName + " is preloading at the moment. Don't preload it twice.");
            return LoadingAssetBundles[assetBundleName];
        }
        string qualityLevel = QualityResourcesController.GetCurrResourceQuality();
        // External bundles skip this check and download without a CRC. Example with
        // StreamedAssetLoader, quality High and name Ship: it looks for ShipHigh, then
        // ShipQualityIndependent, and the quality that matched is passed to the download.
        if (!isExternalBundle)
        {
            string actualAssetBundleName = AssetNameToAssetBundleName(assetBundleName, qualityLevel);
            if (!Checksums.ContainsKey(actualAssetBundleName))
            {
                Debug.Log("Checksum is not available for " + actualAssetBundleName);
                qualityLevel = "QualityIndependent";
                actualAssetBundleName = AssetNameToAssetBundleName(assetBundleName, qualityLevel);
                if (!Checksums.ContainsKey(actualAssetBundleName))
                {
                    Debug.LogError("Checksum is not available for " + actualAssetBundleName);
                    return null;
                }
            }
         }
        // The coroutine reaches its first yield before StartCoroutine returns and removes its
        // entry only after a later yield, so adding the entry after starting it is still in time.
        Coroutine preloadingCoroutine = DLC.Instance.StartCoroutine(PreloadingAssetBundle(assetBundleName, qualityLevel, isExternalBundle, loadContentsToMemory));
        LoadingAssetBundles.Add(assetBundleName, preloadingCoroutine);
        return preloadingCoroutine;
    }

    /// <summary>
    /// Tries the current quality and then QualityIndependent, the same order PreloadAssetBundle
    /// uses, checking each built path against DLCVersion.
    /// </summary>
    public bool IsCached(string assetBundleName)
    {
        string qualityLevel = QualityResourcesController.GetCurrResourceQuality();
        string assetBundlePath = AssetNameToAssetBundlePath(assetBundleName, qualityLevel, RemotePath);
        if (Caching.IsVersionCached(assetBundlePath, AppGlobalVariables.DLCVersion))
            return true;
        qualityLevel = "QualityIndependent";
        assetBundlePath = AssetNameToAssetBundlePath(assetBundleName, qualityLevel, RemotePath);
        return Caching.IsVersionCached(assetBundlePath, AppGlobalVariables.DLCVersion);
    }


    /// <summary>
    /// Builds one cache-or-download request. External bundles use RemotePath + name + extension as
    /// given, with no separator, quality suffix, file scheme or CRC. Internal ones use the
    /// quality-qualified path and its checksum, so Checksums must hold actualAssetBundleName here.
    /// </summary>
    private WWW GetDownloadingWWW(bool isExternalBundle, string assetBundleName, string qualityLevel)
    {
        string actualAssetBundleName = AssetNameToAssetBundleName(assetBundleName, qualityLevel);
        string assetBundlePath;

        if (isExternalBundle)
        {
            assetBundlePath = RemotePath + assetBundleName + FileExtension;
        }
        else
        {
            assetBundlePath = AssetNameToAssetBundlePath(assetBundleName, qualityLevel, RemotePath);
        }

        WWW download;
        if(isExternalBundle)
            download = WWW.LoadFromCacheOrDownload (assetBundlePath, AppGlobalVariables.DLCVersion);
        else
            download = WWW.LoadFromCacheOrDownload(assetBundlePath, AppGlobalVariables.DLCVersion, Checksums[actualAssetBundleName]);

        Debug.Log("Started preloading assetBundle " + assetBundleName + " from " + assetBundlePath);
        return download;
    }

 /// <summary>
 /// Waits for the Unity cache and then uses one WWW per attempt. It loops until an attempt ends
 /// without an error or BundleDownloadTryCount attempts are reached.
 /// </summary>
 private IEnumerator PreloadingAssetBundle(string assetBundleName, string qualityLevel, bool isExternalBundle, bool loadContentsToMemory)
    {
        while (!Caching.ready)
        {
                Debug.Log("caching not ready... waitting");
               yield return null;                
        }

        string downloadError = null;
        int tryInd = 0;
        do
        {
            using (WWW download = GetDownloadingWWW(isExternalBundle, assetBundleName, qualityLevel))
            {
                // Captured so that a server switch made elsewhere during the download is not
                // repeated below.
                var prevRemotePath = RemotePath;
                // Lets GetPreloadingProgress and StopPreloadingProcess see the request. Removing
                // it after the yield keeps the next attempt's Add from hitting a duplicate key.
                DownloadingProcesses.Add(assetBundleName, download);
                // High priority while DLC.Instance.TurnOnPreloading is set, low otherwise.
                download.threadPriority = DLC.Instance.TurnOnPreloading ? ThreadPriority.High: ThreadPriority.Low;

                yield return download;
                Debug.Log("Finished preloading assetBundle " + assetBundleName);
                DownloadingProcesses.Remove(assetBundleName);
                if (download == null)
                {
                    break;
                }

                if (download != null)
                {
                    downloadError = download.error;
                    if (!string.IsNullOrEmpty(download.error))
                    {
                        Debug.LogError("Asset bundle " + assetBundleName + " download failed: " + download.error);
                        if (prevRemotePath == RemotePath)
                        {
                           DLC.ChangeDLCServer();
                        }
                    }
                    else
                    {
                        AssetBundle bundle = download.assetBundle;  
                        if (loadContentsToMemory && bundle != null)
                        {
                            // Pulls every asset into memory now, and only when the caller asked
                            // for it.
                            bundle.LoadAll();
                        }
                        if (assetBundleName == null || bundle == null)
                        {
                            Debug.LogError("Loaded bundle is null.");
                            if (assetBundleName != null)
                                LoadingAssetBundles.Remove(assetBundleName);
                            break;
                        }

                        // Dictionary.Add throws if this name is already in the loaded map.
                        LoadedAssetBundles.Add(assetBundleName, bundle);
                        LoadingAssetBundles.Remove(assetBundleName);
                        if (AssetBundleLoadedEvent != null)
                            AssetBundleLoadedEvent(assetBundleName);
                    }
                    tryInd++;
                    // Once the limit is reached the name leaves LoadingAssetBundles, so a later
                    // PreloadAssetBundle call can start it again.
                    if (tryInd >= AppGlobalConstants.BundleDownloadTryCount) { Debug.LogError("Tried to download bundle " + assetBundleName + " " + tryInd + " times with no success"); LoadingAssetBundles.Remove(assetBundleName); break; }
                }
            }
        }
        while (!string.IsNullOrEmpty(downloadError));
    }

    protected string AssetNameToAssetBundlePath(string assetName, string qualityLevel, string rootDirectoryPath)
    {
        string retPath = string.Empty;
        if (!rootDirectoryPath.Contains("://"))
        {
            retPath = "file://";
        }

        return retPath + Path.Combine(rootDirectoryPath,
                                      AssetNameToAssetBundleName(assetName, qualityLevel) +
                                      FileExtension +
                                      "?" +
                                      Random.Range(0, 1000));
    }

    public bool IsPreloading(string assetPath)
    {
        return LoadingAssetBundles.ContainsKey(assetPath);
    }

    /// <summary>
    /// Returns 1 once the bundle is loaded and the request's 0–1 progress while a download is in
    /// flight. It returns 0 otherwise, including between retries and for unknown names.
    /// </summary>
    public float GetPreloadingProgress(string assetName)
    {
        if (LoadedAssetBundles.ContainsKey(assetName))
        {
            return 1.0f;
        }
        return DownloadingProcesses.ContainsKey(assetName) ? DownloadingProcesses[assetName].progress : 0.0f;
    }

    /// <summary>
    /// Does nothing unless a request is in flight. Clearing both maps makes IsPreloading report
    /// false and lets PreloadAssetBundle start the name again.
    /// </summary>
    public void StopPreloadingProcess(string assetBundleName)
    {
        if (!DownloadingProcesses.ContainsKey(assetBundleName)) return;

        DownloadingProcesses[assetBundleName].Dispose();
        DownloadingProcesses.Remove(assetBundleName);
        LoadingAssetBundles.Remove(assetBundleName);
    }

    public bool IsAvailable(string assetPath)
    {
        return LoadedAssetBundles.ContainsKey(assetPath);
    }

    #region Unloading

    /// <summary>
    /// Unload(true) also destroys objects already loaded from the bundle; returns false for names
    /// that are not loaded.
    /// </summary>
    public bool Unload(string key)
    {
        if (!LoadedAssetBundles.ContainsKey(key)) return false;

        LoadedAssetBundles[key].Unload(unloadAllLoadedObjects: true);
        LoadedAssetBundles.Remove(key);
        if (DLC.Instance.DetailedLog) Debug.Log("DLC unloaded " + key);
        return true;
    }

    /// <summary>
    /// Disposes in-flight requests, forgets loading entries, and unloads every bundle together with
    /// its loaded objects.
    /// </summary>
    public void UnloadAll()
    {
        foreach (string item in DownloadingProcesses.Keys)
        {
            DownloadingProcesses[item].Dispose();
        }
        DownloadingProcesses.Clear();

        LoadingAssetBundles.Clear();

        foreach (var item in LoadedAssetBundles)
        {
            item.Value.Unload(true);
        }
        LoadedAssetBundles.Clear();
        if (DLC.Instance.DetailedLog) Debug.Log("DLC unloaded all");
    }

    #endregion Unloading

}
