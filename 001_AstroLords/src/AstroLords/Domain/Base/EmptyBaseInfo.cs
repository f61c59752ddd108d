/*
 * An unoccupied asteroid slot shown as a base, always of type EMPTY with index -1, keeping the
 * asteroid id. Its stored name is treated as a localisation key, so name returns the localised
 * text while originalName returns the key.
 */
using static Assets.Scripts.Clean.Configuration.BasesConfig;
using Assets.Scripts.Clean.Configuration.BuildingsConfig;

namespace AstroLords.Domain.Base
{

    public class EmptyBaseInfo : BaseInfo
    {
        public readonly string asteroidId;

        public override string name
        {
            get
            {
                return AstroLordsLocalization.getValue(base.name);
            }
            set
            {
                base.name = value;
            }
        }

        public EmptyBaseInfo(string name, string asteroidId, int baseId, BaseLocationInfo location) : base(baseId, -1, name, BaseType.EMPTY, location)
		{
			this.asteroidId = asteroidId;
		}
    }
}
