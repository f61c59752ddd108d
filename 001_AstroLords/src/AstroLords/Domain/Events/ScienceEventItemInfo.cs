/*
 * Adds a science level and tree category to the base event item, both read as integers. The
 * category is cast directly to TreeScienceType.
 */
using Astrolords.Datatypes;
using AstroLords.Domain.Missions.Result;

namespace AstroLords.Domain.Events
{
    public sealed class ScienceEventItemInfo : BaseEventItemInfo
    {
        public readonly int level;
        public readonly TreeScienceType category;

        /// <summary>
        /// The parameterless form leaves level at 0 and category at the enum's default value.
        /// </summary>
        public ScienceEventItemInfo()
        {
        }

        public ScienceEventItemInfo(CommandData scienceItemData) : base(scienceItemData)
        {
            level = scienceItemData.GetInt("level");
            category = (TreeScienceType) scienceItemData.GetInt("category");
        }
    }
}
