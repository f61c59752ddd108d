/*
 * Counts in PlayerPrefs how often the kicking tip was shown and allows it while the count is below
 * three; an unset key reads as 0.
 */
using UnityEngine;

public class ClientSavedSettings : MonoBehaviour {

  private const string ShowPlayerIsKickingTip = "ShowPlayerIsKickingTip";
  private const int ShowPlayerIsKickingTipCount = 3;

  public static bool ShouldShowPlayerIsKickingTip {
    get {
      return PlayerPrefs.GetInt(ShowPlayerIsKickingTip) < ShowPlayerIsKickingTipCount;
    }
  }

  public static void OnShownPlayerIsKickingTip () {
    PlayerPrefs.SetInt(ShowPlayerIsKickingTip, PlayerPrefs.GetInt(ShowPlayerIsKickingTip) + 1);
  }

}
