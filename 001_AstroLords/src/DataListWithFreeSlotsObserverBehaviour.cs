/*
 * Builds the per-element children like the base list, but without the base empty-key check. It
 * then adds blank slots until the total reaches the integer held by the DataObserverBehaviour on
 * this object. Free slots are destroyed and recreated on every update. Afterwards a Reposition
 * message goes up the hierarchy and to this object, so layout components can rearrange the new
 * set.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Список, после элементов которого добавляются свободные слоты.
/// Общее количество слотов берётся из DataObserverBehaviour на том же объекте.
/// </summary>
[RequireComponent(typeof(DataObserverBehaviour))]
public sealed class DataListWithFreeSlotsObserverBehaviour : DataListObserverBehaviour
{
    [SerializeField]
    GameObject _freeSlotPrefab;

    List<GameObject> _freeSlotsItems;

    public override void Init()
    {
        _freeSlotsItems = new List<GameObject>();
        base.Init();
    }

    public override void Dealloc()
    {
        _freeSlotsItems.Clear();
        _freeSlotsItems = null;
        base.Dealloc();
    }

    protected override void DataHasChanged(string key, object data)
    {
        GameObject prevItem = null;
        int dataInd = 0;
        bool isListContainerChanged = false;

        if (data != null)
        {
            foreach (object itemData in (IEnumerable)data)
            {
                if(_items.Count <= dataInd)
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

        for (int i = _items.Count - 1; i >= dataInd; i--)
        {
            isListContainerChanged = true;
            removeItem(_items[i]);
            _items.RemoveAt(i);
        }

        // Unboxing needs the stored value to be a boxed int, or it throws InvalidCastException.
        int freeSlots = (int)GetComponent<DataObserverBehaviour>().GetData;
        foreach (GameObject item in _freeSlotsItems)
        {
            // Destroy waits until the end of the frame, so the old slots are deactivated first to
            // hide them at once.
            item.SetActive(false);
            GameObject.Destroy(item);
        }

        _freeSlotsItems.Clear();

        // Example: a total of 5 with 3 elements adds 2 slots. A total at or below the element
        // count adds none.
        for (int i = 0; i < freeSlots - _items.Count; i++)
        {
            _freeSlotsItems.Add(NGUITools.AddChild(gameObject, _freeSlotPrefab, false));
        }
        SendMessageUpwards("Reposition", SendMessageOptions.DontRequireReceiver);
        SendMessage("Reposition", SendMessageOptions.DontRequireReceiver);
    }
}
