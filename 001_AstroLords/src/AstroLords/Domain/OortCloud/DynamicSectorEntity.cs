/*
 * Base for sector entities that carry their own map location, taken either from a location record
 * passed by a subclass or from the nested location entry of command data. Unless a subclass
 * overrides name, the name is starMapType as text, so overriding starMapType also changes the
 * title, description and icon keys built from name.
 */
using AstroLords.Domain.Base;
using AstroLords.UI.Oort;
using Astrolords.Datatypes;

namespace AstroLords.Domain.OortCloud
{
    public partial class DynamicSectorEntity : SectorEntity
    {
        public readonly BaseLocationInfo location;

        protected DynamicSectorEntity(BaseLocationInfo location, string id, OortEntityType type) : base(id, type)
        {
            this.location = location;
        }

        public DynamicSectorEntity(CommandData data) : base(data)
        {
            location = new BaseLocationInfo(data.GetCommandData("location"));
        }

        public override string name
        {
            get
            {
                return starMapType.ToString();
            }
        }

        public override string description
        {
            get
            {
                return base.description;
            }
        }
    }
}
