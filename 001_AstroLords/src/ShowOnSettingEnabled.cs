/*
 * Shows or hides _parent to match one boolean setting. It re-checks on enable and whenever
 * SettingsController reports that setting or None, the bulk-change signal.
 */
using UnityEngine;

public class ShowOnSettingEnabled : MonoBehaviour
{
    [SerializeField]
    private GameObject _parent;

    [SerializeField]
    private SettingsController.SettingsEnum _setting;

    private void OnEnable()
    {
        SettingsController.OnSettingChanged += OnSettingChanged;
        UpdateView();
    }

    private void OnDisable()
    {
        SettingsController.OnSettingChanged -= OnSettingChanged;
    }

    private void OnSettingChanged(SettingsController.SettingsEnum setting)
    {
        if (setting == this._setting || setting == SettingsController.SettingsEnum.None)
        {
            UpdateView();
        }
    }

    private void UpdateView()
    {
        _parent.SetActive(SettingsController.GetSetting(_setting));
    }
}
