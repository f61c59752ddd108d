using System;
using System.Collections.Generic;
using Assets.Scripts.AstroLords.Config;
using UnityEngine;

/// <summary>
/// Downloadable content: the scene and asset bundles on the bundle servers that the master config
/// names, and the external bundles in the DLC folder beside the program. The object lives across
/// scene loads; its static members are what the game asks of it.
/// </summary>
public class DLC : MonoBehaviour
{
    /// <summary>
    /// Bundles that a prefab can name in the inspector.
    /// </summary>
    public enum AssetBundlesEnum
    {
        None,
        AsteroidsBase,
        AsteroidsOther,
        AsteroidsSmall,
        Battle,
        Buildings,
        MusicArena,
        MusicBase,
        MusicBattle,
        MusicHangar,
        MusicOortCloud,
        OORTassets,
        ShipsBattle,
        ShipsHangar,
        Sound,
        StarbasesBase,
        StarbasesBattle,
        StarbasesHangar,
        StarbasesWeaponsLarge,
        StarbaseWeaponsCommon,
        StarbaseWeaponsSmall
    }

    /// <summary>
    /// A full bundle mapped to its small starter part, loaded first so that the base can be shown
    /// early. No bundle has a starter part at present.
    /// </summary>
    public static readonly Dictionary<string, string> StarterAssetBundles = new Dictionary<string, string>();

    /// <summary>
    /// With memory managed, bundles are only cached ahead and loaded for the scene that needs them,
    /// and atlas textures are kept only while used. Off on desktop.
    /// </summary>
    public static bool ManageMemory = false;

    public static DLC Instance { get; private set; }

    /// <summary>
    /// Downloads every scene's bundles ahead instead of only the ones the next scene needs.
    /// </summary>
    public bool TurnOnPreloading = true;

    public bool DetailedLog = false;

    private StreamedSceneLoader _sceneLoader;
    private StreamedAssetLoader _assetLoader;
    private StreamedAssetLoader _externalLoader;
    private int _bundlesSetIndex;

    private void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// Called each time the master config has given the bundle servers (again after a sign-out); the
    /// loaders, made the first time, keep the bundles they hold and take the first server again. The
    /// atlases are loaded here too, before the loading scene or any view asks for them.
    /// </summary>
    public void Init()
    {
        _bundlesSetIndex = 0;
        if (_assetLoader != null)
        {
            _sceneLoader.SetRemotePath(GetSceneBundlesRemotePath());
            _assetLoader.SetRemotePath(GetAssetBundlesRemotePath());
        }
        else
        {
            _sceneLoader = new StreamedSceneLoader(GetSceneBundlesRemotePath(), null);
            _assetLoader = new StreamedAssetLoader(GetAssetBundlesRemotePath(), null);
            _externalLoader = AppGlobalVariables.UseExternalDLC ? new StreamedAssetLoader(ExternalBundlesPath, null) : null;
        }
        AtlasManager.PreloadAtlases();
        if (DetailedLog)
            Debug.Log("DLC initialized: scenes from " + GetSceneBundlesRemotePath() + ", assets from " + GetAssetBundlesRemotePath());
    }

    /// <summary>
    /// The loaders run in their own coroutines; each frame only the detailed log, when on, tells
    /// what is being downloaded.
    /// </summary>
    public void Update()
    {
        if (DetailedLog && _assetLoader != null && Time.frameCount % 300 == 0)
            Debug.Log("DLC scenes: " + _sceneLoader.LogState() + "DLC assets: " + _assetLoader.LogState());
    }

    private static string ExternalBundlesPath
    {
        get { return "file://" + System.IO.Path.Combine(System.IO.Path.GetDirectoryName(Application.dataPath), "DLC") + "/"; }
    }

    private ConfigMaster.BundlesSet CurrentBundlesSet
    {
        get
        {
            if (ConfigMaster.BundlesSets == null || ConfigMaster.BundlesSets.Length == 0)
                return null;
            return ConfigMaster.BundlesSets[_bundlesSetIndex % ConfigMaster.BundlesSets.Length];
        }
    }

    private string GetSceneBundlesRemotePath()
    {
        var set = CurrentBundlesSet;
        if (set == null)
            return string.Empty;
        return ForPlatform(set.SceneBundlesRemotePathWebPlayer, set.SceneBundlesRemotePathIOS,
            set.SceneBundlesRemotePathAndroid, set.SceneBundlesRemotePathMac, set.SceneBundlesRemotePathWindows);
    }

    private string GetAssetBundlesRemotePath()
    {
        var set = CurrentBundlesSet;
        if (set == null)
            return string.Empty;
        return ForPlatform(set.AssetBundlesRemotePathWebPlayer, set.AssetBundlesRemotePathIOS,
            set.AssetBundlesRemotePathAndroid, set.AssetBundlesRemotePathMac, set.AssetBundlesRemotePathWindows);
    }

    private static string ForPlatform(string webPlayer, string ios, string android, string mac, string windows)
    {
        switch (Application.platform)
        {
            case RuntimePlatform.WindowsWebPlayer:
            case RuntimePlatform.OSXWebPlayer:
                return webPlayer;
            case RuntimePlatform.IPhonePlayer:
                return ios;
            case RuntimePlatform.Android:
                return android;
            case RuntimePlatform.OSXPlayer:
            case RuntimePlatform.OSXEditor:
                return mac;
            default:
                return windows;
        }
    }

    /// <summary>
    /// Moves on to the next bundle server of the master config after a failed download.
    /// </summary>
    public static void ChangeDLCServer()
    {
        if (Instance == null || ConfigMaster.BundlesSets == null || ConfigMaster.BundlesSets.Length < 2)
            return;
        Instance._bundlesSetIndex = (Instance._bundlesSetIndex + 1) % ConfigMaster.BundlesSets.Length;
        Instance._sceneLoader.SetRemotePath(Instance.GetSceneBundlesRemotePath());
        Instance._assetLoader.SetRemotePath(Instance.GetAssetBundlesRemotePath());
        Debug.Log("DLC server changed to " + Instance.GetAssetBundlesRemotePath());
    }

    private static StreamedSceneLoader Scenes
    {
        get { return Instance != null ? Instance._sceneLoader : null; }
    }

    private static StreamedAssetLoader AssetLoader
    {
        get { return Instance != null ? Instance._assetLoader : null; }
    }

    #region Assets

    public static UnityEngine.Object Load(string assetPath, string assetBundleName)
    {
        return AssetLoader == null ? null : AssetLoader.Load(assetPath, assetBundleName, false, null);
    }

    public static bool CanLoad(string assetBundleName)
    {
        return AssetLoader != null && AssetLoader.CanLoad(assetBundleName);
    }

    public static string GetAssetBundlesPath(AssetBundlesEnum bundle)
    {
        return bundle == AssetBundlesEnum.None ? null : bundle.ToString();
    }

    public static bool IsAvailable(string assetBundleName)
    {
        return !AppGlobalVariables.UseDLC || AssetLoader != null && AssetLoader.IsAvailable(assetBundleName);
    }

    public static bool IsAssetBundleCached(string assetBundleName)
    {
        return !AppGlobalVariables.UseDLC || AssetLoader != null && AssetLoader.IsCached(assetBundleName);
    }

    public static Coroutine Preload(string assetBundleName, bool isExternalBundle)
    {
        if (isExternalBundle)
            return PreloadExternalBundle(assetBundleName);
        return AssetLoader == null ? null : AssetLoader.PreloadAssetBundle(assetBundleName, false, false);
    }

    public static float GetAssetPreloadingProgress(string assetBundleName)
    {
        if (AssetLoader == null)
            return 0f;
        return Instance._externalLoader != null && (Instance._externalLoader.IsPreloading(assetBundleName) || Instance._externalLoader.IsAvailable(assetBundleName))
            ? Instance._externalLoader.GetPreloadingProgress(assetBundleName)
            : AssetLoader.GetPreloadingProgress(assetBundleName);
    }

    /// <summary>
    /// Bundle sizes are not known to the client, so every bundle weighs the same in the progress.
    /// </summary>
    public static float GetAssetBundleSize(string assetBundleName)
    {
        return 1f;
    }

    public static void Unload(string assetBundleName)
    {
        if (AssetLoader != null)
            AssetLoader.Unload(assetBundleName);
    }

    public static void UnloadAll()
    {
        if (AssetLoader != null)
            AssetLoader.UnloadAll();
        if (Scenes != null)
            Scenes.UnloadAll();
    }

    #endregion

    #region Scenes

    public static bool IsSceneAvailable(string sceneName)
    {
        return !AppGlobalVariables.UseDLC || Scenes != null && Scenes.IsAvailable(sceneName);
    }

    public static bool IsSceneBundleCached(string sceneName)
    {
        return !AppGlobalVariables.UseDLC || Scenes != null && Scenes.IsCached(sceneName);
    }

    /// <summary>
    /// A scene can be opened once its bundle and those of its assets are loaded.
    /// </summary>
    public static bool IsSceneLoadingAvailable(string sceneName)
    {
        if (!AppGlobalVariables.UseDLC)
            return true;
        if (!IsSceneAvailable(sceneName))
            return false;
        if (LoadingSceneController.AssetBundlesPerScene.ContainsKey(sceneName))
        {
            foreach (string assetBundleName in LoadingSceneController.AssetBundlesPerScene[sceneName])
            {
                if (!IsAvailable(assetBundleName))
                    return false;
            }
        }
        return true;
    }

    public static Coroutine PreloadScene(string sceneName, bool loadAssets)
    {
        return Scenes == null ? null : Scenes.PreloadAssetBundle(sceneName, false, loadAssets);
    }

    public static float GetScenePreloadingProgress(string sceneName)
    {
        return Scenes == null ? 0f : Scenes.GetPreloadingProgress(sceneName);
    }

    public static float GetSceneBundleSize(string sceneName)
    {
        return 1f;
    }

    public static void UnloadScene(string sceneName)
    {
        if (Scenes != null)
            Scenes.Unload(sceneName);
    }

    #endregion

    #region External bundles

    public static Coroutine PreloadExternalBundle(string assetBundleName)
    {
        return Instance == null || Instance._externalLoader == null ? null
            : Instance._externalLoader.PreloadAssetBundle(assetBundleName, true, false);
    }

    public static GameObject LoadFromExternalBundle(string assetBundleName, string assetPath)
    {
        return Instance == null || Instance._externalLoader == null ? null
            : Instance._externalLoader.Load(assetPath, assetBundleName, true, typeof(GameObject)) as GameObject;
    }

    public static void UnloadExternalBundle(string assetBundleName)
    {
        if (Instance != null && Instance._externalLoader != null)
            Instance._externalLoader.Unload(assetBundleName);
    }

    #endregion
}
