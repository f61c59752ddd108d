/*
 * Builds children like the base list, but without the base empty-key check. Each element goes to
 * the child's BaseObserverBehaviour through DataChanged under that behaviour's own Key, rather
 * than through SetValueToListener. Every prefab instance needs a BaseObserverBehaviour, or the
 * call throws. Reposition is sent up the hierarchy and to this object at the end.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

public sealed class SectorDataListObserverBehaviour : DataListObserverBehaviour
{
	protected override void DataHasChanged(string key, object data)
	{
		GameObject prevItem = null;

		int dataInd = 0;
		bool isListContainerChanged = false;
		
		if (data != null)
        {
            IEnumerable listeners = (IEnumerable)data;
            foreach (object itemData in listeners)
            {
                if (_items.Count <= dataInd)
                {
                    isListContainerChanged = true;
                    _items.Add(CreatePrefabByItemData(itemData, dataInd));
                }
                placeItem(_items[dataInd], prevItem);
                prevItem = _items[dataInd];
                BaseObserverBehaviour behaviour = prevItem.GetComponent<BaseObserverBehaviour>();
                // The item's own key is used so the item reacts as if its bound key had changed to
                // this element.
                behaviour.DataChanged(behaviour.Key, itemData);

                dataInd++;
            }
        }
        
        for (int i = _items.Count - 1; i >= dataInd; i--)
        {
            isListContainerChanged = true;
            removeItem(_items[i]);
            _items.RemoveAt(i);
        }

        SendMessageUpwards("Reposition", SendMessageOptions.DontRequireReceiver);
        SendMessage("Reposition", SendMessageOptions.DontRequireReceiver);
	}
}
