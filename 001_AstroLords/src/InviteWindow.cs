/*
 * Lists player names as invite rows and routes invite presses to a handler supplied at setup. Init
 * stores the last-battle-team flag, a check for existing invitations and the press handler. It
 * must run before ShowItems, which calls both. A contacts search shows the waiting overlay, and
 * OnPlayersSearchCompleted then hides it and shows the names as search results. The static entry
 * points open SearchView for a battle or clan invite instead.
 */
using System.Collections.Generic;
using AstroLords.Clans;
using AstroLords.UI;
using AstroLords.UI.InternalMail;
using Arena;
using Assets.Scripts.AstroLords.Net;
using System;
using UnityEngine;

public class InviteWindow : MonoBehaviour
{
    private Func<string, bool> _getInvitationExists;
    private Action<string, Action<bool>> _onInvitePressed;
    private bool _showLastBattleTeam;
    [SerializeField]
    private InvintationContactItem _invintationPrefab;
    [SerializeField]
    private UITable _table;
    [SerializeField]
    private SearchView _searchView;
    [SerializeField]
    private WaitingArrowWithBlackout _waitingItems;
    [SerializeField]
    private GameObject _contactsParent;
    [SerializeField]
    private GameObject _searchResultsParent;
    [SerializeField]
    private List<GameObject> _noItemsParents;

    private List<InvintationContactItem> _shownItems = new List<InvintationContactItem>();

    public static void ShowInviteToBattle()
    {
        SearchView.ShowSearch(
            AstroLordsLocalization.getValue("INVITE_TO_BATTLE_BUTTON"),
            (string selectedName) =>
            {
                // No completion callback is passed, so nothing here reacts to the invite result.
                ArenaController.Invite(
                    selectedName,
                    null
                );
            }
        );
    }

    public static void ShowInviteToClan()
    {
        SearchView.ShowSearch(
            AstroLordsLocalization.getValue("CLAN_INVITATIONS_POPUP_TITLE"),
            (string name) =>
            {
                ClanController.SendInvite(
                    name,
                    null
                );
            }
        );
    }

    private void Init(bool showLastBattleTeam, Func<string, bool> getInvitationExists, Action<string, Action<bool>> onInvitePressed)
    {
        _showLastBattleTeam = showLastBattleTeam;
        _getInvitationExists = getInvitationExists;
        _onInvitePressed = onInvitePressed;
        _waitingItems.ShowWaiting();

        // The prefab object is hidden, and rows are shown through _shownItems.
        _invintationPrefab.gameObject.SetActive(false);
    }

    private void ShowItems(List<string> names, bool contactsOrSearch)
    {
        _contactsParent.SetActive(contactsOrSearch);
        _searchResultsParent.SetActive(!contactsOrSearch);

        foreach (var noItemsParent in _noItemsParents)
        {
            // Every empty-state object is shown only when names is empty.
            noItemsParent.SetActive(names.Count == 0);
        }

        // The loop below indexes _shownItems up to names.Count, so it relies on this call leaving
        // at least that many rows.
        _shownItems.AdjustViewsCount(_table.gameObject, _invintationPrefab, names.Count);
        for (int index = 0; index < names.Count; index++)
        {
            _shownItems[index].Show(names[index], _getInvitationExists(names[index]), _onInvitePressed);
        }

        _table.Reposition();
        // Requires a UIDraggablePanel on the table's parent, and resets the scroll position after
        // the table is repositioned.
        _table.transform.parent.GetComponent<UIDraggablePanel>().ResetPosition();
    }

    public void OnClosePressed()
    {
        PopUpController.Instance.closePopup();
    }

    public void OnFindContactsClick()
    {
        _waitingItems.ShowWaiting();

        _searchView.FindContacts(OnPlayersSearchCompleted);
    }


    void OnPlayersSearchCompleted(List<string> contacts)
    {
        _waitingItems.Hide();

        // Copies the results into a new list before showing them as search results.
        List<string> allNames = new List<string>();
        foreach (var contact in contacts)
        {
            allNames.Add(contact);
        }

        ShowItems(allNames, false);
    }
}
