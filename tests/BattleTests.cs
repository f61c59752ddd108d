/*
 * Runs battle scenarios from the client's side with xunit. InBattle has the server push a battle
 * start, waits for the fight scene, answers the config request, pushes two ships and the awake
 * signal, then hands the ship manager to the test and undoes its setup in a finally block. Tests
 * push event JSON built by Event, Line and Ship, then step frames with Frames.RunUntil until the
 * client's state shows the result. The camera test and the two trajectory tests need no battle:
 * the camera test runs a bare player loop, and the trajectory tests parse JSON only.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.Utilities;
using AstroLords.Domain;
using AstroLords.Player;
using AstroLords.Services;
using Astrolords.Datatypes;
using Battle;
using Battle.BattleEvents;
using Battle.TrajectoryMath;
using UnityEngine;
using Xunit;

namespace AstroLords.Tests
{
    /// <summary>
    /// xunit runs test classes in the same collection one after another, which these tests need
    /// because they share static state such as ServerData, AppGlobalVariables and PlayerLoop.
    /// </summary>
    [Collection("PlayerLoop")]
    public class BattleTests
    {
        // A battle event at the server's present time, as the server pushes it.
        static void Event(BattleEventType type, string fields)
        {
            // fields is raw JSON spliced in after time, so it must be key:value pairs with no
            // braces; Event(HEAL, "\"shipId\":2,\"shield\":35") yields
            // {"event":{"type":N,"time":T,"shipId":2,"shield":35}}.
            ServerData.Push(ServerCommand.BattleEvent, "{\"event\":{\"type\":" + (int)type + ",\"time\":" + AppGlobalVariables.ServerTick + "," + fields + "}}");
        }

        static string Line(int x, int dx)
        {
            // Type 2 is parsed as a ballistic trajectory, and with zero gravity it is a straight
            // line: Line(500, -100) starts at x 500, y 0 and moves 100 units per second toward
            // smaller x.
            return "{\"trajectoryType\":2,\"xy0\":{\"x\":" + x + ",\"y\":0},\"dXy\":{\"x\":" + dx + ",\"y\":0},\"gravityControl\":{\"gravityX\":0,\"gravityY\":0}}";
        }

        static string Ship(int id, string team, string user, long lordId, int x)
        {
            // Each ship has 100 of 100 HP, a shield of 50, a radius of 20 and y 0, and two
            // devices: a Move device in slot 0 with quantity -1 and a Bazooka in slot 1 with 10.
            return "{\"id\":" + id + ",\"shipType\":1,\"team\":\"" + team + "\",\"username\":\"" + user + "\",\"lordId\":" + lordId +
                ",\"devices\":[{\"id\":1,\"slotIndex\":0,\"type\":" + (int)EntityType.Move + ",\"quantity\":-1,\"bullets\":1}," +
                "{\"id\":2,\"slotIndex\":1,\"type\":" + (int)EntityType.Bazooka + ",\"quantity\":10,\"bullets\":1}],\"minibotOverlimit\":0,\"maxHp\":100,\"hp\":100,\"shieldSize\":10,\"shield\":50,\"radius\":20," +
                "\"energy\":100,\"position\":{\"x\":" + x + ",\"y\":0}}";
        }

        // A battle of type 1 that the server starts for the player's captain 71, the player's ship 1 against a rival's 2,
        // loaded, its config answered (a respawn waits a second), its ships pushed and awake; the test runs in it, then the
        // battle is left.
        static void InBattle(Action<ShipManager> test)
        {
            // Lord id 71 must match the StartBattle lordId and ship 1's lordId, or the
            // current-ship assertion below fails.
            HangarTests.Captain(71, 0);
            new BattleVisualizationConfig(ServerData.Json("{}"));
            new WeaponConfig(ServerData.Json("{\"weapons\":[]}"));
            new ConfigGeneralVisualization(ServerData.Json("{\"DisconnectFromBattleTimeout\":600}"));
            Frames.SignedIn();
            new GameObject("results").AddComponent<BattleResultController>();
            // Disconnect in the finally block releases this network object.
            new ALNetwork(new List<string> { "127.0.0.1" }, 9, 9, false);
            new ConfigChat(ServerData.Json("{\"maxMessage\":{},\"maxMessageSmartGroup\":{},\"maxMessageBroadcast\":{},\"chatLocks\":{},\"chatCause\":[]}"));
            // Most of these set-up calls are paired with a teardown in the finally block, in
            // roughly reverse order.
            ArenaController.OnLogin();
            ChatController.OnLogin();
            PlayerShortInfoManager.OnLogin();
            AstroLords.Battle.ShootingHotkeys.Init();
            BattleNetworkCommandsProcessor.Init();
            BattleStackController.SubscribeEvents();
            try
            {
                // The client reacts to this push by loading the "fight" scene, which the next line
                // waits for.
                ServerData.Push(ServerCommand.StartBattle, "{\"battleId\":\"b1\",\"lordId\":71,\"type\":1}");
                Frames.RunUntil(() => Application.loadedLevelName == "fight");
                // Setting serverBattleTime to the present tick puts the battle clock in line with
                // the time stamps that Event gives.
                ServerData.Answer(ServerCommand.GetBattleConfig, a => { a.SetLong("serverBattleTime", AppGlobalVariables.ServerTick); a.SetInt("SCENE_WIDTH", 3000); a.SetInt("SCENE_HEIGHT", 900);
                    a.SetInt("waitingForRespawnTime", 1000); });
                // yourId 1 makes ship 1 the current ship; the rival starts 500 units away along x.
                ServerData.Push(ServerCommand.GetBattleData, "{\"battleId\":\"b1\",\"type\":1,\"shipsManager\":{\"yourId\":1,\"ships\":[" +
                    Ship(1, "blue", "PILOT", 71, 0) + "," + Ship(2, "red", "RIVAL", 90, 500) + "]},\"asteroidsManager\":{\"splines\":[],\"asteroids\":[]}}");
                Assert.Equal(71, BattleInstance.Instance.shipManager.CurrentShip.LordId);

                // The server wakes the battle; events wait until then.
                ServerData.Push(ServerCommand.BattleAwake, "{\"battleId\":\"b1\"}");
                Frames.RunUntil(() => BattleClient.Awaken);
                test(BattleInstance.Instance.shipManager);
            }
            finally
            {
                // The first test has already left the battle itself, so ExitBattle is only called
                // if the battle is still entered.
                if (BattleClient.BattleEntered)
                    BattleClient.ExitBattle();
                Frames.LeaveScene();
                BattleStackController.UnsubscribeEvents();
                BattleNetworkCommandsProcessor.Destroy();
                ArenaController.OnLogout();
                ChatController.UnSubscribeFromActions();
                ChatModel.OnLogout();
                ALNetwork.Disconnect();
                // These statics outlive the test, so they are reset here for the next test in the
                // collection.
                PlayerLoop.SceneLoader = null;
                AppGlobalVariables.isUseModuleSystem = false; // the unsigned config above switched it on
            }
        }

        [Fact]
        public void BattleStartPushedByTheServerLoadsTheFightRunsItsEventsAndShowsTheResult()
        {
            InBattle(ships =>
            {
                ShipBase rival = ships.GetShip(2);
                // The rival moves from x 500 toward smaller x, so the position check after the
                // first hit proves the move was applied.
                Event(BattleEventType.SHIP_MOVE, "\"shipId\":2,\"angle\":0,\"deviceId\":0,\"trajectory\":" + Line(500, -100));
                Event(BattleEventType.SHIP_SHOOT, "\"deviceId\":1,\"shell\":{\"id\":7,\"ownerId\":1,\"shellType\":" + (int)EntityType.Bazooka + ",\"trajectory\":" + Line(0, 100) + "}");
                // HP drops from 100 to 40 and the shield drops from 50 to 0.
                Event(BattleEventType.SHIPS_HIT, "\"shipId\":2,\"hp\":40,\"shield\":0,\"epicenter\":{\"x\":500,\"y\":0},\"damagerId\":1");
                Frames.RunUntil(() => rival.CurrHP == 40);
                Assert.NotEqual(500f, rival.Position.x);
                // canBeRespawned lets the later RESPAWN event bring the same ship object back.
                Event(BattleEventType.SHIPS_HIT, "\"shipId\":2,\"hp\":0,\"shield\":0,\"epicenter\":{\"x\":500,\"y\":0},\"damagerId\":1,\"destroy\":true,\"canBeRespawned\":true");
                Frames.RunUntil(() => rival.IsDestroyed);
                // The respawn restores 100 HP at (-300, 50).
                Event(BattleEventType.RESPAWN, "\"shipId\":2,\"hp\":100,\"position\":{\"x\":-300,\"y\":50}");
                Frames.RunUntil(() => !rival.IsDestroyed);
                Assert.Equal(100, rival.CurrHP);

                // Ship 1's pilot wins with one frag, and the rival loses with one death.
                ServerData.Push(ServerCommand.FinishBattle, "{\"battleId\":\"b1\",\"type\":1,\"reward\":{},\"data\":[" +
                    "{\"username\":\"pilot\",\"teamName\":\"blue\",\"isWin\":true,\"lordId\":71,\"frags\":1,\"expFactor\":" + (int)ExperienceType.BATTLE + "}," +
                    "{\"username\":\"rival\",\"teamName\":\"red\",\"isWin\":false,\"lordId\":90,\"died\":1,\"expFactor\":" + (int)ExperienceType.BATTLE + "}]}");
                Frames.RunUntil(() => PopUpController.Instance.getLastActivePopUp() != null);
                Assert.Equal("Battle/BattleResultPopup", PopUpController.Instance.getLastActivePopUp().name);

                // Leaving, as the game-over popup's button does, goes back to the arena.
                BattleClient.ExitBattle();
                Assert.False(BattleClient.BattleEntered);
                // After leaving, no battle instance remains.
                Assert.Null(BattleInstance.Instance);
            });
        }

        [Fact]
        public void AHealOfTheShieldAloneShowsTheShieldsGainAlone()
        {
            InBattle(ships =>
            {
                ShipBase rival = ships.GetShip(2);
                // The shield drops from 50 to 20 while HP stays at 100, so the later heal starts
                // from a known shield of 20.
                Event(BattleEventType.SHIPS_HIT, "\"shipId\":2,\"hp\":100,\"shield\":20,\"epicenter\":{\"x\":500,\"y\":0},\"damagerId\":1");
                Frames.RunUntil(() => rival.CurrShieldHP == 20);
                // Views that already exist are recorded so that the heal's notification can be
                // told apart from the hit's.
                var shown = new HashSet<UnityEngine.Object>(UnityEngine.Object.FindObjectsOfType(typeof(DamageNotificationView)));

                // The server heals the rival's shield from 20 to 35 and leaves its HP out, which stays.
                Event(BattleEventType.HEAL, "\"shipId\":2,\"shield\":35");
                Frames.RunUntil(() => rival.CurrShieldHP == 35);
                Assert.Equal(100, rival.CurrHP);
                // Exactly one view must be new, so the heal shows one notification and not a
                // second one for the unchanged HP.
                var healed = Assert.Single(UnityEngine.Object.FindObjectsOfType(typeof(DamageNotificationView)), view => !shown.Contains(view));
                var label = (UILabel)Frames.Part(healed, "_label");
                // 35 - 20 = 15, shown with a plus sign.
                Assert.Equal("+15", label.text);
                // The shield's heal colour (DamageNotificationView.cs:11), as the label fades.
                Assert.Equal(new Color(0f, 162f / 255, 0f), new Color(label.color.r, label.color.g, label.color.b));
            });
        }

        [Fact]
        public void TheDestroyedShipsRespawnWindowCountsDownAndLeavesByItself()
        {
            InBattle(ships =>
            {
                // The player's ship is destroyed and the server asks whether to respawn it.
                Event(BattleEventType.SHIPS_HIT, "\"shipId\":1,\"hp\":0,\"shield\":0,\"epicenter\":{\"x\":0,\"y\":0},\"damagerId\":2,\"destroy\":true,\"canBeRespawned\":true");
                Event(BattleEventType.ASK_FOR_RESPAWN, "\"shipId\":1,\"minibotCurrent\":0");
                Frames.RunUntil(() => UnityEngine.Object.FindObjectOfType<RespawnWindow>() != null);
                var window = UnityEngine.Object.FindObjectOfType<RespawnWindow>();
                // One more frame runs before the countdown label is read.
                PlayerLoop.RunFrame();
                Assert.EndsWith(AstroLordsLocalization.getValue("ARENA_SECONDS"), ((UILabel)Frames.Part(window, "_remainingTimeLabel")).text);

                // The config's respawn wait is 1000 ms, so the window deactivates itself after
                // about one second with no input.
                Frames.RunUntil(() => !window.gameObject.activeInHierarchy);
            });
        }

        [Fact]
        public void TheLeaveButtonsPopupSendsTheRetreat()
        {
            // The server's retreat config, which gives the battle's kind (team death match) its retreat.
            new ConfigBattleRetreat(ServerData.Config("configBattleRetreat.json"));
            InBattle(ships =>
            {
                // The using block disposes the local server when the test ends.
                using (var server = new GameServer.Server(GameServer.Server.DefaultDataFolder, 0, 0))
                {
                    // Over a connection: the retreat waits for none.
                    server.Start();
                    Frames.Connect(server);
                    bool retreat = false;
                    // |= keeps the flag true once a RetreatFromBattle command has been seen among
                    // any commands sent.
                    Action<CommandData> onSent = data => retreat |= data.GetServerCommand() == ServerCommand.RetreatFromBattle;
                    ALNetwork.OnDataSent += onSent;
                    try
                    {
                        // The battle GUI's leave button offers the retreat of the battle's config, which is sent.
                        BattleGUIView.Instance.gameObject.SendMessage("LeaveButtonPressed");
                        var popup = UnityEngine.Object.FindObjectOfType<LeaveBattlePopup>();
                        // An active two-buttons parent means the popup offers the retreat option.
                        Assert.True(((GameObject)Frames.Part(popup, "_twoButtonsParent")).activeSelf);
                        popup.RetreatClick();
                        Frames.RunUntil(() => retreat);
                    }
                    finally
                    {
                        // The handler is removed so that it does not keep running in later tests.
                        ALNetwork.OnDataSent -= onSent;
                    }
                }
            });
        }

        [Fact]
        public void AShipFlyingNearTheCameraPunchesItOnceAndTheCameraSettles()
        {
            // No battle is set up here; the reset player loop drives only the camera and the ship.
            PlayerLoop.Reset();
            var camera = new GameObject("Main Camera").AddComponent<Camera>();
            var ship = new GameObject("ship").AddComponent<ShipFlight>();
            ship.blowtorches = new GameObject[0];
            ship.moving = false;
            // The camera is at the origin, so z 3 puts the ship 3 units away, within the 5-unit
            // range.
            ship.transform.position = new Vector3(0, 0, 3);

            // Three seconds within 5 units of the camera: the two-second punch has played out.
            PlayerLoop.Run(90);
            // No iTween left on the camera and its position back at zero mean the punch has ended
            // and the camera has settled.
            Assert.Null(camera.GetComponent<iTween>());
            Assert.Equal(Vector3.zero, camera.transform.localPosition);
        }

        [Fact]
        public void BallisticTrajectoryFromServerDataFollowsItsStartSpeedAndGravity()
        {
            var data = CommandDataConverter.FromJsonStringToCommandData(
                "{\"trajectoryType\":2,\"xy0\":{\"x\":100,\"y\":200},\"dXy\":{\"x\":300,\"y\":-50}," +
                "\"gravityControl\":{\"gravityX\":0,\"gravityY\":-40}}", "shell");

            Trajectory trajectory = Trajectory.CreateTrajectory(data, 5000);

            Assert.IsType<BallisticTrajectory>(trajectory);
            // A negative elapsed time gives the start point, just as zero does.
            Assert.Equal(new Vector2(100, 200), trajectory.GetAtElapsedTime(-500));
            Assert.Equal(new Vector2(100, 200), trajectory.GetAtElapsedTime(0));
            // x = 100 + 300 * 2; y = 200 - 50 * 2 - 40 * 2 * 2 / 2
            Assert.Equal(new Vector2(700, 20), trajectory.GetAtElapsedTime(2000));
        }

        [Fact]
        public void TrajectoryOfUnknownTypeIsRefused()
        {
            // 9 is not a trajectory type that CreateTrajectory handles.
            var data = CommandDataConverter.FromJsonStringToCommandData("{\"trajectoryType\":9}", "shell");

            // CreateTrajectory throws instead of returning a default trajectory.
            Assert.Throws<InvalidOperationException>(() => Trajectory.CreateTrajectory(data, 0));
        }
    }
}
