/*
 * Wraps the game's network layer as a singleton. It downloads and parses the master config, sets
 * up ALNetwork with the server addresses and ports from ConfigMaster, and feeds ALNetwork's
 * responses into the command processor. Outgoing commands go through PutInQueue, which stamps a
 * messageId that CalcLag later uses to look up the send time of pending shot commands. Delays of
 * answered shot commands are kept in a bounded list from which the lag figures are computed.
 * DoFixedUpdate decides when the reconnect popup is shown.
 */
using System;
using Astrolords.Datatypes;
using UnityEngine;
using Assets.Scripts.Utilities;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.AstroLords.Net;
using System.Net.Sockets;
using System.Collections.Generic;
using System.IO;
using Assets.Scripts.Utilities.Logging;
using Assets.Scripts.Client.Data;
using System.Net;
using AstroLords.Net;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using Assets.Scripts.Utilities.Testing;
using ICSharpCode.SharpZipLib.Zip.Compression;

namespace Assets.Scripts.Client
{
	/// <summary>
	/// Pairs a sent command with the client time at which it was sent.
	/// </summary>
	public class CommandContainer
	{
		public long SentClientTime;
		public CommandData SentCommandData;
		public CommandContainer(long time, CommandData data)
		{
			SentClientTime = time;
			SentCommandData = data;
		}
	}

    public class NetworkClient
    {
		#region Const
		public static event Action OnLostConnection;
		public const bool ProblemsWithConnection = false;
        private const float SocketTimeout = 1f;
        /// <summary>
        /// A scratch buffer of UnzipBufferSize bytes (5 MB), allocated once for the single
        /// instance.
        /// </summary>
        private readonly byte[] _buffer = new byte[UnzipBufferSize];
        private float _lastHeartbeatTime;
        private Dictionary<ServerCommand, System.Action<CommandData>> _eventHandlerMap;
        private const float HeartbeatDelay = 20f; // seconds
        private const long UnzipBufferSize = 5242880; // 5 Megabyte
        private Inflater _decompresser;
        private bool TryingToGetConfigMaster;
        private static readonly NetworkClient SingletonInstance = new NetworkClient();
        #endregion

        #region PublicMethods
        private NetworkClient()
        {
            // Starting at minus the delay lets the first heartbeat check pass at once: at time 0,
            // 0 - (-20) = 20, which is not below 20.
            _lastHeartbeatTime = -HeartbeatDelay;

            // Seeds Unity's random generator with the current millisecond (0 to 999), which also
            // varies the query suffixes added to config URLs.
            UnityEngine.Random.seed = DateTime.Now.Millisecond;
        }

        #region Properties 
        public static ConfigMaster conf;

        public event System.Action OnRestoreConnection;
      
        public bool IsConnected
        {
            get
            {
                return ALNetwork.IsTCPConnected;
            }
        }

        public static bool IsConnecting
        {
            get
            {
                return ALNetwork.IsTCPConnecting;
            }
        }
        #endregion

        public static NetworkClient Instance
        {
            get
            {
                return SingletonInstance;
            }
        }

        private static DateTime startWaitMasterConfig;

        public bool ConfigMasterWasDownloaded = false;

        /// <summary>
        /// Handles the result of the download coroutine. A null www means the download gave up, and
        /// its error is passed on; otherwise the text is parsed into ConfigMaster. onResponse gets
        /// true only after the config parses without an error and the server and port are copied
        /// into AppGlobalVariables. Empty text and a config error both report false and leave
        /// ConfigMasterWasDownloaded false.
        /// </summary>
        private static void ParseMasterConfig(WWWExtension www, string error, System.Action<bool, string> onResponse)
        {
            if (www != null)
            {
                // The trying flag is cleared as soon as a response arrives, even if its text later
                // turns out empty or invalid.
                Instance.TryingToGetConfigMaster = false;

                if (www.Text == string.Empty)
                {
                    Debug.LogError("Config master downloaded, but is empty");
                    if (onResponse != null)
                    {
                        onResponse(false, "UNSUPPORTED_REQUEST");
                    }
                    return;
                }

                CommandData data = null;
                data = CommandDataConverter.FromJsonStringToCommandData(www.Text, "parsing master config");

                conf = new ConfigMaster(data);
                if (!string.IsNullOrEmpty(conf.Error))
                {
                    if (onResponse != null)
                    {
                        onResponse(false, conf.Error);
                    }
                    return;
                }

                AppGlobalVariables.ConfigServer = ConfigMaster.ConfigServer;
                AppGlobalVariables.Port = ConfigMaster.Port;

                Instance.ConfigMasterWasDownloaded = true;

                Debug.Log("Master config download time = " + (DateTime.Now - startWaitMasterConfig));
            }
            else
            {
                if (onResponse != null)
                {
                    onResponse(false, error);
                }
                return;
            }

            if (onResponse != null)
            {
                onResponse(true, string.Empty);
            }
        }
        public static void StartMasterConfigDownloading(System.Action<bool, string> onResponse)
        {
            Instance.TryingToGetConfigMaster = true;

            startWaitMasterConfig = DateTime.Now;

            List<string> urls = new List<string>();

            // Each address gets a random query suffix from 0 to 999999 (for example url?483920),
            // so every request URL differs.
            if (AppGlobalVariables.MasterConfigAdresses != null && AppGlobalVariables.MasterConfigAdresses.Count > 0)
            {
                foreach (string url in AppGlobalVariables.MasterConfigAdresses)
                {
                    urls.Add(url + "?" + UnityEngine.Random.Range(0, 1000000));
                }
            }
            else
            {
                urls.Add(AppGlobalVariables.ConfigServer + "/config/master/configMaster.json?" + UnityEngine.Random.Range(0, 1000000)); //На всякий случай, если конфиг не с ГуглДиска, а с ОС, лучшего варианта нет
            }

            Instance.ConfigMasterWasDownloaded = false;
            // The download runs as a coroutine on a shared MonoBehaviour, so this method returns
            // at once and onResponse fires later from ParseMasterConfig.
            MonoBehaviourInstance.Instance.StartCoroutine(DownloadingMasterConfig(urls, (WWWExtension www, string error) =>
                {
                    ParseMasterConfig(www, error, onResponse);
                }
            ));
        }

        /// <summary>
        /// Starts at a random URL and cycles through the list with wraparound, making one download
        /// per try until one comes back without an error. After each try the counter is checked
        /// first: once it reaches MasterConfigDownloadTryCount, the callback gets null and the
        /// tries-exceeded error. With 3 URLs, a start of 2 and a limit of 5, the URLs tried are 2,
        /// 0, 1, 2, 0.
        /// </summary>
        private static System.Collections.IEnumerator DownloadingMasterConfig(List<string> urls, System.Action<WWWExtension, string> onMasterConfigDownloaded)
        {
            int tryInd = 0;
            int currUrlInd = UnityEngine.Random.Range(0, urls.Count);

            WWWExtension www;
            do
            {
                string currUrl = urls[currUrlInd];

                Debug.Log("Downloading master config from " + currUrl);
                www = new WWWExtension(currUrl, 3f, 5);
                yield return MonoBehaviourInstance.Instance.StartCoroutine(www.Downloading());

                tryInd++;
                currUrlInd = (currUrlInd + 1) % urls.Count;
                if (tryInd >= AppGlobalConstants.MasterConfigDownloadTryCount)
                {
                    string error = "MASTER_CONFIG_DOWNLOAD_TRIES_COUNT_EXCEEDED";
                    Debug.Log("Tried to download master config " + tryInd + " times with no luck");
                    Instance.TryingToGetConfigMaster = false;
                    onMasterConfigDownloaded(null, error);
                    yield break;
                }
                else if (!string.IsNullOrEmpty(www.Error))
                {
                    Debug.Log("Downloading error = " + www.Error);
                }
            }
            while (!string.IsNullOrEmpty(www.Error));

            if (string.IsNullOrEmpty(www.Error))
            {
                onMasterConfigDownloaded(www, string.Empty);
            }
            else
            {
                onMasterConfigDownloaded(null, www.Error);
            }
        }

        /// <summary>
        /// Forwards ALNetwork.Connect's success flag with an empty error string, just like the
        /// instance Connect method.
        /// </summary>
        public static void ConnectIfNotConnected(System.Action<bool, string> onResponse)
        {
            ALNetwork.Connect(success =>
                {
                    if (onResponse != null)
                    {
                        onResponse(success, string.Empty);
                    }
                });
        }

        #region UpdateNetworkBalancer
        private const float ReconnectWindowShowingDelay = 0.5f;
        private float _startWaitingReconnectTime = float.PositiveInfinity;

        /// <summary>
        /// Shows the reconnect popup only once the restoring state has lasted more than 0.5 s of
        /// real time, outside the login scene, not during a balancer change, and with no alert
        /// showing. The first qualifying call only records the start time, and any non-qualifying
        /// call resets it to infinity, so the wait starts over. Every qualifying call after the
        /// delay calls the popup again.
        /// </summary>
        public void DoFixedUpdate()
        {
            if (ALNetwork.IsRestoringConnection && !ALNetwork.IsChangingBalancers && !AlertWithButton.Shown && Scene.CurrentSceneName != "login")
            {
                if (float.IsInfinity(_startWaitingReconnectTime))
                    _startWaitingReconnectTime = Time.realtimeSinceStartup;
                else if (_startWaitingReconnectTime + ReconnectWindowShowingDelay < Time.realtimeSinceStartup)
                {
                    PopUpController.Instance.showReconnectMessage();
                }
            }
            else
            {
                _startWaitingReconnectTime = float.PositiveInfinity;
            }
        }
        #endregion

        private bool CheckIfConnectionAllRight()
		{
			WebClient webClient = null;
			System.IO.Stream stream = null;
			try{
				webClient = new WebClient();
				stream = webClient.OpenRead("http://www.google.com");
				return true;
			}
			catch (Exception)
			{
				return false;
			}
			finally{
				if(webClient != null)
					webClient.Dispose();
				if(stream != null)
					stream.Dispose();
			}
		}

        /// <summary>
        /// While disconnected, the command is logged and dropped rather than queued; otherwise it
        /// gets a messageId and is sent through ALNetwork.
        /// </summary>
        public void PutInQueue(CommandData data)
        {
            if (!IsConnected)
            {
                Debug.Log("Failed to put message in queue, main connection not connected: command = \n" + data.ToJson());
                return;
            }

            AddMessageIdIfNeeded(data);

            ALNetwork.Send(data);
        }

        /// <summary>
        /// An existing messageId is kept; otherwise a new GUID string gives each message a distinct
        /// id, which CalcLag uses to look up send times.
        /// </summary>
        private static void AddMessageIdIfNeeded(CommandData data)
        {
            if (!data.ContainsKey("messageId"))
            {
                data.SetString("messageId", System.Guid.NewGuid().ToString());
            }
        }

        /// <summary>
        /// Sends at most one heartbeat per 20 seconds of real time while connected, going through
        /// NetworkCommandsProcessor rather than PutInQueue.
        /// </summary>
        private void SendHeartbeatIfTimeIsRight()
        {
            if (!IsConnected)
                return;

            if (Time.realtimeSinceStartup - _lastHeartbeatTime < HeartbeatDelay)
                return;

            _lastHeartbeatTime = Time.realtimeSinceStartup;
            CommandData heartbeatCommand = new CommandData(ServerCommand.Heartbeat);
            NetworkCommandsProcessor.SendToServer(heartbeatCommand);
        }


        /// <summary>
        /// Starts from the most recent recorded shot delay, then raises it to the age of any shot
        /// command still awaiting a reply, computed as the current client tick minus its send time.
        /// For example, a last delay of 80 and a pending shot sent 120 ago give 120.
        /// </summary>
        public int CalcLag()
        {
            double maxTime = 0;
            
			if(BattleEventWaitingTimes.Count > 0)
				maxTime = (int) BattleEventWaitingTimes[BattleEventWaitingTimes.Count - 1];

			foreach(CommandData commandData in ALNetwork.CommandsUnderWaiting)
			{
				if(commandData.GetServerCommand() != ServerCommand.Shoot)
					continue;
				double currLag = AppGlobalVariables.ClientTick - ALNetwork.GetSentTime(commandData.GetString("messageId"));
				if(currLag > maxTime)
					maxTime = currLag;
			}
            
            return (int) maxTime;
        }

        /// <summary>
        /// Scans the recorded shot delays for their range. With no samples, min stays at
        /// int.MaxValue and is then reset to 0, so both come back as 0.
        /// </summary>
        public void GetMinMaxLag(out int min, out int max) {
            min = int.MaxValue;
            max = 0;
            foreach (var item in BattleEventWaitingTimes) {
                if (item < min) {
                    min = (int)item;
                }

                    if (item > max) {
                        max = (int)item;
                    }

            }

            if (min == int.MaxValue) {
                min = 0;
            }
        }

        public void ClearWaitingTimes() {
            BattleEventWaitingTimes.Clear();
        }

        /**
         * Обработка ответа 
         * delay задержка отправки запроса для request. Для команд сообщения от сервера она ноль
         * */
		public void OnCommandDataReceivedFromServer(CommandData commandData, CommandData requestData, long delay)
		{
		    // The steps run in this order: validate the packet, sync server time (only outside
		    // battle), log failed requests with the password hidden, record statistics, then
		    // process the command. Only responses to a request add shot delays and trim the
		    // history.
		    if (!commandData.ContainsServerCommand())
		    {
		        Debug.LogError("Invalid packet from server");
		        return;
		    }

			if(!BattleClient.BattleEntered)
				AppGlobalVariables.SyncWithServerTime(commandData.GetLong("servt"));

			// A missing success key counts as failure, so only a failed response that answers a
			// request gets logged.
			bool isSuccess = commandData.ContainsKey("success") && commandData.GetBool("success");
			if(!isSuccess && requestData != null)
			{
				NetworkCommands.HidePassword(requestData);
				AppUtils.HugeLog("ERROR FROM SERVER SENT" + requestData.ToJson() + "RESEAVE" + commandData.ToJson());
			}
			CommandsStatistics.OnCommandReceived(commandData, delay);
            NetworkCommandsProcessor.Instance.ProcessServerCommand(commandData, requestData);
			if (requestData != null)
			{
				ServerCommand commandToServer = commandData.GetServerCommand();
				if(commandToServer == ServerCommand.Shoot)
				{
					BattleEventWaitingTimes.Add(delay);
				}
				// Removes the oldest entries from the front so at most 50 samples remain; a 51st
				// sample drops the first.
				while(BattleEventWaitingTimes.Count > 50)
					BattleEventWaitingTimes.RemoveAt(0);
			}
		}
		
		public void Connect(Action<bool, string> onResponse)
		{
            ALNetwork.Connect(success =>
                {
                    if(onResponse != null)
                        onResponse(success, string.Empty);
                });
		}

		/// <summary>
		/// Accepts a server certificate only when SSL validation reported no errors.
		/// </summary>
		public static bool TrustAllCertificatesCallback(object sender, X509Certificate cert, X509Chain chain, SslPolicyErrors errors)
		{
			return errors == SslPolicyErrors.None;
		}

        /// <summary>
        /// Looks the domain up in the loaded address list. An unknown domain skips the switch but
        /// still calls onChangeServer. The port is updated only when ALNetwork reports a successful
        /// balancer change, and the callback runs either way.
        /// </summary>
        public void ChangeServer(string domain, int port, System.Action onChangeServer = null)
        {
            int index = AppGlobalVariables.RandomIpLoader.AddressList.IndexOf(domain);
            if (index == -1)
            {
                if (onChangeServer != null)
                {
                    onChangeServer();
                }
                return;
            }

            ALNetwork.ChangeBalancer(index, success =>
                {
                    if (success)
                    {
                        AppGlobalVariables.Port = port;
                    }

                    if (onChangeServer != null)
                    {
                        onChangeServer();
                    }
                });
        }

        #region Network initialisation
        /// <summary>
        /// Builds the address loader from ConfigMaster's server IPs, makes it global, and sets up
        /// ALNetwork with those addresses and ports. Event handlers are attached only when
        /// InitIfNeeded returns true.
        /// </summary>
        public static void InitNetwork()
        {
            RandomIpFromURLLoader ipLoader = new RandomIpFromURLLoader(ConfigMaster.Instance.GetServerIPS());
            AppGlobalVariables.SetIPLoader(ipLoader);

            bool initialisationResult = ALNetwork.InitIfNeeded(ipLoader.AddressList, ConfigMaster.Port, ConfigMaster.PolicyServerPort, AppGlobalVariables.LoggingNetworkEnabled);
            if (initialisationResult)
            {
                ALNetwork.OnConnectionRestoreFailed += () =>
                    {
                    };

                ALNetwork.OnDataAsResponseReceived += Instance.OnCommandDataReceivedFromServer;
                ALNetwork.OnAuthRestored += (success, error) =>
                    {
                        // An EXPIRED_SESSION failure on auth restore shows a popup whose
                        // confirmation logs the player out; other failures are not handled here.
                        if (!success && error == "EXPIRED_SESSION")
                        {
                            AgreePopUP.Show(() =>
                                {
                                    Assets.Scripts.Base.Logic.BaseModel.LogOut(false, true, true, null);
                                }, AstroLordsLocalization.getValue(error), "AGREEPOPUP", "SHOP_BTN_OK");
                        }
                    };
            }
        }
        #endregion
        // ---------------------------------------------Battle something--------------------------------------------------
        private List<double> BattleEventWaitingTimes = new List<double>();
        #endregion
    }
}
