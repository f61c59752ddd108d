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

        [Fact]
        public void AfterTheShownBaseIsSetAgainTheNewAsteroidHasAViewOfEachBuildingAndATapOpensItsWindow()
        {
            SignedInServer.Windows(data =>
            {
                // The base shown again, as a base switch sets it (BaseModel.SelectBase) and the sign-in likewise (BaseModel.cs:582): the
                // blank asteroid is replaced (BaseView2.cs:112), and the replaced one is destroyed at the frame's end.
                SignedInServer.LoadBase();
                Assets.Scripts.Base.Logic.BaseModel.SelectBase(1);
                PlayerLoop.RunFrame();

                var asteroid = UnityEngine.Object.FindObjectOfType<BaseAsteroid>();
                foreach (CommandData building in ((CommandData)data.GetArray("bases")[0]).GetArray("buildings"))
                    Assert.NotNull(asteroid.GetBuildingView(building.GetLong("id")));
                // A tap on the plant opens its window, which shows the plant's view (BuildingPopup.cs:91).
                BaseClient.ShowBuildingPopup(3);
                Assert.Equal(3L, BuildingPopup.ShownBuilding.Id);
                Assert.True(BuildingPopup.Instance.gameObject.activeInHierarchy);
            },
            Plant, WithFactory);
        }

        [Fact]
        public void UpgradeAnswerTakesThePriceAndPutsTheBuildingOnTheConstructionLine()
        {
            SignedInServer.Windows(data =>
            {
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

        [Fact]
        public void TheConstructionWindowsMarketIsPlacedOnAHexAndPutOnTheMainBuildingsConstructionLine()
        {
            SignedInServer.Windows(data =>
            {
                // On the base, loaded over a live connection (BaseClient.Start), with the sciences that the sign-in reads
                // (ScienceService.OnServerReady), its construction button (SceneButtonsView) opens the window; the market's
                // preview opens its build window.
                AstroLords.Services.ScienceService.instance.OnLogin();
                AstroLords.Services.ScienceService.instance.OnServerReady(data);
                SignedInServer.LoadBase();
                UIConstructionWindow.Show();
                var previews = UnityEngine.Object.FindObjectOfType<UIConstructionWindow>().GetComponentsInChildren<UIBuildingPreview>();
                UIBuildingPreview preview = Assert.Single(previews);
                Assert.Equal(EntityType.Market, preview.Configuration.BuildingType);
                preview.OnClick();

                var build = PopUpController.Instance.getLastActivePopUp().GetComponent<UIBuildWindow>();
                Assert.Equal(EntityType.Market, ((BaseLogic.BuildingConfig)Frames.Part(build, "_buildingConfig")).BuildingType);

                // Its build button places the market on a free hex, and the placing window's build button sends it
                // (BaseAsteroid.OnBuildingPlacingConfirmed); the server's answer: the building on that hex, under construction
                // on the main building's line.
                build.OnBuildClick();
                PopUpController.Instance.getLastActivePopUp().GetComponent<BuildingSelectPlaceView>().OnBuildPressed();
                string construction = ",\"processType\":" + (int)ProcessType.CONSTRUCTION;
                ServerData.Answer(ServerCommand.BuildBuilding, a =>
                {
                    var hex = (CommandData)ALNetwork.CommandsUnderWaiting.First(c => c.GetServerCommand() == ServerCommand.BuildBuilding).GetCommandData("position").GetArray("hexes")[0];
                    a.SetCommandData("building", ServerData.Json("{\"id\":3,\"buildingType\":" + (int)EntityType.Market + ",\"level\":1" + construction +
                        ",\"enabled\":true,\"paused\":false,\"autoPaused\":false,\"position\":{\"first\":{\"line\":" + hex.GetInt("line") + ",\"position\":" + hex.GetInt("linePosition") + "}}}"));
                    a.SetCommandData("conveyer", ServerData.Json("{\"constructionLine\":[{\"id\":9,\"buildingId\":3,\"type\":" + (int)EntityType.Market + construction + "}]}"));
                });

                Assert.True(PlayerModel.CurrPlayer.GetBaseModel(1).ConstructionLine.LineContains(3));
                Assert.Equal(EntityType.Market, PlayerModel.CurrPlayer.GetBaseModel(1).GetBuildingById(3).BuildingType);
            });
        }
    }
}
