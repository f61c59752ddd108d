/*
 * Shows _emptyListGO exactly when the observed data has no items, counting by enumeration. Null
 * data leaves the object's state unchanged.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class EmptyListObserver : BaseRecursiveDataTypeObserverBehaviour<System.Object> 
{
	[SerializeField]
	GameObject _emptyListGO;
	
	#region implemented abstract members of BaseRecursiveDataTypeObserverBehaviour
	
	protected override void DataHasChanged(string key, object data)
	{
		if(data != null)
		{
			// data is cast to IEnumerable, so a non-enumerable value throws InvalidCastException.
			// Count walks the whole sequence just to compare with 0.
			GameObjectUtils.setActive(_emptyListGO, Count((IEnumerable)data) == 0);
		}
	}
	bool IsEmpty(IEnumerable en)
	{
	    foreach (var item in en)
	    {
	        return false;
	    }
	    return true;
	}

	int Count(IEnumerable en)
	{
		int result = 0;
		foreach (var item in en)
	    {
	        result++;
	    }
	    return result;
	}
	#endregion
}
