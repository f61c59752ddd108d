/*
 * Arena invite button that switches between allowed and not-allowed looks and lists outgoing
 * invitations. It redraws whenever the players list or outgoing invitations observables notify it.
 * All enabled instances share a static list, and each one shows only its own share of the invites.
 */
using Assets.Scripts.AstroLords.Observers;
using Assets.Scripts.Common.TutorialForElement;
using UnityEngine;
using System.Collections.Generic;
using AstroLords.UI.InternalMail;
using AstroLords.Domain;
using Assets.Scripts.AstroLords.Net;
using Arena;
using Assets.Scripts.Common;
using AstroLords.Observers;
using AstroLords.Player;

public class InviteButtonOnArena : MonoBehaviour, IObserver
{
    [SerializeField]
    private GameObject _inviteAllowed;
    [SerializeField]
    private GameObject _inviteNotAllowed;
    [SerializeField]
    private GameObject _invitesParent;
    [SerializeField]
    private UILabel _invitedPlayers;

    private static List<InviteButtonOnArena> _instances = new List<InviteButtonOnArena>();

    void IObserver.UpdateData(IObservable data)
    {
        UpdateView();
    }

    public void OnClick()
    {
        InviteWindow.ShowInviteToBattle();
    }

    void OnEnable()
    {
        _instances.Add(this);

        UpdateView();

        ArenaModel.PlayersListObservable.AddObserver(this);
        ArenaModel.OutcomingInvitationsObservable.AddObserver(this);
    }

    void UpdateView()
    {
        bool isInviteAllowed = ArenaController.InviteAllowed;
        if (_inviteAllowed != null)
        {
            _inviteAllowed.SetActive(isInviteAllowed);
        }
        if (_inviteNotAllowed != null)
        {
            _inviteNotAllowed.SetActive(!isInviteAllowed);
        }

        string invites = string.Empty;
        if (_invitesParent != null)
        {
            // Invites are dealt round-robin. With two enabled buttons and five invites, the first
            // shows invites 0, 2 and 4 and the second shows 1 and 3. Registration order in
            // _instances decides which button gets which invites.
            int index = _instances.IndexOf(this);
			
			for(int i = index; i < ArenaModel.OutcomingInvites.Count; i += _instances.Count)
            {
                invites += ArenaModel.OutcomingInvites[i] + "\n";
            }

            _invitesParent.SetActive(!string.IsNullOrEmpty(invites));
            _invitedPlayers.text = invites;
        }
    }

    void OnDisable()
    {
        ArenaModel.PlayersListObservable.RemoveObserver(this);
        ArenaModel.OutcomingInvitationsObservable.RemoveObserver(this);

        // Removing the button from the static list keeps the stride in UpdateView equal to the
        // number of enabled buttons.
        _instances.Remove(this);
    }
}
