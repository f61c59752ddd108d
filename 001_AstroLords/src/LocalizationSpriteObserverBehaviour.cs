/*
 * Uses _format only when it has at least 2 characters, then resolves the result as a localized
 * image name.
 */
using UnityEngine;

public class LocalizationSpriteObserverBehaviour : SpriteObserverBehaviour
{
    protected override string ConvertValue(object objValue)
    {
        string convertedVal = _format == null || _format.Length < 2 ? base.ConvertValue(objValue) : string.Format(_format, objValue);
        return AstroLordsLocalization.getImageValue(convertedVal);
    }
}
