using System.Linq;
using System.Reflection;
using AstroLords.Domain;
using AstroLords.Player;
using AstroLords.UI.Rating;
using Astrolords.Datatypes;
using UnityEngine;
using Xunit;

namespace AstroLords.Tests
{
    [Collection("PlayerLoop")]
    public class ProfileTests
    {
        [Fact]
        public void OtherPlayersProfileFromServerShowsPlaceNewestAwardsFirstAndUnion()
        {
            PlayerLoop.Reset();
            AstroLordsLocalization.updateLanguage();
            new UserConfig(ServerData.Json("{\"storageCapacity\":10,\"lordSlotsInitialCount\":1}"));
            if (PlayerModel.GetPlayer("RIVAL") == null)
                PlayerModel.AddPlayer("rival", false, false);

            var profile = new ProfileData(ServerData.Json("{\"success\":true,\"data\":{\"statistics\":{\"overall\":1.5,\"arenaWins\":4," +
                "\"baseSuccessfulDefenses\":1,\"enemyBaseSuccessfulAttacks\":2,\"destroyedAlienBases\":3,\"capturedAsteroids\":5," +
                "\"index\":0,\"clanName\":\"stars\"},\"awards\":[{\"name\":\"first\"},{\"name\":\"second\"}]," +
                "\"gifts\":[{\"time\":7,\"text\":\"hi\",\"username\":\"friend\"}],\"lords\":[],\"union\":{\"status\":1}}}"), false, "rival");

            Assert.Equal("RIVAL", profile.PlayerName);
            Assert.Equal(1, profile.Statistics.playerPlace);
            Assert.Equal("stars", profile.Statistics.clanName);
            Assert.Equal(new[] { "second", "first" }, profile.Awards.ConvertAll(award => award.type));
            Assert.Equal("FRIEND", Assert.Single(profile.Gifts).senderUserName);
            Assert.Equal(UnionStatus.UNION, profile.UnionStatus);
        }

        [Fact]
        public void RatingPageStartsAtThePageHoldingThePlayerAndAFailedAnswerKeepsTheOffset()
        {
            PlayerShortInfoManager.OnLogin();
            var state = new RatingPageState(RatingFilter.ALL, RatingField.OVERALL, "rival", false, 5);
            var page = new RatingPage(ServerData.Json("{\"success\":true,\"index\":47,\"count\":45,\"ratingRows\":[" +
                "{\"name\":\"rival\",\"overall\":2.5,\"enemyBaseSuccessfulAttacks\":1,\"capturedAsteroids\":2,\"lords\":3," +
                "\"destroyedAlienBases\":4,\"arenaWins\":5,\"lat\":0,\"lng\":0}]}"), state, null, 20);

            Assert.Equal(40, state.Offset);
            Assert.Equal(47, page.HighlightedPlayerIndex);
            Assert.Equal(45, page.TotalRecordsInRequest);
            Assert.Equal("RIVAL", Assert.Single(page.PlayerRecords).PlayerName);

            var failed = new RatingPage(ServerData.Json("{\"success\":false,\"index\":7}"),
                new RatingPageState(RatingFilter.ALL, RatingField.OVERALL, string.Empty, false, 5), page, 20);
            Assert.Empty(failed.PlayerRecords);
            Assert.Equal(5, failed.PageState.Offset);
        }

        [Fact]
        public void RatingWindowAsksForThePagesOfThePlayerAndShowsTheAnswer()
        {
            PlayerLoop.Reset();
            AstroLordsLocalization.ClearLocalization();
            PopUpController.CreateInstance();
            PopUpController.Instance.PopupsInitedNotBetweenScene = true;
            new GameObject("ui").AddComponent<UIRoot>();
            new UserConfig(ServerData.Json("{\"storageCapacity\":10,\"lordSlotsInitialCount\":1}"));
            if (PlayerModel.CurrPlayer == null)
                PlayerModel.AddPlayer("pilot", false, true);
            PlayerShortInfoManager.OnLogin();
            AstroLords.Configs.ConfigController.Instance.AddConfig(new RatingConfig(ServerData.Json("{}")));
            // The base scene's rating controller (stubs/Player/Scenes.cs).
            new GameObject("rating").AddComponent<RatingController>();

            RatingView.Show(null);
            // The page holding the player was asked for; the server's answer names its place (index 0 of 1).
            var asked = (System.Collections.IDictionary)typeof(RatingController).GetField("_pageRequests", BindingFlags.Instance | BindingFlags.NonPublic)
                .GetValue(RatingController.Instance);
            ServerData.Push(ServerCommand.GetCurrentUserInRating, "{\"messageId\":\"" + asked.Keys.Cast<System.Guid>().Single() + "\",\"success\":true," +
                "\"index\":0,\"count\":1,\"ratingRows\":[{\"name\":\"pilot\",\"overall\":2.5,\"enemyBaseSuccessfulAttacks\":1,\"capturedAsteroids\":2," +
                "\"lords\":3,\"destroyedAlienBases\":4,\"arenaWins\":5,\"lat\":0,\"lng\":0}]}");

            Assert.Equal("1", RatingView.Instance.PagesCountLabel.text);
            RatingRecordView row = Assert.Single(RatingView.Instance.RowsGrid.GetComponentsInChildren<RatingRecordView>(), r => r.gameObject.activeSelf);
            Assert.Equal("1", ((UILabel)typeof(RatingRecordView).GetField("_index", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(row)).text);
        }
    }
}
