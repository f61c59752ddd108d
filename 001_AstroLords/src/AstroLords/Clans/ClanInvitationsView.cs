/*
 * Lists the player's incoming clan invitations in a table and shows a badge with their count. The
 * component observes ClansModel only while it is enabled, and it rebuilds the view once on enable
 * before subscribing. Every notification from ClansModel triggers another full rebuild.
 */
using System;
using System.Collections.Generic;
using AstroLords.Clans;
using AstroLords.Observers;
using UnityEngine;

namespace AstroLords.Clans {
    public class ClanInvitationsView : MonoBehaviour, IObserver {
        [SerializeField] private ClanInvitationView _invitationPrefab;
        [SerializeField] private UITable            _table;
        [SerializeField] private GameObject         _invitationsExistParent;
        [SerializeField] private UILabel            _invitationsCount;

        /// <summary>
        /// Row views created from the prefab, indexed in the same order as InvitesIncoming.
        /// </summary>
        private List<ClanInvitationView> _invitationViews = new List<ClanInvitationView>();

        void IObserver.UpdateData(IObservable data) {
            UpdateView();
        }

        public static void Show() {
            var popup = PopUpController.Instance.showPopUp("Clan/ClanInvitationsPopup").GetComponent<ClanInvitationsView>();
        }

        public void OnClosePressed() {
            PopUpController.Instance.closePopup();
        }

        private void OnEnable() {
            UpdateView();
            // The view is refreshed first and then subscribed, so it is already current even if no
            // notification follows.
            ClansModel.Instance.AddObserver(this);
        }

        private void OnDisable() {
            // Unsubscribes so a hidden popup no longer receives model updates.
            ClansModel.Instance.RemoveObserver(this);
        }

        /// <summary>
        /// Each part is null-checked, so the same script also works on layouts that only have the
        /// count label or the existence marker.
        /// </summary>
        private void UpdateView() {
            if (_invitationPrefab != null) {
                // The prefab stays inactive so the template itself never appears as a row.
                _invitationPrefab.gameObject.SetActive(false);
                _invitationViews.AdjustViewsCount(_table.gameObject, _invitationPrefab, ClansModel.Instance.InvitesIncoming.Count);
                // The loop indexes _invitationViews from 0 to InvitesIncoming.Count - 1, so it
                // relies on AdjustViewsCount leaving at least that many views.
                for (int i = 0; i < ClansModel.Instance.InvitesIncoming.Count; i++) {
                    _invitationViews[i].Show(ClansModel.Instance.InvitesIncoming.GetValue(i));
                }
            }
            if (_invitationsExistParent != null) {
                // With zero invitations the marker is hidden; with one or more it is shown.
                _invitationsExistParent.SetActive(ClansModel.Instance.InvitesIncoming.Count > 0);
            }
            if (_invitationsCount != null) {
                _invitationsCount.text = ClansModel.Instance.InvitesIncoming.Count.ToString();
            }
        }
    }
}
