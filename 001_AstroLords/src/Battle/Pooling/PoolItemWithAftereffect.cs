using UnityEngine;

/// <summary>
/// A pooled effect that leaves an aftereffect where it stood when it goes back to the pool; the
/// aftereffect is pooled too and goes back by its own timeout.
/// </summary>
public class PoolItemWithAftereffect : PoolItem
{
	[SerializeField]
	private TimeoutPoolItemDestructor _aftereffect;

	public override void Deactivate()
	{
		if (_aftereffect != null)
		{
			PoolItem aftereffect = Pool.Instance.Pop(_aftereffect);
			aftereffect.transform.position = transform.position;
			aftereffect.transform.rotation = transform.rotation;
		}
		base.Deactivate();
	}
}
