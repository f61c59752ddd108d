/*
 * Asks whether to raise or lower the graphics quality by one level, and on close stores the "don't
 * show again" checkbox in the ShowChangeQualityBecauseOfFPS setting. Shown is true while the popup
 * is enabled.
 */
using UnityEngine;

public class QualityConfirmationPopup : MonoBehaviour
{
    public static bool Shown { get; private set; }
    [SerializeField]
    private CheckboxWith3States _dontShowMore = null;
    [SerializeField]
    private UILabel _confirmationText = null;

    private bool _higher;

    public static void Show(bool higher)
    {
        QualityConfirmationPopup popup = PopUpController.Instance.showPopUp("General/QualityConfirmPopup").GetComponent<QualityConfirmationPopup>();
        popup.transform.localScale = Vector3.one;
        popup._higher = higher;
        popup._confirmationText.text = 
            higher ?
            AstroLordsLocalization.getValue("HIGH_FPS_HIGHER_QUALITY") :
            AstroLordsLocalization.getValue("LOW_FPS_LOWER_QUALITY");

        // The checkbox starts unchecked each time the popup is shown.
        popup._dontShowMore.SetState(CheckboxWith3States.States.Unchecked);
    }
	
    private void OnEnable()
    {
        Shown = true;
    }

    private void OnDisable()
    {
        Shown = false;

        // Unchecked means keep showing this prompt; the setting is written only when its value
        // changes.
        bool newSetting = _dontShowMore.State == CheckboxWith3States.States.Unchecked;
        if (newSetting != SettingsController.GetSetting(SettingsController.SettingsEnum.ShowChangeQualityBecauseOfFPS))
        {
            SettingsController.SetSetting(SettingsController.SettingsEnum.ShowChangeQualityBecauseOfFPS, newSetting);
        }
    }

    public void Hide()
    {
        Cancel();
    }

    public void OnOkPressed()
    {
        PopUpController.Instance.closePopup();
        if (_higher)
        {
            // The step is relative to the current QualitySettings level: up if shown with higher,
            // down otherwise.
            SettingsController.SetQuality(QualitySettings.GetQualityLevel() + 1);
        }
        else
        {
            SettingsController.SetQuality(QualitySettings.GetQualityLevel() - 1);
        }
    }

    public void OnCancelPressed()
    {
        Cancel();
    }

    private void Cancel()
    {
        PopUpController.Instance.closePopup();
    }
}
