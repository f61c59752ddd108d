/*
 * Loads the client's base and building balance data and serves it through one shared instance
 * reached by Instance and replaced by Reset. InitConfigURLs must fill the static
 * ConfigAssetsToDownload map before OnConfigsDownloaded runs. That method reads each listed JSON
 * from ConfigZipLoader by file name, turns it into CommandData keyed by ConfigType, and hands the
 * full set to Deserialize. Deserialize builds the spoil order, the normalization order, the
 * building configs, the upgrade prices, the scalar settings and one BaseConfig for each BaseType
 * found in the data. Until that pass runs, the dictionaries read by GetBaseConfig,
 * GetBuildingConfig and the spoil-order queries are null or empty.
 */
using System;
using Astrolords.Datatypes;
using System.Collections;
using System.Linq;
using AstroLords.Buffs;
using AstroLords.Configs;
using AstroLords.Domain;
using AstroLords.Features.Buildings;
using AstroLords.UI.Premium;
using Beebyte.Obfuscator;
using BaseLogic;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.GameCore.Buildings.LifeCycle;
using Assets.Scripts.AstroLords.Config.Constants;
using System.Collections.Generic;
using Assets.Scripts.Clean.Client.Core;
using Assets.Scripts.Clean.Client.Core.Configuration;
using Assets.Scripts.Clean.Client.Core.Databases;
using Assets.Scripts.Infrastructure.Balance;
using Assets.Scripts.Infrastructure.Balance.ConfigData;
using Assets.Scripts.Utilities;
using UnityEngine;

namespace Assets.Scripts.Clean.Configuration
{
    public class BasesConfig
    {

        /// <summary>
        /// Member names are the JSON keys. DeserializeUpgradePrices parses them with Enum.Parse,
        /// and Deserialize matches them with ToString, so renaming a member changes which config
        /// entry it reads.
        /// </summary>
        [SkipAttribute]
        public enum BaseType {
            NONE = 0,
            MAIN_DEFAULT = 1,
            MAIN_PREMIUM_1 = 2,
            MAIN_PREMIUM_2 = 3,
            MAIN_PREMIUM_3 = 4,
            SECONDARY_1 = 5,
            SECONDARY_2 = 6,
            SECONDARY_3 = 7,
            SECONDARY_PREMIUM_1 = 8,
            SECONDARY_PREMIUM_2 = 9,
            SECONDARY_PREMIUM_3 = 10,
            EMPTY = 11,
            ALIEN = 12,

        }

        
        
        
                /// <summary>
                /// Filled only by Deserialize, and only with the types whose names appear under
                /// "bases". It is null before that, so GetBaseConfig fails if it is called before
                /// configs are loaded.
                /// </summary>
                private          Dictionary<BaseType, BaseConfig>       Bases;
                /// <summary>
                /// Keyed by each config's own BuildingType, not by its JSON name. Deserialize
                /// clears it first, so a reload does not hit duplicate keys. Two names that yield
                /// the same BuildingType make Add throw.
                /// </summary>
                private readonly Dictionary<EntityType, BuildingConfig> _building = new Dictionary<EntityType, BuildingConfig>();
        
        
        
                public BasesConfig() {}
        
        
                public static bool IsMainOrSecondary(BaseType type)
                {
                    switch (type)
                    {
                        case BaseType.MAIN_DEFAULT:
                        case BaseType.MAIN_PREMIUM_1:
                        case BaseType.MAIN_PREMIUM_2:
                        case BaseType.MAIN_PREMIUM_3:
                            return true;
                    }
        
                    return false;
                }
        
        
                /// <summary>
                /// Deserialize alone sets these values. Before it runs they keep their defaults of
                /// 0 or null.
                /// </summary>
                public int                  SpoilInterval          { get; private set; }
                public int                  MaxNameLength          { get; private set; }
                public ChangeNamePriceConfig ChangeNameConfig       { get; private set; }
                public float                SpoilCoefficient       { get; private set; }
                public long                 RejectedAsteroidLifeTime   { get; private set; }
                public EntityContainer      RejectAsteroidPrice    { get; private set; }
                public EntityContainer      ExtendedLifeTimePrice  { get; private set; }
                public long                 ExtendedLifeTime       { get; private set; }
                public long LifetimeExpireUINotificationInterval { get; private set; }
                public long LifetimeExpireUINotificationInAdvanceInterval { get; private set; }
        
                /// <summary>
                /// An unknown type gets a new zeroed config with empty capacity and maxLifeTime of
                /// long.MaxValue. Its resource-position and buff fields stay null because neither
                /// Deserialize method runs on it.
                /// </summary>
                public BaseConfig GetBaseConfig(BaseType type)
                {
                    if (Bases.ContainsKey(type))
                        return Bases[type];
    
                    return new BaseConfig(0, 0, new Dictionary<EntityCategory, int>(), 0, 0, long.MaxValue);
                }
        
                /// <summary>
                /// Null until InitConfigURLs runs. OnConfigsDownloaded walks it to decide which
                /// files to read.
                /// </summary>
                public static Dictionary<string, ConfigType> ConfigAssetsToDownload;
        
                /// <summary>
                /// Each call replaces the map, so calling it again does not cause duplicate-key
                /// errors. Only the file name without extension is used later, so
                /// "configBases.json" is looked up as "configBases". Two of the keys come from
                /// ServiceUrlHelper.
                /// </summary>
                public static void InitConfigURLs()
                {
                    ConfigAssetsToDownload = new Dictionary<string, ConfigType>();
                    ConfigAssetsToDownload.Add("configBases.json", ConfigType.Bases);
                    ConfigAssetsToDownload.Add("configBuildings.json", ConfigType.Buildings);
                    ConfigAssetsToDownload.Add(ServiceUrlHelper.ConfigBuildingsUIUrl, ConfigType.BuildingsUI);
                    ConfigAssetsToDownload.Add("configBuildingsLifeCycle.json", ConfigType.LifeCycles);
                    ConfigAssetsToDownload.Add("configBuildingConveyers.json", ConfigType.Conveyors);
                    ConfigAssetsToDownload.Add("configConveyerProductions.json", ConfigType.Products);
                    ConfigAssetsToDownload.Add(ServiceUrlHelper.ErrorCodeLocalizationUrl, ConfigType.ErrorAlert);
                }

                /// <summary>
                /// OnConfigsDownloaded sets this to true before any file is read, not after.
                /// </summary>
                public bool IsDownloadedAllConfigs { get; private set; }
        
                /// <summary>
                /// ToString of each value is passed to the JSON converter. Every value needs an
                /// entry in ConfigAssetsToDownload, or the lookup in ProcessConfigsIfDownloaded
                /// throws.
                /// </summary>
                public enum ConfigType {
                    Bases,
                    Buildings,
                    LifeCycles,
                    Conveyors,
                    BuildingsUI,
                    Products,
                    ErrorAlert
                }
        
                private bool _isDownloadConfigsWasInitiated = false;
                /// <summary>
                /// Counts every stored file since the last OnConfigsDownloaded, including a file
                /// that replaced an earlier copy.
                /// </summary>
                private int _downloadedConfigsCount = 0;
                /// <summary>
                /// Recreated by each OnConfigsDownloaded and set to null after Deserialize, which
                /// releases the parsed CommandData.
                /// </summary>
                private Dictionary<ConfigType, CommandData> _downloadedConfigs;
    
                /// <summary>
                /// Maps each category under "spoilOrder" to its entity types, in file order.
                /// </summary>
                private Dictionary<EntityCategory, List<EntityType>> _spoilOrder;
        
                /// <summary>
                /// Created when the type is first used. Reset swaps in an empty instance, while
                /// callers that kept the old reference still see the old data.
                /// </summary>
                private static BasesConfig SingletonInstance = new BasesConfig();

                /// <summary>
                /// The outer key is each name under "prices" and the inner key each name beneath
                /// it, both parsed as BaseType.
                /// </summary>
                public Dictionary<BaseType, Dictionary<BaseType, EntityContainer>> AsteroidUpgradePrices;

                /// <summary>
                /// Throws KeyNotFoundException for a category that has no list. Use
                /// GetSpoiledCategories or CanBeSpoiled to check first.
                /// </summary>
                public IEnumerable<EntityType> GetSpoilOrder(EntityCategory category)
                {
                    return _spoilOrder[category];
                }
                
                public IEnumerable<EntityCategory> GetSpoiledCategories()
                {
                    return _spoilOrder.Keys;
                }

                /// <summary>
                /// Maps the type to its category. Returns false when that category has no order
                /// list, and otherwise does a linear search of that list.
                /// </summary>
                public bool CanBeSpoiled(EntityType type)
                {
                    var category = Entity.EntityTypeToCategory(type);
                    if (!_spoilOrder.ContainsKey(category))
                        return false;
                    
                    return _spoilOrder[category].Contains(type);
                }
        
                public static BasesConfig Instance
                {
                    get { return SingletonInstance; }
                }

                public static void Reset()
                {
                    SingletonInstance = new BasesConfig();
                }

                /// <summary>
                /// The list is new, so changing it does not change _building. The BuildingConfig
                /// objects inside it are still the shared ones.
                /// </summary>
                public IEnumerable<BuildingConfig> GetBuildingsListCopy()
                {
                    return new List<BuildingConfig>(_building.Values);
                }

                public BuildingConfig GetBuildingConfig(EntityType buildingType)
                {
                    if (!_building.ContainsKey(buildingType))
                        return null;

                    return _building[buildingType];
                }

                /// <summary>
                /// Both missing cases log an error and return null, so callers must check the
                /// result.
                /// </summary>
                public BuildingLevelConfig GetBuildingLevelConfig(EntityType buildingType, int level)
                {
                    if (!_building.ContainsKey(buildingType))
                    {
                        Debug.LogError(string.Format("_building does not have information about building type: \"{0}\"", buildingType));
                        return null;
                    }
        
                    BuildingLevelConfig result = _building[buildingType].GetLevelConfig(level);
                    if (result == null)
                    {
                        Debug.LogError(
                            string.Format("_building of type \"{0}\" does not have information about lvl: \"{1}\"",
                                buildingType, level));
                    }
        
                    return result;
                }

                /// <summary>
                /// Resets the flags, the count and the dictionary before reading, because
                /// OnFileDownloaded adds into the new dictionary. Each file is read in turn. A file
                /// that fails is only logged, so its ConfigType is then missing and the lookup in
                /// ProcessConfigsIfDownloaded throws KeyNotFoundException. ConfigController's
                /// processing runs before this class's own.
                /// </summary>
                public void OnConfigsDownloaded()
                {
                    _isDownloadConfigsWasInitiated = true;
                    IsDownloadedAllConfigs = true;
                    _downloadedConfigsCount = 0;
                    _downloadedConfigs = new Dictionary<ConfigType, CommandData>();
                    
                    foreach (var keyValue in ConfigAssetsToDownload)
                    {
                        DownloadFile(keyValue.Key, keyValue.Value);
                    }
                    ConfigController.Instance.ProcessConfigsIfDownloaded();
                    ProcessConfigsIfDownloaded();
                }

                /// <summary>
                /// Takes the deuterium amount from ExtendedLifeTimePrice, which is null until
                /// Deserialize runs.
                /// </summary>
                public OneTimePremiumPopUpData getExpireSecondaryPremiumService(GameObject receiver = null) {
                    return new OneTimePremiumPopUpData(OneTimePremiumType.EXPIRE_SECONDARY_ASTEROID, ExtendedLifeTimePrice.Deuterium, receiver, null);
                }

        /// <summary>
        /// Does no network access: it reads the JSON text from ConfigZipLoader. Each file has its
        /// own try/catch, so one failing file does not stop the rest. The catch logs the time of
        /// day and the config type.
        /// </summary>
        private void DownloadFile(string url, ConfigType configType)
        {
            try
            {
                // For example, "configBuildingsLifeCycle.json" becomes "configBuildingsLifeCycle".
                // For the ServiceUrlHelper entries, the last path segment without its extension is
                // used.
                string fileName = System.IO.Path.GetFileNameWithoutExtension(url);
                var jsonData = ConfigZipLoader.GetConfigJsonByName(fileName);
                
                OnFileDownloaded(configType, jsonData);
            }
            catch (Exception e)
            {
                Debug.LogError("[" + DateTime.Now.ToString("HH:mm:ss:fff") + "] Can`t download file " + configType);
                Debug.LogException(e);
            }
        }

        /// <summary>
        /// The ConfigType name is passed to the converter with the JSON. A second copy of the same
        /// type replaces the first after a warning, and it still raises the count.
        /// </summary>
        private void OnFileDownloaded(ConfigType configType, string jsonData)
        {
            CommandData metaData = CommandDataConverter.FromJsonStringToCommandData(jsonData, configType.ToString());
            lock (_downloadedConfigs)
            {
                if (_downloadedConfigs.ContainsKey(configType))
                {
                    Debug.LogWarning("Downloading config that is already downloaded: " + configType);
                    _downloadedConfigs.Remove(configType);
                }

                _downloadedConfigs.Add(configType, metaData);
            }
            
            _downloadedConfigsCount++;
        }

        public int DownloadedConfigsCount() {
            return _downloadedConfigsCount;
        }

        /// <summary>
        /// Returns early unless OnConfigsDownloaded has started a pass. Needs all seven ConfigType
        /// entries, because each one is indexed directly.
        /// </summary>
        private void ProcessConfigsIfDownloaded()
        {
            if (!_isDownloadConfigsWasInitiated || !IsDownloadedAllConfigs)
            {
                return;
            }

            IsDownloadedAllConfigs = true;
            
            Deserialize(_downloadedConfigs[ConfigType.Bases], 
                        _downloadedConfigs[ConfigType.Buildings], 
                        _downloadedConfigs[ConfigType.BuildingsUI], 
                        _downloadedConfigs[ConfigType.LifeCycles], 
                        _downloadedConfigs[ConfigType.Conveyors], 
                        _downloadedConfigs[ConfigType.Products],
                        _downloadedConfigs[ConfigType.ErrorAlert]);

            _downloadedConfigs = null;
        }
        
        /// <summary>
        /// Enum.Parse is case-sensitive and throws ArgumentException for names that are not
        /// BaseType members. For example, "prices": {"SECONDARY_1": {"SECONDARY_2": {...}}} gives
        /// AsteroidUpgradePrices[SECONDARY_1][SECONDARY_2], built as an EntityContainer from the
        /// inner object. A repeated outer or inner name would make Add throw.
        /// </summary>
        private void DeserializeUpgradePrices(CommandData data)
        {
            AsteroidUpgradePrices = new Dictionary<BaseType, Dictionary<BaseType, EntityContainer>>();

            var asteroidPricesCommand = data.GetCommandData("prices");
            foreach (var baseCategoryName in asteroidPricesCommand.GetKeys())
            {
                var prices = new Dictionary<BaseType, EntityContainer>();
                var baseType = (BaseType) Enum.Parse(typeof(BaseType), baseCategoryName);

                foreach (var currentPriceKey in asteroidPricesCommand.GetCommandData(baseCategoryName).GetKeys())
                {
                    var priceInfo = asteroidPricesCommand.GetCommandData(baseCategoryName).GetCommandData(currentPriceKey);
                    var currentBaseType = (BaseType) Enum.Parse(typeof(BaseType), currentPriceKey);
                    var price = new EntityContainer(priceInfo);
                    
                    prices.Add(currentBaseType, price);
                }

                AsteroidUpgradePrices.Add(baseType, prices);
            }
        }

        /// <summary>
        /// Both lists hold the same entries from "normalizationOrder", the second in reverse order.
        /// </summary>
        private List<EntityType> _normalizationOrder;
        private List<EntityType> _normalizationOrderReverse;
        
        public IEnumerable<EntityType> NormalizationOrder{get {return _normalizationOrder;}}
        public IEnumerable<EntityType> NormalizationOrderReverse{get {return _normalizationOrderReverse;}}
        
        /// <summary>
        /// The order of steps matters. _building is cleared first, then products, the spoil order,
        /// the normalization order, the conveyor slot price, and one BuildingConfig per name are
        /// built. CacheBranchRoots and SetBuildingCompletionPrice run only after every building is
        /// in _building. After that come the upgrade prices, the scalar settings and the per-base
        /// configs.
        /// </summary>
        private void Deserialize(CommandData inBaseConfig, CommandData inBuildingsConfig,
                                    CommandData inBuildingsUI, CommandData inLifeCyclesConfig,
                                    CommandData inConveyorsConfig, CommandData inProductsConfig, CommandData inAlertErrorLocalization)
        {
            _building.Clear();
            ProductConfig.DeserializeConfig(inProductsConfig);

            _spoilOrder = new Dictionary<EntityCategory, List<EntityType>>();
            
            var spoilOrder = inBaseConfig.GetCommandData("spoilOrder");

            foreach (var categoryKey in spoilOrder.GetKeys())
            {
                // Every category and entity name goes through Entity's name mapping. A misspelled
                // name is handled however that mapping handles it.
                var category = Entity.NameToEntityCategory(categoryKey);
                var categorySpoilOrder = new List<EntityType>();
                ArrayList spoilOrderArray = spoilOrder.GetArray(categoryKey);

                foreach (var buildingKey in spoilOrderArray)
                {
                    var buildingEntity = Entity.NameToEntityType((string) buildingKey);
                    categorySpoilOrder.Add(buildingEntity);
                }
                
                _spoilOrder.Add(category, categorySpoilOrder);
            }

            var buildingConfigs = inBuildingsConfig.GetCommandData("buildingConfigs");
            var buildingUI = inBuildingsUI.GetCommandData("buildingUI");
            var lifeCyclesConfig = inLifeCyclesConfig.GetCommandData("buildingLifeCycleConfigs");
            var conveyorsConfig = inConveyorsConfig.GetCommandData("buildingConveyersConfig");
            
            _normalizationOrder = new List<EntityType>();
            _normalizationOrderReverse = new List<EntityType>();

            var normalizationOrderArray = inBaseConfig.GetArray("normalizationOrder");
            foreach(var item in normalizationOrderArray)
            {
                var normalizationOrderEntity = Entity.NameToEntityType((string)item);
                _normalizationOrder.Add(normalizationOrderEntity);
                // Inserting at the front reverses the order: the input [A, B, C] gives
                // _normalizationOrder A, B, C and _normalizationOrderReverse C, B, A.
                _normalizationOrderReverse.Insert(0, normalizationOrderEntity);
            }
            
            // Writes to a global static, so this value outlives Reset until the next Deserialize
            // overwrites it.
            AppGlobalVariables.PriceForStartSecondConveyour = new EntityContainer(inConveyorsConfig.GetCommandData("premiumSlotPrice"));

            // Only the names in buildingConfigs create buildings. A name found only in the UI,
            // life cycle or conveyor sections is ignored. A name missing from one of those
            // sections gets null for that argument.
            var names = buildingConfigs.GetCopyOfDictonary().Keys;

            foreach (var name in names)
            {
                var config = new BuildingConfig(buildingConfigs.GetCommandDataOrNull(name),
                                                buildingUI.GetCommandDataOrNull(name),
                                                lifeCyclesConfig.GetCommandDataOrNull(name),
                                                conveyorsConfig.GetCommandDataOrNull(name));
                _building.Add(config.BuildingType, config);
            }
            
            BuildingConfig.CacheBranchRoots();
            BuildingConfig.SetBuildingCompletionPrice (inLifeCyclesConfig);
            DeserializeUpgradePrices(inBaseConfig);

            SpoilCoefficient = inBaseConfig.GetFloat("spoilCoefficient");
            SpoilInterval = inBaseConfig.GetInt("spoilInterval");

            // "asteroidRejection" is optional. When it is absent, both properties keep their
            // earlier values, which are 0 and null on a new instance.
            if (inBaseConfig.ContainsKey("asteroidRejection"))
            {
                var rejecting = inBaseConfig.GetCommandData("asteroidRejection");
                RejectedAsteroidLifeTime = rejecting.GetLong("duration");
                RejectAsteroidPrice = new EntityContainer(rejecting.GetCommandData("price"));
            }

            ExtendedLifeTimePrice = new EntityContainer(inBaseConfig.GetCommandData("extendedLifeTimePrice"));
            ExtendedLifeTime = inBaseConfig.GetLong("extendedLifeTime");

            // The two notification intervals are optional. A missing one becomes 0, and only a
            // plain log line is written, not an error.
            if (inBaseConfig.ContainsKey("lifetimeExpireNotificationInterval")) {
                LifetimeExpireUINotificationInterval = inBaseConfig.GetLong("lifetimeExpireNotificationInterval");
            }else {
                LifetimeExpireUINotificationInterval = 0;
                Debug.Log("lifetimeExpireNotificationInterval not found in bases config");
            }
            
            if (inBaseConfig.ContainsKey("lifetimeExpireNotificationInAdvanceInterval")) {
                LifetimeExpireUINotificationInAdvanceInterval = inBaseConfig.GetLong("lifetimeExpireNotificationInAdvanceInterval");
            }else {
                LifetimeExpireUINotificationInAdvanceInterval = 0;
                Debug.Log("lifetimeExpireNotificationInAdvanceInterval not found in bases config");
            }
            
            MaxNameLength = inBaseConfig.GetInt("nameMaxLength");
            
            ChangeNameConfig = new ChangeNamePriceConfig(inBaseConfig);
            
            
            // Walks every BaseType value, including NONE, EMPTY and ALIEN, and keeps only those
            // whose exact name is a key under "bases". Every other type falls back to the zeroed
            // config in GetBaseConfig.
            Bases = new Dictionary<BaseType, BaseConfig>();
            var allConfigs = inBaseConfig.GetCommandData("bases");
            
            foreach (BaseType value in Enum.GetValues(typeof(BaseType))) {
                if (!allConfigs.ContainsKey(value.ToString()))
	            {
                    continue;
	            }
                var baseConfig = allConfigs.GetCommandData(value.ToString());
                var storageCapacityCommand = baseConfig.GetCommandData("storageCapacity");
                Dictionary<string, object> storageCapacityPairs = storageCapacityCommand.GetCopyOfDictonary();
                Dictionary<EntityCategory, int> storageCapacity = new Dictionary<EntityCategory, int>();
                // The indexer assignment means that two keys mapping to the same category
                // overwrite each other, and the later one in enumeration order wins.
                foreach (string key in storageCapacityPairs.Keys) {
                    var category = Entity.NameToEntityCategory(key);
                    storageCapacity[category] = storageCapacityCommand.GetInt(key);
                }
                
                int energyGeneration = baseConfig.GetInt("energyGeneration");
                int researchPointsGeneration = baseConfig.GetInt("researchPointsGeneration");
                int mapMaxLines = baseConfig.GetInt("mapMaxLines");
                var minLifeTime = baseConfig.GetLong("minLifeTime");
                var maxLifeTime = baseConfig.GetLong("maxLifeTime");
                // The constructor takes mapMaxLines fourth, after the capacity map, which is not
                // the order the values are read here.
                BaseConfig newConfig = new BaseConfig(energyGeneration, researchPointsGeneration, storageCapacity, mapMaxLines, minLifeTime, maxLifeTime);                
                newConfig.DeserializeResourcePositionsInfo(baseConfig);
                newConfig.DeserializeBuffs(baseConfig);
                Bases.Add(value, newConfig);
            }
        }
        
        /// <summary>
        /// Holds one base type's generation rates, storage caps per category, life-time bounds, the
        /// hex positions that open as the main building levels up, and its buffs.
        /// </summary>
        public class BaseConfig
        {
            public readonly int EnergyGeneration;
            public readonly int ResearchPointsGeneration;
            public readonly int mapMaxLines;
            public readonly long minLifeTime;
            public readonly long maxLifeTime;
            public readonly Dictionary<EntityCategory, int> MaxCapacityDictionary;
            
            private List<HexPosition> _resourcePositions;
            /// <summary>
            /// Maps a main building level to the positions that become available at that level.
            /// </summary>
            private Dictionary<int, List<HexPosition>> _resourcePositionsOpenedForMainBuildingLevel;
            
            public List<BuffsContainer> Buffs;
            public List<BuffConfig> BuffConfigs;

            public BaseConfig(int energyGeneration, int researchPointsGeneration,
                                Dictionary<EntityCategory, int> maxCapacityDictionary, int mapMaxLines, long minLifeTime, long maxLifeTime)
            {
                EnergyGeneration = energyGeneration;
                ResearchPointsGeneration = researchPointsGeneration;
                MaxCapacityDictionary = maxCapacityDictionary;
                this.minLifeTime = minLifeTime;
                this.maxLifeTime = maxLifeTime;
                this.mapMaxLines = mapMaxLines;
            }

            public List<HexPosition> GetResourcePositions()
            {
                return _resourcePositions;
            }

            /// <summary>
            /// Collects every list whose level key is at or below mainBuildingLevel, in the
            /// dictionary's enumeration order, into a new list. For example, with keys 1:[a,b] and
            /// 3:[c], level 2 gives [a,b] and level 3 gives [a,b,c]. A level below every key gives
            /// an empty list.
            /// </summary>
            public List<HexPosition> GetOpenedResourcePositions(int mainBuildingLevel)
            {
                var result = new List<HexPosition>();
                foreach (int key in _resourcePositionsOpenedForMainBuildingLevel.Keys)
                {
                    if (key > mainBuildingLevel)
                    {
                        continue;
                    }
                    
                    var positions = _resourcePositionsOpenedForMainBuildingLevel[key];
                    foreach (var position in positions)
                    {
                        result.Add(position);
                    }
                }
                return result;
            }
            
            /// <summary>
            /// Compares hex.line with radius and hex.linePosition with shiftOnRadius, and returns
            /// the level of the first match. int.MaxValue means the hex is not in any level, so a
            /// check such as level &gt;= result never passes for it.
            /// </summary>
            public int GetResourceOpeningLevel(Hexagon hex)
            {
                foreach (int key in _resourcePositionsOpenedForMainBuildingLevel.Keys)
                {
                    foreach (var position in _resourcePositionsOpenedForMainBuildingLevel[key])
                    {
                        if (hex.line == position.radius && hex.linePosition == position.shiftOnRadius)
                        {
                            return key;
                        }
                    }
                }
                
                return int.MaxValue;
            }

            /// <summary>
            /// Each item must be an ArrayList whose first two elements are boxed ints, [radius,
            /// shiftOnRadius]. Extra elements are ignored. Fewer elements, or numbers boxed as
            /// another type, make the access or the cast throw.
            /// </summary>
            private List<HexPosition> DeserializeHexArray(ArrayList array)
            {
                var result = new List<HexPosition>();
                foreach (ArrayList item in array)
                {
                    HexPosition position;
                    position.radius = (int)item[0];
                    position.shiftOnRadius = (int)item[1];
                    result.Add(position);
                }
                
                return result;
            }
            
            /// <summary>
            /// Reads the key spelled "openningLinePositions", as it appears in the data. Each key
            /// is parsed as an int level, so "1" and "01" would clash on Add. _resourcePositions
            /// becomes the flat concatenation of all levels' positions.
            /// </summary>
            public void DeserializeResourcePositionsInfo(CommandData data)
            {
                _resourcePositions = new List<HexPosition>();
                _resourcePositions = new List<HexPosition>();
                _resourcePositionsOpenedForMainBuildingLevel = new Dictionary<int, List<HexPosition>>();

                var coordinatesCommand = data.GetCommandData("openningLinePositions");
                
                foreach (string key in coordinatesCommand.GetKeys())
                {
                    int lvl = int.Parse(key);
                    var positions = DeserializeHexArray(coordinatesCommand.GetArray(key));
                    
                    _resourcePositionsOpenedForMainBuildingLevel.Add(lvl, positions);

                    foreach (var position in positions)
                    {
                        _resourcePositions.Add(position);
                    }
                }
            }
            
            /// <summary>
            /// Both lists are non-null after any call, and "buffs" may be absent. Each array item
            /// makes one BuffsContainer and one BuffConfig, so Buffs[i] and BuffConfigs[i] come
            /// from the same entry.
            /// </summary>
            public void DeserializeBuffs(CommandData data)
            {
                Buffs = new List<BuffsContainer>();
                BuffConfigs = new List<BuffConfig>();
                if (!data.ContainsKey("buffs"))
                {
                    return;
                }

                var buffs = data.GetArray("buffs");
                foreach (CommandData item in buffs)
                {
                    var container = new BuffsContainer(item, true);
                    Buffs.Add(container);
                    BuffConfigs.Add(new BuffConfig(item));
                }
            }
            
            /// <summary>
            /// A mutable struct: lists hold copies, so changing a field on a value read from a list
            /// does not change the stored entry.
            /// </summary>
            public struct HexPosition 
            {
                public       int      radius;
                public       int      shiftOnRadius;
            }
        }
    }
}
