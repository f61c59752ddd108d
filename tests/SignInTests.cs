/*
 * Covers both outcomes of login-and-password sign-in: the right password connects and gets the
 * player's data, and a wrong one reports AUTH_ERROR through the SetLoginPassword callback.
 */
using System;
using Assets.Scripts.AstroLords.Net;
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
                // Nullable so that null means the callback has not come yet, which RunUntil waits
                // on.
                bool? connected = null;
                ALNetwork.SetLoginPassword("pilot", "pilot-password", null);
                ALNetwork.Connect(success => connected = success);
                Frames.RunUntil(() => connected != null);
                Assert.True(connected.Value);
                Assert.True(ALNetwork.IsAuthenticated);

                CommandData serverReady = null;
                Action<CommandData> onServerReady = data => serverReady = data;
                // Hooked before sending so the answer cannot be missed, and unhooked once it
                // arrives so the handler does not stay on the shared processor instance.
                NetworkCommandsProcessor.Instance.OnServerReady += onServerReady;
                NetworkCommandsProcessor.SendToServer(NetworkCommandsProcessor.GetSendServerReadyCommand());
                Frames.RunUntil(() => serverReady != null);
                NetworkCommandsProcessor.Instance.OnServerReady -= onServerReady;

                Assert.True(serverReady.GetBool("success"));
                Assert.Equal("Pilot", serverReady.GetCommandData("personalData").GetString("name"));
                // The pilot account's data is expected to hold two bases.
                Assert.Equal(2, serverReady.GetArray("bases").Count);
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
                // The Connect result is ignored here; the refusal arrives through the callback
                // given to SetLoginPassword.
                ALNetwork.Connect(success => { });
                Frames.RunUntil(() => accepted != null);

                Assert.False(accepted.Value);
                Assert.Equal("AUTH_ERROR", error);
                Assert.False(ALNetwork.IsAuthenticated);
            }
        }
    }
}
