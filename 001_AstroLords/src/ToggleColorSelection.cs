/*
 * Colors a "back" UISlicedSprite under each listed section on click and hover. Start adds three
 * UIButtonMessage components per section, calling OnClick, OnHover and OnOut here. The clicked
 * section's color comes from its UIToggle state: OnClick stores it in _before_hover_color, and
 * OnOut writes it back when the pointer leaves.
 */
using UnityEngine;
using System.Collections.Generic;

public class ToggleColorSelection : MonoBehaviour {
    [SerializeField]
    public List<GameObject> _unicalListSections;

    /// <summary>
    /// One slot shared by all sections. OnHover overwrites it with the hovered sprite's color, and
    /// OnOut writes it to whichever section the pointer leaves.
    /// </summary>
    private Color _before_hover_color;

    public bool hover_on_checked = false;
    public Color _hover_color;
    public Color _unchecked_color;
    public Color _checked_color;

    void Start() {
        foreach (var section in _unicalListSections) {
            var buttonmessage = section.AddComponent<UIButtonMessage>();

            buttonmessage.target = this.gameObject;
            buttonmessage.functionName = "OnClick";
            buttonmessage.trigger = UIButtonMessage.Trigger.OnClick;

            buttonmessage = section.AddComponent<UIButtonMessage>();

            buttonmessage.target = this.gameObject;
            buttonmessage.functionName = "OnHover";
            buttonmessage.trigger = UIButtonMessage.Trigger.OnMouseOver;

            buttonmessage = section.AddComponent<UIButtonMessage>();

            buttonmessage.target = this.gameObject;
            buttonmessage.functionName = "OnOut";
            buttonmessage.trigger = UIButtonMessage.Trigger.OnMouseOut;
        }
    }

    public void OnClick(GameObject section) {
        // The clicked section is never recolored here. Its checked or unchecked color is only
        // recorded from its UIToggle at the time of the message and appears when OnOut restores
        // it. Every other section is set to unchecked.
        foreach (var unical_sec in _unicalListSections) {

            if (section == unical_sec) {
                if (unical_sec.GetComponent<UIToggle>().isChecked) { 
                    _before_hover_color = _checked_color;
                }
                else if (!unical_sec.GetComponent<UIToggle>().isChecked) {
                    _before_hover_color = _unchecked_color;
                }
            }
            else {
                UISlicedSprite uisprite = unical_sec.transform.FindChild("back").GetComponent<UISlicedSprite>();
                uisprite.color = _unchecked_color;
            }
        }
    }

    public void OnHover(GameObject section) {
        UISlicedSprite uisprite = section.transform.FindChild("back").GetComponent<UISlicedSprite>();
        // Saved before the hover color is applied so that OnOut can put it back.
        _before_hover_color = uisprite.color;
        // When hover_on_checked is true, no hover color is applied at all. When it is false, a
        // sprite already showing _checked_color is left alone.
        if (!hover_on_checked && uisprite.color != _checked_color) {
            uisprite.color = _hover_color;
        }

    }

    public void OnOut(GameObject section) {
        UISlicedSprite uisprite = section.transform.FindChild("back").GetComponent<UISlicedSprite>();
            // If OnClick ran between hover and out, the restored value is the click result rather
            // than the color seen on hover.
            uisprite.color = _before_hover_color;
    }
}
