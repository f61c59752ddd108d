/*
 * Shows a diplomacy base as a sector on the map, with the base id as the entity id and the type,
 * display name and icon taken from the base info. The type is fixed once at construction from the
 * relationship. Name, title and icon are worked out again on each read, so later changes to the
 * shared baseInfo object show up in them but not in the type.
 */
using Astrolords.Datatypes;
using AstroLords.Blackmarket;
using AstroLords.Domain.Diplomacy;
using AstroLords.Domain.OortCloud;
using AstroLords.UI.Oort;

namespace AstroLords.Domain.OortCloud
{
    public class SectorWithBaseEntity : SectorEntity
    {
        public readonly DiplomacyBaseInfo baseInfo;

        public SectorWithBaseEntity(DiplomacyBaseInfo baseInfo)
            : base(baseInfo.id.ToString())
        {
            this.baseInfo = baseInfo;

            // Each later assignment overrides the earlier one only on its own match, so a
            // relationship that is none of OWN, ENEMY, UNION or NEUTRAL leaves the type at -1,
            // which is UNKNOWN.
            type = baseInfo.relationship.relationship == DiplomacyRelationship.OWN ? OortEntityType.USER_ASTEROID : OortEntityType.UNKNOWN;
            type = baseInfo.relationship.relationship == DiplomacyRelationship.ENEMY ? OortEntityType.ENEMY_ASTEROID : type;
            type = baseInfo.relationship.relationship == DiplomacyRelationship.UNION ? OortEntityType.ALLY_ASTEROID : type;
            type = baseInfo.relationship.relationship == DiplomacyRelationship.NEUTRAL ? OortEntityType.NEUTRAL_ASTEROID : type;
        }

        /// <summary>
        /// Returns the same object that was passed to the constructor.
        /// </summary>
        public override DiplomacyBaseInfo DiplomacyBase
        {
            get
            {
                return baseInfo;
            }
        }

        /// <summary>
        /// A trade station shows the name of its relationship enum value. Any other base shows the
        /// owner's user name and the base name joined by a single space.
        /// </summary>
        public override string name
        {
            get
            {
                if (baseInfo.relationship.relationship == DiplomacyRelationship.TRADE_STATION)
                {
                    return baseInfo.relationship.relationship.ToString();
                }
                else
                {
                    return baseInfo.relationship.userName + " " + baseInfo.name;
                }
            }
        }

        /// <summary>
        /// Follows the same rule as name, so the two always match.
        /// </summary>
        public override string title
        {
            get
            {
                if (baseInfo.relationship.relationship == DiplomacyRelationship.TRADE_STATION)
                {
                    return baseInfo.relationship.relationship.ToString();
                }
                else
                {
                    return baseInfo.relationship.userName + " " + baseInfo.name;
                }
            }
        }

        public override string iconName
        {
            get
            {
                // Chosen by the base's Type, whatever the relationship is.
                return AtlasManager.GetBaseIconPicName(baseInfo.Type);
            }
        }
    }
}
