/*
 * Describes a battle replay entry: its id, name, win flag, type, preset, local date and
 * participating ships. All of these are read from command data, with drone ships left out.
 */
using System;
using System.Collections.Generic;
using Astrolords.Datatypes;
using AstroLords.Domain;
using AstroLords.Player;
using Assets.Scripts.AstroLords.Config;

public class RepeatInfo
{
  public string id;
  public string name;
  public bool isWin;
  public string type;
  public string preset;
  public DateTime date;
  /// <summary>
  /// Null when built from id and name only, while the command-data constructor always sets a list,
  /// which may be empty.
  /// </summary>
  public List<Ship> Ships = null;

  public RepeatInfo(string battlId, string name)
  {
    id = battlId;
    this.name = name;
  }

  public RepeatInfo(CommandData data)
  {
    id = data.GetString("battleId");
    name = string.Empty;
    
    if (data.ContainsKey("name"))
      name = data.GetString("name");
    
    isWin = data.GetBool("isWin");
    type = data.GetString("type");
    // The preset falls back to an empty string when it is missing.
    preset = data.GetString("preset", string.Empty);
    date = AppGlobalVariables.LocalDateByTimestamp(data.GetLong("date"));

    Ships = new List<Ship>();

    if (data.ContainsKey("ships"))
    {
      foreach (CommandData ship in data.GetArray("ships"))
      {
        var s = new Ship(ship);
        // Drone ships are skipped, so Ships lists only the other participants.
        if (Battle.ShipBase.IsDrone(s.ShipType))
          continue;
        Ships.Add(s);
      }
    }
  }

  public string dateFormatted
  {
    get { return DateUtils.getDateWithTime(date); }
  }
      
  private string formatTime(int time)
  {
    // Pads single digits, so 7 becomes "07" and 12 stays "12".
    return time < 10 ? "0" + time : time.ToString();
  }

  public class Ship
  {
    public readonly string TeamName;
    public readonly bool Win;
    public readonly ShipType ShipType;
    public readonly string Username;
    public readonly int Level;
    public readonly int DeathCount;

    public Ship(CommandData data)
    {
      // Each field is read only when its key exists; otherwise it keeps its default of null,
      // false, 0 or the zero ShipType value.
      if (data.ContainsKey("teamName"))
        TeamName = data.GetString("teamName");
      if (data.ContainsKey("isWin"))
        Win = data.GetBool("isWin");
      if (data.ContainsKey("shipType"))
        ShipType = (ShipType) data.GetInt("shipType");
      if (data.ContainsKey("username"))
        Username = data.GetString("username");
      if (data.ContainsKey("level"))
        Level = data.GetInt("level");
      if (data.ContainsKey("died"))
        DeathCount = data.GetInt("died");
    }
  }
}
