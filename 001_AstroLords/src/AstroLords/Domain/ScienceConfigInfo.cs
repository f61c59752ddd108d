/*
 * Builds the science tree configuration from command data. ScienceConfig reads the queue size and
 * an optional acceleration predicate. It then takes, for each name of TreeScienceType, the
 * matching entry under "categories", builds a TypeSciencesConfigInfo from it, registers that with
 * ConfigController and merges its sciences into allSciences. Each category turns its "items" into
 * ScienceConfigInfo objects, whose levels are ScienceLevelConfigInfo records holding research
 * points, deuterium, buffs and requirement keys. A second pass calls linkWithOtherConfigData on
 * every category only after all categories are merged, so a requirement can resolve to a science
 * from any category.
 */
using System;
using System.Collections.Generic;
using Astrolords.Datatypes;

namespace AstroLords.Domain
{
	public struct ScienceLearnData
	{
		public readonly string key;
		public readonly int index;
		public ScienceLearnData(string key, int index)
		{
			this.key = key;
			this.index = index;
		}
	}

	public class ScienceConfig : BaseDataConfigInfo
	{
        /// <summary>
        /// Both constructors assign this, so the most recently constructed ScienceConfig is the one
        /// reachable here.
        /// </summary>
        public static ScienceConfig Instance { get; private set; }

        public readonly int maxCountQueue;
        public readonly string ScienceAccelerationPredicateString;

		/// <summary>
		/// Merged map of the sciences of every category; the linking pass resolves requirement keys
		/// against it.
		/// </summary>
		public Dictionary<string, ScienceInfo> allSciences;
		
		private List<TypeSciencesConfigInfo> _scienceCategories;

		private ScienceConfig()
		{
            Instance = this;
        }

		public ScienceConfig(CommandData data) : base(data)
		{
            Instance = this;
            maxCountQueue = data.GetInt("maxQueueSize");

            // The predicate is optional and stays null when the key is absent.
            if (data.ContainsKey("SCIENCE_ACCELERATION_PREDICATE"))
            {
                ScienceAccelerationPredicateString = data.GetString("SCIENCE_ACCELERATION_PREDICATE");
            }

			// From here on, data refers to the "categories" subtree, so every category lookup
			// below is relative to it.
			data = data.GetCommandData("categories");

			allSciences = new Dictionary<string, ScienceInfo>();
			_scienceCategories = new List<TypeSciencesConfigInfo>();

			// One category is built per enum name, in the enum's declaration order. The category
			// type stored on each config comes from that entry's own "category" field, not from
			// this loop variable.
			foreach(string TreeScienceTypeName in Enum.GetNames(typeof(TreeScienceType)))
			{
				TypeSciencesConfigInfo scienceCategoryConfig = new TypeSciencesConfigInfo(data.GetCommandData(TreeScienceTypeName));
				AstroLords.Configs.ConfigController.Instance.AddConfig(scienceCategoryConfig);
				_scienceCategories.Add(scienceCategoryConfig);
				DictionaryUtils.mergeData(allSciences, scienceCategoryConfig.sciences);
			}

			// Linking must wait until every category has been merged, because a requirement may
			// name a science from a category that is read later in the loop above.
			foreach(TypeSciencesConfigInfo typeS in _scienceCategories)
			{
				typeS.linkWithOtherConfigData(ref allSciences);
			}
		}

        public const string UnionsScienceName = "unions";
        public const string PirateRaidsScienceName = "pirateraid";
        public const string EspionageScienceName = "espionage";

        public IEnumerable<TypeSciencesConfigInfo> ScienceCategories
		{
			get {return _scienceCategories;}
		}

		/// <summary>
		/// Scans every category and every science in it, comparing config.name rather than the
		/// dictionary key, and returns the first category that matches; it throws a UnityException
		/// when no science has that name.
		/// </summary>
		public TreeScienceType GetScienceCategory(string scienceName)
		{
			foreach (TypeSciencesConfigInfo scienceCategoryConfig in _scienceCategories)
				foreach (var scienceInfo in scienceCategoryConfig.sciences.Values)
					if (scienceInfo.config.name == scienceName)
						return scienceCategoryConfig.type;

			throw new UnityEngine.UnityException("Cant find category for science " + scienceName);
		}
	}

	public class ScienceConfigInfo : BaseConfigInfo
	{
		public readonly string name;
		public readonly TreeScienceType type;
		public readonly List<ScienceLevelConfigInfo> levels;

		private ScienceConfigInfo()
		{
			levels = new List<ScienceLevelConfigInfo>();
		}

		/// <summary>
		/// Builds one ScienceLevelConfigInfo per key of the "levels" object. The levels are added
		/// in the order in which the dictionary enumerates its keys, and that order is not sorted
		/// numerically.
		/// </summary>
		public ScienceConfigInfo(TreeScienceType type, CommandData data) : this()
		{
			this.type = type;
			name = data.GetString("name");

			Dictionary<string, object> levelsData = data.GetCommandData("levels").GetCopyOfDictonary();
			// Convert.ToInt32 throws on a key that is not numeric. The lookup below rebuilds the
			// key with level.ToString(), so a key must be written as a plain integer: "3"
			// round-trips, "03" does not.
			IEnumerable<int> levelNumbers = System.Linq.Enumerable.Select<string, int>(System.Linq.Enumerable.ToList<string>(levelsData.Keys), levelKey => Convert.ToInt32(levelKey));
			foreach (int level in levelNumbers)
			{
				levels.Add(new ScienceLevelConfigInfo((CommandData)levelsData[level.ToString()], name, level));
			}
		}

		/// <summary>
		/// A science is keyed by its name.
		/// </summary>
		public override object key
		{
			get { return name; }
		}
	}

	public class ScienceLevelConfigInfo : BaseConfigInfo
	{
		public readonly int skillPoints;
		public readonly int deuterium;
		public readonly List<BuffInfo> buffs;
		public readonly List<AstroLords.Buffs.BuffConfig> BuffsConfig;
		public readonly Dictionary<string, ScienceInfo> requirementsMap;
		public readonly List<ScienceInfo> requirements;

		private readonly string _scienceName;
		private readonly int _level;

		/// <summary>
		/// Only the data constructor assigns requirements, so an instance built through this
		/// constructor alone has a null requirements list.
		/// </summary>
		public ScienceLevelConfigInfo()
		{
			buffs = new List<BuffInfo>();
			BuffsConfig = new List<AstroLords.Buffs.BuffConfig>();
			requirementsMap = new Dictionary<string, ScienceInfo>();
		}

		public ScienceLevelConfigInfo(CommandData data, string scienceName, int level) : this()
		{
			_scienceName = scienceName;
			_level = level;
			requirements = new List<ScienceInfo>();

			if (data.ContainsKey("requirements"))
			{
				foreach (CommandData requirementData in data.GetArray("requirements"))
				{
					ScienceInfo requirement = new ScienceInfo(requirementData);
					// Each requirement is keyed as category plus "_" plus name. For example,
					// category "A" and name "b" give "A_b". The linking pass looks these keys up
					// in allSciences. Dictionary.Add throws if one level lists the same
					// requirement twice.
					requirementsMap.Add(requirementData.GetString("category") + "_" + requirement.name, requirement);
					requirements.Add(requirement);
				}
			}

			// The research point cost is also the value returned by key.
			skillPoints = data.GetInt("researchPoints");

			if (data.ContainsKey("deuterium"))
			{
				deuterium = data.GetInt("deuterium");
			}
			else
			{
				deuterium = 0;
			}

			// Buffs are parsed last, so this early return leaves both buff lists empty without
			// skipping any other field.
			if (!data.ContainsKey("buffs"))
			{
				return;
			}

			// Each buff entry is parsed twice, into two lists filled in the same order, so index i
			// of buffs and index i of BuffsConfig describe the same entry.
			foreach (CommandData buffData in data.GetArray("buffs"))
			{
				buffs.Add(new BuffInfo(buffData));
				BuffsConfig.Add(new AstroLords.Buffs.BuffConfig(buffData));
			}
		}

		public string levelDescription
		{
			get
			{
				// For science "x" at level 3, the key is "SCIENCES_x_LEVEL_3_DESCRIPTION". If that
				// key has no localization, the getter falls back to the generic per-science key
				// and passes the science name as the format argument.
				string descriptionKey = string.Format("SCIENCES_{0}_LEVEL_{1}_DESCRIPTION", _scienceName, _level);
				if (AstroLordsLocalization.KeyExists(descriptionKey))
				{
					return AstroLordsLocalization.getFormat(descriptionKey, new object[0]);
				}
				return AstroLordsLocalization.getFormat("SCIENCES_{0}_LEVEL_DESCRIPTION", new object[] { _scienceName });
			}
		}

		/// <summary>
		/// Levels are keyed by their research point cost, so two levels with equal costs have equal
		/// keys.
		/// </summary>
		public override object key
		{
			get { return skillPoints; }
		}

		/// <summary>
		/// A level counts as linked when it lists at least one requirement.
		/// </summary>
		public bool isLinked
		{
			get { return requirementsMap.Count > 0; }
		}
	}

	public class TypeSciencesConfigInfo : BaseDataConfigInfo
	{
		public TreeScienceType type;
		public readonly Dictionary<string, ScienceInfo> sciences;

		protected TypeSciencesConfigInfo()
		{
			sciences = new Dictionary<string, ScienceInfo>();
		}

		public TypeSciencesConfigInfo(CommandData data) : this()
		{
			// Enum.Parse throws if the "category" string is not a TreeScienceType name.
			type = (TreeScienceType)Enum.Parse(typeof(TreeScienceType), data.GetString("category"));

			foreach (CommandData scienceData in data.GetArray("items"))
			{
				ScienceInfo science = new ScienceInfo(new ScienceConfigInfo(type, scienceData));
				// When two items share a key, a warning is logged and the first item is kept.
				if (sciences.ContainsKey(science.key))
				{
					UnityEngine.Debug.LogWarning("Already contains science with key " + science.key);
				}
				else
				{
					sciences.Add(science.key, science);
				}
			}
		}

		/// <summary>
		/// For each linked science, this clears its requirements and refills them from
		/// allSciencesMap, using the requirementsMap keys of the science's current level. A key
		/// that is missing from the map is logged as a warning and skipped. Sciences that are not
		/// linked keep their requirement lists untouched.
		/// </summary>
		public void linkWithOtherConfigData(ref Dictionary<string, ScienceInfo> allSciencesMap)
		{
			foreach (ScienceInfo science in sciences.Values)
			{
				if (!science.isLinked)
				{
					continue;
				}

				science.requirements.Clear();
				foreach (string requirementKey in science.currentLevelConfig.requirementsMap.Keys)
				{
					if (!allSciencesMap.ContainsKey(requirementKey))
					{
						UnityEngine.Debug.LogWarning("Not found science with type : " + requirementKey);
					}
					else
					{
						science.requirements.Add(allSciencesMap[requirementKey]);
					}
				}
			}
		}

		public override object key
		{
			get { return type; }
		}
	}
}
