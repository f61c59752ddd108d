/*
 * Activates every listed object when the bound data is non-null, and deactivates them when it is
 * null.
 */
using UnityEngine;

public class DataEnabledObserverBehaviour : BaseDataObserverBehaviour
{
	[SerializeField]
	private GameObject[] _listenObjects;

	protected override void DataHasChanged (string key, object data)
	{
		base.DataHasChanged (key, data);

		foreach (var listenObject in _listenObjects)
		{
			listenObject.SetActive(!(null == data));
		}
	}
}
