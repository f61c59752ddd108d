/*
 * Parses the starbase part and the per-general part of a mission result. The starbase reader takes
 * spent units either from flat counters or from a resource container, then reads optional entries
 * for destroyed slots and cannons, state, enabled and level. The lord reader extends
 * ExtendedLordInfo: it parses ownership from a nested "lord" entry when present, and the battle
 * figures from the outer object.
 */
using Astrolords.Datatypes;
using AstroLords.Cards;
using AstroLords.Domain.Metadata;

namespace AstroLords.Domain.Missions.Result
{
    public class MissionResultStarbaseInfo : DomainObject
    {
        /**
         * Minibots count spent on the mission.
         */
        public readonly int spentMinibots;
        /**
         * Shells count spent on the mission.
         */
        public readonly int spentShells;
        /**
         * Radar slots count destroyed.
         */
        public readonly int destroyedRadarCount;
        /**
         * Cannons count destroyed.
         */
        public readonly int destroyedCannonCount;
        /**
         * Entity container that hold spent resources and units.
         */
        public readonly EntityContainer spent;
        /**
         * Starbase destroyed flag.
         */
        public readonly bool isStarbaseDestroyed;
        /**
         * Starbase disabled flag.
         */
        public readonly bool isStarbaseDisabled;

        public readonly int level;
        
        public MissionResultStarbaseInfo(CommandData data)
        {
            // "spent" is read without a check, so it must be present.
            CommandData spentData = data.GetCommandData("spent");
            spent = new EntityContainer(spentData);

            // Without a "resources" key, the counts come from flat "minibots" and "shells" fields;
            // with it, they come from the container, with shells summed by category.
            if (!spentData.ContainsKey("resources"))
            {
                spentMinibots = spentData.GetInt("minibots");
                spentShells = spentData.GetInt("shells");
            }
            else
            {
                spentMinibots = spent.GetQuantityInEntityType(EntityType.Minibot);
                spentShells = spent.GetQuantityByCategory(EntityCategory.Shell);
            }

            if (data.ContainsKey("slots"))
            {
                destroyedRadarCount = data.GetInt("slots");
            }

            if (data.ContainsKey("cannons"))
            {
                destroyedCannonCount = data.GetInt("cannons");
            }

            if (data.ContainsKey("destroyed"))
            {
                isStarbaseDestroyed = data.GetBool("destroyed");
            }

            // A state of 2 also marks the starbase destroyed, even when "destroyed" was false.
            if (data.GetInt("state", -1) == 2)
            {
                isStarbaseDestroyed = true;
            }

            // Without the key, the starbase is not counted as disabled.
            if (data.ContainsKey("enabled"))
            {
                isStarbaseDisabled = !data.GetBool("enabled");
            }

            if (data.ContainsKey("level"))
            {
                level = data.GetInt("level");
            }
        }

        /// <summary>
        /// Integer division gives one icon tier per five levels: levels 0 to 4 give
        /// starport_lvl1_ico, and level 12 gives starport_lvl3_ico.
        /// </summary>
        public string icon { get { return "starport_lvl" + (1 + level / 5) + "_ico"; } }

        public string GetLocalizeDestroyedCannonCount
        {
            get
            {
                return destroyedCannonCount + " " + AstroLordsLocalization.getValue("DESTROYED");
            }

        }

        public string GetLocalizeDestroyedRadarCount
        {
            get
            {
                return destroyedRadarCount + " " + AstroLordsLocalization.getValue("DESTROYED");
            }
        }
    }

    /**
  * Represents lord info using in MissionResult classes.
  */
    public class MissionResutLordInfo : ExtendedLordInfo
    {
        /**
         * Lord status.
         */
        public MissionLordState state;
        /**
       * Spent result.
       */
        public SpentResult spent;
        /**
       * Aliens killed by the general.
       */
        public int frags;
        /**
       * Experience on the battle by the general.
       */
        public int ernedExp;

        public CommandData lordData;

        public int shipMinibotCurrent;
        public int shipMinibotLinit;

        public MissionResutLordInfo(CommandData data, long playerId) : base(data, playerId)
        {
        }

        public override void ApplyCommandData(CommandData data, long playerId) {
            // Ownership data may be nested under "lord"; otherwise the whole object is used.
            if (data.ContainsKey("lord"))
            {
                lordData = data.GetCommandData("lord");
            }
            else
            {
                lordData = data;
            }

            // The base parse may replace playerId when it matches the current player.
            base.ApplyCommandData(lordData, playerId);

            // Unknown lords stop here, leaving state, ship figures, exp, spent and frags at their
            // defaults.
            if (IsUnknown) {
                return;
            }

            string name = data.GetString("name");
            EntityType type = (EntityType)data.GetInt("type");
            int level = data.GetInt("level");
            state = EnumUtils.parse<MissionLordState>(data.GetInt("state"));

            // "ship" and "spent" are read without checks, so known lords need both.
            CommandData shipData = data.GetCommandData("ship");
            shipMinibotCurrent = shipData.GetInt("minibots");
            shipMinibotLinit = shipData.GetInt("minibotsCapacity");

            ernedExp = data.GetInt("exp");

            CommandData spentData = data.GetCommandData("spent");
            spent = new SpentResult(spentData);

            // The image is chosen from the entity type before UpdateInfo applies the name, type,
            // level and image together.
            string imageId = SetNeedImageForLord(type);
            UpdateInfo(name, type, level, imageId);
            // frags stays 0 when the key is absent.
            if (data.ContainsKey("frags"))
            {
                frags = data.GetInt("frags");
            }
        }
    }
}
