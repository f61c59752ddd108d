/*
 * Queries the current state of bases seen by radar for a given player, sending the base id, the
 * player's type as an int and the player's name. The raw reply is kept in the public data field
 * before base processing, so callers read the result from there.
 */
using AstroLords.Common;
using Astrolords.Datatypes;
using AstroLords.Domain.Diplomacy;
using AstroLords.Services;

namespace AstroLords.Commands.OortCloud
{
    public class RadarGetActualBasesStateCommand : TimeoutCommand
    {
        public readonly long baseId;
        public readonly long targetBaseId;
        public readonly PlayerType playerType;
        public readonly string playerName;
        public CommandData data;
        public RadarGetActualBasesStateCommand(long baseId, long targetBaseId, PlayerType playerType, string playerName) : base((int)ServerCommand.RadarGetActualBasesState)
        {
            this.baseId = baseId;
            this.playerName = playerName;
            this.playerType = playerType;
            this.targetBaseId = targetBaseId;
        }

        protected override void DoPrepareRequest(CommandData data)
        {
            data.SetLong("baseId", baseId);
            data.SetInt("playerType", (int) playerType);
            data.SetString("playerName", playerName);
            base.DoPrepareRequest(data);
        }

        protected override AstroLords.Services.Response DoProcessResponse(CommandData data)
        {
            this.data = data;
            return base.DoProcessResponse(data);
        }
    }
}
