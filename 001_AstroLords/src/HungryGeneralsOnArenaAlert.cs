/*
 * Shows the arena alert at most once for each load of the "fight" scene. Init subscribes the reset
 * to scene loads. Show sets the flag before deferring the popup until popups are ready, so
 * repeated calls in between add nothing.
 */
using UnityEngine;

public class HungryGeneralsOnArenaAlert : DataObserverBehaviour
{
    private static bool _alertShown;

    public static void Init()
    {
        Scene.OnSceneLoad += OnSceneLoad;
    }

    private static void OnSceneLoad(string sceneName)
    {
        if (sceneName == "fight")
            _alertShown = false;
    }

    public static void Show()
    {
        if (_alertShown)
            return;

        _alertShown = true;
        GameController.Instance.WaitForPopupsInitedAndCall(ShowAlertWithKey);
    }

    private static void ShowAlertWithKey()
    {
        PopUpController.Instance.showAlertWithMessageKey("ARENA_ALL_SKILLS_OFF");
    }
}
