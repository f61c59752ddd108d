using AstroLords.Observers;

namespace AstroLords.Base.Buildings
{
    public interface IReadonlyStarbaseSwitch : IObservable
    {
        /// <summary>
        /// Starbase enabled state.
        /// False when switching.
        /// </summary>
        bool Enabled { get; }

        /// <summary>
        /// Is starbase switching.
        /// </summary>
        bool Switching { get; }
        /// <summary>
        /// Shows whether the switch was sped up. The end time is then the relevant value for
        /// display.
        /// </summary>
        bool Accelerated { get; }

        /// <summary>
        /// Starbase Enable/Disable switching end time.
        /// </summary>
        long SwitchingEndTime { get; }

        /// <summary>
        /// Starbase Enable/Disable switching start time.
        /// </summary>
        long SwitchingStartTime { get; }

        /// <summary>
        /// Starbase Enable/Disable switching duration.
        /// </summary>
        long SwitchingDuration { get; }
    }
}
