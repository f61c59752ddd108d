/*
 * Removes several missions in one request through the mission-action base. It passes "-1" as the
 * single mission id and sends the real ids as a "missions" array.
 */
using System.Collections;
using System.Collections.Generic;
using Astrolords.Datatypes;
using AstroLords.Common;
using AstroLords.Services;

namespace AstroLords.Commands
{
    public class MissionRemoveCommand : BaseMissionActionCommand
    {
        public readonly List<string> listIds;

        public MissionRemoveCommand(List<string> missionIds)
            : base("-1", ServerCommand.MissionRemove)
        {
            // The ids are copied, so later changes to the caller's list do not change the request.
            listIds = new List<string>(missionIds);
        }

        protected override void DoPrepareRequest(CommandData data)
        {
            var listCommands = new ArrayList(listIds);
            data.SetArray("missions", listCommands);
            base.DoPrepareRequest(data);
        }
    }
}
