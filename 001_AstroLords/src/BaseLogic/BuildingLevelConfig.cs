/*
 * Holds one level of a building: worker and energy consumption, conveyor capacities, branches,
 * buffs, conveyor slots and lifecycle process costs. The parsing constructor reads this level's
 * key from the building, conveyor and lifecycle tables, and takes most omitted values from the
 * previous level's config. Each level therefore holds a full set of values rather than changes
 * alone. Branches and process costs are not inherited, while conveyor slots accumulate, so a
 * product offered at one level stays in every higher level. Products whose slot first appears at
 * this level are kept apart so that BuildingConfig can build its production set.
 */
using System.Collections.Generic;
using AstroLords.Buffs;
using AstroLords.Domain;
using Assets.Scripts.Datatypes;
using Astrolords.Datatypes;
using Assets.Scripts.Clean.Configuration;
using UnityEngine;

namespace BaseLogic
{
  public class BuildingLevelConfig
  {
		public readonly int Level;
		private List<EntityType> _branches;
		public readonly BuildingConfig ParentBuilding;
		
		/// <summary>
		/// -1 marks a value never set; capacities keep -1 for buildings built without conveyor
		/// data.
		/// </summary>
		public int WorkersConsumption = -1;
		
		public int EnergyConsumption = -1;

		public int LineCapacity = -1;
		
		public int QueueCapacity = -1;
		
		public int TotalCapacity = -1;

		public readonly Dictionary<EntityType, ConveyorSlotConfig>  ConveyorSlots = new Dictionary<EntityType, ConveyorSlotConfig>();
		
		public readonly Dictionary<ProcessType, ProductConfig> ProcessCosts = new Dictionary<ProcessType, ProductConfig>();

		/// <summary>
		/// Categories whose capacity a buff at this level changes, detected from the buff's
		/// second-to-last string being "CAPACITY".
		/// </summary>
		public readonly HashSet<EntityCategory> CapacitiesBeingBuffed = new HashSet<EntityCategory>();
		
		/// <summary>
		/// Products whose slot first appears at this level, excluding slots inherited or rebuilt
		/// from the previous level.
		/// </summary>
		private readonly HashSet<EntityType> _buildingProductions = new HashSet<EntityType>();
		private readonly List<AstroLords.Buffs.BuffConfig> _buffConfigs = new List<AstroLords.Buffs.BuffConfig>();
		
		#region Not Parsed Configs
		[System.Obsolete()]
		public BuildingLevelConfig(int inWorkersConsumption, int inEnergyConsumption, int inLineCapacity, int inQueueCapacity, int inTotalCapacity, BuildingConfig inBuilding)
    	{
			WorkersConsumption = inWorkersConsumption;
			EnergyConsumption = inEnergyConsumption;
			LineCapacity = inLineCapacity;
			QueueCapacity = inQueueCapacity;
			TotalCapacity = inTotalCapacity; 
			ParentBuilding = inBuilding;
			_branches = new List<EntityType>();
		}
		
        public BuildingLevelConfig(int inLevel, BuildingConfig inBuilding, CommandData inBuildingLevels, CommandData inConveyorLevels, CommandData inLifeCycleLevels, BuildingLevelConfig inPreviousLevel)
        {
			Level=inLevel;
			string levelKey = inLevel.ToString();
			// Without a predecessor the inherited values default to 0.
			if (inPreviousLevel == null) inPreviousLevel = new BuildingLevelConfig(0, 0, 0, 0, 0, inBuilding);
			ParentBuilding = inBuilding;
			if (inBuildingLevels.ContainsKey(levelKey))
			{
				inBuildingLevels = inBuildingLevels.GetCommandData(levelKey);
				WorkersConsumption = inBuildingLevels.ContainsKey("workersConsumption") ? inBuildingLevels.GetInt("workersConsumption") : inPreviousLevel.WorkersConsumption; 
				EnergyConsumption = inBuildingLevels.ContainsKey("energyConsumption") ? inBuildingLevels.GetInt("energyConsumption") : inPreviousLevel.EnergyConsumption;
				// Branches are never inherited: a level without "branches" has an empty list.
				_branches = new List<EntityType>();
				if (inBuildingLevels.ContainsKey("branches"))
				{
					var linksList = inBuildingLevels.GetArray("branches");
					foreach (string link in linksList)
						_branches.Add(Entity.NameToEntityType(link));
				}
				if (inBuildingLevels.ContainsKey("buffs"))
				{
					foreach (CommandData singleBuff in inBuildingLevels.GetArray("buffs"))
					{
						var buffStrings = new BuffsContainer(singleBuff, true).BuffStrings;
						// The last two strings decide capacity buffs: for example, strings ending
						// in "CAPACITY" and a category name add that category.
						if (buffStrings[buffStrings.Length-2] == "CAPACITY") 
						{
							var category = buffStrings[buffStrings.Length-1];
							CapacitiesBeingBuffed.Add(Entity.NameToEntityCategory(category));
						}
						_buffConfigs.Add(new AstroLords.Buffs.BuffConfig(singleBuff));
					}
				}
				else _buffConfigs = inPreviousLevel._buffConfigs;
			}
			else
			{
				WorkersConsumption = inPreviousLevel.WorkersConsumption; 
				EnergyConsumption = inPreviousLevel.EnergyConsumption;
				_branches = new List<EntityType>();
				_buffConfigs = inPreviousLevel._buffConfigs;
				CapacitiesBeingBuffed.UnionWith(inPreviousLevel.CapacitiesBeingBuffed);
			}
			// A null conveyor block leaves all three capacities at -1 and adds no new slots.
			if (inConveyorLevels != null)
			{
				if (inConveyorLevels.ContainsKey(levelKey))
				{
					inConveyorLevels = inConveyorLevels.GetCommandData(levelKey);
					LineCapacity = inConveyorLevels.ContainsKey("constructionLineCapacity") ? inConveyorLevels.GetInt("constructionLineCapacity") : inPreviousLevel.LineCapacity; 
					QueueCapacity = inConveyorLevels.ContainsKey("waitingQueueCapacity") ? inConveyorLevels.GetInt("waitingQueueCapacity") : inPreviousLevel.QueueCapacity; 
					TotalCapacity = inConveyorLevels.ContainsKey("capacity") ? inConveyorLevels.GetInt("capacity") : inPreviousLevel.TotalCapacity; 
					CommandData conveyors = inConveyorLevels.GetCommandData("conveyerConstructionSlotConfigs");
					var keys = conveyors.GetCopyOfDictonary();
					foreach (string productName in keys.Keys)
					{
						var product = Entity.NameToEntityType(productName);
						// A product already offered below is rebuilt on top of its previous slot
						// config; a new product is recorded in _buildingProductions and gets a
						// slot created with this level number.
						if (inPreviousLevel.ConveyorSlots.ContainsKey(product)) ConveyorSlots[product] =
							new ConveyorSlotConfig(ProductConfig.GetConfig(product), conveyors.GetCommandData(productName), inPreviousLevel.ConveyorSlots[product]);
						else 
						{
							_buildingProductions.Add(product);
							ConveyorSlots[product] =
							new ConveyorSlotConfig(ProductConfig.GetConfig(product), conveyors.GetCommandData(productName), inLevel);
							
						}
					}
				}
				else
				{
					LineCapacity = inPreviousLevel.LineCapacity; 
					QueueCapacity = inPreviousLevel.QueueCapacity; 
					TotalCapacity = inPreviousLevel.TotalCapacity; 
				}
			}
			// Slots this level does not mention are carried over as the same ConveyorSlotConfig
			// objects.
			foreach (var product in inPreviousLevel.ConveyorSlots.Keys)
			{
				if (!ConveyorSlots.ContainsKey(product)) ConveyorSlots[product] = inPreviousLevel.ConveyorSlots[product];
			}
			// Process costs are read only from this level's lifecycle entry; only SALVAGE reads a
			// payback, and the rest get 0.
			if (inLifeCycleLevels.ContainsKey(levelKey))
			{
				inLifeCycleLevels = inLifeCycleLevels.GetCommandData(levelKey).GetCommandData("processDescription");
				if (inLifeCycleLevels.ContainsKey("CONSTRUCTION")) ProcessCosts[ProcessType.CONSTRUCTION] = 
						new ProductConfig(EntityType.None, 0, inLifeCycleLevels.GetCommandData("CONSTRUCTION").GetCommandData("requirement"));
				if (inLifeCycleLevels.ContainsKey("UPGRADE")) ProcessCosts[ProcessType.UPGRADE] = 
						new ProductConfig(EntityType.None, 0, inLifeCycleLevels.GetCommandData("UPGRADE").GetCommandData("requirement"));
				if (inLifeCycleLevels.ContainsKey("DOWNGRADE")) ProcessCosts[ProcessType.DOWNGRADE] = 
						new ProductConfig(EntityType.None, 0, inLifeCycleLevels.GetCommandData("DOWNGRADE").GetCommandData("requirement"));
				if (inLifeCycleLevels.ContainsKey("DESTROY")) ProcessCosts[ProcessType.DESTROY] = 
						new ProductConfig(EntityType.None, 0, inLifeCycleLevels.GetCommandData("DESTROY").GetCommandData("requirement"));
				if (inLifeCycleLevels.ContainsKey("SALVAGE")) ProcessCosts[ProcessType.SALVAGE] =  
						new ProductConfig(EntityType.None, inLifeCycleLevels.GetCommandData("SALVAGE").GetFloat("payback"), inLifeCycleLevels.GetCommandData("SALVAGE").GetCommandData("requirement"));
				if (inLifeCycleLevels.ContainsKey("CHANGE_BRANCH")) ProcessCosts[ProcessType.CHANGE_BRANCH] = 
						new ProductConfig(EntityType.None, 0, inLifeCycleLevels.GetCommandData("CHANGE_BRANCH").GetCommandData("requirement"));
				if (inLifeCycleLevels.ContainsKey("MOVE")) ProcessCosts[ProcessType.MOVE] = 
						new ProductConfig(EntityType.None, 0, inLifeCycleLevels.GetCommandData("MOVE").GetCommandData("requirement"));
			}
			else UnityEngine.Debug.LogError("No such level ("+inLevel+") in LifeCycleConfig for "+ParentBuilding.Name+"!");
		}

		public IEnumerable<EntityType> Branches { get { return _branches; } }
				
		public int BranchesCount { get { return _branches.Count; } }
				
		/// <summary>
		/// Index into the branches parsed for this level, in config order.
		/// </summary>
		public EntityType GetBranch(int ind)  {return _branches[ind]; }
                  
		#endregion
		
		
        public HashSet<EntityType> GetBuildingLevelProductions()
        {
            return _buildingProductions;
        }
		
		/// <summary>
		/// Copies each buff config so that callers can change the copies without touching this
		/// level or the levels sharing its list.
		/// </summary>
		public List<AstroLords.Buffs.BuffConfig> GetBuffConfigsCopy()
		{
			var res = new List<AstroLords.Buffs.BuffConfig>();
			foreach (var buff in _buffConfigs)
				res.Add(buff.Copy());
			return res;
		}
		
		/// <summary>
		/// Returns the live list, which may be shared with neighbouring levels.
		/// </summary>
		public IEnumerable<AstroLords.Buffs.BuffConfig> BuffConfigs() { return _buffConfigs;}
		
		
        /// <summary>
        /// A building can move only when this level has a MOVE cost.
        /// </summary>
        public bool CanBeMoved { get { return ProcessCosts.ContainsKey(ProcessType.MOVE); } }

		
		public EntityContainer MovingPrice 
		{
			get 
			{
				if (!CanBeMoved) return null;
				// Null whenever CanBeMoved is false.
				return ProcessCosts[ProcessType.MOVE].Price;
			}
		}
		
		public override string ToString()
		{
			return "[Building Level config]  Workers: "+WorkersConsumption+", energy: "+EnergyConsumption
					+", capacities (L/Q/T): "+LineCapacity+"/"+QueueCapacity+"/"+TotalCapacity;
		}
		
		/// <summary>
		/// Adds each conveyor slot on its own line after the summary.
		/// </summary>
		public string ToString(bool inShowConveyors)
		{
			string res = ToString();
			if (inShowConveyors)
			{
				res += "; slots:";
				foreach (var kvp in ConveyorSlots)
				{
					res += " \n"+kvp.Value;
				}
			}
			return res;
		}        

  }
}
