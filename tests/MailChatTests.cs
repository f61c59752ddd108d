using System;
using System.Collections.Generic;
using Assets.Scripts.AstroLords.Config;
using AstroLords.InternalMail;
using AstroLords.News;
using AstroLords.Observers;
using AstroLords.Player;
using Astrolords.Datatypes;
using UnityEngine;
using Xunit;

namespace AstroLords.Tests
{
    [Collection("PlayerLoop")]
    public class MailChatTests
    {
        sealed class Watcher : IObserver
        {
            public int Changes;
            public void UpdateData(IObservable data) { Changes++; }
        }

        [Fact]
        public void LettersJoinTheirPartnersDialogInTimeOrderAndStayUnreadUntilViewed()
        {
            new UserConfig(ServerData.Json("{\"storageCapacity\":10,\"lordSlotsInitialCount\":1}"));
            if (PlayerModel.CurrPlayer == null)
                PlayerModel.AddPlayer("pilot", false, true);
            AppGlobalVariables.ClientRole = ClientRoleType.GAMER;
            new InternalMailConfig(ServerData.Json("{\"pageSize\":20,\"destinationTypeToRestrictions\":" +
                "{\"GAMER\":{\"contactListSizes\":{\"COMMON\":5,\"IGNORE\":3},\"lettersMaxNumPerHour\":9," +
                "\"sendingDelayTimeInterval\":1,\"themeSizeLimit\":9,\"textSizeLimit\":99}}}"));
            MailModel.CreateModel();
            MailModel mail = MailModel.Instance;
            mail.InitModel(new List<string>(), new List<string>(), new Dictionary<string, List<LetterModel>>(),
                new List<LetterModel>(), new List<LetterModel>());
            var watcher = new Watcher();
            mail.AddObserver(watcher);

            mail.AddLetter(new LetterModel("2", "BOB", "later", 200, true, false));
            mail.AddLetter(new LetterModel("1", "BOB", "sent", 100, false, true));
            mail.AddLetter(new LetterModel("3", "ANN", "hi", 150, true, false));

            Assert.Equal(new[] { "1", "2" }, new List<LetterModel>(mail.GetDialog("BOB")).ConvertAll(l => l.Id));
            Assert.Equal(2, mail.GetUnreadMessagesCount());
            Assert.Equal(5, mail.ContactsLimit);

            mail.GetLetter("2").SetViewed();
            Assert.Equal(1, mail.GetUnreadMessagesCount());
            Assert.Equal(4, watcher.Changes);
        }

        [Fact]
        public void NewsFeedKeepsNewsThemedLettersNewestFirstAndRemembersWhatWasRead()
        {
            PlayerLoop.Reset();
            new UserConfig(ServerData.Json("{\"storageCapacity\":10,\"lordSlotsInitialCount\":1}"));
            if (PlayerModel.CurrPlayer == null)
                PlayerModel.AddPlayer("pilot", false, true);
            new ConfigNews(ServerData.Json("{}"));
            // Unread news waits for the popups before it opens its window; no frame runs here.
            PopUpController.CreateInstance();
            new GameObject("game").AddComponent<GameController>();
            new GameObject("loop").AddComponent<MonoBehaviourInstance>();
            // Fresh ids: the read list is kept in PlayerPrefs from run to run.
            string older = Guid.NewGuid().ToString(), newer = Guid.NewGuid().ToString();
            CommandData answer = ServerData.Json("{\"success\":true,\"data\":{\"mailBoxes\":{\"4\":{\"items\":[" +
                "{\"letterId\":\"" + older + "\",\"theme\":\"News\",\"date\":100,\"text\":\"{\\\"title\\\":\\\"Old\\\",\\\"text\\\":\\\"a\\\"}\"}," +
                "{\"letterId\":\"x\",\"theme\":\"Other\",\"date\":300,\"text\":\"{\\\"text\\\":\\\"b\\\"}\"}," +
                "{\"letterId\":\"" + newer + "\",\"theme\":\"News\",\"date\":200,\"text\":\"{\\\"title\\\":\\\"New\\\",\\\"text\\\":\\\"c\\\"}\"}]}}}}");
            NewsController.OnLogin();

            NewsController.OnMailReceived(answer, null);
            Assert.Equal(2, NewsModel.Instance.NewsCount(true));
            Assert.Equal("New", NewsModel.Instance.GetNews(0, true).Title);
            Assert.Equal("a", NewsModel.Instance.GetNews(1, true).Text);

            NewsController.SetNewsItemViewed(newer, null);
            NewsController.OnMailReceived(answer, null);
            Assert.True(NewsModel.Instance.GetNews(newer).Viewed);
            Assert.False(NewsModel.Instance.GetNews(older).Viewed);
        }

        [Fact]
        public void AfterALetterIsSentTheMailWindowGoesBackToTheDialog()
        {
            SignedInServer.Windows(data =>
            {
                // The mail storage that the server sends at sign-in sets up the mail with the limits of the player's role.
                bool? connected = null;
                ALNetwork.SetLoginPassword("pilot", "pilot-password", null);
                ALNetwork.Connect(success => connected = success);
                Frames.RunUntil(() => connected != null);
                MailController.OnLogin();
                Frames.RunUntil(() => MailModel.Instance.Contacts != null);
                Assert.Equal(ClientRoleType.GAMER, AppGlobalVariables.ClientRole);
                Assert.Equal(20, MailModel.Instance.ContactsLimit);
                // The letter waits for its answer.
                ALNetwork.Disconnect();

                // A letter to a player, written in the mail window, is sent; the server keeps it.
                MailPopupView.ShowMessageTo("Wingman");
                var writing = (MailWriteMessageView)Frames.Part(MailPopupView.Instance, "_writeMessageView");
                ((UIInput)Frames.Part(writing, "_input")).text = "hello";
                writing.OnSendPressed();
                ServerData.Answer(ServerCommand.InternalMailSend, answer => answer.SetCommandData("data", ServerData.Json(
                    "{\"letterId\":\"l1\",\"text\":\"hello\",\"date\":1,\"checked\":true}")));
                var slider = (ContentSlider)Frames.Part(MailPopupView.Instance, "_contentSlider");
                Frames.RunUntil(() => !slider.InTransition);

                // The window shows the dialog with the letter in it.
                Assert.Equal(1, MailModel.Instance.GetDialogLength("Wingman"));
                Assert.True(((MailDialogView)Frames.Part(MailPopupView.Instance, "_dialogView")).gameObject.activeSelf);
                Assert.False(writing.gameObject.activeSelf);
            });
        }

        [Fact]
        public void ALetterDeletedFromTheArchivePageLeavesIt()
        {
            SignedInServer.Windows(data =>
            {
                // The mail storage that the server sends at sign-in; the deletion waits for its answer.
                bool? connected = null;
                ALNetwork.SetLoginPassword("pilot", "pilot-password", null);
                ALNetwork.Connect(success => connected = success);
                Frames.RunUntil(() => connected != null);
                MailController.OnLogin();
                Frames.RunUntil(() => MailModel.Instance.Contacts != null);
                ALNetwork.Disconnect();

                // The mail window's archive page shows the letter; its delete button deletes it, and the server answers. (A dialog's
                // delete button and the selected dialogs' delete their letters the same way: MailController.RemoveDialog, RemoveLetters.)
                MailPopupView.Show();
                MailPopupView.Instance.OnShowSavedPressed();
                var letters = (List<MailLetterView>)Frames.Part(Frames.Part(MailPopupView.Instance, "_savedView"), "_shownLetters");
                Assert.True(Assert.Single(letters).gameObject.activeSelf);
                letters[0].OnDeleteLetterPressed();
                ServerData.Answer(ServerCommand.InternalMailDelete, answer => { });

                Assert.Equal(0, MailModel.Instance.GetSavedMessagesCount());
                Assert.False(letters[0].gameObject.activeSelf);
            },
            // The pilot's mail on the server: a letter from Wingman in the archive (MailBoxType.ARCHIVED).
            changeData: folder =>
            {
                string file = System.IO.Path.Combine(folder, "players.json");
                LitJson.JsonData players = LitJson.JsonMapper.ToObject(System.IO.File.ReadAllText(file));
                players["players"][0]["data"]["mail"] = LitJson.JsonMapper.ToObject("{\"contactLists\":{\"COMMON\":[],\"IGNORE\":[]},\"mailBoxes\":" +
                    "{\"" + (int)MailBoxType.ARCHIVED + "\":{\"items\":[{\"letterId\":\"a1\",\"username\":\"Wingman\",\"text\":\"kept\",\"date\":1,\"checked\":true}]}}}");
                System.IO.File.WriteAllText(file, players.ToJson());
            });
        }
    }
}
