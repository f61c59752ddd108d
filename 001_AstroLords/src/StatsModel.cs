/*
 * Tracks play time summed over all sessions and raises one-off events at 15, 30 and 60 minutes.
 * The static constructor loads the total and the three fired flags from PlayerPrefs. Each
 * assignment to SecondsInGameCumulative writes the total back after every further 60 seconds of
 * accumulated time, then checks the thresholds. A fired flag is stored as soon as it is set, so an
 * event that has fired is not raised again in later sessions.
 */
using UnityEngine;
using System;

public static class StatsModel
{
  private const string SecondsInGameCumulativeKey = "SecondsInGameCumulative";
  private const float SavingSecondsInterval = 60;
  public static Action inGameFor15MinutesCumulativeEvent;
  public static Action inGameFor30MinutesCumulativeEvent;
  public static Action inGameFor60MinutesCumulativeEvent;
  private const string InGameFor15MinutesCumulativeEventFiredKey = "InGameFor15MinutesCumulativeEventFired";
  private const string InGameFor30MinutesCumulativeEventFiredKey = "InGameFor30MinutesCumulativeEventFired";
  private const string InGameFor60MinutesCumulativeEventFiredKey = "InGameFor60MinutesCumulativeEventFired";

  private static float _secondsInGameCumulative;
  /// <summary>
  /// Holds the total at the last write, starting at 0 each session. A loaded total of 500 s is
  /// therefore saved on the first assignment, because 500.02 is greater than 0 + 60.
  /// </summary>
  private static float _savedSecondsInGame;
  private static bool _inGameFor15MinutesCumulativeEventFired;
  private static bool _inGameFor30MinutesCumulativeEventFired;
  private static bool _inGameFor60MinutesCumulativeEventFired;

  static StatsModel()
  {
    // A missing key reads as 0, so a first run starts at 0 seconds with no event marked fired.
    _secondsInGameCumulative = PlayerPrefs.GetFloat(SecondsInGameCumulativeKey);
    _inGameFor15MinutesCumulativeEventFired = Convert.ToBoolean(PlayerPrefs.GetInt(InGameFor15MinutesCumulativeEventFiredKey));
    _inGameFor30MinutesCumulativeEventFired = Convert.ToBoolean(PlayerPrefs.GetInt(InGameFor30MinutesCumulativeEventFiredKey));
    _inGameFor60MinutesCumulativeEventFired = Convert.ToBoolean(PlayerPrefs.GetInt(InGameFor60MinutesCumulativeEventFiredKey));
  }

  public static float SecondsInGameCumulative
  {
    get
    {
      return _secondsInGameCumulative;
    }
    set
    {
      _secondsInGameCumulative = value;
      // Throttles writes: with the last save at 120 s, values up to 180 s stay only in memory, and
      // 180.01 s triggers the next save.
      if (_secondsInGameCumulative > _savedSecondsInGame + SavingSecondsInterval)
      {
        PlayerPrefs.SetFloat (SecondsInGameCumulativeKey, _secondsInGameCumulative);
        _savedSecondsInGame = _secondsInGameCumulative;
      }
      CheckFireTimeInGameCumulativeEvents();
    }
  }

  public static bool InGameFor15MinutesCumulativeEventFired
  {
    get
    {
      return _inGameFor15MinutesCumulativeEventFired;
    }
    private set
    {
      _inGameFor15MinutesCumulativeEventFired = value;
      PlayerPrefs.SetInt (InGameFor15MinutesCumulativeEventFiredKey, Convert.ToInt32 (_inGameFor15MinutesCumulativeEventFired));
    }
  }

  public static bool InGameFor30MinutesCumulativeEventFired
  {
    get
    {
      return _inGameFor30MinutesCumulativeEventFired;
    }
    private set
    {
      _inGameFor30MinutesCumulativeEventFired = value;
      PlayerPrefs.SetInt (InGameFor30MinutesCumulativeEventFiredKey, Convert.ToInt32 (_inGameFor30MinutesCumulativeEventFired));
    }
  }

  public static bool InGameFor60MinutesCumulativeEventFired
  {
    get
    {
      return _inGameFor60MinutesCumulativeEventFired;
    }
    private set
    {
      _inGameFor60MinutesCumulativeEventFired = value;
      PlayerPrefs.SetInt (InGameFor60MinutesCumulativeEventFiredKey, Convert.ToInt32 (_inGameFor60MinutesCumulativeEventFired));
    }
  }

  /// <summary>
  /// An event fires only if its threshold is reached, it is unfired, and it has a subscriber. With
  /// no subscriber the flag stays false, so the event fires on a later check. A loaded total of
  /// 3700 s with all three events unfired and subscribed raises all three in one call.
  /// </summary>
  private static void CheckFireTimeInGameCumulativeEvents()
  {
    if (SecondsInGameCumulative >= 15 * 60
        && !InGameFor15MinutesCumulativeEventFired
        && inGameFor15MinutesCumulativeEvent != null)
    {
      inGameFor15MinutesCumulativeEvent();
      // The flag is set after the handlers run, so an exception in a handler leaves it unset and
      // the event is tried again on the next assignment.
      InGameFor15MinutesCumulativeEventFired = true;
    }

    if (SecondsInGameCumulative >= 30 * 60
        && !InGameFor30MinutesCumulativeEventFired
        && inGameFor30MinutesCumulativeEvent != null)
    {
      inGameFor30MinutesCumulativeEvent();
      InGameFor30MinutesCumulativeEventFired = true;
    }

    if (SecondsInGameCumulative >= 60 * 60
        && !InGameFor60MinutesCumulativeEventFired
        && inGameFor60MinutesCumulativeEvent != null)
    {
      inGameFor60MinutesCumulativeEvent();
      InGameFor60MinutesCumulativeEventFired = true;
    }
  }
}
