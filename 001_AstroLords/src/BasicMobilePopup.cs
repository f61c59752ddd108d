/*
 * Holds inspector-set display settings for a popup: which scene GUI parts it hides, whether it
 * closes the popups beneath it, and whether its background is shown. Callers read these through
 * read-only accessors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BasicMobilePopup : MonoBehaviour
{
    private const float BackgroundAlpha = 1.0f;

    [SerializeField]
    private List<SceneGUIHider.GUIType> _hiddenGUIParts;

    [SerializeField]
    private List<UISprite> _backs;

    [SerializeField]
    private bool _closesUnderlyingPopups = true;

    [SerializeField]
    private bool _backVisible = true;

    public bool ClosesUnderlyingPopups { get { return _closesUnderlyingPopups; } }
    public bool BackVisible { get { return _backVisible; } }

    public bool HidesGUIPart(SceneGUIHider.GUIType part)
    {
        return _hiddenGUIParts.Contains(part);
    }
}
