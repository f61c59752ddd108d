using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.AstroLords.Net;
using Astrolords.Datatypes;
using EnginePlayer;
using UnityEngine;
using Xunit;

namespace AstroLords.Tests
{
    /// <summary>
    /// The start program's own start, with its settings file pointed at the game server stand-in
    /// on 127.0.0.1: the client signs in by itself with the login and password saved from them.
    /// </summary>
    [Collection("PlayerLoop")]
    public class FullRunTests
    {
        [Fact]
        public void SignInFromTheStartLoadsTheBaseWithThePlayersBaseFromTheServer()
        {
            using (new Run("pilot-password"))
            {
                Frames.RunUntil(() => Application.loadedLevelName == "base", 30);

                // On login BuildingsPoolManager keeps the current player's main base as the client read
                // it: base type, building count, then each building's type and upgrade index.
                var saved = new BinaryReader(new MemoryStream(Convert.FromBase64String(PlayerPrefs.GetString("CachedMainBase"))));
                Assert.Equal(1, saved.ReadInt32());
                Assert.Equal(2, saved.ReadInt32());
                Assert.Equal(513, saved.ReadInt32());

                // The configs carry no signature: the client's own check signs a plain player out.
                Frames.RunUntil(() => Application.loadedLevelName == "login" && PopUpController.Instance.getLastActivePopUp() != null, 30);
                Assert.Equal("General/ConfigsViolatedPopup", PopUpController.Instance.getLastActivePopUp().name);
            }
        }

        [Fact]
        public void AutoLoginWithAWrongSavedPasswordShowsTheFormWhoseSignInReachesTheBase()
        {
            using (new Run("not-the-password"))
            {
                bool? accepted = null;
                Action<CommandData> onLogin = data => accepted = data.GetBool("success");
                NetworkCommandsProcessor.Instance.OnLogin += onLogin;
                Frames.RunUntil(() => accepted != null, 30);
                NetworkCommandsProcessor.Instance.OnLogin -= onLogin;
                Assert.False(accepted.Value);

                var view = LoginClient.Instance.View;
                Frames.RunUntil(() => view._loginContent.activeSelf && !view._loadingContent.activeSelf);

                // From the form a refusal shows as an alert, the login texts' "AUTH_ERROR", and the
                // form stays for another try.
                SignInFromTheForm(view, "not-the-password");
                Frames.RunUntil(() => AlertsManager.GetTopAlert() == "Wrong login or password.", 30);
                Assert.True(view._loginContent.activeSelf);

                SignInFromTheForm(view, "pilot-password");
                Frames.RunUntil(() => Application.loadedLevelName == "base", 30);
            }
        }

        [Fact]
        public void FacebookSignInFailsBackToTheFormWhoseSignInReachesTheBase()
        {
            using (new Run("pilot-password", false))
            {
                Frames.RunUntil(() => LoginClient.Instance != null && LoginController.IsReadyToAuthenticate, 30);
                var view = LoginClient.Instance.View;
                // No social network session opens here: each try fails a frame later and is made
                // again, while the form stays.
                view._loginViaFacebook.gameObject.SendMessage("OnClick");
                Frames.RunUntil(() => ALNetwork.IsTCPConnected);
                for (int i = 0; i < 10; i++)
                    PlayerLoop.RunFrame();
                Assert.Equal(AuthType.FACEBOOK, ALNetwork.AuthType);
                Assert.True(view._loginContent.activeSelf);

                SignInFromTheForm(view, "pilot-password");
                Frames.RunUntil(() => Application.loadedLevelName == "base", 30);
            }
        }

        static void SignInFromTheForm(LoginView view, string password)
        {
            view._loginInput.text = "pilot";
            view._passwordInput.text = password;
            view._playButton.gameObject.SendMessage("OnClick");
        }

        [Fact]
        public void WithTwoLanguagesOfferedAndNoneSavedTheLoginWaitsForThePickAndGoesOnWithIt()
        {
            // The server's data with a second language offered by its master config.
            string data = CopyOfTheServersData();
            string master = Path.Combine(data, "config/master/configMaster.json");
            File.WriteAllText(master, File.ReadAllText(master).Replace("{\"EN\": \"TEST\"}", "{\"EN\": \"TEST\", \"RU\": \"TEST\"}"));
            try
            {
                using (new Run("pilot-password", dataFolder: data))
                {
                    PlayerPrefs.DeleteKey("ClientLang");
                    // The choice shows the buttons of the languages offered only.
                    GameObject en = null;
                    Frames.RunUntil(() => (en = GameObject.Find("LoginLanguageSelectionView/EN")) != null && GameObject.Find("LoginLanguageSelectionView/DE") == null);
                    Assert.NotNull(GameObject.Find("LoginLanguageSelectionView/RU"));
                    for (int i = 0; i < 30; i++)
                        PlayerLoop.RunFrame();
                    Assert.False(ALNetwork.IsAuthenticated);

                    // The player clicks a language: the login goes on in it to the base.
                    UnityEngine.Object.FindObjectOfType<LoginLanguageSelectionView>().OnLangSelected(en);
                    Frames.RunUntil(() => Application.loadedLevelName == "base", 30);
                    Assert.Equal("EN", PlayerPrefs.GetString("ClientLang"));
                }
            }
            finally
            {
                Directory.Delete(data, true);
            }
        }

        [Fact]
        public void ANewPlayerRegistersFromTheFormAndReachesTheBase()
        {
            // A registration is written to the server's players.json: the run's server has a copy of its data.
            string data = CopyOfTheServersData();
            try
            {
                using (new Run("pilot-password", false, data))
                {
                    // The master config's registration button shows the form's register button (LoginClient.cs:248); the registration's
                    // login, password, e-mail and nick are sent as a sign-in that makes the account (LoginClient.cs:561-577,
                    // LoginPassAuthManager.cs:166-170), and the new player's data comes and its base is loaded.
                    Frames.RunUntil(() => LoginClient.Instance != null && LoginController.IsReadyToAuthenticate, 30);
                    var view = LoginClient.Instance.View;
                    Assert.True(view._registerButtonParent.activeSelf);
                    view._registrationLoginInput.text = "newcomer";
                    view._registrationPasswordInput.text = "newcomer-password";
                    view._registrationEmailInput.text = "newcomer@127.0.0.1";
                    view._registrationNicknameInput.text = "Newcomer";
                    string name = null;
                    Action<CommandData> onServerReady = answer => name = answer.GetCommandData("personalData").GetString("name");
                    NetworkCommandsProcessor.Instance.OnServerReady += onServerReady;
                    view._registerButton.gameObject.SendMessage("OnClick");
                    Frames.RunUntil(() => Application.loadedLevelName == "base", 30);
                    NetworkCommandsProcessor.Instance.OnServerReady -= onServerReady;
                    Assert.Equal("Newcomer", name);
                }
            }
            finally
            {
                Directory.Delete(data, true);
            }
        }

        /// <summary>A copy of the server's data folder, for a run that changes it; the caller deletes it.</summary>
        static string CopyOfTheServersData()
        {
            string data = Path.Combine(Path.GetTempPath(), "astrolords-" + Guid.NewGuid().ToString("N"));
            foreach (string file in Directory.GetFiles(GameServer.Server.DefaultDataFolder, "*", SearchOption.AllDirectories))
            {
                string copy = Path.Combine(data, file.Substring(GameServer.Server.DefaultDataFolder.Length).TrimStart(Path.DirectorySeparatorChar));
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy, true);
            }
            return data;
        }

        /// <summary>
        /// The server on free ports and the start program started with player.settings, its
        /// ConfigServer and Password replaced (and AutoLogin off when asked); the run's saved settings
        /// are put back afterwards.
        /// </summary>
        sealed class Run : IDisposable
        {
            readonly GameServer.Server _server;
            readonly byte[] _savedPrefs;
            readonly string _configServer = AppGlobalVariables.ConfigServer;
            // The network's static events, to which the client's start adds its handlers.
            readonly FieldInfo[] _events = typeof(ALNetwork).GetFields(BindingFlags.NonPublic | BindingFlags.Static)
                .Where(f => typeof(Delegate).IsAssignableFrom(f.FieldType)).ToArray();
            readonly object[] _handlers;

            public Run(string password, bool autoLogin = true, string dataFolder = null)
            {
                _server = new GameServer.Server(dataFolder ?? GameServer.Server.DefaultDataFolder, 0, 0);
                PlayerLoop.Reset();
                ForgetNetwork();
                _handlers = _events.Select(f => f.GetValue(null)).ToArray();
                _savedPrefs = File.Exists(PlayerPrefs.FilePath) ? File.ReadAllBytes(PlayerPrefs.FilePath) : null;
                _server.Start();
                var settings = PlayerSettings.Read(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, PlayerSettings.FileName));
                settings.Set("ConfigServer=" + _server.ConfigServerUrl);
                settings.Set("Password=" + password);
                // As in a fresh program, where no login has been made and no master config read yet: this one is automatic, with
                // the login and password read anew from what the settings saved, or waits for a
                // sign-in method to be chosen.
                if (autoLogin)
                    LoginController.MakeNextLoginAutoLogin();
                else
                {
                    settings.Set("AutoLogin=false");
                    AppGlobalVariables.authType = AuthType.UNKNOWN;
                }
                typeof(LoginClient).GetField("_wasLoaded", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
                ConfigMaster.Reset();
                Program.Start(settings);
            }

            // A fresh program has no network yet: the client makes it from the master config it reads
            // (ALNetwork.InitIfNeeded keeps one that an earlier run made).
            static void ForgetNetwork()
            {
                var instance = typeof(ALNetwork).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static);
                if (instance.GetValue(null) == null) return;
                ALNetwork.Disconnect();
                typeof(ALNetwork).GetMethod("Destroy", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(instance.GetValue(null), null);
                instance.SetValue(null, null);
            }

            public void Dispose()
            {
                Application.Quit();
                PlayerLoop.RunFrame();
                ForgetNetwork();
                for (int i = 0; i < _events.Length; i++)
                    _events[i].SetValue(null, _handlers[i]);
                _server.Dispose();
                AppGlobalVariables.ConfigServer = _configServer;
                AppGlobalVariables.isUseModuleSystem = false;
                if (_savedPrefs != null)
                    File.WriteAllBytes(PlayerPrefs.FilePath, _savedPrefs);
                else
                    File.Delete(PlayerPrefs.FilePath);
                PlayerLoop.Reset();
            }
        }
    }
}
