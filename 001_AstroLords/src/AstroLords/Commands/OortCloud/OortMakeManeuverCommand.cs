/*
 * Sends a base's maneuver as whole-number end speed and end bearing, and always marks it as not
 * accelerated.
 */
using System;
using UnityEngine;
using AstroLords.Base;
using AstroLords.Common;
using Astrolords.Datatypes;
using Action = System.Action;

namespace AstroLords.Commands.OortCloud
{
    public class OortMakeManeuverCommand : TimeoutCommand
    {
        public readonly IReadonlyManeurModel maneuver;
        public readonly long baseId;

        public OortMakeManeuverCommand(long baseId, IReadonlyManeurModel maneuver) : base((int) ServerCommand.OortMakeManeuver)
        {
            this.baseId = baseId;
            this.maneuver = maneuver;
        }

        protected override void DoPrepareRequest(CommandData data)
        {
            data.SetLong("baseId", baseId);
            // Mathf.RoundToInt rounds to the nearest integer and sends halves to the even value,
            // so an end speed of 12.6 sends 13 and 12.5 sends 12.
            data.SetInt("speed", Mathf.RoundToInt((float)maneuver.EndSpeed));
            // The bearing passes through MathUtil.clampAngle before it is rounded.
            data.SetInt("bearing", Mathf.RoundToInt(MathUtil.clampAngle(maneuver.EndBearing)));
            data.SetBool("accelerated", false);

            base.DoPrepareRequest(data);
        }

    }
}
