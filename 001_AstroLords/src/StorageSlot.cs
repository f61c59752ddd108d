/*
 * A weapon entry in storage, wrapping a BaseWeaponInfo and a quantity. Config, sector, category,
 * icon, name and description are derived from the weapon's entity type. The members are virtual so
 * subclasses such as ShipSlot can override them. Two static helpers map between
 * StorageSlotCategory and WeaponCategory.
 */
using UnityEngine;
using AstroLords.Domain;
using AstroLords.Site.Datatypes;
using Astrolords.Datatypes;
using AstroLords.Base.Buildings;

[System.Serializable]
public class StorageSlot
{
    [SerializeField] private readonly BaseWeaponInfo _info;
    private readonly int _quantity;

    public StorageSlot(int quantity)
    {
        _quantity = quantity;
    }

    /// <summary>
    /// The quantity is copied from info at construction, so later changes to info.quantity are not
    /// reflected.
    /// </summary>
    public StorageSlot(BaseWeaponInfo info) : this (info.quantity)
    {
        _info = info;
    }

    /// <summary>
    /// Any category other than LASERS, ROCKETS or CONSTRUCTIONS, EXTRICATION included, maps to
    /// EXTRICATION.
    /// </summary>
    public static WeaponCategory GetWeaponCategoryByStorageSlotCategory(StorageSlotCategory category)
    {
        switch (category)
        {
            case StorageSlotCategory.LASERS:
                return WeaponCategory.LASERS;
            case StorageSlotCategory.ROCKETS:
                return WeaponCategory.ROCKETS;
            case StorageSlotCategory.CONSTRUCTIONS:
                return WeaponCategory.CONSTRUCTIONS;
            default:
                return WeaponCategory.EXTRICATION;
        }
    }

    /// <summary>
    /// Any weapon category other than ROCKETS, EXTRICATION or CONSTRUCTIONS maps to LASERS.
    /// </summary>
    private static StorageSlotCategory storageSlotCategoryByWeaponCategory(WeaponConfigInfo config)
    {
        if (config.category == WeaponCategory.ROCKETS)
        {
            return StorageSlotCategory.ROCKETS;
        }
        else if (config.category == WeaponCategory.EXTRICATION)
        {
            return StorageSlotCategory.EXTRICATION;
        }
        else if (config.category == WeaponCategory.CONSTRUCTIONS)
        {
            return StorageSlotCategory.CONSTRUCTIONS;
        }
        else
        {
            return StorageSlotCategory.LASERS;
        }
    }

    public virtual void Dealloc()
    {

    }

    public WeaponConfigInfo config
    {
        get { return WeaponConfig.Instance.GetConfig(_info.type); }
    }

    public virtual int quarter
    {
        get { return config.sector; }
    }

    public virtual int quantity
    {
        get { return _quantity; }
    }

    public virtual StorageSlotCategory category
    {
        get { return storageSlotCategoryByWeaponCategory(config); }
    }

    public virtual string icon
    {
        get
        {
            // Minibot uses a fixed icon name; every other type builds its icon from the weapon's
            // entity name.
            if (_info.type == EntityType.Minibot)
            {
                return "minibot_icon_big";
            }
            return AstroLordsLocalization.getImageFormat("WEAPONS_{0}_PICTURE", Entity.EntityTypeToName(_info.type));
        }
    }

    public virtual string GetDescription(LordInfo captain, IReadonlyStarbaseModel starbase)
    {
        // Shell weapons get a description built from context. A given captain takes precedence,
        // and the starbase is used, with fromStarbase true, only when the captain is null. Other
        // weapons use a localized key.
        if (Entity.EntityTypeToCategory(_info.type) == EntityCategory.Shell)
        {
            long lordId;
            long ownerId = -1;
            bool fromStarbase;
            long baseId = -1;
            if (captain != null)
            {
                fromStarbase = false;
                lordId = captain.Id;
                ownerId = captain.PlayerId;
                baseId = captain.position.BaseId;
            }
            else
            {
                fromStarbase = true;
                lordId = starbase.Id;
                ownerId = starbase.PlayerId;
                baseId = starbase.BaseId;
            }
            return WeaponVisualizationConfig.GetWeaponDescription(_info.type, baseId, lordId, fromStarbase, ownerId);

        }
        return AstroLordsLocalization.getFormat("WEAPONS_{0}_DESCRIPTION", Entity.EntityTypeToName(_info.type));

    }

    public virtual string name
    {
        get { return AstroLordsLocalization.getFormat("WEAPONS_{0}_TITLE", Entity.EntityTypeToName(_info.type)); }
    }

    public virtual EntityType weaponType
    {
        get
        {
            return _info.type;
        }
    }

    public virtual bool isUsed
    {
        // Zero means empty, and any nonzero count, even a negative one, counts as used.
        get { return quantity != 0; }
    }

    public int CannonLevel { get; set; }
}
