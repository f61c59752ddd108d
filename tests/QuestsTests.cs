using System.Collections.Generic;
using System.Linq;
using AstroLords.Observers;
using AstroLords.Quests;
using AstroLords.Tutorial;
using Astrolords.Datatypes;
using UnityEngine;
using Xunit;

namespace AstroLords.Tests
{
    [Collection("PlayerLoop")]
    public class QuestsTests
    {
        // The server's pilot's events, quests and news, as the sign-in reads them (BaseModel.OnLoginAfterPlayerCreated,
        // MailController.OnLogin); gives the pilot's quest.
        static QuestModel ReadPilotsQuests(CommandData data)
        {
            AstroLords.Services.BaseService<AstroLords.Services.EventService>.instance.OnLogin();
            AstroLords.Services.BaseService<AstroLords.Services.EventService>.instance.InitEvents(data);
            QuestsController.InitQuests(data);
            AstroLords.News.NewsController.OnLogin();
            return QuestsModel.Instance.GetQuestById(2);
        }

        class Counter : IObserver
        {
            public int Count;
            public void UpdateData(IObservable data) { Count++; }
        }

        [Fact]
        public void QuestFromServerDataGivesItsStatusAndCountsAndKeepsThemWhenArchived()
        {
            new QuestsConfig(ServerData.Json("{\"quests\":{}}"));
            var quest = new QuestModel(ServerData.Json("{\"id\":7,\"name\":\"Q_TEST\",\"state\":4,\"viewed\":true,\"startTime\":100}"));

            Assert.Equal(QuestStatus.Claimed, quest.Status);
            Assert.True(quest.IsFinished);
            Assert.Equal(1, quest.ClaimedCount);
            Assert.Equal(0, quest.FailedCount);

            quest.Archieve();
            quest.IncCounts(2, 1);
            Assert.Equal(-1, quest.Id);
            Assert.Equal(3, quest.ClaimedCount);
            Assert.Equal(1, quest.FailedCount);
        }

        [Fact]
        public void QuestTellsItsObserversWhenItsStatusChangesButNotWhenOnlyViewed()
        {
            var quest = new QuestModel(ServerData.Json("{\"id\":7,\"name\":\"Q_TEST\",\"state\":2,\"viewed\":false,\"startTime\":100}"));
            var counter = new Counter();
            quest.AddObserver(counter);
            IQuestModelControllable control = quest;

            control.ApplyCommandData(ServerData.Json("{\"id\":7,\"name\":\"Q_TEST\",\"state\":2,\"viewed\":true,\"startTime\":100}"));
            Assert.True(quest.Viewed);
            Assert.Equal(0, counter.Count);

            control.ApplyCommandData(ServerData.Json("{\"id\":7,\"name\":\"Q_TEST\",\"state\":3,\"viewed\":true,\"startTime\":100}"));
            Assert.Equal(QuestStatus.Completed, quest.Status);
            Assert.Equal(1, counter.Count);
        }
    
        [Fact]
        public void TheQuestsWindowShowsAQuestsDetailsAndTheListWithoutAnExceptionAndTheQuestsToggleOpensIt()
        {
            SignedInServer.Windows(data =>
            {
                // The server's pilot's events, quest and the news, as the sign-in reads them (BaseModel.OnLoginAfterPlayerCreated,
                // MailController.OnLogin); the window opened on the quest's details (as its notice opens it), whose back button
                // shows the list, a few frames each, which log no exception. The details tell the window's one quests tab of
                // their toggle.
                QuestModel quest = ReadPilotsQuests(data);
                var log = new System.IO.StringWriter();
                System.IO.TextWriter errors = System.Console.Error;
                System.Console.SetError(log);
                try
                {
                    EventsQuestsView.Show(quest);
                    for (int frame = 0; frame < 3; frame++) PlayerLoop.RunFrame();
                    EventsQuestsView.Instance.OnBackPressed();
                    for (int frame = 0; frame < 3; frame++) PlayerLoop.RunFrame();
                }
                finally
                {
                    System.Console.SetError(errors);
                }
                Assert.DoesNotContain("Exception: ", log.ToString());
                QuestsTabView tab = Assert.Single(EventsQuestsView.Instance.GetComponentsInChildren<QuestsTabView>(true));
                Assert.Same(tab, ((QuestView)Frames.Part(EventsQuestsView.Instance, "_questDetails")).QuestsTabViewObject);
                QuestView view = ((List<QuestView>)Frames.Part(tab, "_questViews")).Single();
                Assert.Same(quest, view.Quest);

                // Its toggle clicked, the test calls the handler that the prefab connects to it (no line of code names it), which
                // tells the tab of the quest opened.
                view.UiToggle.OnClick();
                view.OnQuestToggleClicked(true);
                Assert.Same(quest, Frames.Part(tab, "_openedQuest"));
            }, player => player.SetArray("quests", ServerData.Account("pilot").GetArray("quests")));
        }

        [Fact]
        public void TheQuestsWindowsAdvisorChoiceListsOnlyThatAdvisorsQuests()
        {
            SignedInServer.Windows(data =>
            {
                // The window opened on the list of the server's pilot's quests, as the sign-in reads them; the advisor chosen in
                // its combobox, the test calls the handler that the prefab connects to it (no line of code names it). The pilot's
                // quest is the main advisor's (its localization gives none).
                QuestModel quest = ReadPilotsQuests(data);
                EventsQuestsView.Show(true);
                PlayerLoop.RunFrame();
                QuestsTabView tab = EventsQuestsView.Instance.QuestsTab;
                var combobox = (PopupListWithIcons)Frames.Part(EventsQuestsView.Instance, "_advisorFilterCombobox");
                Assert.Same(quest, Assert.Single((List<QuestModel>)Frames.Part(tab, "_viewedQuestList")));

                combobox.SelectedInd = (int)Advisors.SPY;
                EventsQuestsView.Instance.OnFilterComboboxChanged();
                Assert.Empty((List<QuestModel>)Frames.Part(tab, "_viewedQuestList"));

                combobox.SelectedInd = (int)Advisors.MAIN;
                EventsQuestsView.Instance.OnFilterComboboxChanged();
                Assert.Same(quest, Assert.Single((List<QuestModel>)Frames.Part(tab, "_viewedQuestList")));
            }, player => player.SetArray("quests", ServerData.Account("pilot").GetArray("quests")));
        }

        [Fact]
        public void AQuestListedTwiceInTheQuestsTextsLeavesTheQuestsAfterItTheirTexts()
        {
            SignedInServer.Windows(data =>
            {
                // The server's quests texts, read as the login's loading step reads them, list the tutorial's quest twice; the
                // pilot's quest, listed after it, keeps its title and is shown.
                QuestsController.InitQuests(data);
                QuestModel quest = QuestsModel.Instance.GetQuestById(2);
                Assert.Equal("First steps", quest.LocalizedTitle);
                Assert.True(quest.Visible);
            }, player => player.SetArray("quests", ServerData.Account("pilot").GetArray("quests")),
            data => System.IO.File.WriteAllText(System.IO.Path.Combine(data, "config", "ui", "EN", "UILocalization_EN_quests.json"),
                "{\"quests\": [{\"name\": \"T_ALT_TUTORIAL\", \"visible\": false}, {\"name\": \"T_ALT_TUTORIAL\", \"visible\": false}, " +
                "{\"name\": \"Q_FIRST_STEPS\", \"title\": \"First steps\", \"description\": \"Look around your base.\"}]}"));
        }

        [Fact]
        public void OnTheBaseAQuestsNotificationOpensItsQuest()
        {
            SignedInServer.Windows(data =>
            {
                // The base loaded, then the sign-in's reads of the server's pilot's quests, the news and the notifications, and its
                // EnableOnLogin (BaseModel.OnLoginAfterPlayerCreated, MailController.OnLogin, OnLoginAfterBasesCreated), which shows the
                // base's list; the row's open button opens the quest's details.
                SignedInServer.LoadBase();
                QuestsController.InitQuests(data);
                AstroLords.News.NewsController.OnLogin();
                QuestNotificationsManager.OnLogin();
                EnableOnLogin.OnLogin();
                var rows = (List<QuestNotificationView>)Frames.Part(Object.FindObjectOfType<QuestsNotificationView>(), "_shownQuests");
                rows.Single().OnOpenPressed();

                Assert.Equal(QuestNotificationsManager.Quests.Single(), ((QuestView)Frames.Part(EventsQuestsView.Instance, "_questDetails")).Quest.Id);
                QuestNotificationsManager.OnLogout();
            }, player => player.SetArray("quests", ServerData.Account("pilot").GetArray("quests")));
        }

        [Fact]
        public void AnAdvisorNoticeQueuedOnTheBaseIsShownByTheAdvisorPanel()
        {
            SignedInServer.Windows(data =>
            {
                try
                {
                    // On the base, loaded over a live connection (BaseClient.Start), signed in as BaseModel.OnLogin leaves it, a sent
                    // mission's notice (MissionsModel.cs:1332) reaches the panel in the game controller's next update.
                    SignedInServer.LoadBase();
                    SignedInServer.InitPremiumServices(data);
                    SignedInServer.SetLoggedIn(true);
                    AdvisorNotificationController.Instance.OnMissionDepartured();
                    PlayerLoop.RunFrame();

                    var item = (AdvisorNotificationItemView)Frames.Part(AdvisorNotificationView.Instance, "_item");
                    Assert.False(item.IsHidden);
                    Assert.Equal(AstroLordsLocalization.getValue("GAME_MISSION_DEPARTED"), ((UILabel)Frames.Part(item, "_message")).text);
                }
                finally
                {
                    SignedInServer.SetLoggedIn(false);
                }
            });
        }

        [Fact]
        public void TheTutorialsDragFingerStartsBeforeItsTargetAndIsShownAgainAfterADragOfNoLength()
        {
            // The tutorial's view as a scene fills it; its target has no UI camera above it, so it is at zero.
            PlayerLoop.Reset();
            var view = Placeholders.AddFilled<TutorialView>(new GameObject("tutorial"));
            var finger = (TutorialFinger)Frames.Part(view, "_finger");
            Transform target = new GameObject("target").transform;

            // The finger starts 40 before the drag's start, the target shifted by (100, 0).
            view.ShowFinger(target, new Vector2(120, 0), new Vector2(100, 0));
            Assert.True(view.FingerShown);
            Assert.Equal(new Vector3(60, 0, -3200), finger.transform.localPosition);

            // A drag of no length shows no finger; the next drag shows it again.
            view.HideFinger();
            view.ShowFinger(target, Vector2.zero, Vector2.zero);
            Assert.False(view.FingerShown);
            view.ShowFinger(target, new Vector2(120, 0), Vector2.zero);
            Assert.True(view.FingerShown);
        }
    }
}
