/*
 * Routes input queries to Unity's Input or, while simulation is on, to queued simulated key and
 * mouse events. Simulate* calls queue an event stamped with a future loop index. Update advances
 * the loop counter, then drops stale events and applies those due this loop to the held key and
 * button lists. Down and Up queries match only events stamped with the current loop, while held
 * queries read those lists. Update should run once per frame before input is read, and
 * StartInputSimulation clears all queued and held state first.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class AstroInput {
    /// <summary>
    /// Loop counter advanced once per Update; every simulated event is stamped with a value of it,
    /// and StartInputSimulation does not reset it.
    /// </summary>
    private static long _loopInd;
    private static bool _simulationOn = false;

    /// <summary>
    /// Keys listed here read real input even during simulation, and SimulateKeyDown/Up drop them.
    /// The list filters only KeyCode queries; GetMouseButton still reads simulated buttons while
    /// simulation is on.
    /// </summary>
    public static List<KeyCode> SimulationIgnoredKeys = new List<KeyCode>() {KeyCode.BackQuote, KeyCode.Mouse0, KeyCode.Mouse1};
    private struct KeyWithTime {
        public KeyCode Key;
        public long LoopInd;

        public KeyWithTime(KeyCode key, long loopInd) {
            Key = key;
            LoopInd = loopInd;
        }
    }
    /// <summary>
    /// Queued presses and releases, each stamped with the loop on which it takes effect. An entry
    /// is removed on the loop after its stamp, so a Down or Up query sees it for exactly one loop.
    /// </summary>
    private static List<KeyWithTime> _simulatedKeysDowns = new List<KeyWithTime>();
    private static List<KeyWithTime> _simulatedKeysUps = new List<KeyWithTime>();
    /// <summary>
    /// Keys held in simulation: one entry is added per due press and one removed per due release,
    /// so a key pressed twice needs two releases before GetKey turns false.
    /// </summary>
    private static List<KeyCode> _simulatedPressedKeys = new List<KeyCode>();

    private struct MouseButtonWithTime {
        public int ButtonInd;
        public long LoopInd;

        public MouseButtonWithTime(int buttonInd, long loopInd) {
            ButtonInd = buttonInd;
            LoopInd = loopInd;
        }
    }
    private static List<MouseButtonWithTime> _simulatedMouseDowns = new List<MouseButtonWithTime>();
    private static List<MouseButtonWithTime> _simulatedMouseUps = new List<MouseButtonWithTime>();
    private static List<int> _simulatedPressedMouseButton = new List<int>();

    public static bool GetKeyUp(KeyCode key) {
        if(_simulationOn && !SimulationIgnoredKeys.Contains(key)) {
            return GetKeyUpSimulated(key);
        }

        return Input.GetKeyUp(key);
    }

    public static bool GetKeyDown(KeyCode key) {
        if(_simulationOn && !SimulationIgnoredKeys.Contains(key)) {
            return GetKeyDownSimulated(key);
        }

        return Input.GetKeyDown(key);
    }

    public static bool GetKey(KeyCode key) {
        if(_simulationOn && !SimulationIgnoredKeys.Contains(key)) {
            return GetKeySimulated(key);
        }

        return Input.GetKey(key);
    }

    /// <summary>
    /// During simulation only simulated held keys count; real presses are not reported here, even
    /// for keys in SimulationIgnoredKeys.
    /// </summary>
    public static bool anyKey {
        get {
            if(_simulationOn) {
                return anyKeySimulated;
            }
            return Input.anyKey;
        }
    }

    public static bool anyKeyDown {
        get {
            if(_simulationOn) {
                return anyKeyDownSimulated;
            }
            return Input.anyKeyDown;
        }
    }

    public static Vector3 mousePosition {
        get {
            if(_simulationOn) {
                return mousePositionSimulated;
            }

            return Input.mousePosition;
        }
    }

    public static bool GetMouseButton(int button) {
        if(_simulationOn) {
            return GetMouseButtonSimulated(button);
        }

        return Input.GetMouseButton(button);
    }
    public static bool GetMouseButtonUp(int button) {
        if(_simulationOn) {
            return GetMouseButtonUpSimulated(button);
        }

        return Input.GetMouseButtonUp(button);
    }
    public static bool GetMouseButtonDown(int button) {
        if(_simulationOn) {
            return GetMouseButtonDownSimulated(button);
        }

        return Input.GetMouseButtonDown(button);
    }

    /// <summary>
    /// Touch, axis, button and composition queries read real input even when simulation is on.
    /// </summary>
    public static int touchCount {
        get {
            return Input.touchCount;
        }
    }

    public static Touch[] touches {
        get {
            return Input.touches;
        }
    }

    public static Touch GetTouch(int ind) {
        return Input.GetTouch(ind);
    }

    public static float GetAxis(string axisName) {
        return Input.GetAxis(axisName);
    }

    public static bool GetButton(string buttonName) {
        return Input.GetButton(buttonName);
    }

    public static string inputString {
        get {
            if(_simulationOn) {
                return inputStringSimulated;
            }

            return Input.inputString;
        }
    }

    public static string compositionString {
        get {
            return Input.compositionString;
        }
    }

    /// <summary>
    /// Advances the loop, then applies the simulated events due on it; queries made after this call
    /// in the same frame see those events.
    /// </summary>
    public static void Update() {
        _loopInd++;
        OnLoopIndIcreased();
    }

    private static void OnLoopIndIcreased() {
        UpdateSimulatedKeys();
        UpdateSimulatedMouse();
    }

    public static bool SimulationOn {
        get {
            return _simulationOn;
        }
    }

    /// <summary>
    /// Empties every queue and held list so nothing from an earlier session carries over. The
    /// simulated mouse position and the loop counter are kept.
    /// </summary>
    public static void StartInputSimulation() {
        _simulationOn = true;
        _simulatedKeysDowns.Clear();
        _simulatedKeysUps.Clear();
        _simulatedPressedKeys.Clear();
        _simulatedMouseDowns.Clear();
        _simulatedMouseUps.Clear();
        _simulatedPressedMouseButton.Clear();
    }

    /// <summary>
    /// Leaves all queued and held state in place. Update keeps pruning and applying key events, but
    /// the mouse queues are left untouched until simulation starts again, which clears them.
    /// </summary>
    public static void StopInputSimulation() {
        _simulationOn = false;
    }



    /// <summary>
    /// Yields at most one character per loop: the numeric value of the first key pressed this loop,
    /// cast to char. If no key is pressed this loop, it yields an empty string.
    /// </summary>
    private static string inputStringSimulated {
        get {
            foreach(var key in _simulatedKeysDowns) {
                if(key.LoopInd == _loopInd) {
                    return ((char)key.Key).ToString();
                }
            }
            return string.Empty;
        }
    }

    private static bool GetKeyUpSimulated(KeyCode key) {
        foreach(var pressedKey in _simulatedKeysUps) {
            if(pressedKey.Key == key && pressedKey.LoopInd == _loopInd) {
                return true;
            }
        }
        return false;
    }

    private static bool GetKeyDownSimulated(KeyCode key) {
        foreach(var pressedKey in _simulatedKeysDowns) {
            if(pressedKey.Key == key && pressedKey.LoopInd == _loopInd) {
                return true;
            }
        }
        return false;
    }

    private static bool GetKeySimulated(KeyCode key) {
        foreach(var pressedKey in _simulatedPressedKeys) {
            if(pressedKey == key) {
                return true;
            }
        }
        return false;
    }

    private static bool anyKeySimulated {
        get {
            return _simulatedPressedKeys.Count > 0;
        }
    }

    private static bool anyKeyDownSimulated {
        get {
            foreach(var pressedKey in _simulatedKeysDowns) {
                if(pressedKey.LoopInd == _loopInd) {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Schedules the press three loops ahead: called at loop 10, it takes effect when Update moves
    /// the counter to 13. Ignored keys are dropped.
    /// </summary>
    public static void SimulateKeyDown(KeyCode key) {
        if(SimulationIgnoredKeys.Contains(key)) {
            return;
        }
        _simulatedKeysDowns.Add(new KeyWithTime(key, _loopInd + 3));
    }

    /// <summary>
    /// Uses the same three-loop delay as a press, so a press and a release queued in one loop land
    /// on the same loop. On that loop GetKeyDown and GetKeyUp are both true but GetKey is false,
    /// because releases are applied after presses.
    /// </summary>
    public static void SimulateKeyUp(KeyCode key) {
        if(SimulationIgnoredKeys.Contains(key)) {
            return;
        }
        _simulatedKeysUps.Add(new KeyWithTime(key, _loopInd + 3));
    }

    /// <summary>
    /// Walks backwards so RemoveAt does not skip the entry that follows a removed one. Events
    /// stamped before the current loop are dropped; presses due now are applied before releases due
    /// now.
    /// </summary>
    private static void UpdateSimulatedKeys() {
        for(int i=_simulatedKeysDowns.Count - 1; i >= 0; i--) {
            if(_simulatedKeysDowns[i].LoopInd < _loopInd) {
                _simulatedKeysDowns.RemoveAt(i);
            }
        }

        for(int i=_simulatedKeysUps.Count - 1; i >= 0; i--) {
            if(_simulatedKeysUps[i].LoopInd < _loopInd) {
                _simulatedKeysUps.RemoveAt(i);
            }
        }

        foreach(var key in _simulatedKeysDowns) {
            if(key.LoopInd == _loopInd) {
                _simulatedPressedKeys.Add(key.Key);
            }
        }

        foreach(var key in _simulatedKeysUps) {
            if(key.LoopInd == _loopInd) {
                _simulatedPressedKeys.Remove(key.Key);
            }
        }
    }

    /// <summary>
    /// Set by every simulated mouse call and not reset when a simulation starts.
    /// </summary>
    private static Vector3 mousePositionSimulated { get; set; }

    private static bool GetMouseButtonSimulated(int button) {
        foreach(var pressedButton in _simulatedPressedMouseButton) {
            if(pressedButton == button) {
                return true;
            }
        }
        return false;
    }

    private static bool GetMouseButtonUpSimulated(int button) {
        foreach(var pressedButton in _simulatedMouseUps) {
            if(pressedButton.ButtonInd == button && pressedButton.LoopInd == _loopInd) {
                return true;
            }
        }
        return false;
    }

    private static bool GetMouseButtonDownSimulated(int button) {
        foreach(var pressedButton in _simulatedMouseDowns) {
            if(pressedButton.ButtonInd == button && pressedButton.LoopInd == _loopInd) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Moves the pointer first so the press is seen at the new position; the press itself lands
    /// three loops ahead.
    /// </summary>
    public static void SimulateMouseDown(int button, Vector3 mousePos) {
        SimulateMouseMove(mousePos);
        _simulatedMouseDowns.Add(new MouseButtonWithTime(button, _loopInd + 3));
    }

    /// <summary>
    /// The release lands four loops ahead, one later than a press, so a press and release queued
    /// together hold the button for one loop: queued at loop 10, down at 13, up at 14.
    /// </summary>
    public static void SimulateMouseUp(int button, Vector3 mousePos) {
        SimulateMouseMove(mousePos);
        _simulatedMouseUps.Add(new MouseButtonWithTime(button, _loopInd + 4));
    }

    public static void SimulateMouseMove(Vector3 mousePosition) {
        mousePositionSimulated = mousePosition;
    }

    /// <summary>
    /// Unlike the key update, this returns early while simulation is off, so queued mouse events
    /// are neither pruned nor applied then.
    /// </summary>
    private static void UpdateSimulatedMouse() {
        if(!_simulationOn) {
            return;
        }

        for(int i=_simulatedMouseDowns.Count - 1; i >= 0; i--) {
            if(_simulatedMouseDowns[i].LoopInd < _loopInd) {
                _simulatedMouseDowns.RemoveAt(i);
            }
        }

        for(int i=_simulatedMouseUps.Count - 1; i >= 0; i--) {
            if(_simulatedMouseUps[i].LoopInd < _loopInd) {
                _simulatedMouseUps.RemoveAt(i);
            }
        }

        foreach(var button in _simulatedMouseDowns) {
            if(button.LoopInd == _loopInd) {
                _simulatedPressedMouseButton.Add(button.ButtonInd);
            }
        }

        foreach(var button in _simulatedMouseUps) {
            if(button.LoopInd == _loopInd) {
                _simulatedPressedMouseButton.Remove(button.ButtonInd);
            }
        }
    }
}
