/*
 * Colors a row of tab sprites: one tab is active, the others are inactive, and non-active tabs get
 * a hover tint. Start attaches three UIButtonMessage components to each sprite's parent, so
 * clicks, hover and hover-out on that parent call back into this script. It then paints every tab
 * inactive and the default tab active. Buttons are matched to sprites by looking up the sprite on
 * the button or its children in _sprites, so each listed sprite's parent should be its button
 * object. The active tab is remembered as that parent in _defaultActive, and the hover handlers
 * skip it.
 */
using UnityEngine;
using System.Collections.Generic;

public class TabToggleColor :   MonoBehaviour
{
    public enum typeOfColor
    {
        INACTIVE,
        HOVER,
        ACTIVE
    }

    [SerializeField, Tooltip("Active by default")]
    GameObject _defaultActive;

    [SerializeField]
    private Color _inactiveColor = new Color(0.72f, 0.72f, 0.72f);

    [SerializeField]
    private Color _hoverColor = new Color(0.87f, 0.87f, 0.87f);

    [SerializeField]
    private Color _activeColor = new Color(1f, 1f, 1f);

    [SerializeField, Tooltip("All Sprites in Scroll Bar")]
    List<UISprite> _sprites = new List<UISprite>();

    public void OnClick(GameObject button)
    {
        //Change All Button`s GRAY COLOR by default     
        this.ResetAll();

        //get Clicked button index
        int index = this.GetChildSpriteIndex(button);
        SetSelectedInd(index);
    }

    public void SetSelectedInd(int selectedInd) 
    {
        // An index of -1, which comes from a button whose sprite is not listed, and any
        // out-of-range index change nothing. Because OnClick resets every tab first, such a click
        // leaves all tabs inactive.
        if(-1 != selectedInd && selectedInd < _sprites.Count)
        {
            this.ChangeButtonColor(_sprites[selectedInd], typeOfColor.ACTIVE);
            // The parent is stored rather than the sprite, so OnHover and OnOut can compare it
            // with the button object they receive.
            _defaultActive = _sprites[selectedInd].transform.parent.gameObject;
        }
    }

    public void OnHover(GameObject button)
    {
        if(button != this._defaultActive)
            this.ChangeButtonColor(_sprites[this.GetChildSpriteIndex(button)], typeOfColor.HOVER);
    }

    public void OnOut(GameObject button)
    {
        if(button != this._defaultActive)
            this.ChangeButtonColor(_sprites[this.GetChildSpriteIndex(button)], typeOfColor.INACTIVE);
    }
    

    // Use this for initialization
    void Start()
    {
        foreach (UISprite sprite in _sprites)
        {
            UIButtonMessage click = sprite.transform.parent.gameObject.AddComponent<UIButtonMessage>();
            click.target = this.gameObject;
            click.functionName = "OnClick";
            click.trigger = UIButtonMessage.Trigger.OnClick;

            UIButtonMessage hover = sprite.transform.parent.gameObject.AddComponent<UIButtonMessage>();
            hover.target = this.gameObject;
            hover.functionName = "OnHover";
            hover.trigger = UIButtonMessage.Trigger.OnMouseOver;

            UIButtonMessage hoverOut = sprite.transform.parent.gameObject.AddComponent<UIButtonMessage>();
            hoverOut.target = this.gameObject;
            hoverOut.functionName = "OnOut";
            hoverOut.trigger = UIButtonMessage.Trigger.OnMouseOut;
        }

        ResetAll();
        if (null == this._defaultActive)
            return;
        // The default may be the button or the sprite itself, since GetChildSpriteIndex checks the
        // object first and then its children.
        int index = this.GetChildSpriteIndex(this._defaultActive);
        if (this._sprites.Count > index && index >= 0)
            this.ChangeButtonColor(this._sprites[index], typeOfColor.ACTIVE);
    }

    //=========================================================================
    void ResetAll()
    {
        foreach (UISprite sprite in _sprites)
        {
            this.ChangeButtonColor(sprite, typeOfColor.INACTIVE);
        }
    }

    int GetChildSpriteIndex(GameObject parent)
    {
        // The object's own sprite wins over child sprites; the result is -1 when the sprite found
        // is not in _sprites.
        UISprite activeSprite = parent.GetComponent<UISprite>();
        if( activeSprite == null )
            activeSprite = parent.GetComponentInChildren<UISprite>();
        return _sprites.IndexOf(activeSprite);
    }


    void ChangeButtonColor(UISprite activeSprite, typeOfColor usage)
    {
        switch (usage)
        {
            case typeOfColor.ACTIVE:
                activeSprite.color = _activeColor;
                break;
            case typeOfColor.INACTIVE:
                activeSprite.color = _inactiveColor;
                break;
            case typeOfColor.HOVER:
                activeSprite.color = _hoverColor;
                break;
        }
    }

}
