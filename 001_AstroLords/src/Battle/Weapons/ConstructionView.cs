/*
 * Base for battle constructions. Init sets identity, position and facing, the per-battle-time
 * Update from IUpdatable is forwarded to the overridable UpdateConstruction hook, and Destroy
 * returns the object to the pool once.
 */
using UnityEngine;

namespace Battle.Weapons
{
	public class ConstructionView : PoolItemByName, IUpdatable
	{
		private static long _lastIdOnClient = 0L;

		public long Id { get; private set; }

		public long ParentShellId { get; private set; }

		public bool IsDestroyed { get; protected set; }

		void IUpdatable.Update(long battleTime)
		{
			UpdateConstruction(battleTime);
		}

		protected virtual void Init(long id, long parentShellId, Vector3 pos, Vector3 dir)
		{
			Id = id;
			ParentShellId = parentShellId;
			base.transform.position = pos;
			// Faces along dir, using world forward (z) as the up vector.
			base.transform.LookAt(pos + dir, Vector3.forward);
			IsDestroyed = false;
		}

		public virtual void Destroy()
		{
			// Repeated calls return early, so the object is pushed to the pool only once per Init.
			if (IsDestroyed)
			{
				return;
			}
			IsDestroyed = true;
			Pool.Instance.Push(this);
		}

		protected virtual void UpdateConstruction(long battleTime)
		{
		}

		public static long GetNextIdOnClient()
		{
			// Client-made ids count down from zero and come out as -1, -2, -3 and so on, so they
			// stay negative.
			_lastIdOnClient--;
			return _lastIdOnClient;
		}
	}
}
