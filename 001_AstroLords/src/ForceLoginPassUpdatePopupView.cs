/*
 * Button handlers for a forced-update popup: apply sets a login and password through the shared
 * settings code and quits for the update only on success, while the link button opens the
 * configured link and quits at once.
 */
using UnityEngine;

public class ForceLoginPassUpdatePopupView : MonoBehaviour
{
    [SerializeField]
    UIInput _loginInput;
    [SerializeField]
    UIInput _passInput1;
    [SerializeField]
    UIInput _passInput2;
    [SerializeField]
    WaitingArrowWithBlackout _waiting;

    public void OnApplyPressed()
    {
        ChangePersonalInfoView.OnSetLoginPasswordPressed(_loginInput, _passInput1, _passInput2, _waiting, success =>
        {
            if (!success)
                return;
            ForceLoginPassUpdateController.QuitAndScheduleUpdate();
        });
    }

    public void OnLinkButtonPressed()
    {
        ForceLoginPassUpdateController.QuitAndScheduleUpdate();
    }
}
