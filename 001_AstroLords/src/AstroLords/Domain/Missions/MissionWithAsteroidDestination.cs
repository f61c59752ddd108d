/*
 * Base for missions aimed at an asteroid, which subclasses supply through DestinationAsteroid. It
 * provides the destination location, and display names that add the alien base title for non-user
 * owners or unnamed targets.
 */
using Astrolords.Datatypes;
using AstroLords.Base;
using AstroLords.Domain.Base;
using AstroLords.Domain.Diplomacy;
using AstroLords.Services;

namespace AstroLords.Domain.Missions
{
    /**
   * Base class for missions that have a destination as asteroid.
   */
    public abstract class MissionWithAsteroidDestination : MissionInfo
    {
        public MissionWithAsteroidDestination(CommandData data) : base(data)
        {
        }

        public abstract BaseInfo DestinationAsteroid
        {
            get;
        }

        public override IReadonlyOortLocationModel DestinationLocation
        {
            get
            {
                // DestinationAsteroid must be non-null here, since its location is read directly.
                return DestinationAsteroid.Location;
            }
        }

        public override string LocalizedSourceName
        {
            get
            {
                string n = base.LocalizedSourceName;
                // The player type is looked up from userName, which for own missions can fall back
                // to the shown player's name.
                if (DiplomacyService.GetPlayerTypeFromName(userName) != PlayerType.USER) {
                    return DiplomacyService.AlienBaseTitle + " " + n;
                }
                return n;
            }
        }

        public override string LocalizedDestinationName
        {
            get
            {
                if( DestinationAsteroid != null)
                {
                    // An unnamed asteroid is shown as the alien base title followed by the
                    // destination owner's name.
                    if (string.IsNullOrEmpty(DestinationAsteroid.name))
                    {
                        return DiplomacyService.AlienBaseTitle + " " + FlightDestinationUsername;
                    }
                    return DestinationAsteroid.name;
                }
                return string.Empty;
            }
        }
    }
}
