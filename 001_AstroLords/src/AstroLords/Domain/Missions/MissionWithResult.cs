/*
 * Combat mission that parses an optional "result" and collects every general named in it.
 */
using System.Collections.Generic;
using Astrolords.Datatypes;
using AstroLords.Services;

namespace AstroLords.Domain.Missions
{
    /**
    * General class for combat missions.
    * Means all that have blue, red and green teams.
    */
    public abstract class MissionWithResult : AttackMissionInfo
    {
        /**
         * Result of mission - losses on both teams, mission result status.
         */
        public AstroLords.Domain.Missions.Result.RobberyMissionResult result;

        public MissionWithResult(CommandData data) : base(data)
        {
        }

        public override void ApplyCommandData(CommandData data) {
            base.ApplyCommandData(data);
            // This is null when the data has no "result".
            result = data.getTypeOrNull<AstroLords.Domain.Missions.Result.RobberyMissionResult>("result");
        }

        /// <summary>
        /// Returns null when there is no result. Otherwise it returns a list, possibly empty, built
        /// in a fixed order: the single attacker, the single defender, then each entry of attackers
        /// and of defenders, skipping any group whose lords are null.
        /// </summary>
        public override List<LordInfo> GetLords() {
            if (result == null)
            {
                return null;
            }

            List<LordInfo> list = new List<LordInfo>();
            if (result.attacker != null && result.attacker.lords != null)
            {
                foreach (AstroLords.Domain.Missions.Result.MissionResutLordInfo lord in result.attacker.lords)
                {
                    list.Add(lord);
                }
            }
            if (result.defender != null && result.defender.lords != null)
            {
                foreach (AstroLords.Domain.Missions.Result.MissionResutLordInfo lord in result.defender.lords)
                {
                    list.Add(lord);
                }
            }
            
            if (result.attackers != null)
            {
                foreach (AstroLords.Domain.Missions.Result.RobberyMissionAttackerInfo attackerInfo in result.attackers)
                {
                    if (attackerInfo.lords != null)
                    {
                        foreach (AstroLords.Domain.Missions.Result.MissionResutLordInfo lord in attackerInfo.lords)
                        {
                            list.Add(lord);
                        }
                    }
                }
            }

            if (result.defenders != null)
            {
                foreach (AstroLords.Domain.Missions.Result.RobberyMissionDefenderInfo defenderInfo in result.defenders)
                {
                    if (defenderInfo.lords != null)
                    {
                        foreach (AstroLords.Domain.Missions.Result.MissionResutLordInfo lord in defenderInfo.lords)
                        {
                            list.Add(lord);
                        }
                    }
                }
            }

            return list;
        }
    }
}
