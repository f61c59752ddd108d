/*
 * Rebuilds the children like the base list, then asks layouts to reposition and calls
 * UITable.Reposition directly when a UITable is present. When ResetPanelPosition is set,
 * ResetPosition goes up at once and again 0.5 s later through Invoke. Sections close only when the
 * data object differs from the previous one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Список, который после обновления перестраивает UITable, сбрасывает позицию панели
/// и при смене данных закрывает все секции.
/// </summary>
public sealed class ExtendedDataListObserverBehaviour : DataListObserverBehaviour
{
    private object prevData;

    public bool ResetPanelPosition = true;

    [SerializeField]
    bool _dontCloseOnUpdate;

    protected override void DataHasChanged(string key, object data)
    {
        GameObject prevItem = null;
        var dataInd = 0;
        var isListContainerChanged = false;

        if (data != null)
        {
            foreach (var itemData in (IEnumerable)data)
            {
                if (_items.Count <= dataInd)
                {
                    isListContainerChanged = true;
                    _items.Add(CreatePrefabByItemData(itemData, dataInd));
                }
                placeItem(_items[dataInd], prevItem);
                prevItem = _items[dataInd];
                SetValueToListener(itemData, prevItem);
                dataInd++;
            }
        }

        for (var i = _items.Count - 1; i >= dataInd; i--)
        {
            isListContainerChanged = true;
            removeItem(_items[i]);
            _items.RemoveAt(i);
        }
        SendMessageUpwards("Reposition", SendMessageOptions.DontRequireReceiver);
        SendMessage("Reposition", SendMessageOptions.DontRequireReceiver);

        // Called directly, after the Reposition messages, so the table is laid out with the
        // current children.
        if (GetComponent<UITable>() != null)
        {
            GetComponent<UITable>().Reposition();
        }

        if (ResetPanelPosition)
        {
            SendMessageUpwards("ResetPosition", SendMessageOptions.DontRequireReceiver);
            // Invoke finds ResetPanel by name, so renaming that method stops the second reset.
            Invoke("ResetPanel", 0.5f);
        }

        // The check compares references, so changing the same collection in place keeps the
        // sections open.
        if (prevData != data && !_dontCloseOnUpdate)
        {
            SendMessage("CloseAllSections", SendMessageOptions.DontRequireReceiver);
        }
        prevData = data;
    }
    void ResetPanel()
    {
        SendMessageUpwards("ResetPosition", SendMessageOptions.DontRequireReceiver);
    }
}
