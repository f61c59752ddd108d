/*
 * Read-only snapshot of a base's movement: its type, current bearing and speed, and the server's
 * pending maneuver if any. It is built from server CommandData, where null data gives type NONE
 * with zero bearing and speed.
 */
using Astrolords.Datatypes;

namespace AstroLords.Domain.Base
{
    public class MovementStorage
    {
        public readonly MovementType type;
        public readonly float bearing;
        public readonly float speed;

        public readonly ManeuverInfo serverManeuver;

        public MovementStorage(
            MovementType type,
            float bearing,
            float speed,
            ManeuverInfo serverManeuver)
        {
            this.type = type;
            this.bearing = bearing;
            this.speed = speed;

            this.serverManeuver = serverManeuver;
        }

		public MovementStorage(CommandData data) {
			speed = 0;
			bearing = 0;

            if (data == null)
            {
                type = MovementType.NONE;
                return;
            }

            // A missing speed reads as 0 and the bearing is normalised. Without a "maneuver" key,
            // serverManeuver stays null.
            type = EnumUtils.parse<MovementType>(data.GetString("type"));
            bearing = GeometryUtils.correctAngle(data.GetFloat("bearing"));
            speed = data.ContainsKey("speed") ? data.GetFloat("speed") : 0;

			if(!data.ContainsKey("maneuver")) return;

			serverManeuver = new ManeuverInfo(data.GetCommandData("maneuver"));
		}

		/// <summary>
		/// Shows "current&gt;target" when a maneuver is pending, e.g. speed 12.4 heading to 20
		/// gives "12&gt;20". N0 rounds to whole numbers and adds group separators.
		/// </summary>
		public string getFormattedSpeed {
			get {
				if(type == MovementType.NONE || serverManeuver == null) {
					return string.Format("{0:N0}", this.speed);
				}
                return string.Format("{0:N0}>{1:N0}", this.speed, this.serverManeuver.speed);
			}
		}

		public string getFormattedBearing {
			get {
                if (type == MovementType.NONE || serverManeuver == null)
                {
                    return string.Format("{0:N0}", this.bearing);
                }
				return string.Format("{0:N0}>{1:N0}", this.bearing, this.serverManeuver.bearing);
			}
		}
	}
}
