/*
 * Observer that passes its value down to child observers linked to it as parent. For each child it
 * strips its own path from the child's path, checks that the remaining fields exist on the value,
 * and calls the child's DataChanged with its own key.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class BaseRecursiveDataTypeObserverBehaviour<T> : BaseDataTypeObserverBehaviour<T>
{
	private readonly bool _isTraceTransitions;

	protected override void SetValueToListener(object newValue, GameObject listener)
	{
		base.SetValueToListener (newValue, listener);
				
		// The search includes inactive children, so they also get the value and replay it when
		// enabled.
		var monoBehs = listener.GetComponentsInChildren(typeof(BaseObserverBehaviour), true);
		foreach (BaseObserverBehaviour beh in monoBehs)
		{
			if (!beh.IsReceiveDataFromParent)
			{
				continue;
			}

			tryConvertedValueToObserver(newValue, beh);
		}
	}

	private void tryConvertedValueToObserver(object newValue, BaseObserverBehaviour observer)
	{
		// Its own component and children without a key are skipped.
		if (observer == this || string.IsNullOrEmpty(observer.Key))
		{
			return;
		}

		if (_isTraceTransitions)
		{
			Debug.Log(Key + "=>" + observer.Key + " " + newValue);
		}

		// Key "ship" and child key "ship.hull.hp" give ".hull.hp", which splits to ["", "hull",
		// "hp"]; the empty first entry is removed below.
		var observerEvents = new List<string>(StringUtils.replaceFirst(observer.Key, Key, string.Empty).Split('.'));
		if (observerEvents.Count > 0 && string.IsNullOrEmpty(observerEvents[0]))
		{
			observerEvents.RemoveAt(0);
		}
		
		var subKey = string.Join(".", observerEvents.ToArray());
		if (string.IsNullOrEmpty(subKey))
		{
			observerEvents.Clear();
		}
		
		// A child whose fields are missing on this value is left unchanged.
		if ((observerEvents.Count > 0) && !ClassUtils.isExistFieldsOrPropertiesByKey(observerEvents, newValue))
		{
			return;
		}

		// Passing this observer's key lets the child strip the same prefix and walk only
		// "hull.hp".
		observer.DataChanged(Key, newValue);
	}
}
