using System;
using System.Collections.Generic;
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
                ServerData.Answer(ServerCommand.ListAuthTypesPerUser, a => { a.SetString("APPLE", "gc-1"); a.SetString("IFA", "dev-1"); });

                Assert.True(listed);
                Assert.True(model.AuthorizationMethodExists(AuthType.APPLE_GAMECENTER));
                Assert.Equal("dev-1", model.GetAuthorizationMethodIdentifier(AuthType.DEVICE));
                Assert.False(model.AuthorizationMethodExists(AuthType.LOGIN));

                AccountSettingsController.SendSetLogin("ace", "secret", success => linked = success);
                CommandData request = ServerData.Answer(ServerCommand.LinkAuthentication, a => { });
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
