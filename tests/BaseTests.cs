using System.IO;
using System.Linq;
using Assets.Scripts.Base;
using AstroLords.Buffs;
using AstroLords.Base.Buildings;
using AstroLords.Buildings.View;
using AstroLords.OortCloud;
using AstroLords.Player;
using AstroLords.Services;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.Datatypes;
using Astrolords.Datatypes;
using UnityEngine;
using Xunit;

namespace AstroLords.Tests
{
    [Collection("PlayerLoop")]
    public class BaseTests
    {
        // Another player whose buffs come from the server, under the given limits.
        static PlayerModel Neighbour(string name, string limits)
        {
            Buff.Init();
            Assets.Scripts.AstroLords.Config.AppGlobalVariables.LoggingNetworkEnabled = false; // the start turns it on
            new UserConfig(ServerData.Json("{\"storageCapacity\":10,\"lordSlotsInitialCount\":1}"));
            new ConfigBuffsLimit(ServerData.Json("{\"limits\":[" + limits + "]}"));
            if (PlayerModel.CurrPlayer == null)
                PlayerModel.AddPlayer("pilot", false, true);
            return PlayerModel.AddPlayer(name, false, false);
        }

        [Fact]
        public void ServerBuffsRaiseAsteroidValuesByTheirSummedShareUpToTheConfiguredLimit()
        {
            PlayerModel neighbour = Neighbour("neighbour", "{\"predicate\":\"/BASE_ID/*/ENERGY_GENERATION/\",\"relativeMaximum\":0.6}");
            var first = new BuffableInt(100, "ENERGY_GENERATION", neighbour.Id, new PredicatesCollection().AddBaseId(5));
            var second = new BuffableInt(100, "ENERGY_GENERATION", neighbour.Id, new PredicatesCollection().AddBaseId(6));

            BuffsController.OnBuffsReceived(neighbour.Id, ServerData.Json("{\"buffs\":[" +
                "{\"name\":\"/BASE_ID/5/ENERGY_GENERATION/\",\"multiplier\":0.25}," +
                "{\"name\":\"/BASE_ID/5/ENERGY_GENERATION/\",\"multiplier\":0.25}," +
                "{\"name\":\"/BASE_ID/6/ENERGY_GENERATION/\",\"addition\":40}," +
                "{\"name\":\"/BASE_ID/((?!5).)*/ENERGY_GENERATION/\",\"addition\":30}]}").GetArray("buffs"));

            // Shares of one stage add up (not compound); a buff reaches only the asteroids it names.
            Assert.Equal(150, first.Value);
            // 170 (the "all but 5" buff included) is held to the limit: 60% over the unbuffed value.
            Assert.Equal(160, second.Value);
        }

        [Fact]
        public void AnIntApplyingOrderCountsFromZeroForTheFirstStage()
        {
            PlayerModel neighbour = Neighbour("orderly", "");
            var value = new BuffableInt(100, "ENERGY_GENERATION", neighbour.Id, new PredicatesCollection().AddBaseId(9));

            BuffsController.OnBuffsReceived(neighbour.Id, ServerData.Json("{\"buffs\":[" +
                "{\"name\":\"/BASE_ID/9/ENERGY_GENERATION/\",\"multiplier\":0.5,\"applyingOrder\":1}," +
                "{\"name\":\"/BASE_ID/9/ENERGY_GENERATION/\",\"addition\":20,\"applyingOrder\":0}]}").GetArray("buffs"));

            // First adds 20, then Second takes half again: (100 + 20) * 1.5.
            Assert.Equal(180, value.Value);
        }

        // A product's slot on the main building's construction line.
        static string Slot(string product)
        {
            return "\"" + product + "\":{\"performance\":1,\"energyConsumption\":0,\"workersConsumption\":0,\"maxOrderCount\":1,\"simultaneousNumber\":1}";
        }

        // A building's looks, one model for every level.
        static string Looks(string building)
        {
            return "\"" + building + "\":{\"name\":\"\",\"description\":\"\",\"atlasName\":\"\",\"spriteName\":\"\",\"sortOrder\":0," +
                "\"models\":{\"MAIN_DEFAULT\":[{\"level\":1,\"spriteName\":\"\"}]}}";
        }

        // The server's configs with a starbase, a main building whose line builds minerals and the products of mainLine, and a building
        // of levels 1 and 2: its level 2's process description and its own conveyor slots by level, if any.
        static void WithBuilding(string data, string building, string level2Process, string[] mainLine, string conveyors, params string[] products)
        {
            string common = Path.Combine(data, "config", "common", "common");
            File.WriteAllText(Path.Combine(common, "configBuildings.json"), "{\"buildingConfigs\":{" +
                "\"STARBASE\":{\"type\":\"STARBASE\",\"positionType\":\"NONE\",\"minLevel\":1,\"maxLevel\":1,\"buildingLevelConfigs\":{\"1\":{}}}," +
                "\"MAIN\":{\"type\":\"MAIN\",\"positionType\":\"SEVEN\",\"minLevel\":1,\"maxLevel\":1,\"buildingLevelConfigs\":{\"1\":{}}}," +
                "\"" + building + "\":{\"type\":\"" + building + "\",\"positionType\":\"ONE\",\"minLevel\":1,\"maxLevel\":2,\"buildingLevelConfigs\":{\"1\":{},\"2\":{}}}}}");
            File.WriteAllText(Path.Combine(common, "configBuildingsLifeCycle.json"), "{\"buildingLifeCycleConfigs\":{" +
                "\"STARBASE\":{\"buildingLifeCycleLevelConfigs\":{\"1\":{\"processDescription\":{}}}}," +
                "\"MAIN\":{\"buildingLifeCycleLevelConfigs\":{\"1\":{\"processDescription\":{}}}}," +
                "\"" + building + "\":{\"buildingLifeCycleLevelConfigs\":{\"1\":{\"processDescription\":{}},\"2\":{\"processDescription\":" + level2Process + "}}}}," +
                "\"instantCompletionPricePerInterval\":{\"duration\":60000,\"price\":{}}}");
            File.WriteAllText(Path.Combine(common, "configBuildingConveyers.json"), "{\"buildingConveyersConfig\":{\"MAIN\":{\"buildingConveyerConfigLevels\":{\"1\":{" +
                "\"constructionLineCapacity\":2,\"waitingQueueCapacity\":2,\"capacity\":1,\"conveyerConstructionSlotConfigs\":{" +
                string.Join(",", new[] { "MINERALS" }.Concat(mainLine).Select(Slot)) + "}}}}" + conveyors + "},\"premiumSlotPrice\":{}}");
            File.WriteAllText(Path.Combine(common, "configConveyerProductions.json"), "{\"productionRequirements\":{" + string.Join(",",
                new[] { "MINERALS" }.Concat(products).Select(product => "\"" + product + "\":{\"points\":1,\"consumption\":{\"energy\":0,\"workers\":0}}")) + "}}");
            File.WriteAllText(Path.Combine(data, "config", "ui", "EN", "configBuildingsUI.json"), "{\"buildingUI\":{" +
                Looks("STARBASE") + "," + Looks("MAIN") + "," + Looks(building) + "}}");
        }

        // The server's configs with a warehouse (levels 1 and 2) that the main building's line builds; upgrading it to level 2 costs
        // 30 minerals.
        static void WithWarehouse(string data)
        {
            WithBuilding(data, "WAREHOUSE", "{\"UPGRADE\":{\"requirement\":{\"points\":60,\"consumption\":{\"energy\":0,\"workers\":0}," +
                "\"price\":{\"countables\":{\"MINERALS\":30}}}}}", new[] { "WAREHOUSE" }, "", "WAREHOUSE");
        }

        // The server's configs with a minibots plant (levels 1 and 2) whose conveyor slots open at level 1 (minibots) and 2 (microchips).
        static void WithFactory(string data)
        {
            WithBuilding(data, "MINIBOTS_PLANT", "{}", new string[0], ",\"MINIBOTS_PLANT\":{\"buildingConveyerConfigLevels\":{" +
                "\"1\":{\"conveyerConstructionSlotConfigs\":{" + Slot("MINIBOT") + "}},\"2\":{\"conveyerConstructionSlotConfigs\":{" + Slot("MICROCHIP") + "}}}}",
                "MINIBOT", "MICROCHIP");
        }

        // The new player's base, beside its main building a minibots plant at level 1 (id 3).
        static void Plant(CommandData data)
        {
            ((CommandData)data.GetArray("bases")[0]).GetArray("buildings").Add(ServerData.Json("{\"id\":3,\"buildingType\":" + (int)EntityType.MinibotsPlant +
                ",\"level\":1,\"processType\":5,\"enabled\":true,\"paused\":false,\"autoPaused\":false,\"position\":{\"first\":{\"line\":2,\"position\":3}}}"));
        }

        // The first of a building's status icons, shown once the base refreshes them (every few seconds, Building.cs:455-463).
        static string FirstStatusIcon(Building view)
        {
            Frames.RunUntil(() => Frames.Part(view, "_statusIcons") != null);
            var icon = ((System.Collections.Generic.List<UISprite>)Frames.Part(Frames.Part(view, "_statusIcons"), "_icons"))[0];
            Assert.True(icon.gameObject.activeSelf);
            return icon.spriteName;
        }

        [Fact]
        public void TheBaseSceneShowsAViewOfEachBuildingOfTheServersPlayerAndThePausedAndQueuedOnesStatusIcons()
        {
            SignedInServer.Windows(data =>
            {
                // The server's new player's base.
                SignedInServer.LoadBase();
                PlayerLoop.RunFrame();
                var asteroid = UnityEngine.Object.FindObjectOfType<BaseAsteroid>();

                foreach (CommandData building in ((CommandData)data.GetArray("bases")[0]).GetArray("buildings"))
                {
                    Building view = asteroid.GetBuildingView(building.GetLong("id"));
                    Assert.NotNull(view);
                    Assert.Equal((EntityType)building.GetInt("buildingType"), view.ActualBuildingType);
                }
                Assert.Equal(AtlasManager.PausePicName, FirstStatusIcon(asteroid.GetBuildingView(3)));
                Assert.Equal(AtlasManager.InQueuePicName, FirstStatusIcon(asteroid.GetBuildingView(4)));
            },
            // Beside its starbase and main building, two markets under construction: one paused on the starbase's construction
            // line, after the line's minerals (the line's first place, ConveyorModelDeserializer.cs:95-97), one in its queue.
            data =>
            {
                var home = (CommandData)data.GetArray("bases")[0];
                string construction = ",\"type\":" + (int)EntityType.Market + ",\"processType\":" + (int)ProcessType.CONSTRUCTION;
                foreach (int id in new[] { 3, 4 })
                    home.GetArray("buildings").Add(ServerData.Json("{\"id\":" + id + ",\"buildingType\":" + (int)EntityType.Market + ",\"level\":1,\"processType\":" +
                        (int)ProcessType.CONSTRUCTION + ",\"enabled\":true,\"paused\":false,\"autoPaused\":false,\"position\":{\"first\":{\"line\":2,\"position\":" + id + "}}}"));
                ((CommandData)home.GetArray("buildings")[0]).SetCommandData("conveyer", ServerData.Json("{" +
                    "\"constructionLine\":[{\"id\":8,\"type\":" + (int)EntityType.Minerals + "},{\"id\":9,\"buildingId\":3" + construction + ",\"paused\":true}]," +
                    "\"constructionQueue\":[{\"id\":10,\"buildingId\":4" + construction + "}]}"));
            });
        }

        // Each building of the shown base has its view on the asteroid, and a tap on it opens its window (BaseClient.cs:198-217): the
        // starbase's or the building's.
        static void TapEachBuilding(CommandData home)
        {
            var asteroid = UnityEngine.Object.FindObjectOfType<BaseAsteroid>();
            foreach (CommandData building in home.GetArray("buildings"))
            {
                long id = building.GetLong("id");
                Assert.NotNull(asteroid.GetBuildingView(id));
                BaseClient.ShowBuildingPopup(id);
                GameObject window = PopUpController.Instance.getLastActivePopUp();
                if (building.GetInt("buildingType") == (int)EntityType.Starbase)
                    Assert.NotNull(window.GetComponent<StarbasePopup>());
                else
                {
                    Assert.NotNull(window.GetComponent<BuildingPopup>());
                    Assert.Equal(id, BuildingPopup.ShownBuilding.Id);
                }
                PopUpController.Instance.closeAllPopups();
            }
        }

        [Fact]
        public void EachOfThePilotsBuildingsOpensItsWindowOnItsHomeAndOnTheOutpostThatTheAsteroidSelectionPanelShows()
        {
            SignedInServer.Pilot(data =>
            {
                // The connection signed in as the pilot, and what the sign-in reads before the bases show (BaseModel.cs:839, 886).
                SignedInServer.SignInAsPilot();
                BaseService<DiplomacyService>.instance.UpdateDiplomacy(data.GetCommandData("diplomacy"));
                OortModel2.OnLogin();
                try
                {
                    // The base shown again once it has loaded, as the sign-in shows it (BaseModel.cs:582): the blank asteroid is
                    // replaced (BaseView2.cs:112), and the replaced one is destroyed at the frame's end.
                    SignedInServer.LoadBase();
                    Assets.Scripts.Base.Logic.BaseModel.SelectBase(1);
                    PlayerLoop.RunFrame();
                    TapEachBuilding((CommandData)data.GetArray("bases")[0]);

                    // The panel, opened, shows the outpost's icon, whose click shows the outpost (index 1) on a new asteroid (BaseView2.cs:112).
                    AsteroidSelectionPanelView.UpdateAsteroidSelectionPanel();
                    var panel = UnityEngine.Object.FindObjectOfType<AsteroidSelectionPanelView>();
                    panel.OnShowHideSwitchPressed();
                    panel.GetComponentsInChildren<AsteroidIconView>().Single(icon => icon.AsteroidId == 2).OnClick();
                    PlayerLoop.RunFrame();
                    Assert.Equal(1, Assets.Scripts.Base.Logic.BaseModel.CurrentIndexBase);
                    TapEachBuilding((CommandData)data.GetArray("bases")[1]);
                }
                finally
                {
                    OortModel2.OnLogout();
                }
            });
        }

        [Fact]
        public void UpgradeAnswerTakesThePriceAndPutsTheBuildingOnTheConstructionLineAndAnIdleBuildingAtItsMaxLevelGetsTheAlert()
        {
            SignedInServer.Windows(data =>
            {
                // The idle main building, at its max level with no branch, gets the alert, not the popup.
                GameObject shown = PopUpController.Instance.getLastActivePopUp();
                UpgradeBuildingView.Show(PlayerModel.CurrPlayer.GetBaseModel(1).GetBuildingByType(EntityType.MainBuilding).Id, 1);
                Assert.Equal(AstroLordsLocalization.insertFormattedText("GAME_BUILDING_CANT_UPGRADE_MAX_LEVEL"), AlertsManager.GetTopAlert());
                Assert.Same(shown, PopUpController.Instance.getLastActivePopUp());

                // The warehouse's upgrade popup and its upgrade button.
                UpgradeBuildingView.Show(3, 1);
                ((BuildingModificationView)Frames.Part(UpgradeBuildingView.Instance, "_buildingModificationView")).OnUpgradeButtonClick();
                // The server's answer: the upgrade on the base's construction line.
                ServerData.Answer(ServerCommand.UpgradeBuilding, a => a.SetCommandData("conveyer", ServerData.Json("{\"constructionLine\":[" +
                    "{\"id\":9,\"buildingId\":3,\"type\":" + (int)EntityType.Warehouse + ",\"processType\":" + (int)ProcessType.UPGRADE + "}]}")));

                Assert.True(PlayerModel.CurrPlayer.GetBaseModel(1).ConstructionLine.LineContains(3));
                Assert.Equal(70, PlayerModel.CurrPlayer.EntitiesCount(EntityType.Minerals, 1));
            },
            // The new player's base, beside its main building the warehouse at level 1, holding 100 minerals.
            data =>
            {
                CommandData home = (CommandData)data.GetArray("bases")[0];
                home.SetCommandData("resources", ServerData.Json("{\"countables\":{\"MINERALS\":100}}"));
                home.GetArray("buildings").Add(ServerData.Json("{\"id\":3,\"buildingType\":" + (int)EntityType.Warehouse +
                    ",\"level\":1,\"processType\":5,\"enabled\":true,\"paused\":false,\"autoPaused\":false}"));
            }, WithWarehouse);
        }

        [Fact]
        public void AFactorysPopupShowsTheConveyorOfEachSlotThatItsLevelOpensAndLocksTheOthers()
        {
            SignedInServer.Windows(data =>
            {
                // On the base, a tap on the plant (BaseClient.CheckBuildingClick) opens its building's popup.
                SignedInServer.LoadBase();
                BaseClient.ShowBuildingPopup(3);

                // The popup's factory part shows the level-1 slot: its product and the plant's minibot conveyor.
                var factory = (IReadonlyProducingBuildingModel)PlayerModel.CurrPlayer.GetBaseModel(1).GetBuildingById(3);
                FactoryView view = BuildingPopup.Instance.FactoryView;
                Assert.True(view.gameObject.activeInHierarchy);
                var product = ((System.Collections.Generic.List<ProductInfoView>)Frames.Part(view, "_productViews"))[0];
                Assert.True(product.gameObject.activeSelf);
                Assert.Equal(AtlasManager.GetEntityPicName(EntityType.Minibot), ((UISprite)Frames.Part(product, "_itemPic")).spriteName);
                var conveyor = ((System.Collections.Generic.List<ConveyorView>)Frames.Part(view, "_conveyorViews"))[0];
                Assert.True(conveyor.gameObject.activeSelf);
                Assert.Same(factory.GetProducingConveyor(EntityType.Minibot), Frames.Part(conveyor, "_conveyor"));
                // The level-2 slot shows its product under its lock.
                Assert.True(((System.Collections.Generic.List<ProductInfoView>)Frames.Part(view, "_productViews"))[1].gameObject.activeSelf);
                Assert.True(((System.Collections.Generic.List<GameObject>)Frames.Part(view, "_levelLocks"))[0].activeSelf);
            },
            Plant, WithFactory);
        }

        // A button of the scene's navigation panel, once its Start has wired it, clicked; the scene that it loads.
        static void Navigate(string button, string scene)
        {
            PlayerLoop.RunFrame();
            ((UIEventListener)Frames.Part(BaseNavigationPanel.Instance, button)).gameObject.SendMessage("OnClick");
            Frames.RunUntil(() => Scene.CurrentSceneName == scene);
        }

        [Fact]
        public void TheBasesNavigationPanelLoadsTheHangarTheOortCloudAndTheArenaAndItsDebugButtonTheDebugPanel()
        {
            SignedInServer.Windows(data =>
            {
                // A supporter's sign-in (BaseModel.DeserializeClientRoleAndId) gives the panel its debug button (BaseNavigationPanel.cs:170);
                // the Oort cloud and the arena are read as the sign-in reads them.
                AppGlobalVariables.ClientRole = ClientRoleType.SUPPORTER;
                BaseService<DiplomacyService>.instance.UpdateDiplomacy(data.GetCommandData("diplomacy"));
                OortModel2.OnLogin();
                ArenaController.OnLogin();
                try
                {
                    SignedInServer.LoadBase();
                    // Each button of the base's panel loads its scene, whose panel's base button leads back.
                    foreach (var button in new[] { new[] { "_hangarNavigationButton", "hangar" }, new[] { "_oortCloudNavigationButton", "oortCloud" },
                        new[] { "_arenaNavigationButton", "fight" } })
                    {
                        Navigate(button[0], button[1]);
                        Navigate("_baseNavigationButton", "base");
                    }
                    Navigate("_debugPanelNavigationButton", "debugPanel");
                }
                finally
                {
                    AppGlobalVariables.ClientRole = ClientRoleType.GAMER;
                    OortModel2.OnLogout();
                    ArenaController.OnLogout();
                }
            });
        }

        // The scaffoldings under a building's view (BuildingStateVisualizationView.cs:47-60), once the view has shown the base's
        // changes, as the game controller has it do each frame after the sign-in (GameController.cs:80-93).
        static ConstructionScaffoldingView[] Scaffoldings(long id)
        {
            var until = System.DateTime.UtcNow.AddMilliseconds(50);
            Frames.RunUntil(() => System.DateTime.UtcNow > until);
            BuildingStateVisualizationView.Instance.Update();
            PlayerLoop.RunFrame();
            return UnityEngine.Object.FindObjectOfType<BaseAsteroid>().GetBuildingView(id).GetComponentsInChildren<ConstructionScaffoldingView>();
        }

        [Fact]
        public void TheMineIsBuiltUnderItsScaffoldingAndFinishedNowAndTheOutpostsMineIsUpgraded()
        {
            SignedInServer.Pilot(data =>
            {
                // On the base, with the sciences that the sign-in reads (ScienceService.OnServerReady), the construction window offers
                // the mine and the market (UIConstructionWindow.cs:177); the mine opens its build window, whose build button places it
                // on a free hex, and the placing window's build button sends it (BaseAsteroid.OnBuildingPlacingConfirmed).
                ScienceService.instance.OnLogin();
                ScienceService.instance.OnServerReady(data);
                SignedInServer.LoadBase();
                UIConstructionWindow.Show();
                var previews = UnityEngine.Object.FindObjectOfType<UIConstructionWindow>().GetComponentsInChildren<UIBuildingPreview>();
                Assert.Equal(new[] { EntityType.Mine, EntityType.Market }, previews.Select(preview => preview.Configuration.BuildingType).OrderBy(type => type).ToArray());
                previews.Single(preview => preview.Configuration.BuildingType == EntityType.Mine).OnClick();
                PopUpController.Instance.getLastActivePopUp().GetComponent<UIBuildWindow>().OnBuildClick();
                PopUpController.Instance.getLastActivePopUp().GetComponent<BuildingSelectPlaceView>().OnBuildPressed();
                // The server's answer: the mine on that hex, under construction on the main building's line, under its scaffolding.
                CommandData request = ServerData.Answer(ServerCommand.BuildBuilding, a =>
                {
                    var hex = (CommandData)ALNetwork.CommandsUnderWaiting.First(c => c.GetServerCommand() == ServerCommand.BuildBuilding).GetCommandData("position").GetArray("hexes")[0];
                    a.SetCommandData("building", ServerData.Json("{\"id\":8,\"buildingType\":" + (int)EntityType.Mine + ",\"level\":1,\"processType\":0," +
                        "\"enabled\":true,\"paused\":false,\"autoPaused\":false,\"position\":{\"first\":{\"line\":" + hex.GetInt("line") + ",\"position\":" + hex.GetInt("linePosition") + "}}}"));
                    a.SetCommandData("conveyer", ServerData.Json("{\"constructionLine\":[{\"id\":9,\"buildingId\":8,\"type\":" + (int)EntityType.Mine +
                        ",\"processType\":0,\"lastUpdateTime\":" + AppGlobalVariables.ServerTick + "}]}"));
                });
                Assert.Equal((int)EntityType.Mine, request.GetInt("type"));
                var home = PlayerModel.CurrPlayer.GetBaseModel(1);
                Assert.True(home.ConstructionLine.LineContains(8));
                Assert.Single(Scaffoldings(8));

                // A tap on it opens its construction's window, whose finish-now button, confirmed, finishes it for a minute's
                // deuterium; its scaffolding goes.
                BaseClient.ShowBuildingPopup(8);
                ((BuildingModificationView)Frames.Part(UpgradeBuildingView.Instance, "_buildingModificationView")).OnInstantCompleteButtonClick();
                PopUpController.Instance.getLastActivePopUp().GetComponent<SpendingConfirmationPopup>().OnOkPressed();
                ServerData.Answer(ServerCommand.FinishBuilding, a => { });
                Assert.Equal(ProcessType.NORMAL, home.GetBuildingById(8).CurrentProcessType);
                Assert.Equal(99, PlayerModel.CurrPlayer.EntitiesCount(EntityType.Deuterium));
                Assert.Empty(Scaffoldings(8));

                // On the outpost, the mine's window's upgrade button opens its upgrade window, whose button sends the upgrade;
                // the server's answer puts it on the line, under its scaffolding.
                Assets.Scripts.Base.Logic.BaseModel.SelectBase(2);
                BaseClient.ShowBuildingPopup(5);
                BuildingPopup.Instance.UpgradeButtonClick(null);
                ((BuildingModificationView)Frames.Part(UpgradeBuildingView.Instance, "_buildingModificationView")).OnUpgradeButtonClick();
                ServerData.Answer(ServerCommand.UpgradeBuilding, a => a.SetCommandData("conveyer", ServerData.Json("{\"constructionLine\":[" +
                    "{\"id\":10,\"buildingId\":5,\"type\":" + (int)EntityType.Mine + ",\"processType\":1,\"lastUpdateTime\":" + AppGlobalVariables.ServerTick + "}]}")));
                Assert.True(PlayerModel.CurrPlayer.GetBaseModel(2).ConstructionLine.LineContains(5));
                Assert.Single(Scaffoldings(5));
            });
        }

        [Fact]
        public void ThePowerPlantIsMovedToThreeFreeNeighbouringHexes()
        {
            SignedInServer.Pilot(data =>
            {
                // On the outpost, with the sciences that the sign-in reads (the plant's hexes need one, configBuildings.json), the
                // plant's window's move button, confirmed, puts it in placing mode on the first hexes that hold it (HexBuilder.cs:390-406,
                // 443), and the placing window's build button sends the move.
                ScienceService.instance.OnLogin();
                ScienceService.instance.OnServerReady(data);
                SignedInServer.LoadBase();
                Assets.Scripts.Base.Logic.BaseModel.SelectBase(2);
                var outpost = PlayerModel.CurrPlayer.GetBaseModel(2);
                var before = outpost.GetBuildingById(6).Positions.Select(hex => hex.Line + "," + hex.PositionInLine).ToArray();
                BaseClient.ShowBuildingPopup(6);
                BuildingPopup.Instance.MoveButtonClick(null);
                PopUpController.Instance.getLastActivePopUp().GetComponent<SpendingConfirmationPopup>().OnOkPressed();
                PopUpController.Instance.getLastActivePopUp().GetComponent<BuildingSelectPlaceView>().OnBuildPressed();
                CommandData request = ServerData.Answer(ServerCommand.MoveBuilding, a => { });

                // The plant stands on the three hexes sent, each beside the other two and none under another building.
                var moved = outpost.GetBuildingById(6).Positions.Select(hex => hex.Line + "," + hex.PositionInLine).ToArray();
                Assert.NotEqual(before, moved);
                Assert.Equal(request.GetCommandData("newPosition").GetArray("hexes").Cast<CommandData>().Select(hex => hex.GetInt("line") + "," + hex.GetInt("linePosition")), moved);
                HexBuilder hexes = UnityEngine.Object.FindObjectOfType<BaseAsteroid>().HexBuilder;
                var placed = outpost.GetBuildingById(6).Positions.Select(hex => hexes.GetHex(hex.Line, hex.PositionInLine)).ToArray();
                Assert.Equal(3, placed.Distinct().Count());
                foreach (Hexagon hex in placed)
                    Assert.Equal(2, placed.Count(other => hex.neighbours.Contains(other)));
                Assert.DoesNotContain(outpost.Buildings, building => building.Id != 6 && building.Positions != null &&
                    building.Positions.Any(hex => moved.Contains(hex.Line + "," + hex.PositionInLine)));
            });
        }

        [Fact]
        public void TheLaserPlantProducesALaserThatIsFinishedNow()
        {
            SignedInServer.Pilot(data =>
            {
                // On the outpost, a tap on the laser plant opens its window, whose laser conveyor orders one: the server's answer
                // puts the order on the plant's conveyor.
                SignedInServer.LoadBase();
                Assets.Scripts.Base.Logic.BaseModel.SelectBase(2);
                BaseClient.ShowBuildingPopup(7);
                var conveyor = ((System.Collections.Generic.List<ConveyorView>)Frames.Part(BuildingPopup.Instance.FactoryView, "_conveyorViews"))[0];
                conveyor.OnPlusClicked();
                conveyor.OrderButtonClick();
                ServerData.Answer(ServerCommand.Produce, a => a.SetCommandData("conveyer", ServerData.Json("{\"constructionLine\":[{\"id\":11,\"type\":" +
                    (int)EntityType.MomentalLaser + ",\"count\":1,\"lastUpdateTime\":" + AppGlobalVariables.ServerTick + "}]}")));
                var plant = (IReadonlyProducingBuildingModel)PlayerModel.CurrPlayer.GetBaseModel(2).GetBuildingById(7);
                Assert.True(plant.GetProducingConveyor(EntityType.MomentalLaser).IsAssigned);

                // Its finish-now button, confirmed, finishes the laser for a minute's deuterium.
                conveyor.InstantButtonClick();
                PopUpController.Instance.getLastActivePopUp().GetComponent<SpendingConfirmationPopup>().OnOkPressed();
                ServerData.Answer(ServerCommand.CompleteOneProduction, a => { });
                Assert.False(plant.GetProducingConveyor(EntityType.MomentalLaser).IsAssigned);
                Assert.Equal(1, PlayerModel.CurrPlayer.EntitiesCount(EntityType.MomentalLaser, 2));
                Assert.Equal(99, PlayerModel.CurrPlayer.EntitiesCount(EntityType.Deuterium));
            });
        }

        [Fact]
        public void TheBasesSyncPutsTheServersConstructionLineOnTheBaseAndKeepsTheConveyorsThatTheFactorysWindowShows()
        {
            SignedInServer.Pilot(data =>
            {
                // On the outpost, a tap on the laser plant opens its window, whose conveyor shows the plant's laser conveyor.
                SignedInServer.LoadBase();
                Assets.Scripts.Base.Logic.BaseModel.SelectBase(2);
                BaseClient.ShowBuildingPopup(7);
                var outpost = PlayerModel.CurrPlayer.GetBaseModel(2);
                var plant = (IReadonlyProducingBuildingModel)outpost.GetBuildingById(7);
                var conveyor = ((System.Collections.Generic.List<ConveyorView>)Frames.Part(BuildingPopup.Instance.FactoryView, "_conveyorViews"))[0];
                Assert.Same(plant.GetProducingConveyor(EntityType.MomentalLaser), Frames.Part(conveyor, "_conveyor"));

                // The base's sync (BaseModel.cs:385) answered with what the player's data reads (its bases, resources and shop,
                // PlayerModelDeserializer.cs:52-91; the shown outpost's resources, BaseModel.cs:699) as the server has them once the
                // outpost's mine is upgrading: on the starbase's construction line, after the line's minerals.
                SyncCommand.Send(null);
                ServerData.Answer(ServerCommand.LoadBasesData, a =>
                {
                    CommandData bases = ServerData.Account("pilot");
                    var outpostData = (CommandData)bases.GetArray("bases")[1];
                    outpostData.SetCommandData("resources", ServerData.Json("{\"countables\":{}}"));
                    var buildings = outpostData.GetArray("buildings");
                    ((CommandData)buildings[0]).SetCommandData("conveyer", ServerData.Json("{\"constructionLine\":[{\"id\":8,\"type\":" + (int)EntityType.Minerals +
                        "},{\"id\":10,\"buildingId\":5,\"type\":" + (int)EntityType.Mine + ",\"processType\":" + (int)ProcessType.UPGRADE +
                        ",\"lastUpdateTime\":" + AppGlobalVariables.ServerTick + "}]}"));
                    ((CommandData)buildings[2]).SetInt("processType", (int)ProcessType.UPGRADE);
                    foreach (string key in new[] { "bases", "resources", "shop" })
                        a.SetObject(key, bases.GetRawValue(key));
                });

                // The outpost's line holds the mine, and the plant keeps the conveyor that its window shows.
                Assert.True(outpost.ConstructionLine.LineContains(5));
                Assert.Same(plant.GetProducingConveyor(EntityType.MomentalLaser), Frames.Part(conveyor, "_conveyor"));
            });
        }

        // A starbase row's repair button, once the row has wired it (StarBaseRadarItemUI.cs:36-40, StarBaseCannonItemUI.cs:51-60), opens the repair window, whose button
        // sends the repair; the server's answer starts it, a minute long. The row's finish button, confirmed, finishes it now.
        static void RepairAndFinishNow(Component row, ServerCommand repair, ServerCommand instantRepair)
        {
            PlayerLoop.RunFrame();
            ((UIEventListener)Frames.Part(row, "_repairBtn")).gameObject.SendMessage("OnClick");
            PopUpController.Instance.getLastActivePopUp().GetComponent<StarbaseEquipmentRepairPopup>().OnRepairPressed();
            ServerData.Answer(repair, a => a.SetCommandData("data", ServerData.Json("{\"startDate\":" + AppGlobalVariables.ServerTick +
                ",\"endDate\":" + (AppGlobalVariables.ServerTick + 60000) + "}")));
            row.SendMessage("OnFinishRepairingClick");
            PopUpController.Instance.getLastActivePopUp().GetComponent<SpendingConfirmationPopup>().OnOkPressed();
            ServerData.Answer(instantRepair, a => { });
        }

        [Fact]
        public void TheStarbasesRadarTabListsItsRadarsAndABrokenCannonAndRadarAreRepairedAndFinishedNowFromTheirRows()
        {
            SignedInServer.Pilot(data =>
            {
                // A tap on the home's starbase opens its window on the armory, whose broken cannon's row repairs it.
                SignedInServer.LoadBase();
                BaseClient.ShowBuildingPopup(1);
                var starbase = PlayerModel.CurrPlayer.GetBaseModel(1).Starbase;
                var window = StarbasePopup.Instance;
                RepairAndFinishNow(((System.Collections.Generic.List<StarBaseCannonItemUI>)Frames.Part(Frames.Part(window, "_cannonsView"), "_shownCannons"))[0],
                    ServerCommand.RepairCannon, ServerCommand.CannonInstantRepair);
                Assert.False(starbase.GetCannonByIndex(0).broken);

                // The radar tab's button shows a row for each radar slot; the broken one's row repairs it.
                var tabs = (UITabControl)Frames.Part(window, "_tabButtons");
                ((System.Collections.Generic.List<UIEventListener>)Frames.Part(tabs, "_tab_buttons"))[2].gameObject.SendMessage("OnClick");
                Assert.Equal(2, tabs.SelectedTabInd);
                var radars = (System.Collections.Generic.List<StarBaseRadarItemUI>)Frames.Part(Frames.Part(window, "_radars"), "_shownRadars");
                Assert.Equal(2, radars.Count(row => row.gameObject.activeInHierarchy));
                RepairAndFinishNow(radars[0], ServerCommand.RepairRadar, ServerCommand.RadarInstantRepair);
                Assert.False(starbase.GetRadarByIndex(0).broken);
                Assert.Equal(98, PlayerModel.CurrPlayer.EntitiesCount(EntityType.Deuterium));
            });
        }

        [Fact]
        public void AStarbaseSwitchThatHasEndedHasTheBasesAskedForOnceThePlayersOwnBaseIsShown()
        {
            SignedInServer.Windows(data =>
            {
                try
                {
                    // On the base, signed in as BaseModel.OnLogin leaves it, with a neighbour's base shown, whose answer would not be read
                    // (BaseModel.cs:452-457): the frames ask for nothing.
                    SignedInServer.LoadBase();
                    SignedInServer.InitPremiumServices(data);
                    SignedInServer.SetLoggedIn(true);
                    PlayerModel.AddPlayer("neighbour", false, false);
                    SignedInServer.Show("NEIGHBOUR", 5);
                    PlayerLoop.RunFrame();
                    PlayerLoop.RunFrame();
                    Assert.DoesNotContain(ALNetwork.CommandsUnderWaiting, c => c.GetServerCommand() == ServerCommand.LoadBasesData);

                    // The player's own base shown again, the bases are asked for; the server's answer, the switch done, is read.
                    SignedInServer.Show(PlayerModel.CurrPlayerName, 1);
                    CommandData done = ServerData.Json(File.ReadAllText(Path.Combine(GameServer.Server.DefaultDataFolder, "newPlayer.json")));
                    ServerData.Answer(ServerCommand.LoadBasesData, a =>
                    {
                        foreach (string key in new[] { "bases", "resources", "shop" })
                            a.SetObject(key, done.GetRawValue(key));
                    });
                    Assert.Equal(0, PlayerModel.CurrPlayer.GetBaseModel(1).Starbase.Switch.SwitchingEndTime);
                }
                finally
                {
                    SignedInServer.SetLoggedIn(false);
                }
            },
            // The new player's starbase, whose switch ended a moment after the epoch.
            data => ((CommandData)((CommandData)data.GetArray("bases")[0]).GetArray("buildings")[0]).SetCommandData("switching", ServerData.Json("{\"endDate\":1,\"accelerated\":false}")));
        }

        // The asteroid window that the outpost's main building's window opens, with its extend, change and abandon parts shown.
        static AsteroidPopup ShowAsteroidWindow()
        {
            BaseClient.ShowBuildingPopup(4);
            ((MainBuildingPopupView)Frames.Part(BuildingPopup.Instance, "_mainBuildingView")).OnShowAsteroidPressed();
            var window = PopUpController.Instance.getLastActivePopUp().GetComponent<AsteroidPopup>();
            foreach (var part in new[] { "_extendLifeTimeParent", "_changeModelParent", "_destroyAsteroidParent" })
                Assert.True(((GameObject)Frames.Part(window, part)).activeSelf);
            return window;
        }

        [Fact]
        public void TheOutpostsLifetimeIsExtendedItIsAbandonedAndItsPremiumTypeIsBoughtFromTheAsteroidWindow()
        {
            SignedInServer.Pilot(data =>
            {
                SignedInServer.LoadBase();
                Assets.Scripts.Base.Logic.BaseModel.SelectBase(2);
                var outpost = PlayerModel.CurrPlayer.GetBaseModel(2);
                long expiry = outpost.ExpirationTime;

                // Its extend button, confirmed, adds a week for 20 deuterium.
                AsteroidPopup window = ShowAsteroidWindow();
                window.OnExtendLifeTimePressed();
                PopUpController.Instance.getLastActivePopUp().GetComponent<SpendingConfirmationPopup>().OnOkPressed();
                ServerData.Answer(ServerCommand.BaseExtendLifeTime, a => { });
                Assert.Equal(expiry + 604800000L, outpost.ExpirationTime);

                // Its abandon button, confirmed, leaves the outpost a day for 10 deuterium.
                window.OnRejectAsteroidPressed();
                PopUpController.Instance.getLastActivePopUp().GetComponent<SpendingConfirmationPopup>().OnOkPressed();
                ServerData.Answer(ServerCommand.BaseRejectAction, a => { });
                Assert.InRange(outpost.ExpirationTime, AppGlobalVariables.ServerTick, AppGlobalVariables.ServerTick + 86400000L);
                Assert.Equal(70, PlayerModel.CurrPlayer.EntitiesCount(EntityType.Deuterium));

                // Its change button offers the premium type, whose buy button, confirmed, sends the change; the answer has the
                // client ask for its bases anew (BaseClient.cs:431-442).
                window.OnChangeAsteroidPressed();
                PremiumAsteroidView offer = ((System.Collections.Generic.List<PremiumAsteroidView>)Frames.Part(BuyPremiumAsteroidView.Instance, "_asteroidSelections"))[0];
                Assert.Equal("50", ((UILabel)Frames.Part(offer, "_price")).text);
                offer.OnBuyButtonPressed();
                PopUpController.Instance.getLastActivePopUp().GetComponent<SpendingConfirmationPopup>().OnOkPressed();
                Assert.Equal((int)Assets.Scripts.Clean.Configuration.BasesConfig.BaseType.SECONDARY_PREMIUM_1, ServerData.Answer(ServerCommand.ChangeAsteroidType, a => { }).GetInt("type"));
                Frames.RunUntil(() => ALNetwork.CommandsUnderWaiting.Any(c => c.GetServerCommand() == ServerCommand.LoadBasesData));
            });
        }
    }
}
