/*
 * Shows one invitable player name with an invite button that is hidden when the player is already
 * invited. Pressing the button shows a waiting overlay and passes the name and a completion
 * callback to the owner's handler. The callback then hides both the overlay and the button,
 * whatever the result.
 */
using System;
using UnityEngine;
using AstroLords.UI.InternalMail;

public class InvintationContactItem : MonoBehaviour
{
    [SerializeField]
    private UILabel _name;
    [SerializeField]
    private WaitingArrowWithBlackout _waiting;
    [SerializeField]
    private GameObject _buttonParent;
    
    private string mName;

    private Action<string, Action<bool>> _onInvitePressed;

    public void Show(string name, bool alreadyInvited, Action<string, Action<bool>> onInvitePressed)
    {
        mName = name;
        _name.text = mName;
        _buttonParent.SetActive(!alreadyInvited);
        _onInvitePressed = onInvitePressed;
    }

    public void InviteClick()
    {
        _waiting.ShowWaiting();

        _onInvitePressed(mName, SendInviteUserInBattleResponce);
    }

    private void SendInviteUserInBattleResponce(bool success)
    {
        _waiting.Hide();
        _buttonParent.SetActive(false);
    }
}
