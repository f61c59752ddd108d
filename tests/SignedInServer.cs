using System;
using System.Collections.Generic;
using System.IO;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.AstroLords.Net;
using Assets.Scripts.Client;
using AstroLords.Configs;
using AstroLords.OortCloud;
using AstroLords.Player;
using AstroLords.Services;
using Astrolords.Datatypes;
using UnityEngine;
using Xunit;

namespace AstroLords.Tests
{
    /// <summary>
    /// The server started on free ports, the client's settings pointed at it, the master config
    /// and the version config read from it, the connection made from the master config and the
    /// password sign-in chosen.
    /// </summary>
    internal sealed class SignedInServer : IDisposable
    {
        readonly GameServer.Server _server;
        readonly string _changedData;

        /// <param name="changeData">
        /// Given a copy of the server's data folder to change before the server starts (the copy goes with
        /// Dispose). Its configs are then a version of their own, which the client downloads rather than
        /// taking those it keeps.
        /// </param>
        public SignedInServer(Action<string> changeData = null)
        {
            string data = GameServer.Server.DefaultDataFolder;
            if (changeData != null)
            {
                data = _changedData = Path.Combine(Path.GetTempPath(), "server-data-" + Guid.NewGuid().ToString("N"));
                foreach (string file in Directory.GetFiles(GameServer.Server.DefaultDataFolder, "*", SearchOption.AllDirectories))
                {
                    string copy = data + file.Substring(GameServer.Server.DefaultDataFolder.Length);
                    Directory.CreateDirectory(Path.GetDirectoryName(copy));
                    File.Copy(file, copy);
                }
                File.WriteAllText(Path.Combine(data, "config", "common", "configVersion.json"), "{\"config\":" + (2 + new System.Random().Next(1000000)) + "}");
                changeData(data);
            }
            _server = new GameServer.Server(data, 0, 0);
            PlayerLoop.Reset();
            _server.Start();
            if (MonoBehaviourInstance.Instance == null)
                new GameObject("network").AddComponent<MonoBehaviourInstance>();
            AppGlobalVariables.MasterConfigAdresses = new List<string> { _server.MasterConfigUrl };
            AppGlobalVariables.VersionForMasterConfig = "100";
            AppGlobalVariables.ZIP_TRAFFIC = true;

            bool? masterConfigRead = null;
            string error = null;
            NetworkClient.StartMasterConfigDownloading((success, e) =>
            {
                masterConfigRead = success;
                error = e;
            });
            Frames.RunUntil(() => masterConfigRead != null);
            Assert.True(masterConfigRead.Value, error);

            bool? versionRead = null;
            ConfigController.StartActualizeConfigVersion((success, e) => versionRead = success);
            Frames.RunUntil(() => versionRead != null);
            Assert.True(versionRead.Value);

            new ALNetwork(ConfigMaster.Instance.GetServerIPS(), ConfigMaster.Port, ConfigMaster.PolicyServerPort, false);
            ALNetwork.OnDataAsResponseReceived += NetworkClient.Instance.OnCommandDataReceivedFromServer;
            Assert.True(LoginController.SetAuthType(AuthType.LOGIN));
        }

        /// <summary>The connection signed in as the server's account pilot, through the client's login and password sign-in.</summary>
        public static void SignInAsPilot()
        {
            ALNetwork.SetLoginPassword("pilot", "pilot-password", null);
            ALNetwork.Connect(null);
            Frames.RunUntil(() => ALNetwork.IsAuthenticated);
        }

        /// <summary>
        /// The configs read from the server as the login's loading step reads them, in the language
        /// picked before it (the default one here). Unsigned, they
        /// switch the module system on (ConfigGeneralVisualization), which Dispose puts back.
        /// </summary>
        public void LoadConfigs()
        {
            Localization.InitLocalizationInstance();
            AppGlobalVariables.ClientLanguage = AppGlobalConstants.DefaultLang;
            bool loaded = false;
            Action onLoaded = () => loaded = true;
            ConfigController.Instance.OnDownloadConfigCompleteEvent += onLoaded;
            ConfigController.Instance.SetConfigStructs();
            ConfigController.Instance.DownloadConfigs();
            Frames.RunUntil(() => loaded);
            ConfigController.Instance.OnDownloadConfigCompleteEvent -= onLoaded;
        }

        /// <summary>
        /// The player of the server's data for a new player (changed first when asked), made as the
        /// sign-in's server-ready answer makes it and shown on its base (id 1); the data is returned.
        /// </summary>
        public static CommandData NewPlayer(Action<CommandData> change = null)
        {
            CommandData data = ServerData.Json(File.ReadAllText(Path.Combine(GameServer.Server.DefaultDataFolder, "newPlayer.json")));
            if (change != null)
                change(data);
            MakePlayer(data);
            return data;
        }

        /// <summary>
        /// The signed-in player made from the player's data, as the sign-in's server-ready answer makes it,
        /// its first base (id 1) shown.
        /// </summary>
        public static void MakePlayer(CommandData data)
        {
            PlayerModel.Reset("pilot");
            PlayerShortInfoManager.OnLogin();
            AstroLords.Clans.ClanController.OnLogin(data);
            typeof(PlayerModel).Assembly.GetType("AstroLords.Player.PlayerModelDeserializer").GetMethod("CreateOrUpdatePlayer").Invoke(null, new object[] {
                PlayerModel.CurrPlayerName, data, 0L, true });
            Show(PlayerModel.CurrPlayerName, 1);
        }

        /// <summary>The base of the player shown (BaseView2.SetShownPlayer), as an inspection shows another player's and leaving it the player's own.</summary>
        public static void Show(string player, long baseId)
        {
            typeof(PlayerModel).Assembly.GetType("AstroLords.Player.BaseView2").GetMethod("SetShownPlayer").Invoke(null, new object[] { player, baseId });
        }

        /// <summary>
        /// Runs a test of windows behind the sign-in: the desktop UI, as the program's settings give it (player.settings), the
        /// server's configs read (its data changed first when asked), the state that a sign-in leaves for the scenes, the
        /// server's new player (changed first when asked) shown on its base and a UI root for the popups; the scene is left
        /// and the UI put back after it. The test is given the player's data.
        /// </summary>
        public static void Windows(Action<CommandData> test, Action<CommandData> changePlayer = null, Action<string> changeData = null)
        {
            bool mobile = AppGlobalVariables.MobileUI;
            AppGlobalVariables.MobileUI = false;
            using (var server = new SignedInServer(changeData))
            {
                try
                {
                    new GameObject("classes").AddComponent<Assets.Scripts.Clean.GlobalClassesUpdater>();
                    server.LoadConfigs();
                    Frames.SignedIn();
                    CommandData data = NewPlayer(changePlayer);
                    new GameObject("ui").AddComponent<UIRoot>();
                    PopUpController.Instance.PopupsInitedNotBetweenScene = true;
                    test(data);
                }
                finally
                {
                    AppGlobalVariables.MobileUI = mobile;
                    Frames.LeaveScene();
                    PlayerLoop.SceneLoader = null;
                }
            }
        }

        /// <summary>
        /// Runs a test of windows (Windows) with the server's account pilot as the player: its data as the sign-in gives it, the
        /// player made from it, its bases registered (BaseModel.cs:558-567) and its premium services set up (:875) as the sign-in does them.
        /// The test is given the data.
        /// </summary>
        public static void Pilot(Action<CommandData> test)
        {
            Windows(newPlayer =>
            {
                CommandData data = ServerData.Account("pilot");
                MakePlayer(data);
                BasesService.instance.ClearBases();
                PlayerModel player = PlayerModel.CurrPlayer;
                foreach (CommandData description in data.GetArray("bases"))
                {
                    var model = player.GetBaseModel(description.GetLong("id"));
                    BasesService.instance.AddBase(description, model.Id, player.Id, model.Index, model.Name, model.Type,
                        new AstroLords.Domain.Base.BaseLocationInfo(model.Location.Longitude, model.Location.Latitude));
                }
                InitPremiumServices(data);
                test(data);
            });
        }

        /// <summary>
        /// The base scene loaded over a live connection (BaseClient.Start), the sign-in's answer already read (BaseClient.Start reads
        /// one that an earlier login left, and signs out).
        /// </summary>
        public static void LoadBase()
        {
            LoginClient.ServerReadyData = null;
            ALNetwork.Connect(null);
            Frames.RunUntil(() => ALNetwork.IsTCPConnected);
            bool loaded = false;
            Scene.LoadScene("base", false, false, () => loaded = true);
            Frames.RunUntil(() => loaded);
        }

        /// <summary>
        /// The Oort cloud scene loaded for the player, its diplomacy and Oort cloud read as the sign-in reads them
        /// (OortModel2.OnLogin; the test signs out of it with OortModel2.OnLogout).
        /// </summary>
        public static void LoadOortCloud(CommandData data)
        {
            BaseService<DiplomacyService>.instance.UpdateDiplomacy(data.GetCommandData("diplomacy"));
            OortModel2.OnLogin();
            bool loaded = false;
            Scene.LoadScene("oortCloud", false, false, () => loaded = true);
            Frames.RunUntil(() => loaded);
        }

        /// <summary>
        /// What the sign-in sets up that the diplomacy window reads (BaseModel.OnLogin, OnLoginAfterPlayerCreated): the player's
        /// diplomacy and own relation, its premium services and its sciences.
        /// </summary>
        public static void InitDiplomacy(CommandData data)
        {
            BaseService<DiplomacyService>.instance.UpdateDiplomacy(data.GetCommandData("diplomacy"));
            DiplomacyService.OnLoginAfterPlayerCreated();
            InitPremiumServices(data);
            ScienceService.instance.OnLogin();
            ScienceService.instance.OnServerReady(data);
        }

        /// <summary>The player's premium services, as the sign-in sets them up (BaseModel.OnLogin).</summary>
        public static void InitPremiumServices(CommandData data)
        {
            typeof(Assets.Scripts.Base.Logic.BaseModel).GetMethod("InitPremiumServices", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)
                .Invoke(null, new object[] { data });
        }

        /// <summary>The player logged in or out as BaseModel.OnLogin and OnLogout leave it (BaseModel._loggedIn).</summary>
        public static void SetLoggedIn(bool loggedIn)
        {
            typeof(Assets.Scripts.Base.Logic.BaseModel).GetField("_loggedIn", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)
                .SetValue(null, loggedIn);
        }

        public void Dispose()
        {
            AppGlobalVariables.isUseModuleSystem = false;
            ALNetwork.OnDataAsResponseReceived -= NetworkClient.Instance.OnCommandDataReceivedFromServer;
            ALNetwork.Disconnect();
            // The client's commands that wait for this server's answer go with it (as a sign-out drops them, BaseModel.cs:951).
            ServerData.Waiting().Clear();
            _server.Dispose();
            if (_changedData != null)
                Directory.Delete(_changedData, true);
        }
    }
}
