/*
 * Sets its value on its own object, which passes it down to parent-linked child observers.
 */
using UnityEngine;

public class DataReferenceObserverBehaviour : BaseRecursiveDataTypeObserverBehaviour<object>
{
	protected override void DataHasChanged (string key, object data)
	{
		base.DataHasChanged (key, data);
		
		SetValueToListener (data, gameObject);
	}		
}
