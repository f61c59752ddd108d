/*
 * A regular shell that, when destroyed, leaves a zone effect at its last position with the radius
 * set through SetDeployParams; that radius stays 0 if SetDeployParams is never called.
 */
using Battle.Effects.View;
using Battle.TrajectoryMath;
using Battle.Weapons;
using UnityEngine;

namespace Battle.Weapons
{
	public class ImmobilizerShell : RegularShell
	{
		private int _deployRadius;
		public ImmobilizerShell(int shellId, EntityType inShellType, Trajectory trajectory)
		:base(shellId, inShellType, trajectory) {
			
		}

		public void SetDeployParams(int deployRadius) {
			_deployRadius = deployRadius;
		}

		public override void Destroy()
		{
			ZoneEffectView view = null;
			long lifeTime = 0;
			// The view and its lifetime depend on the shell type: Immobilizer gets the immobilizer
			// zone for 2000, and Immobilizer2 gets the bog zone for 1000.
			if (ShellType == EntityType.Immobilizer)
			{
				view = BattleResourceContainer.Instance.GetImmobilizerZoneEffect();
				lifeTime = 2000;
			}
			if (ShellType == EntityType.Immobilizer2)
			{
				view = BattleResourceContainer.Instance.GetBogZoneEffect();
				lifeTime = 1000;
			}
			// Runs before base.Destroy, which clears the trajectory and would make Position return
			// zero.
			view.Init(this.Position, _deployRadius, lifeTime);
			base.Destroy();
		}
	}
}
