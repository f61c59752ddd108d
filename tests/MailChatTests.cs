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

        /// <summary>
        /// The mail storage that the server sends at sign-in to the account; the connection is then closed, so that the
        /// commands that follow wait for the answers that the test gives as the server would.
        /// </summary>
        static void MailOf(string login)
        {
            bool? connected = null;
            ALNetwork.SetLoginPassword(login, login + "-password", null);
            ALNetwork.Connect(success => connected = success);
            Frames.RunUntil(() => connected != null);
            MailController.OnLogin();
            Frames.RunUntil(() => MailModel.Instance.Contacts != null);
            ALNetwork.Disconnect();
        }

        /// <summary>The texts of the letters that a page shows.</summary>
        static string[] Shown(List<MailLetterView> letters)
        {
            return letters.FindAll(l => l.gameObject.activeSelf).ConvertAll(l => ((UILabel)Frames.Part(l, "_text")).text).ToArray();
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
            ServerData.ClosedNetwork();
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

            // A letter read is marked so on the server too, in the news mailbox.
            NewsController.SetNewsItemViewed(newer, null);
            CommandData viewed = ServerData.Answer(ServerCommand.InternalMailSetChecked, a => { });
            Assert.Equal(new object[] { newer, (int)MailBoxType.NEWS }, new object[] { viewed.GetString("letterId"), viewed.GetInt("mailBoxTypeId") });
            NewsController.OnMailReceived(answer, null);
            Assert.True(NewsModel.Instance.GetNews(newer).Viewed);
            Assert.False(NewsModel.Instance.GetNews(older).Viewed);
        }

        [Fact]
        public void AfterALetterIsSentTheMailWindowGoesBackToTheDialog()
        {
            SignedInServer.Windows(data =>
            {
                // The mail storage that the server sends at sign-in to an account without mail sets up the mail with the limits of
                // the player's role.
                MailOf("scout");
                Assert.Equal(ClientRoleType.GAMER, AppGlobalVariables.ClientRole);
                Assert.Equal(20, MailModel.Instance.ContactsLimit);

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

                // Its archive page shows no letter.
                MailPopupView.Instance.OnShowSavedPressed();
                Assert.Empty(Shown((List<MailLetterView>)Frames.Part(Frames.Part(MailPopupView.Instance, "_savedView"), "_shownLetters")));
            });
        }

        [Fact]
        public void DeletedLettersAndDialogsLeaveTheMailWindowsPages()
        {
            SignedInServer.Windows(data =>
            {
                // The server's pilot's mail: the archive page's delete button deletes its letter (MailLetterView.OnDeleteLetterPressed).
                MailOf("pilot");
                MailPopupView.Show();
                MailPopupView window = MailPopupView.Instance;
                window.OnShowSavedPressed();
                var saved = (List<MailLetterView>)Frames.Part(Frames.Part(window, "_savedView"), "_shownLetters");
                Assert.Equal(new[] { "Our alliance treaty." }, Shown(saved));
                saved[0].OnDeleteLetterPressed();
                ServerData.Answer(ServerCommand.InternalMailDelete, answer => { });
                Assert.Empty(Shown(saved));

                // Wingman's dialog page's delete button deletes the dialog (MailDialogView.OnDeletePressed).
                window.OnShowDialogPressed("WINGMAN");
                var dialog = (MailDialogView)Frames.Part(window, "_dialogView");
                var letters = (List<MailLetterView>)Frames.Part(dialog, "_shownLetters");
                Assert.Equal(2, Shown(letters).Length);
                dialog.OnDeletePressed();
                ServerData.Answer(ServerCommand.InternalMailDelete, answer => { });
                Assert.Empty(Shown(letters));

                // The dialog list, in its edit mode: Scout's and Ranger's dialogs selected and deleted (MailDialogsView.OnDeletePressed).
                window.OnBackPressed();
                var list = (MailDialogsView)Frames.Part(window, "_dialogsListView");
                var rows = (List<MailDialogView>)Frames.Part(list, "_shownDialogs");
                Assert.Equal(new[] { "ADMINISTRATION", "RANGER", "SCOUT" }, rows.FindAll(r => r.gameObject.activeSelf).ConvertAll(r => r.PlayerName));
                list.OnEditPressed();
                ((UICheckbox)Frames.Part(rows[1], "_selection")).isChecked = true;
                ((UICheckbox)Frames.Part(rows[2], "_selection")).isChecked = true;
                list.OnDeletePressed();
                ServerData.Answer(ServerCommand.InternalMailDelete, answer => { });
                ServerData.Answer(ServerCommand.InternalMailDelete, answer => { });
                Assert.Equal(new[] { "ADMINISTRATION" }, rows.FindAll(r => r.gameObject.activeSelf).ConvertAll(r => r.PlayerName));
            });
        }

        [Fact]
        public void DeletingADialogDeletesItsReceivedLettersFromTheInboxAndItsSentOnesFromTheOutbox()
        {
            SignedInServer.Windows(data =>
            {
                // The server's pilot answers Scout's letter from its dialog page (MailDialogView.OnReplyPressed); the server keeps it.
                MailOf("pilot");
                MailPopupView.Show();
                MailPopupView window = MailPopupView.Instance;
                window.OnShowDialogPressed("SCOUT");
                var dialog = (MailDialogView)Frames.Part(window, "_dialogView");
                dialog.OnReplyPressed();
                var writing = (MailWriteMessageView)Frames.Part(window, "_writeMessageView");
                ((UIInput)Frames.Part(writing, "_input")).text = "On my way.";
                writing.OnSendPressed();
                ServerData.Answer(ServerCommand.InternalMailSend, answer => answer.SetCommandData("data", ServerData.Json(
                    "{\"letterId\":\"s1\",\"text\":\"On my way.\",\"date\":6000,\"checked\":true}")));
                var slider = (ContentSlider)Frames.Part(window, "_contentSlider");
                Frames.RunUntil(() => !slider.InTransition);
                Assert.Equal(2, MailModel.Instance.GetDialogLength("SCOUT"));

                // The dialog page's delete button: the received letter goes from the inbox, the sent one from the outbox.
                dialog.OnDeletePressed();
                CommandData received = ServerData.Answer(ServerCommand.InternalMailDelete, answer => { });
                CommandData sent = ServerData.Answer(ServerCommand.InternalMailDelete, answer => { });
                Assert.Equal(new object[] { (int)MailBoxType.INBOX, "m3" }, new object[] { received.GetInt("mailBoxTypeId"), received.GetArray("letters")[0] });
                Assert.Equal(new object[] { (int)MailBoxType.OUTBOX, "s1" }, new object[] { sent.GetInt("mailBoxTypeId"), sent.GetArray("letters")[0] });
            });
        }

        [Fact]
        public void TheIgnoreTabsDeletionTakesTheSelectedNamesOffTheIgnoreList()
        {
            SignedInServer.Windows(data =>
            {
                // The server's pilot adds Wingman to its contacts and to its ignore list from his dialog page (MailDialogView).
                MailOf("pilot");
                MailPopupView.Show();
                MailPopupView window = MailPopupView.Instance;
                window.OnShowDialogPressed("WINGMAN");
                var dialog = (MailDialogView)Frames.Part(window, "_dialogView");
                dialog.OnAddToContactsPressed();
                ServerData.Answer(ServerCommand.InternalMailAddContact, answer => { });
                dialog.OnAddToIgnorePressed();
                ServerData.Answer(ServerCommand.InternalMailAddContact, answer => { });

                // The contacts page's ignore tab, in its edit mode: Wingman selected and deleted (MailContactsView.OnDeletePressed).
                window.OnShowContactsPressed();
                var contacts = (MailContactsView)Frames.Part(window, "_contactsView");
                ((PopupListWithIcons)Frames.Part(contacts, "_contactsTypeSelection")).SelectedInd = 2;
                contacts.OnContactTypeComboboxChanged();
                contacts.OnEditPressed();
                var rows = (List<MailContactView>)Frames.Part(contacts, "_shownContacts");
                ((UICheckbox)Frames.Part(rows[0], "_selection")).isChecked = true;
                contacts.OnDeletePressed();

                // The removal is asked of the ignore list, and Wingman stays in the contacts.
                CommandData removal = ServerData.Answer(ServerCommand.InternalMailDeleteContact, answer => { });
                Assert.Equal(1, removal.GetInt("contactListTypeId"));
                Assert.Empty(MailModel.Instance.IgnoreList);
                Assert.Equal(new[] { "WINGMAN" }, MailModel.Instance.Contacts);
            });
        }

        [Fact]
        public void TheAdministrationCantBeAddedToContacts()
        {
            SignedInServer.Windows(data =>
            {
                // The server's pilot's letter from the administration: its dialog page names the sender by its text, and its add to
                // contacts button (MailDialogView.OnAddToContactsPressed) is refused with the alert, nothing sent.
                MailOf("pilot");
                MailPopupView.Show();
                MailPopupView.Instance.OnShowDialogPressed(MailPopupView.Administration);
                var dialog = (MailDialogView)Frames.Part(MailPopupView.Instance, "_dialogView");
                Assert.Equal("Administration", ((UILabel)Frames.Part(dialog, "_interactingPlayerLocalizedName")).text);
                dialog.OnAddToContactsPressed();

                Assert.Equal("The administration can't be added to contacts.", AlertsManager.GetTopAlert());
                Assert.Empty(ALNetwork.CommandsUnderWaiting);
                Assert.Empty(MailModel.Instance.Contacts);
            });
        }
    }
}
