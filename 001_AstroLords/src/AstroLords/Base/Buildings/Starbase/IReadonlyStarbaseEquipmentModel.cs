/*
 * Common read-only view of a starbase equipment slot: its index, broken and repair state, repair
 * dates and requirement, the level at which it is available, and sprite and localized text.
 */
using AstroLords.Domain.Hangar.Starbase;
using AstroLords.Domain;
using Assets.Scripts.Common;

namespace AstroLords.Base.Buildings.Starbase
{
    public interface IReadonlyStarbaseEquipmentModel
    {
        int index { get; }
        bool broken { get; }
        bool repairing { get; }
        /// <summary>
        /// Repair dates are longs. The same window is also offered through GetStartRepairingTime
        /// and GetEndRepairingTime.
        /// </summary>
        long repairingStartDate { get; }
        long repairingEndDate { get; }

        int accessibleLevel { get; }

        string SpriteName { get; }
        string Ico { get; }
        string GetLocalizeSpriteName { get; }

        EquipmentRepairRequirementInfo repairRequirementInfo { get; }

        string GetLocalizeDescription { get; }
        string GetLocalizeName { get; }

        long GetEndRepairingTime { get; }
        long GetStartRepairingTime { get; }

        /// <summary>
        /// A method, unlike the repair-time properties above.
        /// </summary>
        long GetRepairDuration();
    }
}
