/*
 * Runs the shared lifetime of a battle shell. The constructor stores id, type and trajectory and
 * sets visibility from the player ship's blindness. Init fetches one view per volley clone through
 * InitAndInstantiateGameObject and records each clone's sideways offset. Destroy returns the views
 * to the pool and drops the trajectory. Subclasses supply GetShell, Position, Direction and
 * IsSingleUse and may place the clones in UpdatePosition.
 */
using System.Collections.Generic;
using Assets.Scripts.AstroLords.Config;
using Battle.Effects;
using Battle.TrajectoryMath;
using UnityEngine;
using Assets.Scripts.AstroLords.Domain;
using AstroLords.Domain;

namespace Battle.Weapons
{
	public abstract class Shell
	{
		/// <summary>
		/// Distance between neighbouring volley clones.
		/// </summary>
		private const float VolleyFireOffset = 7f;

		public readonly int Id;
		public readonly EntityType ShellType;
		public long ShooterShipId { get; private set; }
		protected bool _destroyed = false;
		public bool IsVisible {
			get {
				return _isVisible;
			}
			// Toggles every renderer under each current view; views created later get this value
			// in Init.
			set {
				_isVisible = value;
				if (PoolItems != null)
				{
					foreach (var shell in PoolItems)
					{
						if (shell != null)
						{
							SetVisible(shell, value);
						}
					}
				}
			}
		}

		public abstract Vector3 Position { get; }
		public abstract Vector3 Direction { get; }
		public abstract bool IsSingleUse { get; }
		protected abstract PoolItem GetShell();

		public List<PoolItem> PoolItems { get; private set; }
		protected List<float> PoolItemsOffsets { get; private set; }

		public bool IsDestroyed
		{
			get
			{
				return _destroyed;
			}
		}

		private bool _isVisible = true;

		public Trajectory ShellTrajectory { get; private set; }

		public Shell(int inShellId, EntityType inShellType, Trajectory inTrajectory)
		{
			Id = inShellId;
			ShellType = inShellType;
			ShellTrajectory = inTrajectory;
			_isVisible = !Blindness.IsEnabledForPlayerShip;
		}

		public virtual void Init(int inClones, long shooterShipId)
		{
			ShooterShipId = shooterShipId;
			int totalShellsCount = 1;
			// Clones are added only when the config allows them for this shell type; otherwise
			// exactly one view is made.
			if (ShellConfig.ShouldCreateViewClonesOnVolleyFire(ShellType))
			{
				totalShellsCount += inClones;
			}

			PoolItems = new List<PoolItem>();
			PoolItemsOffsets = new List<float>();
			for (int i = 0; i < totalShellsCount; i++)
			{
				float offset;
				if (totalShellsCount > 1)
				{
					// Offsets are centred on zero with VolleyFireOffset between neighbours, so
					// three shells get -7, 0 and 7.
					offset = VolleyFireOffset *
							 (totalShellsCount - 1) *
							 ((float)i / (totalShellsCount - 1) - 0.5f);
				}
				else
				{
					offset = 0f;
				}

				PoolItem shell = InitAndInstantiateGameObject(offset);
				SetVisible(shell, IsVisible);
				PoolItems.Add(shell);
				PoolItemsOffsets.Add(offset);
			}

			SetShellColor();
		}

		private void SetShellColor()
		{
			WeaponSector shellSector = ShellConfig.GetShellSector(ShellType);
			foreach (var shell in PoolItems)
			{
				SetColor(shell, shellSector);
			}
		}

		protected void SetColor(PoolItem inGameObject, WeaponSector sector)
		{
			EffectColorTweener colorTweener = inGameObject.GetComponent<EffectColorTweener>();
			// A view without an EffectColorTweener keeps its color.
			if (colorTweener == null)
			{
				return;
			}
			colorTweener.SetColor(sector);
		}

		protected void SetShellColor(GameObject shellView) {
		}

		protected virtual PoolItem InitAndInstantiateGameObject(float offset)
		{
			var shellView = GetShell();
			// Init adds the fetched view to PoolItems only after this returns, so an override that
			// walks PoolItems places just the earlier clones here.
			UpdatePosition(ShellTrajectory.GetAtServerTime(), Direction);
			return shellView;
		}

		public virtual void Explode()
		{
			Destroy();
		}
		
		public virtual void Destroy()
		{
			_destroyed = true;
			// Position is read before the trajectory is cleared below; any ship within 80 of that
			// point shows a shield hit.
			var nearShip = BattleInstance.Instance.GetNearShip(Position, 80);
			if (nearShip != null) {
				nearShip.View.CreateShieldHit(Position);
			}

			if (PoolItems != null)
			{
				foreach (PoolItem shellView in PoolItems)
				{
					// Items already in the pool, such as a view a subclass pushed itself, are not
					// pushed again.
					if (!shellView.IsInPool)
					{
						Pool.Instance.Push(shellView);
					}
				}

				PoolItems = null;
			}

			ShellTrajectory = null;
		}

		public void SetNewTrajectory(Trajectory trajectory)
		{
			// Unlike the constructor, this rejects a null trajectory.
			ClassExtensions.CheckForNullReference(trajectory);
			ShellTrajectory = trajectory;
		}

		private static void SetVisible(PoolItem shell, bool visible)
		{
			Renderer[] renderers = shell.GetComponentsInChildren<Renderer>();
			foreach( var r in renderers) {
				r.enabled = visible;
			}
		}

		public virtual void UpdatePosition(Vector2 pos, Vector2 dir)
		{
		}
	}
}
