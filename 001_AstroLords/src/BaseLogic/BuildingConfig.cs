/*
 * Builds the configuration of one building type from four CommandData blocks: building, UI,
 * lifecycle and optional conveyor data. It then answers static lookups by building type through
 * BasesConfig.Instance. The constructor gathers every level number found in the building,
 * lifecycle and conveyor level tables. It creates a BuildingLevelConfig for each level in
 * MinLevel..MaxLevel in ascending order, handing each one its predecessor so that omitted values
 * carry forward. Static helpers map a process to the level whose config holds its cost, then read
 * costs, slots or buffable consumption from that level. Static pricing and branch-root state is
 * filled by SetBuildingCompletionPrice and CacheBranchRoots, which must run before their readers.
 */
using System.Collections;
using System.Collections.Generic;
using Astrolords.Datatypes;
using AstroLords.Base;
using AstroLords.Base.Buildings;
using AstroLords.Buffs;
using AstroLords.Domain;
using Assets.Scripts.Clean.Configuration;
using UnityEngine;
using Assets.Scripts.Datatypes;

namespace BaseLogic
{
public class BuildingConfig
{
	public readonly string Name;
	public readonly string Description;
	public readonly string AtlasName;
	public readonly string SpriteName;
	public readonly string ModelName;
	public readonly int UISortOrder;
	public readonly EntityType BuildingType;
	public readonly BuildingPositionType PositionType;
	public readonly int MinLevel;
	public readonly int MaxLevel;
	
	
	public readonly bool IsProductionBuilding;
	public readonly bool IsBuildable;
	
	/// <summary>
	/// Level configs keyed by level number; SortedList enumerates in ascending level order, which
	/// ToString(bool, bool) relies on for its listing.
	/// </summary>
	private readonly SortedList<int, BuildingLevelConfig> _upgrades = new SortedList<int,BuildingLevelConfig>();
	/// <summary>
	/// Union of every product that first gets a conveyor slot at any configured level, filled level
	/// by level in the constructor.
	/// </summary>
	private readonly HashSet<EntityType> _buildingProductions  = new HashSet<EntityType>();
	private BuildingUIModels _buildingUIModels;
	
	/// <summary>
	/// Holds the parsed "models" block of the UI data; it stays null when no UI data or no "models"
	/// key was given, and reading it then logs an error.
	/// </summary>
	public BuildingUIModels DefaultBuildingUIModels 
	{
		get 
		{     
			if (_buildingUIModels!=null) 
				return _buildingUIModels; 
			Debug.LogError("Their is no models for "+Name+"in config");
			return null;
		}
	}
	
	/// <summary>
	/// Hex type to technology requirements; always non-null after construction, and empty when the
	/// building data has no "positionTypeRequirements".
	/// </summary>
	private Dictionary<Hexagon.AsteroidHexTypes, List<ProductConfig.ScienceRequirementsForProduct>> _hexTypeRequirements;
	
	/// <returns>Список требований по технологиям для занятия данного гекса</returns>
	public List<ProductConfig.ScienceRequirementsForProduct> GetScienceRequirementsForOccupyingHex(Hexagon.AsteroidHexTypes hex)
	{
		// Hex types without an entry yield null rather than an empty list.
		if (_hexTypeRequirements.ContainsKey(hex))
			return _hexTypeRequirements[hex];
		return null;
	}
	
	public bool IsResourceBuilding
	{
		get 
		{  
			// A resource building has requirements for exactly one hex type, and that type is
			// RESOURCE; two entries, or a single non-RESOURCE entry, give false.
			if (_hexTypeRequirements.Count != 1) return false;
			if (GetScienceRequirementsForOccupyingHex(Hexagon.AsteroidHexTypes.RESOURCE)==null) return false;
			return true;
		}
	}
	
	public bool IsSwitchableBuilding 
	{
		get 
		{
			// Switchable means not a production building, not a starbase type and not the main
			// building.
			return !IsProductionBuilding && !StarbaseModel.IsStarbase(BuildingType) && BuildingType != EntityType.MainBuilding;
		}
	}
	
	
	/// <summary>
	/// inBuildingUIData may be null, which leaves Name, Description, AtlasName, SpriteName and
	/// ModelName null and UISortOrder 0; a null inConveyorData marks a non-production building.
	/// </summary>
	public BuildingConfig(CommandData inBuildingData, CommandData inBuildingUIData, CommandData inLifeCyclesConfig, CommandData inConveyorData)
	{
		BuildingType      = Entity.NameToEntityType(inBuildingData.GetString("type"));
		PositionType      = StringToBuildPositionType(inBuildingData.GetString("positionType"));
		MinLevel          = inBuildingData.GetInt("minLevel");
		MaxLevel          = inBuildingData.GetInt("maxLevel");
		
		if (inBuildingUIData!=null)
		{
			
			Name            = inBuildingUIData.GetString("name");
			Description     = inBuildingUIData.GetString("description");
			AtlasName       = inBuildingUIData.GetString("atlasName");
			SpriteName      = inBuildingUIData.GetString("spriteName");
			if (inBuildingUIData.ContainsKey("modelName"))
				ModelName       = inBuildingUIData.GetString("modelName");
			UISortOrder     = inBuildingUIData.GetInt("sortOrder");
			if (inBuildingUIData.ContainsKey("models"))
				_buildingUIModels = new BuildingUIModels(inBuildingUIData.GetCommandData("models"));
		}
		
		
		
		IsProductionBuilding = false;
		CommandData levelConfigs = inBuildingData.GetCommandData("buildingLevelConfigs");
		CommandData lifecycleConfigs = inLifeCyclesConfig.GetCommandData("buildingLifeCycleLevelConfigs");
		CommandData conveyorConfigs = inConveyorData;
		
		// Any non-null conveyor block makes this a production building, even when it lacks
		// "buildingConveyerConfigLevels"; conveyorConfigs then becomes null and contributes no
		// levels.
		if (conveyorConfigs!= null)
		{
			conveyorConfigs = inConveyorData.GetCommandDataOrNull("buildingConveyerConfigLevels");
			IsProductionBuilding = true;
		}
		
		// Only the keys matter here (values are -1): for example, building levels {1,2} plus
		// lifecycle levels {1,2,3} give {1,2,3}, so level 3 is still created and inherits building
		// values from level 2.
		var unwholeConfigList = new SortedList<int, int>();
		var keys = levelConfigs.GetCopyOfDictonary();
		CompleteLevelsList(keys.Keys, unwholeConfigList);
		keys = lifecycleConfigs.GetCopyOfDictonary();
		CompleteLevelsList(keys.Keys, unwholeConfigList);
		if (conveyorConfigs != null)
		{
			keys = conveyorConfigs.GetCopyOfDictonary();
			CompleteLevelsList(keys.Keys, unwholeConfigList);
		}
		
		
		// Ascending order is required because each level is built from GetLevelConfig(level-1),
		// which must be below MinLevel (giving the all-zero config) or already stored in
		// _upgrades.
		foreach (var ind in unwholeConfigList)
		{
			if ((ind.Key < MinLevel) || (ind.Key > MaxLevel)) 
				continue;
			
			var levelConfig = new BuildingLevelConfig(
				ind.Key,
				this,
				levelConfigs,
				conveyorConfigs,
				lifecycleConfigs,
				GetLevelConfig(ind.Key-1));
			
			_upgrades.Add(ind.Key, levelConfig);
			
			_buildingProductions.UnionWith(
				levelConfig.GetBuildingLevelProductions());
		}
		// Runs after the levels are built; IsResourceBuilding and
		// GetScienceRequirementsForOccupyingHex read the dictionary it creates.
		DeserializeHexTypeRequirements(inBuildingData);
		
		// Buildable means level 1 has a CONSTRUCTION cost, so level 1 must exist in _upgrades.
		IsBuildable = GetLevelConfig(1).ProcessCosts.ContainsKey(ProcessType.CONSTRUCTION);
		
	}
	public static BuildingConfig GetBuildingConfig (EntityType buildingType)
	{
		return Assets.Scripts.Clean.Configuration.BasesConfig.Instance.GetBuildingConfig(buildingType);
	}
	
	private void DeserializeHexTypeRequirements(CommandData data)
	{
		_hexTypeRequirements = new Dictionary<Hexagon.AsteroidHexTypes, List<ProductConfig.ScienceRequirementsForProduct>>();
		if (!data.ContainsKey("positionTypeRequirements"))
		{
				return;
		}
		CommandData buildData = data.GetCommandData("positionTypeRequirements");
		// Keys in "positionTypeRequirements" are matched by enum name, so any key that names no
		// AsteroidHexTypes value is ignored.
		foreach (Hexagon.AsteroidHexTypes hex in System.Enum.GetValues(typeof(Hexagon.AsteroidHexTypes)))
		{
			if (!buildData.ContainsKey(hex.ToString()))
				continue;
			ArrayList scienceRequirementsDataArray = buildData.GetArray(hex.ToString());
			List<ProductConfig.ScienceRequirementsForProduct> scienceRequirementsList =
				new List<ProductConfig.ScienceRequirementsForProduct>();
			foreach (CommandData scienceRequirementData in scienceRequirementsDataArray)
			{
				ProductConfig.ScienceRequirementsForProduct scienceRequirements =
					new ProductConfig.ScienceRequirementsForProduct(scienceRequirementData);
				scienceRequirementsList.Add(scienceRequirements);
			}
			_hexTypeRequirements.Add(hex, scienceRequirementsList);
		}
	}
	
	
	/// <summary>
	/// Shared instant-completion pricing: the interval length and the price charged per interval,
	/// set by SetBuildingCompletionPrice.
	/// </summary>
	private static long _instantCompletionPriceInterval;
	private static EntityContainer _instantCompletionPricePerInterval;
	/// <summary>
	/// Building type to the type that lists it as a branch; null until CacheBranchRoots runs.
	/// </summary>
	private static Dictionary<EntityType,EntityType> _branchRootsByBuildings=null;
	
	
	
	/// <summary>
	/// Must be called before GetInstantCompletionPrice, which divides by the interval read here.
	/// </summary>
	public static void SetBuildingCompletionPrice(CommandData lifeCyclesConfigData)
	{
		CommandData config = lifeCyclesConfigData.GetCommandData("instantCompletionPricePerInterval");
		_instantCompletionPriceInterval = config.GetLong("duration");
		_instantCompletionPricePerInterval = new EntityContainer(config.GetCommandData("price"));
	}
	
	
	public static int GetInstantCompletionPrice(long remainingDuration)
	{
		var pricePerInterval = _instantCompletionPricePerInterval.Deuterium;
		// Only the Deuterium part of the price is used, rounded up: with 10 per interval of 60 and
		// 61 remaining, 610 / 60 = 10.17 gives 11.
		return Mathf.CeilToInt((float)(pricePerInterval * remainingDuration) / (float)_instantCompletionPriceInterval);
	}
	
	/// <summary>
	/// Unrecognised strings map to None, and BuildPositionTypeToString maps None back to "UNKNOWN",
	/// so the two are not exact inverses.
	/// </summary>
	public static BuildingPositionType StringToBuildPositionType(string inPositionType)
	{
		switch (inPositionType)
		{
		case "ONE" : return BuildingPositionType.SingleHex;
		case "THREE" : return BuildingPositionType.TripleHex;
		case "SEVEN" : return BuildingPositionType.SevenHex;
		}
		return BuildingPositionType.None;
	}
	
	public static string BuildPositionTypeToString(BuildingPositionType inPositionType)
	{
		switch (inPositionType)
		{
		case BuildingPositionType.SingleHex : return "ONE";
		case BuildingPositionType.TripleHex : return "THREE";
		case BuildingPositionType.SevenHex : return "SEVEN";
		}
		return "UNKNOWN";
	}
	
	/// <summary>
	/// All-zero level with no branches, slots or process costs, returned for any level below
	/// MinLevel, such as the predecessor of the first level.
	/// </summary>
	private BuildingLevelConfig _zeroLevelConfig = new BuildingLevelConfig(0, 0, 0, 0, 0, null);
	
	/// <summary>
	/// Levels below MinLevel get the all-zero config; levels above MaxLevel are not clamped and are
	/// looked up directly in _upgrades.
	/// </summary>
	public BuildingLevelConfig GetLevelConfig(int inLevel)
	{
		if (inLevel  < MinLevel) 
		{
			return _zeroLevelConfig;
		}
		if (!_upgrades.ContainsKey(inLevel)) 
			Debug.LogError("no config for this level of building - "+inLevel);
		if (_upgrades[inLevel] == null)
		{
			GetLevelConfig(inLevel-1);
		}
		return _upgrades[inLevel];
	}
	
	/// <summary>
	/// Returns null if there is no config of this building with Branches 
	/// (like Barracks or Asteroid Hanger or Cyberlabs)  
	/// </summary>
	/// <returns></returns>
	public BuildingLevelConfig GetNearestConfigWithBranches(int level)
	{
		// Searches upward to MaxLevel first, then downward to level 1: with branches only at
		// levels 2 and 5, a query for level 3 returns level 5.
		for (var lvl = level; lvl<=MaxLevel;lvl++)
			if (GetLevelConfig(lvl).BranchesCount>0)
				return GetLevelConfig(lvl);
		for (var lvl = level-1; lvl>0;lvl--) 
			if (GetLevelConfig(lvl).BranchesCount>0)
				return GetLevelConfig(lvl);
		return null;
	}
	
	public HashSet<EntityType> GetBuildingProductions()
	{
		// Returns the live set, so changes by a caller alter this config.
		return _buildingProductions;
	}
	
	public override string ToString()
	{
		return "[Building config] Type: "+Name
			+", position: "+BuildPositionTypeToString(PositionType) 
				+", levels: ["+MinLevel+".."+MaxLevel+"]";
	}
	
	public string ToString(bool inShowLevels, bool inShowConveyors)
	{
		string res = ToString();
		if (inShowLevels)
		{
			res += "; levels:";
			foreach (var kvp in _upgrades)
			{
				res += "\n["+kvp.Key+"] "+kvp.Value.ToString(inShowConveyors);
			}
		}
		return res;
	}
	
	private void CompleteLevelsList(IEnumerable<string> inKeys, SortedList<int, int> inSortedList)
	{
				// Each key is parsed with Convert.ToInt32, so a non-numeric level key throws
				// FormatException; repeated levels are added once.
				foreach (string key in inKeys)
			{
				int keyAsInt = System.Convert.ToInt32(key);
				if (!inSortedList.ContainsKey(keyAsInt))
					inSortedList.Add(keyAsInt,-1);
			}
	}
	
	
	public static float GetSalvagePaybackCoef(EntityType buildingType, int level, long baseId, long playerId, long buildingId)
	{
		// The base payback comes from the SALVAGE cost at the building's current level and is
		// passed through a BuffableFloat so that player and building buffs apply; the buffable is
		// destroyed once its value is read.
		var conf = GetBuildingConfig(buildingType);
		var levelConfig = conf.GetLevelConfig(level);
		// Throws when the level has no SALVAGE cost; GetSalvagePossible checks the same condition.
		var productConfig = levelConfig.ProcessCosts[ProcessType.SALVAGE];
		var payback = new BuffableFloat(productConfig.Payback, "PAYBACK", playerId, 
		                                ConveyorModel.GetBuildingMacros(baseId, buildingId, buildingType, buildingType,  ProcessType.SALVAGE));
		var res = payback.Value;
		payback.Destroy();
		return res;
	}
	
	public static bool GetSalvagePossible(EntityType buildingType, int level)
	{
		var conf = GetBuildingConfig(buildingType);
		var levelConfig = conf.GetLevelConfig(level);
		return levelConfig.ProcessCosts.ContainsKey(ProcessType.SALVAGE);
	}

	public static BuildingLevelConfig GetLevelConfigForProcess( EntityType buildingType, int currLevel, ProcessType process)
	{
		return GetBuildingConfig(buildingType).GetLevelConfig(GetConfigLevelForProcess(process, currLevel));
	}

	private static ProductConfig GetProductConfig( EntityType buildingType, EntityType productType, int currLevel, ProcessType process)
	{
		// Non-NORMAL processes read ProcessCosts at the mapped level and give null when it is
		// absent; NORMAL reads the product from the conveyor slot at the current level.
		var levelConfig = GetLevelConfigForProcess(buildingType, currLevel, process);
		
		if (process != ProcessType.NORMAL)
		  if (levelConfig.ProcessCosts.ContainsKey(process))
			return levelConfig.ProcessCosts[process];
		  else return null;
		if (levelConfig == null || levelConfig.ConveyorSlots == null || !levelConfig.ConveyorSlots.ContainsKey(productType))
			Debug.Log("hi");
		return levelConfig.ConveyorSlots[productType].Product;
	}
	
	/// <summary>
	/// With no explicit branch, the building's own type stands as the selected branch.
	/// </summary>
	public static ProductConfig GetBuildingModificationProductConfig( EntityType buildingType, int currLevel, ProcessType process)
	{
		return GetBuildingModificationProductConfig(buildingType, currLevel, process, buildingType);
	}
	
	/// <summary>
	/// Changing branch costs this building's CHANGE_BRANCH cost at the current level plus the
	/// target branch's UPGRADE cost, which GetConfigLevelForProcess reads from level currLevel+1 of
	/// the target.
	/// </summary>
	public static ProductConfig GetBuildingModificationProductConfig( EntityType buildingType, int currLevel, ProcessType process, EntityType selectedBranch)
	{
		if (process != ProcessType.CHANGE_BRANCH) return GetProductConfig(buildingType, buildingType, currLevel, process);
		var costOfReassembly = GetProductConfig(buildingType, selectedBranch, currLevel, ProcessType.CHANGE_BRANCH);
		var costOfTargetConstruction = GetProductConfig(selectedBranch, selectedBranch, currLevel, ProcessType.UPGRADE);
		return new ProductConfigSumm(costOfReassembly, costOfTargetConstruction);
	}
	
	public static ProductConfig GetFactoryProductConfig( EntityType factoryType, int currLevel, EntityType productType)
	{
		return GetProductConfig(factoryType, productType, currLevel, ProcessType.NORMAL);
	}
	
	public static ConveyorSlotConfig GetSlotConfig(EntityType parentBuilding, int level, EntityType product)
	{
		// Any product of building category is looked up in level 1 of the main building, ignoring
		// parentBuilding and level.
		if (Entity.EntityTypeToCategory(product) == EntityCategory.Building) 
			return GetBuildingConfig(EntityType.MainBuilding).GetLevelConfig(1).ConveyorSlots[product];
		var levelConfig = GetBuildingConfig(parentBuilding).GetLevelConfig(level);
		if (levelConfig.ConveyorSlots.ContainsKey(product))
		  return levelConfig.ConveyorSlots[product];
		return null;
	}
	
	/// <summary>
	/// Scans from level 1, not MinLevel, and returns int.MaxValue when no level up to MaxLevel has
	/// a slot for the product.
	/// </summary>
	public static int GetProductionOpeningLevel(EntityType parentBuilding, EntityType product)
	{
		int level = 1;
		var building = GetBuildingConfig(parentBuilding);
		while (level <= building.MaxLevel)
		{
			BuildingLevelConfig levelConfig = building.GetLevelConfig(level);
			if (levelConfig.ConveyorSlots.ContainsKey(product)) return level;
			level+=1;
		}
		return int.MaxValue;
	}
	
	public static ConveyorSlotConfig GetBuildingModificationSlotConfig( EntityType building)
	{
		return GetBuildingConfig(EntityType.MainBuilding).GetLevelConfig(1).ConveyorSlots[building];
	}
	
	/// <summary>
	/// CONSTRUCTION always uses level 1 and UPGRADE the next level; SALVAGE, NORMAL and
	/// CHANGE_BRANCH use the current level, and any other process throws.
	/// </summary>
	public static int GetConfigLevelForProcess(ProcessType process, int currLevel)
	{ 
		switch (process)
		{
		case ProcessType.CONSTRUCTION: return 1;
		case ProcessType.UPGRADE : return currLevel + 1;
		case ProcessType.SALVAGE : case ProcessType.NORMAL : return currLevel;
		case ProcessType.CHANGE_BRANCH : return currLevel;
		}
		throw new UnityException("GetProductConfig");
	}
	/// <summary>
	/// Predicates that scope buffs to one base, building and building type.
	/// </summary>
	private static PredicatesCollection GetBuildingMacros(long baseId, long buildingId, EntityType buildingType)
	{
		return new PredicatesCollection().AddBaseId(baseId).AddBuildingId(buildingId).AddBuildingType(buildingType);
	}
	
	
	/// <summary>
	/// The configured energy consumption of the level, wrapped so that buffs matching this player
	/// and building apply.
	/// </summary>
	public static BuffableInt GetEnergyConsumptionWhenNotPausedBuffable(long playerId, long baseId, long buildingId, EntityType buildingType, int level)
	{
		return new BuffableInt(GetBuildingConfig(buildingType).GetLevelConfig(level).EnergyConsumption, "ENERGY_CONSUMPTION", playerId, 
		                       GetBuildingMacros(baseId, buildingId, buildingType));
	}
	
	
	public static BuffableInt GetWorkersConsumptionWhenNotPausedBuffable(long playerId, long baseId, long buildingId, EntityType buildingType, int level)
	{
		return new BuffableInt(GetBuildingConfig(buildingType).GetLevelConfig(level).WorkersConsumption, "WORKERS_CONSUMPTION", playerId, 
		                       GetBuildingMacros(baseId, buildingId, buildingType));
	}

	/// <summary>
	/// The cost of the upgrade that reached buildingLevel (UPGRADE from buildingLevel-1 reads level
	/// buildingLevel) scaled by the buffed salvage coefficient; for example, an upgrade cost of 200
	/// with a coefficient of 0.5 gives 100.
	/// </summary>
	public static EntityContainer GetSalvagePayback(int buildingLevel, EntityType buildingType, long buildingId, long baseId, long playerId)
	{
		var config = GetBuildingModificationProductConfig(buildingType, buildingLevel-1, ProcessType.UPGRADE);
		var res = config.GetPricesCopy();
		res.Multiply(GetSalvagePaybackCoef(buildingType, buildingLevel, baseId, playerId, buildingId), false);
		return res;
		
	}

	public static int GetUpgradeInd(EntityType buildingType, int level, BasesConfig.BaseType type)
	{
		// Depends on DefaultBuildingUIModels, which is null when the UI data had no "models".
		return GetBuildingConfig(buildingType).DefaultBuildingUIModels.GetModelUpdateIndexForLevel(level, type);
	}

	/// <summary>
	/// Must run after every building config is loaded and before GetBranchRoot or GetBranches,
	/// which read only this cache.
	/// </summary>
	public static void CacheBranchRoots()
	{
	   	_branchRootsByBuildings = new Dictionary<EntityType,EntityType> ();
		foreach (EntityType buildingType in Entity.ReturnAllEntityTypeByCategory(EntityCategory.Building))
			_branchRootsByBuildings.Add(buildingType, CalcBranchRoot(buildingType));
	}
	
	private static EntityType CalcBranchRoot(EntityType branch)
	{
		// The first building type that lists the branch at any of its levels becomes its root; a
		// type listed by no building is its own root.
		foreach (EntityType buildingType in Entity.ReturnAllEntityTypeByCategory(EntityCategory.Building))
		{
			var buildingConfig = BuildingConfig.GetBuildingConfig(buildingType);
			if (buildingConfig == null) continue;
			for (int level = buildingConfig.MinLevel; level<=buildingConfig.MaxLevel; level++)
				foreach (var bBranch in buildingConfig.GetLevelConfig(level).Branches)
				{
					if (bBranch == branch) return buildingType;	
				}
		}
		return branch;
	}
	
	public static EntityType GetBranchRoot(EntityType branch)
	{
		// Throws if CacheBranchRoots has not run or the type is not a building.
		return _branchRootsByBuildings[branch];
	}
	
	/// <summary>
	/// A root maps to itself in the cache, so the root is included in its own result.
	/// </summary>
	public static List<EntityType> GetBranches(EntityType root)
	{
		var result = new List<EntityType>();
		foreach (EntityType buildingType in Entity.ReturnAllEntityTypeByCategory(EntityCategory.Building))
			if (GetBranchRoot(buildingType)== root)
				result.Add(buildingType);
		return result;
	}
}
}
