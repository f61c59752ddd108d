/*
 * Extends the building view with the building's conveyors. A single conveyor can be looked up by
 * its long id or by the EntityType it produces.
 */
using System.Collections.Generic;
using AstroLords.Datatypes;
using AstroLords.Domain;
using AstroLords.Observers;

namespace AstroLords.Base.Buildings
{
    public interface IReadonlyProducingBuildingModel : IReadonlyBuildingModel, IObservable
    {
        IEnumerable<IReadonlyConveyorModel> Conveyors { get; }
        /// <summary>
        /// AssignedConveyorsCount and ConveyorsCount are two separate counts.
        /// </summary>
        int AssignedConveyorsCount { get; }
        int ConveyorsCount { get; }

        IReadonlyConveyorModel GetProducingConveyor(long id);
        IReadonlyConveyorModel GetProducingConveyor(EntityType type);
    }
}
