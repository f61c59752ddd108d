/*
 * Mission whose target arrives as a MissionDestinationBaseInfo under "destination" and may be
 * null. The target base and the destination owner's name are read through it; null gives a null
 * base and an empty name.
 */
using System;
using Astrolords.Datatypes;
using AstroLords.Domain.Base;
using AstroLords.Base;

namespace AstroLords.Domain.Missions
{
    /**
    * Base class for missions that have a destination.
    */
    public abstract class MissionWithDestination : MissionWithAsteroidDestination
    {
        public MissionWithDestination(CommandData data) : base(data)
        {
        }

        /**
        * Stores destination info.
        */
        public override MissionDestinationBaseInfo destination
        {
            get;
            set;
        }

        public override void ApplyCommandData(CommandData data) {
            base.ApplyCommandData(data);
            // Replaced on every parse, and null when the key is absent.
            destination = data.getTypeOrNull<MissionDestinationBaseInfo>("destination");
        }

        public override BaseInfo DestinationAsteroid
        {
            get
            {
                return destination == null ? null : destination.destinationBase;
            }
        }

        public override string FlightDestinationUsername {
            get {
                if (destination != null) {
                    // The upper-cased name from the data, which MultiplayerMission compares with
                    // the source name.
                    return destination.originalUserName;
                }
                return String.Empty;
            }
        }
    }
}
