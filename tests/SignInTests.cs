using System;
using System.Collections.Generic;
using System.Threading;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.AstroLords.Net;
using Assets.Scripts.Client;
using AstroLords.Configs;
using Astrolords.Datatypes;
using UnityEngine;
using Xunit;

namespace AstroLords.Tests
{
    /// <summary>
    /// Sign-in through the game server stand-in on 127.0.0.1, in the steps the login scene takes:
    /// the master config and the version config from its HTTP side, then the sign-in method, the
    /// login and password and the connection, then the server-ready command.
    /// </summary>
    [Collection("PlayerLoop")]
    public class SignInTests
    {
        [Fact]
        public void LoginAndPasswordSignInGetsTheServerReadyAnswerWithThePlayersData()
        {
            using (var server = new SignedInServer())
            {
                bool? connected = null;
                ALNetwork.SetLoginPassword("pilot", "pilot-password", null);
                ALNetwork.Connect(success => connected = success);
                Frames.RunUntil(() => connected != null);
                Assert.True(connected.Value);
                Assert.True(ALNetwork.IsAuthenticated);

                CommandData serverReady = null;
                Action<CommandData> onServerReady = data => serverReady = data;
                NetworkCommandsProcessor.Instance.OnServerReady += onServerReady;
                NetworkCommandsProcessor.SendToServer(NetworkCommandsProcessor.GetSendServerReadyCommand());
                Frames.RunUntil(() => serverReady != null);
                NetworkCommandsProcessor.Instance.OnServerReady -= onServerReady;

                Assert.True(serverReady.GetBool("success"));
                Assert.Equal("Pilot", serverReady.GetCommandData("personalData").GetString("name"));
                Assert.Equal(1, serverReady.GetArray("bases").Count);
            }
        }

        [Fact]
        public void WrongPasswordIsRefusedWithTheSignInError()
        {
            using (var server = new SignedInServer())
            {
                bool? accepted = null;
                string error = null;
                ALNetwork.SetLoginPassword("pilot", "not-the-password", (success, e) =>
                {
                    accepted = success;
                    error = e;
                });
                ALNetwork.Connect(success => { });
                Frames.RunUntil(() => accepted != null);

                Assert.False(accepted.Value);
                Assert.Equal("AUTH_ERROR", error);
                Assert.False(ALNetwork.IsAuthenticated);
            }
        }

        /// <summary>
        /// The server started on free ports, the client's settings pointed at it, the master config
        /// and the version config read from it, the connection made from the master config and the
        /// password sign-in chosen.
        /// </summary>
        sealed class SignedInServer : IDisposable
        {
            readonly GameServer.Server _server = new GameServer.Server(GameServer.Server.DefaultDataFolder, 0, 0);

            public SignedInServer()
            {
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

            public void Dispose()
            {
                ALNetwork.OnDataAsResponseReceived -= NetworkClient.Instance.OnCommandDataReceivedFromServer;
                ALNetwork.Disconnect();
                _server.Dispose();
            }
        }
    }
}
