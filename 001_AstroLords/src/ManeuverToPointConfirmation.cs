/*
 * Shows a confirmation popup for a maneuver with a localized question and its end time, and runs
 * the supplied callback only when the player confirms.
 */
using System;
using Assets.Scripts.Common.Library;
using Assets.Scripts.AstroLords.Config;
using UnityEngine;

public class ManeuverToPointConfirmation : MonoBehaviour
{
    private Action _response;
    /// <summary>
    /// Static, so it is shared by every popup; it is set true after a confirmation and is not reset
    /// here.
    /// </summary>
    public static bool LastResponseStatus = false;

    [SerializeField] private UILabel _question;
    [SerializeField] private UILabel _maneuverTime;
    
	public static void Show(Action onResponse, long maneurDuration)
	{
		GameObject popupBackup = PopUpController.Instance.showPopUp("OortCloud/ManeuverToPointConfirmation");
		ManeuverToPointConfirmation baseObj = popupBackup.GetComponent<ManeuverToPointConfirmation>();
        baseObj._response = onResponse;
        baseObj._question.text = AstroLordsLocalization.getValue("MANEUVER_CONFIRMATION_QUESTION");
        // Adds the duration to the current server tick, so the label shows when the maneuver would
        // end; a tick of 1000 plus 300 gives 1300.
        baseObj._maneuverTime.text = AppUtils.dateByTimestamp(maneurDuration + AppGlobalVariables.ServerTick).ToString();
    }

    /// <summary>
    /// Hide and cancel both close the popup without calling back.
    /// </summary>
    public void Hide()
    {
        Cancel();
    }

    public void OnOkPressed()
    {
        // Closes the popup before running the callback, so the callback runs after the popup is
        // gone.
        PopUpController.Instance.closePopup();

        if (_response != null)
            _response();

        LastResponseStatus = true;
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
