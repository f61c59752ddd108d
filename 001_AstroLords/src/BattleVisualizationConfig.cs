/*
 * Holds the battle visualization settings from server data and exposes the last one built through
 * the static Instance. It maps bot preset names and quest battle names to visualization records
 * and keeps a set of ship types that must not rotate. A default quest record is returned for
 * unknown battle names. The two record classes parse their own sections and fall back to defaults
 * for missing keys.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Astrolords.Datatypes;
using AstroLords.Domain;
using Battle;
using UnityEngine;

public class BattleVisualizationConfig : BaseDataConfigInfo {

    public static BattleVisualizationConfig Instance;
    private Dictionary<string, BotPresetVisualization> _botPresetVisualizations;
    private Dictionary<string, QuestBattleVisualization> _questBattleVisualizations;
    private QuestBattleVisualization _defaultVisualization;
    private List<ShipType> _notRotatableShips;
    public Dictionary<string, float> ShipPresetsScale;

    /// <summary>
    /// Constructing this replaces Instance, so static lookups always use the newest config.
    /// </summary>
    public BattleVisualizationConfig(CommandData data) : base(data) {
        Instance = this;
        _botPresetVisualizations = new Dictionary<string, BotPresetVisualization>();
        _questBattleVisualizations = new Dictionary<string, QuestBattleVisualization>();
        // With null data the dictionaries stay empty, so lookups return null or the default. The
        // rotation list stays empty, so every ship counts as rotatable.
        if (data == null) {
            _notRotatableShips = new List<ShipType>();
            return;
        }
        if (data.ContainsKey("BotPresets")) {
            CommandData botPresetsData = data.GetCommandData("BotPresets");
            // Dictionary.Add throws on duplicate keys, but keys from one data object are expected
            // to be distinct.
            foreach (string key in botPresetsData.GetKeys()) {
                CommandData presetData = botPresetsData.GetCommandData(key);
                BotPresetVisualization visualization = new BotPresetVisualization(presetData);
                _botPresetVisualizations.Add(key, visualization);
            }
        }
        
        if (data.ContainsKey("QuestBattles")) {
            CommandData questBattlesData = data.GetCommandData("QuestBattles");
            foreach (string key in questBattlesData.GetKeys()) {
                CommandData presetData = questBattlesData.GetCommandData(key);
                QuestBattleVisualization visualization = new QuestBattleVisualization(presetData);
                _questBattleVisualizations.Add(key, visualization);
            }
        }
        // Built from empty data, so it has no decorations, is never hidden, and bans every
        // dreadnought, because DreadnoughtAllowed defaults to false.
        _defaultVisualization = new QuestBattleVisualization(new CommandData());
        _notRotatableShips = new List<ShipType>();
        // Strings that do not name a ShipType member are skipped instead of failing the whole
        // config.
        ArrayList notRotatableShips = data.GetArray("NotRotatableShips", null);
        if (notRotatableShips != null) {
            foreach (string shipTypeString in notRotatableShips) {
                if(!Enum.IsDefined(typeof(ShipType), shipTypeString)) {
                    continue;
                }
                ShipType shipType = (ShipType)Enum.Parse(typeof(ShipType), shipTypeString);
                _notRotatableShips.Add(shipType);
            }
        }
        ShowSelectShip = data.GetBool("ShowSelectShip", false);
    }

    public bool IsShipRotatable(ShipType ship) {
        return !_notRotatableShips.Contains(ship);
    }

    public bool ShowSelectShip { get; private set; }

    public BotPresetVisualization GetBotPresetVisualization(string presetName){
        if (!string.IsNullOrEmpty(presetName) && _botPresetVisualizations.ContainsKey(presetName)) {
            return _botPresetVisualizations[presetName];
        }
        return null;
    }

    /// <summary>
    /// A null, empty or unknown name returns the default record. When the config was built with
    /// null data, that default is itself null.
    /// </summary>
    public QuestBattleVisualization GetBattleVisualization(string presetName){
        if (!string.IsNullOrEmpty(presetName) && _questBattleVisualizations.ContainsKey(presetName)) {
            return _questBattleVisualizations[presetName];
        }
        return _defaultVisualization;
    }

    /// <summary>
    /// Requires a constructed Instance, or it throws NullReferenceException.
    /// </summary>
    public static string GetDecorationsByBattlePreset(string presetName){
        QuestBattleVisualization visualization = Instance.GetBattleVisualization(presetName);
        // This check covers the null default left by the null-data path, and returns empty
        // decorations in that case.
        if (visualization == null) {
            return string.Empty;
        }
        return visualization.DecorationsName;
    }
}
/// <summary>
/// Visualization for a bot preset. Missing keys default to shown on the minimap, an empty avatar,
/// scale 1 and level 1. A ship model name that is not a ShipType member becomes ShipType.NONE.
/// </summary>
public class BotPresetVisualization {
    public readonly string AvatarSpriteName;
    public readonly bool ShownOnMinimap;
    public readonly ShipType ShipType;
    public readonly float Scale;
    public readonly int StarbaseLevel;
    public BotPresetVisualization(CommandData data) {
        ShownOnMinimap = data.GetBool("ShownOnMinimap", true);
        AvatarSpriteName = data.GetString("AvatarName", string.Empty);
        Scale = data.GetFloat("ScaleMultiply", 1);
        string shipTypeString = data.GetString("ShipModel", string.Empty);
        if(Enum.IsDefined(typeof(ShipType), shipTypeString)) {
            ShipType = (ShipType) Enum.Parse(typeof(ShipType), shipTypeString);
        } else {
            ShipType = ShipType.NONE;
        }
        StarbaseLevel = data.GetInt("Level", 1);
    }
}
/// <summary>
/// Visualization for a quest battle: whether it is hidden on the arena, its background decorations,
/// and the ship types banned from it.
/// </summary>
public class QuestBattleVisualization {
    public readonly bool HideOnArena;
    public readonly string DecorationsName;
    public readonly ReadonlyList<ShipType> BannedShips;

    public QuestBattleVisualization(CommandData data) {
        ArrayList platformNames = data.GetArray("HiddenOnArenaOnPlatforms", null);
        // Hidden only when the current Application.platform name, as a string, appears in the
        // list.
        HideOnArena = platformNames != null && platformNames.Contains(Application.platform.ToString());
        DecorationsName = data.GetString("background",string.Empty);
        List<ShipType> bannedShips = new List<ShipType>();
        BannedShips = new ReadonlyList<ShipType>(bannedShips);
        ArrayList bannedShipsStrings = data.GetArray("BannedShips", null);
        if (bannedShipsStrings != null) {
            // Unknown names and repeated names are skipped, so each banned type appears only once.
            foreach (string shipTypeString in bannedShipsStrings) {
                if(!Enum.IsDefined(typeof(ShipType), shipTypeString)) {
                    continue;
                }
                ShipType shipType = (ShipType) Enum.Parse(typeof(ShipType), shipTypeString);
                if (bannedShips.Contains(shipType)) {
                    continue;
                }
                bannedShips.Add(shipType);
            }
        }
        // Unless dreadnoughts are explicitly allowed, every ShipType that ShipBase treats as a
        // dreadnought is added to the ban list, without duplicates.
        bool dreadnoughtsAllowed = data.GetBool("DreadnoughtAllowed", false);
        if (dreadnoughtsAllowed == false) {
            foreach (ShipType item in Enum.GetValues(typeof(ShipType))) {
                if (!ShipBase.IsDreadnought(item)) {
                    continue;
                }
                if (bannedShips.Contains(item)) {
                    continue;
                }
                bannedShips.Add(item);
            }
        }
    }
}
