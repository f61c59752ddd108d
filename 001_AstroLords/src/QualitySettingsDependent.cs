/*
 * Keeps this GameObject active only while the quality level is at least minQualityLevel, and
 * rechecks on every quality change.
 */
using Assets.Scripts.AstroLords.Config;
using UnityEngine;

public class QualitySettingsDependent : MonoBehaviour
{

    public int minQualityLevel = 1;
    
    void Awake()
    {
        Init();
        // SetActive(false) does not trigger OnDestroy, so this subscription stays and a later
        // quality change can reactivate the object.
        SettingsController.OnQualityLevelChanged += Init;
    }

    void OnDestroy()
    {
        SettingsController.OnQualityLevelChanged -= Init;
    }

    private void Init()
    {
      int qualityLevel = QualitySettings.GetQualityLevel();
      if(qualityLevel < minQualityLevel)
      {
          gameObject.SetActive(false);
      }
      else
      {
          gameObject.SetActive(true);
      }
    }
}
