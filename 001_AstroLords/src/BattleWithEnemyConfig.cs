/*
 * Turns each key of a server block into a BattleType and builds its BattleTypeConfig with the
 * shared alien flag. Dictionary.Add throws if two keys map to the same BattleType.
 */
using System.Collections.Generic;
using Assets.Scripts.Common;
using Astrolords.Datatypes;

public class BattleWithEnemyConfig
{
	public Dictionary<BattleType, BattleTypeConfig> BattleTypeConfigList;

	public BattleWithEnemyConfig(CommandData data, bool vsAliens)
	{
		BattleTypeConfigList = new Dictionary<BattleType, BattleTypeConfig>();
		foreach (var key in data.GetKeys())
		{
			BattleType type = Entity.StringToBattleType(key);
			var newConfig = new BattleTypeConfig(data.GetCommandData(key), type, vsAliens);
			BattleTypeConfigList.Add(type, newConfig);
		}
	}
}
