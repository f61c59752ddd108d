/*
 * Parses an exploration mission event on top of the base event fields. Counts that the record
 * leaves out are set to -1 so callers can tell them apart from a real zero.
 */
using Astrolords.Datatypes;
using AstroLords.Domain.OortCloud;

namespace AstroLords.Domain.Events
{
    public class ExplorationMissionEventInfo : EventWithBaseInfo
    {
        public readonly OortEntityType objectType;
        public readonly int explored;
        public readonly int obtained;
        public readonly EntityType resourceType;

        public ExplorationMissionEventInfo(CommandData data) : base(data)
        {
            // "objectType" is required; the other three fields are optional keys.
            objectType = EnumUtils.parse<OortEntityType>(data.GetInt("objectType"));
            obtained = -1;
            explored = -1;
            if (data.ContainsKey("e"))
            {
                explored = data.GetInt("e");
            }
            if (data.ContainsKey("obtained"))
            {
                obtained = data.GetInt("obtained");
            }
            // Without "resourceType" the field keeps the enum's default value, so it carries no
            // marker for being absent.
            if (data.ContainsKey("resourceType"))
            {
                resourceType = EnumUtils.parse<EntityType>(data.GetInt("resourceType"));
            }
        }
    }
}
