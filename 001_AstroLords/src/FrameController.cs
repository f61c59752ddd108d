/*
 * Provides a lazily created single instance that asks the hosting web page, through
 * Application.ExternalCall, to open payment, withdrawal or arbitrary URL frames. Each call passes
 * the current player's name, the platform and the stored user email, or a title and a URL.
 */
using UnityEngine;
using AstroLords.Player;
using Assets.Scripts.AstroLords.Config;

public class FrameController
{
    static FrameController instance;

    private FrameController()
    {
    }

    public static FrameController Instance
    {
        get
        {
            if (instance == null)
                instance = new FrameController();
            return instance;
        }
    }

    public void OpenPaymentsFrame()
    {
        // ExternalCall invokes the named JavaScript function in the page that hosts the player,
        // with these values as its arguments.
        Application.ExternalCall("showPaymentService", PlayerModel.CurrPlayer.Name,Application.platform.ToString(), AppGlobalVariables.CurrentUserEmail);
    }

    public static void OpenWithdrawTritiumFrame()
    {
        Debug.Log("OpenWithdrawTritiumFrame called");
        Application.ExternalCall("showWithdrawService", PlayerModel.CurrPlayer.Name, Application.platform.ToString(), AppGlobalVariables.CurrentUserEmail);
    }

    private bool CheckConnection()
    {
        var result = false;
        if (Network.player.ipAddress.ToString() != "127.0.0.1" && Network.player.ipAddress.ToString() != "0.0.0.0")
            result = true;
        return result;
    }

    public void ShowUrlInFrame(string title, string url)
    {
        Application.ExternalCall("showUrlInFrame", title, url);
    }
}
