/*
 * Color strings for warning, normal, stabilized and selected text, read from localization on every
 * access rather than stored, so they follow the loaded localization.
 */
using UnityEngine;

public static class TextColorsConstants
{
    public static string kWarningText
    {
        get => AstroLordsLocalization.getValue("APP_TEXT_COLORS_WARNING");
    }

    public static string kNormalText
    {
        get => AstroLordsLocalization.getValue("APP_TEXT_COLORS_NORMAL");
    }

    public static string kStabilizedText
    {
        get => AstroLordsLocalization.getValue("APP_TEXT_COLORS_STABILIZED");
    }

    public static string kSelectedText
    {
        get => AstroLordsLocalization.getValue("APP_TEXT_COLORS_SELECTED");
    }
}
