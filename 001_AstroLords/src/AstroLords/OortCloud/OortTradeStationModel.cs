/*
 * Multiplayer Oort map model of a trade station with a name, radius, id and location.
 * DeserializeTradeStation builds it from server data. List updates match entries by name and then
 * copy radius and location in through UpdateFrom before notifying observers.
 * SectorEntity.GetSectorEntityForOortEntityModel rounds the radius and uses the name, not
 * TradeStationId, when building a TradeStationInfo.
 */
using Astrolords.Datatypes;
using AstroLords.Domain.OortCloud;
using static ListUtils;
using Assets.Scripts.AstroLords.Config;

namespace AstroLords.OortCloud
{
    public class OortTradeStationModel : OortEntityModel, IUpdatableListItem
    {
        private Base.OortLocationModel _coo;
        public OortTradeStationModel(string name, Base.OortLocationModel coo, float radius, string tradeStationId) : base(OortEntityType.TRADE_STATION)
        {
            Radius = radius;
            _coo = coo;
            Name = name;
            TradeStationId = tradeStationId;
        }

        public float Radius
        {
            get;
            private set;
        }

        public string Name
        {
            get;
            private set;
        }

        public string TradeStationId
        {
            get;
            private set;
        }

        public override Base.IReadonlyOortLocationModel Coo
        {
            get { return _coo; }
        }

        public override bool IsMultiplayerContent
        {
            get { return true; }
        }
        

        public static OortTradeStationModel DeserializeTradeStation(CommandData data)
        {
            // The radius arrives as an integer and is widened to float, so stations built from
            // server data never have a fractional radius.
            int radius = data.GetInt("radius");
            string name = data.GetString("name");
            string tradeStationId = data.GetString("id");
            Base.OortLocationModel coo = Base.OortLocationModel.DeserializeLocation(data.GetCommandData("location"));
            return new OortTradeStationModel(name, coo, radius, tradeStationId);
        }

        public override string ToString()
        {
            return string.Format("[OortTradeStationModel: Name={0}, R={1}]", Name, Radius);
        }

        public override bool Equals(object obj)
        {
            var otherModel = obj as OortTradeStationModel;
            if (otherModel == null) return false;
            // Identity is the station name, not TradeStationId; two stations with the same name
            // match even with different ids.
            return otherModel.Name == Name;
        }

        public override void UpdateFrom(ListUtils.IUpdatableListItem updatedItem)
        {
            var otherItem = updatedItem as OortTradeStationModel;
            AppUtils.Assert(otherItem != null, "updatedItem should not be null");
            // Name and id are kept from the existing object; only radius and location change
            // before observers are notified.
            Radius = otherItem.Radius;
            _coo = otherItem._coo;
            NotifyObservers();
        }

        public override string Description
        {
            get
            {
                // The key embeds the station name; for example, a station named Alpha uses
                // OortObjects_TRADE_STATION_Alpha_DESCRIPTION.
                return AstroLordsLocalization.getValue(string.Format("OortObjects_TRADE_STATION_{0}_DESCRIPTION", Name));
            }
        }
        public override string Ico
        {
            get
            {
                // On mobile UI the inherited icon is used; otherwise a fixed sprite name.
                return AppGlobalVariables.MobileUI ? base.Ico : "Trade_station_big";
            }
        }
    }
}
