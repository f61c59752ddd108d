/*
 * Remembers the current player's last battle in Unity PlayerPrefs and uses it to repeat that
 * battle. OnStartBattle stores the autojoin parameters and OnPlayersReceivedOnStartBattle stores
 * the human teammates; every key is prefixed with the current player's name, so each account on
 * the device keeps its own values. PlayAgain reads both back and either joins a matching open
 * invitation or creates a new battle and invites the remembered team.
 */
using System;
using System.Collections.Generic;
using Arena;
using Assets.Scripts.Common;
using AstroLords.Domain;
using AstroLords.Player;
using Battle;
using UnityEngine;

public static class LastBattleParamsManager
{
  private const string LastBattleTeamName = "BattleTeam";
  private const string LastNonEmptyTeamName = "BattleTeamNonEmpty";
  /// <summary>
  /// Names are joined with commas, so an empty list is stored as an empty string, which LoadTeam
  /// later reads as null.
  /// </summary>
  private static void SaveTeam(string name, List<string> players)
  {
    // Convert list of String to String separated with commas.
    string playersString = String.Join(",", players.ToArray());

    PlayerPrefs.SetString(GetTeamPrefName(name), playersString);
  }

  public static List<string> LoadLastBattleTeam()
  {
    return LoadTeam(LastBattleTeamName);
  }

  public static List<string> LoadLastNonEmptyTeam()
  {
    return LoadTeam(LastNonEmptyTeamName);
  }

  /// <summary>
  /// Returns null rather than an empty list when nothing, or an empty team, was saved.
  /// </summary>
  private static List<string> LoadTeam(string name)
  {
    string playersString = PlayerPrefs.GetString(GetTeamPrefName(name), String.Empty);

    if (string.IsNullOrEmpty(playersString))
      return null;

    string[] players = playersString.Split(',');

    List<string> list = new List<string>();
    foreach (string player in players)
    {
      list.Add(player);
    }

    return list;
  }

  private static string GetTeamPrefName(string teamName)
  {
    return PlayerModel.CurrPlayerName + "_" + teamName;
  }

  private static string GetLastBattlePrefName()
  {
    return PlayerModel.CurrPlayerName + "_LastBattle";
  }

  /// <summary>
  /// Saves type, alien flag, bet index and general id as one underscore-joined string. A null or
  /// non-autojoin battle saves None, False and -1; the bet index is the position in the autojoin
  /// bets whose amount equals the battle's credits, so bets of 100, 500 and 1000 with a 500 bet
  /// give 1, and no match gives -1.
  /// </summary>
  private static void SaveLastAutojoinBattleParams(PresetBattleModel battle, long capId)
  {
    BattleType type = BattleType.None;
    bool vsAlien = false;
    int betInd = -1;

    if (battle != null)
    {
      if (battle.IsAutoJoin)
      {
        type = battle.Type;
        vsAlien = battle.VsAlien;

        betInd = -1;
        int curBetInd = 0;
        foreach (BattleTypeConfig.Bet bet in battle.AutoJoinConfig.Bets)
        {
          int credits = bet.Amount;
          if (battle.Bet.Credits == credits)
          {
            betInd = curBetInd;
            break;
          }
          curBetInd++;
        }
      }
    }

    string lastBattleStr = string.Format("{0}_{1}_{2}_{3}", Entity.BattleTypeToString(type), vsAlien.ToString(), betInd, capId);
    PlayerPrefs.SetString(GetLastBattlePrefName(), lastBattleStr);
  }

  /// <summary>
  /// A missing key reads as an empty string, which splits into one part and gives the defaults. The
  /// alien flag is matched against the same bool.ToString text it was saved with; numbers that fail
  /// to parse come back as 0.
  /// </summary>
  public static void LoadLastBattleParams(out BattleType type, out bool withAliens, out int betInd, out long capId)
  {
    string lastBattleStr = PlayerPrefs.GetString(GetLastBattlePrefName());
    string[] parts = lastBattleStr.Split('_');

    if (parts.Length < 4)
    {
      type = BattleType.None;
      withAliens = false;
      betInd = -1;
      capId = -1;
      return;
    }

    type = Entity.StringToBattleType(parts[0]);
    withAliens = parts[1] == true.ToString();
    int.TryParse(parts[2], out betInd);
    long.TryParse(parts[3], out capId);
  }

  public static void OnStartBattle(PresetBattleModel joinedBattleThatStarts)
  {
    if (BattleRepeatController.ReplayIsPlaying)
      return;

    SaveLastAutojoinBattleParams(joinedBattleThatStarts, BattleClient.CurrentGeneralIdForBattle);
  }

  /// <summary>
  /// The last team is overwritten every time, even with an empty list, while the non-empty team is
  /// only replaced when at least one human teammate other than the current player was found.
  /// </summary>
  public static void OnPlayersReceivedOnStartBattle()
  {
    if (BattleRepeatController.ReplayIsPlaying)
      return;

    List<string> teammatePlayers = new List<string>();
    foreach (ShipBase ship in BattleInstance.Instance.shipManager.ShipsAlive)
    {
      if (ship.IsBot == false && ship.OnOurTeam == true)
      {
        if (ship.PlayerName == PlayerModel.CurrPlayerName)
          continue;

        teammatePlayers.Add(ship.PlayerName);        
      }
    }

    SaveTeam(LastBattleTeamName, teammatePlayers);

    if (teammatePlayers.Count == 0)
      return;

    SaveTeam(LastNonEmptyTeamName, teammatePlayers);
  }

  /// <summary>
  /// Returns the first open invitation with the same type, alien flag and bet credits, or null when
  /// the config is missing or betInd is outside its bets.
  /// </summary>
  public static PresetBattleModel GetInvite(BattleType type, bool withAliens, int betInd)
  {
    BattleTypeConfig config = ConfigAutoJoinBattle.GetBattleCreationConfig(withAliens, type);
    if (config == null || betInd < 0 || betInd >= config.Bets.Count)
      return null;

    int credits;
    {
      BattleTypeConfig.Bet bet = config.Bets[betInd];
      credits = bet.Amount;
    }

    foreach (PresetBattleModel invitation in ArenaModel.Invitations)
    {
      if (invitation.Type != type)
        continue;
      if (invitation.VsAlien != withAliens)
        continue;
      if (credits != invitation.Bet.Credits)
        continue;

      return invitation;
    }

    return null;
  }

  /// <summary>
  /// When no battle type was saved nothing is sent and onResponse is not called. The bet index is
  /// used without a range check, so callers rely on it being valid, as PlayAgainButtonView checks
  /// before showing its button.
  /// </summary>
  public static void PlayAgain(Action<bool> onResponse)
  {
    List<string> lastTeam = LoadLastBattleTeam();

    BattleType battleType;
    bool withAliens;
    int betInd;
    long capId;
    LoadLastBattleParams(out battleType, out withAliens, out betInd, out capId);

    if (battleType == BattleType.None)
      return;

    BattleTypeConfig createWithParams = ConfigAutoJoinBattle.GetBattleCreationConfig(withAliens, battleType);
    EntityContainer bet = new EntityContainer(false);
    bet.Add(EntityType.Credits, createWithParams.Bets[betInd].Amount);

    PresetBattleModel invite = LastBattleParamsManager.GetInvite(battleType, withAliens, betInd);
    if (invite == null)
    {
      // With no matching invitation a new battle is created, and only after it succeeds is each
      // remembered teammate invited.
      ArenaController.CreateBattle(battleType, bet, withAliens, true, battleCreated => 
      {
        if (battleCreated == false)
        {
          if (onResponse != null)
            onResponse(false);
          return;
        }

        if (onResponse != null)
          onResponse(true);

        if (lastTeam != null)
        {
          foreach (string playerName in lastTeam)
          {
            ArenaController.Invite(playerName, null);
          }
        }
      });
    }
    else
    {
      ArenaController.JoinBattle(invite.ExistingId, success =>
      {
        if (onResponse != null)
          onResponse(success);
      });
    }
  }
}
