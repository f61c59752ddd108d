/*
 * Shows how many aggressions and union offers are pending, as a count label and an alert badge for
 * each. It refreshes whenever the static diplomacy service raises its change event while this
 * object is enabled. It also refreshes once on enable, and re-lays out the surrounding table so
 * hidden badges leave no gap.
 */
using UnityEngine;
using AstroLords.Services;

namespace AstroLords.UI.Diplomacy
{
    public class DiplomacyAlertBehaviour : MonoBehaviour
    {
        [SerializeField]
        private UILabel _alliancesCountLabel;

        [SerializeField]
        private UILabel _agressionsCountLabel;

        [SerializeField]
        private GameObject _alliancesAlertParent;

        [SerializeField]
        private GameObject _agressionAlertParent;

        [SerializeField]
        private UITable _table;

        public void OnEnable()
        {
            // Both badges start hidden and are shown again only if the refresh below finds a
            // non-zero count.
            _alliancesAlertParent.SetActive(false);
            _agressionAlertParent.SetActive(false);
            DiplomacyService.OnDiplomacyChange += OnDiplomacyChange;

            // Forces one refresh straight away so the panel matches the current state without
            // waiting for the next change event.
            OnDiplomacyChange(DiplomacyService.DiplomacyChangedReason.Other);
        }

        public void OnDisable()
        {
            // The event is static, so without this a disabled or destroyed behaviour would keep
            // receiving updates.
            DiplomacyService.OnDiplomacyChange -= OnDiplomacyChange;
        }

        void OnDiplomacyChange(DiplomacyService.DiplomacyChangedReason reason)
        {

            // With no service instance or no aggression list nothing is updated, but the table is
            // still repositioned below.
            if (DiplomacyService.instance != null && DiplomacyService.instance.agressions != null)
            {
                if (_agressionsCountLabel != null)
                {
                    _agressionsCountLabel.text = DiplomacyService.instance.agressions.Count.ToString();
                    if (_agressionAlertParent != null)
                    {
                        _agressionAlertParent.SetActive(DiplomacyService.instance.agressions.Count != 0);
                    }
                }

                // The alliance badge counts pending union offers, not existing unions; for example
                // three offers show "3" and the badge, and zero hides it.
                if (_alliancesCountLabel != null)
                {
                    int unionNotificationsCount = DiplomacyService.instance.unionOffers.Count;
                    _alliancesCountLabel.text = unionNotificationsCount.ToString();
                    if (_alliancesAlertParent != null)
                    {
                        _alliancesAlertParent.SetActive(unionNotificationsCount != 0);
                    }
                }
            }

            // Repositions after the badges change visibility so the table closes up around hidden
            // entries.
            if (_table != null)
            {
                _table.Reposition();
            }
        }
    }
}
