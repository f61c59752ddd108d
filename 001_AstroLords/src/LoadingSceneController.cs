/*
 * Drives scene changes through one lazily created instance. Using the per-scene bundle table and
 * the DLC cache and load state, it decides whether asset bundles must be fetched, runs
 * DLCDownloader jobs, then loads the Unity scene. LoadScene runs LoadingScene on
 * MonoBehaviourInstance, because this class is not a MonoBehaviour. LoadingScene sets
 * LoadingSceneName, and the download-needed checks read that name. _downloader, _cacheManager and
 * the two AsyncOperations feed LoadingProgress and CacheProgress. External bundles queued
 * beforehand are handed to the next downloader that LoadingSceneBundle creates, and the queue is
 * then cleared.
 */
using System.Collections;
using System.Collections.Generic;
using AstroLords.UI;
using Assets.Scripts.AstroLords.Config;
using UnityEngine;
using System;
using System.Linq;

public class LoadingSceneController
{
    public static LoadingSceneController _instance;

    /// <summary>
    /// Maps each scene name to the bundles it needs. The keys also set which scenes the "all
    /// scenes" checks and the full caching cover. A bundle such as "Sound" may be listed under
    /// several scenes.
    /// </summary>
    public static Dictionary<string, List<string>> AssetBundlesPerScene = new Dictionary<string, List<string>>
    { 
        {"base", new List<string>() { "AsteroidsBase", "AsteroidsOther", "Buildings", "StarbasesBase", "StarbaseWeaponsSmall", "StarbaseWeaponsCommon", "MusicBase", "Sound" } },
        {"hangar", new List<string>() { "AsteroidsSmall", "ShipsHangar", "StarbasesHangar", "StarbasesWeaponsLarge", "StarbaseWeaponsCommon", "MusicHangar", "Sound" } },
        {"fight", new List<string>() { "MusicArena" , "MusicBattle", "Sound", "AsteroidsSmall", "AsteroidsOther", "StarbasesBattle", "StarbaseWeaponsSmall", "StarbaseWeaponsCommon", "ShipsBattle", "Battle" } },
        {"oortCloud", new List<string>(){ "AsteroidsSmall", "AsteroidsOther", "StarbasesHangar", "StarbasesWeaponsLarge", "StarbaseWeaponsCommon", "MusicOortCloud", "Sound", "OORTassets"} },
    };

    /// <summary>
    /// _downloader serves the scene being loaded and drives LoadingProgress. _cacheManager serves
    /// background caching and drives CacheProgress.
    /// </summary>
    private DLCDownloader _downloader;
    private DLCDownloader _cacheManager;

    /// <summary>
    /// LoadingScene resets both operations to null, and LoadingProgress counts a null operation as
    /// zero progress.
    /// </summary>
    private AsyncOperation _unloadUnusedAssetsOperation;
    private AsyncOperation _loadLevelOperation;

    private LoadingSceneController()
    {
        // Each scene-load event reaches OnSceneLoaded, which clears IsLoadingNewContent.
        Scene.OnSceneLoad += OnSceneLoaded;
    }

    public static LoadingSceneController Instance
    {
        get
        {
            if (_instance == null)
                _instance = new LoadingSceneController();
            return _instance;
        }
    }

    private void OnSceneLoaded(string sceneName)
    {
        OnFinishedLoadingNewContent();
    }

    public List<string> AllAssetBundles
    {
        get
        {
            // Folds every scene's expanded list into one list, with a new list built on each get.
            // Union drops duplicates, so a bundle shared by several scenes appears once.
            return AssetBundlesPerScene.Keys.Aggregate(new List<string>(), (current, sceneName) => current.Union(GetAllAssetBundlesForScene(sceneName)).ToList());
        }
    }

    /// <summary>
    /// For each bundle that has an entry in DLC.StarterAssetBundles, the mapped starter bundle is
    /// emitted just before it. For example, [A, B] with only A mapped to S gives [S, A, B]. A scene
    /// missing from the table, such as "login", yields an empty list, so nothing is unloaded for
    /// it.
    /// </summary>
    private static List<string> GetAllAssetBundlesForScene(string sceneName)
    {
        return AssetBundlesPerScene.ContainsKey(sceneName)
            ? AssetBundlesPerScene[sceneName].SelectMany(a => DLC.StarterAssetBundles.ContainsKey(a) ? new List<string> {DLC.StarterAssetBundles[a], a} : new List<string> {a}).ToList()
            : new List<string>();
    }

    /// <summary>
    /// Stays null until something is queued, and LoadingSceneBundle resets it to null after handing
    /// it over.
    /// </summary>
    private static List<DLCDownloader.ExternalDownloadingTask> _externalDownloadings;

    public static void QueueDownloadingExternalBundleOnNextLoadScene(string assetBundleName, float size)
    {
        if (_externalDownloadings == null)
            _externalDownloadings = new List<DLCDownloader.ExternalDownloadingTask>();

        _externalDownloadings.Add(new DLCDownloader.ExternalDownloadingTask(assetBundleName, size));
    }

    #region starter bundles

    private static List<string> BaseStarterScenes
    {
        get
        {
            return new List<string> { "base" };
        }
    }

    /// <summary>
    /// The smallest set for showing the base scene. It leaves out music and sound, and swaps each
    /// bundle for its starter counterpart where one exists.
    /// </summary>
    private static List<string> BaseStarterAssets
    {
        get
        {
            return AssetBundlesPerScene["base"].Where(a => a != "MusicBase" && a != "Sound").Select(a => DLC.StarterAssetBundles.ContainsKey(a) ? DLC.StarterAssetBundles[a] : a).ToList();
        }
    }

    #endregion

    #region full structure

    private static List<string> BaseFullScenes
    {
        get
        {
            return new List<string>();
        }
    }

    private static List<string> BaseFullAssets
    {
        get
        {
            return AssetBundlesPerScene["base"].Where(a => a == "MusicBase" || a == "Sound" || DLC.StarterAssetBundles.ContainsKey(a)).ToList();
        }
    }

    #endregion

    #region query bundles status

    public static bool IsBaseStarterAvailable
    {
        get
        {
            // With memory management on, being cached suffices, because bundles are loaded per
            // scene later. Otherwise the starter bundles must actually be loaded.
            return DLC.ManageMemory ? IsBaseStarterCached : IsBaseStarterLoaded;
        }
    }

    /// <summary>
    /// Only the cache is checked here, not whether the bundles are loaded.
    /// </summary>
    public static bool IsSceneAvailable(string scene)
    {
        return IsSceneCached(scene);
    }

    public static bool AreAllScenesAvailable
    {
        get
        {
            return AssetBundlesPerScene.Keys.All(scene => IsSceneAvailable(scene));
        }
    }

    private static bool IsBaseStarterCached
    {
        get
        {
            // Cached and loaded checks both require the texture atlases as well as the scene and
            // asset bundles.
            return AtlasManager.AreAtlasesCached && BaseStarterScenes.All(s => DLC.IsSceneBundleCached(s)) && BaseStarterAssets.All(a => DLC.IsAssetBundleCached(a));
        }
    }

    public static bool IsSceneCached(string sceneName)
    {
        return AtlasManager.AreAtlasesCached && DLC.IsSceneBundleCached(sceneName) && GetAllAssetBundlesForScene(sceneName).All(a => DLC.IsAssetBundleCached(a));
    }

    private static bool AreAllScenesCached
    {
        get
        {
            return AssetBundlesPerScene.Keys.All(scene => IsSceneCached(scene));
        }
    }

    private static bool IsBaseStarterLoaded
    {
        get
        {
            return AtlasManager.AreAtlasesLoaded && BaseStarterScenes.All(s => DLC.IsSceneAvailable(s)) && BaseStarterAssets.All(a => DLC.IsAvailable(a));
        }
    }

    private static bool IsSceneLoaded(string sceneName)
    {
        return AtlasManager.AreAtlasesLoaded && DLC.IsSceneAvailable(sceneName) && GetAllAssetBundlesForScene(sceneName).All(a => DLC.IsAvailable(a));
    }

    private static bool AreAllScenesLoaded
    {
        get
        {
            return AssetBundlesPerScene.Keys.All(scene => IsSceneLoaded(scene));
        }
    }

    /// <summary>
    /// Gives a weighted average of three phases. Unloading weighs 1 and counts only with memory
    /// management. Downloading weighs 15 and counts only when a download is needed. Scene loading
    /// weighs 2. Example: unloading done, download half done, level not started gives (1 + 7.5 + 0)
    /// / 18, about 0.47.
    /// </summary>
    public float LoadingProgress
    {
        get
        {
            if (!DLC.Instance.enabled)
                return 0;

            var removeDataProgress = 0f;
            var removeDataMaxProgress = 0;

            var dlcDownloadingProgress = 0f;
            var dlcDownloadingMaxProgress = 0;

            var loadingScenesProgress = 0f;
            var loadingScenesMaxProgress = 0;

            if (DLC.ManageMemory)
            {
                if (_unloadUnusedAssetsOperation != null)
                    removeDataProgress = _unloadUnusedAssetsOperation.progress;
                removeDataMaxProgress = 1;
            }

            if (IsDlcDownloadNeeded)
            {
                if (_downloader != null)
                    dlcDownloadingProgress = _downloader.Progress;
                dlcDownloadingMaxProgress = 15;
            }

            if (_loadLevelOperation != null)
                loadingScenesProgress = _loadLevelOperation.progress;
            loadingScenesMaxProgress = 2;

            var max = removeDataMaxProgress + dlcDownloadingMaxProgress + loadingScenesMaxProgress;
            var current = removeDataProgress * removeDataMaxProgress + dlcDownloadingProgress * dlcDownloadingMaxProgress + loadingScenesProgress * loadingScenesMaxProgress;

            if (max <= 0 || current <= 0)
                return 0;
            return current / max;
        }
    }

    public float CacheProgress
    {
        get
        {
            return _cacheManager != null ? _cacheManager.Progress : 0;
        }
    }

    public bool IsLoadLevelAssyncBegin { get; set; }

    public string HintText { get; private set; }

    public string LoadingSceneName { get; private set; }

    /// <summary>
    /// The returned Coroutine can be yielded by a caller that wants to wait for the whole
    /// transition.
    /// </summary>
    public Coroutine LoadScene(string sceneToLoad, string previousScene, Action onComplete, bool downloaderCanExistAlready)
    {
        return MonoBehaviourInstance.Instance.StartCoroutine(LoadingScene(sceneToLoad, previousScene, onComplete, downloaderCanExistAlready));
    }

    private bool IsDlcDownloadNeeded
    {
        get
        {
            // True when the target scene is not loaded, unless it is "base" with no cached copy
            // and preloading off. In that case only the starter set decides. Because && binds
            // tighter than ||, queued external downloads make this true even when UseDLC is false.
            return AppGlobalVariables.UseDLC && ((!IsSceneLoaded(this.LoadingSceneName) && (this.LoadingSceneName != "base" || IsSceneCached("base") || DLC.Instance.TurnOnPreloading)) ||
                                                 (!IsBaseStarterLoaded && this.LoadingSceneName == "base" && !IsSceneCached("base") && !DLC.Instance.TurnOnPreloading)) || IsExternalDlcDownloadNeeded;
        }
    }

    private bool IsExternalDlcDownloadNeeded
    {
        get
        {
            return AppGlobalVariables.UseExternalDLC && (_externalDownloadings != null && _externalDownloadings.Count > 0);
        }
    }

    private bool ShouldStartNewDlcDownload(bool downloaderCanExistAlready)
    {
        // A new download may start only when preloading is on or the caller expects no existing
        // downloader, and only when none is running.
        return (DLC.Instance.TurnOnPreloading || !downloaderCanExistAlready) && (_downloader == null || !_downloader.IsDownloading);
    }

    public string PreviousScene { get; private set; }

    private IEnumerator LoadingScene(string sceneToLoad, string previousScene, Action onComplete, bool downloaderCanExistAlready)
    {
        PreviousScene = previousScene;
        // Popups are closed and frames are waited out until none is still active, before the scene
        // changes.
        PopUpController.Instance.closeAllPopups();
        while (PopUpController.Instance.getLastActivePopUp() != null)
        {
            yield return new WaitForEndOfFrame();
        }
        // Marks popups as being between scenes until the new scene has loaded.
        PopUpController.Instance.PopupsInitedNotBetweenScene = false;

        // Must be set before the download checks below, because they read LoadingSceneName.
        this.LoadingSceneName = sceneToLoad;
        _unloadUnusedAssetsOperation = null;
        _loadLevelOperation = null;
        // Dropping the finished downloader keeps LoadingProgress from reporting an old job's
        // progress until the new one is created.
        if (IsDlcDownloadNeeded && ShouldStartNewDlcDownload(downloaderCanExistAlready))
            _downloader = null;
        
        // The intermediate "loading" scene is shown when preloading is incomplete, external
        // bundles are queued, or "base" follows "login".
        if ((DLC.Instance.TurnOnPreloading && !AreAllScenesAvailable) || IsExternalDlcDownloadNeeded || (sceneToLoad == "base" && previousScene == "login"))
        {
            // For "base" after "login", the last two clauses would need UseDLC to be both true and
            // false. The negated test therefore holds, and the loading scene is shown.
            if (!((!DLC.Instance.TurnOnPreloading || AreAllScenesAvailable) && !IsExternalDlcDownloadNeeded && (AppGlobalVariables.UseDLC || sceneToLoad != "base" || previousScene != "login") && (!AppGlobalVariables.UseDLC || sceneToLoad != "base" || (previousScene != "login" && DLC.IsSceneAvailable("base")))))
                Application.LoadLevel("loading");
        }

        // Unused assets are freed before downloading, and the GC is forced afterwards, to make
        // room for the new bundles.
        if (DLC.ManageMemory)
        {
            _unloadUnusedAssetsOperation = Resources.UnloadUnusedAssets();
            yield return _unloadUnusedAssetsOperation;
            System.GC.Collect();
        }
        if (IsDlcDownloadNeeded)
        {
            // StartCoroutine runs the started coroutine up to its first yield at once, so
            // _downloader is already assigned when the wait loop below checks it. If a download is
            // already running, this just waits for that one.
            if (ShouldStartNewDlcDownload(downloaderCanExistAlready))
            {
                // With preloading on and scenes still missing, every scene is cached while this
                // scene's bundles are loaded.
                if (DLC.Instance.TurnOnPreloading && !AreAllScenesAvailable)
                    MonoBehaviourInstance.Instance.StartCoroutine(CachingAllScenesAndLoadingSceneBundle(sceneToLoad, previousScene));
                else
                    MonoBehaviourInstance.Instance.StartCoroutine(LoadingSceneBundle(sceneToLoad, previousScene));
            }
            while (_downloader != null && _downloader.IsDownloading)
            {
                yield return new WaitForEndOfFrame();
            }
        }

        // Every scene except "login" waits until login reports that the base can be shown.
        if (LoadingSceneName != "login")
        {
            while (!LoginController.IsReadyToShowBase)
            {
                yield return new WaitForEndOfFrame();
            }
        }


        Debug.Log("start loading scene "+sceneToLoad);
        
        // Only the async path sets _loadLevelOperation. After a blocking load, the scene part of
        // LoadingProgress stays zero.
        if (Application.HasProLicense())
        {
            _loadLevelOperation = Application.LoadLevelAsync(sceneToLoad);
            yield return _loadLevelOperation;
        }
        else
        {
            Application.LoadLevel(sceneToLoad);
        }

        Debug.Log("end loading scene " + sceneToLoad);
        
        LoadingSceneName = null;
        PopUpController.Instance.PopupsInitedNotBetweenScene = true;

        // A second unload after the switch releases the assets the previous scene left behind.
        if (DLC.ManageMemory)
        {
            yield return Resources.UnloadUnusedAssets();
            System.GC.Collect();
        }
        
        // A half-second pause comes before onComplete runs.
        yield return new WaitForSeconds(0.5f);

        if (onComplete != null) onComplete();
    }

    public IEnumerator LoadingBaseBundles()
    {
        if (!AppGlobalVariables.UseDLC)
            yield break;

        // The full base set is loaded if it is cached; otherwise only the starter set is
        // downloaded.
        if (IsSceneCached("base"))
            yield return MonoBehaviourInstance.Instance.StartCoroutine(LoadingSceneBundle("base", Scene.CurrentSceneName));
        else
            yield return MonoBehaviourInstance.Instance.StartCoroutine(LoadingBaseStarterBundles());
    }

    public IEnumerator LoadingBaseStarterBundles()
    {
        if (!AppGlobalVariables.UseDLC)
            yield break;

        HintText = ConfigLoadingHints.GetRandomHint();

        // The arguments appear in the order used in CachingSceneAssets: the memory flag, scenes
        // and assets to cache, scenes and assets to load, scenes and assets to unload, and
        // external tasks. Here only load lists are given.
        _downloader = new DLCDownloader(!DLC.ManageMemory, null, null, BaseStarterScenes, BaseStarterAssets, null, null, null);
        yield return _downloader.Run();
    }

    public IEnumerator LoadingBaseFullBundles(Action onComplete)
    {
        if (!AppGlobalVariables.UseDLC)
            yield break;

        // Because this uses _cacheManager, its progress shows in CacheProgress and not in
        // LoadingProgress.
        _cacheManager = new DLCDownloader(!DLC.ManageMemory, null, null, BaseFullScenes, BaseFullAssets, null, null, null);
        yield return _cacheManager.Run();
        if (onComplete != null)
            onComplete();
    }

    private IEnumerator LoadingSceneBundle(string sceneToLoad, string previousScene)
    {
        // For a scene in the table, its bundles are loaded; with memory management on, the
        // previous scene's bundles are unloaded. Other scenes get a downloader only for queued
        // external bundles.
        if (AppGlobalVariables.UseDLC && (AssetBundlesPerScene.ContainsKey(sceneToLoad)))
        {
            HintText = ConfigLoadingHints.GetRandomHint();

            List<string> sceneBundlesToUnload, assetBundlesToUnload;
            if (DLC.ManageMemory)
            {
                sceneBundlesToUnload = new List<string> { previousScene };
                assetBundlesToUnload = GetAllAssetBundlesForScene(previousScene);
            }
            else
            {
                sceneBundlesToUnload = null;
                assetBundlesToUnload = null;
            }

            _downloader = new DLCDownloader(!DLC.ManageMemory, null, null,
                new List<string> { sceneToLoad }, GetAllAssetBundlesForScene(sceneToLoad),
                sceneBundlesToUnload, assetBundlesToUnload,
                _externalDownloadings);
        }
        else
        {
            LoadingSceneController.Instance.OnLoadingOldContent();
            if (AppGlobalVariables.UseExternalDLC && _externalDownloadings != null && _externalDownloadings.Count > 0)
            {
                _downloader = new DLCDownloader(!DLC.ManageMemory, null, null, null, null, null, null, _externalDownloadings);
            }
        }

        // The queue is handed over at most once. It is cleared here even when no downloader took
        // it.
        _externalDownloadings = null;

        if (_downloader != null)
            yield return _downloader.Run();
    }

    public string CachedSceneName { get; private set; }

    public IEnumerator CachingSceneAssets(string sceneName, Action onCachingComplete)
    {
        if (!AppGlobalVariables.UseDLC || !AssetBundlesPerScene.ContainsKey(sceneName))
            yield break;

        // CachedSceneName names the scene while caching runs and is set to empty when it ends.
        CachedSceneName = sceneName;

        List<string> scenesToCache = null, assetsToCache = null, scenesToLoad = null, assetsToLoad = null;

        scenesToCache = new List<string> { sceneName };
        assetsToCache = GetAllAssetBundlesForScene(sceneName);
        RemoveCachedAssetBundles(assetsToCache);

        // Only cache lists are given, so bundles are stored without being loaded.
        _cacheManager = new DLCDownloader(!DLC.ManageMemory, scenesToCache, assetsToCache, scenesToLoad, assetsToLoad, null, null, null);
        yield return _cacheManager.Run();

        CachedSceneName = string.Empty;

        if (onCachingComplete != null)
            onCachingComplete();
    }

    private void RemoveCachedAssetBundles(List<string> assetsToCache)
    {
    }

    public IEnumerator CachingAllScenesAndLoadingSceneBundle(string sceneToLoad, string previousScene)
    {
        if (!AppGlobalVariables.UseDLC)
            yield break;

        List<string> sceneBundlesToUnload, assetBundlesToUnload;
        if (DLC.ManageMemory)
        {
            sceneBundlesToUnload = new List<string> { previousScene };
            assetBundlesToUnload = GetAllAssetBundlesForScene(previousScene);
        }
        else
        {
            sceneBundlesToUnload = null;
            assetBundlesToUnload = null;
        }

        // Every scene and bundle is cached. With memory management on, only the target scene is
        // loaded; otherwise all scenes are loaded.
        var scenesToLoad = DLC.ManageMemory ? new List<string> { sceneToLoad } : AssetBundlesPerScene.Keys.ToList();
        var assetsToLoad = DLC.ManageMemory ? GetAllAssetBundlesForScene(sceneToLoad) : AllAssetBundles;

        _downloader = new DLCDownloader(!DLC.ManageMemory,
            AssetBundlesPerScene.Keys.ToList(), AllAssetBundles,
            scenesToLoad, assetsToLoad,
            sceneBundlesToUnload, assetBundlesToUnload,
            null);

       var preload =_downloader.Run();

        // The loop waits frame by frame while the downloader reports it is downloading, then
        // yields the value Run returned.
        while (_downloader.IsDownloading)
        {
             yield return new WaitForEndOfFrame();
             
        }

        yield return preload;
    }
    #endregion
    #region NewContent

    /// <summary>
    /// Set by OnLoadingNewContent and cleared by OnFinishedLoadingNewContent, which runs on every
    /// scene-load event.
    /// </summary>
    public bool IsLoadingNewContent { get; private set; }
    public void OnLoadingNewContent()
    {
        HintText = ConfigLoadingHints.GetNewContentDownloadingHint().TextHint;
        IsLoadingNewContent = true;
    }

    public void OnLoadingOldContent()
    {
        HintText = ConfigLoadingHints.GetRandomNewContentForOldDownloadingHint();
    }

    /// <summary>
    /// Unlike OnLoadingNewContent, this returns the hint object so the caller can use more than its
    /// text.
    /// </summary>
    public LoadingHint SetNextNewContentHint()
    {
        var loadingHint = ConfigLoadingHints.GetNewContentDownloadingHint();
        HintText = loadingHint.TextHint;
        return loadingHint;
    }

    public void OnFinishedLoadingNewContent()
    {
        IsLoadingNewContent = false;
    }

    #endregion 
}
