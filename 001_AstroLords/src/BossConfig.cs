/*
 * Loads per-level boss parameters from the "bossConfig" array into a static map keyed by level.
 * CommandDeserializer fills the attribute-marked fields, and the weapon and ship types are
 * converted by hand after it.
 */
using System.Collections.Generic;
using AstroLords.Domain;
using Astrolords.Datatypes;
using System;
using System.Collections;

public class ConfigBoss : BaseDataConfigInfo
{
    public static Dictionary<int, LevelBoss> BossDictionary = new Dictionary<int, LevelBoss>();

    public ConfigBoss(CommandData data) : base(data)
    {
        ArrayList bossConfig = data.GetArray("bossConfig");
        foreach (CommandData levelData in bossConfig)
        {
            LevelBoss newLevel = new LevelBoss(levelData);
            // Indexer assignment lets a later entry with the same level replace an earlier one,
            // and the shared static map is not cleared between constructions.
            BossDictionary[newLevel.Level] = newLevel;
        }
    }
}

public class LevelBoss
{
    [CommandDeserializable("level")]
    public int Level;
    [CommandDeserializable("accuracy")]
    public int Accuracy;
    [CommandDeserializable("healPointsMin")]
    public int HealPointsMin;
    [CommandDeserializable("healPointsMax")]
    public int HealPointsMax;
    [CommandDeserializable("energyRestoreSpeed")]
    public int EnergyRestoreSpeed;
    [CommandDeserializable("energyMax")]
    public int EnergyMax;
    [CommandDeserializable("fixed")]
    public bool Fixed;

    public EntityType WeaponType;
    public ShipType TypeShip;

    [CommandDeserializable("moveChance")]
    public float MoveChance;
    [CommandDeserializable("restoreChance")]
    public float RestoreChance;
    [CommandDeserializable("chanceTo")]
    public float ChanceTo;
    [CommandDeserializable("chanceFrom")]
    public float ChanceFrom;
    [CommandDeserializable("chanceRandom")]
    public float ChanceRandom;
    [CommandDeserializable("asteroidDanger")]
    public float AsteroidDanger;

    [CommandDeserializable("openedSlots")]
    public int OpenedSlots;

    public LevelBoss(CommandData data)
    {
        CommandDeserializer.Deserialize(this, data);
        // Without "weaponType", WeaponType keeps the enum's default value.
        if (data.ContainsKey("weaponType"))
        {
            WeaponType = Entity.NameToEntityType(data.GetString("weaponType"));
        }
        // Enum.Parse here is case-sensitive and throws if "shipType" names no ShipType member.
        TypeShip = (ShipType)Enum.Parse(typeof(ShipType), data.GetString("shipType"));
    }
}
