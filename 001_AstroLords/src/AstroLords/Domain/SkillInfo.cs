/*
 * Represents a lord's skill by tree category, name and level, and derives everything else from the
 * skill config fetched on each access. The level doubles as an index: Levels[Level] is the next
 * level's config and Levels[Level - 1] the current one. So level 0 means unlearned, and a level
 * equal to the level count means fully learned. priority and IsLearnable combine the closed,
 * expensive and accessibility checks. Those checks read the owning lord's free points, skills and
 * ships, so lord must be set before they are used.
 */
using System.Collections.Generic;
using System;
using AstroLords.Commands;
using AstroLords;
using AstroLords.UserInterface;
using AstroLords.Player;
using Battle;

using Astrolords.Datatypes;
using AstroLords.Buffs;

namespace AstroLords.Domain {
	[Serializable]
	public sealed class SkillInfo : ICommandAdapter, IBuffContainer {

		public LordInfo lord1;

		private SkillInfo() {
			Level = 0;
		}

		public SkillInfo(TreeSkillCategory category, string name, int level = 0) : this() {
			Name = name;
			Level = level;
			Category = category;
		}

		public SkillInfo(CommandData data) : this() {
			ApplyCommandData(data);
		}

		public SkillConfigInfo GetConfig() {
			// Looks the config up anew on every call, and most properties below call it, some more
			// than once.
			return AppFacade.ConfigController.getConfig<SkillConfig>().GetSkillsByCategory(Category).GetConfig(Name);
		}

		public TreeSkillCategory Category { get; private set; }
		public string Name { get; private set; }

		public int Level { get; private set; }

		public LordInfo lord { 
			get {
				return lord1;
			} set {
				if (value == null) {
					UnityEngine.Debug.Log("111111111111111  " + value);
				}
				lord1 = value;
			}
		}

		/**
		 * Buffs for next level
		 */
		public List<BuffInfo> Buffs {
			get {
				SkillConfigInfo skillConfig = GetConfig();
				// Clamping keeps a fully learned skill from indexing past the end; it reports its
				// last level's buffs instead.
				int levelIndex = UnityEngine.Mathf.Clamp(Level, 0, skillConfig.Levels.Count - 1);
				return skillConfig.Levels[levelIndex].buffs;
			}
		}

		public List<BuffConfig> BuffsConfig {
			get {
				return currLevelConfig != null ? currLevelConfig.BuffsConfig : null;
			}
		}

		public List<BuffConfig> NextLevelBuffsConfig {
			get {
				return currLevelConfig != null && nextLevelConfig != null ? nextLevelConfig.BuffsConfig : null;
			}
		}

		public void ApplyCommandData(CommandData data) {
			Name = data.GetString("name");
			Level = data.GetInt("level");
			Category = (TreeSkillCategory) Enum.Parse(typeof(TreeSkillCategory), data.GetString("type"));
		}

		/// <summary>
		/// Checks run in order and the first failure decides: closed gives 5, too expensive 4,
		/// inaccessible 3, and learnable 0.
		/// </summary>
		public int priority {
			get {
				if (isClosed) {
					return 5;
				}
				else if (isExpensive) {
					return 4;
				}
				else if (!Accessible) {
					return 3;
				}
				return 0;
			}
		}

		public SkillInfo Clone() {
			SkillInfo info = new SkillInfo(Category, Name, Level);
			info.lord = lord;
			return info;
		}

		#region IBuffContainer

		public List<BuffInfo> getBuffs {
			get {
				return currLevelConfig != null ? currLevelConfig.buffs : null;
			}
		}

		public string getName {
			get {
				return Name;
			}
		}

		public int skillPoints {
			get {
				// With no next level the cost is int.MaxValue, so isExpensive is true for a closed
				// skill.
				return nextLevelConfig != null ? nextLevelConfig.skillPoints : int.MaxValue;
			}
		}

		#endregion

		public bool isClosed {
			get {
				return Level >= GetConfig().Levels.Count;
			}
		}

		public bool isExpensive {
			get {
				return skillPoints > lord.freeSkillPoints;
			}
		}

		public bool Accessible {
			get {
				return NotLearnedRequiredSkillForNextLevel == null && 
						!AddsSecondDreadnought && !Useless;
			}
		}

		public bool Useless {
			get {
				// A learned pilot skill is useless when it is not the lord's best piloting skill.
				return Category == TreeSkillCategory.PILOT &&
					lord != null && lord.BestPilotingSkill.Name != Name && Level > 0;
			}
		}

		/// <summary>
		/// Skill adds 2nd dreadnought
		/// </summary>
		private bool AddsSecondDreadnought {
			get {
				// Only an unlearned skill can add a dreadnought.
				if (Level > 0)
					return false;
				SkillConfigInfo config = GetConfig();
				if (config.ShipConfig == null || !ShipBase.IsDreadnought(config.ShipConfig.DefaultShipType))
					return false; //shipType != dread = skill is not adding dread
				// For a lord not owned by the current player this returns false, since only the
				// current player's own lords are scanned below.
				if (lord.Owner.Id != PlayerModel.CurrPlayer.Id)
					return false; //skill for lord check is only available for local player

				foreach (LordInfo lordinfo in PlayerModel.CurrPlayer.OwnLords)
					if (ShipBase.IsDreadnought(lordinfo.ship.shipType))
						return true;

				return false;
			}
		}

		public SkillInfo NotLearnedRequiredSkillForNextLevel {
			get {
				SkillConfigInfo config = GetConfig();
				if (Level >= config.Levels.Count)
					return null;
				// Requirements for reaching the next level live at Levels[Level]. A prerequisite
				// the lord lacks entirely, so that GetSkill returns null, is not reported.
				foreach (SkillInfo preReqSkill in config.Levels[Level].Requirements) {
					SkillInfo learnedSkill = lord.GetSkill(preReqSkill.Category, preReqSkill.Name);
					if (learnedSkill != null && learnedSkill.Level < preReqSkill.Level) {
						return preReqSkill;
					}
				}
				return null;
			}
		}
		/// <summary>
		/// skills must be learned before next level
		/// </summary>
		public SkillInfo RequiredSkillForNextLevel {
			get {
				SkillConfigInfo config = GetConfig();
				if (Level >= config.Levels.Count)
					return null;
				if (config.Levels[Level].Requirements.Count > 0) {
					return config.Levels[Level].Requirements[0];
				}
				return null;
			}
		}

		public SkillLevelConfigInfo nextLevelConfig {
			get {
				SkillConfigInfo config = GetConfig();
				return Level < config.Levels.Count ? config.Levels[Level] : null;
			}
		}

		public SkillLevelConfigInfo currLevelConfig {
			get {
				if (Level == 0)
					return null;
				SkillConfigInfo config = GetConfig();
				// Clamping covers a level above the level count; for example, with 3 levels, Level
				// 5 reads Levels[2].
				return config.Levels[Math.Min(config.Levels.Count - 1, Level - 1)];
			}
		}

		public bool IsLearnable {
			get {
				return !isClosed && !isExpensive && Accessible;
			}
		}

		public string GetLocalizedTitle() {
			return GetConfig().GetLocalizedTitle();
		}

		public string GetLocalizedPicName(bool isPremium) {
			return GetConfig().GetLocalizedPicName(isPremium);
		}

		public string GetDescription {
			get {
				return GetConfig().GetDescription;
			}
		}

		public string GetDescriptionShort {
			get {
				return AstroLordsLocalization.getFormat("skills_{0}_description_short", Name);
			}
		}

		public List<BuffInfo> GetBuffs(bool forPremiumShip) {
			if (Level == 0)
				return null;
			var skillConfig = GetConfig();
			if (Category == TreeSkillCategory.PILOT) {
				// Pilot skills choose buffs by whether the ship is premium, using the skill's ship
				// config.
				return skillConfig.Levels[Level - 1].GetBuffsForShip(forPremiumShip, skillConfig.ShipConfig);
			}
			return skillConfig.Levels[Level - 1].buffs;
		}
	}
}
