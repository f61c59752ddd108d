using System;
using System.Text;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.AstroLords.Net;
using Astrolords.Datatypes;
using UnityEngine;

/// <summary>
/// What the client shows and reports when the server answers a command with an error. Ordinary
/// errors are shown by the command's own callers; an error that means the player's data on the
/// server is out of order (SelfRepairingController says which) opens the self-repair window
/// instead, and then no plain alert is shown for it.
/// </summary>
public static class ServerErrorMessagePopup
{
    public static void ShowServerErrorIfNeeded(CommandData responseData, CommandData requestData)
    {
        string error = NetworkCommandsProcessor.GetError(responseData);
        if (error == AppGlobalConstants.ErrorCodes.None)
            return;

        if (SelfRepairingController.SelfRepairingShouldBeShown(responseData.GetServerCommand(), error))
            SelfRepairView.Show(responseData, requestData);
    }

    /// <summary>
    /// Whether an alert may be shown for this error of this command.
    /// </summary>
    public static bool ServerExceptionIsAllowed(ServerCommand command, string error)
    {
        return !SelfRepairingController.SelfRepairingShouldBeShown(command, error);
    }

    /// <summary>
    /// The failed request (its password hidden) and the answer, with the metadata.
    /// </summary>
    public static string GetMessageToDevelopers(CommandData responseData, CommandData requestData)
    {
        var sb = new StringBuilder();
        if (requestData != null)
        {
            NetworkCommands.HidePassword(requestData);
            sb.Append("Request = ").Append(requestData.ToJson()).Append('\n');
        }
        if (responseData != null)
            sb.Append("Response = ").Append(responseData.ToJson()).Append('\n');
        sb.Append(GetMetadataForMessageToDevelopers());
        return sb.ToString();
    }

    /// <summary>
    /// Who and where: the login, the client's version and platform, the scene, the server and the
    /// time.
    /// </summary>
    public static string GetMetadataForMessageToDevelopers()
    {
        return string.Format("login = {0}, version = {1}, platform = {2}, scene = {3}, server = {4}:{5}, time (UTC) = {6:yyyy-MM-dd HH:mm:ss}",
            AppGlobalVariables.CurrentLogin, AppGlobalVariables.VersionNumber, Application.platform,
            Scene.CurrentSceneName, ALNetwork.IP, AppGlobalVariables.Port, DateTime.UtcNow);
    }
}
