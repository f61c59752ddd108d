/*
 * Shows a clan popup with the clan name, leader, member and invite counts, and one grid that lists
 * member rows followed by outgoing-invite rows. The view observes both ClansModel and the
 * displayed ClanModel, and any notification from either reruns Init(_clan) to rebuild everything.
 * OnDisable removes both subscriptions. The leave and dismiss buttons depend on the current
 * player's role in the clan. The view also offers clan skill purchases, which run through a
 * spending confirmation and a server request, then refresh the view.
 */
using System;
using System.Collections.Generic;
using AstroLords.Observers;
using UnityEngine;
using AstroLords.Clans;
using AstroLords.Domain;
using AstroLords.Domain.Social;
using AstroLords.Player;

namespace AstroLords.Clans {
    public class ClanView : MonoBehaviour, IObserver{
        [SerializeField] private UILabel _name;
        [SerializeField] private AvatarView _leaderView;
        [SerializeField] private UILabel _membersCount;
        [SerializeField] private UILabel _invitesCount;
        [SerializeField] private ClanMemberView _memberViewPrefab;
        [SerializeField] private ClanInviteView _invitationViewPrefab;
        [SerializeField] private UIGrid _membersParent;
        [SerializeField] private GameObject _leaveClanButton;
        [SerializeField] private GameObject _dismissClanButton;

        /// <summary>
        /// Member rows and invite rows are kept in separate lists but share the parent
        /// _membersParent.
        /// </summary>
        private List<ClanMemberView> _memberViews = new List<ClanMemberView>();
        private List<ClanInviteView> _invitedPlayerViews = new List<ClanInviteView>();

        private ClanModel _clan;
        /// <summary>
        /// Records the ClansModel subscription, because Init runs again on every notification and
        /// must not subscribe twice.
        /// </summary>
        private bool _observingClansModel;
        
        [SerializeField] private WaitingArrowWithBlackout _buyAdditionalMembersBlackout;
        [SerializeField] private WaitingArrowWithBlackout _buyAdditionalInvitesBlackout;

        void IObserver.UpdateData(IObservable data) {
            // A full rebuild from the current clan runs no matter which model sent the
            // notification.
            Init(_clan);
        }

        public static void Show(ClanModel clan) {
            var popup = PopUpController.Instance.showPopUp("Clan/ClanPopup").GetComponent<ClanView>();
            popup.Init(clan);
        }

        /// <summary>
        /// An empty or null name does nothing and leaves the previous clan on screen.
        /// </summary>
        public void Init(string clanName) {
            if (string.IsNullOrEmpty(clanName)) {
                return;
            }
            var clan = ClansModel.Instance.GetClan(clanName);
            if (clan == null) {
                // An unknown name gets an empty model with no members and no skills. It is
                // registered with ClansModel before being displayed.
                clan = new ClanModel(clanName, new List<ClanMemberModel>(), new Dictionary<string, int>());
                ClansModel.Instance.AddKnownClan(clan);
            }
            Init(clan);
        }

        public void Init(ClanModel clan) {
            if (!_observingClansModel) {
                _observingClansModel = true;
                ClansModel.Instance.AddObserver(this);
            }
            // The old clan is unsubscribed before the swap. When the same clan is shown again, it
            // is removed here and added back below.
            if (_clan != null) {
                _clan.RemoveObserver(this);
            }
            if (_memberViewPrefab != null) {
                _memberViewPrefab.gameObject.SetActive(false);
            }
            if (_invitationViewPrefab != null) {
                _invitationViewPrefab.gameObject.SetActive(false);
            }
            _clan = clan;
            if (_clan != null) {
                _clan.AddObserver(this);
            }
            if (_clan != null) {
                _name.text = clan.Name;
                if (_leaderView != null) {
                    _leaderView.SetUser(clan.LeaderName);
                }
                if (_membersCount != null) {
                    // Shows members over capacity, for example 12 members and capacity 20 give
                    // "12/20".
                    _membersCount.text = string.Format("{0}/{1}", clan.Members.Count, clan.MembersCapacity);
                }
                if (_invitesCount != null) {
                    // The numerator counts the player's outgoing invites from ClansModel, and the
                    // denominator is this clan's MaxInvites.
                    _invitesCount.text = string.Format("{0}/{1}", ClansModel.Instance.InvitesOutcoming.Count, clan.MaxInvites);
                }
                if (_membersParent != null) {
                    _memberViews.AdjustViewsCount(_membersParent.gameObject, _memberViewPrefab, clan.Members.Count);
                    for (int i = 0; i < _clan.Members.Count; i++) {
                        // Members are numbered from 1, which also makes the first row use the odd
                        // background.
                        _memberViews[i].Show(_clan.Members.GetValue(i), i+1);
                    }
                    
                    // Invite rows are created in the same grid as member rows, so both lists are
                    // laid out together.
                    _invitedPlayerViews.AdjustViewsCount(_membersParent.gameObject, _invitationViewPrefab, ClansModel.Instance.InvitesOutcoming.Count, true, clan.Members.Count);
                    for (int i = 0; i < ClansModel.Instance.InvitesOutcoming.Count; i++) {
                        // Numbering continues after the members so the stripes keep alternating.
                        // With 5 members, the first invite gets index 0 + 1 + 5 = 6.
                        _invitedPlayerViews[i].Show(ClansModel.Instance.InvitesOutcoming[i], i + 1 + _clan.Members.Count);
                    }

                    // Tells the NGUI grid to lay out its children again, because rows may have
                    // been added or removed.
                    _membersParent.repositionNow = true;
                }
                // When the current player is not in this clan, GetMember gives null.
                var currMember = _clan.GetMember(PlayerModel.CurrPlayerName);
                if (_leaveClanButton != null) {
                    // Both buttons stay hidden when the current player is not a member of this clan.
                    _leaveClanButton.SetActive(currMember != null && currMember.Role != ClanConfig.Instance.LeaderRole);
                }
                if (_dismissClanButton != null) {
                    // Only the leader sees the dismiss button, and any other member sees the leave
                    // button instead.
                    _dismissClanButton.SetActive(currMember != null && currMember.Role == (ClanConfig.Instance.LeaderRole));
                }
            } else {
                // With a null clan only the name is cleared; the counts, rows and buttons keep
                // their previous state.
                _name.text = string.Empty;
            }
        }

        private void OnDisable() {
            if (_clan != null) {
                _clan.RemoveObserver(this);
            }
            if (_observingClansModel) {
                _observingClansModel = false;
                ClansModel.Instance.RemoveObserver(this);
            }
        }

        public void OnClosePressed() {
            PopUpController.Instance.closePopup();
        }

        public void OnInvitePressed() {
            InviteWindow.ShowInviteToClan();
        }

        public void OnLeavePressed() {
            ConfirmationPopup.Show(OnLeaveConfirmed, AstroLordsLocalization.getValue("CLAN_LEAVE_CONFIRMATION"));
        }

        private void OnLeaveConfirmed(bool confirmed) {
            if (!confirmed) {
                return;
            }
            ClanController.SendLeave(OnLeaveResponse);
        }

        private void OnLeaveResponse(bool success) {
            if (success) {
                // After leaving, every popup is closed, because the clan screens behind this one
                // no longer apply.
                PopUpController.Instance.closeAllPopups();
                PopUpController.Instance.showAlertWithMessageKey("CLAN_LEFT");
            }
        }

        public void OnDismissClanPressed() {
            ConfirmationPopup.Show((confirmed) => {
                if (!confirmed) {
                    return;
                }
                // The popup closes as soon as the player confirms, and no callback is passed for
                // the dismiss request.
                PopUpController.Instance.closePopup();
                ClanController.SendDismissClan(null);
            }, AstroLordsLocalization.getValue("CLAN_DISMISS_CONFIRMATION"));
        }

        public void OnEnlargeClanClick() {
            OnBuySkillClick("additionalMembers", _buyAdditionalMembersBlackout);
        }

        public void OnMoreInvitesClick() {
            OnBuySkillClick("additionalInvites", _buyAdditionalInvitesBlackout);
        }

        /// <summary>
        /// The skill level is read from ClansModel.Instance.CurrClan, not from the displayed _clan.
        /// The current level is also the index of the next level's price. For example, level 2 of 3
        /// buys Levels[2], and level 3 of 3 shows the max-level alert.
        /// </summary>
        public void OnBuySkillClick(string skillName, WaitingArrowWithBlackout blackout) {
            var currentSkillLevel = ClansModel.Instance.CurrClan.GetSkillLevel(skillName);   
            var maxSkillLevel = ClanSkillsConfig.Instance.GetSkillConfig(skillName).Levels.Count;
            if (currentSkillLevel >= maxSkillLevel) {
                PopUpController.Instance.showAlertWithMessageKey(ClanSkillsConfig.GetLocalizedMaxLevelAlert(skillName));
                return;
            }
            EntityContainer price = ClanSkillsConfig.Instance.GetSkillConfig(skillName).Levels[currentSkillLevel].Price;
            // The lambda captures the skill name and the matching blackout so the confirmation
            // knows which purchase to finish.
            SpendingConfirmationPopup.Show((confirmed) => { OnBuySkillConfirmed(confirmed, skillName, blackout); }, AstroLordsLocalization.getValue("BUY_SKILL_CONFIRMATION"), price);
        }

        private void OnBuySkillConfirmed(bool confirmed, string skillName, WaitingArrowWithBlackout blackout) {
            if (!confirmed) {
                return;
            }
            // The blackout passed in covers only the button for the skill being bought.
            blackout.ShowWaiting();
            ClanController.SendBuySkill(skillName, (success => {
                blackout.Hide();
                if (success) {
                    // A rebuild after a successful purchase updates the capacity and invite limits
                    // shown in the counts.
                    Init(_clan);
                }
            }));

        }
    }
}
