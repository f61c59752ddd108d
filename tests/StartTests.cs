using System.Net;
using System.Net.Sockets;
using Aratog.GameServices.Common;
using Assets.Scripts.Accounts;
using Assets.Scripts.Authentication;
using EnginePlayer;
using UnityEngine;
using Xunit;

namespace AstroLords.Tests
{
    public class UtilsTests
    {
        [Fact]
        public void KeyByParamsJoinsValuesAndFormatsNullAsEmpty()
        {
            Assert.Equal("1__x", StringUtils.keyByParams(1, null, "x"));
        }
    }

    [Collection("PlayerLoop")]
    public class StartTests
    {
        [Fact]
        public void PlayerStartsGameApplicationWithItsManagersAndStopsItOnQuit()
        {
            PlayerLoop.Reset();
            var settings = new PlayerSettings();
            settings.Set("ConfigServer=http://127.0.0.1:" + ClosedPort());
            settings.Set("Server=Localhost");
            settings.Set("forEvvitra=false");
            Program.Start(settings);
            PlayerLoop.RunFrame();

            var context = GlobalContextManager.Current;
            Assert.NotNull(context.Get<IAccountManager>());
            Assert.NotNull(context.Get<IAuthenticationManager>());

            PlayerLoop.Run(5);
            Assert.Equal("login", Application.loadedLevelName);
            Assert.Equal("Tcp Connection State: False", LoginClient.Instance.View._tcpConnectionStateLabel.text);
            Application.Quit();
            PlayerLoop.RunFrame();

            Assert.True(PlayerLoop.HasQuit);
            Assert.Null(GlobalContextManager.Current);
        }

        // A port of this machine that nothing listens on: the master config request is refused.
        static int ClosedPort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
