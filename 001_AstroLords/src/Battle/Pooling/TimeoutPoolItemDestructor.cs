using System.Collections;
using UnityEngine;

/// <summary>
/// A pooled effect that goes back to the pool by itself _timeToLive seconds after each Pop.
/// </summary>
public class TimeoutPoolItemDestructor : PoolItem
{
	[SerializeField]
	private float _timeToLive = 5;

	public override void Activate()
	{
		base.Activate();
		StartCoroutine(PushAfterTimeout());
	}

	private IEnumerator PushAfterTimeout()
	{
		yield return new WaitForSeconds(_timeToLive);
		Pool.Instance.Push(this);
	}
}
