/*
 * Relays battle-related server messages to static Action hooks that battle code subscribes to, and
 * during replays it supplies recorded data instead of talking to the server. Init subscribes to
 * NetworkCommandsProcessor.Instance events only once, guarded by _inited. Destroy unsubscribes and
 * resets the guard so that Init can run again. The Send methods either forward requests to the
 * server or, when a replay is playing, take config and data from BattleRepeatController and raise
 * the same hooks directly, so listeners get the same callbacks in both modes.
 */
using System;
using Astrolords.Datatypes;
using NetworkCommandsProcessor = Assets.Scripts.AstroLords.Net.NetworkCommandsProcessor;

namespace Battle
{
    public class BattleNetworkCommandsProcessor
    {
        /// <summary>
        /// These are plain public static delegates that may have no subscriber, which is why every
        /// handler checks for null before invoking.
        /// </summary>
        public static Action<CommandData> OnBattleEvent;
        public static Action<CommandData> OnGetConfig;
        public static Action<CommandData> OnGetData;
        public static Action<CommandData> OnBattleAwaken;
        public static Action<CommandData> OnBattleResults;

        private static bool _inited = false;

        public static void Init()
        {
            if (_inited)
                return;
            _inited = true;
            NetworkCommandsProcessor.Instance.OnGetConfig += OnGetConfigHandler;
            NetworkCommandsProcessor.Instance.OnGetData += OnGetDataHandler;
            NetworkCommandsProcessor.Instance.OnBattleEvent += OnBattleEventHandler;
            NetworkCommandsProcessor.Instance.OnBattleAwaken += OnBattleAwakenHandler;
            NetworkCommandsProcessor.Instance.FinishBattleResponse += OnBattleResultsReceivedHandler;
        }

        private static void OnGetConfigHandler(CommandData data)
        {
            if (OnGetConfig != null)
            {
                OnGetConfig(data);
            }
        }

        private static void OnGetDataHandler(CommandData data)
        {
            if (OnGetData != null)
            {
                OnGetData(data);
            }
        }

        private static void OnBattleEventHandler(CommandData data)
        {
            if (OnBattleEvent != null)
            {
                OnBattleEvent(data);
            }
        }

        /// <summary>
        /// The awaken hook is raised with null rather than the received data, so its listeners
        /// receive no payload.
        /// </summary>
        private static void OnBattleAwakenHandler(CommandData data)
        {
            if (OnBattleAwaken != null)
            {
                OnBattleAwaken(null);
            }
        }

        private static void OnBattleResultsReceivedHandler(CommandData data)
        {
            if (OnBattleResults != null)
            {
                OnBattleResults(data);
            }
        }

        /// <summary>
        /// Raises the awaken hook locally with null, and no server message is involved.
        /// </summary>
        public static void SendBattlePreAwaken()
        {
            if (OnBattleAwaken != null)
            {
                OnBattleAwaken(null);
            }
        }

        public static void Destroy()
        {
            _inited = false;
            NetworkCommandsProcessor.Instance.OnGetConfig -= OnGetConfigHandler;
            NetworkCommandsProcessor.Instance.OnGetData -= OnGetDataHandler;
            NetworkCommandsProcessor.Instance.OnBattleEvent -= OnBattleEventHandler;
            NetworkCommandsProcessor.Instance.OnBattleAwaken -= OnBattleAwakenHandler;
            NetworkCommandsProcessor.Instance.FinishBattleResponse -= OnBattleResultsReceivedHandler;
        }

        /// <summary>
        /// Feeds locally supplied results through the same path as the server's
        /// FinishBattleResponse.
        /// </summary>
        public static void SendBattleResults(CommandData data)
        {
            OnBattleResultsReceivedHandler(data);
        }

        /// <summary>
        /// In a live battle only onResponse travels with the request. In a replay the recorded
        /// config goes to both OnGetConfig and onResponse, with null as the second argument.
        /// </summary>
        public static void SendGetConfig(long capId, NetworkCommands.SendToServerResponseDelegate onResponse)
        {
            if (!BattleRepeatController.ReplayIsPlaying)
            {
                NetworkCommandsProcessor.Instance.SendGetConfig(capId, onResponse);
            }
            else
            {
                var data = BattleRepeatController.Instance.PopBattleConfig();
                if (OnGetConfig != null)
                {
                    OnGetConfig(data);
                }
                if (onResponse != null)
                {
                    onResponse(data, null);
                }
            }
        }

        /// <summary>
        /// During a replay battleId is ignored, and OnGetData receives the recorded battle data.
        /// </summary>
        public static void SendGetData(string battleId)
        {
            if (!BattleRepeatController.ReplayIsPlaying)
            {
                NetworkCommandsProcessor.Instance.SendGetData(battleId);
            }
            else
            {
                if (OnGetData != null)
                {
                    OnGetData(BattleRepeatController.Instance.GetBattleData());
                }
            }
        }

        /// <summary>
        /// Replayed events enter the same handler as live server events, so subscribers cannot tell
        /// the two apart.
        /// </summary>
        public static void ReceiveBattleCommandFromReplay(CommandData data)
        {
            OnBattleEventHandler(data);
        }

        /// <summary>
        /// The command is built in both modes, but during a replay nothing is sent and
        /// OnSyncronizeResponse is never called.
        /// </summary>
        public static void SendBattleSyncronize(NetworkCommands.SendToServerResponseDelegate OnSyncronizeResponse)
        {
            var command = new CommandData(ServerCommand.BattleSyncronize);
            if (!BattleRepeatController.ReplayIsPlaying)
            {
                command.SetString("battleId", BattleClient.EnteredBattleId);
            }

            if (!BattleRepeatController.ReplayIsPlaying)
            {
                NetworkCommandsProcessor.SendToServer(command, OnSyncronizeResponse);
            }
        }
    }
}
