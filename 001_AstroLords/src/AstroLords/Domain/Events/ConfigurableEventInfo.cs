/*
 * Event that keeps the whole raw CommandData in EventData, so callers can read fields beyond the
 * common ones.
 */
using Astrolords.Datatypes;

namespace AstroLords.Domain.Events
{
    public class ConfigurableEventInfo : BaseEventInfo
    {
        public CommandData EventData;
        public ConfigurableEventInfo(CommandData commandData) : base(commandData)
        {
            EventData = commandData;
        }
    }
}
