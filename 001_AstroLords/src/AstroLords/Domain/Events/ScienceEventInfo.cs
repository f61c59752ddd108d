/*
 * Wraps a science event around a single required nested "scienceItem" record.
 */
using Astrolords.Datatypes;

namespace AstroLords.Domain.Events
{
    public sealed class ScienceEventInfo : BaseEventInfo
    {
        public ScienceEventItemInfo scienceItem;

        public ScienceEventInfo(CommandData commandData) : base(commandData)
        {
            this.scienceItem = new ScienceEventItemInfo(commandData.GetCommandData("scienceItem"));
        }
    }
}
