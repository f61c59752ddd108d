/*
 * Keeps the player's research tree: a map of every science keyed by type and name, the science
 * being researched and the ordered queue of further levels. ApplyCommandData rebuilds everything
 * from server data, builds each tree type from cloned config, fixes levels and wires each
 * science's requirements. Queue operations (setLearnScience, learnNextScience,
 * replaceSciencesInQueue) mutate studiedQueue and then call setScienceQueue, which renumbers entry
 * levels relative to the studied science and drops entries beyond the maximum level. Changes to
 * the studied science are reported through the binding system.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Astrolords.Datatypes;
using AstroLords.Commands;
using AstroLords.Configs;
using GM.BindableAttributes;
using Ext = System.Linq.Enumerable;

namespace AstroLords.Domain
{
    [Serializable]
    [Beebyte.Obfuscator.Skip]
    public class ScienceStorageInfo : IBindable, ICommandAdapter
    {
        /// <summary>
        /// Every science keyed by ScienceInfo.key ("TYPE_name"); all lookups by key go through
        /// here.
        /// </summary>
        private Dictionary<string, ScienceInfo> _sciencesMap;
        private ScienceInfo _studiedScience;
        public readonly BindingProperty<ScienceInfo> studiedScienceProperty;
        public List<ScienceInfo> allSciences;
        public readonly List<ScienceQueueInfo> studiedQueue;
        /// <summary>
        /// Clone of the config's full science set, used to resolve requirements that point to
        /// another tree type.
        /// </summary>
        private Dictionary<string, ScienceInfo> _allSciences;
        
        public ScienceStorageInfo()
        {

            studiedScienceProperty = new BindingProperty<ScienceInfo>(() => studiedScience, 
                value => studiedScience = value);
            _studiedScience = null;
            _sciencesMap = new Dictionary<string, ScienceInfo>();
            studiedQueue = new List<ScienceQueueInfo>();
        }

        public ScienceStorageInfo(CommandData data):this()
        {
            ApplyCommandData(data);
        }

        /// <summary>
        /// True if a science with that name has passed the given level, or sits at exactly that
        /// level in a state other than COMPLETED. For example, a query for level 2 matches a
        /// science at level 3, or one at level 2 that is still progressing.
        /// </summary>
        public bool IsScienceStudied(string scienceName, int scienceLevel)
        {
            return IsScienceStudied(allSciences, scienceName, scienceLevel);
        }

		static bool IsScienceStudied(List<ScienceInfo> scienceList, string scienceName, int scienceLevel)
		{
            return Ext.Any(scienceList, item => item.name == scienceName && (item.level > scienceLevel || 
				(item.level == scienceLevel && item.state != ScienceState.COMPLETED)));
        }

        public int ScienceStudiedLevel(string scienceName)
        {
            return ScienceStudiedLevel(allSciences, scienceName);
        }

        /// <summary>
        /// Uses the first science with that name, counting a COMPLETED one as one level lower; with
        /// no match it returns 0.
        /// </summary>
        static int ScienceStudiedLevel(List<ScienceInfo> scienceList, string scienceName)
        {
            foreach (var item in scienceList)
            {
                if (item.name != scienceName)
                    continue;
                var result = item.level;
                if (item.state == ScienceState.COMPLETED)
                    result--;
                return result;
            }
            return 0;
        }
        
        public void ApplyCommandData(CommandData data)
        {
            // The map is cleared and the cross-type clone refreshed before rebuilding, so no
            // science from earlier data survives.
            _sciencesMap.Clear();
            _allSciences = DictionaryUtils.clone(ScienceConfig.Instance.allSciences);
            
            var attackSciences =sciencesFromDataByType(TreeScienceType.ATTACK, data);
            var protectionSciences =sciencesFromDataByType(TreeScienceType.PROTECTION, data);
            var constructionSciences =sciencesFromDataByType(TreeScienceType.CONSTRUCTION, data);
            var leadershipSciences =sciencesFromDataByType(TreeScienceType.LEADERSHIP, data);

            // Sciences are concatenated in a fixed order: attack, protection, construction,
            // leadership.
            allSciences = new List<ScienceInfo>();
            foreach (var science in attackSciences)
            {
                allSciences.Add(science);
            }
            foreach (var science in protectionSciences)
            {
                allSciences.Add(science);
            }
            foreach (var science in constructionSciences)
            {
                allSciences.Add(science);
            }
            foreach (var science in leadershipSciences)
            {
                allSciences.Add(science);
            }

            // Without data only the config defaults are built; the studied science and queue keep
            // their previous values.
            if (data == null)
                return;
            
            studiedScience = null;
            var scienceData = data.ContainsKey("researchingScienceItem") ? data.GetCommandData("researchingScienceItem") : null;
            if (scienceData != null) {
                // The category here is turned into an enum by index; the key must exist in the
                // map, or the indexer throws KeyNotFoundException.
                var key = string.Concat(EnumUtils.getValueByIndex<TreeScienceType>(scienceData.GetInt("category")), "_", scienceData.GetString("name"));
                studiedScience = _sciencesMap[key];
                studiedScience.ApplyCommandData(scienceData);
                // The researched item's level is lowered by one after applying its data, then its
                // requirements are resolved for that level.
                studiedScience.level--;
                applyRequirementsForScience(studiedScience);
            }
            setScienceQueue(studiedQueueByData(data));
         }

        [Bindable]
        public virtual ScienceInfo studiedScience {
            get
            {
                return _studiedScience;
            }
            // Setting the property notifies Binding so bound UI refreshes.
            set
            {
                _studiedScience = value;
                Binding.dataModelChanged(this, "studiedScience");
            }
        }

        public void updateScienceQueue()
        {
            setScienceQueue(studiedQueue);
        }

        public void setScienceQueue(List<ScienceQueueInfo> sciences)
        {
            // Copying is skipped when the queue itself is passed back in, because clearing it
            // first would also empty the source.
            if (studiedQueue != sciences)
            {
                studiedQueue.Clear();
                studiedQueue.AddRange(sciences);
            }
            
            // Tracks the last assigned level per key, seeded with the level the studied science is
            // working towards.
            var count = new Dictionary<string, int>();
            if (studiedScience != null)
            {
                count.Add(studiedScience.key,studiedScience.nextLevel);
            }
            
            var removeList = new List<ScienceQueueInfo>();

            foreach (var sc in studiedQueue)
            {
                // The first entry for a key targets one level above the stored science; later
                // entries for the same key take successive levels. For example, with science X at
                // level 1 under study, count starts at 2, and queued X, X become 3 and 4. If
                // maxLevel is 3, the second X is dropped.
                if (!count.ContainsKey(sc.key))
                {
                    sc.level = _sciencesMap[sc.key].level + 1;
                    count.Add(sc.key, sc.level);
                }
                else
                {
                    var val = ++count[sc.key];
                    sc.level = val;
                    if (sc.level > sc.maxLevel)
                    {
                        removeList.Add(sc);
                        continue;
                    }
                }
            }
            // Removal happens after the loop, because removing from a list while enumerating it
            // throws InvalidOperationException.
            foreach (var toRemove in removeList)
            {
                studiedQueue.Remove(toRemove);
            }
        }

        /// <summary>
        /// The current research is suspended, not dropped; the queued entry for the same key and
        /// level as the new one is removed, so it is not researched twice.
        /// </summary>
        public void setLearnScience(ScienceInfo science)
        {
            if (studiedScience != null)
            {
                studiedScience.state = ScienceState.SUSPENDED;
            }
            // Walks backwards so RemoveAt does not shift entries still to be checked.
            for (var i = studiedQueue.Count - 1; i >= 0; i--)
            {
                if (studiedQueue[i].key.Equals(science.key) && studiedQueue[i].level == science.nextLevel)
                {
                    studiedQueue.RemoveAt(i);
                }
            }
            studiedScience = science;
            studiedScience.state = ScienceState.PROGRESSING;
            studiedScience.delay = 0;
            setScienceQueue(studiedQueue);
        }

        /// <summary>
        /// Pops the queue head into research, restarting its delay; an empty queue leaves nothing
        /// under study.
        /// </summary>
        public void learnNextScience()
        {
            if (studiedQueue.Count == 0)
            {
                studiedScience = null;
                return;
            }               
            studiedScience = studiedQueue[0].science;
            studiedScience.delay = 0;
            studiedScience.state = ScienceState.PROGRESSING;
            studiedQueue.RemoveAt(0);
            setScienceQueue(studiedQueue);
        }

        /// <summary>
        /// Swaps the positions of two entries, then renumbers the levels, since order decides which
        /// level each entry gets.
        /// </summary>
        public void replaceSciencesInQueue(ScienceQueueInfo source, ScienceQueueInfo target)
        {
            var targetInd = studiedQueue.IndexOf(target);
            var sourceInd = studiedQueue.IndexOf(source);
            studiedQueue[targetInd] = source;
            studiedQueue[sourceInd] = target;
            setScienceQueue(studiedQueue);
        }

        /// <summary>
        /// Despite the parameter name, the lookup uses the "TYPE_name" key; unknown keys give null.
        /// </summary>
        public ScienceInfo scienceByName(string scienceName)
        {
            if (!_sciencesMap.ContainsKey(scienceName))
            {
                return null;
            } 
            return _sciencesMap[scienceName];
        }
        
        public void applyRequirementsForScience(ScienceInfo science)
        {
            applyRequirements(science, ref _sciencesMap, ref _sciencesMap);
        }

        /// <summary>
        /// Each entry starts one level above its science; setScienceQueue later renumbers repeated
        /// sciences. The "queue" category is cast directly to the enum.
        /// </summary>
        private List<ScienceQueueInfo> studiedQueueByData(CommandData data)
        {
            var result = new List<ScienceQueueInfo>();
            foreach (var item in data.GetArray("queue"))
            {
                var queuedScienceData = (CommandData)item;
                var science = _sciencesMap[string.Concat((TreeScienceType)queuedScienceData.GetInt("category"), "_", queuedScienceData.GetString("name"))];
                result.Add(new ScienceQueueInfo(science, science.level+1));
            }
            return result;
        }
        /// <summary>
        /// Works on a clone of the config's sciences for one type, so config objects are never
        /// mutated. Always returns every configured science of that type, with server data applied
        /// to those that appear in it.
        /// </summary>
        private List<ScienceInfo> sciencesFromDataByType(TreeScienceType type, CommandData data)
        {
            var sciences = ConfigController.Instance.typeSciencesConfigInfoByKey(type).sciences;
            sciences = DictionaryUtils.clone(sciences);
            if (data == null)
            {
                DictionaryUtils.mergeData(_sciencesMap, sciences);
                return DictionaryUtils.convertToList(sciences);
            }
            var sciencesData = data.GetArray("sciences");
            var result = new List<ScienceInfo>();
            foreach (CommandData item in sciencesData)
            {
                // The server array mixes all categories; only this type's items are applied here.
                if (item.GetInt("category") != (int)type)
                    continue;
                
                var science = sciences[string.Concat(type, "_", item.GetString("name"))];
                science.ApplyCommandData(item);

				// Sciences in the Default or SUSPENDED state get their level lowered by one after
				// applying the data.
				if (science.state == ScienceState.Default || science.state == ScienceState.SUSPENDED)
                    science.level--;

                // Requirements are looked up first among this type's clones, then in the
                // cross-type clone.
                applyRequirements(science, ref sciences, ref _allSciences);
                result.Add(science);
            }
            // Adds this type's sciences into the shared map used by later lookups.
            DictionaryUtils.mergeData(_sciencesMap, sciences);
            return DictionaryUtils.convertToList(sciences);
        }
        /// <summary>
        /// Rebuilds the requirement list from the current level config. Keys found in neither map
        /// are skipped with a warning, so that science ends up with fewer requirements.
        /// </summary>
        private void applyRequirements(ScienceInfo science, ref Dictionary<string, ScienceInfo> sciencesMap, ref Dictionary<string, ScienceInfo> allSciencesMap)
        {
            science.requirements.Clear();
            var linkedLevelings = science.currentLevelConfig.requirementsMap;
            foreach (var key in linkedLevelings.Keys)
            {
                if (!sciencesMap.ContainsKey(key))
                {
                    if (allSciencesMap.ContainsKey(key))
                    {
                        science.requirements.Add(allSciencesMap[key]);
                    }
                    else
                    {
                        UnityEngine.Debug.LogWarning("Not found linked science " + key);
                    }
                    continue;
                }
                science.requirements.Add(sciencesMap[key]);
            }
        }
        /// <summary>
        /// Position of the first queue entry with that name, or -1 when none is queued.
        /// </summary>
        public int GetIndInQueue(string name)
        {
            var ind = 0;
            foreach (var queue in studiedQueue)
            {
                if (queue.name == name)
                    return ind;
                ind++;
            }
            return -1;
        }



    }
}
