/*
 * Indexes every weapon config by its entity type and serves lookups through the static Instance
 * set by the constructor.
 */
using System.Collections;
using System.Collections.Generic;
using AstroLords.Domain;
using Astrolords.Datatypes;

public class WeaponConfig : BaseDataConfigInfo
{
    public static WeaponConfig Instance;
    private Dictionary<EntityType, WeaponConfigInfo> _weaponConfigs;

    public WeaponConfig(CommandData data) : base(data)
    {
        Instance = this;
        _weaponConfigs = new Dictionary<EntityType, WeaponConfigInfo>();
        ArrayList weapons = data.GetArray("weapons");
        foreach (CommandData singleWeaponData in weapons)
        {
            WeaponConfigInfo weaponConfig = new WeaponConfigInfo(singleWeaponData);
            // Dictionary.Add throws ArgumentException if two weapons share a type, so each type
            // may appear only once.
            _weaponConfigs.Add(weaponConfig.type, weaponConfig);
        }
    }

    /// <summary>
    /// Returns null for an unknown type instead of throwing.
    /// </summary>
    public WeaponConfigInfo GetConfig(EntityType shell)
    {
        if (!GetConfigExists(shell)) return null;
        return _weaponConfigs [shell];
    }

    public bool GetConfigExists(EntityType shell)
    {
        return _weaponConfigs.ContainsKey(shell);
    }
}
