/*
 * Abstract, observable description of one ship: its type, minibot counts and limits, combat stats,
 * weapons by slot, a saved weapon preset and display strings. Only two members have bodies here.
 * Both derive presentation data from shipType: a localized description through a format key and an
 * icon through the atlas. Every other value comes from the subclass.
 */
using System.Collections.Generic;
using AstroLords.Buffs;
using AstroLords.Cards;
using AstroLords.Observers;
using AstroLords.Player;

namespace AstroLords.Domain
{
    [System.Serializable]
    public abstract class ShipInfo : Observable
    {
        public string GetLocalizatedShipType { get { return AstroLordsLocalization.getFormat("ships_{0}_description", shipType); } }
        public string ShipIco { get { return AtlasManager.GetShipIcon(shipType); } }
        public abstract ShipType shipType { get; }
        /// <summary>
        /// minibotCurrent may exceed minibotLimit up to minibotOverlimit, and the subclass treats
        /// the band between the two limits as overcharge.
        /// </summary>
        public abstract int minibotCurrent { get; }
        public abstract int minibotLimit { get; }
        public abstract int minibotOverlimit { get; } // forced overcharge by bonus
        public abstract int weaponLimit { get; }
        public abstract int EnergyLimit { get; }
        public abstract int EnergyRestoringSpeed { get; }
        public abstract int Shield { get; }
        public abstract float Resistance { get; }
        public abstract float ShieldResistance { get; }
        public abstract int RamDamage { get; }
        public abstract int DroneLimit { get; }
        public abstract long PlayerId { get; }
        public abstract long CaptainId { get; }
        public abstract LordInfo Owner { get; }
        public abstract bool HasSlot13 { get; }

        public abstract IEnumerable<ShipWeaponInfo> weapons { get; }

        /// <summary>
        /// Looks the weapon up by its slot index, not by its position in weapons.
        /// </summary>
        public abstract ShipWeaponInfo GetWeapon(int slotInd);

        public abstract int GetWeaponQuantity(int slotInd);

        public abstract int getMinibotCurrent { get; }
        public abstract int getMinibotLimit { get; }
        public abstract string getMinibotCurrentAndLimit { get; }
        public abstract float getMinibotCurrentLoadedPercent { get; }
        public abstract float getMinibotLoadedPercent { get; }
        public abstract string getLocalizationMinibotCurrent { get; }

        public abstract string LocalizedShipTitle { get; }
        public abstract ShipHealthState healthState { get; }
        public abstract string GetLocalizationHealthState { get; }
        public abstract int getCurrentWeaponsCount { get; }
        public abstract bool WeaponNotLoadedWarning { get; }
        public abstract string getLocalizationWeaponLimit { get; }
        
        public abstract string getFormatedMinibotsLimit { get; }

        public abstract IEnumerable<ShipWeaponInfo> WeaponPreset { get; }

        /// <summary>
        /// Buffs set on this one ship; the subclass leaves this null until they are set.
        /// </summary>
        public abstract List<Buff> CustomBuffs { get; }
    }
}
