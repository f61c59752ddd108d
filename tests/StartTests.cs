/*
 * Holds a small StringUtils check and a start-up test. Program.Start runs with settings that send
 * the config server to a closed local port; frames then run until the login scene shows, and
 * Application.Quit must empty the game application's service container. Services reaches that
 * container's dictionary through a chain of private fields by reflection, so if any field name in
 * the chain changes, GetField returns null and the test fails.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using Aratog.GameServices.Applications;
using Aratog.GameServices.Common;
using Aratog.GameServices.Contextual;
using Assets.Scripts;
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
            // Values are joined with underscores and null is written as nothing, so 1, null, x
            // gives 1__x.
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

            var services = Services();
            Assert.IsType<AccountManager>(services[typeof(IAccountManager)]);
            Assert.IsType<Assets.Scripts.Authentication.AuthenticationManager>(services[typeof(IAuthenticationManager)]);

            PlayerLoop.Run(5);
            Assert.Equal("login", Application.loadedLevelName);
            // With the config request refused, the login scene is expected to show the TCP
            // connection as False.
            Assert.Equal("Tcp Connection State: False", LoginClient.Instance.View._tcpConnectionStateLabel.text);
            Application.Quit();
            PlayerLoop.RunFrame();

            Assert.True(PlayerLoop.HasQuit);
            // This is the same dictionary read before the quit, so it must be emptied in place.
            Assert.Empty(services);
        }

        // The services that the game application's context holds, read from the fields that hold them.
        static Dictionary<Type, object> Services()
        {
            object application = Field(typeof(GameApplication), UnityEngine.Object.FindObjectOfType<GameApplication>(), "_gameApplication");
            object context = Field(typeof(ApplicationBase), application, "_context");
            object container = Field(typeof(GlobalContextBase), context, "_container");
            return (Dictionary<Type, object>)Field(typeof(SimpleIocContainer), container, "_instances");
        }

        static object Field(Type type, object owner, string name)
        {
            return type.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        // A port of this machine that nothing listens on: the master config request is refused.
        static int ClosedPort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            // Stopping at once leaves a port that was just free and that nothing listens on, so a
            // request to it is refused.
            listener.Stop();
            return port;
        }
    }
}
