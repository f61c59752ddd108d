/*
 * Stores setting values in PlayerPrefs under keys built from the setting name plus either the
 * platform (quality level and advanced effects) or the current player name, and raises
 * OnSettingChanged after each write. Defaults are written only for missing keys, in two stages.
 * OnLoginSceneLoaded seeds and applies the quality level, and OnLogin seeds the player-keyed
 * settings once a player name exists. SetQuality applies a Unity quality level and screen mode,
 * and when the resource quality index changes outside the login scene it unloads resources and
 * reloads a scene. Update adds up Time.deltaTime per call and offers to lower or raise quality
 * after a sustained run of low or high FPS.
 */
using System;
using System.Collections.Generic;
using AstroLords;
using AstroLords.Player;
using AstroLords.Tutorial;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.Base.Logic;
using UnityEngine;

public class SettingsController
{
    public static event System.Action OnQualityLevelChanged;
    /// <summary>
    /// Unlike the two events, this is a plain delegate field, so any code can assign or invoke it.
    /// </summary>
    public static System.Action OnResolutionScreenChange;
    public static event System.Action<SettingsEnum> OnSettingChanged;

    /// <summary>
    /// Stored keys use the member name, not its number. None is raised after bulk initialization so
    /// listeners refresh everything.
    /// </summary>
    public enum SettingsEnum
    {        
        OortShowEnemies,
        OortShowAllies,
        OortShowAgressions,
        OortShowClan,
        OortShowOwn,
        OortShowAsteroidNames,
        OortShowLordsNames,
        OortShowCoo,
        OortShowAI,
        OortShowGrid,
        OortShowStarbaseOff,        

        SelectedQualityLevel,
        AdvancedEffects,

        ShowChangeQualityBecauseOfFPS,

        ChatSystemMessagesMuted,
        ChatJoinMessagesMuted,
        ChatOtherLangsMuted,

        None = -1,
        PresetsShown = 17,
        MissionsTypesFilter,
        MissionsStatusFilter,

        ShownBattleTrajectoriesCount,

        AlternativeFightInterface = 24,
        TrajectoryInFight,

        BattleFullscreenMode = 28,

        BattleLobbySelectedTab = 21,
        BattleLobbySelectedBattleModePvE,
        BattleLobbySelectedBattleModePvP,

        BattleResetWeaponAfterShot = 34,

        MoveScreenArrowBorders = 26,
        ShowFPS,

        RatingFilter = 30,
        RatingSortedColumn = 29,
        RatingSortAscending = 31,
        RatingOffset,
        RatingTab

    };
    
    /// <summary>
    /// Settings listed here are keyed by platform instead of player name. They are therefore shared
    /// by all players on a device and can be read before login.
    /// </summary>
    static List<SettingsEnum> _platformDependantSettings = new List<SettingsEnum> {SettingsEnum.SelectedQualityLevel,SettingsEnum.AdvancedEffects};

    public static bool SetQuality (int ind)
    {
        return SetQuality(ind, Screen.width, Screen.height, Screen.fullScreen);
    }

    /// <summary>
    /// Returns true only when a scene reload was started.
    /// </summary>
    public static bool SetQuality(int ind, int screenWidth, int screenHeight, bool fullScreen)
    {
        var reEnterBaseScene = false;
        // Evaluated before the level changes and before UpdateQuality, so the comparison uses the
        // resource quality in effect beforehand. The login scene never triggers a reload.
        reEnterBaseScene = ApplyingQualityLevelChangesResourceQuality(ind) && Scene.CurrentSceneName != "login";
        QualitySettings.SetQualityLevel(ind);
        SetSetting(SettingsEnum.SelectedQualityLevel, ind);
        if (OnQualityLevelChanged != null) OnQualityLevelChanged();

        // Touches the resolution only if size or mode differ, so re-applying the same values
        // leaves the screen alone.
        if (screenWidth != Screen.width || screenHeight != Screen.height || fullScreen != Screen.fullScreen)
        {
            Screen.SetResolution(screenWidth, screenHeight, fullScreen);
        }

        QualityResourcesController.UpdateQuality();

        if (OnResolutionScreenChange != null) OnResolutionScreenChange();
        if (reEnterBaseScene)
        {
			BuildingsPoolManager.Clear();
            Camera.main.enabled = false;
            if (UICamera.mainCamera != null)
                UICamera.mainCamera.enabled = false;

			if(AppGlobalVariables.UseDLC)
				DLC.UnloadAll();
			else
				AtlasManager.UpdateAtlasesQuality();

            // A logged-in player returns to the base scene; otherwise the login scene is loaded.
            if (BaseModel.LoggedIn)
            {
                BaseModel.ReenterBaseScene();
            }
            else
            {
                Scene.LoadScene("login", false, true);
            }
            return true;
        }

        return false;
    }

    /// <summary>
    /// True when the new level maps to a different resource quality index than the current one. For
    /// example, current index 0 and a new level mapping to 1 gives true.
    /// </summary>
    public static bool ApplyingQualityLevelChangesResourceQuality(int newQualityLevel)
    {
        var currResourceQualityInd = QualityResourcesController.GetCurrResourceQualityInd();
        var newResourceQualityInd = QualityResourcesController.GetResourceQualityIndByQuality(newQualityLevel);
        return !(currResourceQualityInd == newResourceQualityInd);
    }

    /// <summary>
    /// Creates both FPS counters, so FPS and the Update checks depend on it running first. The
    /// second counter uses a 0.1 update interval. Returns whether SetQuality started a reload.
    /// </summary>
    public static bool OnLoginSceneLoaded()
    {
        _fpsCounterForShowing = new FPSCounter();
        _fpsCounterPresize = new FPSCounter();
        _fpsCounterPresize.updateInterval = 0.1f;
        InitSettingsOnLoginScene();
        return SetQuality(GetSettingInt(SettingsEnum.SelectedQualityLevel));
    }

    public static void OnLogin()
    {
        InitSettingsOnLogin();
    }

    //Настройки, необходимые в LoginScene
    static void InitSettingsOnLoginScene()
    {
        // Caps the first-run level at 1: a device with 4 levels starts at 1, and one with a single
        // level starts at 0.
        int defaultQualityLevel = Mathf.Min(1, QualityResourcesController.GetGraphicsQualityLevelsCountForDevice() - 1);
        Debug.Log("Default quality level for this device is " + defaultQualityLevel);
        InitSetting(SettingsEnum.SelectedQualityLevel, defaultQualityLevel);
    }
    static void InitSettingsOnLogin()
    {
        InitSetting(SettingsEnum.OortShowEnemies, true);
        InitSetting(SettingsEnum.OortShowAllies, true);
        InitSetting(SettingsEnum.OortShowAgressions, true);
        InitSetting(SettingsEnum.OortShowClan, true);
        InitSetting(SettingsEnum.OortShowOwn, true);
        InitSetting(SettingsEnum.OortShowAsteroidNames, true);
        InitSetting(SettingsEnum.OortShowLordsNames, true);
        InitSetting(SettingsEnum.OortShowCoo, true);
        InitSetting(SettingsEnum.OortShowAI, true);
        InitSetting(SettingsEnum.OortShowGrid, false);
        InitSetting(SettingsEnum.OortShowStarbaseOff, false);

        // InitSettingsOnLoginScene and SetQuality already write this platform key, so this
        // highest-level default applies only if neither has run.
        int defaultQualityLevel = QualityResourcesController.GetGraphicsQualityLevelsCountForDevice() - 1;
        InitSetting(SettingsEnum.SelectedQualityLevel, defaultQualityLevel);
        InitSetting(SettingsEnum.AdvancedEffects, false);
        InitSetting(SettingsEnum.ShowChangeQualityBecauseOfFPS, true);
        InitSetting(SettingsEnum.ShowFPS, false);
        InitSetting(SettingsEnum.ChatJoinMessagesMuted, ConfigGeneralVisualization.Instance.ChatJoinMessagesMutedByDefault);
        InitSetting(SettingsEnum.ChatSystemMessagesMuted, ConfigGeneralVisualization.Instance.ChatSystemMessagesMutedByDefault);
        InitSetting(SettingsEnum.ChatOtherLangsMuted, ConfigGeneralVisualization.Instance.ChatOtherLangsMutedByDefault);
        InitSetting(SettingsEnum.PresetsShown, false);
        InitSetting(SettingsEnum.MissionsTypesFilter, 0xFF);
        InitSetting(SettingsEnum.MissionsStatusFilter, 0);
        InitSetting(SettingsEnum.ShownBattleTrajectoriesCount, 0);
        InitSetting(SettingsEnum.AlternativeFightInterface, true);
        InitSetting(SettingsEnum.TrajectoryInFight, true);
        InitSetting(SettingsEnum.BattleFullscreenMode, false);
        InitSetting(SettingsEnum.BattleLobbySelectedTab, 0);
        InitSetting(SettingsEnum.BattleLobbySelectedBattleModePvE, -2);
        InitSetting(SettingsEnum.BattleLobbySelectedBattleModePvP, -2);
        InitSetting(SettingsEnum.BattleResetWeaponAfterShot, false);
        InitSetting(SettingsEnum.MoveScreenArrowBorders, true);
        InitSetting(SettingsEnum.RatingFilter, 0);
        InitSetting(SettingsEnum.RatingSortedColumn, 9);
        InitSetting(SettingsEnum.RatingSortAscending, false);
        InitSetting(SettingsEnum.RatingOffset, -1);
        InitSetting(SettingsEnum.RatingTab, 2);

        // Each InitSetting call notifies only for a key it actually writes. This final None tells
        // listeners to refresh everything.
        if (OnSettingChanged != null) OnSettingChanged(SettingsEnum.None);
    }


    /// <summary>
    /// Writes the default only when the key is missing, so user choices survive each login. A
    /// written default raises OnSettingChanged like any other write.
    /// </summary>
    static void InitSetting(SettingsEnum setting, bool defaultValue)
    {
        if (!PlayerPrefs.HasKey(GetSettingKey(setting)))
        {
            SetSetting(setting, defaultValue);
        }
    }
    static void InitSetting(SettingsEnum setting, int defaultValue)
    {
        if (!PlayerPrefs.HasKey(GetSettingKey(setting)))
        {
            SetSetting(setting, defaultValue);
        }
    }
    static void InitSetting(SettingsEnum setting, string defaultValue)
    {
        if (!PlayerPrefs.HasKey(GetSettingKey(setting)))
        {
            SetSetting(setting, defaultValue);
        }
    }

    /// <summary>
    /// For example, ShowFPS for player name P gives "P_ShowFPS", while AdvancedEffects on a Windows
    /// build gives "WindowsPlayer_AdvancedEffects". Player-keyed settings therefore resolve to
    /// different keys when the current player name changes.
    /// </summary>
    static string GetSettingKey(SettingsEnum setting)
    {
        string key;
        if (_platformDependantSettings.Contains(setting))
        {
            key = string.Format("{0}_{1}", Application.platform, setting);
        }
        else
        {
            key = string.Format("{0}_{1}", PlayerModel.CurrPlayerName, setting);
        }
        
        return key;
    }

    /// <summary>
    /// A missing key returns 0.
    /// </summary>
    public static int GetSettingInt(SettingsEnum setting)
    {
        return PlayerPrefs.GetInt(GetSettingKey(setting));
    }

    public static string GetSettingString(SettingsEnum setting)
    {
        return PlayerPrefs.GetString(GetSettingKey(setting));
    }

    /// <summary>
    /// Values are stored as bool.ToString(), so only the exact text of true reads as true. A
    /// missing key reads as false.
    /// </summary>
    public static bool GetSetting(SettingsEnum setting)
    {
        return PlayerPrefs.GetString(GetSettingKey(setting)) == true.ToString();
    }

    public static void SetSetting(SettingsEnum setting, bool val)
    {
        PlayerPrefs.SetString(GetSettingKey(setting), val.ToString());
        if (OnSettingChanged != null) OnSettingChanged(setting);
    }
    public static void SetSetting(SettingsEnum setting, int val)
    {
        PlayerPrefs.SetInt(GetSettingKey(setting), val);
        if (OnSettingChanged != null) OnSettingChanged(setting);
    }
    public static void SetSetting(SettingsEnum setting, string val)
    {
        PlayerPrefs.SetString(GetSettingKey(setting), val);
        if (OnSettingChanged != null) OnSettingChanged(setting);
    }

    #region FPS WTF

    /// <summary>
    /// Throws until OnLoginSceneLoaded has created the counter.
    /// </summary>
    public static float FPS { get { return _fpsCounterForShowing.FPS; } }

    public static void Update()
    {
        if (_fpsCounterForShowing != null)
        {
            _fpsCounterForShowing.Update();
        }

        if (_fpsCounterPresize != null)
        {
            _fpsCounterPresize.Update();
        }

        // Any of these conditions resets both timers. A low or high FPS run must therefore be
        // continuous in the base scene, with no tutorial, download, scene load or open quality
        // popup.
        if (_fpsCounterForShowing == null || CachingDLCView.IsDownloadingWebDLC || TutorialController.IsPlaying || _dontShowChangeFPS || Scene.CurrentSceneName != "base" || !string.IsNullOrEmpty(Scene.LoadedSceneName)  || ConfigGeneralVisualization.Instance == null || QualityConfirmationPopup.Shown)
        {
            _smallFPSDuration = 0;
            _bigFPSDuration = 0;
            return;
        }

        // Lowering is offered only above level 0. For example, with a SmallFPSDuration of 5 s and
        // 0.02 s frames, about 251 consecutive slow frames pass before the popup appears.
        if (QualitySettings.GetQualityLevel() > 0 && _fpsCounterPresize.FPS < ConfigGeneralVisualization.Instance.SmallFPSTreshold)
        {
            _smallFPSDuration += Time.deltaTime;
            if (_smallFPSDuration > ConfigGeneralVisualization.Instance.SmallFPSDuration)
            {
                _smallFPSDuration = 0;
                if (GetSetting(SettingsEnum.ShowChangeQualityBecauseOfFPS))
                {
                    QualityConfirmationPopup.Show(higher: false);
                    
                }
                else
                {
                    // Once the user has turned these prompts off, this flag stops all further
                    // checks, and nothing in this class clears it.
                    _dontShowChangeFPS = true;
                }
                // Returning here skips the high-FPS check in the same frame.
                return;
            }
        }
        else
        {
            _smallFPSDuration = 0;
        }

        // Raising is offered only below the device's highest level, which is the level count minus
        // 1.
        if (_fpsCounterPresize.FPS > ConfigGeneralVisualization.Instance.BigFPSTreshold && QualitySettings.GetQualityLevel() < QualityResourcesController.GetGraphicsQualityLevelsCountForDevice() - 1)
        {
            _bigFPSDuration += Time.deltaTime;
            if (_bigFPSDuration > ConfigGeneralVisualization.Instance.BigFPSDuration)
            {
                _bigFPSDuration = 0;
                if (GetSetting(SettingsEnum.ShowChangeQualityBecauseOfFPS))
                {
                    QualityConfirmationPopup.Show(higher: true);
                }
                else
                {
                    _dontShowChangeFPS = true;
                }
            }
        }
        else
        {
            _bigFPSDuration = 0;
        }
    }

    private static FPSCounter _fpsCounterForShowing = null;
    private static FPSCounter _fpsCounterPresize = null;

    private static bool _dontShowChangeFPS = false;
    private static float _smallFPSDuration = -1;
    private static float _bigFPSDuration = -1;
    #endregion FPS WTF
}
