/*
 * Maps the graphics quality level to a resource quality name, flags low-memory devices and
 * notifies observers when quality-dependent state should be re-evaluated. Init runs once: it
 * creates the observable, hooks scene loads to UpdateQuality, and sets background running and the
 * frame rate. UpdateQuality notifies observers and turns the effect camera on or off from the
 * advanced effects setting.
 */
using System.Collections.Generic;
using AstroLords.Observers;
using UnityEngine;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.Common;

public class QualityResourcesController
{
    public const string QualityIndependentLevel = "QualityIndependent";

    public static List<string> qualityLevels = new List<string>() { "QualityLevel1", "QualityLevel2" };
                
    public static string GetCurrResourceQuality()
    {
       return qualityLevels[GetCurrResourceQualityInd()];
    }
    
    public static int GetCurrResourceQualityInd()
    {
        return GetResourceQualityIndByQuality(QualitySettings.GetQualityLevel());
    }
    
    #region Static members

    /// <summary>
    /// Maps graphics levels 0 to 3 to indexes into qualityLevels; level 2 gives index 1, which is
    /// QualityLevel2. Any other level throws on lookup.
    /// </summary>
    private static Dictionary<int, int> ResourceQualityByGraphicsQuality = new Dictionary<int, int>()
        {
            { 0, 0 }, { 1, 1 }, { 2, 1 }, { 3, 1 }
        };
    
    private static bool _inited;    

    public static void OnLoginLoaded()
    {
        Debug.Log("SystemInfo.systemMemorySize = " + SystemInfo.systemMemorySize.ToString());

		// systemMemorySize is in megabytes, so anything below 1500 MB counts as low; mobile
		// emulation forces the flag on.
		LowOnMemory = SystemInfo.systemMemorySize < 1500;
		
        if (AppGlobalVariables.EmulateMobile)
        {           
            LowOnMemory = true;
        }
    }

    public static bool LowOnMemory { get; private set; }

    public static int GetGraphicsQualityLevelsCountForDevice()
    {
        return 4;
    }

    public static int GetResourceQualityIndByQuality(int graphicsQuality)
    {
        // An override other than -1 is returned directly as the index, bypassing the map.
        if (AppGlobalVariables.OverridenQualityLevel != -1)
        {
            return AppGlobalVariables.OverridenQualityLevel;
        }
        
        return ResourceQualityByGraphicsQuality[graphicsQuality];
    }
    
    public static Observable QualityLevelObservable { get; private set; }

    public static void Init()
    {
        if (_inited)
            return;

        _inited = true;

        QualityLevelObservable = new Observable();

        Scene.OnSceneLoad += OnSceneLoaded;

        Application.runInBackground = true;
        SetRefreshRate();
    }

    private static void SetRefreshRate()
    {
        Application.targetFrameRate = 60;
    }

    public static void OnSceneLoaded(string sceneName)
    {
        UpdateQuality();
    }

    public static void UpdateQuality()
    {
        // Null until Init runs.
        if (QualityLevelObservable != null)
        {
            QualityLevelObservable.NotifyObservers();
        }

        if (MainCamera.EffectCamera != null)
        {
            MainCamera.EffectCamera.enabled = SettingsController.GetSetting(SettingsController.SettingsEnum.AdvancedEffects);
        }
    }

    #endregion
}
