using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using Assets.Scripts.AstroLords.Config;
using AstroLords.AccountSettings;
using Astrolords.Datatypes;
using UnityEngine;
using Xunit;

namespace AstroLords.Tests
{
    [Collection("PlayerLoop")]
    public class AccountTests
    {
        // Waits for the request to be sent (the connection stays closed) and hands the answer to
        // the connection's commands through their own emulation entry.
        static CommandData Answer(ServerCommand command, Action<CommandData> fill)
        {
            var deadline = DateTime.UtcNow.AddSeconds(10);
            CommandData request;
            while ((request = ALNetwork.CommandsUnderWaiting.FirstOrDefault(c => c.GetServerCommand() == command)) == null)
            {
                Assert.True(DateTime.UtcNow < deadline, "not sent");
                PlayerLoop.RunFrame();
                Thread.Sleep(5);
            }
            var answer = new CommandData(command);
            answer.SetString("messageId", request.GetString("messageId"));
            answer.SetBool("success", true);
            fill(answer);
            object network = typeof(ALNetwork).GetField("_instance", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            var commands = (NetworkCommands)typeof(ALNetwork).GetField("_commands", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(network);
            commands.EmulateReceivingData(answer.ToJson());
            return request;
        }

        [Fact]
        public void LinkedSignInMethodsAreReadUnderTheServersNamesAndALinkedLoginJoinsThem()
        {
            PlayerLoop.Reset();
            if (MonoBehaviourInstance.Instance == null)
                new GameObject("loop").AddComponent<MonoBehaviourInstance>();
            new ALNetwork(new List<string> { "127.0.0.1" }, 9, 9, false);
            AuthMethodsModel.ResetCurrPlayerInstance();
            AuthMethodsModel model = AuthMethodsModel.CurrPlayerInstance;
            try
            {
                bool? listed = null, linked = null;
                AccountSettingsController.SendGetAuthMethods(success => listed = success);
                Answer(ServerCommand.ListAuthTypesPerUser, a => { a.SetString("APPLE", "gc-1"); a.SetString("IFA", "dev-1"); });

                Assert.True(listed);
                Assert.True(model.AuthorizationMethodExists(AuthType.APPLE_GAMECENTER));
                Assert.Equal("dev-1", model.GetAuthorizationMethodIdentifier(AuthType.DEVICE));
                Assert.False(model.AuthorizationMethodExists(AuthType.LOGIN));

                AccountSettingsController.SendSetLogin("ace", "secret", success => linked = success);
                CommandData request = Answer(ServerCommand.LinkAuthentication, a => { });
                Assert.Equal("ace", request.GetString("name"));
                Assert.True(linked);
                Assert.Equal("ace", model.GetAuthorizationMethodIdentifier(AuthType.LOGIN));
            }
            finally
            {
                ALNetwork.Disconnect();
                AuthMethodsModel.ResetCurrPlayerInstance();
            }
        }
    }
}
