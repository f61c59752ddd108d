using System;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.AstroLords.Net;
using Astrolords.Datatypes;

/// <summary>
/// Signs the connection in to the game server by one sign-in method. ALNetwork starts it once the
/// TCP connection is up; the subclass gets what its method needs (a token, a login and
/// password...) and calls SendLogin, which sends the login command with what AddLoginCommandData
/// writes into it. The answer comes to OnLoginResponse, which reports to the callback given to
/// StartAuthenticate. After a dropped connection is restored, RestoreAuthSession signs in again
/// with the session the server gave at the first sign-in.
/// </summary>
public abstract class AuthTypeManager
{
    /// <summary>
    /// The callback of the current sign-in: called once, with success and the server's error.
    /// </summary>
    protected Action<bool, string> _onResponse;

    public abstract AuthType Type { get; }

    /// <summary>
    /// True from RestoreAuthSession until the next StartAuthenticate, so that a subclass still
    /// sees it when it handles the answer.
    /// </summary>
    public bool IsRestoringAuthSession { get; private set; }

    /// <summary>
    /// Set when a registration made a new account.
    /// </summary>
    public bool HasLoginCreatedAccount { get; protected set; }

    /// <summary>
    /// Whether a refused login leaves the sign-in open for another try (the player types the
    /// password again): the refusal is answered and the callback kept for the next try's answer.
    /// </summary>
    protected virtual bool MultipleTriesForSendingLoginCommand
    {
        get { return false; }
    }

    /// <summary>
    /// Returns false, after reporting the failure, when there is no connection to sign in on.
    /// </summary>
    public virtual bool StartAuthenticate(Action<bool, string> onResponse)
    {
        IsRestoringAuthSession = false;
        _onResponse = onResponse;

        if (!ALNetwork.IsTCPConnected)
        {
            Respond(false, "NOT_CONNECTED");
            return false;
        }
        return true;
    }

    /// <summary>
    /// Signs in with the server's session of this client (AppGlobalVariables.ClientId).
    /// </summary>
    public void RestoreAuthSession(Action<bool, string> onResponse)
    {
        IsRestoringAuthSession = true;
        _onResponse = onResponse;

        var data = NetworkCommandsProcessor.Instance.CreateLoginBasedOnPreviousSessionCommand(AppGlobalVariables.ClientId);
        ALNetwork.Send(data, OnLoginResponse);
    }

    protected void SendLogin()
    {
        var data = new CommandData(ServerCommand.Login);
        data.SetInt("type", (int)Type);
        data.SetInt("version", UpdaterLogic.StringVersionToObsoleteInt(AppGlobalVariables.VersionNumber));
        data.SetString("platform", UnityEngine.Application.platform.ToString());
        data.SetInt("duration", NetworkCommandsProcessor.LoginDuration);
        AddLoginCommandData(data);
        ALNetwork.Send(data, OnLoginResponse);
    }

    /// <summary>
    /// Writes the method's own fields into the login command; it may also change the command.
    /// </summary>
    protected abstract void AddLoginCommandData(CommandData data);

    protected virtual void OnLoginResponse(CommandData responseData, CommandData requestData)
    {
        bool success = responseData.GetBool("success", false);
        string error = responseData.GetString("error", string.Empty);

        if (success)
        {
            Respond(true, string.Empty);
        }
        else if (IsRestoringAuthSession || !MultipleTriesForSendingLoginCommand)
        {
            Respond(false, error);
        }
        else if (_onResponse != null)
        {
            _onResponse(false, error);
        }
    }

    void Respond(bool success, string error)
    {
        var onResponse = _onResponse;
        _onResponse = null;
        if (onResponse != null)
            onResponse(success, error);
    }
}
