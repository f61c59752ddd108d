/*
 * Dynamic sector entity for an empty asteroid. It reports EMPTY_ASTEROID as its star map type, so
 * the inherited name and the keys built from it use that text. The second constructor converts a
 * read-only Oort location to a base location.
 */
using Astrolords.Datatypes;
using AstroLords.Base;
using AstroLords.Domain.OortCloud;
using AstroLords.UI.Oort;

namespace AstroLords.Domain.OortCloud
{
    public class EmptyAsteroidInfo : DynamicSectorEntity
    {
		public EmptyAsteroidInfo(CommandData data) : base(data)
        {
        }

		public EmptyAsteroidInfo(IReadonlyOortLocationModel location, string id, OortEntityType type) : base(location.ToBaseLocation(), id, type)
        {
        }

        public override StarMapEntity starMapType
        {
            get { return StarMapEntity.EMPTY_ASTEROID; }
        }


        public override string description
        {
            get
            {
                return AstroLordsLocalization.getFormat("OortObjects_{0}_DESCRIPTION", base.description);
            }
        }
    }
}
