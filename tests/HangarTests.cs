using System;
using System.Linq;
using AstroLords.Buffs;
using AstroLords.Domain;
using AstroLords.Generals;
using AstroLords.Player;
using AstroLords.Services;
using AstroLords.Shop;
using Assets.Scripts.AstroLords.Config;
using Astrolords.Datatypes;
using Battle.Weapons;
using UnityEngine;
using Xunit;

namespace AstroLords.Tests
{
    [Collection("PlayerLoop")]
    public class HangarTests
    {
        // A warrior of level 2 (100 exp) on base 5, as the server sends a captain.
        internal static LordInfo Captain(long id, float microchips)
        {
            PlayerLoop.Reset();
            AstroLordsLocalization.ClearLocalization();
            PopUpController.CreateInstance();
            Buff.Init();
            ShellConfig.Init();
            new UserConfig(ServerData.Json("{\"storageCapacity\":10,\"lordSlotsInitialCount\":3}"));
            new ShipsConfig(ServerData.Json("{\"shipConfigs\":{\"SCOUT\":{\"health\":100,\"weaponLimit\":20}}}"));
            new ConfigLord(ServerData.Json("{\"nameMaxLength\":20,\"levelsConfig\":{\"1\":{\"requirements\":{\"experience\":0}}," +
                "\"2\":{\"requirements\":{\"experience\":100}},\"3\":{\"requirements\":{\"experience\":200}}}}"));
            new ConfigLordExperience(ServerData.Json("{\"timedExperiences\":[],\"experiences\":{\"TRAINING\":{\"base\":10,\"multiplier\":20,\"factor\":1},\"BATTLE\":{\"factor\":1}}," +
                "\"training\":{\"interval\":1000,\"pricePerInterval\":{\"DEUTERIUM\":4},\"intervalsMaxCount\":10}}"));
            if (PlayerModel.CurrPlayer == null)
                PlayerModel.AddPlayer("pilot", false, true);
            var lord = new LordInfo(ServerData.Json("{\"lordId\":" + id + ",\"exp\":100,\"type\":\"WARRIOR\",\"level\":2,\"name\":\"Rex\"," +
                "\"freeSkillPoints\":0,\"skills\":{\"LEADERSHIP\":{\"data\":[]},\"PILOT\":{\"data\":[]},\"WEAPON\":{\"data\":[]}}," +
                "\"microchips\":" + microchips + ",\"officers\":{\"capacity\":1,\"data\":[]}," +
                "\"artifacts\":{\"capacity\":1,\"data\":[]},\"improves\":{\"capacity\":1,\"data\":[]},\"position\":{\"type\":1,\"baseId\":5}," +
                "\"ship\":{\"shipType\":" + (int)ShipType.SCOUT + ",\"minibotCurrent\":60,\"weapons\":[" +
                "{\"slotIndex\":0,\"type\":" + (int)EntityType.Bazooka + ",\"quantity\":7},{\"slotIndex\":1,\"type\":" + (int)EntityType.Missile + ",\"quantity\":-1}]}}"), PlayerModel.CurrPlayer.Id);
            PlayerModel.CurrPlayer.AddGeneral(lord);
            return lord;
        }

        [Fact]
        public void FinishedTrainingGivesTheCaptainItsExperienceAndLevel()
        {
            LordInfo lord = Captain(71, 0);
            Assert.Equal(ShipHealthState.Damaged, lord.ship.healthState);
            // The unlimited slot (-1) adds no shells to the count.
            Assert.Equal(7, lord.ship.getCurrentWeaponsCount);

            // Three intervals of 1000 ms that ended on the server's clock.
            lord.StartTraining(3, AppGlobalVariables.ServerTick - 5000);
            Assert.False(lord.ConsumesMicrochips);
            GeneralTrainingController.Instance.Update();

            // 1 * (10 + level 2 * 20) * 3 intervals = 150 exp: 250 in all reaches level 3.
            Assert.Null(lord.Training);
            Assert.Equal(250, lord.exp);
            Assert.Equal(3, lord.level);
        }

        [Fact]
        public void HungryCaptainIsNotSentToTraining()
        {
            bool? started = null;
            GeneralTrainingController.Instance.SendHangarTraining(Captain(72, 1), 2, ok => started = ok);
            Assert.False(started);
        }

        [Fact]
        public void APlayerWithoutCaptainsHiresOneFromTheHireWindow()
        {
            SignedInServer.Windows(data =>
            {
                // The captains panel opens the hire window for a player without captains.
                CaptainsPanel.ShowHireFirstGeneralPopupIfNeeded();
                Frames.RunUntil(() => PopUpController.Instance.getLastActivePopUp() != null);
                var view = PopUpController.Instance.getLastActivePopUp().GetComponent<HireLordView>();
                ((UIInput)Frames.Part(view, "_lordNameInput")).text = "Nova";
                view.HireLord();
                CommandData request = ServerData.Answer(ServerCommand.HireGeneral, answer => answer.SetCommandData("lord", ServerData.Json(
                    "{\"lordId\":7,\"type\":\"WARRIOR\",\"name\":\"Nova\",\"level\":1,\"exp\":0,\"freeSkillPoints\":0," +
                    "\"skills\":{\"LEADERSHIP\":{\"data\":[]},\"PILOT\":{\"data\":[]},\"WEAPON\":{\"data\":[]}},\"officers\":{\"capacity\":1,\"data\":[]}," +
                    "\"artifacts\":{\"capacity\":1,\"data\":[]},\"improves\":{\"capacity\":1,\"data\":[]},\"position\":{\"type\":1,\"baseId\":1}," +
                    "\"ship\":{\"shipType\":1,\"minibotCurrent\":0,\"weapons\":[]}}")));

                Assert.Equal("Nova", request.GetString("lordName"));
                Assert.Equal("Nova", PlayerModel.CurrPlayer.GetGeneralById(7, false).name);
                Assert.False(HireLordView.WasShown);
            }, data => data.GetArray("lords").Clear());
        }
    
        [Fact]
        public void TheCaptainWindowOpensOnTheStatisticsTabForACaptainAwayOnAMission()
        {
            SignedInServer.Windows(data =>
            {
                // Away from its base the captain can't be equipped.
                CaptainWindow(data);

                Assert.Equal(3, ((UITabControl)Frames.Part(CaptainPopup.Instance, "_tabButtons")).SelectedTabInd);
            }, data => ((CommandData)data.GetArray("lords")[0]).GetCommandData("position").SetInt("type", (int)BaseLordLocation.LordsPositionType.MISSION));
        }

        [Fact]
        public void TheScoutsShipViewShowsItsShellsLimitAndItsRepairButtonLoadsTheBasesMinibots()
        {
            SignedInServer.Windows(data =>
            {
                // The captain's window opens on its armory tab, whose ship view shows the scout's shells, none of its 20, and its repair
                // button uncovered, the ship having room for the base's minibots; the button sends the loading of minibots.
                CaptainWindow(data);
                var ship = (AstroLords.Hangar.ShipViewNotBattle)Frames.Part(Frames.Part(CaptainPopup.Instance, "_captainView"), "_shipView");
                Assert.Equal("0/20", ((UILabel)Frames.Part(ship, "_shellsCountAndLimit")).text);
                Assert.False(((UISprite)Frames.Part(ship, "_repairBlackout")).gameObject.activeSelf);
                ship.OnEquipMinibotsPressed();
                Assert.True(ServerData.Answer(ServerCommand.HangarEquipAction, answer => { }).GetBool("minibots"));
            });
        }

        [Fact]
        public void ACaptainReachingALevelAtTheEndOfAFightGetsTheLevelUpPopupWithItsNewLevel()
        {
            SignedInServer.Windows(data =>
            {
                // The battle's reward (BattleRewardInfoPopup.Init) credits 100 experience, level 2 of the server's config.
                GeneralController.AddExperianceFromEndOfFightCommand(ServerData.Json("{\"lordId\":1,\"exp\":100,\"currentExp\":100}"));
                Frames.RunUntil(() => PopUpController.Instance.getLastActivePopUp() != null);

                Assert.Equal("2", ((UILabel)Frames.Part(PopUpController.Instance.getLastActivePopUp().GetComponent<GeneralLevelUpPopup>(), "_levelNum")).text);
            });
        }

        [Fact]
        public void TheStarbasesBuildingOpensTheStarbaseWindowOnItsArmoryTab()
        {
            SignedInServer.Windows(data =>
            {
                // A tap on the base's starbase (BaseClient.OnBuildingClick) opens its building's window, which is the starbase's.
                var starbase = PlayerModel.CurrPlayer.GetBaseModel(1).Starbase;
                AstroLords.Buildings.View.BuildingPopup.Show(starbase.Id);

                Assert.Same(starbase, Frames.Part(StarbasePopup.Instance, "_starbase"));
                Assert.Equal(0, ((UITabControl)Frames.Part(StarbasePopup.Instance, "_tabButtons")).SelectedTabInd);
            });
        }

        // The server's new player's captain in its window (CaptainView.OnClick), with the ship's presets and the premium services
        // that the sign-in sets up (BaseModel.OnLogin, InitPremiumServices).
        static LordInfo CaptainWindow(CommandData data)
        {
            PresetsManager.OnLogin();
            SignedInServer.InitPremiumServices(data);
            CaptainPopup.ShowPopup(PlayerModel.CurrPlayer.GetGeneralById(1, false));
            return CaptainPopup.Instance.Captain;
        }

        // The row that shows the card in a cards view of the window clicked (StorageSlotView.OnClick, its button; an empty slot's row
        // keeps the lot that it showed before, StorageSlotView.cs:150-157): the card's window.
        static GameObject ClickCard(Component window, string view, long id)
        {
            ((CardHolderView)Frames.Part(window, view)).GetComponentsInChildren<StorageSlotView>().Single(row =>
                ((GameObject)Frames.Part(row, "_existingItemParent")).activeSelf && ((ShopLot)Frames.Part(row, "_lot")).Id == id).OnClick();
            return PopUpController.Instance.getLastActivePopUp();
        }

        // The one button that the card's window shows.
        static string Button(SetUnsetCardPopup window)
        {
            return new[] { "_setButtonParent", "_unsetButtonParent", "_cantUnsetButtonParent" }.Single(button => ((GameObject)Frames.Part(window, button)).activeSelf);
        }

        // The server's new player's cards (the officer 1, the artifact 2, the improve 3), each put on from the inventory of the cards tab
        // with its window's set button; then each taken off with its unset button but the improve, whose window shows it can't be.
        static void FitAndTakeOff(CardsDraggingView cards, Func<long, bool, ServerCommand> command, params long[] ids)
        {
            foreach (long id in ids)
            {
                var window = ClickCard(cards, "_inventoryView", id).GetComponent<SetUnsetCardPopup>();
                Assert.Equal("_setButtonParent", Button(window));
                window.OnSetPressed();
                ServerData.Answer(command(id, true), answer => { });
            }
            // The officer fills the one officer slot of the cards in use.
            Assert.Equal("1/1", ((UILabel)Frames.Part(Frames.Part(cards, "_cardsInUseView"), "_officersCountAndLimit")).text);
            foreach (long id in ids)
            {
                var window = ClickCard(cards, "_cardsInUseView", id).GetComponent<SetUnsetCardPopup>();
                Assert.Equal(id == 3 ? "_cantUnsetButtonParent" : "_unsetButtonParent", Button(window));
                if (id == 3)
                {
                    window.OnClosePressed();
                    continue;
                }
                window.OnUnsetPressed();
                ServerData.Answer(command(id, false), answer => { });
            }
        }

        [Fact]
        public void CardsArePutOnACaptainAndTheStarbaseAndTakenOffFromTheirWindowsShowingOnlyTheRightButton()
        {
            SignedInServer.Windows(data =>
            {
                // The captain's window on its cards tab, the handler of its tab button; the starbase's cards read the player's own
                // relation, which the sign-in makes (DiplomacyService.OnLoginAfterPlayerCreated).
                LordInfo captain = CaptainWindow(data);
                CaptainPopup.Instance.OnCardsTabShown();
                DiplomacyService.OnLoginAfterPlayerCreated();
                FitAndTakeOff((CardsDraggingView)Frames.Part(CaptainPopup.Instance, "_cardsDragging"), (id, set) => id == 1 ?
                    (set ? ServerCommand.HangarApplyLordOfficer : ServerCommand.HangarUnapplyLordOfficer) : id == 2 ?
                    (set ? ServerCommand.HangarApplyLordArtefact : ServerCommand.HangarUnapplyLordArtefact) : ServerCommand.HangarApplyLordImprove, 1, 2, 3);
                Assert.Equal(new[] { 3 }, captain.CardsHolder.Select(card => card.id));
                CaptainPopup.Instance.OnClosePressed();

                // The starbase's window (BaseClient.OnBuildingClick) on its cards tab, through the tab's button.
                AstroLords.Buildings.View.BuildingPopup.Show(PlayerModel.CurrPlayer.GetBaseModel(1).Starbase.Id);
                ((System.Collections.Generic.List<UIEventListener>)Frames.Part(Frames.Part(StarbasePopup.Instance, "_tabButtons"), "_tab_buttons"))[1].gameObject.SendMessage("OnClick");
                FitAndTakeOff((CardsDraggingView)Frames.Part(StarbasePopup.Instance, "_cardsDragging"), (id, set) => set ? ServerCommand.StarbaseSetCard : ServerCommand.StarbaseUnsetCard, 1, 2);
                Assert.Empty(PlayerModel.CurrPlayer.GetBaseModel(1).Starbase.CardsHolder);
                Assert.Equal(new[] { 1, 2, 4 }, PlayerModel.CurrPlayer.Cards.Select(card => card.id).OrderBy(id => id));
            });
        }

        [Fact]
        public void AContractIsAppliedFromTheOfficersContractsAndProlongsTheOfficerByItsDuration()
        {
            SignedInServer.Windows(data =>
            {
                // The officer's window from the captain's cards tab opens its contracts, which list the player's contract; its row opens
                // the contract's window, whose apply button sends it; the server's answer prolongs the officer by the contract's day.
                CaptainWindow(data);
                CaptainPopup.Instance.OnCardsTabShown();
                var officer = ClickCard((Component)Frames.Part(CaptainPopup.Instance, "_cardsDragging"), "_inventoryView", 1).GetComponent<SetUnsetCardPopup>();
                officer.OnOpenContractsClicked();
                GameObject contract = ClickCard(officer, "_contractsView", 4);
                Assert.Equal("Hangar/PopupContractApply", contract.name);
                contract.GetComponent<ContractApplyPopupView>().OnApplyPressed();
                CommandData request = ServerData.Answer(ServerCommand.HangarApplyContractStore, answer => { });

                Assert.Equal(new[] { 1L, 4L }, new[] { request.GetLong("officerId"), request.GetLong("contractId") });
                Assert.Equal(2 * 86400000L, PlayerModel.CurrPlayer.Cards.GetCard(1).Duration);
                Assert.Null(PlayerModel.CurrPlayer.Cards.GetCard(4));
            });
        }

        // The confirmation of a price, as the window's last popup: its price checked and confirmed.
        static void ConfirmPrice(string price)
        {
            var confirmation = PopUpController.Instance.getLastActivePopUp().GetComponent<SpendingConfirmationPopup>();
            Assert.Equal(price, ((UILabel)Frames.Part(confirmation, "_price")).text);
            confirmation.OnOkPressed();
        }

        [Fact]
        public void ACaptainIsRenamedForItsPriceAndASecondRenameIsRefusedForWantOfDeuterium()
        {
            SignedInServer.Windows(data =>
            {
                // The window's name button asks for the name, then confirms the server's price, 6 of the new player's 10 deuterium; the
                // server's answer renames the captain and takes the price.
                LordInfo captain = CaptainWindow(data);
                CaptainPopup.Instance.OnEditNamePressed();
                Frames.TypeAnswer("Nova");
                ConfirmPrice("6");
                Assert.Equal("Nova", ServerData.Answer(ServerCommand.HangarChangeLordname, answer => { }).GetString("name"));
                Assert.Equal("Nova", captain.name);
                Assert.Equal(4, PlayerModel.CurrPlayer.EntitiesCount(EntityType.Deuterium));

                // The 4 left are refused before a name is asked, with the popup that tells of too little deuterium.
                CaptainPopup.Instance.OnEditNamePressed();
                var refusal = PopUpController.Instance.getLastActivePopUp().GetComponent<PlayThroughPopup>();
                Assert.Equal(AstroLordsLocalization.getValue("NOT_ENOUGH_DEUTERIUM"), ((UILabel)Frames.Part(refusal, "_messageLabel")).text);
            });
        }

        [Fact]
        public void ACaptainsSkillsAreResetAndTheCaptainFiredEachForItsConfirmedPrice()
        {
            SignedInServer.Windows(data =>
            {
                // The window's reset button confirms the server's price, 2 and 1 for the captain's level; the server's answer takes it.
                CaptainWindow(data);
                CaptainPopup.Instance.OnResetSkillsClicked();
                ConfirmPrice("3");
                Assert.Equal(1, ServerData.Answer(ServerCommand.ResetGeneralSkills, answer => { }).GetLong("lordId"));
                Assert.Equal(7, PlayerModel.CurrPlayer.EntitiesCount(EntityType.Deuterium));

                // Its fire button confirms the firing's price, 3; the server's answer takes it and closes the window.
                CaptainPopup.Instance.OnFireCaptainClicked();
                ConfirmPrice("3");
                Assert.Equal(1, ServerData.Answer(ServerCommand.FireGeneral, answer => { }).GetLong("lordId"));
                Assert.Equal(4, PlayerModel.CurrPlayer.EntitiesCount(EntityType.Deuterium));
                Assert.False(CaptainPopup.Instance.gameObject.activeInHierarchy);
            });
        }

        [Fact]
        public void ACaptainLearnsAPilotingSkillLevelAndBuysItsPremiumShipForItsPrice()
        {
            SignedInServer.Windows(data =>
            {
                // The skills tab's piloting skill opens its window, whose learn button spends the captain's free point on its level 1; the
                // server's answer gives the level.
                LordInfo captain = CaptainWindow(data);
                CaptainPopup.Instance.OnSkillsTabShown();
                var skill = ((System.Collections.Generic.List<SkillView>)Frames.Part(Frames.Part(Frames.Part(CaptainPopup.Instance, "_skillsView"),
                    "_pilotingSkills"), "_skillViews")).Single();
                skill.OnClick();
                Assert.True(((UIButton)Frames.Part(SkillInfoView.Instance, "_learnButton")).isEnabled);
                SkillInfoView.Instance.SendMessage("OnLearnPressed", SkillInfoView.Instance.gameObject);
                Assert.Equal(1, ServerData.Answer(ServerCommand.HangarLearnLordSkill, answer => { }).GetInt("level"));
                Assert.Equal(1, captain.GetSkill(TreeSkillCategory.PILOT, "SCOUT_PILOTING").Level);
                Assert.Equal(0, captain.freeSkillPoints);

                // The skill's premium ship button shows the ship's price, 8 of the new player's 10 deuterium, which its purchase takes.
                skill.OnClick();
                ((BuyPremiumShipButton)Frames.Part(SkillInfoView.Instance, "_buyPremiumButton")).OnClick();
                var premium = PopUpController.Instance.getLastActivePopUp().GetComponent<BuyPremiumShipPopup>();
                Assert.Equal("8", ((UILabel)Frames.Part(premium, "_requiredDeuterium")).text);
                premium.SendMessage("OnBuyPressed", premium.gameObject);
                ServerData.Answer(ServerCommand.BuyPremiumShip, answer => { });
                Assert.Equal(ShipType.PREMIUM_SCOUT, captain.ship.shipType);
                Assert.Equal(2, PlayerModel.CurrPlayer.EntitiesCount(EntityType.Deuterium));
            });
        }

        [Fact]
        public void ACancelledTrainingAsksItsQuestionAndPaysBackHalfItsPrice()
        {
            SignedInServer.Windows(data =>
            {
                // The window's training button (CaptainTrainingView.OnTrainingClicked) opens the training, 5 intervals of the slider's
                // start at the server's 2 deuterium each; its start asks its question, is confirmed and answered, which opens the
                // training in progress.
                LordInfo captain = CaptainWindow(data);
                CaptainTrainingView.OnTrainingClicked(captain);
                PopUpController.Instance.getLastActivePopUp().GetComponent<AstroLords.Hangar.Training.PopUpLordTraining>().OnTrainPressed();
                Assert.Equal("Train the captain for:", ((UILabel)Frames.Part(PopUpController.Instance.getLastActivePopUp()
                    .GetComponent<SpendingConfirmationPopup>(), "_question")).text);
                ConfirmPrice("10");
                ServerData.Answer(ServerCommand.HangarStartTraining, answer => { });
                Assert.Equal(0, PlayerModel.CurrPlayer.EntitiesCount(EntityType.Deuterium));

                // Its cancel button asks the hangar texts' question with half the price paid back; the server's answer pays it.
                PopUpController.Instance.getLastActivePopUp().GetComponent<AstroLords.Hangar.Training.PopUpTrainingLordInProgress>().OnCancelTrainPressed();
                var question = (UILabel)Frames.Part(PopUpController.Instance.getLastActivePopUp().GetComponent<SpendingConfirmationPopup>(), "_question");
                Assert.Equal("Cancel the training? Part of its price is paid back:", question.text);
                ConfirmPrice("5");
                ServerData.Answer(ServerCommand.HangarCancelTraining, answer => { });
                Assert.Null(captain.Training);
                Assert.Equal(5, PlayerModel.CurrPlayer.EntitiesCount(EntityType.Deuterium));
            });
        }
    }
}
