/*
 * Holds one radar slot's range, which StarbaseConfig.GetRadarRadius adds up across unlocked slots,
 * and the requirement parsed from its repairRequirement sub-record.
 */
using AstroLords.Domain.Hangar.Starbase;
using Astrolords.Datatypes;
using UnityEngine;

namespace AstroLords.Domain.Config
{
    public class StarbaseRadarSlotInfo
    {
        public readonly EquipmentRepairRequirementInfo radarRepairRequirement;
        public readonly float range;

        public StarbaseRadarSlotInfo(CommandData data)
        {
            range = data.GetFloat("range");
            radarRepairRequirement = new EquipmentRepairRequirementInfo(
                data.GetCommandData("repairRequirement"));
        }
    }
}
