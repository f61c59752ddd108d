/*
 * Cancels a mission by id and records the nextUpdateDate from the reply's data object.
 */
using Astrolords.Datatypes;
using AstroLords.Commands;
using AstroLords.Player;
using AstroLords.Services;

namespace AstroLords.Commands
{
    public class MissionCancelCommand : BaseMissionActionCommand
    {
        public long nextUpdateDate;

        public MissionCancelCommand(string missionId) : base(missionId, ServerCommand.MissionCancel)
        {
        }

        protected override Response DoProcessResponse(CommandData data) {
            // After this line the base Response is built from the inner data object, not from the
            // full reply.
            data = data.GetCommandData("data");
            nextUpdateDate = data.GetLong("nextUpdateDate");
            return base.DoProcessResponse(data);
        }
    }
}
