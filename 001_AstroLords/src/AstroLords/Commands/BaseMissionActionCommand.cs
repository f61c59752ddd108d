/*
 * Base for commands that act on one mission by id. Subclasses pass their server command, and the
 * mission id is added to each request before the base class adds its own fields.
 */
using Astrolords.Datatypes;
using AstroLords.Commands;

namespace AstroLords.Commands
{
    public class BaseMissionActionCommand : TimeoutCommand
    {
        public readonly string missionId;

        public BaseMissionActionCommand(string missionId, ServerCommand command) : base((int)command)
        {
            this.missionId = missionId;
        }

        protected override void DoPrepareRequest(CommandData data)
        {
            data.SetString("missionId", missionId);
            base.DoPrepareRequest(data);
        }
    }
}
