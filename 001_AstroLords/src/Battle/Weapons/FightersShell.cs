/*
 * Moves a fighters view along its trajectory each Update and turns it in the plane to face away
 * from the launch point. The transform is cached when the view is created, so Update and Explode
 * rely on Init having run. Explode puts an explosion at the last drawn position and then destroys
 * the shell.
 */
using Battle.TrajectoryMath;
using Battle.Weapons;
using UnityEngine;

namespace Battle.Weapons
{
	public class FightersShell : Shell, IUpdatable
	{
		private Vector2 _startPoint;
		private Transform _cachedTransform;

		public FightersShell(int id, EntityType inShellType, Trajectory trajectory) : base(id, inShellType, trajectory)
		{
			// _startPoint is read from the trajectory just below, so a null trajectory is rejected
			// here.
			ClassExtensions.CheckForNullReference(this, trajectory);
			_startPoint = trajectory.StartPosition;
		}

		void IUpdatable.Update(long battleTime)
		{
			if (IsDestroyed)
			{
				Debug.LogWarning("FightersShell was destroyed");
				return;
			}

			_cachedTransform.position = ShellTrajectory.GetAtServerTime();
			Vector3 eulerAngles = _cachedTransform.eulerAngles;
			// Heading from the start point to the current point, in degrees: from (0,0) to (1,1)
			// gives 45.
			eulerAngles.z = Mathf.Atan2(
				_cachedTransform.position.y - _startPoint.y,
				_cachedTransform.position.x - _startPoint.x
			) * 180 / Mathf.PI;
			_cachedTransform.eulerAngles = eulerAngles;
		}

		public override void Explode()
		{
			if (IsDestroyed)
			{
				Debug.LogWarning("FightersShell was already destroyed");
				return;
			}

			// взрыв
			PoolItem explosion = BattleResourceContainer.Instance.GetExplosionGameObject(ShellType);
			// An explosion view is optional; the shell is destroyed even when none is returned.
			if (explosion != null)
			{ 
				explosion.transform.position = _cachedTransform.position;
			}

			Destroy();
		}

		protected override PoolItem InitAndInstantiateGameObject(float offset)
		{
			PoolItem shell = base.InitAndInstantiateGameObject(offset);
			_cachedTransform = shell.transform;
			return shell;
		}

		protected override PoolItem GetShell()
		{
			return BattleResourceContainer.Instance.GetFightersGameObject();
		}

		public override bool IsSingleUse
		{
			get
			{
				return false;
			}
		}

		public override Vector3 Position
		{
			get
			{
				return ShellTrajectory.GetAtServerTime();
			}
		}

		public override Vector3 Direction
		{
			get
			{
				return ShellTrajectory.GetDerivativeAtServerTime();
			}
		}
	}
}
