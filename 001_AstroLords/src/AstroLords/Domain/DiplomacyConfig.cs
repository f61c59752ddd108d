/*
 * Holds diplomacy slot limits, union offer limits and time intervals read from server config data,
 * and publishes the object built from data through the static Instance.
 */
using Astrolords.Datatypes;

namespace AstroLords.Domain
{
    public sealed class DiplomacyConfig : BaseDataConfigInfo
    {
        public readonly int aggressionLifeTimeIntervalInHours;
        public readonly long unionBreakingTimeInterval;
        public readonly int warSlotsLimit;
        public readonly int unionsNumLimit;
        public readonly int raidSlotsLimit;
        public readonly int inputUnionOffersNumLimit;
        public readonly int outputUnionOffersNumLimit;
        public readonly int attacksLimitAtSameAsteroidPerDay;
        public readonly long espionageBanishCooldownInterval;

        public readonly long baseInspectionCacheTimeInterval;

        public DiplomacyConfig()
        {

        }

        public DiplomacyConfig(CommandData data)
            : this()
        {
            // Only this constructor sets Instance; the parameterless one leaves it untouched.
            // Several fields read keys with other names: warSlotsLimit, unionsNumLimit and
            // raidSlotsLimit come from initialWarSlots, initialUnionSlots and initialRaidSlots.
            Instance = this;
            aggressionLifeTimeIntervalInHours = data.GetInt("aggressionLifeTimeIntervalInHours");
            unionBreakingTimeInterval = data.GetLong("unionBreakingTimeInterval");
            warSlotsLimit = data.GetInt("initialWarSlots");
            unionsNumLimit = data.GetInt("initialUnionSlots");
            raidSlotsLimit = data.GetInt("initialRaidSlots");
            inputUnionOffersNumLimit = data.GetInt("inputUnionOffersNumLimit");
            outputUnionOffersNumLimit = data.GetInt("outputUnionOffersNumLimit");
            attacksLimitAtSameAsteroidPerDay = data.GetInt("attacksLimitAtSameAsteroidPerDay");
            // The long intervals are stored exactly as received, with no unit conversion.
            espionageBanishCooldownInterval = data.GetLong("espionageBanishCooldownInterval");
            baseInspectionCacheTimeInterval = data.GetLong("baseInspectionCacheTimeInterval");
        }

        public static DiplomacyConfig Instance { get; private set; }
    }
}
