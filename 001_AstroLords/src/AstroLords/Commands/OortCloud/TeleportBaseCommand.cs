/*
 * Requests teleporting a base to a new location, sending the base id and the target latitude and
 * longitude as floats under "lat" and "lng".
 */
using AstroLords.Domain.Base;
using Astrolords.Datatypes;
using AstroLords.Services;

namespace AstroLords.Commands.OortCloud
{
    public class TeleportBaseCommand : TimeoutCommand
    {
        public readonly long baseId;
        public readonly BaseLocationInfo location;

        public TeleportBaseCommand(long baseId, BaseLocationInfo location): base((int)ServerCommand.TeleportBase)
        {
            this.baseId = baseId;
            this.location = location;
        }

        protected override void DoPrepareRequest(CommandData data)
        {
            data.SetLong("baseId", baseId);

            data.SetFloat("lat", location.latitude);
            data.SetFloat("lng", location.longitude);

            base.DoPrepareRequest(data);
        }
    }
}
