using AstroLords.Observers;
using AstroLords.Quests;
using Astrolords.Datatypes;
using Xunit;

namespace AstroLords.Tests
{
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
    }
}
