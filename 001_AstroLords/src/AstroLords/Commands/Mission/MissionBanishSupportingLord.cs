/*
 * Removes a supporting lord from a mission by sending the mission id and the lord id, followed by
 * the base class's request fields.
 */
using Astrolords.Datatypes;
using AstroLords.Commands;

namespace AstroLords.Commands.Mission
{
    public class MissionBanishSupportingLord : TimeoutCommand
    {
        private string missionId;
        private long lordId;

        public MissionBanishSupportingLord(string missionId, long lordId):base((int)ServerCommand.MissionBanishSupportingLord) {
            this.missionId = missionId;
            this.lordId = lordId;
        }

        protected override void DoPrepareRequest(CommandData data) {
            data.SetString("missionId", missionId);
            data.SetLong("lordId", lordId);
            base.DoPrepareRequest(data);
        }
    }
}
