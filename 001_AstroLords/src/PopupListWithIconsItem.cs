/*
 * Renders one dropdown entry: a main and a secondary sprite, a text label, a secondary label
 * filled from a delegate, a selection marker and a background colour. Every part is optional, and
 * each setter skips a part whose reference is unassigned. Show sets all parts at once, and its
 * overload copies another entry's sprite names, text and delegate, which PopupListWithIcons uses
 * to mirror the chosen row in its selected view. The secondary text is read only when a delegate
 * is assigned, so showing fresh text needs another ChangeSecondaryText call.
 */
using System;
using UnityEngine;

public class PopupListWithIconsItem : MonoBehaviour
{
    [SerializeField]
    private UISprite _ico;
    [SerializeField]
    private UISprite _secondaryIco;
    [SerializeField]
    private UILabel _text;
    [SerializeField]
    private UILabel _textSecondary;
    [SerializeField]
    private GameObject _selected;
    [SerializeField]
    private UISprite _back;

    private Func<string> _secondaryText;

    public string AtlasName
    {
        // Empty when there is no main sprite; otherwise the name of that sprite's atlas.
        get { return _ico == null ? string.Empty : _ico.atlas.name; }
    }

    public void Show(string ico, string secondaryIco, string text, Func<string> textSecondary, bool selected)
    {
        if (_ico != null)
        {
            // An empty or null name hides the sprite, but the name is still assigned.
            if (string.IsNullOrEmpty(ico))
            {
                _ico.gameObject.SetActive(false);
            }
            else
            {
                _ico.gameObject.SetActive(true);
            }
            _ico.spriteName = ico;
        }

        if (_secondaryIco != null)
        {
            if (string.IsNullOrEmpty(secondaryIco))
            {
                _secondaryIco.gameObject.SetActive(false);
            }
            else
            {
                _secondaryIco.gameObject.SetActive(true);
            }
            _secondaryIco.spriteName = secondaryIco;
        }

        ChangeText(text);
        ChangeSecondaryText(textSecondary);
        SetSelected(selected);
    }

    public void Show(PopupListWithIconsItem item)
    {
        string ico = item._ico != null ? item._ico.spriteName : string.Empty;
        string secondIco = item._secondaryIco != null ? item._secondaryIco.spriteName : string.Empty;
        string text = item._text != null ? item._text.text : string.Empty;
        // The delegate itself is passed on, so this view invokes it again instead of copying the
        // other label's text.
        var textSecondary = item._secondaryText != null ? item._secondaryText : null;
        // The copy is always shown unselected.
        Show(ico, secondIco, text, textSecondary, false);
    }

    public void ChangeText(string text)
    {
        if (_text != null)
        {
            _text.text = text;
        }
    }

    public void ChangeSecondaryText(Func<string> text)
    {
        // A null delegate is stored but leaves the label's current text in place.
        _secondaryText = text;
        if (_textSecondary != null && text != null)
        {
            _textSecondary.text = text.Invoke();
        }
    }

    public void SetSelected(bool selected)
    {
        if (_selected != null)
        {
            _selected.SetActive(selected);
        }
    }

    public void SetColor(Color color)
    {
        if (_back != null)
        {
            _back.color = color;
        }
    }
}
