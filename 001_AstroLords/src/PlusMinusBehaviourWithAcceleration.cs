/*
 * Connects plus and minus buttons and a number input to a PlusMinusWithAcceleration, which turns a
 * tap into one step and a held button into repeated steps that come faster over time. Until
 * Subscribe succeeds the controller is null and every handler does nothing. Subscribe rewires both
 * buttons to send press and release messages to this object and points the inputs at OnUIInput.
 * Update passes each frame to the controller, which measures hold time with Time.time and calls
 * the supplied callbacks with step counts.
 */
using System;
using UnityEngine;

public class PlusMinusBehaviourWithAcceleration : MonoBehaviour
{
    private PlusMinusWithAcceleration _accelerationController;

    [SerializeField]
    private GameObject _plusButton;
    [SerializeField]
    private GameObject _minusButton;
    [SerializeField]
    private UIInput _input;
    [SerializeField]
    private InputChangedRouter _realtimeInput;
    [SerializeField]
    private float _plusMinusPressingStartDelay = 0.2f;
    [SerializeField]
    private float _plusMinusPressingDelayDecrease = 0.03f;

    public void Subscribe(Action<int> increaseCount, Action<int> decreaseCount, Action<int> setCount = null)
    {
        // If either callback is null, nothing is created or rewired.
        if (increaseCount == null ||
            decreaseCount == null)
        {
            return;
        }
        // Each Subscribe creates a new controller, so any press state of the previous one is
        // dropped.
        _accelerationController = new PlusMinusWithAcceleration(_plusMinusPressingStartDelay, _plusMinusPressingDelayDecrease, increaseCount, decreaseCount, setCount);

        //Remove UIMessage components:
        UIButtonMessage[] messages = _plusButton.GetComponents<UIButtonMessage>();
        // Existing UIButtonMessage components are destroyed so the buttons send only the four
        // messages added below.
        foreach (UIButtonMessage msg in messages)
        {
            Destroy(msg);
        }

        messages = _minusButton.GetComponents<UIButtonMessage>();
        foreach (UIButtonMessage msg in messages)
        {
            Destroy(msg);
        }

        UIButtonMessage butMsg;
        butMsg = _plusButton.AddComponent<UIButtonMessage>();
        butMsg.target = gameObject;
        butMsg.functionName = "OnPlusPressed";
        butMsg.trigger = UIButtonMessage.Trigger.OnPress;

        butMsg = _plusButton.AddComponent<UIButtonMessage>();
        butMsg.target = gameObject;
        butMsg.functionName = "OnPlusReleased";
        butMsg.trigger = UIButtonMessage.Trigger.OnRelease;

        butMsg = _minusButton.AddComponent<UIButtonMessage>();
        butMsg.target = gameObject;
        butMsg.functionName = "OnMinusPressed";
        butMsg.trigger = UIButtonMessage.Trigger.OnPress;

        butMsg = _minusButton.AddComponent<UIButtonMessage>();
        butMsg.target = gameObject;
        butMsg.functionName = "OnMinusReleased";
        butMsg.trigger = UIButtonMessage.Trigger.OnRelease;

        if (_input != null)
        {
            _input.eventReceiver = gameObject;
            _input.functionName = "OnUIInput";
        }

        if (_realtimeInput != null)
        {
            _realtimeInput._target = gameObject;
            _realtimeInput._functionName = "OnUIInput";
        }
    }

    public void OnMinusPressed()
    {
        if (_accelerationController != null)
        {
            _accelerationController.OnMinusPressed();
        }
    }

    public void OnMinusReleased()
    {
        if (_accelerationController != null)
        {
            _accelerationController.OnMinusReleased();
        }
    }

    public void OnPlusPressed()
    {
        if (_accelerationController != null)
        {
            _accelerationController.OnPlusPressed();
        }
    }

    public void OnPlusReleased()
    {
        if (_accelerationController != null)
        {
            _accelerationController.OnPlusReleased();
        }
    }

    public void Update()
    {
        if (_accelerationController != null)
        {
            _accelerationController.Update();
        }
    }

    /// <summary>
    /// Any focus change clears both pressed flags, so a release that was never received cannot
    /// leave a button held.
    /// </summary>
    private void OnApplicationFocus(bool focusStatus)
    {
        if (_accelerationController != null)
        {
            _accelerationController.ReleaseButtons();
        }
    }

    public void OnUIInput()
    {
        int value;
        // Reads from _input if set, otherwise from the UIInput on the realtime router's object.
        UIInput input = _input != null ? _input : (_realtimeInput != null ? _realtimeInput.GetComponent<UIInput>() : null);
        // Text that does not parse as an int is ignored.
        if (input == null || !int.TryParse(input.text, out value))
        {
            return;
        }

        if (_accelerationController != null)
        {
            _accelerationController.SetCount(value);
        }
    }
}

/// <summary>
/// Turns press and release events into count changes: a release without a long press adds one step,
/// while holding a button adds steps in Update whenever the hold time passes the thresholds from
/// CalcPressDuration.
/// </summary>
public class PlusMinusWithAcceleration
{

    /// <summary>
    /// Steps already applied during the current hold; reset to 0 once no button is pressed.
    /// </summary>
    private int longPressProcessingsCount;
    private float pressingStartTime;
    /// <summary>
    /// Set once a held repeat has fired, so the following release adds no extra step.
    /// </summary>
    private bool longPress;
    private bool plusButtonIsPressed;
    private bool minusButtonIsPressed;
    /// <summary>
    /// Steps applied in the previous Update, used to jump ahead in bulk when the repeat rate is
    /// high.
    /// </summary>
    private int _prevDelta = 0;

    private Action<int> _increaseCount = null;
    private Action<int> _decreaseCount = null;
    private Action<int> _setCount = null;

    private float _plusMinusPressingStartDelay = 0.5f;
    private float _plusMinusPressingDelayDecrease = 0.03f;

    public PlusMinusWithAcceleration( float plusMinusPressingStartDelay, float plusMinusPressingDelayDecrease, Action<int> increaseCount, Action<int> decreaseCount, Action<int> setCount = null)
    {
        _decreaseCount = null;
        _increaseCount = null;
        _increaseCount = increaseCount;
        _decreaseCount = decreaseCount;
        _setCount = setCount;
        _plusMinusPressingStartDelay = plusMinusPressingStartDelay;
        _plusMinusPressingDelayDecrease = plusMinusPressingDelayDecrease;

    }
    public void OnMinusPressed()
    {
        // Only the first press starts timing; repeated press messages while held keep the start
        // time.
        if (!minusButtonIsPressed)
        {
            pressingStartTime = Time.time;
            longPress = false;
        }
        minusButtonIsPressed = true;
    }

    public void OnMinusReleased()
    {
        minusButtonIsPressed = false;
        // A short tap counts as one step on release.
        if (!longPress)
        {
            _decreaseCount(1);
        }
    }

    public void OnPlusPressed()
    {
        if (!plusButtonIsPressed)
        {
            pressingStartTime = Time.time;
            longPress = false;
        }
        plusButtonIsPressed = true;
    }

    public void OnPlusReleased()
    {
        plusButtonIsPressed = false;
        if (!longPress)
        {
            _increaseCount(1);
        }
    }

    public void ReleaseButtons()
    {
        plusButtonIsPressed = false;
        minusButtonIsPressed = false;
    }

    public void SetCount(int count)
    {
        if (_setCount != null)
        {
            _setCount(count);
        }
    }

    public void Update()
    {
        if (!plusButtonIsPressed && !minusButtonIsPressed)
        {
            longPressProcessingsCount = 0;
            return;
        }
        float pressDuration = Time.time - pressingStartTime;

        int newRepeatCount = longPressProcessingsCount;
        // Jumps by the previous frame's step count while the hold still passes that threshold,
        // then the loop below advances one step at a time.
        while (_prevDelta > 0 && pressDuration > CalcPressDuration(newRepeatCount + _prevDelta - 1))
        {
            newRepeatCount += _prevDelta;
        }

        // Counts every threshold the hold has passed, so a slow frame can apply several steps at
        // once.
        while (pressDuration > CalcPressDuration(newRepeatCount))
        {
            newRepeatCount++;
        }

        int processingsCountDelta = newRepeatCount - longPressProcessingsCount;
        if (processingsCountDelta > 0)
        {
            if (longPressProcessingsCount == 0)
            {
                // When the first repeat fires, timing restarts from now: with 0.2 and 0.03, the
                // first step comes after 0.2 s, and the next needs the hold to pass
                // CalcPressDuration(1) ≈ 0.394 s measured from that restart.
                pressingStartTime = Time.time;
            }
            longPress = true;
            // If both buttons are held, plus wins.
            if (plusButtonIsPressed)
            {
                _increaseCount(processingsCountDelta);
            }
            else
            {
                _decreaseCount(processingsCountDelta);
            }
        }
        longPressProcessingsCount = newRepeatCount;
        _prevDelta = processingsCountDelta;
    }

    /// <summary>
    /// Cumulative hold time for the given step: the sum over k = 0..n of start / (1 + decrease·k).
    /// With 0.2 and 0.03 this gives 0.2, 0.394 and 0.583, so each interval is a little shorter than
    /// the last.
    /// </summary>
    private float CalcPressDuration(int processingsCount)
    {
        float res = 0;
        for (int ind = 0; ind <= processingsCount; ind++)
        {
            res += _plusMinusPressingStartDelay / (1 + _plusMinusPressingDelayDecrease * ind);
        }
        return res;
    }
}
