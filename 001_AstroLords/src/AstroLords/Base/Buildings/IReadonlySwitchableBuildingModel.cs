/*
 * Building that can be paused automatically or manually. It reports the worker and energy use it
 * has when not paused.
 */
using AstroLords.Observers;

namespace AstroLords.Base.Buildings
{
    public interface IReadonlySwitchableBuildingModel : IReadonlyBuildingModel, IObservable
    {
        bool AutoPaused { get; }
        bool ManualPaused { get; }
        bool Paused { get; }
        int WorkersConsumptionWhenNotPaused { get; }
        int EnergyConsumptionWhenNotPaused { get; }
    }
}
