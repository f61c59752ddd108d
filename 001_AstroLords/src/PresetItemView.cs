/*
 * Shows one preset slot, with either the saved name or empty-slot content. Loading blocks the UI
 * and mutes alerts until PresetsManager reports back. Saving asks for a name first.
 */
using UnityEngine;

public class PresetItemView : MonoBehaviour
{
    [SerializeField]
    private UILabel _nameLabel;

    [SerializeField]
    private GameObject _existsPresetContent;

    [SerializeField]
    private GameObject _notExistsPresetContent;
    
    [SerializeField]
    private WaitingArrowWithBlackout _block;

    private PresetModel _model;

    public void Init(PresetModel model)
    {
        _model = model;
        UpdateView();
    }

    private void UpdateView()
    {
        if (_model.Exists)
        {
            _nameLabel.text = _model.Name;
        }
        _existsPresetContent.SetActive(_model.Exists);
        _notExistsPresetContent.SetActive(!_model.Exists);
    }

    public void LoadPreset()
    {
        // The blocker, the waiting popup and the muted alerts are all undone in OnLoadComplete,
        // whatever the outcome.
        _block.ShowWaiting();
        WaitingTimerPopup.Show();
        AlertsManager.SetEnabled(false);
        PresetsManager.ApplyPreset(_model.CaptainId, _model.Index, OnLoadComplete);
    }

    private void OnLoadComplete(bool success)
    {
        _block.Hide();
        WaitingTimerPopup.Hide();
        AlertsManager.SetEnabled(true);
        if (!success)
        {
            PopUpController.Instance.showAlertWithMessageKey("PRESET_LOADING_FAILED");
        }
    }

    public void SavePreset()
    {
        // The input popup is prefilled with the slot's current name, which is null for an empty
        // slot.
        InputStringPopup.Show(SavePreset, AstroLordsLocalization.getValue("INPUT_PRESET_NAME_PROPOSITION"), _model.Name);
    }

    private void SavePreset(string name)
    {
        // A null or empty name makes no save call, so the slot stays as it was.
        if (name.IsNullOrEmpty())
        {
            return;
        }
        PresetsManager.SavePreset(_model.CaptainId, _model.Index, name);
    }
}
