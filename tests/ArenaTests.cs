using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Arena;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.Common;
using AstroLords.Arena;
using Astrolords.Datatypes;
using UnityEngine;
using Xunit;

namespace AstroLords.Tests
{
    [Collection("PlayerLoop")]
    public class ArenaTests
    {
        [Fact]
        public void InvitesPushedByTheServerReachTheLobbyListOnePerOwner()
        {
            PlayerLoop.Reset();
            // Popups as at the start, before any scene has shown them: an invitation's notice waits for them.
            PopUpController.CreateInstance();
            ArenaController.OnLogin();
            try
            {
                ServerData.Push(ServerCommand.BattleInviteNotification, "{\"battleId\":\"b1\",\"owner\":\"boss\",\"type\":3}");
                ServerData.Push(ServerCommand.TeamInviteNotification, "{\"battleTeamId\":\"t1\",\"owner\":\"mate\",\"type\":1}");
                ServerData.Push(ServerCommand.BattleInviteNotification, "{\"battleId\":\"b2\",\"owner\":\"Boss\",\"type\":3}");

                // The newer invitation of the same owner takes the place of the older one, at the end.
                Assert.Equal(2, ArenaModel.InvitationsCount);
                Assert.Null(ArenaModel.GetInvitation("b1"));
                PresetBattleModel battle = ArenaModel.GetInvitation(1);
                Assert.Equal("b2", battle.ExistingId);
                Assert.Equal(PresetBattleModel.LobbyTypeEnum.Battle, battle.LobbyType);
                Assert.False(battle.IsAutoJoin);
                PresetBattleModel team = ArenaModel.GetInvitation("t1");
                Assert.Equal(PresetBattleModel.LobbyTypeEnum.Team, team.LobbyType);
                Assert.True(team.IsAutoJoin);
            }
            finally
            {
                ArenaController.OnLogout();
            }
        }

        [Fact]
        public void TheLobbyOpensForTheServersNewPlayerWithItsCaptainOnTraining()
        {
            // A desktop player, as the program's settings make it: its atlases are those that DLC's Init loads.
            bool mobile = AppGlobalVariables.MobileUI;
            AppGlobalVariables.MobileUI = false;
            using (var server = new SignedInServer())
            {
                new GameObject("classes").AddComponent<Assets.Scripts.Clean.GlobalClassesUpdater>();
                server.LoadConfigs();
                Frames.SignedIn();
                CommandData data = SignedInServer.NewPlayer();
                // What the login sets up that the lobby reads (BaseModel.OnLogin, InitPremiumServices).
                AutoJoinBattlesModel.Init();
                PresetsManager.OnLogin();
                SignedInServer.InitPremiumServices(data);
                ArenaController.OnLogin();
                try
                {
                    SignedInServer.LoadBase();
                    // The base's arena button (SceneButtonsView.OnFightButtonPressed).
                    BattleLobbyView.ShowFromCreateBattle();

                    Assert.Equal("Arena/BattleLobbyPopup", PopUpController.Instance.getLastActivePopUp().name);
                    // The new player's quests leave it training only, with its one captain.
                    Assert.Equal(BattleType.Training, BattleLobbyView.Instance.ShownType);
                    Assert.Equal(1, ArenaModel.CurrentGeneralIdForBattle);
                }
                finally
                {
                    Frames.LeaveScene();
                    ArenaController.OnLogout();
                    PlayerLoop.SceneLoader = null;
                    AppGlobalVariables.MobileUI = mobile;
                }
            }
        }

        // A battle of the server's arena list (ArenaController.OnUpdateBattlesResponse), ending an hour from now.
        static CommandData Battle(string id)
        {
            return ServerData.Json("{\"battleId\":\"" + id + "\",\"type\":0,\"bet\":{},\"reward\":{},\"level\":3,\"time\":" + (AppGlobalVariables.ServerTick + 3600000) + "}");
        }

        [Fact]
        public void TheArenaListsTheServersBattlesEachWithItsPortalLitAndItsExpiry()
        {
            SignedInServer.Windows(data =>
            {
                // The arena read as the sign-in reads it, its list not asked for yet as at the program's start (the sign-in's reset leaves
                // the last list's time, ArenaModel.cs:366-386), at the server's time, which every answer carries (NetworkClient.cs:395)
                // and the battles' ends and the list's refresh are counted in (BattleIconInArena.cs:84, ArenaController.cs:281).
                ArenaController.OnLogin();
                ArenaModel.LastArenaBattlesUpdateTime = 0;
                AppGlobalVariables.SyncWithServerTime((long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalMilliseconds);
                try
                {
                    // The base navigation panel's arena button, once its Start has wired it, loads the arena, which asks the server for
                    // its battles: two.
                    SignedInServer.LoadBase();
                    PlayerLoop.RunFrame();
                    ((UIEventListener)Frames.Part(BaseNavigationPanel.Instance, "_arenaNavigationButton")).gameObject.SendMessage("OnClick");
                    Frames.RunUntil(() => Scene.CurrentSceneName == "fight");
                    ServerData.Answer(ServerCommand.GetBattles, a => a.SetArray("data", new ArrayList { Battle("b1"), Battle("b2") }));
                    PlayerLoop.RunFrame();

                    // An icon for each, showing the time left; the first two portals of the ring lit in the common colour, the others off.
                    var icons = (List<BattleIconInArena>)Frames.Part(ArenaButtons.Instance, "_battleIcons");
                    Assert.Equal(new[] { "b1", "b2" }, icons.Select(icon => icon.BattleId));
                    foreach (var icon in icons)
                    {
                        Assert.True(icon.gameObject.activeInHierarchy);
                        Assert.NotEmpty(((UILabel)Frames.Part(icon, "_expireLabel")).text);
                    }
                    var portals = ArenaStarbaseView.Instance.Portals;
                    Assert.Equal(new[] { true, true, false, false, false, false, false, false }, portals.Select(portal => portal.activeSelf));
                    Assert.Equal(new Color(9f / 255f, 27f / 255f, 140f / 255f, 0.5f),
                        portals[0].GetComponentsInChildren<Renderer>(true).First().material.GetColor("_TintColor"));
                }
                finally
                {
                    ArenaController.OnLogout();
                }
            });
        }

        [Fact]
        public void TeamsToStartAreMadeOfWholeLobbies()
        {
            var players = new List<BattleLobbyPlayerModel>();
            foreach (string lobby in new[] { "L1", "L1", "L2" })
                players.Add(new BattleLobbyPlayerModel(ServerData.Json(
                    "{\"username\":\"p" + players.Count + "\",\"ready\":true,\"lobbyId\":\"" + lobby + "\"}")));

            // L1 (2) against L2 (1): a lobby is never split to fill the second team.
            Assert.False(ArenaController.EnoughPlayersToStartImmediately(2, 2, players));
            Assert.True(ArenaController.EnoughPlayersToStartImmediately(1, 3, players));

            players.Add(new BattleLobbyPlayerModel(ServerData.Json("{\"username\":\"p3\",\"ready\":true,\"lobbyId\":\"L3\"}")));
            Assert.True(ArenaController.EnoughPlayersToStartImmediately(2, 2, players));
        }
    }
}
