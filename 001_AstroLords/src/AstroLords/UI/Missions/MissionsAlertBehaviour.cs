/*
 * Keeps the missions badge and the incoming-attack warning in sync with the mission list of the
 * player being viewed. While enabled, it listens to mission changes on the current player and to
 * base switches in BaseView2. Each event recounts the missions, toggles the badge and the warning,
 * and re-lays out the table. Every widget is optional and is skipped when unassigned.
 */
using AstroLords.Domain.Missions;
using AstroLords.Player;
using UnityEngine;

namespace AstroLords.UI.Missions
{
    public class MissionsAlertBehaviour : MonoBehaviour
    {
        [SerializeField]
        private UILabel _missionsCountLabel;
        [SerializeField]
        private GameObject _missionsCountParent;

        [SerializeField]
        private UISprite _incomingAttackWarning;
        [SerializeField]
        private GameObject _incomingAttackParent;

        [SerializeField]
        private UITable _table;

        /// <summary>
        /// Holds the player subscribed to in OnEnable so that OnDisable detaches from that same
        /// Missions object, even if CurrPlayer has changed since.
        /// </summary>
        private PlayerModel _observedPlayer;

        public void OnEnable()
        {
            _observedPlayer = PlayerModel.CurrPlayer;
            _observedPlayer.Missions.OnMissionsChange += OnMissionChange;
            BaseView2.OnCurrentIndexBaseChanged += OnMissionsChange;
            // An immediate refresh draws the correct state on enable, without waiting for the
            // first event.
            OnMissionsChange();
        }

        public void OnDisable()
        {
            _observedPlayer.Missions.OnMissionsChange -= OnMissionChange;
            _observedPlayer = null;
            BaseView2.OnCurrentIndexBaseChanged -= OnMissionsChange;
        }

        /// <summary>
        /// Adapts the per-mission event signature to the parameterless refresh; the changed mission
        /// itself is not used.
        /// </summary>
        private void OnMissionChange(MissionInfo changedMission)
        {
            OnMissionsChange();
        }

        private void OnMissionsChange()
        {
            // Counts are read from the shown player, while the subscription in OnEnable is on the
            // current player.
            var statistics = BaseView2.ShownPlayer.Missions.getStatistics;
            if (_missionsCountLabel != null)
                _missionsCountLabel.text = statistics.current.ToString();

            int incomingAttacks = 0;
            foreach (var mission in BaseView2.ShownPlayer.Missions.incomingAttacks)
            {
                // Only attacks still on their way in count; returning fleets and finished missions
                // are left out.
                if (mission.isInProgress && !mission.isReturning)
                {
                    incomingAttacks++;
                }
            }

            if (_missionsCountParent != null)
                _missionsCountParent.SetActive(statistics.current > 0 || incomingAttacks > 0);
            if (_missionsCountLabel != null)
                _missionsCountLabel.enabled = statistics.current > 0 || incomingAttacks > 0;

            if (_incomingAttackWarning != null)
                _incomingAttackWarning.enabled = incomingAttacks > 0;

            if (_incomingAttackParent != null)
                _incomingAttackParent.SetActive(incomingAttacks > 0);

            if (_table != null)
                _table.Reposition();
        }
    }
}
