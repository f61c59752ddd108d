/*
 * Treats the converted value as a localization key and cuts the localized text. cutString is
 * disabled here, so base.ConvertValue returns the key uncut.
 */
using UnityEngine;

[RequireComponent(typeof(UILabel))]
public class LocalizationLabelObserverBehaviour : LabelObserverBehaviour
{
    protected override string ConvertValue(object objValue)
    {
        string convertedVal = AstroLordsLocalization.getValue(base.ConvertValue(objValue));
        return _maxChars <= 0 ? convertedVal : StringUtils.cutStringByMaxChars(StringUtils.removeRangeBetween(convertedVal, "[", "]"), _maxChars, true);
    }

    protected override string cutString(string result)
    {
        return result;
    }
}
