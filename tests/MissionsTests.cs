using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.Utilities;
using Astrolords.Datatypes;
using AstroLords.Domain.Diplomacy;
using AstroLords.Domain.Missions;
using AstroLords.Player;
using AstroLords.Services;
using UnityEngine;
using Xunit;

namespace AstroLords.Tests
{
    [Collection("PlayerLoop")]
    public class MissionsTests
    {
        // status: 0 flying to the target, 1 returning, 2 finished.
        private static PirateMissionInfo Raid(int status, bool canceled, string result)
        {
            return new PirateMissionInfo(CommandDataConverter.FromJsonStringToCommandData(
                "{\"id\":\"m1\",\"type\":0,\"accelerated\":false,\"canceled\":" + (canceled ? "true" : "false") +
                ",\"spies\":5,\"status\":" + status + (result == null ? "" : ",\"result\":" + result) + "}", "mission"));
        }

        // status as for a raid; result: whether the asteroid was taken.
        private static CaptureEmptyAsteroidInfo Capture(int status, bool result)
        {
            return new CaptureEmptyAsteroidInfo(CommandDataConverter.FromJsonStringToCommandData(
                "{\"id\":\"c1\",\"type\":7,\"accelerated\":false,\"canceled\":false,\"lords\":[],\"status\":" + status +
                ",\"result\":" + (result ? "true" : "false") + "}", "mission"));
        }

        [Fact]
        public void PirateRaidFromServerReportsItsProgressAndResult()
        {
            PirateMissionInfo flying = Raid(0, false, null);
            Assert.Equal(MissionType.PIRATE_RAID, flying.type);
            Assert.Equal(MissionResultStatus.IN_PROGRESS, flying.resultStatus);
            Assert.Equal(FilterMissionFlags.PirateRaid | FilterMissionFlags.Current, flying.filterType);

            PirateMissionInfo back = Raid(1, false, "{\"obtainedAccessLevel\":1,\"remainingSpies\":3,\"success\":true}");
            Assert.True(back.isReturning);
            Assert.Equal(MissionResultStatus.RESULT_SUCCESS, back.resultStatus);
            Assert.Equal(2, back.SpiesLost);

            PirateMissionInfo done = Raid(2, false, null);
            Assert.True(done.IsFinished);
            Assert.Equal(MissionResultStatus.RESULT_FAULT, done.resultStatus);
            Assert.Equal(FilterMissionFlags.PirateRaid | FilterMissionFlags.Finished, done.filterType);
        }

        [Fact]
        public void CancelledRaidStaysInProgressUntilItIsHome()
        {
            Assert.Equal(MissionResultStatus.IN_PROGRESS, Raid(1, true, null).resultStatus);
            Assert.Equal(MissionResultStatus.RESULT_FAULT, Raid(2, true, null).resultStatus);
        }

        [Fact]
        public void CaptureOfAnEmptyAsteroidReportsTheServersResultOnceFinished()
        {
            Assert.Equal(MissionResultStatus.IN_PROGRESS, Capture(0, false).resultStatus);
            Assert.Equal(MissionResultStatus.RESULT_SUCCESS, Capture(2, true).resultStatus);
            Assert.Equal(MissionResultStatus.RESULT_FAULT, Capture(2, false).resultStatus);
        }

        [Fact]
        public void TheMissionsWindowOpenedFromARaidsNoticeSlidesFromTheListToTheRaidsDetails()
        {
            SignedInServer.Windows(data =>
            {
                // The raid's notice in the news (EventItemView) opens the window on its details.
                MissionsPopup.Show(PlayerModel.CurrPlayer.Missions.getMissionById("m1"));
                var popup = PopUpController.Instance.getLastActivePopUp().GetComponent<MissionsPopup>();
                var slider = (ContentSlider)Frames.Part(popup, "_slider");
                Frames.RunUntil(() => !slider.InTransition);

                Assert.Equal(1, slider.ShownInd);
                Assert.Equal("m1", ((MissionInfo)Frames.Part(Frames.Part(popup, "_details"), "_missionInfo")).id);
            }, data => data.SetArray("missions", new ArrayList { ServerData.Json("{\"id\":\"m1\",\"type\":0,\"accelerated\":false,\"canceled\":false,\"spies\":5,\"status\":0," +
                "\"sourceBase\":{\"id\":1,\"name\":\"Home\"},\"destination\":{\"username\":\"foe\",\"base\":{\"id\":8,\"name\":\"Far\"}}}") }));
        }

        [Fact]
        public void AfterTheServerRefusesAMissionsRefreshTheTimerStillRefreshesTheNextMission()
        {
            SignedInServer.Windows(data =>
            {
                // The missions' timer (MissionsModel.update, once a second) reloads the mission whose update time has come, m1 (its
                // command 1305, MissionGetCommand.cs:18); the server no longer has it, and the timer goes on to m2.
                Frames.RunUntil(() => ServerData.Waiting().Values.OfType<AstroLords.Commands.MissionGetCommand>().Any());
                Assert.Equal("m1", ServerData.Waiting<AstroLords.Commands.MissionGetCommand>().missionId);
                ServerData.Push((ServerCommand)1305, "{\"messageId\":\"" + ServerData.WaitingId<AstroLords.Commands.MissionGetCommand>() +
                    "\",\"success\":false,\"error\":\"MISSION_NOT_FOUND\"}");
                Assert.Null(PlayerModel.CurrPlayer.Missions.getMissionById("m1"));

                Frames.RunUntil(() => ServerData.Waiting().Values.OfType<AstroLords.Commands.MissionGetCommand>().Any(get => get.missionId == "m2"));
            }, data => data.SetArray("missions", new ArrayList {
                ServerData.Json("{\"id\":\"m1\",\"type\":0,\"accelerated\":false,\"canceled\":false,\"spies\":5,\"status\":0,\"nextUpdateDate\":1," +
                    "\"sourceBase\":{\"id\":1,\"name\":\"Home\"},\"destination\":{\"username\":\"foe\",\"base\":{\"id\":8,\"name\":\"Far\"}}}"),
                ServerData.Json("{\"id\":\"m2\",\"type\":0,\"accelerated\":false,\"canceled\":false,\"spies\":5,\"status\":0,\"nextUpdateDate\":2," +
                    "\"sourceBase\":{\"id\":1,\"name\":\"Home\"},\"destination\":{\"username\":\"foe\",\"base\":{\"id\":8,\"name\":\"Far\"}}}") }));
        }

        [Fact]
        public void ASupportMissionsResultWithoutAMainAttackerGivesThePlayerItsOwnShare()
        {
            SignedInServer.Windows(data =>
            {
                // The pilot's support of Wingman, back from a battle whose result names no main attacker (SupportMissionInfo.cs:192):
                // the pilot's share is read from the defenders as the sign-in's mission list is read.
                var support = (SupportMissionInfo)PlayerModel.CurrPlayer.Missions.getMissionById("s1");
                Assert.Equal(3, support.result.microchips);
            }, data => data.SetArray("missions", new ArrayList {
                ServerData.Json("{\"id\":\"s1\",\"type\":5,\"accelerated\":false,\"canceled\":false,\"status\":5,\"retreatPercentage\":0,\"assistanceTime\":0," +
                    "\"lords\":[],\"sourceBase\":{\"id\":1,\"name\":\"Home\"},\"destination\":{\"username\":\"Wingman\",\"base\":{\"id\":8,\"name\":\"Far\"}}," +
                    "\"result\":{\"users\":{\"attackers\":[],\"defenders\":[{\"playerName\":\"pilot\",\"playerType\":0,\"isWin\":true,\"microchips\":3,\"lords\":[]}]}}}") }));
        }

        [Fact]
        public void TheRobberyWindowShowsTheServersCaptainAndARobberyOfRangersBaseTakesItsFractionFromTheServerAndIsSentOnceConfirmed()
        {
            SignedInServer.Windows(data =>
            {
                // What the sign-in sets up that a captain's ship view reads (BaseModel.OnLogin, InitPremiumServices).
                PresetsManager.OnLogin();
                SignedInServer.InitPremiumServices(data);
                // Ranger in war, with the base of the pilot's robbery (its mission r1), which the radar has brought; the pilot signed in.
                DiplomacyService.instance.UpdateDiplomacy(ServerData.Json("{\"aggressions\":[],\"wars\":[{\"playerName\":\"Ranger\",\"playerType\":0,\"bases\":[]}]," +
                    "\"unions\":[],\"unionOffers\":[],\"conflicts\":[],\"bases\":[]}"));
                var rangersBase = new WarBaseInfo(8);
                rangersBase.SetLocation(new AstroLords.Domain.Base.BaseLocationInfo(30, 10));
                DiplomacyService.instance.getRelation("Ranger").ApplyBase(rangersBase);
                SignedInServer.SignInAsPilot();

                // With fractions in the general visualization config, the send asks the server for Ranger's fraction
                // (SendMissionWithCaptainsPopup.cs:555), through the short info's update that the game controller runs each frame after
                // the sign-in (GameController.cs:98); Ranger is NEUTRAL as the pilot, so the attack on the own fraction is confirmed
                // first (:559-585), and then the robbery's create is sent.
                // The enemy's attack button (DiplomacyController.OnAttackBtn) opens the robbery window, which reckons the travel times
                // and the captain's ship level from the server's configs and shows the captain's row with its ship.
                SendMissionWithCaptainsPopup.Show(new MissionAttackPopUpInfo("Ranger", PlayerType.USER));
                GameObject popup = PopUpController.Instance.getLastActivePopUp();
                Assert.Equal("Diplomacy/SendMissionWithCaptains", popup.name);
                var captain = popup.GetComponentsInChildren<SelectingCaptainForMissionView>().Single(view => view.CaptainId == 1);
                Assert.True(captain.IsSelected);
                Assert.NotEmpty(captain.GetComponentsInChildren<AstroLords.Hangar.ShipViewNotBattle>());
                popup.GetComponent<SendMissionWithCaptainsPopup>().OnSendPressed();
                Frames.RunUntil(() =>
                {
                    PlayerShortInfoManager.Update();
                    return PopUpController.Instance.getLastActivePopUp().name == "General/ConfirmPopup";
                });
                PopUpController.Instance.getLastActivePopUp().GetComponent<ConfirmationPopup>().OnYesPressed();

                Assert.NotNull(ServerData.Waiting<AstroLords.Commands.Mission.MissionCreateRobberyCommand>());
            });
        }

        [Fact]
        public void TheAcceleratedExplorationsConfirmationShowsItsPriceInDeuterium()
        {
            SignedInServer.Windows(data =>
            {
                // A sector's explore button opens the exploration window (OortExplorableUIView.cs:217); its accelerated send, the
                // handler that the prefab connects to the button, asks to confirm the price of the server's mission config.
                SendMissionWithCyborgsPopup.ShowSendExplorers(1, 5);
                PopUpController.Instance.getLastActivePopUp().GetComponent<AstroLords.UI.Missions.SendExplorersPopUpDataBehaviour>().onTeleportPilotsPopUpClick();
                GameObject confirm = PopUpController.Instance.getLastActivePopUp();

                Assert.Equal("Premium/Deuterium_confirm", confirm.name);
                Assert.Contains(confirm.GetComponentsInChildren<UILabel>(), label => label.text == "10");
            });
        }

        [Fact]
        public void APirateRaidIsSentFromABaseThatNoEnemySpiesHaveVisited()
        {
            SignedInServer.Windows(data =>
            {
                // The Oort cloud's pirate raid button (OortUiController.cs:148) opens the window for the shown base, for which the
                // diplomacy keeps no espionage activity; its send asks the server for the raid.
                SendMissionWithCyborgsPopup.ShowSendPirateRaid(1);
                PopUpController.Instance.getLastActivePopUp().GetComponent<SendMissionWithCyborgsPopup>().OnSendPressed();

                Assert.NotNull(ServerData.Waiting<AstroLords.Commands.Mission.MissionCreatePirateRaid>());
            }, data => data.GetArray("bases").Cast<CommandData>().First().GetCommandData("resources").GetCommandData("countables").SetInt("SPY", 4));
        }

        [Fact]
        public void OnTheBaseTheMissionsWindowsStatusListTakesAClickOnAnItem()
        {
            SignedInServer.Windows(data =>
            {
                // The base, loaded over a live connection (BaseClient.Start), with the settings that the sign-in makes
                // (BaseModel.OnLoginAfterPlayerCreated), and its missions window; the status list's item clicked, the test calls
                // the window's handler that the prefab connects to the list (no line of code names it).
                SettingsController.OnLogin();
                SignedInServer.LoadBase();
                MissionsPopup.Show();
                var popup = PopUpController.Instance.getLastActivePopUp().GetComponent<MissionsPopup>();
                var statuses = (PopupListWithIcons)Frames.Part(popup, "_missionStatusSelection");
                statuses.OnItemClicked(((List<PopupListWithIconsItem>)Frames.Part(statuses, "_itemsInPopup"))[2].gameObject);
                popup.OnFilterChanged();

                Assert.Equal(2, statuses.SelectedInd);
                Assert.Equal("Finished", Frames.Part(popup, "_shownStatus").ToString());
            });
        }

        [Fact]
        public void TheBaseListsThePilotsMissionWaitingForBattleOnceAndItsRowOpensTheLobby()
        {
            SignedInServer.Windows(data =>
            {
                // The base's list of missions waiting for battle shows the pilot's robbery waiting to join its battle; the row's join button
                // opens the mission's battle lobby, whose requests take the servers' addresses that the network's start keeps
                // (NetworkClient.InitNetwork). The pilot is signed in, whose answers give the server's time (NetworkClient.cs:393-395).
                AppGlobalVariables.SetIPLoader(new RandomIpFromURLLoader(ConfigMaster.Instance.GetServerIPS()));
                SignedInServer.SignInAsPilot();
                SignedInServer.LoadBase();
                WaitingMissionBattleView row = null;
                Frames.RunUntil(() => (row = WaitingMissionBattlesView.Instance.GetComponentsInChildren<WaitingMissionBattleView>().SingleOrDefault()) != null);
                row.OnJoinBattleClick();
                // Read before a frame runs: the stand-in refuses the lobby's captains request, and the refusal closes it (MissionBattleLobbyView.cs:228-231).
                Assert.Equal("Missions/MissionBattleLobbyPopup", PopUpController.Instance.getLastActivePopUp().name);
                // The row counts down the seconds to the battle (WaitingMissionBattleView.cs:106), the lobby its minutes (MissionBattleLobbyView.cs:149-155).
                Assert.InRange(int.Parse(((UILabel)Frames.Part(row, "_timer")).text), 1, 600);
                Assert.Matches(@"^0\d:\d\d\.\d\d$", ((UILabel)Frames.Part(MissionBattleLobbyView.Instance, "_remainingTime")).text);

                // The row's avatar asks its target's short info, which the logged-in game controller sends (GameController.cs:98); back on
                // the base, a new row takes it at once (AvatarView.cs:266-301), and the list, adding every two seconds
                // (WaitingMissionBattlesView.cs:117-122), shows the robbery once.
                Frames.RunUntil(() => { PlayerShortInfoManager.Update(); return PlayerShortInfoManager.GetIfAlreadyDownloaded("Ranger") != null; });
                Frames.LeaveScene();
                SignedInServer.LoadBase();
                long loaded = AppGlobalVariables.ServerTick;
                Frames.RunUntil(() => AppGlobalVariables.ServerTick > loaded + 4000);
                Assert.Single(WaitingMissionBattlesView.Instance.GetComponentsInChildren<WaitingMissionBattleView>());
            }, data => data.SetArray("missions", ServerData.Account("pilot").GetArray("missions")));
        }

        [Fact]
        public void TheBasesListOfMissionsWaitingForBattleHiddenAndShownAgainKeepsOneRowAMission()
        {
            SignedInServer.Windows(data =>
            {
                // The list keeps its rows while hidden (WaitingMissionBattlesView.cs:38-46); shown again, its next adding pass, every two
                // seconds (:117-122), finds the robbery's row and adds none.
                SignedInServer.SignInAsPilot();
                SignedInServer.LoadBase();
                WaitingMissionBattlesView list = WaitingMissionBattlesView.Instance;
                Frames.RunUntil(() => list.GetComponentsInChildren<WaitingMissionBattleView>().Any());
                list.gameObject.SetActive(false);
                list.gameObject.SetActive(true);
                long shown = AppGlobalVariables.ServerTick;
                Frames.RunUntil(() => AppGlobalVariables.ServerTick > shown + 4000);
                Assert.Single(list.GetComponentsInChildren<WaitingMissionBattleView>());
            }, data => data.SetArray("missions", ServerData.Account("pilot").GetArray("missions")));
        }

        [Fact]
        public void AReplayOfThePilotsNewsIsSavedUnderTheTypedName()
        {
            SignedInServer.Windows(data =>
            {
                // Signed in as the pilot, the sign-in's mail and profile (BaseModel.cs:827-828) read the pilot's news. The news window (its
                // button, MainBuildingPopupView.cs:877) lists the battles of the news from its replay button; a row's save button asks for
                // a name and sends the replay's save under it.
                SignedInServer.SignInAsPilot();
                AstroLords.InternalMail.MailController.OnLogin();
                ProfileController2.OnLogin();
                Frames.RunUntil(() => AstroLords.News.NewsModel.Instance.NewsCount(true) == 1);
                AstroLords.News.NewsView.Show();
                AstroLords.News.NewsView.Instance.OnWatchReplayClick();
                PopUpController.Instance.getLastActivePopUp().GetComponentsInChildren<ReplayView>()[1].OnSaveClick();
                Frames.TypeAnswer("Best final");
                CommandData save = ServerData.Answer(ServerCommand.ProfileSaveBattleRepeat, answer => { });

                Assert.Equal(new[] { "b2", "Best final" }, new[] { save.GetString("battleId"), save.GetString("name") });
            });
        }
    }
}
