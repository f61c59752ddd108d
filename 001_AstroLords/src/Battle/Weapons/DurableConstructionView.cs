/*
 * Adds an end time to a construction. On the first update whose battle time is past that end time,
 * the construction destroys itself through the pooled Destroy.
 */
using UnityEngine;

namespace Battle.Weapons
{
	public class DurableConstructionView : ConstructionView
	{
		private long _endTime;

		protected void InitDurableConstructionView(long id, long parentShellId, Vector3 pos, Vector3 direction, long endTime)
		{
			_endTime = endTime;
			Init(id, parentShellId, pos, direction);
		}

		protected override void UpdateConstruction(long battleTime)
		{
			base.UpdateConstruction(battleTime);
			// The comparison is strict, so at a battle time equal to _endTime the construction
			// still stays.
			if (!base.IsDestroyed && battleTime > _endTime)
			{
				Destroy();
			}
		}
	}
}
