/*
 * Checks DiplomacyService and the diplomacy windows. DiplomacyFrom resets the player loop, loads
 * the user and diplomacy configs from JSON, and feeds one server diplomacy object into the shared
 * DiplomacyService.instance, which the plain tests then query. The window tests run inside
 * SignedInServer.Windows and set up their diplomacy from the server data. As the asserts show, the
 * service finds names in any letter case and hands them back upper-cased. Commands sent while
 * ServerData.ClosedNetwork is in force are looked for in ALNetwork.CommandsUnderWaiting, and the
 * network is disconnected in finally.
 */
using System.Collections.Generic;
using System.Linq;
using AstroLords.Commands;
using AstroLords.Configs;
using AstroLords.Domain;
using AstroLords.Domain.Diplomacy;
using AstroLords.Domain.Missions.Result;
using AstroLords.Domain.OortCloud;
using AstroLords.Services;
using Astrolords.Datatypes;
using UnityEngine;
using Xunit;

namespace AstroLords.Tests
{
    [Collection("PlayerLoop")]
    public class SocialTests
    {
        static DiplomacyService DiplomacyFrom(CommandData diplomacy)
        {
            PlayerLoop.Reset();
            // The object is built and dropped, so only its constructor's effects matter here.
            new UserConfig(ServerData.Json("{\"storageCapacity\":10,\"lordSlotsInitialCount\":2}"));
            // Union, war and raid slots are 1 each, and the window test's counters are measured
            // against limits of this kind.
            ConfigController.Instance.AddConfig(new DiplomacyConfig(ServerData.Json(
                "{\"aggressionLifeTimeIntervalInHours\":1,\"unionBreakingTimeInterval\":1,\"initialWarSlots\":1," +
                "\"initialUnionSlots\":1,\"initialRaidSlots\":1,\"inputUnionOffersNumLimit\":1,\"outputUnionOffersNumLimit\":1," +
                "\"attacksLimitAtSameAsteroidPerDay\":3,\"espionageBanishCooldownInterval\":1,\"baseInspectionCacheTimeInterval\":1}")));
            DiplomacyService service = DiplomacyService.instance;
            // The object has the server's shape: aggressions, wars, unions, union offers,
            // conflicts and bases.
            service.UpdateDiplomacy(diplomacy);
            return service;
        }

        [Fact]
        public void DiplomacyBuiltFromServerRelationsReportsEachRelationAsGiven()
        {
            DiplomacyService service = DiplomacyFrom(ServerData.Json(
                "{\"aggressions\":[{\"playerName\":\"raider\",\"playerType\":0,\"bases\":[]}]," +
                "\"wars\":[{\"playerName\":\"spy\",\"playerType\":1,\"bases\":[]}]," +
                "\"unions\":[{\"playerName\":\"ally\",\"playerType\":0,\"bases\":[],\"statistics\":{\"incomingAssists\":1," +
                "\"outcomingAssists\":2,\"incomingCounterespionage\":0,\"outcomingCounterespionage\":0,\"spies\":0}}]," +
                "\"unionOffers\":[{\"username\":\"friend\",\"offerToMe\":true},{\"username\":\"asked\",\"offerToMe\":false}]," +
                "\"conflicts\":[],\"bases\":[]}"));

            // raider was given in lower case and is still found as RAIDER.
            Assert.True(service.IsInAgression("RAIDER"));
            // The war list holds exactly one entry, named in upper case.
            Assert.Equal("SPY", Assert.Single(service.wars).userName);
            DiplomacyRelationInfo spy = service.getRelation("spy");
            // playerType 1 comes back as ALIEN, and being at war gives the ENEMY relationship.
            Assert.Equal(PlayerType.ALIEN, spy.playerType);
            Assert.Equal(DiplomacyRelationship.ENEMY, spy.relationship);
            Assert.True(service.HasUnionWithUser("Ally"));
            Assert.Equal(DiplomacyRelationshipType.Union, service.getRelation("ALLY").RelationshipType);
            // offerToMe true marks an offer from that user, and false marks one sent to them.
            Assert.True(service.HasUnionOfferFrom("friend"));
            Assert.True(service.HasUnionOfferTo("ASKED"));
        }

        [Fact]
        public void AnAllysBaseHasTheUnionsAccessAndIsInspectedWhileTheWarsBasesAreEnemies()
        {
            DiplomacyService service = DiplomacyFrom(ServerData.Json(
                "{\"aggressions\":[],\"wars\":[{\"playerName\":\"foe\",\"playerType\":0,\"bases\":[]}]," +
                "\"unions\":[{\"playerName\":\"ally\",\"playerType\":0,\"bases\":[],\"statistics\":{\"incomingAssists\":0," +
                "\"outcomingAssists\":0,\"incomingCounterespionage\":0,\"outcomingCounterespionage\":0,\"spies\":0}}]," +
                "\"unionOffers\":[],\"conflicts\":[],\"bases\":[]}"));
            // Their bases come as the radar brings them.
            service.getRelation("ally").ApplyBase(new DiplomacyBaseInfo(7));
            service.getRelation("foe").ApplyBase(new WarBaseInfo(8));
            ServerData.ClosedNetwork();
            try
            {
                // A base of a union partner is expected to have SECONDARY_ASTEROIDS access.
                Assert.Equal(ObtainedAccessLevel.SECONDARY_ASTEROIDS, service.GetBase("ally", 7).AccessLevel);
                // Watching an ally's base asks the server for inspection data. With the network
                // closed, that command stays in CommandsUnderWaiting, where the wait finds it.
                DiplomacyController.WatchPlayerBase("ally", 7);
                Frames.RunUntil(() => ALNetwork.CommandsUnderWaiting.Any(c =>
                    c.GetServerCommand() == ServerCommand.DiplomacyGetInspectionData && c.GetString("interactingUserName") == "ally"));

                DiplomacyBaseInfo foeBase = service.GetBase("foe", 8);
                // A base of a war relation maps to ENEMY_ASTEROID among the Oort entity types.
                Assert.Equal(OortEntityType.ENEMY_ASTEROID,
                    DiplomacyRelationInfo.GetAsteroidOotEntityTypeByRelation(foeBase.relationship.relationship, foeBase.relationship.userName));
            }
            finally
            {
                ALNetwork.Disconnect();
            }
        }

        [Fact]
        public void OnlyPlainNumbersUpToTenMillionNameAliens()
        {
            // 10000000 is the largest name taken as an alien, 10000001 is a user, and 012 is a
            // user because of its leading zero.
            Assert.Equal(PlayerType.ALIEN, DiplomacyService.GetPlayerTypeFromName("10000000"));
            Assert.Equal(PlayerType.USER, DiplomacyService.GetPlayerTypeFromName("10000001"));
            Assert.Equal(PlayerType.USER, DiplomacyService.GetPlayerTypeFromName("012"));
        }

        [Fact]
        public void TheSabotageWindowTakesTheEnemyBaseAndSendsTheChosenSabotage()
        {
            SignedInServer.Windows(data =>
            {
                // An enemy in war, whose base the radar has brought.
                DiplomacyService.instance.UpdateDiplomacy(ServerData.Json("{\"aggressions\":[],\"wars\":[{\"playerName\":\"foe\",\"playerType\":0,\"bases\":[]}]," +
                    "\"unions\":[],\"unionOffers\":[],\"conflicts\":[],\"bases\":[]}"));
                // Registered as a WarBaseInfo so that the cast passed to Show below succeeds.
                DiplomacyService.instance.getRelation("foe").ApplyBase(new WarBaseInfo(8));

                // The enemy base's sabotage button (DiplomacyRelationView.OnSabotagePressed) opens the window with the base;
                // a target is picked and sent.
                SabotagePopUpObserver.Show((WarBaseInfo)DiplomacyService.instance.GetBase("foe", 8));
                var popup = PopUpController.Instance.getLastActivePopUp().GetComponent<SabotagePopUpObserver>();
                // Picks the shells sabotage and sends it; the command is then expected among those
                // waiting.
                popup.OnSabotageShellsPressed();
                popup.OnSendClick();

                Assert.NotNull(ServerData.Waiting<CreateSabotageCommand>());
            });
        }

        [Fact]
        public void TheDiplomacyButtonShowsTheUnionsOffersAndRaidsInEitherSizeAndAUnionsItemThenOpensAnOffersProposal()
        {
            SignedInServer.Windows(data =>
            {
                SignedInServer.InitDiplomacy(data);

                // The base's diplomacy button (SceneButtonsView.OnDiplomacyPressed) opens the window, whose model the binding
                // assembly makes, on its relations screen (those the window holds: GetComponent would add one to a blank part).
                DiplomacyPopup.Show();
                GameObject popup = PopUpController.Instance.getLastActivePopUp();
                // Assert.Single requires exactly one controller on the popup.
                var controller = Assert.Single(popup.GetComponents<DiplomacyController>());
                Assert.Equal("BindingDynamicAssembly.BindingDiplomacyModel", controller.model.GetType().FullName);
                var relations = Assert.Single(popup.GetComponentsInChildren<DiplomacyRelationsView>());
                // _shownItems holds one list of items per size: index 0 for the first size and
                // index 1 for the second.
                var itemsBySize = (List<List<DiplomacyRelationView>>)Frames.Part(relations, "_shownItems");
                // shownAt returns the user names of the active items that hold a relation at the
                // given size; inactive items and items without a relation are left out.
                System.Func<int, IEnumerable<string>> shownAt = size => itemsBySize[size]
                    .Where(item => item.gameObject.activeSelf && Frames.Part(item, "_relation") != null)
                    .Select(item => ((DiplomacyRelationInfo)Frames.Part(item, "_relation")).userName);

                // The ally, the offers and the raided player are shown in items of the second size, and each group's label counts
                // them against the one slot that the server's diplomacy config gives.
                Assert.Equal("3/1", ((UILabel)Frames.Part(relations, "_unionsCount")).text);
                Assert.Equal("1/1", ((UILabel)Frames.Part(relations, "_raidsCount")).text);
                Assert.Contains("VANGUARD", shownAt(1));
                Assert.Contains("RAIDED", shownAt(1));

                // Minus shows them in the first size's items, plus in the second's again.
                ((Component)Frames.Part(relations, "_minusButton")).gameObject.SendMessage("OnClick");
                Assert.Contains("VANGUARD", shownAt(0));
                Assert.Empty(shownAt(1));
                ((Component)Frames.Part(relations, "_plusButton")).gameObject.SendMessage("OnClick");
                Assert.Contains("VANGUARD", shownAt(1));
                Assert.Empty(shownAt(0));

                // The union ends (the server's diplomacy without it): its item shows the incoming offer, and a click on it opens the
                // offer's proposal (DiplomacyRelationView.cs:130-142, 527-530), not the union.
                var unionItem = itemsBySize[1].Single(item => item.gameObject.activeSelf
                    && (Frames.Part(item, "_relation") as DiplomacyRelationInfo)?.userName == "VANGUARD");
                CommandData diplomacy = data.GetCommandData("diplomacy");
                // Clearing the unions array in the data and applying it again ends the union while
                // the offers stay.
                diplomacy.GetArray("unions").Clear();
                DiplomacyService.instance.UpdateDiplomacy(diplomacy);
                unionItem.gameObject.SendMessage("OnClick");
                var proposal = Assert.Single(PopUpController.Instance.getLastActivePopUp().GetComponents<UnionProposalPopup>());
                // ENVOY is the sender of the incoming offer, so the proposal is marked incoming.
                Assert.Equal("ENVOY", Frames.Part(proposal, "_player"));
                Assert.True((bool)Frames.Part(proposal, "_incoming"));
            },
            // The server's pilot's diplomacy: a union with a base (an item shows its first, DiplomacyRelationView.cs:318-325) and
            // an offer in and one out; and a raided player with a base.
            data =>
            {
                // Copies the pilot account's diplomacy into this run's data, then adds a conflict
                // with raided. Its base 8 at lat 30, lng 10 gives the raid item a base to show.
                data.SetCommandData("diplomacy", ServerData.Account("pilot").GetCommandData("diplomacy"));
                data.GetCommandData("diplomacy").GetArray("conflicts").Add(ServerData.Json("{\"playerName\":\"raided\",\"playerType\":0," +
                    "\"bases\":[{\"id\":8,\"name\":\"Far\",\"location\":{\"lat\":30,\"lng\":10}}]}"));
            });
        }
    }
}
