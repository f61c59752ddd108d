/*
 * A weapon entry bound to a ship slot index. It is built either from explicit values or from a
 * command payload carrying a slotIndex key.
 */
using Astrolords.Datatypes;

namespace AstroLords.Domain
{
    [System.Serializable]
    public sealed class ShipWeaponInfo : BaseWeaponInfo
    {
        public readonly int slotIndex;
        public ShipWeaponInfo(EntityType type, int slotIndex, int quantity) : base(quantity, type)
        {
            this.slotIndex = slotIndex;
        }

        public ShipWeaponInfo(CommandData data)
            : base(data)
        {
            slotIndex = data.GetInt("slotIndex");
        }

        /// <summary>
        /// Copies type, slot index and quantity into a new instance.
        /// </summary>
        public ShipWeaponInfo Clone()
        {
            return new ShipWeaponInfo(type, slotIndex, quantity);
        }
    }
}
