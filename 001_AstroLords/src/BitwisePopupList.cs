/*
 * A popup list where several entries can be selected at once; the selection is a bit mask. Entry 0
 * stands for "all", and each entry n ≥ 1 maps to bit n-1. SetItems turns a single chosen index
 * into a mask. Clicks toggle bits and then report the change.
 */
using System.Collections.Generic;
using UnityEngine;

using System;
using System.Collections;
using Object = UnityEngine.Object;

public class BitwisePopupList : PopupListWithIcons
{

    private int _all;
    
    public override bool IsSelected(int i)
    {
        return ItemSelected(i);
    }
    
    /// <summary>
    /// Replaces the base Awake without calling it, so the only setup is hiding the prefab.
    /// </summary>
    protected override void Awake()
    {
        _popupPrefab.gameObject.SetActive(false);
    }

    protected override bool ItemSelected(int item)
    {
        // "All" reads as selected only when the mask equals _all exactly, not when just some bits
        // are set.
        if(item == 0)
        return _selectedInd == _all;

        return (_selectedInd & (1 << (item-1))) != 0;
    }

    public override void SetItems(List<string> icons, List<string> secondaryIcons, List<string> texts,List<Func<string>> secondaryTexts, int selected, ArrayList items)
    {
        // _all gets one bit per entry after "all". With 4 texts the loop sets bits 0 to 2, so _all
        // = 7.
        _all = 0;
        for (int i = 0; i < texts.Count-1; i++)
        {
            _all += (1 << (i&31));
        }

        // Incoming 0 means select everything; n selects only bit n-1, so selected = 3 becomes mask
        // 4.
        if (selected == 0)
            selected = _all;
        else
            selected = (1 << (selected - 1));
        base.SetItems(icons, secondaryIcons,texts,secondaryTexts,selected, items);
    }

    public override void OnItemClicked(GameObject target)
	{
        if(Locked)
            return;

	    int item = -1;
	    for (int i = 0; i < _itemsInPopup.Count; i++)
	    {
	        if (_itemsInPopup[i].gameObject == target)
	        {
	            item = i;
	            break;
	        }
	    }

        if(item == -1)
            return;

        if (item == 0)
        {
            // Clicking "all" clears a non-empty mask and fills an empty one.
            if (_selectedInd != 0)
                SetSelected(0);
            else
                SetSelected(_all);
        }
        else
        {
            // XOR flips one entry's bit and leaves the others as they are.
            SetSelected(_selectedInd ^ (1 << (item-1)));
        }

        SendSelectionChanged();
    }
}
