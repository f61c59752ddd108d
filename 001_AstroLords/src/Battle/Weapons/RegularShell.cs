/*
 * Base for shells that fly along a trajectory with one or more side-by-side view clones. Each
 * Update reads position and heading from the trajectory at server time and spreads the clones
 * across the heading by their offsets. Destroy spawns one explosion per clone before the base
 * teardown.
 */
using Battle.TrajectoryMath;
using Battle.Weapons;
using UnityEngine;

namespace Battle.Weapons
{
	public class RegularShell :Shell, IUpdatable
	{
		public RegularShell(int shellId, EntityType inShellType, Trajectory trajectory)
		:base(shellId, inShellType, trajectory) {
		}

		public override Vector3 Position
		{
			get {
				// The trajectory is null after Shell.Destroy, so the position is zero from then
				// on.
				if (ShellTrajectory == null) {
					return Vector3.zero;
				}
				return ShellTrajectory.GetAtServerTime();
			}
		}

		public override Vector3 Direction
		{
			get
			{
				Vector2 dir = ShellTrajectory.GetDerivativeAtServerTime();
				// A derivative of length 0.1 or less counts as no heading, and the normalized
				// start-to-end chord is used instead.
				if (dir.sqrMagnitude > 0.01f)
				{
					return dir;
				}

				return (ShellTrajectory.EndPosition - ShellTrajectory.StartPosition).normalized;
			}
		}

		public virtual void Update(long battleTime)
		{
			// PoolItems is null before Init and after Destroy.
			if (PoolItems == null)
			{
				return;
			}

			UpdatePosition(Position, Direction);
		}

		public override void UpdatePosition(Vector2 pos, Vector2 dir)
		{
			Vector2 offset = MathHlp.Rotate90(dir);
			if (PoolItems != null)
			{
				for (int i = 0; i < PoolItems.Count; i++)
				{
					// Each clone sits at its stored offset along MathHlp.Rotate90(dir) and faces
					// along dir, with +z as up.
					Vector3 pos2 = pos + offset * PoolItemsOffsets[i];
					if (PoolItems[i] != null)
					{
						PoolItems[i].transform.position = pos2;
						PoolItems[i].transform.LookAt(pos2 + (Vector3)dir, Vector3.forward);
					}
				}
			}
		}

		public Vector2 GetForwardAtServerTime()
		{
			if( ShellTrajectory == null ) {
				Debug.Log("ShellTrajectory==null");
				// Without a trajectory, a fixed Vector2.one is returned in place of a heading.
				return Vector2.one;
			}
			return ShellTrajectory.GetDerivativeAtServerTime();
		}

		public override void Explode()
		{
			Destroy();
		}

		public override void Destroy()
		{
			// Must come before base.Destroy, which clears PoolItems and the trajectory that
			// Position reads.
			ShowExplosion();

			base.Destroy();
		}
		
		private void ShowExplosion()
		{
			if (PoolItems == null)
				return;
			
			// A zero result selects the Init call with false and no target; any other result is
			// passed on as the target point.
			Vector2 nearShip = BattleInstance.Instance.GetNearObject(Position, 80);
			
			foreach(PoolItem t in PoolItems)
			{
				// One explosion per clone, tinted by the shell's weapon sector; a clone is skipped
				// if no explosion is available.
				var explosionItem = BattleResourceContainer.Instance.GetExplosionGameObject(ShellType);
				if (explosionItem == null)
				{
					continue;
				}

				var eView = explosionItem.GetComponent<ExplosionView>();
				if (eView != null) {
					if (nearShip == Vector2.zero) {
						eView.Init(t.transform.position, false, Vector2.zero);
					} else {
						eView.Init(t.transform.position, true, nearShip);
					}
				}
				SetColor(explosionItem, ShellConfig.GetShellSector(ShellType));
				explosionItem.transform.position = t.transform.position;
			}
		}

		protected override PoolItem GetShell()
		{
			return BattleResourceContainer.Instance.GetRegularShellGameObject(ShellType);
		}

		public override bool IsSingleUse
		{
			get
			{
				return false;
			}
		}
	}
}
