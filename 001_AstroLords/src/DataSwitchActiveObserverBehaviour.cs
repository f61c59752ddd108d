/*
 * Adds an inverse list to DataEnabledObserverBehaviour: these objects are active only while data
 * is null.
 */
using UnityEngine;

public class DataSwitchActiveObserverBehaviour : DataEnabledObserverBehaviour
{
	[SerializeField]
	private GameObject[] _disabledObjects;

	protected override void DataHasChanged (string key, object data)
	{
		base.DataHasChanged (key, data);

		foreach (var disabledObject in _disabledObjects)
		{
			disabledObject.SetActive(null == data);
		}	
	}	
}
