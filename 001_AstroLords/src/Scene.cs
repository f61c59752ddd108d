/*
 * Names the game's scenes and routes scene changes. LoadScene closes the events view, resets
 * popups and checks access. It then marks the target as loading and hands the work to
 * LoadingSceneController. The completion callback clears that mark and raises OnSceneLoad before
 * the caller's callback. LoadSceneWithData also stores a target and arguments, then listens for a
 * facade change until that scene is current.
 */
using System;
using System.Diagnostics;
using AstroLords.Quests;
using Assets.Scripts.AstroLords.Config;
using UnityEngine;
using Debug = UnityEngine.Debug;

public static class Scene
{
    /// <summary>
    /// The login scene's numeric index, next to its name below.
    /// </summary>
    public const int intLogin = 0;
    public const string Login = "login";
    public const string Base = "base";
    public const string Hangar = "hangar";
    public const string Fight = "fight";
    public const string Shop = "shop";
    public const string PremiumServices = "premiumServices";
    public const string Buffs = "buffs";
    public const string Science = "science";
    public const string OortCloud = "oortCloud";
    public const string Auction = "auction";
    public const string Missions = "missions";
    public const string Profile = "profile";
    public const string Rating = "rating";
    public const string InternalMail = "internalMail";
    public const string Diplomacy = "diplomacy";
    public const string Clan = "clan";
    public const string EventsQuests = "eventsQuests";
    public const string Loading = "loading";
    public const string Trade = "trade";
    public const string Lords = "lords";
    public const string ServerInfo = "serverInfo";
    public const string Tutorial = "Tutorial";
    public const string UnitTest = "UnitTest";
    public const string Quests = "Quests";
    public const string CameraControlling = "CameraControlling";
    public const string DebugPanel = "debugPanel";
    public const string DebugPage = "DebugPage";
    public const string BattleConfiguration = "BattleConfiguration";
    public const string News = "News";

    public static event Action<string> OnSceneLoad;
    public static event Action OnSceneChangingStarted;

    public static string CurrentScene{ get { return Application.loadedLevelName; } }
    public static string CurrentSceneName{ get { return Application.loadedLevelName; } }
    public static string LoadedSceneName{ get {return LoadingSceneController.Instance.LoadingSceneName;} }

    public static bool CanSceneBeLoaded(string scene)
    {
        return Application.CanStreamedLevelBeLoaded(scene);
    }

    private static string _loadingSceneName;

    private static string _neededScene;
    private static object[] _args;

    /// <summary>
    /// While a load started by LoadScene is running this is the scene being loaded; otherwise it is
    /// the current one.
    /// </summary>
    public static string TargetScene
    {
        get
        {
            if (string.IsNullOrEmpty(_loadingSceneName))
            {
                return CurrentSceneName;
            }
            return _loadingSceneName;
        }
    }

    public static void LoadScene(string scene, bool downloaderCanExistAlready = false, bool canLoadFromSameScene = false,
        Action OnSceneLoaded = null)
    {
        Debug.Log("Scene.LoadScene " + scene + " from scene " + CurrentSceneName);

        if (EventsQuestsView.Instance != null)
            EventsQuestsView.Instance.OnClosePressed();

        if (QualityResourcesController.LowOnMemory && SoundController.Instance != null)
            SoundController.Instance.StopMusicInstantly();
        PopUpController.Instance.ResetScene();
        // Removes any listener left by an earlier LoadSceneWithData. This is why LoadSceneWithData
        // subscribes only after its LoadScene call.
        AppFacade.OnInstanceChange -= OnInstanceChange;

        // Asking for the scene already shown calls the callback at once and loads nothing, unless
        // canLoadFromSameScene is set.
        if (CurrentScene == scene && !canLoadFromSameScene)
        {
            Debug.Log(scene + " already loaded!");
            if (OnSceneLoaded != null)
                OnSceneLoaded();
            return;
        }

        // A denied scene returns without calling OnSceneLoaded and without raising any event.
        if (!AppGlobalVariables.getUIStrategy.isAccessToLoadScene(scene))
        {
            Debug.Log("Access denies for scene " + scene);
            return;
        }

        if (OnSceneChangingStarted != null)
            OnSceneChangingStarted();
        // Set only after all checks pass, so TargetScene names a scene only when its load has
        // actually started.
        _loadingSceneName = scene;

        Dialog.RemoveEventListeners();

        LoadingSceneController.Instance.LoadScene(scene, CurrentScene, () =>
        {
            // Cleared before the events fire, so handlers see TargetScene equal to the new scene.
            _loadingSceneName = null;
            if (OnSceneLoad != null)
                OnSceneLoad(scene);

            if (OnSceneLoaded != null)
                OnSceneLoaded();
        }, downloaderCanExistAlready);

    }

    
    public static void LoadSceneWithData(string scene, params object[] args)
    {
        _args = args;
        _neededScene = scene;
        LoadScene(scene, false);
        AppFacade.OnInstanceChange += OnInstanceChange;
    }

    public static void OnInstanceChange()
    {
        // Facade changes are ignored until the requested scene is the current one.
        if (CurrentScene != _neededScene)
            return;
        GameObject recvr = AppFacade.isExistFacade ? AppFacade.UiSendMessageReceiver : null;
        AppFacade.OnInstanceChange -= OnInstanceChange;
        // After handling, the target goes back to Login and the arguments are cleared, so the data
        // is consumed once.
        _neededScene = Login;
        _args = null;
    }

    public static void LoadSceneAdditiveAsync(string scene)
    {
        Dialog.RemoveEventListeners();
        Application.LoadLevelAdditive(scene);
    }

    /// <summary>
    /// Depends on the loading controller's scene name, not on the name LoadScene stores.
    /// </summary>
    public static bool IsSceneChanging { get { return !string.IsNullOrEmpty(LoadedSceneName); } }
}
