/*
 * Builds the lobby player list by watching ArenaModel.PlayersListObservable from OnEnable until
 * OnDisable, and redrawing on every notification. UpdateView orders the players into shownPlayers
 * and fills pooled BattleLobbyPlayerView rows. It then pads the table with invite slots, or with
 * searching slots while opponents are being searched for. A separate view for the local player is
 * instantiated once under its own parent and refreshed on each redraw. Finally the UITable is
 * asked to reposition.
 */
using AstroLords.Domain;
using AstroLords.Observers;
using Arena;
using System;
using System.Collections.Generic;
using UnityEngine;
using Assets.Scripts.Common;
using DG.Tweening;

public class BattleLobbyPlayersView : MonoBehaviour, IObserver
{
    #region Variables

    [SerializeField]
    BattleLobbyPlayerView _playerItemPrefab;
    [SerializeField]
    GameObject _inviteItemPrefab;
    [SerializeField]
    GameObject _searchingItemPrefab;
    /// <summary>
    /// Upper bound on players plus invite slots. It is further limited by the battle preset's team
    /// sizes.
    /// </summary>
    [SerializeField]
    int _invitesCap;
    /// <summary>
    /// Minimum number of invite slots, shown even when the list is full.
    /// </summary>
    [SerializeField]
    int _minInvitesCount;
    /// <summary>
    /// Total number of rows, players plus searching slots, while searching for opponents.
    /// </summary>
    [SerializeField]
    int _searchingCap;
    [SerializeField]
    UITable _table;

    [SerializeField]
    Transform _currPlayerViewParent;
    [SerializeField]
    BattleLobbyPlayerView _currPlayerViewPrefab;
    BattleLobbyPlayerView _currPlayerView;

    [SerializeField]
    List<BattleLobbyPlayerView> _playerItems;
    [SerializeField]
    List<GameObject> _inviteItems;
    [SerializeField]
    List<GameObject> _searchingItems;

    [SerializeField]
    bool _reversePlayersList;
    /// <summary>
    /// When set, each redraw ends with AppUtils.StartFixingNGUIAnchors on this transform.
    /// </summary>
    [SerializeField]
    bool _nguiHackFix;

    /// <summary>
    /// Reused buffer holding the ordered players for the current redraw. It is cleared at the start
    /// of each ordering pass.
    /// </summary>
    List<BattleLobbyPlayerModel> shownPlayers = new List<BattleLobbyPlayerModel>();

    #endregion

    #region Methods

    /// <summary>
    /// The notification payload is ignored. The whole list is rebuilt from ArenaModel.
    /// </summary>
    void IObserver.UpdateData(IObservable data)
    {
        UpdateView();
    }

    void OnEnable()
    {
        ArenaModel.PlayersListObservable.AddObserver(this);

        // The template objects are deactivated so they stay hidden. Rows created from them are
        // activated explicitly during the redraw.
        if (_playerItemPrefab != null)
        {
            _playerItemPrefab.gameObject.SetActive(false);
        }
        if (_inviteItemPrefab != null)
        {
            _inviteItemPrefab.SetActive(false);
        }
        if (_searchingItemPrefab != null)
        {
            _searchingItemPrefab.SetActive(false);
        }

        UpdateView();
    }

    void OnDisable()
    {
        ArenaModel.PlayersListObservable.RemoveObserver(this);
    }

    /// <summary>
    /// When true, only the local player is listed and every other player is skipped in each
    /// ordering pass.
    /// </summary>
    private bool PlayersHidden
    {
        get
        {
            return 
                ArenaModel.JoinedBattle != null && 
                ConfigGeneralVisualization.Instance.PlayersHiddenInLobby(ArenaModel.JoinedBattle.Type);
        }
    }

    public void UpdateView()
    {
        // Nothing is redrawn while rejoining or when there is no joined battle. The existing rows
        // stay as they are.
        if (ArenaController.RejoiningBattle)
        {
            return;
        }

        if (ArenaModel.JoinedBattle == null)
        {
            return;
        }

        if (!ArenaModel.JoinedBattlePlayersReceived)
        {
            // Every pooled row is hidden until the players arrive. The rest of the method still
            // runs and re-activates as many rows as it needs.
            foreach (var item in _playerItems)
            {
                item.gameObject.SetActive(false);
            }
            foreach (var item in _inviteItems)
            {
                item.SetActive(false);
            }
            foreach (var item in _searchingItems)
            {
                item.SetActive(false);
            }
        }

        if (_currPlayerViewParent != null)
        {
            // The local player's view is created lazily on first use. Its local transform is reset
            // so it sits exactly on its parent.
            if (_currPlayerView == null)
            {
                _currPlayerView = (Instantiate(_currPlayerViewPrefab.gameObject) as GameObject).GetComponent<BattleLobbyPlayerView>();
                _currPlayerView.transform.parent = _currPlayerViewParent;
                _currPlayerView.transform.localScale = Vector3.one;
                _currPlayerView.transform.localPosition = Vector3.zero;
                _currPlayerView.transform.localRotation = Quaternion.identity;
                _currPlayerView.gameObject.SetActive(true);
            }
            _currPlayerView.UpdateView(ArenaModel.GetCurrPlayerInLobby());
        }


        shownPlayers.Clear();

        if (ArenaModel.JoinedBattle == null 
            || ArenaModel.JoinedBattle.Type == BattleType.Duel)
        {
            if (ArenaModel.Players != null)
            {
                foreach (var player in ArenaModel.Players)
                {
                    if (PlayersHidden && !player.IsCurrent)
                    {
                        continue;
                    }
                    shownPlayers.Add(player);
                }

                // In a duel with two listed players, the owner is moved to the second slot.
                if (shownPlayers.Count == 2 && shownPlayers[0].IsOwner)
                {
                    var firstPlayer = shownPlayers[0];
                    shownPlayers[0] = shownPlayers[1];
                    shownPlayers[1] = firstPlayer;
                }
            }
        }
        else
        {
            if (ArenaModel.Players != null)
            {
                // Non-duel ordering takes four passes over the same players: alive in battle, then
                // ready and waiting, then not ready and alive, then destroyed. The Contains checks
                // keep a player matched by an earlier pass from appearing twice.
                foreach (var player in ArenaModel.Players)
                {
                    if (shownPlayers.Contains(player))
                    {
                        continue;
                    }
                    if (PlayersHidden && !player.IsCurrent)
                    {
                        continue;
                    }
                    if (player.InBattle && !player.Destroyed)
                    {
                        shownPlayers.Add(player);
                    }
                }
                foreach (var player in ArenaModel.Players)
                {
                    if (shownPlayers.Contains(player))
                    {
                        continue;
                    }
                    if (PlayersHidden && !player.IsCurrent)
                    {
                        continue;
                    }
                    if (player.IsReady && !player.InBattle && !player.Destroyed)
                    {
                        shownPlayers.Add(player);
                    }
                }
                foreach (var player in ArenaModel.Players)
                {
                    if (shownPlayers.Contains(player))
                    {
                        continue;
                    }
                    if (PlayersHidden && !player.IsCurrent)
                    {
                        continue;
                    }
                    if (!player.IsReady && !player.Destroyed)
                    {
                        shownPlayers.Add(player);
                    }
                }
                foreach (var player in ArenaModel.Players)
                {
                    if (shownPlayers.Contains(player))
                    {
                        continue;
                    }
                    if (PlayersHidden && !player.IsCurrent)
                    {
                        continue;
                    }
                    if (player.Destroyed)
                    {
                        shownPlayers.Add(player);
                    }
                }
            }
        }

        // The loop below indexes _playerItems up to shownPlayers.Count - 1, so this call must
        // leave at least that many rows.
        AppUtils.AdjustViewsCount(
            _playerItems, _table.gameObject, _playerItemPrefab, shownPlayers.Count, true,
            startInd: 0);
        for (int i = 0; i < shownPlayers.Count; i++)
        {
            // With _reversePlayersList set, row 0 shows the last ordered player. For example, with
            // 3 players, row 0 shows index 2.
            var playerIndex = _reversePlayersList ? shownPlayers.Count - i - 1 : i;
            _playerItems[i].gameObject.SetActive(true);
            _playerItems[i].UpdateView(shownPlayers[playerIndex]);
        }

        int neededInviteItemsCount;
        int neededSearchingItemsCount;
        if (ArenaController.State != ArenaController.JoinedBattleState.SearchingOpponents)
        {
            int maxInviteItemsCount;
            // Without a preset, or with a preset lacking TeamForming, invites are bounded only by
            // _invitesCap. Otherwise the bound is the sum of all team sizes.
            if (String.IsNullOrEmpty(ArenaModel.JoinedBattle.BattlePresetType))
            {
                maxInviteItemsCount = int.MaxValue;
            }
            else
            {
                var battlePreset = BattlePresetsConfig.BattlePresetConfigsDictionary[ArenaModel.JoinedBattle.BattlePresetType];
                if (battlePreset != null && battlePreset.TeamForming != null)
                {
                    maxInviteItemsCount = 0;
                    foreach (var teamCount in battlePreset.TeamForming.TeamCoundDictionary.Values)
                    {
                        maxInviteItemsCount += teamCount;
                    }
                }
                else
                {
                    maxInviteItemsCount = int.MaxValue;
                }
            }
            var cappedMaxInvites = Mathf.Min(_invitesCap, maxInviteItemsCount);

            // For example, teams of 3 and 3 give 6. With _invitesCap 8 that stays 6, and with 4
            // players shown 2 remain. _minInvitesCount then raises the result if it is higher.
            neededInviteItemsCount = Mathf.Max(_minInvitesCount, cappedMaxInvites - shownPlayers.Count);
            neededSearchingItemsCount = 0;
        }
        else
        {
            neededInviteItemsCount = 0;
            // This can be zero or negative when the list is full. Every searching slot is then
            // hidden.
            neededSearchingItemsCount = _searchingCap - shownPlayers.Count;
        }

        // The loop runs to the larger of the needed and existing counts. Slots beyond the needed
        // count are deactivated, and missing slots are created under the table.
        for (int i = 0; i < Mathf.Max(neededInviteItemsCount, _inviteItems.Count); i++)
        {
            if (i >= neededInviteItemsCount)
            {
                _inviteItems[i].SetActive(false);
                continue;
            }

            if (i >= _inviteItems.Count)
            {
                if (_table != null)
                {
                    var item = NGUITools.AddChild(_table.gameObject, _inviteItemPrefab, true);
                    // A two-digit index is appended to the name, for example slot 5 gets "05".
                    item.name += string.Format("{0:00}", i);
                    _inviteItems.Add(item);
                }
            }
            // This guards the case where no slot could be created because _table is unassigned.
            if (i < _inviteItems.Count)
            {
                _inviteItems[i].SetActive(true);
            }
        }

        for (int i = 0; i < Mathf.Max(neededSearchingItemsCount, _searchingItems.Count); i++)
        {
            if (i >= neededSearchingItemsCount)
            {
                _searchingItems[i].SetActive(false);
                continue;
            }

            if (i >= _searchingItems.Count)
            {
                var item = NGUITools.AddChild(_table.gameObject, _searchingItemPrefab, true);
                _searchingItems.Add(item);
            }
            _searchingItems[i].SetActive(true);
        }

        if (_table != null)
        {
            // Asks the UITable to lay out its children again after rows were toggled or added.
            _table.repositionNow = true;
        }

        if (_nguiHackFix)
        {
            AppUtils.StartFixingNGUIAnchors(transform);
        }
    }

    #endregion
}
