/*
 * Turns configuration data into production settings: per-level conveyor slot values, per-product
 * costs and requirements, and a sum of two product configs. DeserializeConfig fills one static
 * table keyed by product type, and GetConfig reads from that table, so configs are only found
 * after DeserializeConfig has run. ConveyorSlotConfig chains levels: each later level starts from
 * the previous level's values and replaces only the keys its data contains. ProductConfigSumm
 * overrides the virtual getters of ProductConfig to add two configs together. The obsolete Product
 * wraps a config's points, consumptions and price in buffable values bound to a player and a
 * predicates collection.
 */
using UnityEngine;
using System.Collections.Generic;

namespace BaseLogic
{
    /// <summary>
    /// Per-level settings of one conveyor slot; every field is readonly and is set once by one of
    /// the two constructors.
    /// </summary>
    public class ConveyorSlotConfig
    {
        public readonly int Performance;
        public readonly ProductConfig Product;
        public readonly int EnergyConsumption;
        public readonly int WorkersConsumption;
        public readonly int MaxOrderCount;
        public readonly int SimultaneousNumber;
        public readonly int OpensAtLevel;

        /// <summary>
        /// Builds the first level: all five numbers are read from inSlotConfig, and the opening
        /// level comes from the argument, not from the data.
        /// </summary>
        public ConveyorSlotConfig(ProductConfig inProduct, Astrolords.Datatypes.CommandData inSlotConfig, int inOpeningLevel)
		{
			this.Product = inProduct;
            OpensAtLevel = inOpeningLevel;
			Performance = inSlotConfig.GetInt("performance");
			EnergyConsumption = inSlotConfig.GetInt("energyConsumption");
			WorkersConsumption = inSlotConfig.GetInt("workersConsumption");
			MaxOrderCount = inSlotConfig.GetInt("maxOrderCount");
			SimultaneousNumber = inSlotConfig.GetInt("simultaneousNumber");
		}
         /// <summary>
         /// Builds a later level on top of inPeviousLevelConfig, which must be non-null because it
         /// is dereferenced for every fallback. Each key missing from the data keeps the previous
         /// value, so previous Performance 10 and EnergyConsumption 5 with data holding only
         /// performance 12 gives Performance 12 and EnergyConsumption 5.
         /// </summary>
         public ConveyorSlotConfig(ProductConfig inProduct, Astrolords.Datatypes.CommandData inSlotConfig, ConveyorSlotConfig inPeviousLevelConfig)
		{
			this.Product = inProduct;
            // The opening level is never read from later data, so every level in a chain keeps the
            // opening level of the first one.
            OpensAtLevel = inPeviousLevelConfig.OpensAtLevel;
			Performance = inSlotConfig.ContainsKey("performance") ? inSlotConfig.GetInt("performance") : inPeviousLevelConfig.Performance;
			EnergyConsumption = inSlotConfig.ContainsKey("energyConsumption") ? inSlotConfig.GetInt("energyConsumption") : inPeviousLevelConfig.EnergyConsumption;
			WorkersConsumption = inSlotConfig.ContainsKey("workersConsumption") ? inSlotConfig.GetInt("workersConsumption") : inPeviousLevelConfig.WorkersConsumption;
			MaxOrderCount = inSlotConfig.ContainsKey("maxOrderCount") ? inSlotConfig.GetInt("maxOrderCount") : inPeviousLevelConfig.MaxOrderCount;
			SimultaneousNumber = inSlotConfig.ContainsKey("simultaneousNumber") ? inSlotConfig.GetInt("simultaneousNumber") : inPeviousLevelConfig.SimultaneousNumber;
		}

        public override string ToString()
        {
            // The product name is shown as "-unidentified-" when the slot has no product.
            string productName = "-unidentified-";
            if (Product != null)
            {
                productName = Entity.EntityTypeToName(Product.ProductType);
            }

            return "[Conveyor Slot config] Product: " + productName
                + ", since level: " + OpensAtLevel
                + ", perfomance: " + Performance
                + ", workers: " + WorkersConsumption
                + ", energy: " + EnergyConsumption
                + ", max order: " + MaxOrderCount
                + ", simultaniosity: " + SimultaneousNumber;
        }
    }

    public class ProductConfig
    {
        /// <summary>
        /// One science prerequisite of a product: a tree category, a science name and a required
        /// level.
        /// </summary>
        public class ScienceRequirementsForProduct
        {
            public AstroLords.Domain.TreeScienceType Category;
            public string Name;
            public int Level;


            public ScienceRequirementsForProduct(Astrolords.Datatypes.CommandData data)
            {
                ApplyCommandData(data);
            }

            public void ApplyCommandData(Astrolords.Datatypes.CommandData data)
            {
                // System.Enum.Parse is case-sensitive here and throws if the category string is
                // not a member name of TreeScienceType.
                Category = (AstroLords.Domain.TreeScienceType)System.Enum.Parse(typeof(AstroLords.Domain.TreeScienceType),data.GetString("category"));
                Name = data.GetString("name");
                Level = data.GetInt("level");
            }
            public AstroLords.Domain.ScienceInfo GetScienceInfo()
            {
                // A new ScienceInfo is made on each call from Name and Level only; Category is not
                // passed on.
                return new AstroLords.Domain.ScienceInfo(Name, Level);
            }
        }

        /// <summary>
        /// One building prerequisite of a product; the building type is resolved from its name
        /// through Entity.NameToEntityType.
        /// </summary>
        public class BuildingRequirementForProduct
        {
            public BuildingRequirementForProduct(Astrolords.Datatypes.CommandData data)
            {
                ApplyCommandData(data);
            }

            public void ApplyCommandData(Astrolords.Datatypes.CommandData data)
            {
                BuildingType = Entity.NameToEntityType(data.GetString("type"));
                Level = data.GetInt("level");
            }
            public EntityType BuildingType { get; private set; }
            public int Level { get; private set; }
        }


        /// <summary>
        /// Static table shared by all callers: DeserializeConfig clears and refills it, and
        /// GetConfig reads it.
        /// </summary>
        private static readonly Dictionary<EntityType, ProductConfig> _productConfigsDictionary = new Dictionary <EntityType, ProductConfig>();

        private AstroLords.Domain.EntityContainer _price;
        private EntityType _productType;
        private long _points;
        private int _workersConsumption;
        private int _energyConsumption;
        private string _predicateString;
        private float _payback;
        private List<ScienceRequirementsForProduct> _scienceRequirements = new List<ScienceRequirementsForProduct>();
        private List<BuildingRequirementForProduct> _buildingRequirements = new List<BuildingRequirementForProduct>();

        /// <summary>
        /// Reads points and the nested consumption object (energy, workers) as required keys;
        /// science requirements, building dependencies and price are optional. Payback is not read
        /// from the product data but passed in by the caller.
        /// </summary>
        public ProductConfig(EntityType inProductType, float payback, Astrolords.Datatypes.CommandData inProductData)
        {
            _productType = inProductType;
            _points = inProductData.GetLong("points");
            Astrolords.Datatypes.CommandData consumption = inProductData.GetCommandData("consumption");
            _energyConsumption = consumption.GetInt("energy");
            _workersConsumption = consumption.GetInt("workers");
            
            
            _scienceRequirements.Clear();
            if (inProductData.ContainsKey("scienceRequirements"))
            {
                var scienceRequirements = inProductData.GetArray("scienceRequirements");

                
                foreach (Astrolords.Datatypes.CommandData scienceRequirement in scienceRequirements)
                {
                    var scienceRequirementObject = new ScienceRequirementsForProduct(scienceRequirement);
                    _scienceRequirements.Add(scienceRequirementObject);
                }
            }

            if (inProductData.ContainsKey("buildingDependencies"))
            {
                var buildingRequirements = inProductData.GetArray("buildingDependencies");
                
                foreach (Astrolords.Datatypes.CommandData buildingRequirement in buildingRequirements)
                {
                    var buildingRequirementObj = new BuildingRequirementForProduct(buildingRequirement);
                    _buildingRequirements.Add(buildingRequirementObj);
                }
            }

            // Without a price key an EntityContainer is still created, so Price is non-null for
            // every config built by this constructor and the price helpers below can use it.
            if (inProductData.ContainsKey("price"))
            {
                _price = new AstroLords.Domain.EntityContainer(inProductData.GetCommandData("price"));
            }
            else
            {
                _price = new AstroLords.Domain.EntityContainer(false);
            }
            _payback = payback;
        }
        /// <summary>
        /// Builds a config directly from values; both requirement lists stay empty, and the price
        /// container is stored as the same reference that was passed in.
        /// </summary>
        public ProductConfig(EntityType inType, long inPoints, int inEnergyConsumption, int inWorkersConsumption, AstroLords.Domain.EntityContainer price, float payback)
        {
            _productType = inType;
            _points = inPoints;
            _energyConsumption = inEnergyConsumption;
            _workersConsumption = inWorkersConsumption;
            _price = price;
            _payback = payback;
        }
        /// <summary>
        /// Used by subclasses such as ProductConfigSumm that override every getter; the fields keep
        /// their defaults apart from the two empty lists.
        /// </summary>
        protected ProductConfig()
        {

        }

        /// <summary>
        /// The getters are virtual so that ProductConfigSumm can compute combined values instead of
        /// returning these fields.
        /// </summary>
        public virtual AstroLords.Domain.EntityContainer Price
        {
            get
            {
                return _price;
            }
        }
        public virtual EntityType ProductType
        {
            get
            {
                return _productType;
            }
        }
        public virtual long Points
        {
            get
            {
                return _points;
            }
        }
        public virtual int WorkersConsumption
        {
            get
            {
                return _workersConsumption;
            }
        }
        public virtual int EnergyConsumption
        {
            get
            {
                return _energyConsumption;
            }
        }
        public virtual string PredicateString
        {
            get
            {
                return _predicateString;
            }
        }
        public virtual float Payback
        {
            get
            {
                return _payback;
            }
        }
        /// <summary>
        /// The stored list itself is returned, so callers that add or remove items change this
        /// config.
        /// </summary>
        public virtual List<ScienceRequirementsForProduct> ScienceRequirements
        {
            get
            {
                return _scienceRequirements;
            }
        }
        public virtual List<BuildingRequirementForProduct> BuildingRequirements
        {
            get
            {
                return _buildingRequirements;
            }
        }
        /// <summary>
        /// Rebuilds the whole table: the previous contents are cleared first, so each call replaces
        /// every config. One payback value, 0 when absent, is given to every product. Product
        /// entries are read from the productionRequirements object when that key exists, otherwise
        /// from the top level of inData.
        /// </summary>
        public static void DeserializeConfig(Astrolords.Datatypes.CommandData inData)
        {
            _productConfigsDictionary.Clear();
            float defaultpayback;
            if (inData.ContainsKey("payback"))
            {
                defaultpayback = inData.GetFloat("payback");
            }
            else
            {
                defaultpayback = 0;
            }

            if (inData.ContainsKey("productionRequirements"))
            {
                inData = inData.GetCommandData("productionRequirements");
            }
            // Every known entity type is tried by its name, and a config is made only for the
            // names present as keys; for example, a type whose name is a key under payback 1.5
            // gets a config with Payback 1.5.
            foreach (int typeRawValue in  Entity.EntityTypeDictionary.Keys)
            {
                EntityType type = (EntityType) typeRawValue;
                var entityStr = Entity.EntityTypeToName(type);
                if (inData.ContainsKey(entityStr))
                {
                    _productConfigsDictionary[type] = new ProductConfig(type, defaultpayback, inData.GetCommandData(entityStr));
                }
            }
        }
        /// <summary>
        /// Returns null for any type not loaded, so callers must check the result. Buildings and
        /// Minerals return null without a log entry; any other missing type logs a warning first.
        /// </summary>
        public static ProductConfig GetConfig(EntityType inProductType)
        {
            if (!_productConfigsDictionary.ContainsKey(inProductType))
			{
                if (Entity.EntityTypeToCategory(inProductType) == EntityCategory.Building)
                {
                    return null;
                }
                if (inProductType == EntityType.Minerals)
                {
                    return null;
                }
                Debug.LogWarning("No key " + Entity.EntityTypeToName(inProductType));
                return null;
            }
			else
			{
				return _productConfigsDictionary[inProductType]; 				
			}            
        }

        public override string ToString()
        {
            return "[Product config] Type: " + Entity.EntityTypeToName(ProductType)
                + ", points: " + Points
                + ", workers: " + WorkersConsumption
                + ", energy: " + EnergyConsumption
                + ", " + PriceToString();
        }
		
		public int GetPriceForEntity(EntityType inType)
		{
            // Looks up one entity type's quantity in the price container.
            return Price.GetQuantityInEntityType(inType);
		}
		
        public AstroLords.Domain.EntityContainer GetPricesCopy()
		{
		    // Returns Price.Clone(); Product seeds its buffable price dictionary from the
		    // Quantities of this result.
		    return Price.Clone();
		} 

        private string PriceToString()
        {
			return Price.ToString();
        }
    }

    /// <summary>
    /// Combines two product configs: numbers and payback are summed, requirement lists are joined,
    /// and the type and predicate string come from the first config. Each getter recomputes on
    /// every access, so later changes in either source show through.
    /// </summary>
    public class ProductConfigSumm : ProductConfig
    {
        ProductConfig _config1;
        ProductConfig _config2;
        
        public ProductConfigSumm(ProductConfig config1, ProductConfig config2)
		{
            _config1 = config1;
            _config2 = config2;

        }


        public override AstroLords.Domain.EntityContainer Price
        {
            get
            {
                // A new empty container receives both prices on each access, so callers never get
                // either source's own price container.
                AstroLords.Domain.EntityContainer newPrice = new AstroLords.Domain.EntityContainer(false);
                newPrice.Add(_config1.Price);
                newPrice.Add(_config2.Price);
                return newPrice;
            }
        }

        public override EntityType ProductType
        {
            get
            {
                return _config1.ProductType;
            }
        }
        public override long Points
        {
            get
            {
                // For example, points of 100 and 40 give 140.
                return _config1.Points+_config2.Points;
            }
        }
        public override int WorkersConsumption
        {
            get
            {
                return _config1.WorkersConsumption + _config2.WorkersConsumption;
            }
        }
        public override int EnergyConsumption
        {
            get
            {
                return _config1.EnergyConsumption + _config2.EnergyConsumption;
            }
        }
        public override string PredicateString
        {
            get
            {
                return _config1.PredicateString;
            }
        }
        public override float Payback
        {
            get
            {
                return _config1.Payback + _config2.Payback;
            }
        }
        public override List<ScienceRequirementsForProduct> ScienceRequirements
        {
            get
            {
                // A new list is built on each access, so adding to it leaves both source configs
                // unchanged; duplicates in the two sources are both kept.
                List<ScienceRequirementsForProduct> result = new List<ScienceRequirementsForProduct>();
                result.AddRange(_config1.ScienceRequirements);
                result.AddRange(_config2.ScienceRequirements);
                return result;
            }
        }
        public override List<BuildingRequirementForProduct> BuildingRequirements
        {
            get
            {
                List<BuildingRequirementForProduct> result = new List<BuildingRequirementForProduct>();
                result.AddRange(_config1.BuildingRequirements);
                result.AddRange(_config2.BuildingRequirements);
                return result;
            }
        }

    }

    [System.Obsolete]
    public class Product
    {
        /// <summary>
        /// Buffable wrappers around the configured values, created in InitializeBuffables with the
        /// keys POINTS, WORKERS_CONSUMPTION and ENERGY_CONSUMPTION.
        /// </summary>
        public AstroLords.Buffs.BuffableLong Points;
        public AstroLords.Buffs.BuffableInt WorkersConsumption;
        public AstroLords.Buffs.BuffableInt EnergyConsumption;
        private AstroLords.Buffs.BuffableDictionary _entitiesPriceDictionary;
        public readonly ProductConfig Configuration;
        private long _playerId;

        /// <summary>
        /// The config comes from the static table, so DeserializeConfig must already have loaded
        /// this type for Configuration to be non-null.
        /// </summary>
        public Product(EntityType inType, AstroLords.Buffs.PredicatesCollection parentMacros, long playerId)
        {
            // The player id is assigned before InitializeBuffables because every buffable is
            // created with it.
            _playerId = playerId;
            Configuration = ProductConfig.GetConfig(inType);
            InitializeBuffables(parentMacros);
        }
		
        public Product(ProductConfig inProductConfig, AstroLords.Buffs.PredicatesCollection parentMacros, long playerId)
        {
            _playerId = playerId;
            Configuration = inProductConfig;
			InitializeBuffables(parentMacros);
        }

        public int GetPriceForEntity(EntityType inType)
        {
			return _entitiesPriceDictionary.GetValue(inType);
        }
		
        public AstroLords.Buffs.BuffableDictionary GetPriceDictionary()
        {
            return _entitiesPriceDictionary;
        }

        /// <summary>
        /// Custom buffs reach only points and the two consumptions; the price dictionary is not
        /// changed here.
        /// </summary>
        public void AddCustomBuffs(List<AstroLords.Buffs.Buff> customBuffs)
        {
            Points.AddCustomBuffs(customBuffs);
            WorkersConsumption.AddCustomBuffs(customBuffs);
            EnergyConsumption.AddCustomBuffs(customBuffs);
        }
        
        public void ResetCustomBuffs()
        {
            Points.ClearCustomBuffs();
            WorkersConsumption.ClearCustomBuffs();
            EnergyConsumption.ClearCustomBuffs();
        }

        /// <summary>
        /// Each buffable starts from the configuration's base value and is tied to a key string,
        /// the player id and parentMacros. The price dictionary is seeded from a copy of the price
        /// quantities.
        /// </summary>
        private void InitializeBuffables(AstroLords.Buffs.PredicatesCollection parentMacros )
        {
            if (Configuration == null)
            {
                Debug.Log("No config in product!");
            }
            Points = new AstroLords.Buffs.BuffableLong(Configuration.Points, "POINTS", _playerId, parentMacros);
            WorkersConsumption = new AstroLords.Buffs.BuffableInt(Configuration.WorkersConsumption, "WORKERS_CONSUMPTION", _playerId, parentMacros);
            EnergyConsumption = new AstroLords.Buffs.BuffableInt(Configuration.EnergyConsumption, "ENERGY_CONSUMPTION", _playerId, parentMacros);
            _entitiesPriceDictionary = new AstroLords.Buffs.BuffableDictionary(Configuration.GetPricesCopy().Quantities, "PRICE", _playerId, parentMacros);
        }
    }
}
