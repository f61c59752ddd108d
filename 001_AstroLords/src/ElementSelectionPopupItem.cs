using System;
using UnityEngine;

/// <summary>
/// Fills one entry of the selection list: a name label, a secondary label computed from a function,
/// main and secondary icons from the named atlas, and a checked marker. The value is kept for
/// subclasses. Each view field is optional and is skipped when unassigned.
/// </summary>
public class ElementSelectionPopupItem : MonoBehaviour
{
    [SerializeField]
    protected UILabel _name;

    [SerializeField]
    protected UILabel _secondaryName;
    
    [SerializeField]
    protected UISprite _ico;

    [SerializeField]
    protected UISprite _secondaryIco;

    [SerializeField]
    protected GameObject _checkedParent;

    protected object _value;

    public virtual void Show(string name, Func<string> secondaryName, string ico, string secondaryIco, object value, string atlasName, bool isChecked)
    {
        _value = value;
        if (_name != null)
        {
            _name.text = name;
        }

        if (_secondaryName != null)
        {
            if (secondaryName != null)
            {
                // The secondary name is evaluated once here, so its text stays fixed until Show is
                // called again.
                _secondaryName.text = secondaryName();
            }
            else
            {
                _secondaryName.text = string.Empty;
            }
        }
        if (_ico != null)
        {
            _ico.atlas = AtlasManager.GetAtlasByName(atlasName);
            _ico.spriteName = ico;
            // ClampSprite is enabled only when the sprite exists in the atlas; otherwise it is
            // switched off and the scale is reset to 1, so a missing icon keeps no clamped size.
            // Both branches expect a ClampSprite component on the icon.
            if (_ico.atlas != null && _ico.atlas.GetSprite(ico) != null)
            {
                _ico.GetComponent<ClampSprite>().enabled = true;
            }
            else
            {
                _ico.GetComponent<ClampSprite>().enabled = false;
                _ico.transform.localScale = Vector3.one;
            }
        }
        if (_secondaryIco != null)
        {
            _secondaryIco.atlas = AtlasManager.GetAtlasByName(atlasName);
            _secondaryIco.spriteName = secondaryIco;
            // The secondary icon is shown only if its sprite name is found in the atlas.
            _secondaryIco.gameObject.SetActive(_secondaryIco.atlas != null && _secondaryIco.atlas.GetSprite(secondaryIco) != null);
        }
        if (_checkedParent != null)
        {
            _checkedParent.SetActive(isChecked);
        }
    }
}
