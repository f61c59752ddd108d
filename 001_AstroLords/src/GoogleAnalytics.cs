/*
 * A process-wide singleton that turns game events into log lines. Each Send method builds a value
 * and hands it to Send, which drops the event unless InitGoogleAnalytics has already run, and adds
 * the user id once SetUserId has given one. Events that come before initialisation are not queued,
 * so they are lost.
 */
using System.Collections.Generic;
using Assets.Scripts.AstroLords.Config;
using UnityEngine;

/// <summary>
/// The game's analytics events (registration, tutorial steps, levels). The client keeps them in its
/// log; no analytics service is reached from here.
/// </summary>
public class GoogleAnalytics
{
    private static readonly GoogleAnalytics _instance = new GoogleAnalytics();

    public static GoogleAnalytics Instance
    {
        get { return _instance; }
    }

    private bool _isInit;
    private int? _userId;
    private Dictionary<AuthType, string> _authMethods;

    public void InitGoogleAnalytics()
    {
        _isInit = true;
    }

    public void SetUserId(int userId)
    {
        _userId = userId;
    }

    public void SetAuthMethods(Dictionary<AuthType, string> authMethods)
    {
        _authMethods = authMethods;
        if (authMethods != null)
            Send("AuthMethods", string.Join(",", new List<AuthType>(authMethods.Keys).ConvertAll(a => a.ToString()).ToArray()));
    }

    public void SendActiveRegistration()
    {
        Send("ActiveRegistration", null);
    }

    public void SendEffectiveRegistration()
    {
        Send("EffectiveRegistration", null);
    }

    public void SendStepTutorial(int step)
    {
        Send("TutorialStep", step.ToString());
    }

    public void SendGeneralLevelUp(int level)
    {
        Send("GeneralLevelUp", level.ToString());
    }

    public void SendUpgradeMainBuidingToLevel(int level)
    {
        Send("MainBuildingLevel", level.ToString());
    }

    private void Send(string eventName, string value)
    {
        if (!_isInit)
            return;
        // For example, SendStepTutorial(3) after SetUserId(42) logs "Analytics event TutorialStep
        // = 3 (user 42)". A null value leaves out the " = " part.
        Debug.Log("Analytics event " + eventName + (value != null ? " = " + value : string.Empty) +
                  (_userId.HasValue ? " (user " + _userId.Value + ")" : string.Empty));
    }
}
