/*
 * Read-only view of a base's starbase. It adds a card holder, an enable switch, cannons and
 * radars, capacities, limits and radar data, plus buffable versions of some limits. It is both
 * observer and observable, so it can react to other models' notifications and notify its own
 * observers.
 */
using System.Collections.Generic;
using Astrolords.Datatypes;
using AstroLords.Base.Buildings.Starbase;
using AstroLords.Cards;
using AstroLords.Domain;
using AstroLords.OortCloud;
using AstroLords.Observers;
using AstroLords.Buffs;
using ClientController.GameEvents;

namespace AstroLords.Base.Buildings
{
    /// <summary>
    /// Inherits the building view, so the starbase also has building ids, level and configs.
    /// </summary>
    public interface IReadonlyStarbaseModel : IReadonlyBuildingModel, IObserver, IObservable
    {
        IReadonlyCardsHolder CardsHolder { get; }
        IReadonlyStarbaseSwitch Switch { get; }

        /// <summary>
        /// The full and existing sequences are exposed apart from each other, each with its own
        /// count below.
        /// </summary>
        IEnumerable<IReadonlyStarbaseCannonModel> Cannons { get; }
        IEnumerable<IReadonlyStarbaseCannonModel> ExistingCannons { get; }

        /// <summary>
        /// Takes an int index; each equipment model also exposes its own index.
        /// </summary>
        IReadonlyStarbaseCannonModel GetCannonByIndex(int ind);

        IEnumerable<IReadonlyStarbaseRadarModel> Radars { get; }
        IEnumerable<IReadonlyStarbaseRadarModel> ExistingRadars { get; }
        IReadonlyStarbaseRadarModel GetRadarByIndex(int ind);

        /// <summary>
        /// Card capacities for officers, improves and artefacts.
        /// </summary>
        int OfficersCapacity { get; }
        int ImprovesCapacity { get; }
        int ArtefactsCapacity { get; }

        /// <summary>
        /// WeaponLimit, HealthLimit and RadarRadius have BuffableInt counterparts at the end of the
        /// interface.
        /// </summary>
        int WeaponLimit { get; }
        int HealthLimit { get; }

        int RadarRadius { get; }
        int ShellsCount { get; }

        int CannonsCount { get; }
        int RadarsCount { get; }
        /// <summary>
        /// Working counts are reported apart from the total and existing counts.
        /// </summary>
        int WorkingCannonsCount { get; }
        int WorkingRadarsCount { get; }
        int ExistingCannonsCount { get; }
        int ExistingRadarsCount { get; }

        bool Enabled { get; }
        /// <summary>
        /// RadarData2 holds raw CommandData, while RadarContents is a RadarModel.
        /// </summary>
        CommandData RadarData2 { get; }
        RadarModel RadarContents { get; }
        ShipType ShipType { get; }

        bool RadarCanBeShown { get; }

        /// <summary>
        /// Builds a List of buff config and descriptor pairs from the starbase.
        /// </summary>
        List<BuffConfigAndDescriptorPair> CalcBuffsFromStarbase();

        BuffableInt HealthLimitBuffable { get; }
        BuffableInt WeaponLimitBuffable { get; }
        BuffableInt RadarRadiusBuffable { get; }
    }
}
