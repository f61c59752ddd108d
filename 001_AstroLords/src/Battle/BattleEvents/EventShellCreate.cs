/*
 * Turns a server shell-creation command into a client shell. The constructor parses the owner, the
 * shell type and the main-shell flag, then builds the shell once through ShellConfig. Execute
 * charges the firing ship's weapon, initialises the shell and hands it to the shell manager unless
 * it is single-use. OnShellCreate also fires for ship moves and shield reloads, because
 * EventShipMove and EventShieldReload call OnShipMove and OnShieldRestored.
 */
using Debug = UnityEngine.Debug;

namespace Battle.BattleEvents
{
	using System;

	using Assets.Scripts.AstroLords.Config;

	using Astrolords.Datatypes;

	using Battle;
	using Battle.Weapons;

	using UnityEngine;

	using Weapon = Battle.Weapons.Weapon;

	public class EventShellCreate : BattleEvent
	{
		protected readonly int ShipId;

		protected readonly int ShellId;

		protected readonly EntityType ShellType = EntityType.None;

		private readonly bool _isMainShell;

		private readonly Shell _shell;

		public EventShellCreate(CommandData data, long battleServerTime) : base(data, battleServerTime)
		{
			CommandData shellData = data.GetCommandData("shell");
			ShipId = shellData.GetInt("ownerId");
			ShellType = (EntityType)shellData.GetInt("shellType");

			// A command without "isMain" counts as the main shell, so it charges the weapon and
			// shows the usage message.
			if (shellData.ContainsKey("isMain"))
			{
				_isMainShell = shellData.GetBool("isMain");
			}
			else
			{
				_isMainShell = true;
			}

			this._shell = ShellConfig.CreateShell(shellData, this.CreationServerTime, ShellType, ShipId);
			if (this._shell == null)
			{
				return;
			}
		} 

		public static event Action<EntityType> OnShellCreate;

		public static void OnShipMove()
		{
			if (OnShellCreate != null)
			{
				OnShellCreate(EntityType.Move);
			}
		}

		public static void OnShieldRestored()
		{
			if (OnShellCreate != null)
			{
				OnShellCreate(EntityType.Shield);
			}
		}

		public override void Execute()
		{
			if (_shell == null)
			{
				return;
			}

			var ship = BattleInstance.Instance.shipManager.GetShip(ShipId, false);
			// Stays 0 when the ship or its weapon is missing; otherwise this shell uses one round,
			// so a weapon with RoundsPerShot 3 leaves 2.
			int roundShotsStillLeft = 0;

			if (ship != null)
			{
				var weapon = ship.WeaponManager.GetWeapon(ShellType);
				if (weapon == null)
				{
					roundShotsStillLeft = 0;
				}
				else
				{
					roundShotsStillLeft = weapon.RoundsPerShot - 1;
				}

				if (weapon != null)
				{
					if (weapon.Type == EntityType.ShipPortalShell)
					{
						ship.OnPortalWeaponUsedPart1(weapon.Id);
					}
					else if (_isMainShell)
					{
						// Each flag is the negation of a ShellConfig query, so a weapon whose cost
						// is subtracted when its effect is added passes false here.
						var immediatelyUpdateWeaponCooldown = !ShellConfig.SubtractEnergyCooldownOnAddEffect(weapon.Type);
                        ship.OnWeaponUsed(weapon.Id, immediatelyUpdateWeaponCooldown
							, !ShellConfig.SubtractAmmoOnAddEffect(weapon.Type), immediatelyUpdateWeaponCooldown);
					}

				}

				if (_isMainShell)
				{
					BattleMessages.Instance.ShowWeaponUsageMessageIfNeeded(
							ship.UserNameOfShip
							, ShellType);
				}
				
			}
			this._shell.Init(roundShotsStillLeft, ShipId);

			if (ship != null && ShipBase.IsDrone(ship.Type))
			{
				ship.View.RotateShip(Mathf.Rad2Deg * Mathf.Atan2(_shell.Direction.y, _shell.Direction.x));
			}

			if (OnShellCreate != null)
			{
				OnShellCreate(this.ShellType);
			}

			// Single-use shells are initialised but never added to the shell manager, and one that
			// is also IUpdatable throws here.
			if (_shell.IsSingleUse && _shell is IUpdatable)
			{
				throw new InvalidOperationException("Shell cannot be IUpdatable while single-use");
			}

			if (!_shell.IsSingleUse)
			{
				BattleInstance.Instance.shellManager.AddShell(this._shell);
			}
		}
	}
}
