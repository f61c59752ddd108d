using System.Collections.Generic;
using Assets.Scripts.Common;
using Astrolords.Datatypes;
using AstroLords.Domain;

/// <summary>
/// The battles a player can create or auto-join on the arena, one BattleTypeConfig per battle
/// type, against lords and against aliens. Each construction replaces the static tables.
/// </summary>
public class ConfigAutoJoinBattle : BaseDataConfigInfo
{
	public static BattleWithEnemyConfig BattleWithLords { get; private set; }
	public static BattleWithEnemyConfig BattleWithAliens { get; private set; }

	public ConfigAutoJoinBattle(CommandData data) : base(data)
	{
		BattleWithLords = new BattleWithEnemyConfig(data.GetCommandData("battleWithLords"), false);
		BattleWithAliens = new BattleWithEnemyConfig(data.GetCommandData("battleWithAliens"), true);
	}

	public static Dictionary<BattleType, BattleTypeConfig> GetBattleCreationConfigs(bool vsAliens)
	{
		return (vsAliens ? BattleWithAliens : BattleWithLords).BattleTypeConfigList;
	}

	/// <summary>
	/// Null for a battle type the config does not list.
	/// </summary>
	public static BattleTypeConfig GetBattleCreationConfig(bool vsAliens, BattleType type)
	{
		BattleTypeConfig config;
		GetBattleCreationConfigs(vsAliens).TryGetValue(type, out config);
		return config;
	}

	/// <summary>
	/// The first available battle type of the config, or Training when none is available.
	/// </summary>
	public static BattleType GetDefaultBattleType(bool vsAliens)
	{
		foreach (var config in GetBattleCreationConfigs(vsAliens))
		{
			if (config.Value.IsAvailable && config.Key != BattleType.Training)
			{
				return config.Key;
			}
		}
		return BattleType.Training;
	}
}
