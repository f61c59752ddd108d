/*
 * Parses master config JSON the way the client receives it and checks what ConfigMaster and
 * LoginController take from it. That covers the server list and port, the portal per language, the
 * sign-in types offered, and the error text for a refusal or a missing version section. Parse
 * picks the section named after the client version, so every test keys its JSON by "test".
 */
using System.Collections.Generic;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.Utilities;
using Xunit;

namespace AstroLords.Tests
{
    // The master config reads and writes the engine's PlayerPrefs, which a player-loop reset forgets.
    [Collection("PlayerLoop")]
    public class LoginAreaTests
    {
        // The master config as NetworkClient parses it: one section per client version.
        static ConfigMaster Parse(string json)
        {
            // The version must be set before ConfigMaster is built, because that value names the
            // section it reads.
            AppGlobalVariables.VersionForMasterConfig = "test";
            return new ConfigMaster(CommandDataConverter.FromJsonStringToCommandData(json, "master config"));
        }

        [Fact]
        public void MasterConfigGivesServersAndPortAndTheSignInTypesOffered()
        {
            ConfigMaster master = Parse("{\"test\":{\"servers\":[\"127.0.0.1\",\"localhost\"],\"port\":9339," +
                "\"SocialVKLoginEnabled\":false,\"SocialTwitterLoginEnabled\":false,\"GamePortals\":{\"en\":\"TEST\"}}}");

            Assert.Equal(string.Empty, master.Error);
            Assert.Equal(new[] { "127.0.0.1", "localhost" }, master.GetServerIPS());
            // Port and PlatformDependant are static and hold whatever the last parsed config set.
            Assert.Equal(9339, ConfigMaster.Port);
            Assert.Equal(GamePortal.TEST, master.GamePortalByLang["en"]);
            // With the VK and Twitter switches off, only these four types remain, and in this
            // order.
            Assert.Equal(new List<AuthType> { AuthType.LOGIN, AuthType.FACEBOOK, AuthType.GOOGLE, AuthType.DEVICE },
                LoginController.GetAvailableAuthTypes());
        }

        [Fact]
        public void MasterConfigErrorAnswerOrMissingVersionIsReportedAsError()
        {
            Assert.Equal("maintenance", Parse("{\"success\":false,\"error\":\"maintenance\"}").Error);
            // An answer with success false yields its own error text, and a body without a "test"
            // section yields the fixed error code.
            Assert.Equal(AppGlobalConstants.ErrorCodes.NoMasterConfigVersion, Parse("{\"other\":{}}").Error);
        }

        [Fact]
        public void MasterConfigWithASuccessFlagOrWithPlatformSettingsForOtherPlatformsOnlyIsParsed()
        {
            ConfigMaster master = Parse("{\"success\":true,\"test\":{\"port\":7443,\"GamePortals\":{\"en\":\"TEST\"}}}");
            Assert.Equal(string.Empty, master.Error);
            Assert.Equal(7443, ConfigMaster.Port);

            // A player of this platform finds no entry of its own and keeps the plain defaults.
            master = Parse("{\"test\":{\"port\":9339,\"GamePortals\":{\"en\":\"TEST\"}," +
                "\"PlatformDependant\":{\"Android\":{\"TutorialVersion\":\"B\",\"UpdaterURL\":\"http://127.0.0.1/\"}}}}");
            Assert.Equal(string.Empty, master.Error);
            Assert.Equal(9339, ConfigMaster.Port);
            Assert.Equal(string.Empty, ConfigMaster.PlatformDependant.TutorialVersion);
            Assert.Null(ConfigMaster.PlatformDependant.UpdaterURL);
        }
    }
}
