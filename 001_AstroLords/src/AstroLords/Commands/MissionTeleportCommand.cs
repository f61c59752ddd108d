/*
 * Teleports a mission by passing its id and the teleport command to BaseMissionActionCommand, with
 * no fields of its own.
 */
using Astrolords.Datatypes;
using AstroLords.Common;
using AstroLords.Services;

namespace AstroLords.Commands
{
    public class MissionTeleportCommand : BaseMissionActionCommand
    {
        public MissionTeleportCommand(string missionId)
            : base(missionId, ServerCommand.MissionTeleport)
        {
        }
    }
}
