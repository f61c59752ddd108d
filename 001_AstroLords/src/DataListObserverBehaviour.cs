/*
 * Turns an enumerable data value into a column or row of child objects. Each element gets a child
 * made from _prefabItem, placed after the previous child and handed the element through
 * SetValueToListener. Children stay in _items and are reused by index across updates, so only
 * missing ones are created and surplus ones destroyed. When a previous child's bounds measure
 * empty, one coroutine waits 0.3 s, places all children again and refreshes the UIPanel. Init must
 * run before data arrives, because DataHasChanged needs _items.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

public class DataListObserverBehaviour : BaseRecursiveDataTypeObserverBehaviour<object>
{

    [SerializeField]
    bool _isVerticalDirection = true;
    [SerializeField]
    GameObject _prefabItem;
    [SerializeField]
    protected Vector2 _itemOffset;
    [SerializeField]
    float _itemSpaceOffset;
    [SerializeField]
    bool _resetPAnelPosition;

    UIDraggablePanel _dragPanel;

    protected List<GameObject> _items;

    public override void Init()
    {

        // A repeated Init keeps the existing list, so children already built stay tracked and are
        // reused.
        if (_items == null)
        {
            _items = new List<GameObject>();
        }
        _dragPanel = GetComponent<UIDraggablePanel>();

        base.Init();
    }

    public override void Dealloc()
    {
        base.Dealloc();
    }

    public void SetPrefab(GameObject prefab)
    {
        _prefabItem = prefab;
    }

    /// <summary>
    /// Copies the event name, prefab, offsets, spacing and direction. Built children and
    /// AddIndToName are not copied.
    /// </summary>
    public void ApplyForAnother(DataListObserverBehaviour behaviour)
    {
        behaviour.EventName = EventName;
        behaviour._prefabItem = _prefabItem;
        behaviour._itemOffset = _itemOffset;
        behaviour._itemSpaceOffset = _itemSpaceOffset;
        behaviour._isVerticalDirection = _isVerticalDirection;
    }

    protected override void DataHasChanged(string key, object data)
    {
        // An empty key is dropped with no base handling and no rebuild.
        if (key == string.Empty)
        {
            return;
        }
        base.DataHasChanged(key, data);

        GameObject prevItem = null;
        int dataInd = 0;

        if (data != null)
        {
            // The data must be enumerable, or the cast throws.
            foreach (object itemData in (IEnumerable)data)
            {
                // Example: with 3 children and 5 elements, children 3 and 4 are created, and the
                // first three are only moved and refilled.
                if (_items.Count <= dataInd)
                {
                    _items.Add(CreatePrefabByItemData(itemData, dataInd));
                }
                placeItem(_items[dataInd], prevItem);
                prevItem = _items[dataInd];
                SetValueToListener(itemData, prevItem);
                dataInd++;
            }
        }
        
        // Walking backwards keeps RemoveAt indices valid. With 5 children and 2 elements, children
        // 4, 3 and 2 are destroyed. Null data removes every child.
        for (int i = _items.Count - 1; i >= dataInd; i--)
        {
            removeItem(_items[i]);
            _items.RemoveAt(i);
        }
    }

    public void UpdateDataManually(object data)
    {
        // The dot key gets past the empty-key check, so the manual update is not dropped.
        DataHasChanged(".", data);
    }

    [SerializeField]
    bool AddIndToName;

    protected virtual GameObject CreatePrefabByItemData(object itemData, int ind)
    {
        GameObject result = NGUITools.AddChild(gameObject, _prefabItem, false);
        if (AddIndToName)
            result.name = ind.ToString("000") + result.name;
        result.SetActive(true);
        return result;
    }

    protected virtual Bounds calculateRelativeWidgetBounds(Transform trChild)
    {
        return NGUIUtils.CalculateRelativeWidgetBounds(trChild);
    }

    protected virtual void placeItem(GameObject item, GameObject previousItem)
    {
        item.transform.localScale = Vector3.one;
        // Both handlers run, and each returns at once unless it matches _isVerticalDirection.
        handleVerticalItem(item, previousItem);
        handleHorizontalItem(item, previousItem);
    }

    bool _waitAndPlaceAllItemsInProgress = false;

    private void handleVerticalItem(GameObject result, GameObject previousItem)
    {
        if (!_isVerticalDirection)
            return;

        // In vertical mode x is pinned to the offset. The first child sits at offset y, and each
        // later child goes below the previous one.
        GameObjectUtils.setLocalXPosition(result, _itemOffset.x);

        if(null == previousItem)
        {
            GameObjectUtils.setLocalYPosition(result, _itemOffset.y);
            return;
        }

        Bounds bounds = calculateRelativeWidgetBounds(previousItem.transform);
        if (bounds.extents.sqrMagnitude == 0)
        {
            // This child is still placed now, using a height of zero. The delayed pass moves it
            // later.
            WaitAndPlaceAllItems();
        }

        // Example: a previous child at y -10 that is 40 high, with spacing 5, puts this child at
        // -55.
        GameObjectUtils.setLocalYPosition(result, (previousItem.transform.localPosition.y - bounds.size.y - _itemSpaceOffset));
    }

    private void handleHorizontalItem(GameObject result, GameObject previousItem)
    {
        if (_isVerticalDirection)
            return;

        GameObjectUtils.setLocalYPosition(result, _itemOffset.y);

        if (null == previousItem)
        {
            GameObjectUtils.setLocalXPosition(result, _itemOffset.x);
            return;
        }

        Bounds bounds = calculateRelativeWidgetBounds(previousItem.transform);
        if (bounds.extents.sqrMagnitude == 0)
        {
            WaitAndPlaceAllItems();
        }

        // Example: a previous child at x 20 that is 100 wide, with spacing 10, puts this child at
        // 130.
        GameObjectUtils.setLocalXPosition(result, (previousItem.transform.localPosition.x + bounds.size.x + _itemSpaceOffset));
    }

    protected void removeItem(GameObject item)
    {
        NGUITools.Destroy(item);
    }

    void WaitAndPlaceAllItems()
    {
        // Only one pass can be pending. Empty bounds found during that pass return here and do not
        // start another.
        if (_waitAndPlaceAllItemsInProgress)
            return;
        _waitAndPlaceAllItemsInProgress = true;
        // Started on the root's UIRoot, so the coroutine lives with that component. A root without
        // UIRoot throws here.
        transform.root.GetComponent<UIRoot>().StartCoroutine(WaitingAndPlacingItems());
    }

    IEnumerator WaitingAndPlacingItems()
    {
        yield return new WaitForSeconds(0.3f);
        GameObject previousItem = null;
        if (_items == null)
            yield break;
        foreach (GameObject item in _items)
        {
            placeItem(item, previousItem);
            previousItem = item;
        }
        UIPanel panel = GetComponent<UIPanel>();
        if(panel != null)
        {
            panel.Refresh();
        }

        _waitAndPlaceAllItemsInProgress = false;
    }
}
