using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One pool for every scene. Pop hands out a free item equal to the prefab, or a new copy; Push
/// takes an item back. Free items wait, inactive, under the pool's object, which outlives scene
/// loads.
/// </summary>
public class Pool : MonoBehaviour
{
	private static Pool _instance;

	private readonly List<PoolItem> _free = new List<PoolItem>();
	private readonly List<PoolItem> _used = new List<PoolItem>();

	public static Pool Instance
	{
		get
		{
			if (_instance == null)
			{
				var go = new GameObject("Pool");
				DontDestroyOnLoad(go);
				_instance = go.AddComponent<Pool>();
			}
			return _instance;
		}
	}

	public PoolItem Pop(PoolItem prefab)
	{
		if (prefab == null)
		{
			return null;
		}
		PoolItem item = null;
		for (int i = _free.Count - 1; i >= 0; i--)
		{
			if (_free[i] == null)
			{
				_free.RemoveAt(i);
			}
			else if (prefab.EqualsTo(_free[i]))
			{
				item = _free[i];
				_free.RemoveAt(i);
				break;
			}
		}
		if (item == null)
		{
			item = (PoolItem)Instantiate(prefab);
			item.OnCopiedFrom(prefab);
			item.transform.parent = transform;
		}
		item.IsInPool = false;
		_used.Add(item);
		item.Activate();
		return item;
	}

	/// <summary>
	/// An item already in the pool, or null, is left as it is.
	/// </summary>
	public void Push(PoolItem item)
	{
		if (item == null || item.IsInPool)
		{
			return;
		}
		_used.Remove(item);
		item.Deactivate();
		item.transform.parent = transform;
		item.IsInPool = true;
		_free.Add(item);
	}

	/// <summary>
	/// Takes back every item handed out and still alive.
	/// </summary>
	public void ReturnAllItems()
	{
		foreach (PoolItem item in _used.ToArray())
		{
			Push(item);
		}
	}

	private void OnDestroy()
	{
		if (_instance == this)
		{
			_instance = null;
		}
	}
}
