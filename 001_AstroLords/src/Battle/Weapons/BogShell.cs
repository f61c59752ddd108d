/*
 * A shell that, when destroyed, spreads a bog zone effect at its position. The effect uses the
 * radius and duration from SetDeployParams, which should run first because both default to 0.
 */
using Battle.Effects.View;
using UnityEngine;
using Assets.Scripts.AstroLords.Config;
using Battle.TrajectoryMath;

namespace Battle.Weapons
{
	public class BogShell : RegularShell
	{
		public BogShell(int shellId, EntityType inShellType, Trajectory trajectory)
			: base(shellId, inShellType, trajectory)
		{
		}

		private int _deployRadius;
		private long _deployDuration;

		public void SetDeployParams(int deployRadius, long duration)
		{
			_deployRadius = deployRadius;
			_deployDuration = duration;
		}

		public override void Destroy()
		{
			var zone = BattleResourceContainer.Instance.GetBogZoneEffect();
			// The duration is passed as given, unlike the absolute end tick the black hole shell
			// stores.
			zone.Init(Position, _deployRadius, _deployDuration);
			base.Destroy();
		}
	}
}
