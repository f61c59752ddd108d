/*
 * Parses what an exploration mission returned: the entity type found, the surviving pilots and,
 * when present, a resource container. Mineral and microchip counts, identifiables and the surprise
 * count are taken from the container once, at construction. Credits and tritium are read from it
 * on each access.
 */
using System;
using System.Collections.Generic;
using Astrolords.Datatypes;
using AstroLords.Cards;
using AstroLords.Domain.OortCloud;

namespace AstroLords.Domain.Missions.Result
{
    /**
   * Represents information about returned result of exploration mission.
   */
    public class ExplorationMissionResult : BaseMissionResult
    {

        /**
       * Type of result (MISSION reward).
       */
        public readonly OortEntityType type;
        /**
       * Remaining pilots count.
       */
        public readonly int remainingPilots;
        /**
       * Container holding all resources received by the mission.
       */
        public readonly EntityContainer resources;

        /**
         * Stores quantity of minerals resource from resources property.
         */
        private int _minerals;
        /**
         * Stores quantity of microchips resource from resources property.
         */
        private int _microchips;
        
        private int _surprisesCount;
        public List<CardModel> Identifiables;

        private string _emptyAsteroidId;

        /// <summary>
        /// remainingPilots stays 0 and resources null, so GetFormatedResultType reports failure and
        /// every count is 0.
        /// </summary>
        public ExplorationMissionResult(OortEntityType type)
        {
            this.type = type;
        }

        public ExplorationMissionResult(CommandData data) : base(data)
        {
            // A missing type becomes NOTHING.
            type = data.ContainsKey("type") ? EnumUtils.parse<OortEntityType>(data.GetInt("type")) : OortEntityType.NOTHING;
            remainingPilots = data.GetInt("remainingPilots");
            // Without resources, Identifiables stays null, the counts stay 0, the alien name stays
            // empty and the asteroid id stays null.
            if (data.ContainsKey("resources"))
            {
                // The alien name and asteroid id are kept only for their matching type, and only
                // inside a resources entry.
                if (type == OortEntityType.ALIEN_ASTEROID && data.ContainsKey("alien")) {
                    _alienName = data.GetString("alien");
                }

                if (type == OortEntityType.EMPTY_ASTEROID && data.ContainsKey("asteroidId")) {
                    _emptyAsteroidId = data.GetString("asteroidId");
                }
                resources = new EntityContainer(data.GetCommandData("resources"), true, false);
                _minerals = resources.GetQuantityInEntityType(EntityType.Minerals);
                _microchips = resources.GetQuantityInEntityType(EntityType.Microchip);
                _surprisesCount = 0;
                Identifiables = new List<CardModel>();
                foreach (CardModel identifiable in resources.Identifiables)
                {
                    Identifiables.Add(identifiable);
                }
                // Counts up once per unit, so the result equals the surprise quantity: a quantity
                // of 3 gives 3, and zero or a negative quantity gives 0.
                for (int i = 0; i < resources.GetQuantityInEntityType(EntityType.Surprise); i++) {
                    _surprisesCount++;
                }
            }
        }

        private string _alienName = string.Empty;

        public string AlienName { get { return _alienName; } }
        public string EmptyAsteroidId { get { return _emptyAsteroidId; } }

        public string GetFormatedResultType
        {
            get
            {
                // Zero surviving pilots overrides the type; for example, EMPTY_ASTEROID with 0
                // pilots shows the failure text.
                if (remainingPilots < 1) {
                    return AstroLordsLocalization.getValue("MISSION_FAILED");
                } else {
                    // The type name serves as the localization key.
                    return AstroLordsLocalization.getValue(type.ToString());
                }
            }
        }

        public int GetMineralCount
        {
            get
            {
                return _minerals;
            }
        }

        /**
        * Obtain microchip count.
        */
        public int GetMicrochipCount
        {
            get
            {
                return _microchips;
            }
        }

        /**
        * Obtain credits count.
        */
        public int GetCreditsCount
        {
            get
            {
                return resources != null ? resources.GetQuantityInEntityType(EntityType.Credits) : 0;
            }
        }

        /**
        * Obtain tritium count.
        */
        public int GetTritiumCount
        {
            get
            {
                return resources != null ? resources.GetQuantityInEntityType(EntityType.Tritium) : 0;
            }
        }

        public int GetSurprisesCount {
            get {
                return _surprisesCount;
            }
        }
    }
}
