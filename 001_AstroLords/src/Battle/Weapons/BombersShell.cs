/*
 * A reusable bombers object that follows its trajectory each update and turns to face away from
 * where it started. The transform is cached when the pooled game object is created, and Update and
 * explosion placement rely on that having run. Its reported position and direction are read from
 * the trajectory at server time.
 */
using Assets.Scripts.AstroLords.Config;
using Battle.TrajectoryMath;
using UnityEngine;

namespace Battle.Weapons
{
	public class BombersShell : Shell, IUpdatable
	{
		private Vector2 _startPoint;
		private Transform _cachedTransform;

		public BombersShell(int id, EntityType inShellType, Trajectory trajectory)
			: base(id, inShellType, trajectory)
		{
			// The start point is captured once, so the heading below is always measured from it.
			_startPoint = trajectory.StartPosition;
		}

		#region IUpdatable explicit implementation

		void IUpdatable.Update(long battleTime)
		{
			if (IsDestroyed)
			{
				Debug.LogWarning("BombersShell was destroyed");
				return;
			}
			_cachedTransform.position = ShellTrajectory.GetAtServerTime();
			var euler = _cachedTransform.eulerAngles;
			// The heading is the angle, in degrees, of the line from the start point to the
			// current position: from (0,0) to (100,100) it is 45.
			euler.z = Mathf.Atan2(_cachedTransform.position.y - _startPoint.y, _cachedTransform.position.x - _startPoint.x) * 180 / Mathf.PI;
			_cachedTransform.eulerAngles = euler;
		}

		#endregion

		#region protected & private methods

		public override void Explode()
		{
			if (IsDestroyed)
			{
				Debug.LogWarning("BombersShell was already destroyed");
				return;
			}

			var explosionObject = BattleResourceContainer.Instance.GetExplosionGameObject(ShellType);
			if (explosionObject != null)
			{
				// The explosion is placed at the drawn transform position, not at the trajectory
				// position.
				explosionObject.transform.position = _cachedTransform.position;
			}

			Destroy();
		}

		protected override PoolItem InitAndInstantiateGameObject(float offset)
		{
			var item = base.InitAndInstantiateGameObject(offset);
			_cachedTransform = item.transform;
			return item;
		}

		protected override PoolItem GetShell()
		{
			return BattleResourceContainer.Instance.GetBombersGameObject();
		}

		#endregion

		#region properties

		public override bool IsSingleUse
		{
			get { return false; }
		}

		public override Vector3 Position
		{
			get { return (Vector3)ShellTrajectory.GetAtServerTime(); }
		}

		public override Vector3 Direction
		{
			// A normalized displacement over the last second of ServerTick time.
			get { return (Vector3)ShellTrajectory.GetDerivativeAtServerTime(); }
		}

		#endregion
	}
}
