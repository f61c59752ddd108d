using System.Collections;
using UnityEngine;

namespace Battle.Effects.View
{
	/// <summary>
	/// The pooled view of a zone a shell leaves behind (bog, immobilizer field). The prefab is one
	/// unit across; the zone goes back to the pool when its lifetime ends.
	/// </summary>
	public class ZoneEffectView : PoolItem
	{
		public void Init(Vector3 position, int radius, long lifeTimeMs)
		{
			transform.position = position;
			transform.localScale = Vector3.one * (2 * radius);
			StartCoroutine(PushAfter(lifeTimeMs / 1000f));
		}

		private IEnumerator PushAfter(float seconds)
		{
			yield return new WaitForSeconds(seconds);
			Pool.Instance.Push(this);
		}
	}
}
