/*
 * Wraps a lord for the mission-sending screens, adding a selection flag, supply consumption and
 * ship level to ExtendedLordInfo. MissionAttackPopUpInfo.sumConsumption adds up consumption for
 * the lords chosen to send.
 */
using AstroLords.Domain;
using AstroLords.Domain.Missions;
using AstroLords.Player;
using AstroLords.Services;
using Astrolords.Datatypes;
using AstroLords.Domain.Diplomacy;

namespace AstroLords.UI.Missions
{
    public class MissionLordAdapter : ExtendedLordInfo
    {
        public bool isSelected;
        public int consumption;
        public int baseConsumption;
        public int shipLevel;

        public MissionLordAdapter(CommandData data, long playerId) : base(data, playerId) { }
        public MissionLordAdapter(LordInfo lord, string playerName, long playerId, PlayerType playerType) : base(lord, playerName, playerId, playerType) { }
    }
}
