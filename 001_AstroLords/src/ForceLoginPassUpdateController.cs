/*
 * When the master config forces it, asks the server for the player's auth methods and then either
 * makes the player set a login and password or pushes them to update. A player with a login gets
 * the update-link popup if a link is configured, else the app quits at once; a player without one
 * gets the login popup. QuitAndScheduleUpdate records the forced versions, opens the link and
 * quits.
 */
using AstroLords.AccountSettings;
using Assets.Scripts.AstroLords.Net;
using Assets.Scripts.AstroLords.Config;
using UnityEngine;

public static class ForceLoginPassUpdateController
{
    public static void ShowIfNeeded()
    {
        if (!ConfigMaster.ForceSetLoginPass)
            return;

        // We receive information about auth methods from server
        AccountSettingsController.SendGetAuthMethods(
            success =>
            {
                // The success flag is not checked; the branch uses whatever the auth methods model
                // holds.
                if (AuthMethodsModel.CurrPlayerInstance.AuthorizationMethodExists(AuthType.LOGIN))
                {
                    if(!string.IsNullOrEmpty(ConfigMaster.ForceUpdateLink))
                        GameController.Instance.WaitForPopupsInitedAndCall(() => PopUpController.Instance.showPopUp("Profile/ForceLinkUpdatePopup"));
                    else
                        QuitAndScheduleUpdate();
                }
                else
                {
                    GameController.Instance.WaitForPopupsInitedAndCall(() => PopUpController.Instance.showPopUp("Profile/ForceLoginPassUpdatePopup"));
                }
            });
    }

    public static void QuitAndScheduleUpdate()
    {
        if (!string.IsNullOrEmpty(ConfigMaster.ForceVersion))
            VersionController.SetForceVersionChange(AppGlobalVariables.VersionNumber, ConfigMaster.ForceVersion);
        if (!string.IsNullOrEmpty(ConfigMaster.ForceMasterConfigVersion))
            VersionController.SetForceMasterConfigVersionChange(AppGlobalVariables.VersionForMasterConfig,
                ConfigMaster.ForceMasterConfigVersion);

        if (!string.IsNullOrEmpty(ConfigMaster.ForceUpdateLink))
            URLTools.OpenURL(ConfigMaster.ForceUpdateLink);

        PopUpController.Instance.closePopup();
        Application.Quit();
    }
}
