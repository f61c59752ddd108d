/*
 * Loads lord-experience settings: per-type experience factors keyed by ExperienceType index,
 * time-limited experience entries and training parameters. Type names from the server become
 * ExperienceType values through Enum.Parse, so they must match member names exactly.
 * ExperienceTimeContainer and TrainingConfig both read values from the parent's "experiences"
 * block.
 */
using UnityEngine;
using System.Collections.Generic;
using Astrolords.Datatypes;
using AstroLords.Domain;

public enum ExperienceType
{
    SCIENCE,
    ARTIFACT,
    TRADE,
    SYSTEM,
    BATTLE,
    WAVERIDER,
    BOSS_BATTLE,
    STORY_BATTLE,
    TRAINING,
    TRADEROUTE
}

public class ConfigLordExperience : BaseDataConfigInfo
{
    private static Dictionary<int, float>_factors;
	public static TrainingConfig Training;
    public static List<ExperienceTimeContainer> ExpTimeContainerList = new List<ExperienceTimeContainer>();
    
    public ConfigLordExperience(CommandData data) :base(data)
    {
        var timedExps = data.GetArray("timedExperiences");
        // Entries are appended to a static list that is created once with the class.
        foreach (CommandData timedData in timedExps)
        {
            ExperienceTimeContainer expBuff = new ExperienceTimeContainer(timedData, data);
            ExpTimeContainerList.Add(expBuff);
        }

        _factors = new Dictionary<int, float>();
        CommandData experiencesData = data.GetCommandData("experiences");
        foreach (var key in experiencesData.GetKeys())  
        {
            // A type without "factor" gets 1.0, and a repeated type throws on Add.
            _factors.Add((int)ConvertServerStyleToClient(key), experiencesData.GetCommandData(key).GetFloat("factor",1.0f));
        }

		Training = new TrainingConfig(data);
    }
    public static int DefaultFactor ;

    /// <summary>
    /// The dictionary indexer throws KeyNotFoundException for an index the config did not list.
    /// </summary>
    public static float GetFactorByInd(int factorInd)
    {
        return _factors[factorInd];
    }

    public static ExperienceType ConvertServerStyleToClient(string type)
    {
        return ((ExperienceType)System.Enum.Parse(typeof(ExperienceType), type));
    }
}

public class ExperienceTimeContainer 
{

    public long StartTime;
    public long EndTime;
    public ExperienceType ExpType;
    public int Factor;

    public ExperienceTimeContainer(CommandData data, CommandData parentData)
    {
        StartTime = data.GetLong("startTime");
        EndTime = data.GetLong("endTime");
        string expType = data.GetString("type");
        ExpType = ConfigLordExperience.ConvertServerStyleToClient(expType);
        // Factor is read as an int from this type's entry under "experiences", so that entry must
        // exist.
        Factor = parentData.GetCommandData("experiences").GetCommandData(expType).GetInt("factor");
    }
}

public class TrainingConfig
{
	public readonly long interval;
	public readonly int PricePerInterval;
	public readonly float CancelPaybackFactor;
	public readonly int IntervalsMaxCount;
	public readonly float XPAdditionBase;
	public readonly float XPAdditionLevelMultiplier;
	public readonly float XPAdditionMultiplier;

	public TrainingConfig(CommandData data)
	{
		var trainingData = data.GetCommandData("training");
		// The value is read with GetInt and then widened to long.
		interval = trainingData.GetInt("interval");
		EntityContainer price = new EntityContainer(trainingData.GetCommandData("pricePerInterval"));
		// Only the deuterium part of the price container is kept.
		PricePerInterval = price.Deuterium;
		// Without "cancelPaybackFactor" the value stays 0.
		if (trainingData.ContainsKey("cancelPaybackFactor"))
		{
			CancelPaybackFactor = trainingData.GetFloat("cancelPaybackFactor");
		}
		IntervalsMaxCount = trainingData.GetInt("intervalsMaxCount");
		CommandData experiancesData = data.GetCommandData("experiences").GetCommandData("TRAINING");
		XPAdditionBase = experiancesData.GetFloat("base");
		XPAdditionLevelMultiplier = experiancesData.GetFloat("multiplier");
		XPAdditionMultiplier = experiancesData.GetFloat("factor");
	}

	/// <summary>
	/// Computes factor × (base + level × multiplier) × intervals and rounds the result. With factor
	/// 2, base 10, multiplier 0.5, level 4 and 3 intervals, it gives 2 × 12 × 3 = 72.
	/// </summary>
	public int GetTrainingExp (int generalLevel, int intervalsCount)
	{
		return Mathf.RoundToInt(XPAdditionMultiplier * (XPAdditionBase + generalLevel
	                                               * XPAdditionLevelMultiplier) * intervalsCount);
	}
}
