/*
 * Data holder pairing a weapon with its shop category, quarter and uniqueness flag, all set once
 * by the constructor.
 */
using AstroLords.Domain;

public class ShopWeaponInfo {
    public BaseWeaponInfo Weapon;
    public WeaponCategory WeaponCategory;
    public int Quarter;
    public bool Unique;

    public ShopWeaponInfo(BaseWeaponInfo weapon, WeaponCategory weaponCategory, int quarter, bool unique) {
        Weapon = weapon;
        WeaponCategory = weaponCategory;
        Quarter = quarter;
        Unique = unique;
    }
}
