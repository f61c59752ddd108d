/*
 * Sets a UISprite's colour, and for some styles its sprite, from a fixed table keyed by the chosen
 * BackStyle. Because the component also runs in edit mode, the editor reapplies the style on every
 * Update. In play mode it is applied on the first Update only.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(UISprite))]
[ExecuteInEditMode]
public class BackStylesApplier : MonoBehaviour
{
    public enum BackStyle
    {
        NotSet,
        None,
        HeaderBack,
        ContentBack,
        TabBack,
        Hover,
        ActiveTabBack,
        AlertBack
    }

    private class BackStyleClass
    {
        public readonly Color BackColor;
        public readonly string BackSprite;
        
        public BackStyleClass(Color backColor, string backSprite)
        {
            BackColor = backColor;
            BackSprite = backSprite;
        }
    }
    
    private static Color Orange = new Color(1f, 0.7019608f, 0f, 1f);

    /// <summary>
    /// Every BackStyle other than NotSet and None has an entry, so any style that gets past the
    /// early return in Update is found here. An empty sprite name means the sprite already on the
    /// object is kept.
    /// </summary>
    private static Dictionary<BackStyle, BackStyleClass> Styles = new Dictionary<BackStyle, BackStyleClass>
    {
        {BackStyle.HeaderBack, new BackStyleClass(new Color(0.03137255f, 0.16470589f, 0.31764707f, 0.8627451f), string.Empty)},
        {BackStyle.ContentBack, new BackStyleClass(new Color(0.03529412f, 0.24705882f, 0.39607844f, 0.8627451f), string.Empty)},
        {BackStyle.TabBack, new BackStyleClass(new Color(0.07058824f, 0.42745098f, 0.6156863f, 1f), "tab_NOact")},
        {BackStyle.Hover, new BackStyleClass(new Color(0f, 0.65882355f, 1f, 0f), "tab_hover")},
        {BackStyle.ActiveTabBack, new BackStyleClass(new Color(0f, 0.65882355f, 1f, 1f), "tab_act")},
        {BackStyle.AlertBack, new BackStyleClass(new Color(1f, 1f, 1f, 0.5882353f), "red11")}
    };

    public BackStyle CurrStyle;

    bool _applied = false;

    void Update()
    {
        if (Application.isPlaying && _applied)
            return;

        // This is set before the style checks. So in play mode, a style of None or NotSet still
        // counts as applied, and a later change to CurrStyle is not picked up.
        _applied = true;
        
        var theBack = GetComponent<UISprite>();
        if (CurrStyle == BackStyle.None || CurrStyle == BackStyle.NotSet || theBack == null)
            return;

        var currStyle = Styles[CurrStyle];
        theBack.color = currStyle.BackColor;
        if(!string.IsNullOrEmpty(currStyle.BackSprite))
            theBack.spriteName = currStyle.BackSprite;
    }
}
