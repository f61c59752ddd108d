/*
 * Describes a lord skill as a buff source. It keeps the lord's type, name and id plus the skill
 * name and level, and its title is the skill with its level.
 */
using System.Collections;
using Assets.Scripts.UI.Models;
using AstroLords.Configs;

namespace AstroLords.Domain.Account
{
    public class LordDescriptor : BuffableDescriptor
    {
        private readonly EntityType _lordType;
        private readonly string _lordName;
        private readonly long _lordId;
        private readonly string _skillName;
        private readonly int _skillLevel;

        public LordDescriptor(ArrayList array)
            : base(array)
        {
            // Five positional elements: lord type as an integer, lord name, lord id, skill name
            // and skill level. Numbers go through ToString before parsing, so numeric or string
            // elements both parse, and a shorter array throws.
            _lordType = (EntityType) (int.Parse(array[0].ToString()));
            _lordName = array[1] as string;
            _lordId = long.Parse(array[2].ToString());
            _skillName = array[3] as string;
            _skillLevel = int.Parse(array[4].ToString());
        }

        public LordDescriptor(EntityType descriptorType, LordInfo lord, SkillInfo info)
            : base(descriptorType)
        {
            _lordType = descriptorType;
            _lordName = lord.name;
            _lordId = lord.Id;
            _skillName = info.Name;
            _skillLevel = info.Level;
        }

        public string SkillName
        {
            get { return _skillName; }
        }

        public long LordId
        {
            get { return _lordId; }
        }

        public override string localizedName
        {
            get 
                { 
                    // The title comes from the skill's stat buff link, followed by the localized
                    // level label and the skill level.
                    var bufLink = new StatBuffLinkInfo(EntityType.Skill, _skillName, null);
                    return string.Format("{0} {1}: {2}", bufLink.getTitle, AstroLordsLocalization.getValue("CURRENTBUILDING_LEVEL"), _skillLevel.ToString());
                }
        }
    }
}
