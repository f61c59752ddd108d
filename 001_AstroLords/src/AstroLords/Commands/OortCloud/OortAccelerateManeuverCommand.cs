/*
 * Sends an accelerate-maneuver request that carries only the base id on top of the base fields.
 */
using Astrolords.Datatypes;
using AstroLords.Common;
using AstroLords.Services;

namespace AstroLords.Commands.OortCloud
{
    public class OortAccelerateManeuverCommand : TimeoutCommand
    {
        public readonly long baseId;

        public OortAccelerateManeuverCommand(long baseId) : base((int)ServerCommand.OortAccelerateManeuver)
        {
            this.baseId = baseId;
        }

        protected override void DoPrepareRequest(CommandData data)
        {
            data.SetLong("baseId", baseId);

            base.DoPrepareRequest(data);
        }
    }
}
