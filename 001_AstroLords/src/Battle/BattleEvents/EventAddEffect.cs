/*
 * Applies a timed status effect to a ship when the server reports it, and shows a weapon-usage
 * message naming the initiator and the victim. Where the shell config says so, it also charges the
 * ship's ammo or weapon cooldown. The constructor fills defaults for missing fields, and Execute
 * looks up the ship and attaches the effect built by CreateEffect. The shared effect-to-weapon
 * mapping drives both the charging and the message text.
 */
using System;
using Astrolords.Datatypes;
using Assets.Scripts.AstroLords.Config;
using Battle.Effects;
using Battle.Weapons;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Battle.BattleEvents
{
	public class EventAddEffect : BattleEvent
	{
		protected readonly int _shipId;
		protected readonly long _endTime;
		protected readonly EffectType _effectType;
		protected readonly int _initiatorShipId;

		public EventAddEffect (CommandData data, long battleServerTime) : base (data, battleServerTime)
		{
			_shipId = data.GetInt ("shipId");
			if (data.ContainsKey ("endTime"))
			{
				_endTime = data.GetLong ("endTime");
			}
			else
			{
				// Without an explicit end, the effect lasts 7000 past the smoothed server tick
				// read when the event is built, not when it executes.
				_endTime = AppGlobalVariables.SmoothServerTick + 7000L;
			}
			
			// When the key is absent, _effectType keeps the enum's default value unless the
			// three-argument constructor sets it.
			if (data.ContainsKey ("effectType"))
			{
				_effectType = (EffectType)data.GetInt ("effectType");
			}
			if (data.ContainsKey ("initiatorShipId"))
			{
				_initiatorShipId = data.GetInt ("initiatorShipId");
			}
			else
			{
				_initiatorShipId = -1;
			}
		}

		/// <summary>
		/// Runs the payload constructor first, then replaces whatever effect type it read with the
		/// given one.
		/// </summary>
		public EventAddEffect (CommandData data, EffectType effectType, long battleServerTime) : this (data, battleServerTime)
		{
			_effectType = effectType;
		}

		public override void Execute ()
		{
			if (BattleInstance.Instance == null || BattleInstance.Instance.shipManager == null)
			{
				return;
			}
			
			ShipBase ship = BattleInstance.Instance.shipManager.GetShip (_shipId);
			if (ship == null)
			{
				return;
			}
			
			EffectOnShip effect = CreateEffect (ship, _effectType, _endTime);
			ship.AddEffect (effect);
			
			{
				// If GetShip finds no initiator, Execute ends here with the effect already applied
				// and no message shown.
				ShipBase initiator = BattleInstance.Instance.shipManager.GetShip (_initiatorShipId);
				if (initiator == null)
				{
					return;
				}
				
				EntityType weaponType;
				// Invisibility cast on another ship is reported as a black-hole use; self-cast
				// invisibility goes through the normal mapping to InvisibilityWeapon.
				if (_initiatorShipId != ship.Id && _initiatorShipId != -1 && _effectType == EffectType.Invisibility)
				{
					weaponType = EntityType.BlackHole;
				}
				else
				{
					weaponType = GetWeaponTypeByEffectType (_effectType);
				}

				if (_initiatorShipId != ship.Id)
				{
					BattleMessages.Instance.ShowWeaponUsageWithVictimMessageIfNeeded (initiator.UserNameOfShip, weaponType, ship.UserNameOfShip);
				}
				else
				{
					BattleMessages.Instance.ShowWeaponUsageMessageIfNeeded (ship.UserNameOfShip, weaponType);
				}
			}
		}

		/// <summary>
		/// Retreat maps to None; any type with no case, Bog for example, logs an error and also
		/// returns None.
		/// </summary>
		private static EntityType GetWeaponTypeByEffectType (EffectType _effectType)
		{
			switch (_effectType)
			{
			case EffectType.AnotherDimension:
				return EntityType.BlackHole;
			case EffectType.Blindness:
				return EntityType.HighDensityBeam;
			case EffectType.Disability:
				return EntityType.Immobilizer;
			case EffectType.Disability2:
				return EntityType.Immobilizer2;
			case EffectType.Invisibility:
				return EntityType.InvisibilityWeapon;
			case EffectType.Invulnerability:
				return EntityType.UnlimitedHealthShell;
			case EffectType.UnlimEnergy:
				return EntityType.UnlimitedEnergyShell;
			case EffectType.Dispel:
				return EntityType.Disspell;
			case EffectType.Retreat:
				return EntityType.None;
			default:
				Debug.LogError ("GetWeaponTypeByEffectType failed for _effectType=" + _effectType.ToString ());
				return EntityType.None;
			}
		}

		/// <summary>
		/// Side effects come first: for a mapped weapon, ammo and cooldown are charged as the shell
		/// config decides, and only then is the effect object built. Types that map to None charge
		/// nothing. An effect type with no case returns null after logging.
		/// </summary>
		public static EffectOnShip CreateEffect (ShipBase ship, EffectType effectType, long endTime)
		{
			EffectOnShip effectOnShip;
			
			
			EntityType weaponEntityType = GetWeaponTypeByEffectType (effectType);
			
			if (weaponEntityType != EntityType.None)
			{
				if (ShellConfig.SubtractAmmoOnAddEffect (weaponEntityType))
				{
					ship.SubtractAmmo (GetWeaponTypeByEffectType (effectType));
				}
				
				if (ShellConfig.SubtractEnergyCooldownOnAddEffect (weaponEntityType))
				{
					ship.OnWeaponUsed (ship.WeaponManager.GetWeapon (weaponEntityType).Id, true, false, true);
				}
			}
			
			
			switch (effectType)
			{
			case EffectType.Blindness:
				effectOnShip = new Blindness (ship, endTime);
				break;
			case EffectType.AnotherDimension:
				effectOnShip = new AnotherDimension (ship, effectType, endTime);
                break;
            case EffectType.Invisibility:
				effectOnShip = new Invisibility(ship, effectType, endTime);
                break;
            case EffectType.Disability:
			case EffectType.Bog:
			case EffectType.Disability2:
				effectOnShip = new NegativeEffectOnShip (ship, effectType, endTime);
                break;
            case EffectType.Invulnerability:
			case EffectType.UnlimEnergy:
				effectOnShip = new PositiveEffectOnShip (ship, effectType, endTime);
                break;
            case EffectType.Dispel:
				effectOnShip = new InvulnerabilityToEffects (ship, effectType, endTime);
				break;
            case EffectType.Retreat:
                effectOnShip = new RetreatEffect(ship, endTime);
			    break;
            default:
				Debug.LogError ("Not implemented effect " + effectType.ToString ());
				return null;
			}
			
			return effectOnShip;
		}
    }
}
