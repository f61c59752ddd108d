/*
 * Parses battle preset definitions from config CommandData into a static dictionary keyed by name,
 * whose values hold respawn, retreat, autopilot and ready-size flags, parsed aims and team forming
 * counts. Constructing BattlePresetsConfig replaces the dictionary and sets Instance, so it must
 * run before any lookup, including the one in BattleInstance's constructor. ShipEntersPortal tests
 * a ship against a preset's go-to-destination aims.
 */
using System.Collections.Generic;
using AstroLords.Domain;
using Common;
using Battle;
using Battle.Weapons;
using Astrolords.Datatypes;
using UnityEngine;


public class BattlePresetsConfig : BaseDataConfigInfo
{
    public static Dictionary<string, BattlePresetConfig> BattlePresetConfigsDictionary;

    public BattlePresetsConfig(Astrolords.Datatypes.CommandData data) : base(data)
    {
        Instance = this;
        BattlePresetConfigsDictionary = new Dictionary<string, BattlePresetConfig>();
        if (data.ContainsKey("battlePresets"))
        {
            var commandData = data.GetCommandData("battlePresets");
            foreach (var preset in commandData.GetKeys())
            {
                BattlePresetConfigsDictionary.Add(preset, new BattlePresetConfig(commandData.GetCommandData(preset)));
            }
        }
    }


    public static BattlePresetsConfig Instance { get; private set; }

    /// <summary>
    /// Returns null for an empty or unknown name instead of throwing.
    /// </summary>
    public static BattlePresetConfig GetConfig(string preset)
    {
        if (string.IsNullOrEmpty(preset))
        {
            return null;
        }
        if (!BattlePresetConfigsDictionary.ContainsKey(preset))
        {
            return null;
        }
        return BattlePresetConfigsDictionary[preset];
    }

    /// <summary>
    /// Returns a default preset for an unknown name, with TeamForming left null; a null name throws
    /// ArgumentNullException from ContainsKey.
    /// </summary>
    public BattlePresetConfig GetConfigByName(string name)
    {
        if (BattlePresetConfigsDictionary.ContainsKey(name))
        {
            return BattlePresetConfigsDictionary[name];
        }
        return new BattlePresetConfig(null);
    }
}

public class BattlePresetConfig
{
    public readonly bool IsRespawn;
    public List<BattleAim> AimsList;
    public BattlePresetTeamForming TeamForming;
    public readonly int MinTeamMembersForReady;
    public readonly bool CantRetreat;
    public readonly bool OnlyAutopilot;
    public BattlePresetConfig(CommandData commandData)
    {
        // Null data produces the defaults: a ready threshold of 1, an empty aims list, false flags
        // and a null TeamForming.
        if (commandData == null)
        {
            MinTeamMembersForReady = 1;
            AimsList = new List<BattleAim>();
            return;
        }

        IsRespawn = commandData.GetBool("respawn");
        if (commandData.ContainsKey("cantRetreat"))
        {
            CantRetreat = commandData.GetBool("cantRetreat");
        }
        else
        {
            CantRetreat = false;
        }

        // Missing "onlyAutopilot" falls back to false through the default argument.
        OnlyAutopilot = commandData.GetBool("onlyAutopilot", false);

        MinTeamMembersForReady = 1;
        if (commandData.ContainsKey("minTeamMembersForReady"))
        {
            MinTeamMembersForReady = commandData.GetInt("minTeamMembersForReady");
        }

        AimsList = new List<BattleAim>();
        var commandDataArray = commandData.GetArray("aims");
        foreach (CommandData command in commandDataArray)
        {
            AimsList.Add(BattleAim.ParseAim(command));
        }

        TeamForming = new BattlePresetTeamForming(commandData.GetCommandData("teamForming"), commandData.GetString("initiatorTeam"));
    }

    /// <summary>
    /// The ship must be on the marker's team; after that, any go-to-destination aim that accepts
    /// the ship gives true, and other aim types are skipped.
    /// </summary>
    public bool ShipEntersPortal(ShipBase ship, BlackHoleView questMarker)
    {
        if (ship.UserTeam != questMarker.Team)
        {
            return false;
        }

        foreach (var aim in AimsList)
        {
            var aimDestination = aim as BattleAimGoToDestination;
            if (aimDestination == null)
            {
                continue;
            }
            if (aimDestination.ShipFits(ship))
            {
                return true;
            }
        }
        return false;
    }
}

public class BattlePresetTeamForming
{
    public readonly string MyTeam;
    public readonly Dictionary<string, int> TeamCoundDictionary;
    public int MyCommandCount;

    public BattlePresetTeamForming(CommandData commandData, string team)
    {
        MyTeam = team;
        TeamCoundDictionary = new Dictionary<string, int>();
        foreach (var key in commandData.GetKeys())
        {
            var count = commandData.GetInt(key);
            TeamCoundDictionary.Add(key, count);
        }
        // The initiator team must be one of the teamForming keys, or the indexer throws; with
        // {"red":3,"blue":2} and initiator "red", MyCommandCount is 3.
        MyCommandCount = TeamCoundDictionary[MyTeam];
    }
}
