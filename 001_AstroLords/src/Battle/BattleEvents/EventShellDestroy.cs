/*
 * Handles the server's shell removal and in-flight trajectory changes. EventShellDestroy reads the
 * shell id, the explode flag, an optional deploy time and radius, and one or more epicenters. Its
 * Execute passes deploy data to immobilizer, bog and black-hole shells, finishes a portal shot,
 * moves the shell to the first epicenter and asks the shell manager to destroy it. When the shell
 * is no longer found, it destroys the constructions listed under that shell id instead.
 * EventShellUpdate swaps a live shell's trajectory for one built when the event was constructed.
 */
using Debug = UnityEngine.Debug;

namespace Battle.BattleEvents
{
	using System;
	using System.Collections.Generic;

	using AstroLords.Domain;

	using Assets.Scripts.AstroLords.Config;

	using Astrolords.Datatypes;

	using Battle;
	using Battle.TrajectoryMath;
	using Battle.Weapons;

	using UnityEngine;

	using AppGlobalConstants = Assets.Scripts.AstroLords.Config.AppGlobalConstants;

	public class EventShellDestroy : BattleEvent
	{
		[CommandDeserializable("shellId")]
		private int _shellId;

		[CommandDeserializable("explode")]
		private bool _explode;

		private List<Vector2> _epicenters;

		private long _deployTime = -1;

		/// <summary>
		/// -1 if no deploy happening
		/// </summary>
		private int _deployRadius = -1;

		public EventShellDestroy(CommandData data, long battleServerTime) : base(data, battleServerTime)
		{
			CommandDeserializer.Deserialize(this, data);

			if (data.ContainsKey("deployTime"))
			{
				_deployTime = data.GetLong("deployTime");
			}

			if (data.ContainsKey("deployRadius"))
			{
				_deployRadius = data.GetInt("deployRadius");
			}

			_epicenters = new List<Vector2>();
			// A single "epicenter" key wins; otherwise each entry of "epicenters" supplies x and
			// y.
			if (data.ContainsKey("epicenter"))
			{
				_epicenters.Add(data.GetVector2("epicenter"));
			}
			else
			{
				var epicenters = data.GetArray("epicenters");
				foreach (CommandData ep in epicenters)
				{
					var epicenter = new Vector2(ep.GetFloat("x"), ep.GetFloat("y"));
					_epicenters.Add(epicenter);
				}
			}
		}

		public static event Action<EntityType> OnShellExploded;

		public override void Execute()
		{
			var shell = BattleInstance.Instance.shellManager.GetShell(_shellId, true);
			if (shell == null)
			{
				// With no shell found, only constructions listed under its id are destroyed; a
				// null list means none.
				List<ConstructionView> views = BattleInstance.Instance.constructionManager.GetConstructionsByParentShellId(_shellId);
				if (views != null)
				{
					foreach (ConstructionView view in views)
					{
						view.Destroy();
					}
				}

				return;
			}

			var ship = BattleInstance.Instance.shipManager.GetShip(shell.ShooterShipId, false);

			if (shell is ImmobilizerShell)
			{
				(shell as ImmobilizerShell).SetDeployParams(_deployRadius);
			}

			if (shell is BogShell)
			{
				(shell as BogShell).SetDeployParams(_deployRadius, _deployTime);
			}

			if (shell is BlackHoleShell)
			{
				// When the shooter is gone, the black hole gets the Error team.
				var team = AppGlobalConstants.UserTeam.Error;
				if (ship != null)
				{
					team = ship.UserTeam;
				}
				(shell as BlackHoleShell).SetDeployParams(_deployRadius, _deployTime, _epicenters, team);
			}

			if (shell.ShellType == EntityType.ShipPortalShell && ship != null)
			{
				// Second half of the portal shot that EventShellCreate starts with
				// OnPortalWeaponUsedPart1.
				ship.OnTeleportWeaponUsedPart2();
			}

			Vector2 direction = Vector2.right;
			if (shell.ShellTrajectory != null)
		    {
                direction = shell.ShellTrajectory.GetDerivativeAtServerTime();
            }

			// Needs at least one epicenter, because an empty list throws here; the direction falls
			// back to Vector2.right when the shell has no trajectory.
			shell.UpdatePosition(_epicenters[0], direction);

			BattleInstance.Instance.shellManager.DestroyShell(_shellId, _explode);

			// Listeners hear only about destructions that explode.
			if (OnShellExploded != null && _explode)
			{
				OnShellExploded(shell.ShellType);
			}
		}
	}

    public class EventShellUpdate : BattleEvent
    {
        private readonly int _shellId;

        private readonly Trajectory _newTrajectory;

        public EventShellUpdate(CommandData data, long battleServerTime) : base(data, battleServerTime)
        {
            _shellId = data.GetInt("shellId");

            CommandData trajData = data.GetCommandData("trajectory");

            // Built once, with this event's creation time as its time base, and reused by Execute.
            _newTrajectory = Trajectory.CreateTrajectory(trajData, CreationServerTime);
        }

        public override void Execute()
        {
            if (_newTrajectory == null)
            {
                Debug.LogWarning("new trajectory is null");
                return;
            }

            var shell = BattleInstance.Instance.shellManager.GetShell(_shellId, true);
            if (shell == null)
            {
                return;
            }

            shell.SetNewTrajectory(_newTrajectory);
        }
    }
}
