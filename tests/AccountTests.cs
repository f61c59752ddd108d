using System;
using System.Collections.Generic;
using Assets.Scripts.AstroLords.Config;
using AstroLords.AccountSettings;
using AstroLords.Commands;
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
            if (MonoBehaviourInstance.Instance == null)
                new GameObject("loop").AddComponent<MonoBehaviourInstance>();
            new ALNetwork(new List<string> { "127.0.0.1" }, 9, 9, false);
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
