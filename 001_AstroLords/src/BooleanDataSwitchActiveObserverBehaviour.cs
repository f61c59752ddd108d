/*
 * Boolean observer: true activates the listen objects and deactivates the disabled objects, and
 * false does the reverse. Null entries in either array are skipped.
 */
using UnityEngine;

public class BooleanDataSwitchActiveObserverBehaviour : BaseDataTypeObserverBehaviour<bool>
{
	[SerializeField]
	private GameObject[] _listenObjects;

	[SerializeField]
	private GameObject[] _disabledObjects;

	protected override void DataHasChanged (string key, bool data)
	{
		base.DataHasChanged(key, data);

		foreach (var listenObject in _listenObjects)
		{
			if (null == listenObject)
			{
				continue;
			}
			listenObject.SetActive(data);
		}

		foreach (var listenObject in _disabledObjects)
		{
			if (null == listenObject)
			{
				continue;
			}
			listenObject.SetActive(!data);
		}
	}
}
