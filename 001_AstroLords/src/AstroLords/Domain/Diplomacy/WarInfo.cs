/*
 * Describes a hostile relation, shown as espionage or as a pirate raid, built from server data
 * with access level NONE. getBaseByCommandData creates each base as a WarBaseInfo and adds its
 * attacks to currentAttackCount. The constructor then sums spies over the war bases and takes the
 * latest base expiry as the relation's expiry. Which kind of relation it is gets decided on each
 * read, by checking DiplomacyService's conflicts.
 */
using System.Collections.Generic;
using System.Linq;
using AstroLords.Domain.Missions.Result;
using AstroLords.Services;
using Astrolords.Datatypes;
using AstroLords.Domain.Diplomacy;

namespace AstroLords.Domain.Diplomacy
{
    public sealed class WarInfo : DiplomacyRelationInfo
    {
        /// <summary>
        /// new hides an inherited spies member. This field holds the sum over the war bases.
        /// </summary>
        public new int spies;
        public DiplomacyStatistics statistics;

        public WarInfo(string name)
            :base(name)
        {

        }
        public WarInfo(CommandData data) : 
			base(data, ObtainedAccessLevel.NONE)
        {
            this.relationship = (playerType == PlayerType.MINE ? DiplomacyRelationship.WAR_OUTGOING : DiplomacyRelationship.WAR_INCOMING);
            this.statistics = CommandDataUtils.getTypeOrNull<DiplomacyStatistics>(data, "statistics");
            // Both totals are reset before the loop. For example, bases with expireAt 100 and 250
            // give 250, and with no war bases both stay 0.
            this.expireAt = 0;
            this.spies = 0;
            foreach (var baseView in warBases)
            {
                spies += baseView.spies;
                expireAt = System.Math.Max(expireAt, baseView.expireAt);
            }
        }

        public override DiplomacyRelationshipType RelationshipType
        {
            get
            {
                // The result depends on the global service state at the time of the read, so the
                // same object can report different types over time.
                if(DiplomacyService.instance.conflicts.Contains(this))
					return DiplomacyRelationshipType.PirateRaid;
                return DiplomacyRelationshipType.Espionage;
            }
        }

        public List<WarBaseInfo> warBases
        {
            get
            {
                // A new list is built on every access, keeping only the entries of bases that are
                // WarBaseInfo.
                var tList = new List<WarBaseInfo>();
                foreach (var baseview in bases)
                {
                    var warBaseView = baseview as WarBaseInfo;
                    if (warBaseView != null) tList.Add(warBaseView);
                }
                return tList;
            }
        }

        protected override DiplomacyBaseInfo getBaseByCommandData(Astrolords.Datatypes.CommandData baseData)
        {
            var baseInfo = new WarBaseInfo(baseData);
            // Each base parsed adds its attacks to the relation's running attack count.
            currentAttackCount += baseInfo.attacks;
            return baseInfo;
        }

        protected override System.Type getBaseType
        {
            get
            {
                return typeof(WarBaseInfo);
            }
        }
    }
}
