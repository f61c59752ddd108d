/*
 * Extends an enhancement config with a value read from the data's time entry.
 */
using Astrolords.Datatypes;

namespace AstroLords.Domain
{
    public class TimeEnhancementConfigInfo : EnhancementConfigInfo
    {

        public long time;

        public TimeEnhancementConfigInfo(CommandData data) : base(data)
        {
            time = data.GetLong("time");
        }
    }
}
