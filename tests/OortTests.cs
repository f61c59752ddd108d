using System.Linq;
using AstroLords.Base;
using AstroLords.Commands;
using AstroLords.Commands.OortCloud;
using AstroLords.OortCloud;
using AstroLords.Player;
using AstroLords.Services;
using Astrolords.Datatypes;
using UnityEngine;
using Xunit;

namespace AstroLords.Tests
{
    [Collection("PlayerLoop")]
    public class OortTests
    {
        // type 4 is a nebula, 5 a trade station, 1 an empty asteroid.
        static CommandData Objects(string nebulaType, bool withStation)
        {
            return ServerData.Json("{\"data\":[{\"type\":4,\"id\":\"n1\",\"nebulaType\":\"" + nebulaType + "\",\"created\":100," +
                "\"location\":{\"lng\":10,\"lat\":20}},{\"type\":1,\"id\":\"a1\"}" + (withStation ?
                ",{\"type\":5,\"id\":\"t1\",\"name\":\"EAST\",\"radius\":50,\"location\":{\"lng\":-30,\"lat\":5}}" : "") + "]}");
        }

        [Fact]
        public void NebulaeAndTradeStationsFromTheServerAreKeptAndUpdatedInPlace()
        {
            new UserConfig(ServerData.Json("{\"storageCapacity\":10,\"lordSlotsInitialCount\":1}"));
            if (PlayerModel.CurrPlayer == null)
                PlayerModel.AddPlayer("pilot", false, true);
            if (PlayerModel.CurrPlayer.Missions == null)
            {
                PlayerLoop.Reset();
                new GameObject("sound").AddComponent<SoundController>();
                PlayerModel.CurrPlayer.InitMissions(new MissionsModel(null, PlayerModel.CurrPlayerName));
            }
            OortModel2.OnLogin();
            try
            {
                OortController2.DeserializeNebulasTradeStations(Objects("RED", true));

                OortNebulaModel nebula = OortModel2.Instance.GetNebula("n1");
                Assert.Equal("RED", nebula.NebulaType);
                Assert.Equal(10f, nebula.Coo.Longitude);
                Assert.Equal(20f, nebula.Coo.Latitude);
                OortTradeStationModel station = Assert.Single(OortModel2.Instance.TradeStations);
                Assert.Equal("EAST", station.Name);
                Assert.Equal(50f, station.Radius);
                Assert.Equal(-30f, station.Coo.Longitude);

                // A later answer updates the known nebula object and drops what it no longer names.
                OortController2.DeserializeNebulasTradeStations(Objects("BLUE", false));
                Assert.Same(nebula, OortModel2.Instance.GetNebula("n1"));
                Assert.Equal("BLUE", nebula.NebulaType);
                Assert.Empty(OortModel2.Instance.TradeStations);
            }
            finally
            {
                OortModel2.OnLogout();
            }
        }

        [Fact]
        public void InTheOortCloudThePlayersBaseIsSelectedAndAManeuverAnswerIsAppliedAndAcceleratedForItsPrice()
        {
            // The player as the server stand-in gives a new player (one base, id 1).
            SignedInServer.Windows(data =>
            {
                try
                {
                    SignedInServer.LoadOortCloud(data);
                    Assert.NotNull(OortView2.Instance.SelectedObject);
                    Assert.Equal(1, AsteroidMovementView.OwnSelectedBase.Id);

                    // A turn to bearing 90 at speed 8, planned for the selected base, is held to the base's top speed
                    // (the Oort cloud config's initial speed, 1) and sent; the server's answer holds the maneuver it started.
                    AsteroidMovementView.GeneratePlannedManeurIfNotExist();
                    AsteroidMovementView.SetPlannedSpeed(8, AsteroidMovementView.OwnSelectedBase.Id);
                    AsteroidMovementView.SetPlannedAngle(90);
                    Assert.Equal(1, AsteroidMovementView.plannedManeuver.EndSpeed);
                    AsteroidMovementView.StartNormalManeur(AsteroidMovementView.OwnSelectedBase.Id, AsteroidMovementView.plannedManeuver, null);
                    // The command waits for the answer that carries its message id (CommandProcessor).
                    ServerData.Push(ServerCommand.OortMakeManeuver, "{\"messageId\":\"" + ServerData.WaitingId<AstroLords.Commands.OortCloud.OortMakeManeuverCommand>() +
                        "\",\"success\":true,\"data\":{\"movement\":{\"maneuver\":" +
                        "{\"initialSpeed\":0,\"initialBearing\":0,\"accelerated\":false,\"speed\":1,\"bearing\":90,\"endTime\":400,\"steps\":{}}}}}");
                    IReadonlyManeurModel started = PlayerModel.CurrPlayer.GetBaseModel(1).Movement.CurrManeur;
                    Assert.Equal(1, started.EndSpeed);
                    Assert.Equal(90, started.EndBearing);

                    // Its acceleration asks the Oort cloud config's price in deuterium (AsteroidMovementView.cs:1126) and, confirmed
                    // and answered, takes it (AsteroidMovementView.cs:1095).
                    AsteroidMovementView.AccelerateManeurAfterConfirmation(null);
                    var confirmation = PopUpController.Instance.getLastActivePopUp().GetComponent<SpendingConfirmationPopup>();
                    Assert.Equal("5", ((UILabel)Frames.Part(confirmation, "_price")).text);
                    confirmation.OnOkPressed();
                    ServerData.Push(ServerCommand.OortAccelerateManeuver, "{\"messageId\":\"" + ServerData.WaitingId<OortAccelerateManeuverCommand>() +
                        "\",\"success\":true,\"data\":{\"movement\":{\"maneuver\":" +
                        "{\"initialSpeed\":0,\"initialBearing\":0,\"accelerated\":true,\"speed\":1,\"bearing\":90,\"endTime\":400,\"steps\":{}}}}}");
                    Assert.Equal(5, PlayerModel.CurrPlayer.EntitiesCount(EntityType.Deuterium));
                }
                finally
                {
                    OortModel2.OnLogout();
                }
            });
        }

        [Fact]
        public void AnExploredSectorsPanelShowsItsReturnedExplorationAsExplored()
        {
            SignedInServer.Windows(data =>
            {
                try
                {
                    // The radar's explored sector opens its details (OortView2.cs:1141); the pilots that explored it are home.
                    SignedInServer.LoadOortCloud(data);
                    AstroLords.Domain.OortCloud.OortEntityUIView.ShowDetails(PlayerModel.CurrPlayer.GetBaseModel(1).Starbase.RadarContents.GetHexById(5).GetExploredItem());
                    var view = PopUpController.Instance.getLastActivePopUp().GetComponent<AstroLords.Domain.OortCloud.OortEntityUIView>();
                    Assert.Equal("OORT_EXPLORABLE_STATUS_EXPLORED_TITLE", ((UILabel)Frames.Part(Frames.Part(view, "_explorableView"), "_status")).text);
                }
                finally
                {
                    OortModel2.OnLogout();
                }
            },
            // A sector of the home base's radar holding asteroid fragments (type 6), and the exploration that found them, finished.
            data =>
            {
                var starbase = (CommandData)((CommandData)data.GetArray("bases")[0]).GetArray("buildings")[0];
                starbase.SetCommandData("radar", ServerData.Json("{\"slots\":[],\"sectors\":[{\"id\":5,\"index\":0,\"e\":true,\"items\":[{\"type\":6}]}]}"));
                data.SetArray("missions", new System.Collections.ArrayList { ServerData.Json("{\"id\":\"x1\",\"type\":10,\"accelerated\":false,\"canceled\":false," +
                    "\"status\":2,\"pilots\":4,\"sourceBase\":{\"id\":1,\"name\":\"Home\"},\"destination\":{\"id\":5,\"index\":0,\"location\":{\"lng\":0,\"lat\":0}}," +
                    "\"result\":{\"type\":6,\"remainingPilots\":4}}") });
            });
        }

        [Fact]
        public void ManeuverStepsFromTheServerAreOrderedByTimeAndCarryTheLastKnownSpeedAndBearing()
        {
            ManeurPhaseModel phase = ManeurPhaseModelDeserializer.Create(ServerData.Json(
                "{\"speed\":8,\"bearing\":90,\"endTime\":400,\"steps\":{\"300\":{\"speed\":8}," +
                "\"100\":{\"bearing\":45},\"200\":{\"speed\":6},\"400\":{\"bearing\":90}}}"), 5, 0);

            Assert.Equal(8, phase.EndSpeed);
            Assert.Equal(90, phase.EndBearing);
            int speed, bearing;
            phase.GetBearingShift(150, out speed, out bearing);
            Assert.Equal(new[] { 5, 45 }, new[] { speed, bearing });
            phase.GetBearingShift(250, out speed, out bearing);
            Assert.Equal(new[] { 6, 45 }, new[] { speed, bearing });
        }

        [Fact]
        public void TheTransportWindowTakesThePlayersBasesReckonsTheCyborgsTravelTimeAndSendsTheChosenMinerals()
        {
            SignedInServer.Windows(data =>
            {
                // The Oort cloud's cyborgs transport button opens the window with the player's bases on its cyborgs tab, which
                // reckons the travel time to the far base within the bounds of the server's mission config; on the resources
                // tab a mineral is sent.
                AstroLords.UI.Oort.OortUiController.OpenTransportationCyborgsPopupIfPossible();
                var popup = PopUpController.Instance.getLastActivePopUp().GetComponent<AstroLords.UI.Base.TransportationPopUpObserver>();
                Assert.InRange(popup.GetData.Duration, 1, MissionConfig.Instance.GetMaxArrivalTime(AstroLords.Domain.Missions.MissionType.CYBORGS_TRANSPORTATION));
                popup.SwitchToResources();
                popup.OnIncreaseMineralsClick();
                popup.OnTransportClick();

                var transport = ServerData.Waiting<BaseTransportResourcesCommand>();
                Assert.Equal(1, transport.sourceBaseId);
                Assert.Equal(2, transport.destinationBaseId);
            },
            // The server's new player with 100 minerals at home and a second base away from it, with its own starbase.
            data =>
            {
                var home = (CommandData)data.GetArray("bases")[0];
                home.SetCommandData("resources", ServerData.Json("{\"countables\":{\"MINERALS\":100}}"));
                var outpost = ServerData.Json(home.ToJson());
                outpost.SetLong("id", 2);
                outpost.SetInt("index", 1);
                outpost.SetString("name", "Outpost");
                outpost.SetCommandData("movementStorage", ServerData.Json("{\"location\":{\"lng\":30,\"lat\":10}}"));
                outpost.SetArray("buildings", new System.Collections.ArrayList { ServerData.Json(((CommandData)home.GetArray("buildings")[0]).ToJson()) });
                ((CommandData)outpost.GetArray("buildings")[0]).SetLong("id", 3);
                data.GetArray("bases").Add(outpost);
            });
        }

        [Fact]
        public void TheManeuverOnlyWindowKeepsARefusedFlightsPlanAndClosesOnAStartedOne()
        {
            SignedInServer.Windows(data =>
            {
                try
                {
                    // The selected base's asteroid in the maneuver-only window, on a flight (OortAsteroidUIView.ShowManeuring, which the
                    // asteroid views' plan buttons open when they maneuver in a separate window: no code says which do). Its start button
                    // sends the flight to the planned point; the server's refusal keeps the window on the plan. The window reads the
                    // player's own relation and shows the captains' ships, which read what the sign-in sets up (DiplomacyService.
                    // OnLoginAfterPlayerCreated; BaseModel.OnLogin: the ships' presets and the premium services).
                    SignedInServer.LoadOortCloud(data);
                    DiplomacyService.OnLoginAfterPlayerCreated();
                    PresetsManager.OnLogin();
                    SignedInServer.InitPremiumServices(data);
                    AstroLords.Domain.OortCloud.OortAsteroidUIView.ShowManeuring(OortView2.Instance.SelectedObject.AsteroidModel, false);
                    GameObject window = PopUpController.Instance.getLastActivePopUp();
                    var view = window.GetComponent<AstroLords.Domain.OortCloud.OortAsteroidUIView>();
                    view.OnStartFlightPressed();
                    // The command waits for the answer that carries its message id (CommandProcessor).
                    ServerData.Push(ServerCommand.CreateManeuverToSpecificPoint, "{\"messageId\":\"" + ServerData.WaitingId<CreateManeuverToSpecificPointCommand>() +
                        "\",\"success\":false,\"error\":\"NOT_ENOUGH_MINERALS\"}");
                    Assert.Same(window, PopUpController.Instance.getLastActivePopUp());
                    Assert.True(((GameObject)Frames.Part(view, "_startFlightParent")).activeSelf);
                    Assert.NotNull(AsteroidMovementView.plannedManeuver.TargetLocation);

                    // Sent again, the flight that the server starts closes the window.
                    view.OnStartFlightPressed();
                    ServerData.Push(ServerCommand.CreateManeuverToSpecificPoint, "{\"messageId\":\"" + ServerData.WaitingId<CreateManeuverToSpecificPointCommand>() +
                        "\",\"success\":true,\"data\":{\"movement\":{\"maneuver\":" +
                        "{\"initialSpeed\":0,\"initialBearing\":0,\"accelerated\":false,\"speed\":1,\"bearing\":90,\"endTime\":400,\"steps\":{}}}}}");
                    Assert.False(window.activeSelf);
                }
                finally
                {
                    OortModel2.OnLogout();
                }
            });
        }
    }
}
