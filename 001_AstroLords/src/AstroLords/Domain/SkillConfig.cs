/*
 * Builds the skill trees from config data. SkillConfig parses each tree under "trees" into a
 * TypeSkillsConfigInfo, which parses each skill into a SkillConfigInfo, which in turn parses each
 * numbered level into a SkillLevelConfigInfo holding cost, requirements and buffs. Once all trees
 * are loaded, the constructor checks every level requirement against the loaded skills and logs an
 * error for each one that names a missing skill. Constructing SkillConfig sets the static Instance
 * and the static reset-price containers, so the lookups and GetResetSkillsPrice depend on it
 * having been built first. Pilot skills also carry a SkillShipConfig, whose ship types decide
 * which level buffs count as premium-ship buffs.
 */
using Astrolords.ConfigMisc;
using Astrolords.Datatypes;
using AstroLords.Domain.Config;
using AstroLords.Buffs;
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using AstroLords.Configs;
using AstroLords.Flash;

namespace AstroLords.Domain
{

    public class SkillConfig : BaseDataConfigInfo
    {
        /// <summary>
        /// Set by the data constructor, so the most recently built SkillConfig is the one shared
        /// through this field.
        /// </summary>
        public static SkillConfig Instance;

        /// <summary>
        /// Keyed by tree category; filled once in the constructor and read by every lookup below.
        /// </summary>
        private Dictionary<TreeSkillCategory, TypeSkillsConfigInfo> _skillsMap;

        protected SkillConfig()
        {
            
        }

		/// <summary>
		/// Static and optional: stays null when the config has no "resetSkillsConstPrice" block.
		/// </summary>
		private static EntityContainer _resetSkillsPriceConst;
		private static EntityContainer _resetSkillsPricePerLevel;

        public SkillConfig(CommandData data) : base(data)
        {
            Instance = this;
            _skillsMap = new Dictionary<TreeSkillCategory, TypeSkillsConfigInfo>();


			if (data.ContainsKey("resetSkillsConstPrice")) {
				_resetSkillsPriceConst= new EntityContainer(data.GetCommandData("resetSkillsConstPrice"));
			}
			if (data.ContainsKey("resetSkillsPerLevelPrice")) {
				_resetSkillsPricePerLevel= new EntityContainer(data.GetCommandData("resetSkillsPerLevelPrice"));
			}
			

            CommandData skillsData = data.GetCommandData("trees");
            // Each key must be a TreeSkillCategory name, because Enum.Parse throws for any other
            // text.
            foreach (string typeStr in skillsData.GetKeys())
            {
                var typeEnum = (TreeSkillCategory) Enum.Parse(typeof (TreeSkillCategory), typeStr);
                var commandData = skillsData.GetCommandData(typeEnum.ToString());
                var typeConfig = new TypeSkillsConfigInfo(commandData, typeEnum);

                _skillsMap.Add(typeEnum, typeConfig);
            }
            // Validation runs only after every tree is in the map, so a requirement may point to a
            // skill in a tree that was parsed later.
            foreach (var typeSkillsConfigInfo in _skillsMap.Values)
            {
                foreach (var skillConfigInfo in typeSkillsConfigInfo.skillConfigs.Values)
                {
                    foreach (var skillLevelConfig in skillConfigInfo.Levels)
                    {
                        foreach (var requirement in skillLevelConfig.Requirements)
                        {
                            bool found = false;
                            // Indexing the map throws KeyNotFoundException if the requirement
                            // names a category that has no tree; only a missing skill name is
                            // logged instead.
                            TypeSkillsConfigInfo typeForRequirement = _skillsMap[requirement.Category];
                            foreach (var requiredSkillConfig in typeForRequirement.skillConfigs.Values)
                            {
                                if (requiredSkillConfig.Name == requirement.Name)
                                {
                                    found = true;
                                    break;
                                }
                            }

                            if (!found)
                            {
                                // Logs and carries on, so one bad reference does not stop the rest
                                // of the config from loading.
                                Debug.LogError(string.Format("{0}.{1} Skill requires not existing skill {2}.{3}",
                                           skillConfigInfo.Category, skillConfigInfo.Name,
                                           requirement.Category, requirement.Name));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Throws KeyNotFoundException for a category absent from the config.
        /// </summary>
        public TypeSkillsConfigInfo GetSkillsByCategory(TreeSkillCategory category)
        {
            return _skillsMap[category];
        }

        /// <summary>
        /// Linear scan over all trees by dictionary key, which is each skill's Name; the first tree
        /// that holds the name wins.
        /// </summary>
        public TreeSkillCategory GetCategoryBySkill(string skillName)
        {
            foreach (KeyValuePair<TreeSkillCategory, TypeSkillsConfigInfo> valuePair in _skillsMap)
            {
                foreach (string key in valuePair.Value.skillConfigs.Keys)
                {
                    if (key == skillName)
                    {
                        return valuePair.Key;
                    }
                }
            }

            // An unknown skill name falls back to LEADERSHIP instead of failing, so the caller
            // can't tell it apart from a real LEADERSHIP skill.
            return TreeSkillCategory.LEADERSHIP;
        }

        /// <summary>
        /// Same scan as GetCategoryBySkill, but returns the skill config itself, or null when no
        /// tree holds the name.
        /// </summary>
        public SkillConfigInfo GetSkill(string skillName)
        {
            foreach (var val in _skillsMap.Values)
            {
                foreach (var info in val.skillConfigs.Values)
                {
                    if (info.Name == skillName)
                    {
                        return info;
                    }
                }
            }

            return null;
        }

		/// <summary>
		/// Combines the per-level and constant containers; with a per-level amount of 10 and a
		/// constant of 50, level 3 gives 10*3+50 = 80, provided Multiply scales and Add sums
		/// amounts. Cloning keeps the shared static container unchanged, and a null per-level
		/// container makes this throw.
		/// </summary>
		public static EntityContainer GetResetSkillsPrice(int level)
		{
			var c = _resetSkillsPricePerLevel.Clone();
			c.Multiply(level, false);
			c.Add (_resetSkillsPriceConst);

			return c;
		}
    }

    /// <summary>
    /// One skill in a tree: its name, allowed lord types, ordered levels and, for PILOT skills
    /// only, a ship config.
    /// </summary>
    public class SkillConfigInfo : BaseConfigInfo
    {
        public readonly string Name;
        public readonly TreeSkillCategory Category;
		public readonly List<EntityType> AccessibleLordTypes;

        public readonly SkillShipConfig ShipConfig;
        /// <summary>
        /// Position of the skill in its tree's key order, assigned by TypeSkillsConfigInfo starting
        /// at 0.
        /// </summary>
        public readonly int SkillIndInTree;

		/// <summary>
		/// Levels[i] is meant to hold level i+1; the constructor expects the level keys to arrive
		/// as 1, 2, 3 and so on.
		/// </summary>
		public readonly List<SkillLevelConfigInfo> Levels = new List<SkillLevelConfigInfo>();
        /// <summary>
        /// Filled from the same "generalRequirement" array as AccessibleLordTypes, so both lists
        /// hold the same values.
        /// </summary>
        public readonly List<EntityType> RequiredGeneralTypes; 

        public SkillConfigInfo(TreeSkillCategory category, CommandData data, int skillIndInTree)
        {
			SkillIndInTree = skillIndInTree;
            Category = category;
            Name = data.GetString("name");

            AccessibleLordTypes = new List<EntityType>();
            ArrayList lordTypes = data.GetArray("generalRequirement");
            foreach (string typeStr in lordTypes)
            {
                var type = Entity.NameToEntityType(typeStr);
                AccessibleLordTypes.Add(type);
            }

            // Only PILOT skills read "shipConfig"; for every other category ShipConfig stays null,
            // which GetBuffsForShip treats as a request for all buffs.
            if (category == TreeSkillCategory.PILOT)
            {
                var shipCommand = data.GetCommandData("shipConfig");
                ShipConfig = new SkillShipConfig(shipCommand);
            }
            else
                ShipConfig = null;

            CommandData levelsCommand = data.GetCommandData("levels");
            foreach (string levelNumStr in levelsCommand.GetKeys())
            {
                int levelNum = int.Parse(levelNumStr);
                // int.Parse throws on a non-numeric key. A gap or out-of-order key is only logged,
                // and the level is still appended, so list indices then stop matching level
                // numbers: keys 1 and 3 leave level 3 at Levels[1].
                if (levelNum != Levels.Count + 1)
                {
                    Debug.LogError(string.Format("Skill config {0}.{1} reading failed: error in levels indexing", Category.ToString(), Name));
                }
                CommandData levelCommand = levelsCommand.GetCommandData(levelNumStr);
                Levels.Add(new SkillLevelConfigInfo(category, levelCommand));
            }
			
            ArrayList reqGeneralTypes = data.GetArray("generalRequirement");
            RequiredGeneralTypes = new List<EntityType>();
            foreach (string typeStr in reqGeneralTypes)
            {
                var type = Entity.NameToEntityType(typeStr);
				RequiredGeneralTypes.Add(type);
            }
        }

        /// <summary>
        /// Base-class lookups key a skill by its name.
        /// </summary>
        public override object key
        {
            get { return Name; }
        }

        public string GetLocalizedTitle()
        {
            return AstroLordsLocalization.getFormat("skills_{0}_title", Name);
        }

        public string GetLocalizedPicName(bool isPremium)
        {
            return AstroLordsLocalization.getFormat(isPremium ? "skills_{0}_picture_premium" : "skills_{0}_picture", Name);
        }

        /// <summary>
        /// Sums skillPoints over levels 1 to level; levels costing 1, 2 and 3 give 6 for level 3.
        /// Level 0 or below gives 0, and a level above Levels.Count throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public int GetTotalSkillPointsToReachLevel(int level)
        {
            int skillPoints = 0;
            for (int lvl = 1; lvl <= level; lvl++)
            {
                skillPoints += Levels[lvl - 1].skillPoints;
            }
            return skillPoints;
        }

        public string GetZeroLevelLocalizedDescription()
        {
            return AstroLordsLocalization.getFormat("skills_{0}_level0_description", Name);
        }

        public string GetLevelLocalizedDescription(int level)
        {
            return AstroLordsLocalization.getFormat("skills_{0}_level{1}_description", Name, level);
        }

        public string GetFullyUpgradedLocalizedDescription()
        {
            return AstroLordsLocalization.getFormat("skills_{0}_fullyupgraded_description", Name);
        }

        /// <summary>
        /// A property despite its Get prefix; it returns the skill-wide description rather than
        /// that of one level.
        /// </summary>
        public string GetDescription
        {
            get
            {
                return AstroLordsLocalization.getFormat("skills_{0}_description", Name);
            }
        }
    }

    /// <summary>
    /// One level of a skill: its cost, its requirements on other skills, and its buffs, each parsed
    /// twice, once as BuffInfo and once as BuffConfig.
    /// </summary>
    public class SkillLevelConfigInfo : BaseConfigInfo
    {
        public int skillPoints;        
        /// <summary>
        /// Read from the level's own "level" field, which is separate from the dictionary key that
        /// SkillConfigInfo checks.
        /// </summary>
        public int Level;
        public List<BuffInfo> buffs;
        public List<BuffConfig> BuffsConfig;

        public TreeSkillCategory type;
        public List<SkillInfo> Requirements;

        /// <summary>
        /// Used on its own, this leaves Requirements null and type at its default.
        /// </summary>
        public SkillLevelConfigInfo()
        {
            buffs = new List<BuffInfo>();
            BuffsConfig = new List<BuffConfig>();
        }

        public SkillLevelConfigInfo(TreeSkillCategory type, CommandData data) : this()
        {
            this.type = type;
            this.skillPoints = data.GetInt("skillPoints");
            
            this.Level = data.GetInt("level");            
            this.Requirements = new List<SkillInfo>();
            // Without "skillRequirements" the list stays empty rather than null, so the
            // requirement check in SkillConfig can iterate it.
            if (data.ContainsKey("skillRequirements"))
            {
                var reqDatas = data.GetArray("skillRequirements");
                
                foreach (CommandData reqData in reqDatas)
                {
                    var skillInfo = new SkillInfo(reqData);
                    this.Requirements.Add(skillInfo);
                }
            }
            if (data.ContainsKey("buffs"))
            {
                var buffsData = data.GetArray("buffs");
                foreach (CommandData buffData in buffsData)
                {
                    buffs.Add(new BuffInfo(buffData));
                    // Each buff entry adds one item to both lists, so buffs[i] and BuffsConfig[i]
                    // come from the same data.
                    BuffsConfig.Add(new BuffConfig(buffData));
                }
            }
        }

        /// <summary>
        /// Keyed by skillPoints, so levels with the same cost have equal keys.
        /// </summary>
        public override object key
        {
            get { return skillPoints; }
        }

        /// <summary>
        /// With no ship config, the stored buffs list itself is returned whatever the flag says.
        /// Otherwise a new list holds only the buffs whose premium classification equals the flag.
        /// </summary>
        public List<BuffInfo> GetBuffsForShip(bool premiumShipBuffsOrCommonBuffs, SkillShipConfig shipConfig)
        {
            if (shipConfig == null)
            {
                return buffs;
            }

            List<BuffInfo> result = new List<BuffInfo>();
            foreach (BuffInfo buff in buffs)
            {
                if (IsPremiumShipBuff(buff, shipConfig.DefaultShipType, shipConfig.PremiumShipType) == premiumShipBuffsOrCommonBuffs)
                {
                    result.Add(buff);
                }
            }

            return result;
        }

        /// <summary>
        /// Builds display text with one line per visible regular buff, followed by the visible
        /// premium buffs when requested. The regular list comes from GetBuffsForShip and is never
        /// null.
        /// </summary>
        public string GetLocalizedBuffsForShip(bool includePremiumShipBuffs, SkillShipConfig shipConfig)
        {
            List<BuffInfo> regularBuffs = GetBuffsForShip(false, shipConfig);
            List<BuffInfo> premiumBuffs = includePremiumShipBuffs ? GetBuffsForShip(true, shipConfig) : null;
            
            string result = string.Empty;

            if (regularBuffs != null)
            {
                foreach (BuffInfo buffInfo in regularBuffs)
                {
                    if (AstroLordsLocalization.BuffIsVisible(buffInfo.name))
                        result += buffInfo.GetLocalizedBuffView() + " " + buffInfo.LocalizedBuffLimitsView + "\n";
                }
            }
            if (premiumBuffs != null)
            {
                // The premium lines are wrapped between the "[F800FF]" and "[-]" tags, and the
                // tags are added even when no premium buff is visible.
                result +=  "[F800FF]";
                foreach (BuffInfo buffInfo in premiumBuffs)
                {
                    if (AstroLordsLocalization.BuffIsVisible(buffInfo.name))
                        result += buffInfo.GetLocalizedBuffView() + " " + buffInfo.LocalizedBuffLimitsView + "\n";
                }
                result += "[-]";
            }
            return result;
        }

        /// <summary>
        /// Classifies a buff by searching its name for the ship type names. Only the default name
        /// found means common, only the premium name found means premium, and neither found means
        /// common. When both are found, it is premium only if the premium type's name contains the
        /// default's; with types A and A_PLUS, a buff naming A_PLUS matches both and counts as
        /// premium.
        /// </summary>
        private static bool IsPremiumShipBuff(BuffInfo buff, ShipType defaultShip, ShipType premiumShip)
        {
            bool isDefaultShip = (buff.name.IndexOf(defaultShip.ToString()) != -1);
            bool isPremiumShip = (buff.name.IndexOf(premiumShip.ToString()) != -1);

            if (isDefaultShip && !isPremiumShip)
            {
                return false;
            }
            if (!isDefaultShip && isPremiumShip)
            {
                return true;
            }

            if (isDefaultShip && isPremiumShip)
            {
                if (premiumShip.ToString().IndexOf(defaultShip.ToString()) != -1)
                {
                    return true;
                }
                return false;                 
            }

            return false;
        }
    }

    /// <summary>
    /// Ship pair for a PILOT skill plus the premium ship's price; Enum.Parse throws if either type
    /// name is not a ShipType.
    /// </summary>
    public class SkillShipConfig
    {
        public readonly ShipType DefaultShipType;
        public readonly ShipType PremiumShipType;

        public readonly EntityContainer PremiumShipPrice;

        public SkillShipConfig(CommandData data)
        {
            DefaultShipType = (ShipType)Enum.Parse(typeof(ShipType), data.GetString("defaultShipType"));
            PremiumShipType = (ShipType)Enum.Parse(typeof(ShipType), data.GetString("premiumShipType"));

            CommandData priceData = data.GetCommandData("premiumShipPrice");
            PremiumShipPrice = new EntityContainer(priceData);
        }
    }

    /// <summary>
    /// One tree: its category and its skills keyed by name, keeping the raw data so Clone can
    /// rebuild it.
    /// </summary>
    public class TypeSkillsConfigInfo : BaseConfigInfo
    {
        public readonly TreeSkillCategory Category;
        public readonly Dictionary<string, SkillConfigInfo> skillConfigs;
        private readonly CommandData _data;

        private TypeSkillsConfigInfo()
        {
            skillConfigs = new Dictionary<string, SkillConfigInfo>();
        }

        public TypeSkillsConfigInfo(CommandData data, TreeSkillCategory skillCategory) : this()
        {
            _data = data;
            Category = skillCategory;
            // Replaces the dictionary that the private constructor already created.
            skillConfigs = new Dictionary<string, SkillConfigInfo>();
            CommandData skillsCommand = data.GetCommandData("skills");
            int skillInd = 0;
            // skillInd follows key iteration order, so the first skill gets 0. Entries are keyed
            // by the skill's "name" field rather than the config key, so two skills with the same
            // name make Add throw.
            foreach (string skillName in skillsCommand.GetKeys())
            {
                CommandData skillCommand = skillsCommand.GetCommandData(skillName);
                var config = new SkillConfigInfo(skillCategory, skillCommand, skillInd);
                skillConfigs.Add(config.Name, config);
                skillInd++;
            }
        }

        /// <summary>
        /// Builds "&lt;lord type name&gt;_&lt;category&gt;" from the entity name and the enum name.
        /// </summary>
        public static string keyByLordTypeAndType(EntityType lordType, TreeSkillCategory category)
        {
            return string.Format("{0}_{1}", Entity.EntityTypeToName(lordType), category);
        }

        public SkillConfigInfo GetConfig(string name)
        {
            // Throws KeyNotFoundException for an unknown name, unlike SkillConfig.GetSkill, which
            // returns null.
            return skillConfigs[name];
        }

        /// <summary>
        /// Linear search by tree index; returns null when no skill has that index.
        /// </summary>
        public SkillConfigInfo GetSkill(int ind)
        {
            foreach (SkillConfigInfo skillConfigInfo in skillConfigs.Values)
            {
                if (skillConfigInfo.SkillIndInTree == ind)
                {
                    return skillConfigInfo;
                }
            }

            return null;
        }

        /// <summary>
        /// Re-parses the stored data, so the copy gets new skill objects instead of sharing them.
        /// </summary>
        public TypeSkillsConfigInfo Clone()
        {
            return new TypeSkillsConfigInfo(_data, Category);
        }

        public override object key
        {
            get
            {
                Debug.LogError("not implemented, configs do not know anything about existing lords");
                return null;
            }
        }
    }
}
