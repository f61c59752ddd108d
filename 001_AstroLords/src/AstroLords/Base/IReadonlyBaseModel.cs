/*
 * Observable view of one base. It covers the base's buildings, entity counts, energy, workers and
 * income, storage capacities, starbase, access, expiration and inspection times, movement and
 * owner. Several members change state despite the read-only name: the entity-count methods,
 * ChangeName, ChangeExpirationTime and the resource batch calls. Buffable values come with a clone
 * getter that returns a Buffable wrapper of the matching type.
 */
using System.Collections.Generic;
using AstroLords.Domain;
using AstroLords.Storages;
using AstroLords.Base.Buildings;
using AstroLords.Buffs;
using AstroLords.Base.Buildings.Starbase;
using AstroLords.Player;
using AstroLords.Observers;
using AstroLords.OortCloud;
using AstroLords.Commands;
using AstroLords.Domain.Base;
using AstroLords.Domain.Missions.Result;
using Assets.Scripts.AstroLords.Services;
using static Assets.Scripts.Clean.Configuration.BasesConfig;

namespace AstroLords.Base
{
    public interface IReadonlyBaseModel : IObservable
    {
        /// <summary>
        /// These three methods change an entity count and return an int.
        /// </summary>
        int AddToEntitiesCountOnBase(EntityType type, int val);
        int SubtractEntitiesCountOnBase(EntityType type, int val);
        int ChangeEntitiesCountOnBase(EntityType type, int val);

        IEnumerable<IReadonlyBuildingModel> Buildings { get; }
        int BuildingsCount { get; }
        /// <summary>
        /// A separate observable for the set of buildings, distinct from the base's own
        /// IObservable.
        /// </summary>
        IObservable BuildingsObservable { get; }
        bool ContainsBuilding(long buildingId);
        /// <summary>
        /// Buildings can be found by long id or by type. A lookup by type returns one building, or
        /// all of them through GetBuildingsByType.
        /// </summary>
        IReadonlyBuildingModel GetBuildingById(long id);

        long Id { get; }
        int Index { get; }
        BaseType Type { get; }
        string Name { get; }
        IReadonlyOortLocationModel Location { get; }
        IReadonlyBuildingModel GetBuildingByType(EntityType buildingType);
        IEnumerable<IReadonlyBuildingModel> GetBuildingsByType(EntityType buildingType);

        IReadonlyConstructionLine ConstructionLine { get; }

        /// <summary>
        /// Total and free counts are separate queries for the same EntityType.
        /// </summary>
        int EntitiesCountOnBase(EntityType type);
        int FreeEntitiesCountOnBase(EntityType type);
        /// <summary>
        /// Two overloads: one checks a single resource and amount, the other a whole
        /// EntityContainer of prices.
        /// </summary>
        bool EnoughResources(EntityType resource, int amount);
        bool EnoughResources(EntityContainer prices);

        IEnumerable<EntityType> CountableEntitiesOnBase();

        int FreeEnergy { get; }
        int FreeWorkers { get; }
        int EnergyConsumption { get; }

        int WorkersConsumption { get; }
        int ScienceGeneration { get; }
        int EnergyGeneration { get; }

        /// <summary>
        /// MissionSpeed is a float, matching its BuffableFloat clone. The generation values use
        /// BuffableInt and the minerals income uses BuffableLong.
        /// </summary>
        float MissionSpeed { get; }
        BuffableFloat MissionSpeedBuffClone { get; }
        BuffableInt EnergyGenerationBuffClone { get; }
        BuffableInt ScienceGenerationBuffClone { get; }

        long MineralsIncomePerHour { get; }
        BuffableLong MineralsIncomePerHourBuffClone { get; }

        /// <summary>
        /// Storage capacity is looked up by EntityCategory, not by EntityType, as is the over-limit
        /// check below.
        /// </summary>
        int GetStorageCapacity(EntityCategory category);
        BuffableInt GetStorageCapacityBuffClone(EntityCategory category);
        bool IsOverlimit(EntityCategory entity);
        long MineralPontsPerOneMineral { get; }

        IReadonlyStarbaseModel Starbase { get; }
        IReadonlyBuildingModel MainBuilding { get; }
        int EntitiesCountByCategoryOnBase(EntityCategory type);

        /// <summary>
        /// Resource observers are registered apart from the observers of IObservable.
        /// </summary>
        void AddResourceObserver(IObserver observer);
        void RemoveResourceObserver(IObserver observer);

        /// <summary>
        /// Start and End form a pair around a group of resource changes.
        /// </summary>
        void StartResourcesBatchChange();
        void EndResourcesBatchChange();

        /// <summary>
        /// AccessLevel and FullControl describe how much of the base the viewer controls.
        /// </summary>
        ObtainedAccessLevel AccessLevel { get; }
        bool FullControl { get; }

        /// <summary>
        /// ResourcesToBeRobbed and BaseResources are two separate EntityContainer values.
        /// </summary>
        EntityContainer ResourcesToBeRobbed { get; }
        EntityContainer BaseResources { get; }
        long ExpirationTime { get; }
        void ChangeName(string newName);

        /// <summary>
        /// Inspection state is kept as a time, a flag and the next update time.
        /// </summary>
        long InspectionTime { get; }
        bool Inspected { get; }
        long NextUpdateInspectionTime { get; }
        void ChangeExpirationTime(long newExpirationTime);

        long SpoilInterval { get; }
        float SpoilCoeficient { get; }

        /// <summary>
        /// Movement data for the base, read through IReadonlyMovementModel.
        /// </summary>
        IReadonlyMovementModel Movement { get; }

        long PlayerId { get; }
        PlayerModel Owner { get; }

        /// <summary>
        /// Returns the concrete OortAsteroidModel and PlayerModel types rather than read-only
        /// interfaces.
        /// </summary>
        OortAsteroidModel OortModel { get; }
    }
}
