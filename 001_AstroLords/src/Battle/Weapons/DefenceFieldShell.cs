/*
 * Makes a moving shell act as a death ray blocker: it joins DeathRayShell's blocker list in Init,
 * leaves it in Destroy, and reports as its ends two points on either side of its trajectory point,
 * across Direction.
 */
using Assets.Scripts.AstroLords.Domain.WeaponRocketsConfig;
using Battle.TrajectoryMath;
using Battle.Weapons;
using UnityEngine;

namespace Battle.Weapons
{
	public class DefenceFieldShell: RegularShell, IDeathRayBlocker
	{
		private int _size;

		public DefenceFieldShell(int shellId, EntityType inShellType, Trajectory trajectory, int size)
		:base(shellId, inShellType, trajectory) {
			_size = size;
		}

		public override void Init(int inClones, long shooterShipId)
		{
			base.Init(inClones, shooterShipId);
			DeathRayShell.AddBlocker(this);
		}

		protected override PoolItem InitAndInstantiateGameObject(float offset)
		{
			var res = base.InitAndInstantiateGameObject(offset);
			// Scale is _size over 152, so a size of 304 gives scale 2.
			res.transform.localScale = Vector3.one * _size / 152f;
			return res;
		}

		public override void Destroy()
		{
			base.Destroy();
			DeathRayShell.RemoveBlocker(this);
		}

		#region IDeathRayBlocker impl

		public Vector2 Pt1 {
			get {
				// Crossing (x, y, 0) with +z gives (y, -x, 0), a perpendicular of length _size/2
				// times the length of Direction; Pt2 takes the opposite side.
				return ShellTrajectory.GetAtServerTime() + (Vector2)Vector3.Cross(Direction * _size * 0.5f, new Vector3(0f, 0f, 1f));
			}
		}

		public Vector2 Pt2 {
			get {
				return ShellTrajectory.GetAtServerTime() - (Vector2)Vector3.Cross(Direction * _size * 0.5f, new Vector3(0f, 0f, 1f));
			}
		}

		public Vector2 Forward {
			get {
				return Direction;
			}
		}

		#endregion
	}
}
