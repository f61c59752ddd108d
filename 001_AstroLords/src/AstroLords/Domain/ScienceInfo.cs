/*
 * Holds one research item's server-synced state and its level configs, and derives from them the
 * values the science UI and queue logic read: availability, whether links to required sciences are
 * open, the estimated end time and progress. ApplyCommandData fills the fields from server data.
 * The requirements list is filled from outside this class, and isLinkOpen walks it against the
 * requirement levels named by the current level config. Several getters read shared singletons
 * such as ScienceService.instance and AppGlobalVariables, so they only work once those exist.
 */
using System;
using System.Collections.Generic;

using GM.BindableAttributes;

using Astrolords.Datatypes;

using Assets.Scripts.AstroLords.Config;

using AstroLords.Configs;
using AstroLords.Services;
using AstroLords.Player;
using AstroLords.Commands;

using UnityEngine;

namespace AstroLords.Domain
{
    [Serializable]
    public sealed class ScienceInfo: BaseScienceInfo, ICommandAdapter
    {
        /// <summary>
        /// Raw activation flag; the isActivated getter only honours it while the state is
        /// COMPLETED, but isNeedActivation and isNeedActivationByLevel read it directly.
        /// </summary>
        private bool _isActivated = true;
        public ScienceConfigInfo config;
        public long startTime;
        public long delay;
        /// <summary>
        /// Mirrors delay whenever server data supplies one, and is zeroed together with it in
        /// resetData.
        /// </summary>
        public long TicksToLearnScienceAtCurrSpeed;
        public double spentResearchPoints;
        public bool isExpensive;
        public double leftTime;
        
		[NonSerialized]
        [HideInInspector]
        public List<ScienceInfo> requirements;
        public ScienceState state;

        /// <summary>
        /// Shared defaults for every other constructor: no spent points, an empty requirement list
        /// and the Default state.
        /// </summary>
        private ScienceInfo()
        {
            spentResearchPoints = 0;
            requirements = new List<ScienceInfo>();
            state = ScienceState.Default;
        }
        public ScienceInfo(string name,int level):this()
            
        {
            this.name = name;
            this.level = level;
        }
        
        /// <summary>
        /// Starts at level 0 with the config's name; level-dependent getters all index
        /// config.levels, so this config must be set before they are read.
        /// </summary>
        public ScienceInfo(ScienceConfigInfo config) : this(config.name,0)
        {
            this.config = config;
        }

        public ScienceInfo(CommandData data):this()
        {
            ApplyCommandData(data);
        }
        /// <summary>
        /// Data is applied first, then name and level are overwritten from the config, so any name
        /// or level in the data is discarded.
        /// </summary>
        public ScienceInfo(CommandData data, ScienceConfigInfo config) : this(data)
        {
            this.config = config;
            name = config.name;
            level = 0;
        }
        
        public bool IsCompleted
        {
            get { return (level >= maxLevel) && state != ScienceState.COMPLETED; }
        }

        public bool IsAvailable
        {
            get
            {
                // Available only in one of five non-final states, while not completed, with every
                // linked requirement open, and while not flagged expensive.
                return (state == ScienceState.Default ||
                       state == ScienceState.StartWithoutQueue ||
                       state == ScienceState.ACTIVATED ||
                       state == ScienceState.Start ||
                       state == ScienceState.SUSPENDED) && 
                       !IsCompleted &&
                       isLinkOpen &&
                       (!isExpensive) ;
            }
        }

        
        /// <summary>
        /// name and level are read unconditionally; other keys are optional, and a missing key
        /// keeps the field's previous value.
        /// </summary>
        public void ApplyCommandData(CommandData data)
        {
            name = data.GetString("name");
            level = data.GetInt("level");
            if (data.ContainsKey("spentResearchPoints"))
            {
                spentResearchPoints = data.GetLong("spentResearchPoints");
            }
            if (data.ContainsKey("startTime"))
            {
                startTime = data.GetLong("startTime");
            }
            if (data.ContainsKey("delay"))
            {
                delay = data.GetLong("delay");
                TicksToLearnScienceAtCurrSpeed = delay;
            }
            if (data.ContainsKey("state"))
                state = (ScienceState)data.GetInt("state");
            // Both flags are derived from the resulting state even when the data had no "state"
            // key, in which case the previous state is used.
            _isActivated = state == ScienceState.ACTIVATED;
            IsSuspended = state == ScienceState.SUSPENDED;
        }

        /// <summary>
        /// Returns progress fields and state to the defaults of a fresh instance; name, config,
        /// requirements and isExpensive keep their values.
        /// </summary>
        public void resetData()
        {
            level = 0;
            spentResearchPoints = 0;
            startTime = 0;
            delay = 0;
            TicksToLearnScienceAtCurrSpeed = 0;
            state = ScienceState.Default;
            _isActivated = true;
        }
        
        /// <summary>
        /// Closed sciences rank 5 and expensive ones 4; every other science ranks 0.
        /// </summary>
        public int priority
        {
            get { 
                if (isClosed)
                    return 5;
                if (isExpensive)
                    return 4;
                
                return 0;
            }

        }

        public TreeScienceType type
        {
            get { return config.type; }
        }
        public string getName
        {
            get { return name; }
        }

        public string getLocalizedPictureName
        {
            get
            {
                // Picks the platform picture key: with MobileUI on, the "_mobile" variant is used
                // only if a localization entry for it exists, otherwise it falls back to the plain
                // key.
                var key = string.Format("sciences_{0}_picture",name);
                if (AppGlobalVariables.MobileUI)
                {
                    var mobileKey = string.Format("sciences_{0}_picture_mobile", name);
                    if (AstroLordsLocalization.KeyExists(mobileKey))
                        key = mobileKey;
                }

                return AstroLordsLocalization.getFormat(key);
            }
        }

        public string getLocalizedTitle
        {
            get { return AstroLordsLocalization.getFormat("sciences_{0}_title", name); }
        }

        public string getLocalizedDescription
        {
            get { return AstroLordsLocalization.getFormat("sciences_{0}_description", name); }
        }

        public string key
        {
            // Enum name plus "_" plus name, e.g. type ATTACK and name "x" give "ATTACK_x"; this is
            // the key used by ScienceStorageInfo's map and by requirementsMap.
            get { return string.Concat(type,"_",name); }
        }

        public bool isClosed
        {
            // True once every configured level is reached in the ACTIVATED or COMPLETED state and
            // activation is not pending.
            get { return (state == ScienceState.ACTIVATED || state == ScienceState.COMPLETED)
                    && level >= config.levels.Count 
                    && isActivated;
            }
        }

        public bool isLinked
        {
            get { return currentLevelConfig.isLinked; }
        }

        public ScienceLevelConfigInfo currentLevelConfig
        {
            // Level is clamped into the levels list, so a science at level 3 with 3 levels reads
            // index 2, its last level.
            get { return config.levels[Mathf.Clamp(level, 0, config.levels.Count - 1)]; }
        }

        public ScienceLevelConfigInfo showedPrevLevelConfig
        {
            get
            {
                // Levels are 1-based relative to the list: level 2 shows index 0 as previous, and
                // level 0 or 1 shows none.
                return (level - 2) < 0 ? null : config.levels[level - 2];
            }
        }

        public ScienceLevelConfigInfo showedCurrentLevelConfig
        {
            get {
                // Level 0 has no current level yet and returns null; level 1 shows index 0.
                return (level - 1) < 0 ? null : config.levels[level - 1];
            }
        }

        public ScienceLevelConfigInfo showedNextLevelConfig
        {
            get
            {
                // Same clamped lookup as currentLevelConfig, so at the last level "next" repeats
                // the last entry.
                return GetLevelConfig(level);
            }
        }

        public ScienceLevelConfigInfo GetLevelConfig(int level)
        {
            return config.levels[Mathf.Clamp(level, 0, config.levels.Count - 1)];
        }

        public Vector2 position
        {
            get { return SciencesVisualizationConfig.Instance.GetPos(config.name); }
        }

        public override int maxLevel
        {
            get { return  config.levels.Count; }
        }

        public int nextLevel
        {
            get { return  level+1; }
        }

        /// <summary>
        /// Checks whether every requirement named by the current level config is met.
        /// </summary>
        public bool isLinkOpen
        {
            get {
                
                if (!isLinked)
                {
                    return true;
                }

                // Check, if we are still need to open some objects in the linked city
                if (state == ScienceState.COMPLETED && !_isActivated)
                {
                    return true;
                }

                foreach (var requirement in requirements)
                {
                    // A requirement missing from the current level's map closes the link.
                    if (!currentLevelConfig.requirementsMap.ContainsKey(requirement.key))
                        return false;

                    var neededLevel = currentLevelConfig.requirementsMap[requirement.key].level;
                    // Reaching the needed level is not enough while that requirement is not
                    // activated, or still needs deuterium activation after completing. For
                    // example, with needed level 2 and the requirement at level 2 but not
                    // activated, the link is closed.
                    if (requirement.level == neededLevel &&
                        (!requirement.isActivated ||
                         (requirement.isNeedActivationByLevel(neededLevel) && requirement.state == ScienceState.COMPLETED)
                        ))
                    {
                        return false;
                    }

                    // A requirement below its needed level, e.g. at 1 when 3 is needed, also
                    // closes the link.
                    if (requirement.level < neededLevel)
                    {
                        return false;
                    }
                }
                
                return true;
            }
        }

        public bool isLinkExistByIndex(int index)
        {
            return isLinked && index < requirements.Count;
        }

        /// <summary>
        /// Applies the same rules as the loop in isLinkOpen to one requirement; the requirement's
        /// key must be present in the current level's requirementsMap, or the dictionary indexer
        /// throws KeyNotFoundException.
        /// </summary>
        public bool isLinkOpenByIndex(int index)
        {
            var requirement = requirements[index];
            var neededLevel = currentLevelConfig.requirementsMap[requirements[index].key].level;
            
            // Check, if we are still need to open some objects in the linked city
            if (requirement.level == neededLevel &&
                (!requirement.isActivated ||
                 (requirement.isNeedActivationByLevel(neededLevel) && requirement.state == ScienceState.COMPLETED)
                ))
            {
                return false;
            }

            return requirement.level >= neededLevel;
        }

        public DateTime endTime
        {
            get {
                // Remaining points are capped at zero by taking at most skillPoints as already
                // learned. They are divided by the global per-second rate and scaled by 1000
                // before being added to ServerTick. For example, 500 skill points with 200 spent
                // at rate 10 add 300 / 10 * 1000 = 30000.
                double skillPoints = currentLevelConfig.skillPoints;
                double learnedPoints = MathHlp.Min(skillPoints, spentResearchPoints);
                double pointsToLearn = skillPoints - learnedPoints;
                long sec = (long)(pointsToLearn / ScienceService.instance.SciencePointsPerSecond * 1000);
                long ticks = AppGlobalVariables.ServerTick + sec;
                // Converts the server timestamp to local ticks; negative results are clamped to 0
                // so the DateTime constructor gets a valid value.
                return new DateTime(Math.Max(0, AppUtils.localTicksByTimestamp(ticks)));
            }
        }

        public string getFormatedEndTime
        {
            get
            {
                return  DateUtils.getDateWithTime(endTime);
            }
        }

        public string getEndTime
        {
            get { return getFormatedEndTime; }
        }

        
        public bool isActivated
        {
            get
            {
                // Only a COMPLETED science can be unactivated; every other state reads as
                // activated.
                return  state == ScienceState.COMPLETED ? _isActivated : true;
            }
            set
            {
                _isActivated = value;
            }

        }

        public bool isNeedActivation
        {
            get { return !_isActivated; }
        }

        public bool isNeedActivationByLevel(int level)
        {
            // Level is capped to the last config index; activation is needed only when that level
            // costs deuterium and the science is not yet activated.
            var config = this.config.levels[Math.Min(this.config.levels.Count - 1, level)];
            return config.deuterium > 0 && !_isActivated;
        }

        public double LearningProgress
        {
            // Fraction of the next level's points already spent, kept within 0..1; e.g. 250 of
            // 1000 gives 0.25.
            get { return MathHlp.Clamp(spentResearchPoints/showedNextLevelConfig.skillPoints, 0, 1); }
        }

        public string GetLocalizedTitleWithLevel()
        {
            return getLocalizedTitle + " " + level;
        }

        public bool IsSuspended { get; set; }

        public ScienceState State
        {
            get
            {
                // Computed by ScienceInfoPopUp rather than taken from the state field.
                return ScienceInfoPopUp.stateByScience(this);
            }
        }
        public bool IsInQueue
        {
            get
            {
                // Matches queue entries by name against the config name, so any queued level of
                // this science counts.
                foreach (var sci in ScienceService.instance.Storage.studiedQueue)
                {
                    if (sci.name == config.name)
                    {
                        return true;
                    }
                }
                return false;
            }
        }
        public bool IsStudied
        {
            get
            {
                if (ScienceService.instance.Storage.studiedScience == null)
                {
                    return false;
                }
                return ScienceService.instance.Storage.studiedScience.name == name;
            }
        }
        public string ShownDetailedProgress
        {
            get
            {
                // Formats like "250/1000 (25%)" from the spent points, the next level's cost and
                // LearningProgress.
                return string.Format("{0}/{1} ({2}%)",
                    MathHlp.RoundToInt(spentResearchPoints),
                    Mathf.RoundToInt((float)showedNextLevelConfig.skillPoints), Mathf.RoundToInt(100f * (float)LearningProgress));
            }
        }
    }
}
