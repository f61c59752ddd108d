/*
 * Sets a UILabel's text from the bound value. Null gives empty text. Otherwise the value is
 * formatted through the localized _format, or the base conversion when there is no format, and
 * then cut to _maxChars. The field is registered as the only listener object.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(UILabel))]
public class LabelObserverBehaviour : DataObserverBehaviour
{
    public bool includeDotsToCharsLeft = true;

    [SerializeField]
    string _format;

    public string Format
    {
        get
        {
            return _format;
        }
        set
        {
            _format = value;
        }
    }

    protected override void SetValueToListener(object newValue, GameObject listener)
    {
        base.SetValueToListener(newValue, listener);
        if (newValue == null)
        {
            NGUIUtils.setText(listener, string.Empty);
            return;
        }
        NGUIUtils.setText(listener, ConvertValue(newValue));
    }

    protected override GameObject[] GetAddedListeners(GameObject listener, String key)
    {
        return new GameObject[] { listener };
    }

    protected override string ConvertValue(object objValue)
    {
        string convertedVal = string.IsNullOrEmpty(_format) ? base.ConvertValue(objValue) : string.Format(AstroLordsLocalization.insertFormattedText(_format), objValue);
        return cutString(convertedVal);
    }

    protected virtual string cutString(string result)
    {
        // A _maxChars of zero or less means no limit, and bracketed [..] runs are kept. When a
        // limit applies, they are stripped before the text is cut.
        return _maxChars <= 0 ? result : StringUtils.cutStringByMaxChars(StringUtils.removeRangeBetween(result, "[", "]"), _maxChars, includeDotsToCharsLeft);
    }
}
