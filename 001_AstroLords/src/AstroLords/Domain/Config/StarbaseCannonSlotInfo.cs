/*
 * Reads one starbase cannon slot from config data: the weapon sector, converted from its name by
 * WeaponConfigInfo, and the repair requirement built from the nested "repairRequirement" block.
 */
using Astrolords.ConfigMisc;
using Astrolords.Datatypes;
using AstroLords.Domain.Hangar.Starbase;
using AstroLords.Configs;

namespace AstroLords.Domain.Config
{
    public class StarbaseCannonSlotInfo
    {
        public readonly EquipmentRepairRequirementInfo cannonRepairRequirement;
        public readonly WeaponSector weaponSector;

        public StarbaseCannonSlotInfo(CommandData data)
        {
            weaponSector = WeaponConfigInfo.NameToSector(data.GetString("weaponSector"));
            cannonRepairRequirement = new EquipmentRepairRequirementInfo(data.GetCommandData("repairRequirement"));
        }
    }
}
