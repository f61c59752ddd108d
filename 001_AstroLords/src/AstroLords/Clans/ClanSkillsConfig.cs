/*
 * Parses the clan skill definitions from server config data into a lookup keyed by skill name,
 * each skill having an ordered list of level configs with price, buffs and requirements. The
 * constructor publishes itself as the static Instance, which code elsewhere uses to price skill
 * purchases.
 */
using Astrolords.Datatypes;
using System.Collections.Generic;
using AstroLords.Buffs;

using AstroLords.Domain;

namespace AstroLords.Clans
{
	public class ClanSkillsConfig : BaseDataConfigInfo
	{
		public const string AdditionalMembersSkillName = "additionalMembers";
		public const string AdditionalInvitesSkillName = "additionalInvites";

		public static ClanSkillsConfig Instance { get; private set; }

		Dictionary<string, ClanSkillConfig> _skillConfigs; 

		public ClanSkillsConfig(CommandData data) : base(data)
		{
			// Instance is set before parsing, and each construction replaces the previous
			// Instance.
			Instance = this;

			_skillConfigs = new Dictionary<string, ClanSkillConfig>();
			var commandDataSkills = data.GetCommandDataOrNull(ServerCommandParam.clanSkills);
			// With no clanSkills section, the config stays empty and every lookup returns null.
			if (commandDataSkills == null)
			{
				return;
			}
			foreach (var key in commandDataSkills.GetKeys())
			{
				var commandDataSkill = commandDataSkills.GetCommandData(key);
				var skillConfig = new ClanSkillConfig(key, commandDataSkill);
				_skillConfigs.Add(key, skillConfig);
			}
		}

		/// <summary>
		/// Returns null for unknown skill names instead of throwing.
		/// </summary>
		public ClanSkillConfig GetSkillConfig(string name)
		{
			ClanSkillConfig config;
			_skillConfigs.TryGetValue(name, out config);
			return config;
		}

		/// <summary>
		/// Builds a localization key from the skill name, for example "additionalMembers" gives
		/// "CLAN_SKILL_additionalMembers_TITLE".
		/// </summary>
		public static string GetLocalizedName(string skillName)
		{
			return AstroLordsLocalization.getFormat("CLAN_SKILL_{0}_TITLE", skillName);
		}
		public static string GetLocalizedMaxLevelAlert(string skillName)
		{
			return AstroLordsLocalization.getFormat("CLAN_SKILL_{0}_MAX_LEVEL_ALERT", skillName);
		}
	}

	public class ClanSkillConfig
	{
		public readonly string Name;
		public readonly ReadonlyList<LevelConfig> Levels;

		public ClanSkillConfig(string name, CommandData data)
		{
			Name = name;
			var levels = new List<LevelConfig>();
			var cdLevels = data.GetCommandData(ServerCommandParam.clanSkillLevels);
			// Levels are read from keys "1", "2" and so on until the first missing key, so keys
			// "1", "2" and "4" give only two levels; Levels[i] therefore holds level i + 1.
			for (var level = 1; cdLevels.ContainsKey(level.ToString()); level++)
			{
				var levelConfig = new LevelConfig(level, cdLevels.GetCommandData(level.ToString()));
				levels.Add(levelConfig);
			}
			Levels = new ReadonlyList<LevelConfig>(levels);
		}

		/// <summary>
		/// Names another skill and the level it must reach, as listed in a level's requirements.
		/// </summary>
		public class SkillRequirement
		{
			public readonly string Name;
			public readonly int Level;

			public SkillRequirement(CommandData data)
			{
				Name = data.GetString(ServerCommandParam.name);
				Level = data.GetInt(ServerCommandParam.level);
			}
		}

		public class LevelConfig
		{
			public readonly int Level;
			public readonly EntityContainer Price;
			public readonly ReadonlyList<SkillRequirement> Requirements;
			public ReadonlyList<BuffConfig> Buffs;

			public LevelConfig(int level, CommandData data)
			{
				Level = level;
				Price = new EntityContainer(data.GetCommandData(ServerCommandParam.price), false, false);

				var listBuffConfigs = new List<BuffConfig>();
				// Buffs and requirements are both optional per level and become empty lists when
				// absent; price is required.
				var arrayBuffs = data.GetArray(ServerCommandParam.buffs, null);
				if (arrayBuffs != null)
				{
					foreach (CommandData cdBuff in arrayBuffs)
					{
						listBuffConfigs.Add(new BuffConfig(cdBuff));
					}
				}
				Buffs = new ReadonlyList<BuffConfig>(listBuffConfigs);

				var listRequirements = new List<SkillRequirement>();
				if (data.ContainsKey(ServerCommandParam.requirements))
				{
					var arrayRequirements = data.GetArray(ServerCommandParam.requirements);
					foreach (CommandData cdRequirement in arrayRequirements)
					{
						var requirement = new SkillRequirement(cdRequirement);
						listRequirements.Add(requirement);
					}
				}
				Requirements = new ReadonlyList<SkillRequirement>(listRequirements);

			}
		}
	}
}
