/*
 * Colors a group of sections so that one shows _checked_color and the rest _unchecked_color.
 * OnUnicalUIColorSelection finds each sprite in one of two ways: with by_name set, as a
 * UISlicedSprite on the child named "back"; otherwise as the first sliced or tiled sprite found by
 * GetComponentInChildren, chosen by spriteType. OnEnable applies the selection to sections whose
 * UIToggle starts checked. The hover handlers act only when by_name is set, and they use
 * AuctionConstants colors.
 */
using UnityEngine;
using System.Collections.Generic;

public class UnicalUIColorSelection : MonoBehaviour {
    [SerializeField]
    public List<GameObject> _unicalListSections;

    private Color _before_hover_color;

    public enum SpriteType {
        TiledSprite,
        SlicedSprite
    }

    /// <summary>
    /// Selects lookup by the "back" child and also gates OnHover and OnOut. When it is false,
    /// spriteType decides which sprite component is searched.
    /// </summary>
    public bool by_name = false;

    /// <summary>
    /// When true, OnHover applies no hover color at all.
    /// </summary>
    public bool hover_on_checked = false;

    public Color _hover_color;

    public Color _unchecked_color;

    public Color _checked_color;

    /// <summary>
    /// Ignored while by_name is true.
    /// </summary>
    public SpriteType spriteType = SpriteType.SlicedSprite;

    // Use this for initialization
    void Start() {

    }

    public void OnUnicalUIColorSelection(GameObject section) {
        if (by_name) {
            foreach (var unical_sec in _unicalListSections) {
                // Comparison is by object, so a GameObject not in the list leaves every listed
                // section unchecked.
                if (section == unical_sec) {
                    unical_sec.transform.FindChild("back").GetComponent<UISlicedSprite>().color = _checked_color;
                    _before_hover_color = _checked_color;
                }
                else {
                    UISlicedSprite uisprite = unical_sec.transform.FindChild("back").GetComponent<UISlicedSprite>();
                    uisprite.color = _unchecked_color;
                }
            }
        }
        else {
            switch (spriteType) {
                case SpriteType.SlicedSprite:
                    foreach (var unical_sec in _unicalListSections) {
                        if (section == unical_sec) {
                            // GetComponentInChildren checks the section itself first and then its
                            // active children, taking the first match.
                            unical_sec.GetComponentInChildren<UISlicedSprite>().color = _checked_color;
                            _before_hover_color = _checked_color;
                        }
                        else {
                            UISlicedSprite uisprite = unical_sec.GetComponentInChildren<UISlicedSprite>();
                            uisprite.color = _unchecked_color;
                        }
                    }
                    break;
                case SpriteType.TiledSprite:
                    foreach (var unical_sec in _unicalListSections) {
                        if (section == unical_sec) {
                            unical_sec.GetComponentInChildren<UITiledSprite>().color = _checked_color;
                            _before_hover_color = _checked_color;
                        }
                        else {
                            UITiledSprite uisprite = unical_sec.GetComponentInChildren<UITiledSprite>();
                            uisprite.color = _unchecked_color;
                        }
                    }
                    break;
            }
        }
    }

    public void OnHover(GameObject section) {
        if (by_name) {
            UISlicedSprite uisprite = section.transform.FindChild("back").GetComponent<UISlicedSprite>();
            _before_hover_color = uisprite.color;
            if (!hover_on_checked && uisprite.color != _checked_color) {
                // Hover uses AuctionConstants.SlotCheckedColor rather than _hover_color, and only
                // on sprites not already showing _checked_color.
                uisprite.color = AuctionConstants.SlotCheckedColor;

            }
        }
    }

    public void OnOut(GameObject section) {
        if (by_name) {
            UISlicedSprite uisprite = section.transform.FindChild("back").GetComponent<UISlicedSprite>();
            // Leaving always applies SlotUnCheckedColor, including on the selected section. The
            // color saved by OnHover is not used here.
            uisprite.color = AuctionConstants.SlotUnCheckedColor;
        }
    }

    /// <summary>
    /// Runs on every enable. Each section whose UIToggle has startsChecked is selected in list
    /// order, so if several start checked, the last one wins.
    /// </summary>
    void OnEnable() {
        for (int index = 0; index < _unicalListSections.Count; index++) {
            // Null entries and sections without a UIToggle are skipped.
            if (_unicalListSections[index] == null)
                continue;

            UIToggle tog = _unicalListSections[index].GetComponent<UIToggle>();
            if (tog == null)
                continue;

            if (tog.startsChecked)
                OnUnicalUIColorSelection(tog.gameObject);

        }
    }
}
