/*
 * Describes a clan skill buff source by skill name and level, titled with the name from
 * ClanSkillsConfig.GetLocalizedName, the localized level label and the level number.
 */
using AstroLords.Clans;

namespace AstroLords.Domain.Account
{
    public class ClanSkillDescriptor : BuffableDescriptor
    {
        public readonly string SkillName;

        public readonly int Level;

        public ClanSkillDescriptor(string skillName, int level) : base(EntityType.ClanSkill)
        {
            this.SkillName = skillName;
            this.Level = level;
        }

        public override string localizedName
        {
            get
            {
                var localizedName = ClanSkillsConfig.GetLocalizedName(SkillName);
                return string.Format("{0} {1}: {2}", localizedName, AstroLordsLocalization.getValue("CURRENTBUILDING_LEVEL"), Level.ToString());
            }
        }
    }
}
