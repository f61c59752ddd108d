/*
 * Loads the premium services catalog: a table of named durations, then one PremiumServiceConfig
 * per service, then the names of the subscription and account bundles, found by service type. The
 * outer constructor sets the static Instance and fills Intervals before any service is parsed,
 * because each service constructor looks up its interval names through Instance. Static helpers
 * then report which service names a bundle covers and whether the server offers a subscription.
 * Each service config exposes its prices, allowed intervals, localized texts and whether it may be
 * offered now. Both the flat prices and the prices per interval store only the deuterium amount of
 * their price entries.
 */
namespace AstroLords.Premium
{
    using Astrolords.Datatypes;
    using AstroLords.Buffs;
    using AstroLords.Domain;
    using AstroLords.Domain.Premium;
    using Assets.Scripts.AstroLords.Config;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

    public class PremiumServicesConfig : BaseDataConfigInfo
    {
        /// <summary>
        /// Points at the most recently constructed config; service parsing and
        /// GetAllServicesInService both read it.
        /// </summary>
        public static PremiumServicesConfig Instance;
        /// <summary>
        /// Holds the service configs, keyed by the names used in the "services" node.
        /// </summary>
        public readonly Dictionary<string, PremiumServiceConfig> Configs;
        /// <summary>
        /// Lists the service names in the order the "services" node enumerated them.
        /// </summary>
        public readonly List<string> ServiceNames;
        /// <summary>
        /// Holds the named durations from the "intervals" node; a service's interval prices are
        /// looked up against this table.
        /// </summary>
        public readonly Dictionary<string, long> Intervals;
        /// <summary>
        /// These two names are taken from the loaded services by their type; each stays unchanged
        /// when no service has the matching type.
        /// </summary>
        public static string PremiumSubscriptionServiceName;
        public static string PremiumAccountName;
        /// <summary>
        /// These are fixed service name strings that code can compare against the names loaded into
        /// Configs.
        /// </summary>
        public static string IncreaseEspionageSlotsLimit = "INCREASING_SPY_MISSION_LIMIT";
        public static string AccelerateScienceServiceName = "SCIENCE_ACCELERATION";
        public static string BoostPowerPlantsName = "POWER_PLANT_ACCELERATION";
        public static string BoostWeaponProductioName = "SHELL_ACCELERATION";
        public static string AutoEspionageServiceName = "AUTO_ESPIONAGE";
        public static string AutoExplorationServiceName = "AUTO_EXPLORATION";
        public static string AutoPurchaseSlotsServiceName = "INCREASING_AUTO_PURCHASE_SLOTS_LIMIT";
        public static string IncreaseContactListServiceName = "INCREASING_COMMON_CONTACT_LIST_MAX_SIZE";
        public static string IncreaseIgnoreListServiceName = "INCREASING_IGNORE_CONTACT_LIST_MAX_SIZE";
        public static string AutoEquipShellsServiceName = "AUTO_EQUIP_WEAPONS";
        public static string AutoEquipMinibotsServiceName = "AUTO_EQUIP_MINIBOTS";
        public static string SellingSlotsLimitName = "INCREASING_SELLING_SLOTS_LIMIT";
        public static string BoostMinesName = "MINE_ACCELERATION";
        public static string IncreasingReplayLimit = "INCREASING_BATTLE_REPLAY_LIMIT";
        public static string HideAsteroidInRadar = "HIDE_ASTEROID";
        public static string AutoEquipStarbaseServiceName = "AUTO_EQUIP_STARBASE_WEAPONS";
        public static string IncreasingUnionLimit = "INCREASING_UNION_LIMIT";
        public readonly long AlarmAt = 0x5265c00L;

        public PremiumServicesConfig(CommandData data) : base(data)
        {
            // This must run before the service loop below, because each PremiumServiceConfig reads
            // Instance.Intervals.
            Instance = this;
            this.Intervals = new Dictionary<string, long>();
            CommandData intervalsData = data.GetCommandData("intervals");
            foreach (string intervalName in intervalsData.GetKeys())
            {
                this.Intervals.Add(intervalName, intervalsData.GetLong(intervalName));
            }
            this.ServiceNames = new List<string>();
            this.Configs = new Dictionary<string, PremiumServiceConfig>();
            CommandData servicesData = data.GetCommandData("services");
            foreach (string serviceName in servicesData.GetKeys())
            {
                this.Configs.Add(serviceName, new PremiumServiceConfig(serviceName, servicesData.GetCommandData(serviceName)));
                this.ServiceNames.Add(serviceName);
            }
            // If several services share a bundle type, the one enumerated last sets the static
            // name.
            foreach (PremiumServiceConfig config in this.Configs.Values)
            {
                if (config.Type == PremiumServiceType.PREMIUM_SUBSCRIPTION)
                {
                    PremiumSubscriptionServiceName = config.Name;
                }
                if (config.Type == PremiumServiceType.PREMIUM_ACCOUNT)
                {
                    PremiumAccountName = config.Name;
                }
            }
        }

        /// <summary>
        /// Returns the duration stored for key, or logs a message and returns 0 when the key is
        /// unknown.
        /// </summary>
        public long GetIntervalByKey(string key)
        {
            if (this.Intervals.ContainsKey(key))
            {
                return this.Intervals[key];
            }
            Debug.Log("NO Interval with this key");
            return 0L;
        }

        /// <summary>
        /// Maps the enum from the Domain.Premium namespace to a service name string; a type without
        /// a case falls through to a fixed message string rather than null.
        /// </summary>
        public static string LegacyServiceTypeToName(AstroLords.Domain.Premium.PremiumServiceType type)
        {
            switch (type)
            {
                case AstroLords.Domain.Premium.PremiumServiceType.ACCELERATE_SCIENCE:
                    return AccelerateScienceServiceName;

                case AstroLords.Domain.Premium.PremiumServiceType.AUTO_ESPIONAGE:
                    return AutoEspionageServiceName;

                case AstroLords.Domain.Premium.PremiumServiceType.AUTO_EXPLORATION:
                    return AutoExplorationServiceName;

                case AstroLords.Domain.Premium.PremiumServiceType.INCREASING_AUTO_PURCHASE_SLOTS_LIMIT:
                    return AutoPurchaseSlotsServiceName;

                case AstroLords.Domain.Premium.PremiumServiceType.INCREASING_COMMON_CONTACT_LIST_MAX_SIZE:
                    return IncreaseContactListServiceName;

                case AstroLords.Domain.Premium.PremiumServiceType.INCREASING_IGNORE_CONTACT_LIST_MAX_SIZE:
                    return IncreaseIgnoreListServiceName;

                case AstroLords.Domain.Premium.PremiumServiceType.PREMIUM_ACCOUNT:
                    return PremiumSubscriptionServiceName;
            }
            return "no name for this legacy science type";
        }

        /// <summary>
        /// The result always starts with the given name. When that name equals the subscription or
        /// account bundle name (an ordinal, case-sensitive comparison), every service flagged for
        /// that bundle is appended; a plain service "X" gives just ["X"]. This method needs
        /// Instance to be loaded.
        /// </summary>
        public static List<string> GetAllServicesInService(string serviceName)
        {
            List<string> list = new List<string>();
            list.Add(serviceName);
            if (string.CompareOrdinal(serviceName, PremiumSubscriptionServiceName) == 0)
            {
                foreach (string name in Instance.Configs.Keys)
                {
                    if (Instance.Configs[name].IsInPremiumSubscription)
                    {
                        list.Add(name);
                    }
                }
            }
            else if (string.CompareOrdinal(serviceName, PremiumAccountName) == 0)
            {
                foreach (string name in Instance.Configs.Keys)
                {
                    if (Instance.Configs[name].IsInPremiumAccount)
                    {
                        list.Add(name);
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// True once a service of type PREMIUM_SUBSCRIPTION has been loaded.
        /// </summary>
        public static bool ServerWithSubscription
        {
            get
            {
                return !string.IsNullOrEmpty(PremiumSubscriptionServiceName);
            }
        }

        /// <summary>
        /// Holds one service's settings; its constructor needs PremiumServicesConfig.Instance with
        /// Intervals already filled.
        /// </summary>
        public class PremiumServiceConfig
        {
            public readonly string Name;
            /// <summary>
            /// AllowedFromDate and AllowedBeforeDate bound when the service may be offered and are
            /// compared with the server tick; each stays 0 when its key is absent.
            /// </summary>
            public readonly long AllowedFromDate;
            public readonly long MaxDurationTo;
            public readonly long AllowedBeforeDate;
            public readonly bool Durable;
            public readonly PremiumServiceType Type;
            public readonly bool IsInPremiumSubscription;
            public readonly bool IsInPremiumAccount;
            /// <summary>
            /// Defaults to 1 when "maxQuantity" is absent.
            /// </summary>
            public readonly int MaxQuantity;
            /// <summary>
            /// Holds the buff settings from the optional "buffs" array, and stays an empty list
            /// when that array is absent.
            /// </summary>
            private List<BuffConfig> _buffsConfig;
            /// <summary>
            /// This is the flat deuterium price for non-durable services, read through Price.
            /// </summary>
            private int _price;
            /// <summary>
            /// Maps each priced interval name to its deuterium price.
            /// </summary>
            private Dictionary<string, int> _pricesPerIntervals;
            /// <summary>
            /// Holds the name of the shortest priced interval, and stays null when no prices per
            /// interval are given.
            /// </summary>
            public readonly string AutoProlongIntervalName;

            public PremiumServiceConfig(string name, CommandData data)
            {
                this.Name = name;
                if (data.ContainsKey("allowedFrom"))
                {
                    this.AllowedFromDate = data.GetLong("allowedFrom");
                }
                if (data.ContainsKey("allowedTo"))
                {
                    this.AllowedBeforeDate = data.GetLong("allowedTo");
                }
                this.Durable = data.GetBool("durable");
                if (data.ContainsKey("maxDurationTo"))
                {
                    this.MaxDurationTo = data.GetLong("maxDurationTo");
                }
                this._buffsConfig = new List<BuffConfig>();
                if (data.ContainsKey("buffs"))
                {
                    this.AddBuffsFromConfig(data.GetArray("buffs"));
                }
                if (data.ContainsKey("maxQuantity"))
                {
                    this.MaxQuantity = data.GetInt("maxQuantity");
                }
                else
                {
                    this.MaxQuantity = 1;
                }
                // Enum.Parse throws if the "type" string is not a PremiumServiceType member name.
                this.Type = (PremiumServiceType) Enum.Parse(typeof(PremiumServiceType), data.GetString("type"));
                // A durable service with a quantity other than 1 is only logged; construction
                // continues.
                if (this.Durable && (this.MaxQuantity != 1))
                {
                    Debug.LogError("premium service with non-single MaxQuantity can't de durable, service name = " + this.Name);
                }
                if (data.ContainsKey("inPremiumSubscription"))
                {
                    this.IsInPremiumSubscription = data.GetBool("inPremiumSubscription");
                }
                if (data.ContainsKey("inPremiumAccount"))
                {
                    this.IsInPremiumAccount = data.GetBool("inPremiumAccount");
                }
                // Tracks the shortest interval seen so that AutoProlongIntervalName ends on it;
                // for intervals of lengths 7 and 30 it picks the 7. On equal lengths the first one
                // is kept, because the comparison is strict.
                long shortestInterval = long.MaxValue;
                this._pricesPerIntervals = new Dictionary<string, int>();
                if (data.ContainsKey("pricesPerIntervals"))
                {
                    CommandData pricesData = data.GetCommandData("pricesPerIntervals");
                    foreach (string intervalName in pricesData.GetKeys())
                    {
                        if (!PremiumServicesConfig.Instance.Intervals.ContainsKey(intervalName))
                        {
                            Debug.LogError(string.Format("configPremiumServices.json is wrong, service {0} has interval {1}, which is not allowed", this.Name, intervalName));
                        }
                        // Only the deuterium amount of each price entry is stored.
                        this._pricesPerIntervals.Add(intervalName, new EntityContainer(pricesData.GetCommandData(intervalName)).Deuterium);
                        long interval = PremiumServicesConfig.Instance.Intervals[intervalName];
                        if (interval < shortestInterval)
                        {
                            shortestInterval = interval;
                            this.AutoProlongIntervalName = intervalName;
                        }
                    }
                }
                if (data.ContainsKey("price"))
                {
                    this._price = new EntityContainer(data.GetCommandData("price")).Deuterium;
                }
            }

            /// <summary>
            /// The foreach casts each array element to CommandData and turns it into a BuffConfig.
            /// </summary>
            private void AddBuffsFromConfig(ArrayList buffsArray)
            {
                foreach (CommandData commandData in buffsArray)
                {
                    this._buffsConfig.Add(new BuffConfig(commandData));
                }
            }

            /// <summary>
            /// Returns the lowest price across all intervals; for example, prices 30 and 20 give
            /// 20. It returns -1 for a non-durable service (with an error log) or when no interval
            /// prices exist.
            /// </summary>
            public int GetMinimalPrice()
            {
                if (!this.Durable)
                {
                    Debug.LogError("cant access PremiumServiceConfig.GetPricePerInterval for not durable service. Code should use only PremiumServiceConfig.Price");
                    return -1;
                }
                if ((this._pricesPerIntervals == null) || (this._pricesPerIntervals.Values == null))
                {
                    return -1;
                }
                if (this._pricesPerIntervals.Values.Count == 0)
                {
                    return -1;
                }
                int minimalPrice = int.MaxValue;
                foreach (int price in this._pricesPerIntervals.Values)
                {
                    if (minimalPrice > price)
                    {
                        minimalPrice = price;
                    }
                }
                return minimalPrice;
            }

            /// <summary>
            /// Returns -1 with an error for non-durable services; for a null, empty or unpriced
            /// interval name it returns int.MaxValue instead.
            /// </summary>
            public int GetPricePerInterval(string premiumServiceIntervalName)
            {
                if (!this.Durable)
                {
                    Debug.LogError("cant access PremiumServiceConfig.GetPricePerInterval for not durable service. Code should use only PremiumServiceConfig.Price");
                    return -1;
                }
                if (!string.IsNullOrEmpty(premiumServiceIntervalName) && this._pricesPerIntervals.ContainsKey(premiumServiceIntervalName))
                {
                    return this._pricesPerIntervals[premiumServiceIntervalName];
                }
                return int.MaxValue;
            }

            /// <summary>
            /// Returns a new list of the priced interval names, so changing it does not touch the
            /// config.
            /// </summary>
            public List<string> GetAllowedIntervalNames()
            {
                List<string> list = new List<string>();
                foreach (string intervalName in this._pricesPerIntervals.Keys)
                {
                    list.Add(intervalName);
                }
                return list;
            }

            /// <summary>
            /// Formats each name into the "PREMIUM_INTERVALS_{0}" localization key, in the same
            /// order as GetAllowedIntervalNames.
            /// </summary>
            public List<string> GetLocalisedAllowedIntervalNames()
            {
                List<string> list = new List<string>();
                foreach (string intervalName in this.GetAllowedIntervalNames())
                {
                    list.Add(AstroLordsLocalization.getFormat("PREMIUM_INTERVALS_{0}", new object[] { intervalName }));
                }
                return list;
            }

            public string GetLocalizedDescription()
            {
                return AstroLordsLocalization.getFormat("PREMIUM_SERVICES_{0}_DESCRIPTION", new object[] { this.Name });
            }

            /// <summary>
            /// When localization hands back the key itself, the picture counts as missing and a
            /// fixed placeholder text is returned.
            /// </summary>
            public string GetLocalizedIcon()
            {
                string pictureKey = string.Format("PREMIUM_SERVICES_{0}_PICTURE", this.Name);
                string picture = AstroLordsLocalization.getValue(pictureKey);
                if (string.CompareOrdinal(pictureKey, picture) == 0)
                {
                    return "no pic in localization";
                }
                return picture;
            }

            public string GetLocalizedTitle()
            {
                return AstroLordsLocalization.getFormat("PREMIUM_SERVICES_{0}_NAME", new object[] { this.Name });
            }

            /// <summary>
            /// Returns the live list, so changes made by callers affect this config.
            /// </summary>
            public List<BuffConfig> BuffsConfig
            {
                get
                {
                    return this._buffsConfig;
                }
            }

            /// <summary>
            /// Every type except APPLYABLE_ON_BASE and APPLYABLE_ON_GENERAL counts as global,
            /// including NONE and both premium bundle types.
            /// </summary>
            public bool IsGlobal
            {
                get
                {
                    if ((this.Type != PremiumServiceType.APPLYABLE_ON_BASE) && (this.Type != PremiumServiceType.APPLYABLE_ON_GENERAL))
                    {
                        return true;
                    }
                    return false;
                }
            }

            /// <summary>
            /// Durable services must use the interval prices; reading Price on them logs an error
            /// and returns -1.
            /// </summary>
            public int Price
            {
                get
                {
                    if (this.Durable)
                    {
                        Debug.LogError("cant access PremiumServiceConfig.Price for durable service. Code should use only prices per durations");
                        return -1;
                    }
                    return this._price;
                }
            }

            /// <summary>
            /// The date window is checked first, so the show-all graphics setting cannot offer a
            /// service outside it. After that, a required science from the visualization config
            /// hides the service until that science level is studied.
            /// </summary>
            public bool ProposingAllowed
            {
                get
                {
                    if (!this.ProposingAllowedAtCurrentDate)
                    {
                        return false;
                    }
                    if (GraphicsSettingBehaviour.ShowAllPremiumServices)
                    {
                        return true;
                    }
                    ConfigGeneralVisualization.PreiumServiceVisualizationConfig premiumService = ConfigGeneralVisualization.Instance.GetPremiumService(this.Name);
                    if ((premiumService != null) && ((premiumService.RequiredScience != null) && !AstroLords.Services.BaseService<AstroLords.Services.ScienceService>.instance.Storage.IsScienceStudied(premiumService.RequiredScience.name, premiumService.RequiredScience.level)))
                    {
                        return false;
                    }
                    return true;
                }
            }

            /// <summary>
            /// The start bound is inclusive and the end bound exclusive, and an end of 0 means no
            /// end; a window from 100 to 200 allows ticks 100 through 199.
            /// </summary>
            private bool ProposingAllowedAtCurrentDate
            {
                get
                {
                    if (this.AllowedFromDate > AppGlobalVariables.ServerTick)
                    {
                        return false;
                    }
                    return ((this.AllowedBeforeDate == 0L) || (this.AllowedBeforeDate > AppGlobalVariables.ServerTick));
                }
            }
        }

        [Beebyte.Obfuscator.Skip]
        public enum PremiumServiceType
        {
            GLOBAL = 4,
            NONE = -1,
            PREMIUM_ACCOUNT = 0,
            PREMIUM_SUBSCRIPTION = 1,
            APPLYABLE_ON_BASE = 3,
            APPLYABLE_ON_GENERAL = 2
        }
    }
}
