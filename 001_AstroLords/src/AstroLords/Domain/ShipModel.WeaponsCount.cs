namespace AstroLords.Domain
{
    public sealed partial class ShipModel
    {
        /// <summary>
        /// Shells loaded in all slots; a slot with quantity -1 (unlimited) adds nothing, as on a
        /// starbase.
        /// </summary>
        public override int getCurrentWeaponsCount
        {
            get
            {
                int total = 0;
                foreach (ShipWeaponInfo weapon in _weapons)
                {
                    if (weapon.quantity == -1)
                        continue;
                    total += weapon.quantity;
                }
                return total;
            }
        }
    }
}
