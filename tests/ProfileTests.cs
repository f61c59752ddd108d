/*
 * Tests for reading other players' profiles and rating pages from server JSON, and for driving the
 * rating, diplomacy and fraction-change windows through a signed-in server session. The model
 * tests build data objects straight from JSON strings and check the fields derived from them. The
 * window tests run inside SignedInServer.Windows, advance frames until the UI reflects an answer,
 * and read private view fields through Frames.Part.
 */
using System.Collections.Generic;
using System.Linq;
using AstroLords.Domain;
using AstroLords.Fractions;
using AstroLords.Player;
using AstroLords.Services;
using Astrolords.Datatypes;
using AstroLords.UI.Rating;
using UnityEngine;
using Xunit;

namespace AstroLords.Tests
{
    /// <summary>
    /// xUnit does not run tests in the same collection in parallel, so these tests can share the
    /// static player, network and popup state with other classes in the PlayerLoop collection.
    /// </summary>
    [Collection("PlayerLoop")]
    public class ProfileTests
    {
        [Fact]
        public void OtherPlayersProfileFromServerShowsPlaceNewestAwardsFirstAndUnion()
        {
            PlayerLoop.Reset();
            AstroLordsLocalization.updateLanguage();
            new UserConfig(ServerData.Json("{\"storageCapacity\":10,\"lordSlotsInitialCount\":1}"));
            // The player list persists across tests, so the rival is added only when absent; it is
            // looked up by the upper-cased name, the form the profile reports.
            if (PlayerModel.GetPlayer("RIVAL") == null)
                PlayerModel.AddPlayer("rival", false, false);

            var profile = new ProfileData(ServerData.Json("{\"success\":true,\"data\":{\"statistics\":{\"overall\":1.5,\"arenaWins\":4," +
                "\"baseSuccessfulDefenses\":1,\"enemyBaseSuccessfulAttacks\":2,\"destroyedAlienBases\":3,\"capturedAsteroids\":5," +
                "\"index\":0,\"clanName\":\"stars\"},\"awards\":[{\"name\":\"first\"},{\"name\":\"second\"}]," +
                "\"gifts\":[{\"time\":7,\"text\":\"hi\",\"username\":\"friend\"}],\"lords\":[],\"union\":{\"status\":1}}}"), false, "rival");

            Assert.Equal("RIVAL", profile.PlayerName);
            // The statistics index is zero-based and the place is one-based, so index 0 gives
            // place 1.
            Assert.Equal(1, profile.Statistics.playerPlace);
            Assert.Equal("stars", profile.Statistics.clanName);
            // The awards arrive as first then second and are exposed in reverse order, newest
            // first.
            Assert.Equal(new[] { "second", "first" }, profile.Awards.ConvertAll(award => award.type));
            // The single gift's sender is upper-cased, so "friend" becomes "FRIEND".
            Assert.Equal("FRIEND", Assert.Single(profile.Gifts).senderUserName);
            // A union status of 1 in the answer reads as UnionStatus.UNION.
            Assert.Equal(UnionStatus.UNION, profile.UnionStatus);
        }

        [Fact]
        public void RatingPageStartsAtThePageHoldingThePlayerAndAFailedAnswerKeepsTheOffset()
        {
            PlayerShortInfoManager.OnLogin();
            var state = new RatingPageState(RatingFilter.ALL, RatingField.OVERALL, "rival", false, 5);
            // The last argument, 20, acts as the page size when the offset is derived from the
            // player's index.
            var page = new RatingPage(ServerData.Json("{\"success\":true,\"index\":47,\"count\":45,\"ratingRows\":[" +
                "{\"name\":\"rival\",\"overall\":2.5,\"enemyBaseSuccessfulAttacks\":1,\"capturedAsteroids\":2,\"lords\":3," +
                "\"destroyedAlienBases\":4,\"arenaWins\":5,\"lat\":0,\"lng\":0}]}"), state, null, 20);

            // The offset is rounded down to the start of the page that holds the player: 47 / 20 =
            // 2 in integer division, and 2 * 20 = 40.
            Assert.Equal(40, state.Offset);
            Assert.Equal(47, page.HighlightedPlayerIndex);
            Assert.Equal(45, page.TotalRecordsInRequest);
            Assert.Equal("RIVAL", Assert.Single(page.PlayerRecords).PlayerName);

            // A failed answer, given the previous page, yields no rows.
            var failed = new RatingPage(ServerData.Json("{\"success\":false,\"index\":7}"),
                new RatingPageState(RatingFilter.ALL, RatingField.OVERALL, string.Empty, false, 5), page, 20);
            Assert.Empty(failed.PlayerRecords);
            // A failed answer leaves the offset at the state's initial 5; it is not moved to a
            // page boundary.
            Assert.Equal(5, failed.PageState.Offset);
        }

        // On the base, the rating button (SceneButtonsView.cs:134) opens the rating on the page that holds the player, which
        // the server gives with its other accounts, players of three other clans and a moderator of none: a row for each, with its
        // place and clan (or the client's text for none, RatingRecordView.cs:59-62).
        [Fact]
        public void RatingWindowShowsThePageOfThePlayerWithEachRowsClan()
        {
            SignedInServer.Windows(data =>
            {
                ALNetwork.SetLoginPassword("pilot", "pilot-password", null);
                SignedInServer.LoadBase();
                RatingView.Show(null);
                // The pages label turns to "1" once the rating answer has arrived and been shown,
                // so waiting for it keeps the rows from being read too early.
                Frames.RunUntil(() => RatingView.Instance.PagesCountLabel.text == "1");

                // Inactive rows are filtered out because the grid may also hold hidden rows.
                var rows = RatingView.Instance.RowsGrid.GetComponentsInChildren<RatingRecordView>(true).Where(r => r.gameObject.activeSelf);
                Assert.Equal(new[] { "1 AURORA", "2 ZENITH", "3 NADIR", "4 APEX", "5 " + AstroLordsLocalization.getValue("PROFILE_NO_CLAN") }, rows.Select(row =>
                    ((UILabel)Frames.Part(row, "_index")).text + " " + ((UILabel)Frames.Part(row, "_clanName")).text));
            });
        }

        // The diplomacy window (SceneButtonsView.OnDiplomacyPressed) shows the player's fraction, no longer under development; its
        // change button opens the change window, which lists the two other fractions at the change's price, and a change to one
        // is sent and paid for.
        [Fact]
        public void TheFractionViewOpensTheChangeWindowWhichChangesToAnotherFractionForItsPrice()
        {
            SignedInServer.Windows(data =>
            {
                SignedInServer.InitDiplomacy(data);
                int deuterium = PlayerModel.CurrPlayer.EntitiesCount(EntityType.Deuterium);
                // On the base, whose UI camera the change window's list takes (PopupListWithIcons.cs:419); the change then waits for
                // the test's answer, given as the server would.
                SignedInServer.LoadBase();
                ALNetwork.Disconnect();

                DiplomacyPopup.Show();
                GameObject popup = PopUpController.Instance.getLastActivePopUp();
                // The under-development marker must be inactive, which shows that the real
                // fraction view is in use.
                Assert.False(((GameObject)Frames.Part(Assert.Single(popup.GetComponents<DiplomacyController>()), "_diplomacyUnderDevelopment")).activeSelf);
                var fraction = Assert.Single(popup.GetComponentsInChildren<FractionView>());

                fraction.OnChangeFractionPressed();
                var change = PopUpController.Instance.getLastActivePopUp().GetComponent<ChangeFractionView>();
                // The price label reads 5, the amount that is later taken from the deuterium
                // balance.
                Assert.Equal("5", ((UILabel)Frames.Part(change, "_price")).text);
                var list = (PopupListWithIcons)Frames.Part(change, "_popupList");
                Assert.Equal(new[] { "ALPHA", "OMEGA" }.Select(name => FractionsConfig.Instance.Fractions[name].LocalizedName),
                    (List<string>)Frames.Part(list, "_textsForPopup"));

                // Clicking the second item selects OMEGA, following the ALPHA, OMEGA order checked
                // just above.
                list.OnItemClicked(((List<PopupListWithIconsItem>)Frames.Part(list, "_itemsInPopup"))[1].gameObject);
                change.OnChangePressed();
                // Answer waits until the change request is sent, answers it with success, and
                // returns the request, whose fraction field names the chosen fraction.
                Assert.Equal("OMEGA", ServerData.Answer(ServerCommand.ChageFraction, answer => { }).GetString("fraction"));
                Assert.True(PlayerModel.CurrPlayer.Fraction.IsChanging);
                // The price is deducted locally once the answer arrives: the starting balance
                // minus 5.
                Assert.Equal(deuterium - 5, PlayerModel.CurrPlayer.EntitiesCount(EntityType.Deuterium));
            });
        }
    }
}
