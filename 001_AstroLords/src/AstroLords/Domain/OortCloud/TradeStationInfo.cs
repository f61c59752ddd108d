/*
 * Describes a trade station on the map: a radius and a name, read from a command or passed in,
 * plus icon, description and title looked up through localization keys built from that name.
 * ToBaseInfo turns the station into a DiplomacyBaseInfo with the TRADE_STATION relationship. Code
 * written for bases, such as SectorWithBaseEntity, can then handle it, and SectorWithBaseEntity
 * shows such an entry under the enum name.
 */
using Astrolords.Datatypes;
using AstroLords.Blackmarket;
using AstroLords.Domain.Base;
using AstroLords.Domain.Diplomacy;
using AstroLords.Domain.OortCloud;
using AstroLords.UI.Oort;

namespace AstroLords.Domain.OortCloud
{
    public class TradeStationInfo : DynamicSectorEntity
    {
        public readonly int radius;
        private readonly string _name;

        public TradeStationInfo(CommandData data)
            : base(data)
        {
            radius = data.GetInt("radius");
            _name = data.GetString("name");
        }

        public TradeStationInfo(int radius, string name, BaseLocationInfo location, string id, OortEntityType type)
            : base(location, id, type)
        {
            this.radius = radius;
            _name = name;
        }

        public override StarMapEntity starMapType
        {
            get { return StarMapEntity.TRADE_STATION; }
        }

        public override string name
        {
            get
            {
                return _name;
            }
        }

        public override string iconName
        {
            get
            {
                return AstroLordsLocalization.getImageFormat("OORTOBJECTS_{0}_PICTURE", NameWithType);
            }
        }

        public override string description
        {
            get
            {
                return AstroLordsLocalization.getValue(string.Format("OortObjects_{0}_DESCRIPTION", NameWithType));
            }
        }

        public override string title
        {
            get
            {
                return AstroLordsLocalization.getValue(string.Format("OortObjects_{0}_title", NameWithType));
            }
        }

        /// <summary>
        /// Joins the localized star-map type name and the raw station name with an underscore; with
        /// a localized prefix P and name N, the title key becomes OortObjects_P_N_title and the
        /// description key OortObjects_P_N_DESCRIPTION.
        /// </summary>
        private string NameWithType
        {
            get
            {
                return AstroLordsLocalization.getValue(starMapType.ToString()) + "_" + _name;
            }
        }

        public DiplomacyBaseInfo ToBaseInfo()
        {
            // Uses id -1 instead of a base id; the station's own id is stored in
            // relationship.userName instead.
            DiplomacyBaseInfo ret = new DiplomacyBaseInfo(-1);

            ret.relationship = new DiplomacyRelationInfo("TRADE_STATION_PLAYER_NAME");
            ret.relationship.relationship = DiplomacyRelationship.TRADE_STATION;
            ret.relationship.userName = id;
            ret.relationship.ApplyBase(ret);

            // Uses the raw station name, not the localized title.
            ret.name = name;
            ret.SetLocation(location);
            
            return ret;
        }
    }
}
