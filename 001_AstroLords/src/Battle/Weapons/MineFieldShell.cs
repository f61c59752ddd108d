/*
 * Keeps a mine view on the shell's trajectory each Update and hands the blast to the view. Explode
 * marks the shell destroyed and calls the view's own Explode instead of Destroy, so
 * Shell.Destroy's pool return and shield hit do not run on that path.
 */
using Battle.TrajectoryMath;
using Battle.Weapons;
using UnityEngine;

namespace Battle.Weapons
{
	public class MineFieldShell : Shell, IUpdatable
	{
		private MineView _mineFieldView;
		
		public MineFieldShell(int id, EntityType inShellType, Trajectory trajectory) : base(id, inShellType, trajectory)
		{
			
		}
		
		void IUpdatable.Update(long battleTime)
		{
			_mineFieldView.transform.position = ShellTrajectory.GetAtServerTime();
		}

		public override void Explode()
		{
			if (IsDestroyed)
			{
				Debug.LogWarning("MineFieldShell was already destroyed");
				return;
			}

			// Set here because Destroy is not called on this path; IsDestroyed then turns any
			// later Explode call into a warning.
			_destroyed = true;
			_mineFieldView.Explode();
			_mineFieldView = null;
		}

		protected override PoolItem InitAndInstantiateGameObject(float offset)
		{
			_mineFieldView = GetShell() as MineView;
			_mineFieldView.transform.position = ShellTrajectory.StartPosition;
			return _mineFieldView;
		}

		protected override PoolItem GetShell()
		{
			return BattleResourceContainer.Instance.GetMineGameObject();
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
				// Read from the view, so the value is the one set by the last Update.
				return _mineFieldView.transform.position;
			}
		}

		public override Vector3 Direction
		{
			get
			{
				return Vector3.right;
			}
		}
	}
}
