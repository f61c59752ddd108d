/*
 * Describes an alliance relation built from server data: the base constructor is given access
 * level SECONDARY_ASTEROIDS, the direction is derived from playerType, and the nested "statistics"
 * entry is wrapped in UnionStatInfo.
 */
using AstroLords.Configs;
using AstroLords.Domain.Missions.Result;
using AstroLords.Services;

namespace AstroLords.Domain.Diplomacy
{
    public sealed class UnionInfo : DiplomacyRelationInfo
    {
        public readonly UnionStatInfo unionStatInfo;

        public UnionInfo(string name) : base(name)
        {

        }

        public UnionInfo(Astrolords.Datatypes.CommandData data)
            : base(data, ObtainedAccessLevel.SECONDARY_ASTEROIDS)
        {
            // A relation owned by the local player (MINE) is an outgoing union; any other player
            // type makes it incoming.
            relationship = playerType == PlayerType.MINE ? DiplomacyRelationship.UNION_OUTGOING : DiplomacyRelationship.UNION_INCOMING;
            unionStatInfo = new UnionStatInfo(data.GetCommandData("statistics"));
            // expireAt is set only while the alliance is being broken: breakingDate plus the
            // configured interval, e.g. 1000 + 500 gives 1500 in the same time unit. Without the
            // key, expireAt keeps whatever the base constructor set.
            if (data.ContainsKey("breakingDate"))
            {
                expireAt = data.GetLong("breakingDate") +
                           ConfigController.Instance.getConfig<DiplomacyConfig>().unionBreakingTimeInterval;
            }
        }

        public override DiplomacyRelationshipType RelationshipType
        {
            get
            {
                return DiplomacyRelationshipType.Union;
            }
        }
    }
}
