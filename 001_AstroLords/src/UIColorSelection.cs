/*
 * Hooks this object's own click, mouse-over and mouse-out events to its handler methods by
 * attaching one UIButtonMessage per event at start. The click handler logs whether the linked
 * toggle is checked.
 */
using UnityEngine;

public class UIColorSelection : MonoBehaviour {

    public UIToggle _toggle;
    public UISlicedSprite _sprite;

    Color _before_hover_color;

    public Color _hover_color;

    public Color _unchecked_color;
    public Color _checked_color;

	void Start () {
        // Each event needs its own UIButtonMessage, because one component holds a single trigger
        // and function name. Each function name must match a method name exactly, since the
        // message is delivered by name.
        UIButtonMessage buttonMessage = this.gameObject.AddComponent<UIButtonMessage>();
        buttonMessage.target = this.gameObject;
        buttonMessage.functionName = "OnUnicalUIColorSelection";
        buttonMessage.trigger = UIButtonMessage.Trigger.OnClick;

        buttonMessage = this.gameObject.AddComponent<UIButtonMessage>();
        buttonMessage.target = this.gameObject;
        buttonMessage.functionName = "OnHover";
        buttonMessage.trigger = UIButtonMessage.Trigger.OnMouseOver;

        buttonMessage = this.gameObject.AddComponent<UIButtonMessage>();
        buttonMessage.target = this.gameObject;
        buttonMessage.functionName = "OnOut";
        buttonMessage.trigger = UIButtonMessage.Trigger.OnMouseOut;
	}

    public void OnUnicalUIColorSelection(GameObject section)
    {
        print(_toggle.isChecked);
    }

    public void OnHover(GameObject section)
    {
    }

    public void OnOut(GameObject section)
    {
    }
}
