/*
 * Reference-counted waiting indicator. Each Show adds one and only the first opens the timer
 * popup; each Hide removes one and the last closes the timer along with any popups above it.
 * Update hides automatically once the configured blocking time has passed since the latest Show,
 * and HideAll keeps calling Hide until the count reaches zero.
 */
using UnityEngine;

public class WaitingTimerPopup : MonoBehaviour {
    
    private static WaitingTimerPopup _instance;    

    //-------------------------------------------------------------------------
    // Prefab editor properties
    //-------------------------------------------------------------------------
    [SerializeField] private GameObject _waitingTimer;

    //-------------------------------------------------------------------------
    
    private static int _shownCount = 0;
    public static int ShownCount {
        get {
            return _shownCount;
        }
    }

    private static float _lastShowingTime;

    public static bool WaitingTimerIsActive
    {
        get
        {
            return _shownCount != 0;
        }
    }

    public static void Show() {
        // Until PopUpController's popups are ready in the current scene, Show only logs and leaves
        // the count unchanged.
        if (!PopUpController.Instance.PopupsInitedNotBetweenScene) {
            Debug.Log("WaitingTimerPopup.Show called before PopUpController inited in curr scene.");
            return;
        }

        if (_shownCount == 0) {
            _instance = PopUpController.Instance.showPopUp("General/TimerPopup").GetComponent<WaitingTimerPopup>();
            _instance.transform.localScale = Vector3.one;
            if (_instance._waitingTimer != null) {
                // Slows the waiting animation to 0.05 speed.
                _instance._waitingTimer.animation["WaitingTimerAnimation"].speed = 0.05f;
            }
        }

        _shownCount++;
        // Each Show restarts the timeout window, so showing twice gives a count of 2, and one Hide
        // leaves the popup open.
        _lastShowingTime = Time.realtimeSinceStartup;
    }

    void Update() {
        // Once the window has elapsed, each frame calls Hide, removing one from the count per
        // frame until it reaches zero.
        if (_lastShowingTime + ConfigGeneralVisualization.Instance.WaitingServerResponseMaxWindowBlockingTime < Time.realtimeSinceStartup) {
            Hide();
        }
    }
    
    public static void Hide() {
        _shownCount--;

        if (_shownCount <= 0) {
            // The count is clamped so extra Hide calls never leave it negative.
            _shownCount = 0;

            if (PopUpController.Instance == null || _instance == null) {
                return;
            }

            // Closes popups stacked above the timer until the timer is on top or none remain, then
            // closes the top one.
            while (PopUpController.Instance.getLastActivePopUp() == null || PopUpController.Instance.getLastActivePopUp().GetComponent<WaitingTimerPopup>() == null) {
                PopUpController.Instance.closePopup();

                if (PopUpController.Instance.GetOpenedPopupsCount() == 0) {
                    break;
                }
            }

            PopUpController.Instance.closePopup();
            _instance = null;
        }
    }

    public static void HideAll() {
        while (_shownCount > 0) {
            Hide();
        }
    }

}
