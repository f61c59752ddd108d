/*
 * An observer that receives DataChanged calls with a key and data, and reports its Key, Depth and
 * dealloc state.
 */
using UnityEngine;

public interface IDataObserver
{
	string Key { get; }

	string name { get; }

	ObserverLinkType observerLinkType { get; set; }

	int Depth { get; }

	bool isDealloced { get; }

	GameObject gameObject { get; }

	void DataChanged(string key, object data);

	void Dealloc();
}
