/*
 * Shows a self-repair pop-up and starts the repair request from it. Show picks the loading variant
 * on the login and loading scenes, and Init shows a suggestion text when a failed server response
 * opened the window and an on-request text otherwise. With an error response, both the opening of
 * the window and the repair result are reported to developers; without one, the repair result is
 * not reported.
 */
using Astrolords.Datatypes;
using UnityEngine;
using Zalderex.GameServices;

public class SelfRepairView : MonoBehaviour {
    private CommandData _responseWithErrorData;
    [SerializeField] private UILabel _repairSuggestText;
    [SerializeField] private UILabel _repairOnRequestText;

    public static void Show (CommandData responseWithErrorData, CommandData requestData) {
        string popupPath = Scene.CurrentSceneName == "login" || Scene.CurrentSceneName == "loading" ? "General/SelfRepairPopupLoading" : "General/SelfRepairPopup";
        var selfRepairView = PopUpController.Instance.showPopUp(popupPath).GetComponent<SelfRepairView>();
        selfRepairView.Init(responseWithErrorData);
        if (responseWithErrorData != null) {
            string problemMessage = "Showing SelfRepairView window";
            string additionalInfo = ServerErrorMessagePopup.GetMessageToDevelopers(responseWithErrorData, requestData);
            ProblemLoggerController.SendToDevelopers(problemMessage, additionalInfo);
        }
    }

    public void OnClosePressed() {
        PopUpController.Instance.closePopup();
    }

    public void OnRepairPressed() {
        PopUpController.Instance.closePopup();
        PopUpController.Instance.closePopup();
        SelfRepairingController.Perform(OnRepairResponse);
    }

    private void Init (CommandData responseWithErrorData) {
        _responseWithErrorData = responseWithErrorData;
        // Exactly one of the two texts is visible, chosen by whether an error response was given.
        _repairSuggestText.gameObject.SetActive(_responseWithErrorData != null);
        _repairOnRequestText.gameObject.SetActive(_responseWithErrorData == null);
    }

    private void OnRepairResponse(CommandData responseData, CommandData requestData) {
        if (_responseWithErrorData == null) {
            return;
        }
        // The report always carries the success flag, and the server's error string is appended
        // only on failure, e.g. "Self-repairing action SUCCESS=False, ERROR=...".
        bool success = responseData.GetBool("success");
        string problemMessage = string.Format("Self-repairing action SUCCESS={0}", success);
        if (!success) {
            problemMessage += ", ERROR="+responseData.GetString("error");
        }
        string additionalInfo = ServerErrorMessagePopup.GetMessageToDevelopers(_responseWithErrorData, requestData);
        // The developer info combines the stored error response and the repair request with the
        // full repair response as JSON.
        additionalInfo += "\n  Repair response command answer = " + responseData.ToJson();
        ProblemLoggerController.SendToDevelopers(problemMessage, additionalInfo);
    }
}
