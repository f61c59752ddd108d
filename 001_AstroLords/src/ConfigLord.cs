/*
 * Loads lord levels and related prices into static members. Levels are read from "levelsConfig"
 * under keys "1", "2" and so on until a number is missing, each as a LevelConfig whose
 * requirements use the previous level's experience. MaxLevel is the last consecutive number found,
 * and GetLevelByExp maps total experience back to a level. ScienceRequirements.Satisfied checks a
 * level's science prerequisites through ScienceService.
 */
using System.Collections.Generic;
using AstroLords.Domain;
using AstroLords.Services;
using Astrolords.Datatypes;
using Assets.Scripts.Clean.Configuration;

public class ConfigLord: BaseDataConfigInfo
{
	public static Dictionary<int, LevelConfig> LevelDictionary = new Dictionary<int, LevelConfig>();
	public static ConfigLord Instance { get; private set; }

	public static EntityContainer FirePrice { get; private set; }
	public static ChangeNamePriceConfig ChangeNameConfig;

	public static int NameMaxLength;
	public ConfigLord(CommandData data): base(data)
	{
		Instance = this;
		NameMaxLength = data.GetInt("nameMaxLength");
		ChangeNameConfig = new ChangeNamePriceConfig(data);

		CommandData levelsData = data.GetCommandData("levelsConfig");
		int counter = 1;
		// Levels are read in ascending order, which LevelConfig needs in order to find level-1 in
		// the dictionary. A gap stops reading: keys 1, 2 and 4 give MaxLevel 2.
		while (levelsData.ContainsKey(System.Convert.ToString(counter)))
		{
			CommandData levelData = levelsData.GetCommandData(System.Convert.ToString(counter));
			LevelConfig newLevel = new LevelConfig(levelData, counter);
			LevelDictionary[newLevel.Level] = newLevel;
			counter++;
		}
		MaxLevel = counter - 1;

		// When "firePrice" is absent, FirePrice keeps its previous value, which is null at first.
		if (data.ContainsKey("firePrice"))
			FirePrice = new EntityContainer(data.GetCommandData("firePrice"));
	}
	
	public static int MaxLevel { get; private set; }

	/// <summary>
	/// Walks the dictionary, keeping the last level whose total requirement is at or below the
	/// given experience and stopping at the first level above it. With totals 0, 100 and 300, an
	/// experience of 250 gives level 2, and an empty dictionary gives 0.
	/// </summary>
	public static int GetLevelByExp(int experiance)
	{
		int level = 0;
		foreach (var keyValuePair in LevelDictionary) 
		{
			if (keyValuePair.Value.Requirements.TotalExperience <= experiance) 
			{
				level = keyValuePair.Key;
			} 
			else 
			{
				break;
			}
		}
		return level;
	}
}

public class LevelConfig
{
    [CommandDeserializable("skillPoints")]
    public int SkillPoints;

    [CommandDeserializable("consumeMicrochipsPerHour")]
    public int ConsumeMicrochipsPerHour;

    public int Level;
    public RequirementsForLevel Requirements;

    public LevelConfig(CommandData data, int level)
    {
        CommandDeserializer.Deserialize(this, data);
        Level = level;
        int expForPrevLevel = 0;
        // Level 1 counts up from 0; every other level subtracts the previous level's total, which
        // must already be in the dictionary.
        if (level > 1) expForPrevLevel = ConfigLord.LevelDictionary[level - 1].Requirements.TotalExperience;
        Requirements = new RequirementsForLevel(data.GetCommandData("requirements"), expForPrevLevel);
    }
}

public class RequirementsForLevel
{
    [CommandDeserializable("experience")]
    public int TotalExperience;
    public readonly int AdditionalExperience;

    public List<ScienceRequirements> ScienceRequirementsList;
    public EntityContainer PriceRequirement;

    public RequirementsForLevel(CommandData data, int expForPrevLevel)
    {
        ScienceRequirementsList = new List<ScienceRequirements>();
        CommandDeserializer.Deserialize(this, data);

        if (data.ContainsKey("scienceRequirements"))
        {
            foreach (CommandData scienceData in data.GetArray("scienceRequirements"))
            {
                ScienceRequirements newSer = new ScienceRequirements(scienceData);
                ScienceRequirementsList.Add(newSer);
            }
        }

        if (data.ContainsKey("price")) PriceRequirement = new EntityContainer(data.GetCommandData("price"));
        // A total of 500 with a previous total of 300 gives an AdditionalExperience of 200.
        AdditionalExperience = TotalExperience - expForPrevLevel;
    }
}

public class ScienceRequirements
{
    [CommandDeserializable("name")]
    public string name;
    [CommandDeserializable("level")]
    public int level;

    public ScienceRequirements(CommandData data)
    {
        CommandDeserializer.Deserialize(this, data);
    }

    /// <summary>
    /// An empty list returns true, and the check stops at the first requirement that is not
    /// studied.
    /// </summary>
    public static bool Satisfied(List<ScienceRequirements> requirements)
    {
        foreach (ScienceRequirements item in requirements)
        {
            if (!ScienceService.IsScienceStudied(item.name, item.level))
                return false;
        }
        return true;
    }
}
