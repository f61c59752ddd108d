/*
 * Adds the number of spies lost, a required integer, to the base event fields.
 */
using Astrolords.Datatypes;

namespace AstroLords.Domain.Events
{
    public class UnknownIncomingEspionageEventInfo : EventWithBaseInfo
    {
        public readonly int lostedSpies;

        public UnknownIncomingEspionageEventInfo(CommandData data) : base(data)
        {
            lostedSpies = data.GetInt("lostedSpies");
        }
    }
}
