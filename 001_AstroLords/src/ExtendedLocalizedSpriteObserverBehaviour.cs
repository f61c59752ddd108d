/*
 * Sprite observer with an empty makePixelPerfect. When _format has at least two characters, it
 * formats the value into a localization key and returns that localized text.
 */
using UnityEngine;

public class ExtendedLocalizedSpriteObserverBehaviour : SpriteObserverBehaviour
{
	protected override void makePixelPerfect ()
	{
	}

    protected override string ConvertValue(object objValue)
    {
        if (_format == null || _format.Length < 2)
        {
            return base.ConvertValue(objValue);
        }

        // The value is placed into _format, wrapped as "{key:...}" and resolved through
        // AstroLordsLocalization.
        return AstroLordsLocalization.insertFormattedText("{key:" + string.Format(_format, objValue) + "}");
    }
}
