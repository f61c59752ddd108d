/*
 * Mission whose target is a single base read from the "destination" key and exposed as
 * DestinationAsteroid. Its destination field hides the inherited destination property, so
 * MissionInfo members such as DestinationId still read the property.
 */
using System;
using Astrolords.Datatypes;
using AstroLords.Base;
using AstroLords.Domain.Base;
using AstroLords.Player;
using AstroLords.Services;

namespace AstroLords.Domain.Missions
{
    /**
    * Base class for missions that have a destination as base.
    */
    public abstract class MissionWithBaseDestination : MissionWithAsteroidDestination
    {
        /**
        * Stores destination info.
        */
        public BaseInfo destination;

        public MissionWithBaseDestination(CommandData data) : base(data)
        {
        }

        public override void ApplyCommandData(CommandData data) {
            base.ApplyCommandData(data);
            // Without the key, any destination set earlier is kept.
            if (data.ContainsKey("destination")) {
                destination = new BaseInfo(data.GetCommandData("destination"));
            }
        }

        public override BaseInfo DestinationAsteroid
        {
            get
            {
                return destination;
            }
        }

        public override String FlightDestinationUsername {
            get {
                // This matches FlightSourceUsername in MissionInfo, so MultiplayerMission is false
                // for these missions.
                return OriginalUsername;
            }
        }
    }
}
