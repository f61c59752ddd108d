/*
 * Sends account commands to the server and routes each reply to a callback: list, link and unlink
 * sign-in methods, change password, set a login and change e-mail. On login it also records
 * platform, portal and tutorial version as write-once client data. Auth-type replies are parsed
 * into an AuthType-to-identifier map and written into the current player's AuthMethodsModel
 * through its IModelControllable interface, which observers then read. Every network call is
 * asynchronous, so results arrive only through callbacks, and each callback is null-checked before
 * use. Linking Steam is a chain of nested callbacks that may move the connection to the account
 * owning the Steam id and back through the saved session id.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.AstroLords.Net;
using AstroLords.Player;
using AstroLords.Quests;
using AstroLords.Tutorial;
using Astrolords.Datatypes;
using UnityEngine;

namespace AstroLords.AccountSettings
{
    public class AccountSettingsController
    {
        /// <summary>
        /// Client-data keys stored on the server through QuestsController; each is written once and
        /// read back on later logins.
        /// </summary>
        private const string InitialPlatform = "InitialPlatform";
        private const string InitialGamePortal = "GamePortal";
        private const string TutorialVersion = "TutorialVersion";

        static Action<bool> OnLinkedToSteamAuthTypesReceived;
        static Action<bool> OnUnlinkedSteamAuthTypesReceived;

        /// <summary>
        /// AuthMethodsModel implements its setters explicitly, so they can only be reached through
        /// IModelControllable, and this property is the write path into the current player's model.
        /// Reading it creates the model if none exists yet.
        /// </summary>
        private static IModelControllable ControlledModel
        {
            get { return AuthMethodsModel.CurrPlayerInstance; }
        }

        /// <summary>
        /// Requests the player's linked auth types, replaces the model's map with the parsed reply,
        /// then reports success. The model is overwritten and marked inited even when success is
        /// false, using whatever keys the reply held.
        /// </summary>
        public static void SendGetAuthMethods(Action<bool> onResponse)
        {
			CommandData commandData = new CommandData (ServerCommand.ListAuthTypesPerUser);
			NetworkCommandsProcessor.SendToServer(commandData, delegate(CommandData responseData, CommandData requestData)
            {
                bool success = NetworkCommandsProcessor.GetSuccess(responseData);
                var parsedAuthTypeList = ParseAuthTypeReceive(responseData);
                ControlledModel.SetAuthMethods(parsedAuthTypeList);
                if (onResponse != null)
                {
                    onResponse(success);
                }
            });
        }

        /// <summary>
        /// Same request as SendGetAuthMethods, but the parsed map goes only to GoogleAnalytics and
        /// the model is not touched.
        /// </summary>
        public static void SendGetLoginRequestForAnalytics()
        {
			CommandData commandData = new CommandData (ServerCommand.ListAuthTypesPerUser);
			NetworkCommandsProcessor.SendToServer(commandData, OnAuthTypesReceivedForGa);
        }

        static void OnAuthTypesReceivedForGa(CommandData  responseData, CommandData requestData)
        {
			var dictionary = ParseAuthTypeReceive (responseData);
			GoogleAnalytics.Instance.SetAuthMethods(dictionary);
        }

        /// <summary>
        /// Same request again, but the raw reply is handed to the caller's delegate unparsed.
        /// </summary>
        public static void SendGetLoginRequestForSteam(NetworkCommands.SendToServerResponseDelegate OnAuthTypesReceivedForSteam)
        {
			CommandData commandData = new CommandData (ServerCommand.ListAuthTypesPerUser);
			NetworkCommandsProcessor.SendToServer(commandData, OnAuthTypesReceivedForSteam);
        }

        /// <summary>
        /// Maps reply keys to AuthType values, adding each type at most once so Add never sees a
        /// duplicate. Absent keys are left out, so an empty reply gives an empty map. Several wire
        /// keys differ from the enum names: lowercase login, APPLE to APPLE_GAMECENTER, IFA to
        /// DEVICE, GAME_XP to GAMEXP. Only STEAM is looked up by its enum name. Example: {login:
        /// pilot1, IFA: abc} gives {LOGIN: pilot1, DEVICE: abc}.
        /// </summary>
        private static Dictionary<AuthType, string> ParseAuthTypeReceive(CommandData responseData)
        {
            var loginMethods = new Dictionary<AuthType, string>();
            if (responseData.ContainsKey("login"))
            {
                loginMethods.Add(AuthType.LOGIN, responseData.GetString("login"));
            }
            if (responseData.ContainsKey("FACEBOOK"))
            {
                loginMethods.Add(AuthType.FACEBOOK, responseData.GetString("FACEBOOK"));
            }
            if (responseData.ContainsKey("GOOGLE"))
            {
                loginMethods.Add(AuthType.GOOGLE, responseData.GetString("GOOGLE"));
            }
            if (responseData.ContainsKey("APPLE"))
            {
                loginMethods.Add(AuthType.APPLE_GAMECENTER, responseData.GetString("APPLE"));
            }
            if (responseData.ContainsKey("VK"))
            {
                loginMethods.Add(AuthType.VK, responseData.GetString("VK"));
            }
            if (responseData.ContainsKey("TWITTER"))
            {
                loginMethods.Add(AuthType.TWITTER, responseData.GetString("TWITTER"));
            }
            if (responseData.ContainsKey("IFA"))
            {
                loginMethods.Add(AuthType.DEVICE, responseData.GetString("IFA"));
            }
            if (responseData.ContainsKey("BISBOG"))
            {
                loginMethods.Add(AuthType.BISBOG, responseData.GetString("BISBOG"));
            }
            if (responseData.ContainsKey("IPLAYER"))
            {
                loginMethods.Add(AuthType.IPLAYER, responseData.GetString("IPLAYER"));
            }
            if (responseData.ContainsKey("GAME_XP"))
            {
                loginMethods.Add(AuthType.GAMEXP, responseData.GetString("GAME_XP"));
            }
            if (responseData.ContainsKey(AuthType.STEAM.ToString()))
            {
                loginMethods.Add(AuthType.STEAM, responseData.GetString(AuthType.STEAM.ToString()));
            }

            return loginMethods;
        }

        /// <summary>
        /// Shows an alert either way, the server's error key on failure or GAME_PASS_CHANGED on
        /// success, and then reports the result.
        /// </summary>
        public static void SendChangePlayerPassword(string oldPass, string newPass, Action<bool> onResponse)
        {
			CommandData commandData = new CommandData (ServerCommand.ProfileChangeUserPassword);
            commandData.SetString("password", oldPass);
            commandData.SetString("newPassword", newPass);
            NetworkCommandsProcessor.SendToServer(commandData, delegate(CommandData responseData, CommandData requestData)
            {
                var success = NetworkCommandsProcessor.GetSuccess(responseData);
                if (!success)
                {
                    PopUpController.Instance.showAlertWithMessageKey(NetworkCommandsProcessor.GetError(responseData));
                }
                else
                {
                    PopUpController.Instance.showAlertWithMessageKey("GAME_PASS_CHANGED");
                }
                if (onResponse != null)
                {
                    onResponse(success);
                }
            });
        }

        /// <summary>
        /// Links a login and password with a LinkAuthentication command that sets no type field,
        /// unlike the private LinkAuth overload. The name field is sent equal to login. On success
        /// LOGIN is added to the model locally, with no refetch.
        /// </summary>
        public static void SendSetLogin(string login, string newPass, Action<bool> onResponse)
        {
			CommandData commandData = new CommandData (ServerCommand.LinkAuthentication);
            commandData.SetString("password", newPass);
            commandData.SetString("login", login);
            commandData.SetString("name", login);
            NetworkCommandsProcessor.SendToServer(commandData, delegate(CommandData responseData, CommandData requestData)
            {
                var success = NetworkCommandsProcessor.GetSuccess(responseData);
                if (success)
                {
                    // SetLogin uses Dictionary.Add, so the model must already be inited and must
                    // not hold a LOGIN entry yet.
                    ControlledModel.SetLogin(login);
                }
                else
                {
                    PopUpController.Instance.showAlertWithMessageKey(NetworkCommandsProcessor.GetError(responseData));
                }
                if (onResponse != null)
                {
                    onResponse(success);
                }
            });
        }

        /// <summary>
        /// On success it updates the cached profile for the current player's name; on failure it
        /// shows the server's error key.
        /// </summary>
        public static void SendChangeEmail(string email, Action<bool> onResponse)
        {
			CommandData commandData = new CommandData (ServerCommand.ProfileChangeUserEmail);
            commandData.SetString("email", email);
            NetworkCommandsProcessor.SendToServer(commandData, delegate(CommandData responseData, CommandData requestData)
            {
                var success = NetworkCommandsProcessor.GetSuccess(responseData);
                if (success)
                {
                    ProfileModel.GetCached(PlayerModel.CurrPlayerName).OnEmailUpdated(email);
                }
                else
                {
                    PopUpController.Instance.showAlertWithMessageKey(NetworkCommandsProcessor.GetError(responseData));
                }
                if (onResponse != null)
                {
                    onResponse(success);
                }
            });
        }

        #region Saving Platform

        /// <summary>
        /// Runs the write-once platform, portal and tutorial bookkeeping for the player who just
        /// logged in.
        /// </summary>
        public static void OnLogin()
        {
            SavePlayerPlatformAndAuthType();
        }

        /// <summary>
        /// Three steps, each a check-then-save on one client-data key. The platform is only saved.
        /// The portal and tutorial version are also applied locally on every login: from config the
        /// first time, and from the stored value afterwards.
        /// </summary>
        private static void SavePlayerPlatformAndAuthType()
        {
            if (!QuestsController.ClientDataOnServerExists(InitialPlatform))
            {
                // -1 marks a platform with no case below. Then nothing is saved, the key stays
                // absent, and this switch runs again on the next login.
                int platformenumvalue = -1;
                switch (Application.platform)
                {
                    case RuntimePlatform.OSXEditor:
                        platformenumvalue = 0;
                        break;
                    case RuntimePlatform.OSXPlayer:
                        platformenumvalue = 1;
                        break;
                    case RuntimePlatform.WindowsPlayer:
                        platformenumvalue = 2;
                        break;
                    case RuntimePlatform.OSXWebPlayer:
                        platformenumvalue = 3;
                        break;
                    case RuntimePlatform.OSXDashboardPlayer:
                        platformenumvalue = 4;
                        break;
                    case RuntimePlatform.WindowsWebPlayer:
                        platformenumvalue = 5;
                        break;
                    case RuntimePlatform.WindowsEditor:
                        platformenumvalue = 6;
                        break;
                    case RuntimePlatform.IPhonePlayer:
                        platformenumvalue = 7;
                        break;
                    case RuntimePlatform.XBOX360:
                        platformenumvalue = 8;
                        break;
                    case RuntimePlatform.PS3:
                        platformenumvalue = 9;
                        break;
                    case RuntimePlatform.Android:
                        platformenumvalue = 10;
                        break;
                    case RuntimePlatform.LinuxPlayer:
                        platformenumvalue = 11;
                        break;
                    case RuntimePlatform.WP8Player:
                        platformenumvalue = 16;
                        break;
                    case RuntimePlatform.TizenPlayer:
                        platformenumvalue = 17;
                        break;
                    case RuntimePlatform.PSP2:
                        platformenumvalue = 18;
                        break;
                    case RuntimePlatform.PS4:
                        platformenumvalue = 19;
                        break;
                    case RuntimePlatform.XboxOne:
                        platformenumvalue = 20;
                        break;
                    case RuntimePlatform.SamsungTVPlayer:
                        platformenumvalue = 21;
                        break;
                }
                if (platformenumvalue != -1)
                    QuestsController.SaveClientDataOnServer(InitialPlatform, platformenumvalue);
            }

            // If the client language has no entry in GamePortalByLang, UNKNOWN is saved. Because
            // the key then exists, later logins read UNKNOWN back instead of asking config again.
            GamePortal playerPortal = GamePortal.UNKNOWN;
            if (!QuestsController.ClientDataOnServerExists(InitialGamePortal))
            {
                if (ConfigMaster.Instance.GamePortalByLang.ContainsKey(AppGlobalVariables.ClientLanguage))
                    playerPortal = ConfigMaster.Instance.GamePortalByLang[AppGlobalVariables.ClientLanguage];
                QuestsController.SaveClientDataOnServer(InitialGamePortal, (int)playerPortal);
            }
            else
            {
                playerPortal = (GamePortal)QuestsController.GetClientDataIntOnServer(InitialGamePortal);
            }
            // The player model and the portal config get the same portal on every login, whichever
            // branch chose it.
            PlayerModel.SetCurrPlayerPortal(playerPortal);
            ConfigGamePortals.SetPortal(playerPortal);


            string tutorialVersion;
            // First time: the version is chosen from config and quests, and its numeric code is
            // stored. A version with no code in TutorialVersionCodes is used for this session but
            // not stored, so it is chosen again on the next login.
            if (!QuestsController.ClientDataOnServerExists(TutorialVersion))
            {
                tutorialVersion = GetTutorialVersion();
                if (ConfigMaster.Instance.TutorialVersionCodes.ContainsKey(tutorialVersion))
                {
                    int tutorialVersionCode = ConfigMaster.Instance.TutorialVersionCodes[tutorialVersion];
                    QuestsController.SaveClientDataOnServer(TutorialVersion, tutorialVersionCode);
                }
            }
            else
            {
                // Reverse lookup of the stored code in TutorialVersionCodes. The first entry with
                // a matching value wins; if none matches, the version stays empty.
                tutorialVersion = string.Empty;
                int tutorialCode = QuestsController.GetClientDataIntOnServer(TutorialVersion);
                foreach (var versionCodePair in ConfigMaster.Instance.TutorialVersionCodes)
                {
                    if (versionCodePair.Value == tutorialCode)
                    {
                        tutorialVersion = versionCodePair.Key;
                        break;
                    }
                }
            }
            TutorialControlsModel.SetTutorialVersion(tutorialVersion);
            TutorialConfig.Instance.InitWithTutorialVersion(tutorialVersion);
        }

        /// <summary>
        /// Starts from the platform config's version and lets claimed tutorial-choice quests
        /// override it. The building check runs last, so it wins: with both quests claimed once,
        /// the result is ReleaseTutorialWebExe. A missing or unclaimed quest leaves the previous
        /// value in place.
        /// </summary>
        private static string GetTutorialVersion()
        {
            string tutorialVersion = ConfigMaster.PlatformDependant.TutorialVersion;

            QuestModel battleTutorialChosenQuest = QuestsModel.Instance.GetQuestByName("T_BATTLE_TUTORIAL_CHOSEN", true);
            if (battleTutorialChosenQuest != null && battleTutorialChosenQuest.ClaimedCount > 0)
            {
                tutorialVersion = "BATTLE_TUTORIAL";
            }
            QuestModel buildingTutorialChosenQuest = QuestsModel.Instance.GetQuestByName("T_BUILDING_TUTORIAL_CHOSEN", true);
            if (buildingTutorialChosenQuest != null && buildingTutorialChosenQuest.ClaimedCount > 0)
            {
                tutorialVersion = "ReleaseTutorialWebExe";
            }
            return tutorialVersion;
        }
        #endregion

        /// <summary>
        /// Public link flow: link, then on success store a LinkedToAuth flag, send a report to
        /// developers and refresh the auth list. The caller receives the refresh's success, not the
        /// link's. A failed link reports false and skips all follow-up steps.
        /// </summary>
        public static void LinkAuth(AuthType linkedAuthType, Action<bool> onResponse)
        {
            LinkAuthPrivate(linkedAuthType, (bool success) => {
                if (!success)
                {
                    if (onResponse != null)
                    {
                        onResponse(false);
                    }
                    return;
                }

                SaveLinkedAuth(linkedAuthType);
                SendMessageToDevelopers(linkedAuthType);

                SendGetAuthMethods((bool authTypesReceived) => {
                    if (onResponse != null)
                    {
                        onResponse(authTypesReceived);
                    }
                });
            });
        }

        private static void SaveLinkedAuth(AuthType linkedAuthType)
        {
            // For Steam the key is LinkedToAuthSTEAM, stored with the value 1.
            string platformKey = "LinkedToAuth" + linkedAuthType.ToString();
            QuestsController.SaveClientDataOnServer(platformKey, 1);
        }

        /// <summary>
        /// Only STEAM has a linking path; any other type logs an error and reports false at once.
        /// </summary>
        private static void LinkAuthPrivate(AuthType linkedAuthType, Action<bool> onResponse)
        {
            switch (linkedAuthType)
            {
                case AuthType.STEAM:
                    LinkSteamAuth(onResponse);
                    break;
                default:
                    Debug.LogError(linkedAuthType.ToString() + "linking not implemented");
                    if (onResponse != null)
                    {
                        onResponse(false);
                    }
                    break;
            }
        }

        /// <summary>
        /// First tries to link Steam to the current account directly. If that fails, it saves the
        /// session id and reconnects. It logs in with the Steam token to the account that owns it,
        /// unlinks Steam there and reconnects again. Then it logs back in with the saved session id
        /// and retries the link up to two more times. Failures after leaving the original session
        /// try to return to it before reporting false; a failed reconnect reports false straight
        /// away.
        /// </summary>
        private static void LinkSteamAuth(Action<bool> onResponse)
        {
            LinkNotPlayedSteamAuth((bool linked) => {
                if (linked)
                {
                    Debug.Log("already linked");
                    if (onResponse != null)
                    {
                        onResponse(true);
                    }
                    return;
                }

                // Without an initialised Steam client no token can be fetched, so the reconnect
                // fallback is not tried.
                if (!SteamController.IsSteamInited())
                {
                    if (onResponse != null)
                    {
                        onResponse(false);
                    }
                    return;
                }

                // Saved before disconnecting because it is the only way back into the original
                // account, through SendLoginViaWeb.
                string sessionId = AppGlobalVariables.ClientId;
                // Disconnecting and clearing the current auth type before Connect makes the new
                // connection start signed in to no account.
                ALNetwork.Disconnect();
                LoginClient.ClearCurrAuthType();
                Assets.Scripts.Client.NetworkClient.Instance.Connect((bool connectedsuccessfully, string connectionError) => {
                    if (!connectedsuccessfully)
                    {
                        Debug.Log("Restoring connection with server failed.");
                        if (onResponse != null)
                        {
                            onResponse(false);
                        }
                        return;
                    }
                    SteamController.GetAuthKeyAfterInitialized((bool steamAuthTokenRenewed) => {
                        if (!steamAuthTokenRenewed)
                        {
                            Debug.Log("Renewing steam auth token failed.");
                            // The new connection is signed in to no account, so the original session is
                            // taken back before the failure is reported.
                            NetworkCommandsProcessor.Instance.SendLoginViaWeb(sessionId, (CommandData restoredData, CommandData restoredRequest) => {
                                if (onResponse != null)
                                {
                                    onResponse(false);
                                }
                            });
                            return;
                        }
                        NetworkCommandsProcessor.Instance.SendLoginViaSteam(AppGlobalVariables.AuthTokenSteam, (CommandData responseData, CommandData requestData) => {
                            bool success = NetworkCommandsProcessor.GetSuccess(responseData);

                            if (!success)
                            {
                                Debug.Log("Login via steam for unlinking existing steam account failed.");
                                // The new connection is signed in to no account, so the original session is
                                // taken back before the failure is reported.
                                NetworkCommandsProcessor.Instance.SendLoginViaWeb(sessionId, (CommandData restoredData, CommandData restoredRequest) => {
                                    if (onResponse != null)
                                    {
                                        onResponse(false);
                                    }
                                });
                                return;
                            }

                            // This unlink runs on the Steam-owned account. Its result is kept and
                            // checked only after the original session has been restored.
                            UnlinkSteamAuth((bool steamUnlinked) => {
                                if (!steamUnlinked)
                                {
                                    Debug.Log("Cant unlink steam auth from existing steam acc.");
                                }

                                // A second reconnect is needed to leave the Steam-owned account
                                // before restoring the original one, unlinked or not.
                                ALNetwork.Disconnect();
                                LoginClient.ClearCurrAuthType();
                                Assets.Scripts.Client.NetworkClient.Instance.Connect((bool connectedsuccessfully2, string connectionError2) => {
                                    if (!connectedsuccessfully2)
                                    {
                                        Debug.Log("Restoring connection2 with server failed.");
                                        if (onResponse != null)
                                        {
                                            onResponse(false);
                                        }
                                        return;
                                    }
                                    NetworkCommandsProcessor.Instance.SendLoginViaWeb(sessionId, (CommandData responseData2, CommandData requestData2) => {
                                        bool success2 = NetworkCommandsProcessor.GetSuccess(responseData2);
                                        if (!success2)
                                        {
                                            Debug.Log("Login via session id back failed.");
                                            if (onResponse != null)
                                            {
                                                onResponse(false);
                                            }
                                            return;
                                        }
                                        // Back in the original account. Without a successful
                                        // unlink, relinking is not attempted and false is
                                        // reported.
                                        if (!steamUnlinked)
                                        {
                                            if (onResponse != null)
                                            {
                                                onResponse(false);
                                            }
                                            return;
                                        }
                                        // Up to two more link attempts; the result of the second
                                        // one is reported whatever it is.
                                        LinkNotPlayedSteamAuth((bool linked2) => {
                                            if (linked2)
                                            {
                                                if (onResponse != null)
                                                {
                                                    onResponse(linked2);
                                                }
                                                return;
                                            }
                                            LinkNotPlayedSteamAuth((bool linked3) => {
                                                if (onResponse != null)
                                                {
                                                    onResponse(linked3);
                                                }
                                            });
                                        });
                                    });
                                });
                            });
                        });
                    });
                });
            });
        }

        /// <summary>
        /// Fetches a Steam token, sends an unlink for it, then refreshes the auth list whatever the
        /// outcome. The caller gets the unlink result, not the refresh result. A failed token fetch
        /// reports false without contacting the server.
        /// </summary>
        public static void UnlinkSteamAuth(Action<bool> onResponse)
        {
            SteamController.GetAuthKeyAfterInitialized((bool authTokenSteamReceived) =>
            {
                if (!authTokenSteamReceived)
                {
                    if (onResponse != null)
                    {
                        onResponse(false);
                    }
                    return;
                }

                UnlinkAuth(AuthType.STEAM, (commandData) =>
                {
                    commandData.SetString("token", AppGlobalVariables.AuthTokenSteam);
                },
                (success) =>
                {
                    Debug.Log("UnlinkSteamAuth success = " + success);
                    SendGetAuthMethods((authTypesReceived) => {
                        if (onResponse != null)
                        {
                            onResponse(success);
                        }
                    });
                });
            });
        }

        /// <summary>
        /// Public entry to the direct Steam link for the current account, without the reconnect
        /// fallback.
        /// </summary>
        public static void DebugLinkNotPlayedSteamAuth(string steamId, Action<bool> onResponse)
        {
            LinkNotPlayedSteamAuth(onResponse);
        }

        /// <summary>
        /// Links the current Steam token to the current account with no reconnects; true means the
        /// server accepted the link.
        /// </summary>
        static void LinkNotPlayedSteamAuth(Action<bool> onResponse)
        {
            SteamController.GetAuthKeyAfterInitialized((bool success) =>
            {
                if (!success)
                {
                    Debug.Log("cant get steam key for linking accounts");
                    if (onResponse != null)
                    {
                        onResponse(false);
                    }
                    return;
                }
                LinkAuth(AuthType.STEAM, (commandData) =>
                {
                    commandData.SetString("token", AppGlobalVariables.AuthTokenSteam);
                },
                (steamLinkedSuccessfully) =>
                {
                    Debug.Log("LinkSteamAuth success = " + steamLinkedSuccessfully);
                    if (onResponse != null)
                    {
                        onResponse(steamLinkedSuccessfully);
                    }
                });
            });
        }

        /// <summary>
        /// onResponse receives the unlink result and may be null.
        /// </summary>
        public static void UnlinkLoginPassAuth(string login, string pass, Action<bool> onResponse)
        {
            // Login and password go into the unlink command, and name mirrors login as it does in
            // SendSetLogin.
            UnlinkAuth(AuthType.LOGIN, (commandData) =>
            {
                commandData.SetString("password", pass);
                commandData.SetString("login", login);
                commandData.SetString("name", login);
            },
            (success) =>
            {
                Debug.Log("UnlinkSteamAuth success = " + success);
                if (onResponse != null)
                {
                    onResponse(success);
                }
            });
        }

        /// <summary>
        /// onResponse receives the link result and may be null.
        /// </summary>
        public static void LinkLoginPassAuth(string login, string pass, Action<bool> onResponse)
        {
            // Same fields as UnlinkLoginPassAuth, sent as a typed LinkAuthentication command. The
            // model is not updated here.
            LinkAuth(AuthType.LOGIN, (commandData) =>
            {
                commandData.SetString("password", pass);
                commandData.SetString("login", login);
                commandData.SetString("name", login);
            },
            (success) =>
            {
                Debug.Log("LinkSteamAuth success = " + success);
                if (onResponse != null)
                {
                    onResponse(success);
                }
            });
        }

        /// <summary>
        /// Builds an UnlinkAuthentication command: the type as its int value, caller-specific
        /// fields through onSetAuthFields, then client version, platform name and a fixed duration.
        /// onSetAuthFields is invoked without a null check, so it must be non-null; only onResponse
        /// may be null.
        /// </summary>
        private static void UnlinkAuth(AuthType type, Action<CommandData> onSetAuthFields, Action<bool> onResponse)
        {
            var commandData = new CommandData(ServerCommand.UnlinkAuthentication);
            commandData.SetInt("type", (int)type);
            onSetAuthFields(commandData);
            commandData.SetInt("version", UpdaterLogic.StringVersionToObsoleteInt(AppGlobalVariables.VersionNumber));
            commandData.SetString("platform", Application.platform.ToString());
            commandData.SetInt("duration", 3600000);
            NetworkCommandsProcessor.SendToServer(commandData, delegate(CommandData responseData, CommandData requestData)
            {
                var success = NetworkCommandsProcessor.GetSuccess(responseData);
                if (onResponse != null)
                {
                    onResponse(success);
                }
            });
        }

        /// <summary>
        /// Same layout as UnlinkAuth, but under LinkAuthentication. The Steam and login-password
        /// links use this three-argument overload.
        /// </summary>
        private static void LinkAuth(AuthType type, Action<CommandData> onSetAuthFields, Action<bool> onResponse)
        {
            var commandData = new CommandData(ServerCommand.LinkAuthentication);
            commandData.SetInt("type", (int)type);
            onSetAuthFields(commandData);
            commandData.SetInt("version", UpdaterLogic.StringVersionToObsoleteInt(AppGlobalVariables.VersionNumber));
            commandData.SetString("platform", Application.platform.ToString());
            commandData.SetInt("duration", 3600000);
            NetworkCommandsProcessor.SendToServer(commandData, delegate(CommandData responseData, CommandData requestData)
            {
                var success = NetworkCommandsProcessor.GetSuccess(responseData);
                if (onResponse != null)
                {
                    onResponse(success);
                }
            });
        }

        /// <summary>
        /// Reports the link to developers under a tag such as AUTH_LINKED_STEAM, with the error
        /// popup's standard metadata.
        /// </summary>
        private static void SendMessageToDevelopers(AuthType linkedAuthType)
        {
            string metadata = ServerErrorMessagePopup.GetMetadataForMessageToDevelopers();

            ProblemLoggerController.SendToDevelopers("AUTH_LINKED_" + linkedAuthType.ToString(), metadata, null);
        }
    }
}
