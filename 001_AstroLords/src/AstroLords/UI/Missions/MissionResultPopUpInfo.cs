/*
 * Builds the view model for a battle result pop-up from one finished mission. The constructor
 * copies both main sides and the defender's starbase from the mission result, then merges every
 * participant's lords into two flat lists, one per side. The getters turn the result into
 * localized header, title and win or lose labels, and pass through the arrival date and battle id.
 */
using AstroLords.Domain.Missions.Result;
using AstroLords.Domain.Missions;
using AstroLords.Domain;
using System.Collections.Generic;

namespace AstroLords.UI.Missions
{

    public class MissionResultPopUpInfo
    {
        public readonly RobberyMissionDefenderInfo defender;
        public readonly RobberyMissionDefenderInfo attacker;
        public readonly List<MissionResutLordInfo> attackerLords;
        public readonly List<MissionResutLordInfo> defenderLords;
        public readonly MissionResultStarbaseInfo starbase;

        /// <summary>
        /// Kept so the getters can reach the source, destination, status and date after
        /// construction.
        /// </summary>
        private MissionWithResult _missionInfo;

        public MissionResultPopUpInfo(MissionWithResult mission)
        {

            _missionInfo = mission;

            defender = mission.result.defender;
            attacker = mission.result.attacker;
            attackerLords = new List<MissionResutLordInfo>();
            defenderLords = new List<MissionResutLordInfo>();
            starbase = mission.result.defender.starbase;

            // This has to run after the lists and the attacker and defender fields are set,
            // because it fills the lists and reads those fields' lords.
            AddLordsRange();

        }

        private void AddLordsRange()
        {
            // The lords of the extra attackers come first and the main attacker's lords are
            // appended last. For example, two allies with 3 and 2 lords plus a main attacker with
            // 4 give 9 entries in that order.
            foreach (RobberyMissionAttackerInfo attackerInfo in _missionInfo.result.attackers)
            {
                attackerLords.AddRange(attackerInfo.lords);
            }

            attackerLords.AddRange(attacker.lords);

            // Defenders are merged the same way: the helpers' lords first, then the main
            // defender's lords.
            foreach (RobberyMissionDefenderInfo defenderInfo in _missionInfo.result.defenders)
            {
                defenderLords.AddRange(defenderInfo.lords);
            }

            defenderLords.AddRange(defender.lords);
        }

        public string GetLocalizeHeader
        {

            get
            {
                // Gives "<ATTACK_FROM> source <TO> destination base", with the two keys localized
                // and the base names inserted as they are.
                return AstroLordsLocalization.getValue("ATTACK_FROM") + " " + _missionInfo.source.name + " " + AstroLordsLocalization.getValue("TO") + " " + _missionInfo.destination.destinationBase.name;
            }
        }

        public string GetLocalizeWinnerTitle
        {
            get
            {
                // Only RESULT_SUCCESS counts as victory; every other status shows the lose title.
                if (_missionInfo.resultStatus == MissionResultStatus.RESULT_SUCCESS)
                {
                    return AstroLordsLocalization.getValue("VICTORY_TITLE");
                }
                else
                {
                    return AstroLordsLocalization.getValue("LOSE_TITLE");
                }
            }
        }

        public string GetAttackerStatusLabel
        {

            get
            {
                // The side labels come from each side's own isWin flag, not from the mission
                // status used by the title.
                if (attacker.isWin)
                {
                    return AstroLordsLocalization.getValue("WINNER");
                }
                else
                {
                    return AstroLordsLocalization.getValue("LOSER");
                }
            }

        }

        public string GetDefenderStatusLabel
        {
            get
            {
                if (defender.isWin)
                {
                    return AstroLordsLocalization.getValue("WINNER");
                }
                else
                {
                    return AstroLordsLocalization.getValue("LOSER");
                }
            }
        }

        public string GetFomattingArrivalDate
        {
            get
            {
                return _missionInfo.getArivalDateFormated;
            }

        }

        public string BattleId
        {
            get
            {
                return _missionInfo.result.battleId;
            }
        }

    }
}
