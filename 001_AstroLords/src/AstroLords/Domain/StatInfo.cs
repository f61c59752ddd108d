/*
 * Gathers the buffs from officers, artefacts, improvements and skills into per-stat groups for
 * display. Buffs with the same key are merged into one StatBuffInfo whose value is the sum and
 * whose links list each source. Each merged buff is then placed into the StatInfo whose config is
 * its statistics category, and categories left empty are dropped.
 */
using System;
using System.Collections.Generic;
using AstroLords.Buffs;
using AstroLords.Cards;

namespace AstroLords.Domain
{
    [Serializable]
    public class StatInfo
    {
        public readonly StatisticsConfigInfo config;
        public readonly List<StatBuffInfo> buffs;
        
        public StatInfo(StatisticsConfigInfo config)
        {
            this.config = config;
            buffs = new List<StatBuffInfo>();
        }

        /// <summary>
        /// Each input is copied into a list first, so it is enumerated only once.
        /// </summary>
        public static List<StatInfo> generateStatInfoByBuffContainers(IEnumerable<OfficerModel> officers, IEnumerable<ArtefactModel> artefacts, 
            IEnumerable<ImproveModel> improves, IEnumerable<SkillInfo> skills)
        {
            List<OfficerModel> officersList = new List<OfficerModel>();
            foreach (var item in officers)
            {
                officersList.Add(item);
            }
            List<ArtefactModel> artefactsList = new List<ArtefactModel>();
            foreach (var item in artefacts)
            {
                artefactsList.Add(item);
            }
            List<ImproveModel> improvesList = new List<ImproveModel>();
            foreach (var item in improves)
            {
                improvesList.Add(item);
            }
            List<SkillInfo> skillsList = new List<SkillInfo>();
            foreach (var item in skills)
            {
                skillsList.Add(item);
            }


            var statBuffs = new Dictionary<string, StatBuffInfo>();
            // Sources are merged in the order officers, artefacts, improvements, skills, which is
            // also the order their links appear in.
            fillStatBuffsToDictionary(statBuffs, EntityType.Officer, officersList.ToArray());
            fillStatBuffsToDictionary(statBuffs, EntityType.Artifact, artefactsList.ToArray());
            fillStatBuffsToDictionary(statBuffs, EntityType.Improve, improvesList.ToArray());
            fillStatBuffsToDictionary(statBuffs, EntityType.Skill, skillsList.ToArray());
            
            var result = new List<StatInfo>();

            
            // One candidate stat per configured statistics category.
            foreach (var stat in StatisticsConfigInfo.BuffTypeNameToType.Values)
            {
                result.Add( new StatInfo(stat));
            }
            
            foreach (var statBuff in statBuffs.Values)
            {
                // Each merged buff goes to the first stat whose category matches; a buff with no
                // matching category is not shown.
                foreach (var stat in result)
                {
                    if (stat.tryToAddBuff(statBuff))
                        break;
                }
            }
            
            // Walks backwards so RemoveAt does not skip entries.
            for (var i = result.Count - 1; i >= 0; i--)
            {
                if (result[i].buffs.Count > 0)
                    continue;
                result.RemoveAt(i);
            }
            
            return result;
        }

        private static void fillStatBuffsToDictionary(Dictionary<string, StatBuffInfo> buffsMap, EntityType cardType, IBuffContainer[] buffContainers)
        {

            foreach (var bc in buffContainers)
            {
                if(bc == null || bc.getBuffs == null)
                {
                    UnityEngine.Debug.Log("hi");
                    continue;
                }
                // bc must be non-null and have buffs. The check above logs and skips the rest.
                foreach (var buff in bc.getBuffs)
                {
                    // Buffs that localization marks as hidden are left out of every total.
                    if (!AstroLordsLocalization.BuffIsVisible(buff.name))
                    {
                        continue;
                    }
                    if (!buffsMap.ContainsKey(buff.key))
                    {
                        buffsMap.Add(buff.key, new StatBuffInfo(buff));
                        // The copy's value is zeroed, so addLinkBuff counts each source exactly
                        // once. For example, two officers giving 5 each for the same key produce
                        // 10.
                        buffsMap[buff.key].buffValue = 0;
                    }
                    buffsMap[buff.key].addLinkBuff(new StatBuffLinkInfo(cardType, bc.getName, buff));
                }
            }
        }

        public bool tryToAddBuff(StatBuffInfo buff)
        {
            // Accepts the buff only when its statistics category is this stat's config.
            if (buff.statisticsCategory != config)
            {
                return false;
            }
            buffs.Add(buff);
            return true;
        }
    }
}
