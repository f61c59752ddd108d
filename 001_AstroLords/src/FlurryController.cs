using UnityEngine;

/// <summary>
/// The game's events for the mobile analytics (general levels, captured asteroids). The client keeps
/// them in its log; no analytics service is reached from here.
/// </summary>
public class FlurryController
{
    private static readonly FlurryController _instance = new FlurryController();

    public static FlurryController Instance
    {
        get { return _instance; }
    }

    public void LogGeneralLevelUp(int level)
    {
        LogEvent("GeneralLevelUp", level);
    }

    public void LogAsteroidCapture(int basesCount)
    {
        LogEvent("AsteroidCapture", basesCount);
    }

    private void LogEvent(string eventName, int value)
    {
        Debug.Log("Analytics event " + eventName + " = " + value);
    }
}
