/*
 * A shell that, when destroyed inside a battle, leaves a black hole view at each stored position.
 * Each hole is sized by the deploy radius and lasts until a server time fixed when the parameters
 * are set. SetDeployParams must run before Destroy.
 */
using UnityEngine;
using System.Collections.Generic;
using Assets.Scripts.AstroLords.Config;
using Battle.TrajectoryMath;

namespace Battle.Weapons
{
	public class BlackHoleShell : RegularShell
	{
		public BlackHoleShell(int shellId, EntityType inShellType, Trajectory trajectory)
			: base(shellId, inShellType, trajectory)
		{
		}

		private int _deployRadius;
		private long _deployEndTime;
		private List<Vector2> _positions;
		private AppGlobalConstants.UserTeam _team;

		public void SetDeployParams(int deployRadius, long duration, List<Vector2> positions, AppGlobalConstants.UserTeam team)
		{
			_deployRadius = deployRadius;
			// Stored as an absolute end tick: duration plus the current ServerTick.
			_deployEndTime = duration + AppGlobalVariables.ServerTick;
			_positions = positions;
			_team = team;
			if(_positions == null)
			{
				Debug.Log("hi");
			}
		}

		public override void Destroy()
		{
			if (BattleClient.BattleEntered)
			{
				foreach (var position in _positions)
				{
					// Each hole gets a fresh client id and this shell's Id as its parent.
					BlackHoleView.Create(ConstructionView.GetNextIdOnClient(), Id, position, _deployRadius, _deployEndTime,
						true, _team);
				}
			}
			base.Destroy();
		}
	}
}
