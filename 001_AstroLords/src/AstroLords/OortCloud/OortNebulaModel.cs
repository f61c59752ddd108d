/*
 * Multiplayer Oort map model of a nebula, holding its id, type, creation tick and location.
 * DeserializeNebula builds it from server data. Existing entries match by nebula id, and
 * UpdateFrom refreshes them in place, copying the new values and notifying observers.
 * SectorEntity.GetSectorEntityForOortEntityModel turns it into a NebulaInfo, and its title uses
 * that class's age stages through NebulaInfo.GetLocalizedAgeTitle.
 */
using Astrolords.Datatypes;
using AstroLords.Base;
using AstroLords.Configs;
using AstroLords.Domain;
using AstroLords.Domain.OortCloud;
using static ListUtils;
using UnityEngine;

namespace AstroLords.OortCloud
{
    public class OortNebulaModel : OortEntityModel, IUpdatableListItem
    {
        private OortLocationModel _coo;
        public readonly string NebulaId;
        public OortNebulaModel(string id, OortLocationModel coo, string nebulaType, long startTime) : base(OortEntityType.NEBULA)
        {
            NebulaType = nebulaType;
            StartTime = startTime;
            _coo = coo;
            NebulaId = id;
        }


        public Vector2 Size
        {
            get
            {
                // Read from the nebula config on each call, as width then height, so the type must
                // exist in that config.
                var nebulaConfig = ConfigController.Instance.getConfig<OortCloudConfig>().nebulasMapConfig[NebulaType];
                return new Vector2(nebulaConfig.widthInKm, nebulaConfig.heightInKm);
            }
        }

        public string NebulaType
        {
            get;
            private set;
        }

        public long StartTime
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

        public override string ToString()
        {
            return string.Format("[OortNebulaModel: nebula type={0}]", NebulaType);
        }

        public override bool Equals(object obj)
        {
            var otherModel = obj as OortNebulaModel;
            if (otherModel == null)
            {
                return false;
            }
            return otherModel.NebulaId == NebulaId;
        }

        public override void UpdateFrom(IUpdatableListItem updatedItem)
        {
            // The id is kept: only type, start time and location are taken from the newer item,
            // and observers are notified after all three are set. A null or non-nebula item is
            // reported through the assertion.
            var otherItem = updatedItem as OortNebulaModel;
            AppUtils.Assert(otherItem != null, "updatedItem should not be null");
            NebulaType = otherItem.NebulaType;
            StartTime = otherItem.StartTime;
            _coo = otherItem._coo;
            NotifyObservers();
        }
        

        public static OortNebulaModel DeserializeNebula(CommandData data)
        {
            // Reads id, nested location, created and nebulaType; unlike NebulaInfo's data
            // constructor, created is read without a presence check.
            string nebulaId = data.GetString("id");
            OortLocationModel coo = OortLocationModel.DeserializeLocation(data.GetCommandData("location"));
            long startTime = data.GetLong("created");
            string nebulaType = data.GetString("nebulaType");
            return new OortNebulaModel(nebulaId, coo, nebulaType, startTime);
        }

        public override string Title
        {
            get
            {
                // Example: for a type at age stage 2 the title is the NEBULA_AGE_2_TITLE text, a
                // space, then the text for OORTOBJECTS_<type>_TITLE.
                return NebulaInfo.GetLocalizedAgeTitle(StartTime, NebulaType) + " " +  AstroLordsLocalization.getFormat("OORTOBJECTS_{0}_TITLE", NebulaType);
            }
        }

        public override string Description
        {
            get
            {
                return AstroLordsLocalization.getFormat("OORTOBJECTS_{0}_DESCRIPTION", NebulaType);
            }
        }

        public override string Ico
        {
            get
            {
                // Uses the plain key format, not the image format used by SectorEntity.iconName.
                return AstroLordsLocalization.getFormat("OORTOBJECTS_{0}_PICTURE", NebulaType);
            }
        }

        public override bool IsSelectableInRadar
        {
            get
            {
                // Nebulas are never selectable in the radar.
                return false;
            }
        }
    }
}
