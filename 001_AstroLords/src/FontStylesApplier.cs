/*
 * Applies a named text style to a UILabel: uniform scale, colour, and a font loaded from
 * Resources, each switched on or off by its own serialized flag. Because the component also runs
 * in edit mode, the editor reapplies the style on every Update. In play mode it is applied on the
 * first Update only.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(UILabel))]
[ExecuteInEditMode]
public class FontStylesApplier : MonoBehaviour
{
    [SerializeField]
    private bool ApplyScale = true;
    [SerializeField]
    private bool ApplyColor = true;
    [SerializeField]
    private bool ApplyFont = true;
    
    public enum StyleNames
    {
        NotSet,
        None,
        Header,
        TabHeader,
        ButtonTextBig,
        ButtonTextSmall,
        Description,
        ListHeader,
        TitleOrange,
        FilterNameOrange,
        Numbers,
        TitleDetails,
        TabHeaderSmall,
        FilterInsideSmallButton,
        SmallTitleOrange,
        DescriptionTitleWhite,
        MinimumMicraWhite
    }

    public class FontStyle
    {
        public readonly float Scale;
        public readonly Color CurrColor;
        public readonly string FontName;

        public FontStyle(string fontName, float scale, Color color)
        {
            FontName = fontName;
            Scale = scale;
            CurrColor = color;
        }
    }

    /// <summary>
    /// Font assets are loaded from this folder joined with the style's font name, for example
    /// UI/Mobile/Atlases/MobileMicraFont.
    /// </summary>
    public const string FontsFolder = "UI/Mobile/Atlases/";
    public const string Micra = "MobileMicraFont";
    public const string Arial = "MobileArialFont";
    
    private static Color Orange = new Color(1f, 0.7019608f, 0f, 1f);

    /// <summary>
    /// Holds all fifteen named styles, leaving out only NotSet and None, which Update skips. The
    /// dictionary is public and mutable, so the lookup in Update finds an entry unless the table
    /// has been changed elsewhere, and any such change affects every label styled afterwards.
    /// </summary>
    public static Dictionary<StyleNames, FontStyle> Styles = new Dictionary<StyleNames, FontStyle>
    {
        {StyleNames.Header, new FontStyle(Micra, 32, Color.white)},
        {StyleNames.TabHeader, new FontStyle(Micra, 27, Color.white)},
        {StyleNames.ButtonTextBig, new FontStyle(Micra, 26, Color.white)},
        {StyleNames.ButtonTextSmall, new FontStyle(Micra, 22, Color.white)},
        {StyleNames.Description, new FontStyle(Arial, 26, Color.white)},
        {StyleNames.ListHeader, new FontStyle(Arial, 28, Color.white)},
        {StyleNames.TitleOrange, new FontStyle(Arial, 28, Orange)},
        {StyleNames.FilterNameOrange, new FontStyle(Micra, 21, Orange)},
        {StyleNames.Numbers, new FontStyle(Arial, 26, Color.white)},
        {StyleNames.TitleDetails, new FontStyle(Arial, 28, Color.white)},
        {StyleNames.TabHeaderSmall, new FontStyle(Micra, 20, Color.white)},
        {StyleNames.FilterInsideSmallButton, new FontStyle(Micra, 18, Color.white)},
        {StyleNames.SmallTitleOrange, new FontStyle(Micra, 18, Orange)},
        {StyleNames.DescriptionTitleWhite, new FontStyle(Arial, 28, Color.white)},
        {StyleNames.MinimumMicraWhite, new FontStyle(Micra, 18, Color.white)}
    };

    public StyleNames CurrStyle;

    bool _applied = false;

    void Update()
    {
        if (Application.isPlaying && _applied)
            return;

        _applied = true;
        
        var theLabel = GetComponent<UILabel>();
        if (CurrStyle == StyleNames.None || CurrStyle == StyleNames.NotSet || theLabel == null)
            return;

        var currStyle = Styles[CurrStyle];

        if (ApplyScale)
        {
            // Sets all three axes, including z, and replaces whatever scale the object had; a
            // Header label becomes 32 by 32 by 32.
            transform.localScale = Vector3.one * currStyle.Scale;
        }

        if (ApplyColor)
        {
            theLabel.color = currStyle.CurrColor;
        }

        // Loads only when the name differs, to avoid calling Resources.Load every editor frame. A
        // label with no font loads one here.
        if (ApplyFont && (theLabel.font == null || theLabel.font.name != currStyle.FontName))
        {
            // If no such asset exists, the as cast yields null and null is assigned. The null
            // check above then triggers another load on the next editor frame.
            theLabel.font = Resources.Load(FontsFolder + currStyle.FontName, typeof(UIFont)) as UIFont;
        }
    }
}
