/*
 * Models one starbase radar slot, which adds no state of its own to the base repair state. Range,
 * repair requirement and accessible level are read from StarbaseConfig by slot index on every
 * access, so Clone only copies the base fields. Repair duration is the required repair points
 * divided by the radar repair performance after buffs. It is computed the same way as for cannons
 * but under the radar buff key. Every radar shares one sprite and icon name whatever its index.
 */
using Astrolords.Datatypes;
using AstroLords.Domain.Config;
using AstroLords.Domain;
using AstroLords.Buffs;
using AstroLords.Player;
using AstroLords.Domain.Hangar.Starbase;
using AstroLords.Observers;
using AstroLords.Configs;

namespace AstroLords.Base.Buildings.Starbase
{
    public class StarbaseRadarModel: StarbaseEquipmentModel, IReadonlyStarbaseEquipmentModel, IReadonlyStarbaseRadarModel
    {
        public StarbaseRadarModel(CommandData data)
            : base(data)
        {
        }

        public StarbaseRadarModel(int index, bool broken, bool repairing, long repairingStartDate, long repairingEndDate)
            : base(index, broken, repairing, repairingStartDate, repairingEndDate)
        {
        }

        public float radarRadius
        {
            get
            {
                // Index must be a valid position in radarSlots; the range is read live from config
                // rather than stored.
                return _config.radarSlots[index].range;
            }
        }

        private EquipmentRepairRequirementInfo _repairRequirementInfo
        {
            get
            {
                return _config.radarSlots[index].radarRepairRequirement;
            }
        }

        /// <summary>
        /// Fetched from ConfigController on every access, so config changes show up immediately.
        /// </summary>
        private StarbaseConfig _config
        {
            get
            {
                return ConfigController.Instance.getConfig<StarbaseConfig>();
            }
        }
      

        public override int accessibleLevel
        {
            get
            {
                return ConfigController.Instance.getConfig<StarbaseConfig>().GetAccessibleRadarLevel(index);
            }
        }

        public override long GetRepairDuration()
        {
            // For example, 900 points at a performance of 1.5 gives 600, and the long cast
            // truncates any fraction.
            return (long)(repairRequirementInfo.points / CalcRadarRepairPerformance());
        }

        

        public override string SpriteName
        {
            get 
            {
                // All radars return "radar", so the localize sprite name is always "Radars_radar".
                return GetPicName();
            }
        }

        public override string GetLocalizeSpriteName
        {
            get
            {
                return "Radars_" + SpriteName;
            }
        }


        public override EquipmentRepairRequirementInfo repairRequirementInfo
        {
            get{
                  return _repairRequirementInfo;
            }
        }


        public override string GetLocalizeDescription
        {
            get
            {
                // The radius is appended directly after the localized text with no separator.
                return AstroLordsLocalization.getValue("STARBASE_RADAR_DESC") + radarRadius.ToString();
            }
        }
        public override string GetLocalizeName
        {
            get
            {
                return AstroLordsLocalization.getValue("HANGAR_STARBASE_RADARS");
            }
        }
        public override string ToString()
        {
            return string.Format("[Radar: r={0}, {1}",
                radarRadius, base.ToString());
        }

        public StarbaseRadarModel Clone()
        {
            // Builds a new radar with the same index and repair state.
            return new StarbaseRadarModel(index, broken, repairing, repairingStartDate, repairingEndDate);
        }

        public override string Ico
        {
            get
            {
                return GetPicName();
            }
        }

        public static string GetPicName()
        {
            return "radar";
        }

        public static float CalcRadarRepairPerformance()
        {
            // The config base value is buffed under STARBASE/RADAR/REPAIR_PERFORMANCE for the
            // shown player and shown base, read once and then destroyed.
            float val = StarbaseConfig.Instance.RepairEquipmentPerformance;
            var modif = new BuffableFloat(val, "STARBASE/RADAR/REPAIR_PERFORMANCE", BaseView2.ShownPlayer.Id,
                new Buffs.PredicatesCollection().AddBaseId(BaseView2.ShownBase.Id));
            var res = modif.Value;
            modif.Destroy();
            return res;
        }
    }
}
