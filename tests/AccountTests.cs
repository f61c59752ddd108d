using System;
using System.Collections.Generic;
using System.Reflection;
using Assets.Scripts.AstroLords.Config;
using AstroLords.AccountSettings;
using AstroLords.Commands;
using AstroLords.Player;
using Astrolords.Datatypes;
using UnityEngine;
using Xunit;

namespace AstroLords.Tests
{
    [Collection("PlayerLoop")]
    public class AccountTests
    {
        [Fact]
        public void LinkedSignInMethodsAreReadUnderTheServersNamesAndALinkedLoginJoinsThem()
        {
            PlayerLoop.Reset();
            ServerData.ClosedNetwork();
            AuthMethodsModel.ResetCurrPlayerInstance();
            AuthMethodsModel model = AuthMethodsModel.CurrPlayerInstance;
            try
            {
                bool? listed = null, linked = null;
                AccountSettingsController.SendGetAuthMethods(success => listed = success);
                ServerData.Answer(ServerCommand.ListAuthTypesPerUser, a => { a.SetString("APPLE", "gc-1"); a.SetString("IFA", "dev-1"); });

                Assert.True(listed);
                Assert.True(model.AuthorizationMethodExists(AuthType.APPLE_GAMECENTER));
                Assert.Equal("dev-1", model.GetAuthorizationMethodIdentifier(AuthType.DEVICE));
                Assert.False(model.AuthorizationMethodExists(AuthType.LOGIN));

                AccountSettingsController.SendSetLogin("ace", "secret", success => linked = success);
                CommandData request = ServerData.Answer(ServerCommand.LinkAuthentication, a => { });
                Assert.Equal("ace", request.GetString("name"));
                Assert.True(linked);
                Assert.Equal("ace", model.GetAuthorizationMethodIdentifier(AuthType.LOGIN));
            }
            finally
            {
                ALNetwork.Disconnect();
                AuthMethodsModel.ResetCurrPlayerInstance();
            }
        }

        // The account window's avatar tab (the profile's avatar button, ProfileView2.cs:565) lists the server's standard and premium
        // avatars after the player's own (the profile's customAvatars); a standard one is applied, a premium one offers the premium
        // account first, and a picked picture is posted to the configured address, where the server keeps it.
        [Fact]
        public void TheAvatarTabListsTheServersAvatarsAppliesOneOffersThePremiumAccountAndUploadsTwoThatANewSignInLists()
        {
            SignedInServer.Windows(data =>
            {
                // The sign-in's premium services and, at each sign-in, its avatar model (BaseModel.cs:803); the tab reads the player's
                // profile from the server.
                SignedInServer.InitPremiumServices(data);
                Func<ChangeAvatarView> signInAndOpenTab = () =>
                {
                    SignedInServer.SignInAsPilot();
                    ChangeAvatarController.OnLogin();
                    AccountSettingsView2.Show(AccountSettingsView2.Tabs.Avatar);
                    var shown = Assert.Single(PopUpController.Instance.getLastActivePopUp().GetComponentsInChildren<ChangeAvatarView>());
                    Frames.RunUntil(() => ChangeAvatarModel.CustomAvatarsInited);
                    ALNetwork.Disconnect();
                    return shown;
                };
                var tab = signInAndOpenTab();
                Assert.Equal(new[] { "standard1.png", "standard2.png", "premium1.png", "premium2.png" },
                    ((List<AvailableAvatarModel>)Frames.Part(tab, "_itemsToShow")).ConvertAll(avatar => avatar.Id));

                // A standard avatar is applied once the server takes it.
                var items = (List<AvailableAvatarItemView>)Frames.Part(tab, "_shownItems");
                tab.OnItemClick(items[0].gameObject);
                tab.OnApplyAvatarPressed();
                Assert.Equal("standard1.png", ServerData.Answer(ServerCommand.ProfileChangeUserAvatar, a => { }).GetString("avatar"));

                // A premium one, without the premium account, opens the premium window on its account tab, and nothing is sent.
                tab.OnItemClick(items[2].gameObject);
                tab.OnApplyAvatarPressed();
                Assert.Equal("Premium/PremiumServicesPopup", PopUpController.Instance.getLastActivePopUp().name);
                Assert.DoesNotContain(ALNetwork.CommandsUnderWaiting, c => c.GetServerCommand() == ServerCommand.ProfileChangeUserAvatar);

                // A picked picture goes to the upload address; the server answers its id, which the tab lists first and the
                // download address serves.
                string picture = System.IO.Path.GetTempFileName();
                System.IO.File.WriteAllBytes(picture, new byte[] { 137, 80, 78, 71, 1, 2, 3 });
                MethodInfo pick = typeof(ChangeAvatarView).GetMethod("OnPicturePicked", BindingFlags.NonPublic | BindingFlags.Instance);
                pick.Invoke(tab, new object[] { true, "file://" + picture });
                Frames.RunUntil(() => ChangeAvatarModel.CustomAvatars.Count == 1);
                string id = ChangeAvatarModel.CustomAvatars[0];
                Assert.Equal(id, ((List<AvailableAvatarModel>)Frames.Part(tab, "_itemsToShow"))[0].Id);
                var served = new WWW(AstroLords.Configs.ConfigController.Instance.getConfig<ProfileConfig>().downloadurl + id);
                Frames.RunUntil(() => served.isDone);
                Assert.Equal(System.IO.File.ReadAllBytes(picture), served.bytes);

                // One more uploaded after a new sign-in is listed with it after another: the server keeps both.
                pick.Invoke(signInAndOpenTab(), new object[] { true, "file://" + picture });
                Frames.RunUntil(() => ChangeAvatarModel.CustomAvatars.Count == 2);
                Assert.Equal(6, ((List<AvailableAvatarModel>)Frames.Part(signInAndOpenTab(), "_itemsToShow")).Count);
                System.IO.File.Delete(picture);
            });
        }

        // The account window's first tab (the profile's settings button, ProfileView2.cs:638) shows the login and password part with
        // the player's login, and the e-mail part, whose change refuses a text that is no address and sends an address.
        [Fact]
        public void TheLoginPartShowsTheLoginAndTheEmailPartRefusesABadAddressAndSendsAGoodOne()
        {
            AuthMethodsModel.ResetCurrPlayerInstance();
            SignedInServer.Windows(data =>
            {
                // The profile window reads the player's personal data and profile from the server before its settings button
                // opens the account window (ProfileController2.GetRecentModel; the sign-in's models, BaseModel.cs:803, :828).
                SignedInServer.SignInAsPilot();
                ChangeAvatarController.OnLogin();
                ProfileController2.OnLogin();
                ProfileModel profile = null;
                ProfileController2.GetRecentModel(PlayerModel.CurrPlayerName, false, (model, error) => profile = model);
                Frames.RunUntil(() => profile != null);
                ALNetwork.Disconnect();

                // The login part asks for the player's sign-in methods (answered by the test as the server would).
                AccountSettingsView2.Show();
                var part = Assert.Single(PopUpController.Instance.getLastActivePopUp().GetComponentsInChildren<ChangePersonalInfoView>());
                ServerData.Answer(ServerCommand.ListAuthTypesPerUser, a => a.SetString("login", "pilot"));
                Assert.True(((GameObject)Frames.Part(part, "_loginPassShownParent")).activeSelf);
                // Its list of sign-in methods to link asks for them too, and shows the one that the master config allows.
                ServerData.Answer(ServerCommand.ListAuthTypesPerUser, a => a.SetString("login", "pilot"));
                var linking = Assert.Single(PopUpController.Instance.getLastActivePopUp().GetComponentsInChildren<AuthTypesLinkingView>());
                Assert.False(((GameObject)Frames.Part(linking, "_noItems")).activeSelf);
                Assert.Equal("pilot", ((UILabel)Frames.Part(part, "_login")).text);
                Assert.True(((GameObject)Frames.Part(part, "_emailShownParent")).activeSelf);

                // A text that is no address is refused with an alert, and an address is sent and shown.
                part.OnShowChangeEmailPressed();
                var input = (UIInput)Frames.Part(part, "_mailInput");
                input.text = "pilot at home";
                part.OnChangeEmailPressed();
                Assert.Equal(AstroLordsLocalization.getValue("PROFILE_ALERTS_WRONG_EMAIL"), AlertsManager.GetTopAlert());
                Assert.DoesNotContain(ALNetwork.CommandsUnderWaiting, c => c.GetServerCommand() == ServerCommand.ProfileChangeUserEmail);
                input.text = "pilot@example.com";
                part.OnChangeEmailPressed();
                Assert.Equal("pilot@example.com", ServerData.Answer(ServerCommand.ProfileChangeUserEmail, a => { }).GetString("email"));
                Assert.Equal("pilot@example.com", ((UILabel)Frames.Part(part, "_email")).text);
            });
            AuthMethodsModel.ResetCurrPlayerInstance();
        }

        [Fact]
        public void TheNameTabRefusesATwoLetterNameAndSendsALongerOneOnceItsPriceIsConfirmed()
        {
            SignedInServer.Windows(data =>
            {
                // The profile's settings button (ProfileView2.OnAccountSettingsClick) opens the window; its name tab's button shows the
                // name's view (the one the window holds: GetComponent would add one to a blank part).
                AccountSettingsView2.Show();
                GameObject window = PopUpController.Instance.getLastActivePopUp();
                var tabs = (List<TabButtonsView.Tab>)Frames.Part(Frames.Part(window.GetComponent<AccountSettingsView2>(), "_tabs"), "_tabs");
                tabs[(int)AccountSettingsView2.Tabs.Name].Button.gameObject.SendMessage("OnClick");
                var name = Assert.Single(window.GetComponentsInChildren<ChangeNameView>());
                var input = (UIInput)Frames.Part(name, "_newName");
                input.selected = true;

                // Two letters are refused with an alert, before any price is asked.
                input.gameObject.SendMessage("OnInput", "Ab");
                name.OnApplyPressed();
                Assert.Equal(AstroLordsLocalization.getValue("INVALID_NAME"), AlertsManager.GetTopAlert());
                Assert.Same(window, PopUpController.Instance.getLastActivePopUp());

                // Five letters are sent once the server's price, 100 deuterium, is confirmed.
                input.gameObject.SendMessage("OnInput", "ner");
                name.OnApplyPressed();
                var confirmation = PopUpController.Instance.getLastActivePopUp().GetComponent<SpendingConfirmationPopup>();
                Assert.Equal("100", ((UILabel)Frames.Part(confirmation, "_price")).text);
                confirmation.OnOkPressed();
                Assert.Equal("Abner", ServerData.Waiting<ProfileChangeUserName>().name);
            });
        }
    }
}
