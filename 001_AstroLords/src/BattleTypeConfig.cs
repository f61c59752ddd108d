/*
 * Builds the client settings for one battle type from a server CommandData block: it fills
 * defaults for optional keys, reads up to two optional Mode entries and builds a filtered bet
 * list. Availability is worked out lazily. The first read of a timed property looks up a matching
 * entry in ConfigGeneralVisualization by battle type and alien flag, caches it, and compares its
 * show and hide times with the server tick. Without a matching timed entry the battle type counts
 * as always available.
 */
using System.Collections.Generic;
using Assets.Scripts.AstroLords.Config;
using Astrolords.Datatypes;
using Assets.Scripts.Common;
using AstroLords.Domain;

public class BattleTypeConfig
{
	/// <summary>
	/// One allowed stake, paired with the minimum level listed beside it under "bets".
	/// </summary>
	public struct Bet
	{
		public readonly int Amount;
		public readonly int MinLevel;

		public Bet(int amount, int minLevel)
		{
			Amount = amount;
			MinLevel = minLevel;
		}
	}

	public class Mode
	{
		public Mode(CommandData data)
		{
			// A mode block without "minTeamMembersForStart" means 0.
			if (data.ContainsKey("minTeamMembersForStart"))
				MinTeamMembersForStart = data.GetInt("minTeamMembersForStart");
			else
			{
				MinTeamMembersForStart = 0;
			}
		}

		public int MinTeamMembersForStart { get; private set; }
	}

	public BattleTypeConfig(CommandData data, BattleType type, bool withAliens)
	{
		RespMode = AppUtils.ConvertServerRespawnableModeToClient(data.GetString("respawnableMode"));
		WithAliens = withAliens;
		Type = type;
		// When "readLowBet" is absent it defaults to true, so the bet loop below keeps every
		// amount.
		if (data.ContainsKey("readLowBet"))
			ReadLowBet = data.GetBool("readLowBet");
		else
		{
			ReadLowBet = true;
		}

		if (data.ContainsKey("damagedMinibotPrice"))
			DamagedMinibotPrice = new EntityContainer(data.GetCommandData("damagedMinibotPrice"));
		else
		{
			DamagedMinibotPrice = null;
		}

		if (data.ContainsKey("timeBeforeImmediatelyStart"))
			TimeBeforeImmediatelyStart = data.GetInt("timeBeforeImmediatelyStart");
		else
		{
			TimeBeforeImmediatelyStart = -1;
		}

		if (data.ContainsKey("minTeamMembersForReady"))
			MinTeamMembersForReady = data.GetInt("minTeamMembersForReady");
		else
		{
			MinTeamMembersForReady = 0;
		}

		// DEFAULT and EXTRA are each optional, and a missing one leaves its Mode null;
		// IsExtraModeEnabled only mirrors whether EXTRA was present.
		CommandData allowingCommand = data.GetCommandData("allowingModes");
		if (allowingCommand.ContainsKey("DEFAULT"))
			DefaultMode = new Mode(allowingCommand.GetCommandData("DEFAULT"));
		else
		{
			DefaultMode = null;
		}
		if (allowingCommand.ContainsKey("EXTRA"))
			ExtraMode = new Mode(allowingCommand.GetCommandData("EXTRA"));
		else
		{
			ExtraMode = null;
		}
		IsExtraModeEnabled = (ExtraMode != null);

		CommandData betsCommand = data.GetCommandData("bets");
		Bets = new List<Bet>();
		// Each key of "bets" is an amount written as decimal text, and its value is the minimum
		// level. int.Parse throws on a non-numeric key, and with ReadLowBet false the amounts 300
		// and 700 are skipped.
		foreach (string key in betsCommand.GetKeys())
		{
			int amount = int.Parse(key);
			int minLevel = betsCommand.GetInt(key);
			if (!ReadLowBet && (amount == 300 || amount == 700)) continue;
			var newBet = new Bet(amount, minLevel);
			Bets.Add(newBet);
		}
	}

	public int MinTeamMembersForReady { get; private set; }
	public BattleTypeConfig.Mode DefaultMode { get; private set; }
	public BattleTypeConfig.Mode ExtraMode { get; private set; }

	/// <summary>
	/// Returns null when the requested mode was missing from "allowingModes".
	/// </summary>
	public Mode GetModeConfig(bool extra)
	{
		return extra ? ExtraMode : DefaultMode;
	}

	public RespawnableMode RespMode;
	public List<Bet> Bets;
	public bool IsExtraModeEnabled;
	bool ReadLowBet;
	public int TimeBeforeImmediatelyStart;
	public EntityContainer DamagedMinibotPrice;
	public readonly BattleType Type;
	public readonly bool WithAliens;

	bool _timedInited;
	ConfigGeneralVisualization.TimedBattleTypeConfig _timedConfig;

	public bool IsAvailable
	{
		get
		{
			InitTimedIfNeeded();
			if (_timedConfig == null) return true;
			var curTime = AppGlobalVariables.ServerTick;
			for (int i = 0; i < _timedConfig.ShowTimes.Count; i++)
			{
				// Window i pairs ShowTimes[i] with HideTimes[i], and both bounds are strict. With
				// the window (100, 200) the type is available at ticks 101 to 199 but not at 100
				// or 200.
				if (_timedConfig.ShowTimes[i] < curTime && curTime < _timedConfig.HideTimes[i])
				{
					return true;
				}
			}
			return false;
		}
	}

	public bool IsShown
	{
		get
		{
			return IsAvailable || RemainingTimeBeforeShowing < _timedConfig.ShowWhenOpensIn;
		}
	}

	/// <summary>
	/// Gives the distance to the nearest show time not yet passed: ShowTimes 100 and 250 at tick
	/// 120 yield 130. It returns -1 without a timed entry and long.MaxValue when every show time is
	/// already behind.
	/// </summary>
	public long RemainingTimeBeforeShowing
	{
		get
		{
			InitTimedIfNeeded();
			if (_timedConfig == null) return -1;
			var curTime = AppGlobalVariables.ServerTick;
			long minTime = long.MaxValue;
			for (int i = 0; i < _timedConfig.ShowTimes.Count; i++)
			{
				var dTime = _timedConfig.ShowTimes[i] - curTime;
				if (dTime < 0) continue;
				if (dTime > minTime) continue;
				minTime = dTime;
			}
			return minTime;
		}
	}

	void InitTimedIfNeeded()
	{
		// The flag is set before the search, so a type with no match also searches only once;
		// later changes to the timed list are not seen.
		if (_timedInited) return;
		_timedInited = true;
		_timedConfig = null;
		foreach (var item in ConfigGeneralVisualization.Instance.TimedBattles)
		{
			if (item.Type == Type && item.VsAliens == WithAliens)
			{
				_timedConfig = item;
				break;
			}
		}
	}
}
