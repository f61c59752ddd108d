/*
 * Read-only view of one production conveyor: its product and slot config, resource use, parent
 * building, order and pause state, timing and progress.
 */
using AstroLords.Domain;
using AstroLords.Base.Buildings;
using AstroLords.Observers;
using BaseLogic;

namespace AstroLords.Base
{
    public interface IReadonlyConveyorModel: IObservable
    {
        ProductConfig Config { get; }
        ConveyorSlotConfig SlotConfig { get; }

        int WorkerConsumption { get; }
        int EnergyConsumption { get; }
        int MaxOrderCount { get; }

        EntityType ResultType { get; }

        /// <summary>
        /// Two parent-building getters exist. BuildingId gives the parent's id as a long.
        /// </summary>
        IReadonlyBuildingModel ObsoleteParentBuilding { get; }
        IReadonlyBuildingModel ParentBuilding { get; }
        long BuildingId { get; }

        bool IsAssigned { get; }
        int OrderedCount { get; }
        bool IsPaused { get; }
        bool AutoPaused { get; }
        bool ManualPaused { get; }
        /// <summary>
        /// Same names as in IAutoPausable, here read-only.
        /// </summary>
        int AutoPausableWorkersConsumption { get; }
        int AutoPausableEnergyConsumption { get; }

        bool IsCompleted { get; }

        long Id { get; }

        /// <summary>
        /// Progress is kept as long point totals; Progress and PointsPerSecond expose it as floats.
        /// </summary>
        long RequiredPoints { get; }
        long CompletedPoints { get; }
        long RemainingTime { get; }

        /// <summary>
        /// Current and initial durations per product are kept apart.
        /// </summary>
        long DurationPerOneProduct { get; }
        long InitialDurationPerOneProduct { get; }

        bool IsInQueue { get; }
        long EstimatedCompletionTime { get; }

        /// <summary>
        /// Checks per input type and for energy and workers when active.
        /// </summary>
        bool EnoughEntitiesOnShownBase(EntityType inType);
        bool EnoughEnergyWhenActive();
        bool EnoughWorkersWhenActive();

        /// <summary>
        /// Two limits on order size: one from the price, one from a single spent resource type.
        /// </summary>
        int MaxOrderSizeByPrice();

        EntityType GetMaterialType();
        int MaxOrderSizeByType(EntityType spentResourceType);
        EntityContainer Price { get; }

        long Performance {get;}
        float PointsPerSecond {get;}
        string TimeLeft { get; }
        float Progress{get;}
    }
}
