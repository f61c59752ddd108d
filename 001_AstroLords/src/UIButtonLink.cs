/*
 * Forwards NGUI click, double-click or press events from this object to _linkTarget, but only for
 * the single trigger chosen in _trigger. When a toggle is assigned and the type is not kBothSide,
 * forwarding is further limited to when that toggle is checked or unchecked. Messages are sent
 * without DontRequireReceiver, so Unity logs an error if the target has no handler.
 */
using UnityEngine;

public class UIButtonLink : MonoBehaviour {
    [SerializeField]
    private GameObject _linkTarget;
    [SerializeField]
    private UIToggle _toggleTarget;
    [SerializeField]
    private AnimationOrTween.Trigger _trigger;
    [SerializeField]
    private ToggleType _toggleType = ToggleType.kBothSide;

    private void OnClick() {
        if(!enabled)
            return;
        if (_trigger != AnimationOrTween.Trigger.OnClick)
            return;

        // With no toggle assigned, the toggle type is ignored and the event always passes.
        if(null == _toggleTarget || _toggleType == ToggleType.kBothSide)
        {
            _linkTarget.SendMessage("OnClick");
        }
        else
        {
            // kOnlyOnChecked passes only while the toggle is checked and kOnlyOnUnChecked only
            // while it is unchecked; any other type value passes.
            if(_toggleType == ToggleType.kOnlyOnChecked && !_toggleTarget.isChecked)
                return;

            if(_toggleType == ToggleType.kOnlyOnUnChecked && _toggleTarget.isChecked)
                return;

            _linkTarget.SendMessage("OnClick");
        }
    }

    private void OnDoubleClick() {
        if (!enabled)
            return;
        if (_trigger != AnimationOrTween.Trigger.OnDoubleClick)
            return;

        if (null == _toggleTarget || _toggleType == ToggleType.kBothSide)
        {
            _linkTarget.SendMessage("OnDoubleClick");
        }
        else
        {
            if (_toggleType == ToggleType.kOnlyOnChecked && !_toggleTarget.isChecked)
                return;

            if (_toggleType == ToggleType.kOnlyOnUnChecked && _toggleTarget.isChecked)
                return;

            _linkTarget.SendMessage("OnDoubleClick");
        }
    }

    private void OnPress(bool isPressed) {
        bool executePress = false;
        if (enabled)
        {
            // OnPress matches both press and release, OnPressTrue only the press and OnPressFalse
            // only the release; for example, a release with OnPressTrue forwards nothing.
            if (_trigger == AnimationOrTween.Trigger.OnPress 
                || (_trigger == AnimationOrTween.Trigger.OnPressTrue && isPressed)
                || (_trigger == AnimationOrTween.Trigger.OnPressFalse && !isPressed))
                executePress = true;
        }
        if(!executePress)
            return;

        if (null == _toggleTarget || _toggleType == ToggleType.kBothSide)
        {
            _linkTarget.SendMessage("OnPress", isPressed);
        }
        else
        {
            if (_toggleType == ToggleType.kOnlyOnChecked && !_toggleTarget.isChecked)
                return;

            if (_toggleType == ToggleType.kOnlyOnUnChecked && _toggleTarget.isChecked)
                return;

            _linkTarget.SendMessage("OnPress", isPressed);
        }
    }
}
