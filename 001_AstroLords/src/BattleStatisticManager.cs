using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Common;
using Astrolords.Datatypes;

/// <summary>
/// How many players wait on the arena for each kind of battle, from the "status" list the server
/// sends with the arena's battles. Each entry counts the players for one enemy kind, bet, battle
/// type and respawn mode.
/// </summary>
public static class BattleStatisticManager
{
	private class Entry
	{
		public bool VsAlien;
		public long Bet;
		public BattleType Type;
		public RespawnableMode Respawnable;
		public int Count;
	}

	private static readonly List<Entry> _entries = new List<Entry>();

	public static void ParseStatistics(ArrayList statistics)
	{
		_entries.Clear();
		foreach (CommandData data in statistics)
		{
			var entry = new Entry();
			entry.VsAlien = data.GetBool("alien");
			entry.Bet = data.GetLong("bet");
			entry.Type = (BattleType)data.GetInt("type");
			entry.Respawnable = data.ContainsKey("respawnable")
				? (data.GetBool("respawnable") ? RespawnableMode.True : RespawnableMode.False)
				: RespawnableMode.Both;
			entry.Count = data.GetInt("count");
			_entries.Add(entry);
		}
	}

	public static int ReturnTotalQuantity()
	{
		int total = 0;
		foreach (var entry in _entries)
		{
			total += entry.Count;
		}
		return total;
	}

	/// <summary>
	/// Players waiting for battles of this kind; the Both respawn mode matches either mode.
	/// </summary>
	public static int ReturnQuantity(bool vsAlien, long bet, BattleType type, RespawnableMode respawnable)
	{
		int total = 0;
		foreach (var entry in _entries)
		{
			if (entry.VsAlien == vsAlien && entry.Bet == bet && entry.Type == type &&
			    (respawnable == RespawnableMode.Both || entry.Respawnable == RespawnableMode.Both || entry.Respawnable == respawnable))
			{
				total += entry.Count;
			}
		}
		return total;
	}
}
