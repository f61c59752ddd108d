using System.Linq;
using AstroLords.Observers;
using AstroLords.Quests;
using Astrolords.Datatypes;
using Xunit;

namespace AstroLords.Tests
{
    [Collection("PlayerLoop")]
    public class QuestsTests
    {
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
        public void AQuestsNoticeOpensTheQuestsWindowOnTheQuestsDetails()
        {
            SignedInServer.Windows(data =>
            {
                // The server's new player's quest and the news, as the sign-in reads them (BaseModel.OnLoginAfterPlayerCreated,
                // MailController.OnLogin); the quest's notice (QuestNotificationView.OnOpenPressed) opens the window on its details.
                QuestsController.InitQuests(data);
                AstroLords.News.NewsController.OnLogin();
                QuestModel quest = QuestsModel.Instance.ActiveQuests.Single();
                EventsQuestsView.Show(quest);

                Assert.Equal(1, ((ContentSlider)Frames.Part(EventsQuestsView.Instance, "_contentSlider")).ShownInd);
                Assert.Same(quest, ((QuestView)Frames.Part(EventsQuestsView.Instance, "_questDetails")).Quest);
            });
        }
    }
}
