/*
 * Parses a JSON response string into a web login model, records a non-zero user id with analytics,
 * and raises OnWebLoginReceived with the model's client id.
 */
using Assets.Scripts.ApplicationEntryPoint;
using Astrolords.Datatypes;
using Assets.Scripts.Utilities;
using Zalderex.GameServices;
using System;
using UnityEngine;

public class WebLoginReceiver : MonoBehaviour
{
    public WebLoginReceiver()
    {
    }

    public event Action<string> OnWebLoginReceived;

    public void GetClientIdForGameResponce(string data)
    {
        var respDataCmd = CommandDataConverter.FromJsonStringToCommandData(data, "parsing response from web site");

        var webLoginModel = new WebLoginModel(respDataCmd);
        if (webLoginModel.UserId != 0)
        {
            GoogleAnalytics.Instance.SetUserId(webLoginModel.UserId);
        }

        // The event is raised even when UserId is zero; only the analytics call depends on it.
        if(OnWebLoginReceived != null)
        {
            OnWebLoginReceived(webLoginModel.ClientId);
        }
    }
}
