/*
 * Slides GUI panels at the screen edges in and out, with one registered hider per panel type.
 * Enabling a hider resets it to shown and registers it, and SetInterfaceShown moves it either by
 * tween or at once. On the mobile UI only, UpdateView hides the parts that the popup from
 * GetLastPopupClosingUnderlying asks to hide and shows the rest.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.AstroLords.Config;
using UnityEngine;

public class SceneGUIHider : MonoBehaviour
{
    public enum GUIType
    {
        TopPanel, BottomPanel, LeftPanel, RightPanel
    }

    [SerializeField]
    GUIType _type;
    [SerializeField]
    TweenPosition _tween;

    bool _shown;
    static Dictionary<GUIType, SceneGUIHider> _instances = new Dictionary<GUIType, SceneGUIHider>();

    void OnEnable()
    {
        _shown = true;
        _tween.transform.localPosition = _tween.from;
        // Only one hider per type may be enabled at a time; a duplicate fails the assert, and
        // Dictionary.Add also throws on it.
        AppUtils.Assert(!_instances.ContainsKey(_type), "Duplicate SceneGUIHider " + _type);
        _instances.Add(_type, this);
    }

    void OnDisable()
    {
        _instances.Remove(_type);
    }

    public static void SetInterfaceShown(GUIType type, bool shown, bool instantly)
    {
        SceneGUIHider hider;
        if (!_instances.TryGetValue(type, out hider))
            return;

        // Missing hiders and unchanged states are ignored. Hiding plays the tween forward from
        // 'from' to 'to', and showing plays it in reverse.
        if (hider._shown == shown)
            return;
        if (instantly)
        {
            hider._tween.transform.localPosition = shown ? hider._tween.from : hider._tween.to;
        }
        else
        {
            hider._tween.Play(!shown);
        }
        hider._shown = shown;
    }

    public static bool TopPanelShown
    {
        get
        {
            // Needs an enabled TopPanel hider, because the dictionary indexer throws otherwise.
            return _instances[GUIType.TopPanel]._shown;
        }
    }

    public static void UpdateView()
    {
        if (!AppGlobalVariables.MobileUI)
            return;

        BasicMobilePopup popup = null;
        var closing = PopUpController.Instance.GetLastPopupClosingUnderlying();
        if (closing != null)
        {
            popup = closing.GetComponent<BasicMobilePopup>();
        }

        foreach (GUIType type in Enum.GetValues(typeof(GUIType)))
        {
            SetInterfaceShown(type, popup == null || !popup.HidesGUIPart(type), false);
        }
    }
}
