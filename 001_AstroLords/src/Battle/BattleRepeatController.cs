/*
 * Plays back a recorded battle on the client by feeding saved server commands into the normal
 * battle pipeline at their original times. A server request returns a battle log; PlayReplay
 * unpacks it into a config string, a battle data string, a time-sorted command list and a result
 * record, then enters the battle. The battle code must call PopBattleConfig and GetBattleData
 * before commands flow. After that, each Update dispatches the commands that are due, fires the
 * results once the list is used up and the event queue is empty, and advances the replay clock by
 * the chosen speed. Speed is held in static fields, so the speed buttons can change it without an
 * instance.
 */
using System;
using UnityEngine;
using Assets.Scripts.AstroLords.Config;
using Astrolords.Datatypes;
using Assets.Scripts.Base.Logic;
using Assets.Scripts.Utilities;
using Assets.Scripts.AstroLords.Net;
using Assets.Scripts.Base.Database;
using System.Collections.Generic;
using System.Linq;
using AstroLords.BaseLib.Database;
using Assets.Scripts.AstroLords.Player;
using AstroLords.Player;

namespace Battle
{
	public class BattleRepeatController
	{
		public static BattleRepeatController _instance;
		/// <summary>
		/// False until an instance exists and PlayReplay has started; OnReplayExit sets it back to
		/// false.
		/// </summary>
		public static bool ReplayIsPlaying { get { return _instance != null && _instance._isPlaying; } }
		bool _isPlaying;
		List<BattleCommandAndTime> _battleCommands;
		string _battleConfigJson;
		long _startServerTime;
		long _startReplayClientTime;
		string _battleDataEncoded;
		CommandData _battleResultData;
		/// <summary>
		/// Created lazily on first access and stored in the public static field, so ReplayIsPlaying
		/// sees the same object.
		/// </summary>
		public static BattleRepeatController Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new BattleRepeatController();
				}
				return _instance;
			}
		}

		/// <summary>
		/// Only mobile builds limit replay size; elsewhere this always returns false. Size is the
		/// summed character length of the encoded command chunks, not their unpacked size. The
		/// low-memory limit takes precedence over the quality-based limits, and a size exactly
		/// equal to the limit is already refused.
		/// </summary>
		bool DenyPlayingTooBigReplays(System.Collections.ArrayList commandsEncodedData)
		{
			if (!AppGlobalVariables.IsMobile)
				return false;

			long size = 0;
			foreach (string s in commandsEncodedData)
			{
				size += s.Length;
			}
			long maxSize;
			if (QualityResourcesController.LowOnMemory)
				maxSize = ConfigGeneralVisualization.Instance.MaxMobileReplayLowOnMemory;
			else if (QualityResourcesController.GetCurrResourceQualityInd() == 0)
				maxSize = ConfigGeneralVisualization.Instance.MaxMobileReplayLowQuality;
			else
				maxSize = ConfigGeneralVisualization.Instance.MaxMobileReplayHighQuality;
			
			return size >= maxSize;
		}

		/// <summary>
		/// On a server error or a refused size it hides the waiting timer, shows an alert and stops
		/// without setting _isPlaying.
		/// </summary>
		void PlayReplay(CommandData data, string battleDecorations)
		{
			string error = NetworkCommandsProcessor.GetError(data);
			if (!string.IsNullOrEmpty(error))
			{
				WaitingTimerPopup.Hide();
				PopUpController.Instance.showAlertWithMessageKey(error);
				return;
			}

			PopUpController.Instance.closeAllPopups();

			CommandData battleLog = data.GetCommandData("battleLog");
			_battleConfigJson = battleLog.GetString("battleConfig");
			_battleDataEncoded = battleLog.GetString("battleData");
			var commandsEncodedData = battleLog.GetArray("commands");
			var commandsList = new List<BattleCommandAndTime>();
			// The field and the local name the same list, so commands added below land in
			// _battleCommands.
			_battleCommands = commandsList;

			if (DenyPlayingTooBigReplays(commandsEncodedData))
			{
				WaitingTimerPopup.Hide();
				// The alert key follows the same quality check that chose the limit, so the
				// message matches the rule that refused the replay.
				string message = QualityResourcesController.GetCurrResourceQualityInd() == 0? "REPLAY_TOO_BIG_LOW_QUALITY" : "REPLAY_TOO_BIG_HIGH_QUALITY";
				PopUpController.Instance.showAlertWithMessageKey(message);

				return;
			}

			PopUpController.Instance.closeAllPopups();
			InitTimeScale();
			// We start with default speed

			_isPlaying = true;

			// Each chunk unzips to a record whose "commands" value is either a list of commands,
			// which are queued, or a single record, which is kept as the battle result and marked
			// as a replay with its decorations.
			foreach (string s in commandsEncodedData)
			{
				CommandData unzipped = BaseModel.UnZipCommandData(s);
				object cmd = unzipped.GetRawValue("commands");
				System.Collections.ArrayList list = cmd as System.Collections.ArrayList;
				if (list != null)
				{
					foreach (CommandData comData in list)
					{
						commandsList.Add(new BattleCommandAndTime(comData));
					}
				}
				else
				{
					_battleResultData = cmd as CommandData;
					_battleResultData.SetBool("isReplay", true);
					_battleResultData.SetString("battleDecorations", battleDecorations);
				}
			}

			// Chunks may arrive in any order, so the merged list is sorted by timestamp because
			// dispatch only ever looks at the head. OrderBy is a stable sort, so commands with
			// equal times keep their chunk order.
			var orderedCommands = commandsList.OrderBy(op => op.TimeStamp).ToList();
			commandsList.Clear();
			commandsList.AddRange(orderedCommands);

			BattleClient.EnterBattleReplay();
		}

		/// <summary>
		/// Parsing the config also anchors the replay clock: the server time stored in the config
		/// is paired with the current client tick, and ServerBattleTime measures from that pair.
		/// Clearing the string afterwards lets FireBattleCommandsIfNeeded stop waiting.
		/// </summary>
		public CommandData PopBattleConfig()
		{
			if (String.IsNullOrEmpty(_battleConfigJson))
			{
				Debug.LogError("GetBattleConfig already called or battle not initialized");
			}

			CommandData result =
				Assets.Scripts.Utilities.CommandDataConverter.FromJsonStringToCommandData(_battleConfigJson, "battle replay config parsing");

			_startServerTime = result.GetLong("serverBattleTime");
			_startReplayClientTime = AppGlobalVariables.ClientTick;
			if (AppGlobalVariables.LoggingNetworkEnabled)
				Debug.Log("GetBattleConfig for replay = \n" + _battleConfigJson);
			_battleConfigJson = null;
			return result;
		}

		/// <summary>
		/// Clearing the encoded data after it is read is the other condition
		/// FireBattleCommandsIfNeeded waits for.
		/// </summary>
		public CommandData GetBattleData()
		{
			if (String.IsNullOrEmpty(_battleDataEncoded))
			{
				Debug.LogError("GetBattleConfig already called or battle not initialized");
			}

			CommandData result = BaseModel.UnZipCommandData(_battleDataEncoded);
			if (AppGlobalVariables.LoggingNetworkEnabled)
				Debug.Log("GetBattleData for replay = \n" + result.ToJson());
			_battleDataEncoded = null;
			return result;
		}

		void FireBattleResultsIfNeeded()
		{
			if (_battleCommands != null)
				// Do not fire results until all the commands were processed
				return;

			// Results are sent at most once: they also wait for the battle's event queue to drain,
			// and the stored record is dropped after sending.
			if (BattleInstance.Instance != null && BattleInstance.Instance.battleEventProcessor != null &&
				BattleInstance.Instance.battleEventProcessor.EventsListClear &&
				_battleResultData != null)
			{
				BattleNetworkCommandsProcessor.SendBattleResults(_battleResultData);
				_battleResultData = null;
			}
		}

		/// <summary>
		/// Pairs a command with the time used to sort it. Commands without an "event" get -1, so
		/// they sort before every timed command. A SHIPS_HIT event is moved one unit earlier, so a
		/// hit at time 500 sorts as 499, ahead of other events stamped 500.
		/// </summary>
		class BattleCommandAndTime
		{
			public readonly long TimeStamp;
			public readonly CommandData Command;

			public BattleCommandAndTime(CommandData data)
			{
				Command = data;
				var eventData = Command.GetCommandDataOrNull("event");
				if (eventData != null)
					TimeStamp = eventData.GetLong("time");
				else
					TimeStamp = -1;

				if (eventData != null && eventData.GetInt("type", -1) == (int)BattleEvents.BattleEventType.SHIPS_HIT)
					TimeStamp--;
			}
		}

		/// <summary>
		/// The start server time plus the client ticks elapsed since PopBattleConfig, plus the
		/// speed shift. The shift is in seconds and is multiplied by 1000 here. Example: playing at
		/// speed 2 for 3 seconds adds 3000; pausing for 2 seconds subtracts 2000.
		/// </summary>
		public long ServerBattleTime
		{
			get { return _startServerTime + AppGlobalVariables.ClientTick - _startReplayClientTime + (long)(_timeScaleShift * 1000); }
		}

		public float TimeScale { get { return _timeScale; } }

		/// <summary>
		/// Commands are dispatched before results are checked, so the frame that empties the list
		/// can also send the results; the clock shift is updated last.
		/// </summary>
		public void Update()
		{
			FireBattleCommandsIfNeeded();

			FireBattleResultsIfNeeded();

			UpdateTimeScale();
		}

		void FireBattleCommandsIfNeeded()
		{
			if (!string.IsNullOrEmpty(_battleDataEncoded))
				// Wait until we preload the battle data
				return;

			if (!string.IsNullOrEmpty(_battleConfigJson))
				// Wait until we preload the battle data
				return;

			if (_battleCommands == null)
				// No commands to be processed
				return;

			// Replays send the pre-awaken signal themselves because they never take part in the
			// live data exchange with the server.
			if (!BattleClient.Instance.PreAwaken)
			{
				// Skip RequestBattleData/SendBattleDataToServer/BattleReady flow for Replays
				BattleNetworkCommandsProcessor.SendBattlePreAwaken();
			}

			if (_battleCommands.Count > 0)
			{
				// Commands up to one second ahead of replay time are handed over. Example: at
				// ServerBattleTime 5000, every queued command stamped 6000 or less is sent this
				// frame.
				long serverTime = ServerBattleTime + 1000;
				// Make all events 1 sec from now

				do
				{

					if (_battleCommands[0].TimeStamp > serverTime)
						break;

					BattleNetworkCommandsProcessor.ReceiveBattleCommandFromReplay(_battleCommands[0].Command);
					if (AppGlobalVariables.LoggingNetworkEnabled)
						Debug.Log("Replay data = " + _battleCommands[0].Command.ToJson());
					_battleCommands.RemoveAt(0);
				} while (_battleCommands.Count > 0);

				BattleInstance.Instance.battleEventProcessor.LogDelays();

				// Setting the list to null marks all commands as processed, which
				// FireBattleResultsIfNeeded waits for.
				if (_battleCommands.Count == 0)
					_battleCommands = null;
			}
		}

		/// <summary>
		/// Stops dispatch and clears ReplayIsPlaying; the server time is set to -1 until the next
		/// PopBattleConfig.
		/// </summary>
		public void OnReplayExit()
		{
			_isPlaying = false;
			_startServerTime = -1;
			_battleDataEncoded = null;
			_battleCommands = null;
		}

		static float _timeScale;
		static float _timeScaleShift;

		void InitTimeScale()
		{
			SetSpeed(1.0f);
			_timeScaleShift = 0.0f;
		}
		public static void SetSpeed(float speed)
		{
			_timeScale = speed;
		}
		/// <summary>
		/// Each frame adds the time the replay gains or loses compared with normal speed: deltaTime
		/// × (speed − 1). That is zero at speed 1 and negative while paused, which holds
		/// ServerBattleTime still.
		/// </summary>
		static void UpdateTimeScale()
		{
			_timeScaleShift += Time.deltaTime * (_timeScale - 1.0f);
		}

		public static void SaveReplay(string id)
		{
			BattleRepeatSlot.OnSaveRepeatPressed(id);
		}

		public bool GetBattleReplayCommandSent
		{
			get;
			private set;
		}

		/// <summary>
		/// Returns false without sending anything while the fight scene cannot be loaded. Any
		/// battle in progress is left first, and a running replay is reset so that old commands
		/// don't mix with the new ones.
		/// </summary>
		public bool PlayBattleRepeatRequest(string battleId, string decorationsName, Action<bool> onRepeatDataReceived)
		{
			if (!DLC.IsSceneLoadingAvailable("fight"))
			{
				PopUpController.Instance.showAlertWithMessageKey("GAME_SCENE_IS_STILL_LOADING");
				return false;
		}
			CommandData data = new CommandData(ServerCommand.PlayBattleRepeat);
			data.SetString("battleId", battleId);

			if (BattleClient.BattleEntered)
			{
				BattleClient.ExitBattle();
				if (BattleRepeatController.ReplayIsPlaying)
					Instance.OnReplayExit();
			}

			// The first callback starts playback with the chosen decorations. The second only
			// reports the response's success flag to the caller.
			NetworkCommandsProcessor.SendToServer(data,
				(CommandData response, CommandData request) => OnPlayBattleRepeatResponse(response, request, decorationsName),
				(CommandData response, CommandData request) =>
				{
					if (onRepeatDataReceived != null)
						onRepeatDataReceived(NetworkCommandsProcessor.GetSuccess(response));
				});

			GetBattleReplayCommandSent = true;
			return true;
	}

		/// <summary>
		/// Sends the same replay command with "result" set, so only the outcome is fetched and no
		/// battle is played.
		/// </summary>
		public void WatchBattleResultsRequest( string battleId, string battleDecorations, NetworkCommands.SendToServerResponseDelegate onResultDataReceived)
	{
			CommandData data = new CommandData( ServerCommand.PlayBattleRepeat );
			data.SetString( "battleId", battleId );
			data.SetBool("result", true);

			NetworkCommandsProcessor.SendToServer( data,
				(CommandData response, CommandData request) => OnWatchBattleResultsResponse( response, request, battleDecorations ),
				onResultDataReceived);
	}

		void OnWatchBattleResultsResponse( CommandData responseData, CommandData requestData, string battleDecorations )
	{
			if (NetworkCommandsProcessor.ShowErrorIfExists(responseData))
				return;

			// The result arrives as a zipped string whose "commands" node is marked as a replay
			// and handed straight to the results screen.
			CommandData cmdData = BaseModel.UnZipCommandData( responseData.GetString( "result" ) );
			if (AppGlobalVariables.LoggingNetworkEnabled)
				Debug.Log("Unzipped replay:\n" + cmdData.ToJson());
			CommandData data = cmdData.GetCommandData("commands");
			data.SetBool( "isReplay", true );
			data.SetString( "battleDecorations", battleDecorations );

			BattleResultController.Instance.FinishBattleResponse( data );
		}

		/// <summary>
		/// Clears the sent flag, switches the base view back to the current player's first base if
		/// another base is shown, and stores the decorations name before playback begins.
		/// </summary>
		void OnPlayBattleRepeatResponse( CommandData responseData, CommandData requestData, string decorationsName )
		{
			GetBattleReplayCommandSent = false;
			if (!BaseView2.IsPlayersBase)
				BaseView2.SetShownPlayer(PlayerModel.CurrPlayer.Name, PlayerModel.CurrPlayer.GetBaseIdByIndex(0));

			BattleView.SetBattleDecorationsName( decorationsName );

		Instance.PlayReplay( responseData, decorationsName );
	}
	}
}
