/*
 * Fetches one mission by id and ownership, sending the accessory enum as its int value. The raw
 * reply is kept in the public data field before base processing, so callers read the mission
 * details from there.
 */
using Astrolords.Datatypes;
using AstroLords.Common;
using AstroLords.Services;
using AstroLords.Domain.Missions;

namespace AstroLords.Commands
{
    public class MissionGetCommand : TimeoutCommand
    {
        public readonly string missionId;
        public readonly MissionAccessory accessory;
        public CommandData data;

        public MissionGetCommand(string missionId, MissionAccessory accessory)
            : base(1305)
        {
            this.missionId = missionId;
            this.accessory = accessory;
        }


        protected override void DoPrepareRequest(CommandData data)
        {
            data.SetString("missionId", missionId);
            data.SetInt("ownership", (int)accessory);
            base.DoPrepareRequest(data);
        }

        protected override Services.Response DoProcessResponse(Astrolords.Datatypes.CommandData data)
        {
            this.data = data;
            return base.DoProcessResponse(data);
        }
    }
}
