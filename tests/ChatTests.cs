using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Text;
using Arena;
using Assets.Scripts.Client;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.AstroLords.Net;
using Assets.Scripts.Utilities;
using AstroLords.Player;
using Astrolords.Datatypes;
using UnityEngine;
using Xunit;

namespace AstroLords.Tests
{
    [Collection("PlayerLoop")]
    public class ChatTests
    {
        /// <summary>
        /// The command is processed synchronously, so the message captured during the call is the
        /// one this JSON made. The result is null if the push raised no new message.
        /// </summary>
        static ChatMessage Push(string json)
        {
            ChatMessage received = null;
            System.Action<ChatMessage> onNew = message => received = message;
            ChatController.OnNewMessage += onNew;
            CommandData data = CommandDataConverter.FromJsonStringToCommandData(json, "chat");
            data.SetCommand(ServerCommand.PushChatMessage);
            NetworkCommandsProcessor.Instance.ProcessServerCommand(data, null);
            ChatController.OnNewMessage -= onNew;
            return received;
        }

        [Fact]
        public void PrivateMessagesBothWaysShareOneTalkAndOtherLanguagesCanBeMutedInTheBroadcast()
        {
            PlayerLoop.Reset();
            AstroLordsLocalization.updateLanguage();
            new UserConfig(CommandDataConverter.FromJsonStringToCommandData("{\"storageCapacity\":10,\"lordSlotsInitialCount\":1}", "chat"));
            // The player and the arena list are made only when missing, because an earlier test in
            // the collection may already have made them.
            if (PlayerModel.CurrPlayer == null)
                PlayerModel.AddPlayer("pilot", false, true);
            if (ArenaModel.PlayersListObservable == null)
                ArenaModel.Reset();
            // Saved so the finally can put back the shared setting that this test switches both
            // ways.
            bool otherLangsMuted = SettingsController.GetSetting(SettingsController.SettingsEnum.ChatOtherLangsMuted);
            ChatController.OnLogin();
            try
            {
                string me = PlayerModel.CurrPlayerName;
                Push("{\"type\":1,\"from\":\"Ann\",\"to\":\"" + me + "\",\"body\":\"hi\",\"date\":100}");
                // Our own line comes back addressed to her: it joins the same talk.
                Push("{\"type\":1,\"from\":\"" + me + "\",\"to\":\"ANN\",\"body\":\"yo\",\"date\":200}");
                // A broadcast message; its shown text drops the leading "xx%$", which the
                // assertions below check.
                ChatMessage hola = Push("{\"type\":0,\"from\":\"Bob\",\"body\":\"xx%$hola\",\"date\":300}");

                // The talk was stored under "Ann" and "ANN" yet is found under "ann", so private
                // channels match names regardless of case.
                ChatChanel talk = ChatModel.GetPrivateChannel("ann");
                Assert.Equal(new[] { "hi", "yo" }, talk.MessagesList.ConvertAll(m => m.TextMessage));
                // The talk's time is the date of its latest message, the reply sent at 200.
                Assert.Equal(200, talk.LastMessageTime);
                Assert.Same(ChatModel.BroadcastChannel, hola.SubscriberToMessage);
                Assert.Equal("hola", hola.TextMessage);

                ChatController.SetOtherLangsMuted(false);
                // Muting other languages hides the broadcast line while the private line stays
                // shown.
                Assert.True(ChatController.MessageShouldBeShown(hola));
                ChatController.SetOtherLangsMuted(true);
                Assert.False(ChatController.MessageShouldBeShown(hola));
                Assert.True(ChatController.MessageShouldBeShown(talk.MessagesList[0]));
            }
            finally
            {
                ChatController.SetOtherLangsMuted(otherLangsMuted);
                ChatController.UnSubscribeFromActions();
                ChatModel.OnLogout();
            }
        }

        [Fact]
        public void TheBattlesChatButtonOpensTheChatPopupAsTheVisibleChatShowingItsOnlyChannel()
        {
            SignedInServer.Windows(data =>
            {
                // The chat, as the sign-in starts it with the arena's players (BaseModel.OnLogin); the battle's chat button
                // (BattleGUIView.OnOpenPresseed) opens the popup, which the ship's controls read as the chat shown.
                if (ArenaModel.PlayersListObservable == null)
                    ArenaModel.Reset();
                ChatController.OnLogin();
                try
                {
                    ChatView.Show();
                    // One frame lets the popup start so VisibleChat is set before it is compared.
                    PlayerLoop.RunFrame();

                    Assert.Same(UnityEngine.Object.FindObjectOfType<ChatView>(), ChatView.VisibleChat);
                    // The popup's single channel view holds the channel that is selected in the
                    // model.
                    Assert.Same(ChatModel.SelectedChatChanel, Frames.Part(Frames.Part(ChatView.VisibleChat, "_theOnlyChannelView"), "_channel"));
                }
                finally
                {
                    ChatController.UnSubscribeFromActions();
                    ChatModel.OnLogout();
                }
            });
        }

        [Fact]
        public void TheArenasDesktopChatOpensFromItsOwnButton()
        {
            // Saved and forced off so the scene makes the desktop chat rather than the mobile one;
            // restored in the finally.
            bool mobile = AppGlobalVariables.MobileUI;
            AppGlobalVariables.MobileUI = false;
            SignedInServer.Windows(data =>
            {
                try
                {
                    // The arena's scene (BaseNavigationPanel.ArenaNavigationButton_Click) makes the desktop chat.
                    bool loaded = false;
                    Scene.LoadScene("fight", false, false, () => loaded = true);
                    Frames.RunUntil(() => loaded);
                    var desktop = UnityEngine.Object.FindObjectOfType<ChatDesktopView>();

                    ((ChatView)Frames.Part(desktop, "_view")).OnOpenPresseed();
                    // Compared as text, so the test doesn't name the mode's type.
                    Assert.Equal("Opened", Frames.Part(desktop, "_mode").ToString());
                }
                finally
                {
                    AppGlobalVariables.MobileUI = mobile;
                }
            });
        }

        [Fact]
        public void AModeratorBansAPlayerForTheChosenDurationAndCause()
        {
            // The moderator's sign-in changes the client role, so the role is saved here and
            // restored in the finally.
            ClientRoleType role = AppGlobalVariables.ClientRole;
            SignedInServer.Windows(data =>
            {
                if (ArenaModel.PlayersListObservable == null)
                    ArenaModel.Reset();
                // The server's moderator signs in: the sign-in takes its role from the login's answer (LoginClient.cs:598).
                Action<CommandData> onLogin = Assets.Scripts.Base.Logic.BaseModel.DeserializeClientRoleAndId;
                NetworkCommandsProcessor.Instance.OnLogin += onLogin;
                ALNetwork.SetLoginPassword("moderator", "moderator-password", null);
                ALNetwork.Connect(null);
                Frames.RunUntil(() => ALNetwork.IsAuthenticated);
                NetworkCommandsProcessor.Instance.OnLogin -= onLogin;
                ChatController.OnLogin();
                try
                {
                    // The moderator clicks a line of Wingman's (ChatMessageView.OnClick): the menu shows its ban button, which
                    // opens the ban window.
                    ChatManageUI.Show(Push("{\"type\":0,\"from\":\"Wingman\",\"body\":\"buy buy buy\",\"date\":100}"), null);
                    var menu = PopUpController.Instance.getLastActivePopUp().GetComponent<ChatManageUI>();
                    // The ban button is shown only when it is active for this role, which is what
                    // this assertion requires.
                    Assert.True(((GameObject)Frames.Part(menu, "_banButton")).activeSelf);
                    menu.OnBanPressed();
                    var ban = PopUpController.Instance.getLastActivePopUp().GetComponent<ChatBanWindow>();

                    // Its lists show the server's durations and causes; a day for insults is chosen and sent.
                    var durations = (UIPopupList)Frames.Part(ban, "_durationList");
                    var causes = (UIPopupList)Frames.Part(ban, "_causeList");
                    Assert.Equal(new[] { "1 hour", "1 day" }, durations.items);
                    Assert.Equal(new[] { "Spam", "Insults" }, causes.items);
                    durations.selection = "1 day";
                    causes.selection = "Insults";
                    ((Component)Frames.Part(ban, "_okBan")).gameObject.SendMessage("OnClick");
                    // Answering with an empty reply hands back the command the client sent, so its
                    // fields can be checked.
                    CommandData sent = ServerData.Answer(ServerCommand.ChatLock, answer => { });
                    Assert.Equal("Wingman", sent.GetString("username"));
                    // The shown choices are sent as keys: "1 day" goes as "DAY" and "Insults" as
                    // "CHAT_CAUSE_INSULT".
                    Assert.Equal("DAY", sent.GetString("lockDuration"));
                    Assert.Equal("CHAT_CAUSE_INSULT", sent.GetString("description"));
                }
                finally
                {
                    AppGlobalVariables.ClientRole = role;
                    ChatController.UnSubscribeFromActions();
                    ChatModel.OnLogout();
                }
            });
        }

        // Two players signed in to the game server stand-in, this client and another on its own
        // connection: each sees the other's broadcast message and its own; a personal message
        // reaches its addressee and comes back to its sender, in the talk with the addressee.
        [Fact]
        public void ServerPassesBroadcastToEverySubscriberAndPersonalToAddresseeAndSender()
        {
            PlayerLoop.Reset();
            AstroLordsLocalization.updateLanguage();
            new UserConfig(ServerData.Json("{\"storageCapacity\":10,\"lordSlotsInitialCount\":1}"));
            if (PlayerModel.CurrPlayer == null)
                PlayerModel.AddPlayer("pilot", false, true);
            if (ArenaModel.PlayersListObservable == null)
                ArenaModel.Reset();
            var received = new List<ChatMessage>();
            Action<ChatMessage> onNew = message => received.Add(message);
            using (var server = new GameServer.Server(GameServer.Server.DefaultDataFolder, 0, 0))
            {
                server.Start();
                new GameObject("network").AddComponent<MonoBehaviourInstance>();
                new ALNetwork(new List<string> { "127.0.0.1" }, server.TlsPort, server.TlsPort, false);
                // Routes the server's answers into the client's processor; removed in the finally
                // before disconnecting.
                ALNetwork.OnDataAsResponseReceived += NetworkClient.Instance.OnCommandDataReceivedFromServer;
                ChatController.OnNewMessage += onNew;
                try
                {
                    bool connected = false, signedIn = false;
                    ALNetwork.Connect(success => connected = success);
                    Frames.RunUntil(() => connected);
                    NetworkCommandsProcessor.SendToServer(NetworkCommandsProcessor.GetSendLoginCommand("pilot", "pilot-password"),
                        (answer, request) => signedIn = answer.GetBool("success"));
                    Frames.RunUntil(() => signedIn);
                    // Wingman is subscribed before the pilot joins, so the pilot's join line
                    // reaches it and can be read below.
                    using (var wingman = new OtherPlayer(server.TlsPort, "wingman", "wingman-password"))
                    {
                        // The client subscribes to the broadcast and says it is online there.
                        ChatController.OnLogin();
                        // The pilot's own join line comes back on the broadcast and is the first
                        // message received.
                        Frames.RunUntil(() => received.Count == 1);
                        Assert.Same(ChatModel.BroadcastChannel, received[0].SubscriberToMessage);
                        Assert.Equal("Pilot", received[0].Autor.Name);
                        CommandData joined = wingman.NextChatMessage();
                        Assert.Equal("Pilot", joined.GetString("from"));
                        Assert.Equal(ChatController.JoinMessage, joined.GetString("body"));

                        wingman.SendBroadcast("hello");
                        // Wingman's own broadcast comes back to it first, so the next message it
                        // reads after sending is its own.
                        Assert.Equal("hello", wingman.NextChatMessage().GetString("body"));
                        Frames.RunUntil(() => received.Count == 2);
                        Assert.Same(ChatModel.BroadcastChannel, received[1].SubscriberToMessage);
                        Assert.Equal("Wingman", received[1].Autor.Name);

                        // A personal line to Wingman; it reaches Wingman and also comes back to
                        // the pilot.
                        NetworkCommandsProcessor.Instance.SendMessageOnChat(ChatController.ChatType.Personal, null, "psst", "Wingman", null);
                        CommandData personal = wingman.NextChatMessage();
                        Assert.Equal("psst", personal.GetString("body"));
                        Assert.Equal("Pilot", personal.GetString("from"));
                        Frames.RunUntil(() => received.Count == 3);
                        Assert.Equal("psst", received[2].TextMessage);
                        // The echo is filed in the talk named after the addressee, not the sender.
                        Assert.Same(ChatModel.GetPrivateChannel("Wingman"), received[2].SubscriberToMessage);
                    }
                }
                finally
                {
                    ChatController.OnNewMessage -= onNew;
                    ALNetwork.OnDataAsResponseReceived -= NetworkClient.Instance.OnCommandDataReceivedFromServer;
                    ALNetwork.Disconnect();
                    ChatController.UnSubscribeFromActions();
                    ChatModel.OnLogout();
                }
            }
        }

        /// <summary>
        /// Another player on its own connection to the game server stand-in, in the wire format: JSON
        /// text ended by "\r\n" inside TLS. It signs in and subscribes to the broadcast.
        /// </summary>
        sealed class OtherPlayer : IDisposable
        {
            readonly TcpClient _client = new TcpClient();
            readonly SslStream _tls;
            readonly StreamReader _reader;

            public OtherPlayer(int port, string login, string password)
            {
                _client.Connect(IPAddress.Loopback, port);
                // A read with no data for 20 seconds throws instead of hanging the test forever.
                _client.ReceiveTimeout = 20000;
                _tls = new SslStream(_client.GetStream(), false);
                _tls.AuthenticateAsClient("127.0.0.1");
                _reader = new StreamReader(_tls, Encoding.UTF8);
                // Sign-in and subscribe go out back to back without waiting; the constructor then
                // reads up to the subscribe's answer, skipping the login's. When it returns,
                // broadcasts reach this player.
                var signIn = new CommandData(ServerCommand.Login);
                signIn.SetString("name", login);
                signIn.SetString("password", password);
                Write(signIn);
                var subscribe = new CommandData(ServerCommand.ChatSubscribe);
                subscribe.SetInt("type", (int)ChatController.ChatType.Broadcast);
                Write(subscribe);
                Next(ServerCommand.ChatSubscribe);
            }

            public void SendBroadcast(string body)
            {
                var message = new CommandData(ServerCommand.SendMessageOnChat);
                message.SetInt("type", (int)ChatController.ChatType.Broadcast);
                message.SetString("body", body);
                Write(message);
            }

            void Write(CommandData data)
            {
                // One JSON command per line ended by "\r\n", flushed so the server gets it at
                // once.
                byte[] bytes = Encoding.UTF8.GetBytes(data.ToJson() + "\r\n");
                _tls.Write(bytes, 0, bytes.Length);
                _tls.Flush();
            }

            /// <summary>The next chat message passed to it; the answers to its own commands are skipped.</summary>
            public CommandData NextChatMessage()
            {
                return Next(ServerCommand.PushChatMessage);
            }

            /// <summary>
            /// Lines of any other command are read and dropped, so a message of the wanted command
            /// that arrives later is still found.
            /// </summary>
            CommandData Next(ServerCommand command)
            {
                while (true)
                {
                    CommandData data = ServerData.Json(_reader.ReadLine());
                    if (data.GetServerCommand() == command)
                        return data;
                }
            }

            public void Dispose()
            {
                // Closing the client ends the connection that the TLS stream and the reader read
                // from.
                _client.Close();
            }
        }
    }
}
