/*
 * Calls the VK API from a standalone build. Login opens a browser authorization page, then polls a
 * portal endpoint until it returns a token, which is cached with a locally computed expiry.
 * ExecuteAPICall always goes through Login first, reusing the cached token while Authed holds. It
 * then runs the request in a coroutine and parses the JSON into CommandData. The storage and group
 * helpers build parameters for specific API methods and reduce the result to a flag or a string.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using System;
using System.Text;

using Astrolords.Datatypes;
using Assets.Scripts.Utilities;
using Assets.Scripts.AstroLords.Config;

public static class StandaloneVKController
{
    /// <summary>
    /// Upper limit on polling requests while waiting for the token; each iteration waits for one
    /// full request to finish.
    /// </summary>
    const int MaxWaitTokenCount = 6000;
    const string UsedAPIVersion = "5.62";
    /// <summary>
    /// Placeholders, in order: API method name, encoded query string, access token, API version.
    /// </summary>
    const string apiCallURL = @"https://api.vk.com/method/{0}?{1}&access_token={2}&v={3}";

    static string _token = string.Empty;
    static long _tokenExpirationTime;

    public static void Login(Action<bool, string> onResponse)
    {
        MonoBehaviourInstance.Instance.StartCoroutine(Logining(onResponse));
    }

    public static bool Authed
    {
        get
        {
            // A token counts only while it is non-empty and its stored expiry is ahead of the
            // current server tick.
            return !string.IsNullOrEmpty(_token) && _tokenExpirationTime > AppGlobalVariables.ServerTick;
        }
    }

    static IEnumerator Logining(Action<bool, string> onResponse)
    {
        if(Authed)
        {
            if(onResponse != null)
                onResponse(true, _token);

            yield break;
        }

        Debug.Log("Start waiting VK token");
        var uniqueId = Guid.NewGuid().ToString();
        var scope = 270342;
        var url = string.Format("https://game-portal.example/auth/social/vk?cid={0}&scope={1}", uniqueId, scope);
        Application.OpenURL(url);

        var waitTokenUrl = "https://game-portal.example/ajax/clientAuthCheck?cid=" + uniqueId;

        for(int i = 0 ; i < MaxWaitTokenCount ; ++i)
        {
            var www = new WWW(waitTokenUrl);
            yield return www;

            // The first response with no error and a non-empty body is taken as the token payload;
            // empty responses keep the loop polling.
            if( www.error.IsNullOrEmpty() && ! www.text.IsNullOrEmpty())
            {
                var commandData = CommandDataConverter.FromJsonStringToCommandData(www.text, "parsing vk token");

                _token = commandData.GetString("token");
                // The expiry is a fixed 3600 * 1000 = 3,600,000 added to the current server tick;
                // it is not read from the response.
                var expiresIn = 3600;
                _tokenExpirationTime = AppGlobalVariables.ServerTick + expiresIn * 1000;

                Debug.Log("vk token received");

                if(onResponse != null)
                    onResponse(true, _token);

                yield break;
            }
        }

        Debug.Log("vk token not received within a timeout");

        // Reached after all 6000 polls returned errors or empty bodies.
        if(onResponse != null)
            onResponse(false, string.Empty);
    }

    /// <summary>
    /// Builds the query with URL-encoded keys and values; order follows dictionary enumeration.
    /// </summary>
    static string GetAPICallURL(string methodName, Dictionary<string, string> parameters)
    {
        var sb = new StringBuilder();

        if(parameters != null)
        {
            var firstTime = true;

            foreach(var param in parameters)
            {
                if( ! firstTime)
                    sb.Append("&");
                else
                    firstTime = false;

                sb.Append(WWW.EscapeURL(param.Key));
                sb.Append("=");
                // A null value appends nothing, which leaves an empty value such as "key=" in the
                // query.
                sb.Append(param.Value == null ? null : WWW.EscapeURL(param.Value));
            }
        }

        // Uses the cached token at the moment of the call, so this must run after Login has set
        // it.
        return string.Format(apiCallURL, methodName, sb.ToString(), _token, UsedAPIVersion);
    }

    public static void ExecuteAPICall(string methodName, Dictionary<string, string> parameters, Action<bool, CommandData> onResponse)
    {
        Login(
            delegate(bool success, string token)
            {
                if( ! success)
                {
                    if(onResponse != null)
                        onResponse(false, null);
                }
                else
                {
                    // GetAPICallURL reads the cached _token, which Login has just confirmed or
                    // set.
                    MonoBehaviourInstance.Instance.StartCoroutine(ExecutingAPICall(methodName, parameters, onResponse));
                }
            }
        );
    }

    static IEnumerator ExecutingAPICall(string methodName, Dictionary<string, string> parameters, Action<bool, CommandData> onResponse)
    {
        var url = GetAPICallURL(methodName, parameters);

        var www = new WWW(url);
        yield return www;

        if( ! string.IsNullOrEmpty(www.error))
        {
            if(onResponse != null)
            {
                var data = new CommandData();
                data.SetString("www.error", www.error);
                onResponse(false, data);
            }
            yield break;
        }

        Debug.Log("vk api response = " + www.text);

        var commandData = CommandDataConverter.FromJsonStringToCommandData(www.text, "parsing vk api answer");

        // Either a null parse result or a top-level "error" key in the reply counts as failure.
        var success = commandData != null && ! commandData.ContainsKey("error");  

        if(onResponse != null)
            onResponse(success, commandData);
    }

    public static void GetStorageValue(string name, Action<bool, string> onResponse)
    {
        var parameters = new Dictionary<string, string>(){{"key", name}};

        ExecuteAPICall("storage.get", parameters, delegate(bool success, CommandData responseData)
        {
            if( ! success)
            {
                if(onResponse != null)
                    onResponse(false, string.Empty);

                return;
            }

            // The stored value comes from the "response" field and is empty when that field is
            // missing.
            var value = responseData.GetString("response", string.Empty);

            if(onResponse != null)
                onResponse(true, value);
        });
    }

    public static void SetStorageValue(string name, string val, Action<bool> onResponse)
    {
        var parameters = new Dictionary<string, string>(){{"key", name}, {"value", val}};
        
        ExecuteAPICall("storage.set", parameters, delegate(bool success, CommandData responseData)
        {
            if( ! success)
            {
                if(onResponse != null)
                    onResponse(false);

                return;
            }
            
            if(onResponse != null)
                onResponse(success);
        });
    }

    public static void JoinGroup(string groupId, Action<bool> onResponse)
    {
        var parameters = new Dictionary<string, string>(){{"group_id", groupId}};

        ExecuteAPICall("groups.join", parameters, delegate(bool success, CommandData responseData)
        {
            if( ! success)
            {
                if(onResponse != null)
                    onResponse(false);

                return;
            }
            
            if(onResponse != null)
                onResponse(success);
        });
    }
}
