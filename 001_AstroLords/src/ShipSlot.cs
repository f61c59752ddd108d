/*
 * A storage slot for a weapon mounted on a ship or on a starbase. Its quarter comes from the slot
 * index and the starbase flag rather than from the weapon config's sector.
 */
using AstroLords.Domain;
using UnityEngine;

[System.Serializable]
public class ShipSlot : StorageSlot
{
    [SerializeField] private readonly ShipWeaponInfo _info;
    private bool _belongsStarbase;

    public ShipSlot(ShipWeaponInfo info) : this(info, false)
    {
        _info = info;
    }

    public ShipSlot(ShipWeaponInfo info, bool belongsStarbase) : base (info)
    {
        _info = info;
        _belongsStarbase = belongsStarbase;
    }

    public int slotIndex
    {
        get { return _info.slotIndex; }
    }

    public override int quarter
    {
        get { return (int)WeaponConfigInfo.SlotIndToSector(_info.slotIndex, _belongsStarbase); }
    }
}
