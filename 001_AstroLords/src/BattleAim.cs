/*
 * Battle objectives read from command data. ParseAim picks the class from the "type" string.
 * Destination aims and timeout aims get their own subclasses with extra fields. Any other type
 * becomes a plain BattleAim holding just its name and team.
 */
using System;
using System.Collections.Generic;
using AstroLords.Domain;
using Assets.Scripts.AstroLords.Config;
using Astrolords.Datatypes;
using UnityEngine;

public class BattleAim
{
    public readonly string AimName;
    public readonly AppGlobalConstants.UserTeam Team;

    public BattleAim(string name, CommandData data)
    {
        AimName = name;
        // Without a "team" entry, the aim belongs to NoTeam.
        if (data.ContainsKey("team"))
        {
            this.Team = AppGlobalConstants.ParseUserTeam(data.GetString("team"));
        }
        else
        {
            this.Team = AppGlobalConstants.UserTeam.NoTeam;
        }
    }

    public static BattleAim ParseAim(CommandData data)
    {
        var name = data.GetString("type");

        switch (name)
        {
            case BattleAimGoToDestination.ConstName:
                return new BattleAimGoToDestination(name, data);
            case BattleAimTimeout.ConstName:
                return new BattleAimTimeout(name, data);
            default:
                return new BattleAim(name, data);
        }
    }
}

public class BattleAimGoToDestination : BattleAim
{
    /// <summary>
    /// The switch in ParseAim compares the "type" string with this constant.
    /// </summary>
    public const string ConstName = "ARRIVE_TO_DESTINATION";
    public readonly Vector2 Destination;
    public readonly ReadonlyList<ShipType> ShipTypes;

    public BattleAimGoToDestination(string name, CommandData data) : base(name, data)
    {
        this.Destination = data.GetVector2("coords");

        List<ShipType> shipTypeList = new List<ShipType>();
        // An empty shipTypes array gives an empty list, so no ship type fits, unlike an absent
        // array, which lets every type fit.
        var ships = data.GetArray("shipTypes", null);
        if (ships != null)
        {
            foreach (string shipTypeName in ships)
                shipTypeList.Add((ShipType)Enum.Parse(typeof(ShipType), shipTypeName));
        }
        // Null when shipTypes is absent, so any ship type fits.
        this.ShipTypes = ships != null ? new ReadonlyList<ShipType>(shipTypeList) : null;
    }

    public bool ShipFits(Battle.ShipBase ship)
    {
        // Team is checked first, so a ship of another team never fits even when its type is
        // listed.
        if(this.Team != ship.UserTeam)
        {
            return false;
        }

        // ShipTypes is null when no list was given, so any ship type matches.
        if(this.ShipTypes == null || this.ShipTypes.Contains(ship.TypeOnServer))
        {
            return true;
        }

        return false;
    }
}

public class BattleAimTimeout : BattleAim
{
    public const string ConstName = "TIMEOUT";
    public readonly long Duration;

    public BattleAimTimeout(string name, CommandData data) : base(name, data)
    {
        this.Duration = data.GetLong("duration");
    }

}
