using Arena;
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
            if (PlayerModel.CurrPlayer == null)
                PlayerModel.AddPlayer("pilot", false, true);
            if (ArenaModel.PlayersListObservable == null)
                ArenaModel.Reset();
            bool otherLangsMuted = SettingsController.GetSetting(SettingsController.SettingsEnum.ChatOtherLangsMuted);
            ChatController.OnLogin();
            try
            {
                string me = PlayerModel.CurrPlayerName;
                Push("{\"type\":1,\"from\":\"Ann\",\"to\":\"" + me + "\",\"body\":\"hi\",\"date\":100}");
                // Our own line comes back addressed to her: it joins the same talk.
                Push("{\"type\":1,\"from\":\"" + me + "\",\"to\":\"ANN\",\"body\":\"yo\",\"date\":200}");
                ChatMessage hola = Push("{\"type\":0,\"from\":\"Bob\",\"body\":\"xx%$hola\",\"date\":300}");

                ChatChanel talk = ChatModel.GetPrivateChannel("ann");
                Assert.Equal(new[] { "hi", "yo" }, talk.MessagesList.ConvertAll(m => m.TextMessage));
                Assert.Equal(200, talk.LastMessageTime);
                Assert.Same(ChatModel.BroadcastChannel, hola.SubscriberToMessage);
                Assert.Equal("hola", hola.TextMessage);

                ChatController.SetOtherLangsMuted(false);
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
    }
}
