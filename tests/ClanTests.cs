using System.Collections.Generic;
using System.Linq;
using AstroLords.Buffs;
using AstroLords.Clans;
using AstroLords.Player;
using Astrolords.Datatypes;
using UnityEngine;
using Xunit;

namespace AstroLords.Tests
{
    [Collection("PlayerLoop")]
    public class ClanTests
    {
        // The server's clan snapshot: the current player (sent in lower case) leads VEGA.
        static ClanModel LogIn()
        {
            Buff.Init();
            new UserConfig(ServerData.Json("{\"storageCapacity\":10,\"lordSlotsInitialCount\":1}"));
            if (PlayerModel.CurrPlayer == null)
                PlayerModel.AddPlayer("pilot", false, true);
            PlayerShortInfoManager.OnLogin();
            new ClanConfig(ServerData.Json("{\"maxMembers\":5,\"maxInvites\":2,\"clanLeaderRole\":\"LEADER\",\"defaultClanRole\":\"MEMBER\"}"));
            ClanController.OnLogin(ServerData.Json("{\"clanInvites\":[\"ORION\"],\"clan\":{\"name\":\"VEGA\",\"clanInvites\":[\"ROOKIE\"]," +
                "\"clanMembers\":[{\"clanMemberName\":\"" + PlayerModel.CurrPlayerName.ToLower() + "\",\"clanMemberRole\":\"LEADER\"}," +
                "{\"clanMemberName\":\"wing\",\"clanMemberRole\":\"MEMBER\"}],\"clanSkills\":[{\"name\":\"CAPACITY\",\"level\":2}]}}"));
            return ClansModel.Instance.CurrClan;
        }

        [Fact]
        public void ClanSnapshotFromTheServerMakesThePlayerItsMember()
        {
            ClanModel clan = LogIn();

            Assert.Equal("VEGA", PlayerModel.CurrPlayer.ClanName);
            Assert.Equal("VEGA", clan.Name);
            Assert.Equal(PlayerModel.CurrPlayerName, clan.LeaderName);
            Assert.Equal("MEMBER", clan.GetMember("WING").Role);
            Assert.Equal(2, clan.GetSkillLevel("CAPACITY"));
            Assert.Equal(0, clan.GetSkillLevel("ARMOR"));
            Assert.Equal(new[] { "ORION" }, ClansModel.Instance.InvitesIncoming.ToArray());
            Assert.Equal(new[] { "ROOKIE" }, ClansModel.Instance.InvitesOutcoming.ToArray());
        }

        [Fact]
        public void PushedAcceptsAndLeavesChangeTheMembersAndAFullInviteListRefusesAnotherInvite()
        {
            ClanModel clan = LogIn();

            ClanController.OnInviteAccepted(ServerData.Json("{\"username\":\"ROOKIE\"}"));
            ClanController.OnMemberLeft(ServerData.Json("{\"clanMemberName\":\"wing\"}"));

            Assert.Equal("MEMBER", clan.GetMember("ROOKIE").Role);
            Assert.Null(clan.GetMember("WING"));
            Assert.Empty(ClansModel.Instance.InvitesOutcoming);

            ClansModel.Instance.AddOutcomingInvite("ACE");
            ClansModel.Instance.AddOutcomingInvite("BOLT");
            PlayerLoop.Reset();
            PopUpController.CreateInstance();
            AstroLordsLocalization.updateLanguage();
            bool? sent = null;
            ClanController.SendInvite("COMET", ok => sent = ok);
            Assert.False(sent);
        }

        // The own clan window (ProfileView2.cs:440) lists the members and invites of the server's pilot account, its rows' avatars
        // with badges of their own; an invite withdrawn from its row (ClanInviteView.cs:23-37) leaves, and the count follows.
        [Fact]
        public void TheClanWindowListsItsMembersAndInvitesAndAnInviteIsWithdrawnFromItsRow()
        {
            SignedInServer.Windows(data =>
            {
                SignedInServer.SignInAsPilot();
                ClanView.Show(ClansModel.Instance.CurrClan);
                GameObject window = PopUpController.Instance.getLastActivePopUp();
                IEnumerable<T> Rows<T>() where T : Component => window.GetComponentsInChildren<T>(true).Where(row => row.gameObject.activeSelf);
                Assert.Equal(3, Rows<ClanMemberView>().Count());
                Assert.Equal(2, Rows<ClanInviteView>().Count());

                Rows<ClanInviteView>().First().SendMessage("OnWithdrawPressed");
                PopUpController.Instance.getLastActivePopUp().GetComponent<ConfirmationPopup>().OnYesPressed();
                Frames.RunUntil(() => Rows<ClanInviteView>().Count() == 1);
                Assert.True(window.activeInHierarchy);
                Assert.Contains(window.GetComponentsInChildren<UILabel>(true), label => label.text == "1/10");

                // The clan's two skills, each bought from its button after the price's confirmation, raise the limits.
                foreach (string buy in new[] { "OnEnlargeClanClick", "OnMoreInvitesClick" })
                {
                    window.SendMessage(buy);
                    PopUpController.Instance.getLastActivePopUp().GetComponent<SpendingConfirmationPopup>().OnOkPressed();
                }
                Frames.RunUntil(() => window.GetComponentsInChildren<UILabel>(true).Any(label => label.text == "1/15"));
                Assert.Contains(window.GetComponentsInChildren<UILabel>(true), label => label.text == "3/60");
            },
            data =>
            {
                // A clan known from an earlier sign-in in this process keeps the limits read for that sign-in's player (ClansModel.cs:27-33,
                // 66-75 keep the known clan, whose limits ClanModel.cs:91-94 bound to that player's id): the clans are read as a run's first sign-in reads them.
                typeof(ClansModel).GetProperty("Instance").SetValue(null, null);
                CommandData pilot = ServerData.Account("pilot");
                data.SetCommandData("clan", pilot.GetCommandData("clan"));
                data.SetCommandData("resources", pilot.GetCommandData("resources"));
            });
        }

        // A member of Wingman's clan, not its leader, leaves it from the clan window (ClanView.OnLeavePressed, whose button the window
        // shows it); the test answers the leave as the server would. The player is then in no clan, as its own profile reads it
        // (ProfileView2.cs:399).
        [Fact]
        public void AMemberLeavesItsClanFromTheClanWindowAndIsThenInNone()
        {
            SignedInServer.Windows(data =>
            {
                ClanView.Show(ClansModel.Instance.CurrClan);
                var window = PopUpController.Instance.getLastActivePopUp().GetComponent<ClanView>();
                Assert.True(((GameObject)Frames.Part(window, "_leaveClanButton")).activeSelf);
                window.OnLeavePressed();
                PopUpController.Instance.getLastActivePopUp().GetComponent<ConfirmationPopup>().OnYesPressed();
                ServerData.Answer(ServerCommand.ClanMemberLeave, answer => { });

                Assert.Equal(AstroLordsLocalization.getValue("CLAN_LEFT"), AlertsManager.GetTopAlert());
                Assert.Equal(string.Empty, PlayerModel.CurrPlayer.ClanName);
            },
            data => data.SetCommandData("clan", ServerData.Json("{\"name\":\"ZENITH\",\"clanMembers\":[" +
                "{\"clanMemberName\":\"Wingman\",\"clanMemberRole\":\"LEADER\"},{\"clanMemberName\":\"Pilot\",\"clanMemberRole\":\"MEMBER\"}]}")));
        }

        // On the base, whose list of missions waiting for battle shows the pilot's robbery with its target's clan badge (AvatarView.cs:
        // 296-301), the pilot dismisses its clan from the clan window and accepts the scout's invitation to NADIR (the sign-in's
        // "clanInvites", ClanController.cs:324-332) from the invitations window; the test answers the dismissal, the acceptance and the
        // clan's update that follows it (ClanController.cs:198) as the server would. The pilot is NADIR's member, with the acceptance's alert.
        [Fact]
        public void OnTheBaseThePilotDismissesItsClanAndJoinsTheScoutsByItsInvitation()
        {
            SignedInServer.Pilot(data =>
            {
                ALNetwork.SetLoginPassword("pilot", "pilot-password", null);
                SignedInServer.LoadBase();
                // The row's avatar asks its player's short info, which the logged-in game controller sends (GameController.cs:98).
                Frames.RunUntil(() =>
                {
                    PlayerShortInfoManager.Update();
                    return WaitingMissionBattlesView.Instance.GetComponentsInChildren<ClanView>().Any(badge => ((UILabel)Frames.Part(badge, "_name")).text == "APEX");
                });
                ALNetwork.Disconnect();

                ClanView.Show(ClansModel.Instance.CurrClan);
                PopUpController.Instance.getLastActivePopUp().GetComponent<ClanView>().OnDismissClanPressed();
                PopUpController.Instance.getLastActivePopUp().GetComponent<ConfirmationPopup>().OnYesPressed();
                ServerData.Answer(ServerCommand.ClanDismiss, answer => { });
                ClanInvitationsView.Show();
                PopUpController.Instance.getLastActivePopUp().GetComponentsInChildren<ClanInvitationView>().Single().OnAcceptPressed();
                ServerData.Answer(ServerCommand.ClanInviteAccept, answer => { });
                ServerData.Answer(ServerCommand.LoadBasesData, answer =>
                {
                    answer.SetBool("isPartial", true);
                    answer.SetArray("data", new System.Collections.ArrayList { ServerData.Json("{\"clan\":{\"name\":\"NADIR\",\"clanMembers\":[" +
                        "{\"clanMemberName\":\"Scout\",\"clanMemberRole\":\"LEADER\"},{\"clanMemberName\":\"Pilot\",\"clanMemberRole\":\"MEMBER\"}]}}") });
                });

                Assert.Equal("NADIR", PlayerModel.CurrPlayer.ClanName);
                Assert.Equal(AstroLordsLocalization.getValue("CLAN_INVITE_ACCEPTED"), AlertsManager.GetTopAlert());
            });
        }
    }
}
