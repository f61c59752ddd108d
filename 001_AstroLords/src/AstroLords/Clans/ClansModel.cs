/*
 * Keeps the client's clan state in one instance: clans known to the client, incoming invites as
 * clan names and outgoing invites as player names. UpdateClans creates the instance from the first
 * snapshot and merges later ones into it. CurrClan is not stored; it is looked up each time by the
 * current player's ClanName, so it follows PlayerModel.
 */
using System;
using System.Collections.Generic;
using AstroLords.Observers;
using AstroLords.Player;

namespace AstroLords.Clans {    
    public class ClansModel : Observable {
        public static ClansModel Instance { get; private set; }
        /// <summary>
        /// Returns null when the player's clan name matches no known clan, including when the
        /// player has no clan.
        /// </summary>
        public ClanModel CurrClan { get { return GetClan(PlayerModel.CurrPlayer.ClanName); } }
        private List<string> _invitesIncoming;
        public ReadonlyList<string> InvitesIncoming { get; private set; }
        private List<string> _invitesOutcoming;
        public ReadonlyList<string> InvitesOutcoming { get; private set; }
        
        /// <summary>
        /// Instance stays null until the first snapshot, so any reads of Instance before login see
        /// nothing.
        /// </summary>
        public static void UpdateClans(ClanModel currClan, List<string> invitesIncoming, List<string> invitesOutcoming) {
            if (Instance == null) {
                Instance = new ClansModel(currClan, invitesIncoming, invitesOutcoming);
            } else {
                Instance.UpdateFrom(currClan, invitesIncoming, invitesOutcoming);
            }
        }
        
        private ClansModel(ClanModel currClan, List<string> invitesIncoming, List<string> invitesOutcoming) {
            if (invitesIncoming != null) {
                _invitesIncoming = invitesIncoming;
            }
            if (invitesOutcoming != null) {
                _invitesOutcoming = invitesOutcoming;
            }
            _knownClans = new List<ClanModel>();
            if (currClan != null) {
                _knownClans.Add(currClan);
            }
            UpdateReadonlyLists();
        }

        /// <summary>
        /// The read-only wrappers are rebuilt whenever the backing lists are swapped, because each
        /// wrapper is built around one particular list.
        /// </summary>
        private void UpdateReadonlyLists() {
            InvitesIncoming = new ReadonlyList<string>(_invitesIncoming);
            InvitesOutcoming = new ReadonlyList<string>(_invitesOutcoming);
            KnownClans = new ReadonlyList<ClanModel>(_knownClans);
        }

        /// <summary>
        /// Existing clans are merged by name through ClanModel.UpdateFrom so their observers stay
        /// attached; clans not yet known are added. The invite lists are replaced wholesale by the
        /// passed lists, which the model keeps from then on.
        /// </summary>
        public void UpdateFrom(ClanModel updatedModel, List<string> updatedInvitesIncoming, List<string> updatedInvitesOutcoming) {
            if (updatedModel != null) {
                ClanModel currModel = GetClan(updatedModel.Name);
                if (currModel == null) {
                    if (updatedModel != null) {
                        _knownClans.Add(updatedModel);
                    }
                } else if (updatedModel != null) {
                    currModel.UpdateFrom(updatedModel);
                }
            }
            _invitesIncoming = updatedInvitesIncoming;
            _invitesOutcoming = updatedInvitesOutcoming;
            UpdateReadonlyLists();
            NotifyObservers();
        }
        
        public void AddIncomingInvite(string clanName) {
            AppUtils.Assert(!string.IsNullOrEmpty(clanName), "Clan name cant be empty");
            // Duplicates are not checked, so the same clan can be listed twice.
            _invitesIncoming.Add(clanName);
            NotifyObservers();
        }
        
        public void AddOutcomingInvite(string playerName) {
            AppUtils.Assert(!string.IsNullOrEmpty(playerName), "PlayerName name cant be empty");
            _invitesOutcoming.Add(playerName);
            NotifyObservers();
        }

        public void WithdrawOutcomingInvite(string playerName) {
            // Withdrawing an invite that is not listed does nothing and sends no notification.
            if (!_invitesOutcoming.Contains(playerName)) {
                return;
            }
            _invitesOutcoming.Remove(playerName);
            NotifyObservers();
        }

        public void RejectInvite(string clanName) {
            // List.Remove drops only the first match.
            AppUtils.Assert(_invitesIncoming.Contains(clanName), "Invite should exist");
            _invitesIncoming.Remove(clanName);
            NotifyObservers();
        }

        public ReadonlyList<ClanModel> KnownClans { get; private set; }
        private List<ClanModel> _knownClans;
        public void AddKnownClan(ClanModel clan) {
            _knownClans.Add(clan);
            NotifyObservers();
        }
        /// <summary>
        /// Linear search by exact name; the first match wins.
        /// </summary>
        public ClanModel GetClan(string text) {
            foreach (var clan in _knownClans) {
                if (clan.Name == text) {
                    return clan;
                }
            }
            return null;
        }

        public void DismissOwnClan() {
            if (CurrClan == null) {
                return;
            }
            // The clan is removed before the player's clan name is cleared, because CurrClan
            // resolves through that name and could not find the clan afterwards.
            _knownClans.Remove(CurrClan);
            PlayerModel.CurrPlayer.UpdateClan(string.Empty);
            NotifyObservers();
        }
    }
}
