/*
 * Checks the game's settings. It covers graphics quality kept by SettingsController across starts,
 * the settings window opened from the hangar's currency bar, its privacy button, and the base's
 * mute button. The window tests run their body as a callback of SignedInServer.Windows; the named
 * changeData argument gets a folder under which a test can write config files. Static settings a
 * test changes, such as battle messages and mute, are saved first and restored in finally, because
 * tests in the PlayerLoop collection share them. Private UI parts are read by field name through
 * Frames.Part.
 */
using UnityEngine;
using Xunit;

namespace AstroLords.Tests
{
    [Collection("PlayerLoop")]
    public class SettingsTests
    {
        [Fact]
        public void ChosenGraphicsQualityIsKeptForTheDeviceAndRestoredOnTheLoginScene()
        {
            int changes = 0;
            // Counts OnQualityLevelChanged raises: going from level 2 to 3 must raise it exactly
            // once.
            System.Action changed = () => changes++;
            SettingsController.OnQualityLevelChanged += changed;
            try
            {
                QualitySettings.SetQualityLevel(2);
                // SetQuality is expected to return false while still applying level 3 to
                // QualitySettings.
                Assert.False(SettingsController.SetQuality(3));
                Assert.Equal(3, QualitySettings.GetQualityLevel());
                Assert.Equal(1, changes);

                // Next start: the engine comes up at another level; the login scene brings back the kept one.
                QualitySettings.SetQualityLevel(1);
                Assert.False(SettingsController.OnLoginSceneLoaded());
                Assert.Equal(3, QualitySettings.GetQualityLevel());
                // The kept level is still 3 under SettingsEnum.SelectedQualityLevel after being
                // restored.
                Assert.Equal(3, SettingsController.GetSettingInt(SettingsController.SettingsEnum.SelectedQualityLevel));
            }
            finally
            {
                // The event is static, so the counter is unhooked to keep it out of later tests.
                SettingsController.OnQualityLevelChanged -= changed;
            }
        }
    
        [Fact]
        public void TheCurrencyBarsSettingsButtonOpensTheSettingsWindowWhichShowsTheSavedSettingsAndAppliesAChangedOne()
        {
            // Saved so that finally can put back whatever value the window test changes.
            bool battleMessages = GraphicsSettingBehaviour.BattleMessagesOn;
            SignedInServer.Windows(data =>
            {
                try
                {
                    // The quality levels' names and the player's portal, as the sign-in reads them (BaseModel.cs:809, :890), and the engine at
                    // quality 1, which the window's list shows first (GraphicsSettingBehaviour.cs:155); the hangar's currency bar's settings
                    // button opens the window (CurrenciesView.cs:63).
                    GraphicsSettingBehaviour.OnLogin();
                    AstroLords.AccountSettings.AccountSettingsController.OnLogin();
                    GraphicsSettingBehaviour.BattleMessagesOn = false;
                    QualitySettings.SetQualityLevel(1);
                    bool loaded = false;
                    Scene.LoadScene("hangar", false, false, () => loaded = true);
                    Frames.RunUntil(() => loaded);
                    ((UIEventListener)Frames.Part(Object.FindObjectOfType<CurrenciesView>(), "_settingsButton")).gameObject.SendMessage("OnClick");
                    Assert.Equal("Base/SettingsPopup", PopUpController.Instance.getLastActivePopUp().name);
                    var window = Object.FindObjectOfType<GraphicsSettingBehaviour>();
                    var checkbox = (UICheckbox)Frames.Part(window, "_battleMessages");
                    // Battle messages were switched off before opening, so an unchecked box shows
                    // the window read the saved value.
                    Assert.False(checkbox.isChecked);

                    // With 'Good' picked in its quality list, the quality applied is Good, kept for the next start (SettingsController.cs:94-95).
                    var qualities = (PopupListWithIcons)Frames.Part(window, "_qualityList");
                    // Clicks the entry at index 2 of the list's private _itemsInPopup, which the
                    // asserts below expect to apply as quality level 2.
                    qualities.OnItemClicked(((System.Collections.Generic.List<PopupListWithIconsItem>)Frames.Part(qualities, "_itemsInPopup"))[2].gameObject);
                    checkbox.isChecked = true;
                    // Apply takes both the list choice and the checkbox, so both changes are
                    // checked after it.
                    window.OnApplyClick();
                    Assert.True(GraphicsSettingBehaviour.BattleMessagesOn);
                    Assert.Equal(2, QualitySettings.GetQualityLevel());
                    Assert.Equal(2, SettingsController.GetSettingInt(SettingsController.SettingsEnum.SelectedQualityLevel));
                }
                finally
                {
                    GraphicsSettingBehaviour.BattleMessagesOn = battleMessages;
                }
            });
        }

        [Fact]
        public void TheSettingsWindowOpenedAgainOpensThePrivacyPageOncePerClick()
        {
            SignedInServer.Windows(data =>
            {
                // The window opened from the hangar's currency bar, closed, and opened again (the popup is kept and enabled anew,
                // GraphicsSettingBehaviour.OnEnable); its privacy button, shown for the portal's privacy page, clicked once.
                GraphicsSettingBehaviour.OnLogin();
                AstroLords.AccountSettings.AccountSettingsController.OnLogin();
                bool loaded = false;
                Scene.LoadScene("hangar", false, false, () => loaded = true);
                Frames.RunUntil(() => loaded);
                // Kept in a variable so the same listener is clicked for both openings.
                var settingsButton = (UIEventListener)Frames.Part(Object.FindObjectOfType<CurrenciesView>(), "_settingsButton");
                settingsButton.gameObject.SendMessage("OnClick");
                PopUpController.Instance.closePopup();
                settingsButton.gameObject.SendMessage("OnClick");
                Assert.Equal("Base/SettingsPopup", PopUpController.Instance.getLastActivePopUp().name);
                var privacy = (UIEventListener)Frames.Part(Object.FindObjectOfType<GraphicsSettingBehaviour>(), "_privacyButton");
                // Console output is captured only around the click and restored in finally, so
                // later output does not keep going into the StringWriter.
                var log = new System.IO.StringWriter();
                System.IO.TextWriter output = System.Console.Out;
                System.Console.SetOut(log);
                try
                {
                    privacy.gameObject.SendMessage("OnClick");
                }
                finally
                {
                    System.Console.SetOut(output);
                }
                string opened = "OpenURL called for https://privacy.example/";
                // Exactly one matching line is required, so a handler attached once per opening
                // would show up as two lines. TrimEnd drops a '\r' that splitting on '\n' leaves
                // behind.
                Assert.Single(log.ToString().Split('\n'), line => line.TrimEnd() == opened);
            },
            // The player's portal with a privacy page.
            changeData: data => System.IO.File.WriteAllText(System.IO.Path.Combine(data, "config", "ui", "EN", "configGamePortals.json"),
                "{\"GamePortals\": {\"TEST\": {\"PrivacyPolicyURL\": \"https://privacy.example/\"}}}"));
        }

        [Fact]
        public void OnTheBaseTheMuteButtonMutesAndUnmutes()
        {
            // Saved so the flag can be restored after the two clicks.
            bool mute = GraphicsSettingBehaviour.Mute;
            SignedInServer.Windows(data =>
            {
                try
                {
                    // The base's mute button, the sound at its saved volume (SoundController.LoadSoundVolume), clicked twice.
                    SignedInServer.LoadBase();
                    var button = Object.FindObjectOfType<MuteButton>();
                    // First click expects both volumes at 0 and Mute on; the second expects them
                    // back at 0.3, the saved volume, with Mute off.
                    foreach (float volume in new[] { 0f, 0.3f })
                    {
                        PlayerLoop.RunFrame();
                        button.SendMessage("OnClick");
                        Assert.Equal(volume, SoundModel.Instance.MusicVolume);
                        Assert.Equal(volume, SoundModel.Instance.SoundVolume);
                        Assert.Equal(volume == 0, GraphicsSettingBehaviour.Mute);
                    }
                }
                finally
                {
                    GraphicsSettingBehaviour.Mute = mute;
                }
            });
        }
    }
}
