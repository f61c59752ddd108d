/*
 * A shell that uses the construction shell pool object and is simply destroyed on explosion, with
 * no explosion effect; its update defers to RegularShell.
 */
using Battle.TrajectoryMath;
using UnityEngine;

namespace Battle.Weapons
{
	public class ConstructionShell : RegularShell
	{
		public ConstructionShell(int shellId, EntityType inShellType, Trajectory trajectory)
			: base(shellId, inShellType, trajectory)
		{
		}

		public override void Explode()
		{
			Destroy();
		}

		protected override PoolItem GetShell()
		{
			return BattleResourceContainer.Instance.GetConstructionShellGameObject();
		}

		public override void Update(long battleTime)
		{
			base.Update(battleTime);
		}
	}
}
