/*
 * Observable movement view with the current maneuver, bearing, speed and energy use.
 */
using AstroLords.Observers;

namespace AstroLords.Base
{
    public interface IReadonlyMovementModel : IObservable
    {
        IReadonlyManeurModel CurrManeur { get; }
        int CurrBearing { get; }
        int CurrSpeed { get; }
        int EnergyConsumption { get; }
    }
}
