/*
 * Draws an instant laser line once, when the view is created. The line runs from the start to the
 * end of a linear trajectory, shifted sideways by the clone's volley offset. The view goes back to
 * the pool right after it is drawn, and the shell is single use.
 */
using Battle.TrajectoryMath;
using Battle.Weapons;
using UnityEngine;

namespace Battle.Weapons
{
	public sealed class MomentalLaserShell :Shell
	{
		private LinedEffectView _view;
		private Vector2 _offset;
		private LinearTrajectory _trj;

		public MomentalLaserShell(int shellId, EntityType inShellType, LinearTrajectory trajectory)
		: base(shellId, inShellType, trajectory) {
		}

		protected override PoolItem InitAndInstantiateGameObject(float offset)
		{
			// Must be set first, because Direction and Position both read _trj.
			_trj = (LinearTrajectory)ShellTrajectory;
			_view = GetShell() as LinedEffectView;
			// The sideways shift is MathHlp.Rotate90 of the unit direction times the volley
			// offset; Position adds the same shift to the start point.
			_offset = MathHlp.Rotate90(Direction) * offset;
			_view.UpdateView(Position, _trj.EndPosition + _offset );
			Pool.Instance.Push(_view);
			return _view;
		}

		protected override PoolItem GetShell()
		{
			return BattleResourceContainer.Instance.GetMomentalLaserGameObject( ShellType );
		}

		public override bool IsSingleUse
		{
			get
			{
				return true;
			}
		}

		public override Vector3 Position
		{
			get
			{
				return _trj.StartPosition + _offset;
			}
		}

		public override Vector3 Direction
		{
			get
			{
				return (_trj.EndPosition - _trj.StartPosition).normalized;
			}
		}
	}
}
