/*
 * Holds resources taken in a robbery. The data constructor wraps the data in an entity container
 * and caches per-type counts and identifiables from it. Setting Container later does not refresh
 * those cached fields, and the parameterless constructor leaves the container null and every count
 * 0.
 */
using System;
using Astrolords.Datatypes;
using AstroLords.Cards;

namespace AstroLords.Domain.Missions.Result
{
    public class RobbedResult
    {
        [Obsolete]
        public AstroLords.Cards.CardsHolder Identifiables { get; set; }
        
        [Obsolete]public int minerals;
        [Obsolete]public int shells;
        [Obsolete]public int microchips;
        [Obsolete]public int minibots;
        [Obsolete]public int tritiy;
        private EntityContainer _container;

        public RobbedResult()
        {
        }

        public RobbedResult(CommandData data) {

            _container = new EntityContainer(data, true, false);

            minerals = _container.GetQuantityInEntityType(EntityType.Minerals);
            // Shells are summed over the whole Shell category, not a single type.
            shells = _container.GetQuantityByCategory(EntityCategory.Shell);
            microchips = _container.GetQuantityInEntityType(EntityType.Microchip);
            minibots = _container.GetQuantityInEntityType(EntityType.Minibot);
            tritiy = _container.GetQuantityInEntityType(EntityType.Tritium);

            Identifiables = _container.Identifiables;

        }

        /// <summary>
        /// Obtain container of robbed resources.
        /// </summary>
        public EntityContainer Container
        {
            get { return _container;  }
            set { _container = value; }
        }
    }
}
