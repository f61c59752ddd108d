/*
 * Read-only, observable view of one building on a base. It covers the building's ids, type, hex
 * positions and level, its current process and that process's conveyor, its energy and worker
 * consumption, and its configs. Apart from Move, every member returns a value.
 */
using AstroLords.Domain;
using AstroLords.Observers;
using AstroLords.Commands;
using AstroLords.Datatypes;
using AstroLords.Buffs;
using AstroLords.Domain.Base;
using System.Collections.Generic;

namespace AstroLords.Base.Buildings
{
    public interface IReadonlyBuildingModel : IObservable
    {
        /// <summary>
        /// Three separate long ids: the base, the building itself and the owning player.
        /// </summary>
        long BaseId { get; }
        long Id { get; }
        long PlayerId { get; }

        EntityType BuildingType { get; }
        EntityType BuildingBranchRootType { get; }

        /// <summary>
        /// Positions is an array because a building can cover several hex cells. Move replaces them
        /// with a new array.
        /// </summary>
        HexCoo[] Positions { get;}
        int Level { get;}

        Assets.Scripts.Datatypes.ProcessType CurrentProcessType { get; } 
        IReadonlyConveyorModel CurrProcessConveyor { get; }

        int EnergyConsumption { get; }
        int WorkerConsumption { get; }

        BaseLogic.BuildingConfig Configuration { get; }
        /// <summary>
        /// CurrLevelConfig and NextLevelConfig are level configs, distinct from the building-wide
        /// Configuration.
        /// </summary>
        BaseLogic.BuildingLevelConfig CurrLevelConfig { get; }
        BaseLogic.BuildingLevelConfig NextLevelConfig { get; }
        /// <summary>
        /// Takes the process as an argument, so the config of any process can be read, not only the
        /// current one.
        /// </summary>
        BaseLogic.ProductConfig GetModificationProcessConfig(Assets.Scripts.Datatypes.ProcessType process);

        void Move(HexCoo[] positions);

        /// <summary>
        /// The entity categories this building stores, as a lazy sequence.
        /// </summary>
        IEnumerable<EntityCategory> StoredCategories { get; }

        bool IsSalvaged { get; }
    }
}
