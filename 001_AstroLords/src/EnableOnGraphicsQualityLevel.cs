/*
 * Enables the listed behaviours and activates the listed objects only when the graphics quality
 * level, the advanced effects setting and the current scene all meet the configured requirements;
 * otherwise it disables them. It observes the quality observable while enabled and re-evaluates on
 * each notification and on enable.
 */
using System.Collections.Generic;
using AstroLords.Observers;
using UnityEngine;

public class EnableOnGraphicsQualityLevel : MonoBehaviour, IObserver
{
    [SerializeField] int _requiredQualityLevel;
    [SerializeField] bool _exactQualityLevel;
    [SerializeField] bool _requiresAdvancedEffectsEnabled;
    [SerializeField] List<string> _requiredScenes;
    [SerializeField] List<MonoBehaviour> _behavioursToEnable;    
    [SerializeField] List<GameObject> _gameObjectsToEnable;

    void OnEnable()
    {
        QualityResourcesController.QualityLevelObservable.AddObserver(this);
        UpdateData(null);
    }

    void OnDisable()
    {
        QualityResourcesController.QualityLevelObservable.RemoveObserver(this);
    }

    public void UpdateData(IObservable data)
    {
        bool enable = true;

        // With _exactQualityLevel set, the level must equal the requirement. Otherwise the
        // requirement is a minimum, so a requirement of 2 passes at levels 2 and 3 and fails at 1.
        if (_exactQualityLevel)
        {
            if (QualitySettings.GetQualityLevel() != _requiredQualityLevel)
            {
                enable = false;
            }
        }
        else if (QualitySettings.GetQualityLevel() < _requiredQualityLevel)
        {
            enable = false;
        }

        if (_requiresAdvancedEffectsEnabled && !SettingsController.GetSetting(SettingsController.SettingsEnum.AdvancedEffects))
        {
            enable = false;
        }
        else if (_requiredScenes != null && !_requiredScenes.Contains(Scene.CurrentScene))
        {
            // A null scene list allows every scene; an empty list allows none.
            enable = false;
        }

        if (_behavioursToEnable != null)
        {
            foreach (MonoBehaviour monoBehaviour in _behavioursToEnable)
            {
                monoBehaviour.enabled = enable;
            }
        }

        if (_gameObjectsToEnable != null)
        {
            foreach (GameObject go in _gameObjectsToEnable)
            {
                go.SetActive(enable);
            }
        }
    }
}
