/*
 * Requests a maneuver that takes a base to a given point. It sends the base id, the point's
 * latitude and longitude, and whether to accelerate. The location is read only when the request is
 * prepared, so its values at that moment are what the server receives.
 */
using System;
using UnityEngine;
using AstroLords.Base;
using AstroLords.Common;
using Astrolords.Datatypes;
using Action = System.Action;

namespace AstroLords.Commands.OortCloud
{
    public class CreateManeuverToSpecificPointCommand : TimeoutCommand
    {
        public readonly long baseId;
        public readonly IReadonlyOortLocationModel location;
        public readonly bool accelerated;

        public CreateManeuverToSpecificPointCommand(long baseId,  IReadonlyOortLocationModel location, bool accelerated) : base((int)ServerCommand.CreateManeuverToSpecificPoint)
        {
            this.baseId = baseId;
            this.location = location;
            this.accelerated = accelerated;
        }

        protected override void DoPrepareRequest(CommandData data)
        {
            data.SetLong("baseId", baseId);
            data.SetFloat("lat", location.Latitude);
            data.SetFloat("lng", location.Longitude);
            data.SetBool("accelerated", accelerated);

            base.DoPrepareRequest(data);
        }

    }
}
