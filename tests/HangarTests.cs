using AstroLords.Buffs;
using AstroLords.Domain;
using AstroLords.Generals;
using AstroLords.Player;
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
                // The captain's view (CaptainView.OnClick) opens the window, with the ship's presets and the premium services
                // that the sign-in sets up (BaseModel.OnLogin, InitPremiumServices); away from its base the captain can't be equipped.
                PresetsManager.OnLogin();
                SignedInServer.InitPremiumServices(data);
                CaptainPopup.ShowPopup(PlayerModel.CurrPlayer.GetGeneralById(1, false));

                Assert.Equal(3, ((UITabControl)Frames.Part(CaptainPopup.Instance, "_tabButtons")).SelectedTabInd);
            }, data => ((CommandData)data.GetArray("lords")[0]).GetCommandData("position").SetInt("type", 4));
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
    }
}
