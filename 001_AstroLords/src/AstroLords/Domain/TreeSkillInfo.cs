/*
 * Holds the learned skills of one skill tree category for a lord, built from that category's
 * section of the lord data. It can total the skill points spent across its skills. It can
 * deep-copy itself through each skill's Clone. It records a newly learned level by replacing the
 * skill with the same name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using AstroLords.Commands;
using Astrolords.Datatypes;
using AstroLords.Player;
using AstroLords.Player.Optimization;
using AstroLords.Base.Buildings;
using AstroLords.Base.Buildings.Starbase.BuildSystem;
using AstroLords.Base.Buildings.Optimization;
using AstroLords.Base.Buildings.Starbase.Refits;

namespace AstroLords.Domain
{
    [Serializable]
    public sealed class TreeSkillInfo
    {
        public readonly TreeSkillCategory type;
        public readonly List<SkillInfo> skills;

        public TreeSkillInfo(TreeSkillCategory type)
        {

            this.skills = new List<SkillInfo>();
            this.type = type;
        }

        public TreeSkillInfo(LordInfo lord, TreeSkillCategory type, CommandData data)
            : this(type)
        {
            // The category name selects the sub-block of the data. Null data produces an empty
            // list.
            if (data != null)
            {
                data = data.GetCommandData(type.ToString());
            }
            // Replaces the empty list created by the chained constructor.
            this.skills = skillsFromDataByType(lord, data);
        }

        public int GetSpentSkillPoints()
        {
            return SpentSkillPoints;
        }

        public int SpentSkillPoints
        {
            get
            {
                var counter = 0;
                foreach (var skill in skills)
                {
                    if (skill.Level <= 0) continue;
                    // Skills at level 0 or below, or without a config, add nothing; the others add
                    // the total points needed to reach their level.
                    var config = skill.GetConfig();
                    if (config == null) continue;
                    // For example, two skills whose configs need 3 and 5 points for their levels
                    // give 8.
                    counter += config.GetTotalSkillPointsToReachLevel(skill.Level);
                }
                return counter;
            }
        }

        public TreeSkillInfo Clone()
        {
            var copy = new TreeSkillInfo(this.type);
            foreach (var skill in this.skills)
            {
                copy.skills.Add(skill.Clone());
            }
            return copy;
        }

        private List<SkillInfo> skillsFromDataByType(LordInfo lord, CommandData data = null)
        {
            List<SkillInfo> result = new List<SkillInfo>();
            if (data == null)
            {
                return result;
            }
            ArrayList lordSkillInfoData = data.GetArray("data");

            foreach (CommandData skillData in lordSkillInfoData)
            {
                string skillName = skillData.GetString("name");

                var inf = new SkillInfo(skillData);
                inf.lord = lord;

                // A skill without a config is logged but still kept. SpentSkillPoints later skips
                // it.
                if (inf.GetConfig() == null)
                {
                    Debug.LogError("Lord has learned skill that doesnt exist in configs");
                }

                result.Add(inf);
            }

            return result;
        }

        public SkillInfo AddLearnedSkill(SkillInfo skillinf)
        {
            // Removes at most the first skill with the same name, then appends the next level at
            // the end of the list. If no skill matches, the new level is simply added.
            for (int i = 0; i < skills.Count; i++)
            {
                if (skills[i].Name == skillinf.Name)
                {
                    skills.RemoveAt(i);
                    break;
                }
            }

            // The new level is one above the given skill's level, so level 2 becomes 3. The given
            // object is left unchanged.
            var newSkill = new SkillInfo(skillinf.Category, skillinf.Name, skillinf.Level + 1);
            newSkill.lord = skillinf.lord;
            skills.Add(newSkill);

            return newSkill;
        }
    }
}
