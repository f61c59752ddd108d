/*
 * Read-only maneuver: start and end bearing and speed, the shifts between them, target location,
 * timing, energy cost and the state at a given time.
 */
namespace AstroLords.Base
{
    public interface IReadonlyManeurModel
    {
        int StartBearing { get; }
        int StartSpeed { get; }

        bool Accelerated { get; }

        IReadonlyOortLocationModel TargetLocation { get; }

        int EndBearing { get; }
        int EndSpeed { get;}

        int BearingShift { get; }
        int SpeedShift { get; }

        long EndPhaseTime { get; }

        int EnergyConsumption { get; }
        long EndTime { get; }

        /// <summary>
        /// Writes speed and bearing for the given time through out parameters; speed comes first,
        /// unlike in the property order.
        /// </summary>
        void GetBearingSpeed(long time, out int speed, out int bearing);
    }
}
