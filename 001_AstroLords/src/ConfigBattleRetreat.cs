/*
 * Retreat settings per battle type, kept in separate PvP and PvE tables and published through the
 * static Instance. Each table is filled from its own section only when that section is present.
 */
using System.Collections.Generic;
using Assets.Scripts.Common;
using Astrolords.Datatypes;
using AstroLords.Domain;

public class ConfigBattleRetreat : BaseDataConfigInfo {
    
    public static ConfigBattleRetreat Instance { get; private set; }
    private Dictionary<BattleType, BattleTypeConfig> _configByBattleTypePvP;
    private Dictionary<BattleType, BattleTypeConfig> _configByBattleTypePvE;

    public ConfigBattleRetreat(CommandData data) : base(data) {
        Instance = this;
        _configByBattleTypePvP = new Dictionary<BattleType, BattleTypeConfig>();
        _configByBattleTypePvE = new Dictionary<BattleType, BattleTypeConfig>();
        if (data.ContainsKey("PvP")) {
            ReadPvPOrPvE(_configByBattleTypePvP, data.GetCommandData("PvP"));
        }
        if (data.ContainsKey("PvE")) {
            ReadPvPOrPvE(_configByBattleTypePvE, data.GetCommandData("PvE"));
        }
    }

    /// <summary>
    /// Each key is converted to a BattleType. Two keys that convert to the same type make Add
    /// throw.
    /// </summary>
    private void ReadPvPOrPvE(Dictionary<BattleType, BattleTypeConfig> _configByBattleType, CommandData data) {
        foreach (string key in data.GetKeys()) {
            BattleType type = Entity.StringToBattleType(key);
            CommandData config = data.GetCommandData(key);
            _configByBattleType.Add(type, new BattleTypeConfig(
                config.GetBool("enabled"),
                config.GetFloat("maxHP"),
                config.GetLong("duration"),
                config.GetLong("startTimeout")));
        }
    }

    /// <summary>
    /// Throws KeyNotFoundException when the chosen table has no entry for the type.
    /// </summary>
    public BattleTypeConfig GetBattleTypeConfig(BattleType type, bool isPvP) {
        if (isPvP) {
            return _configByBattleTypePvP[type];
        } else {
            return _configByBattleTypePvE[type];
        }
    }

    /// <summary>
    /// Checks the PvP table first and falls back to PvE. It throws if neither table has the type.
    /// </summary>
    public BattleTypeConfig GetBattleTypeConfig(BattleType type) {
        if (_configByBattleTypePvP.ContainsKey(type)) {
            return _configByBattleTypePvP[type];
        } else {
            return _configByBattleTypePvE[type];
        }
    }

    public class BattleTypeConfig {
        public readonly bool Enabled;
        public readonly float MaxHP;
        public readonly long Duration;
        public readonly long StartTimeout;

        public BattleTypeConfig(bool enabled, float maxHP, long duration, long startTimeout) {
            Enabled = enabled;
            MaxHP = maxHP;
            Duration = duration;
            StartTimeout = startTimeout;
        }
    }
}
