using UnityEngine;

/// <summary>
/// An object that the Pool hands out and takes back. Pop activates it, Push deactivates it and
/// keeps it for a later Pop of an equal prefab.
/// </summary>
public class PoolItem : MonoBehaviour
{
	/// <summary>
	/// The prefab this item was copied from by the pool; null for a prefab or an item made
	/// elsewhere.
	/// </summary>
	private PoolItem _prefab;

	public bool IsInPool { get; internal set; }

	/// <summary>
	/// Whether item can stand in for this one. By default only copies of the same prefab can.
	/// </summary>
	public virtual bool EqualsTo(PoolItem item)
	{
		return item != null && item.Origin == Origin;
	}

	public virtual void Activate()
	{
		gameObject.SetActive(true);
	}

	public virtual void Deactivate()
	{
		gameObject.SetActive(false);
	}

	private PoolItem Origin
	{
		get { return _prefab != null ? _prefab : this; }
	}

	internal void OnCopiedFrom(PoolItem prefab)
	{
		_prefab = prefab.Origin;
	}
}
