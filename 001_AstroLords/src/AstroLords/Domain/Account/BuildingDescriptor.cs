/*
 * Describes a building as a buff source by level and building id, and titles it with the
 * building's localized name and level. The building type is not stored; it is found on each read
 * by searching the bases of BaseView2.ShownPlayer for the id.
 */
using System.Collections;
using AstroLords.Player;
using AstroLords.Configs;
using AstroLords.Base.Buildings;


namespace AstroLords.Domain.Account
{
    public class BuildingDescriptor : BuffableDescriptor
    {
        private int _buildingLevel;
        private long _buildingId;

        public BuildingDescriptor(ArrayList array)
            : base(array)
        {
            // Element 0 is the level and optional element 1 the id, both parsed as int, so an id
            // outside the int range throws even though it is stored as long. A missing id becomes
            // -1.
            _buildingLevel = int.Parse((string) array[0]);
            if (array.Count >= 2)
            {
                _buildingId = int.Parse((string) array[1]);
            }
            else
            {
                _buildingId = -1;
            }
        }

        public BuildingDescriptor(EntityType buildingType, int level, long id)
            : base(buildingType)
        {
            _buildingLevel = level;
            _buildingId = id;
        }

        public BuildingDescriptor(EntityType descriptorType, ArrayList array)
            : this(array)
        {
            this.descriptorType = descriptorType;
        }


        public long BuildingId
        {
            get { return _buildingId; }
        }

        EntityType BuildingType
        {
            get
            {
                // Returns the type of the first building with this id across the shown player's
                // bases, or NoBuilding when none matches.
                foreach (var baseModel in (BaseView2.ShownPlayer.Bases))
                {
                    var currBuilding = baseModel.GetBuildingById(BuildingId);
                    if (currBuilding != null)
                    {
                        return currBuilding.BuildingType;
                    }
                }


                return EntityType.NoBuilding;
            }
        }


        public override bool Equals(object obj)
        {
            // Descriptors with the same building id compare equal; every other case falls through
            // to the base result.
            if (obj is BuildingDescriptor)
            {
                BuildingDescriptor buildingDescriptor = obj as BuildingDescriptor;
                if (buildingDescriptor._buildingId == this._buildingId)
                {
                    return true;
                }
            }

            return base.Equals(obj);
        }


        public override string localizedName
        {
            get
            {
                // With level 3 this yields the localized building title, a period, the localized
                // level label, a colon and 3.
                return string.Format("{0}. {1}: {2}",
                    AstroLordsLocalization.getFormat("CURRENTBUILDING_{0}_TITLE", Entity.EntityTypeToName(BuildingType)),
                    AstroLordsLocalization.getValue("CURRENTBUILDING_LEVEL"), _buildingLevel);
            }
        }
    }
}
