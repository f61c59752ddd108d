/*
 * Spawns a nuke blast at the payload's epicenter for the mega, plain and center nuke shell types.
 * For the main shell of a center nuke, it also records the weapon use on the initiating ship.
 */
using System;
using Astrolords.Datatypes;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Battle.BattleEvents
{
	public class EventMegaOrCenterNuke : BattleEvent
	{
		private float _speed;
		private int _radius;
		private int _value;
		private int _delay;
		private Vector2 _epiCenter;
		private EntityType _nukeType;
		private int _initiatorShipId;
		private bool _isMainShell;

		public EventMegaOrCenterNuke(CommandData data, long battleServerTime) : base(data, battleServerTime) {
			_speed = data.GetFloat("speed");
			_radius = data.GetInt("radius");
			_value = data.GetInt("value");
			_delay = data.GetInt("delay");
			_epiCenter = data.GetVector2("epicenter");
			_nukeType = (EntityType)data.GetInt("shellType");
			
			// A missing flag counts as the main shell.
			if (data.ContainsKey("isMain"))
			{
				_isMainShell = data.GetBool("isMain");
			}
			else
			{
				_isMainShell = true;
			}
			
			if (data.ContainsKey("initiatorShipId"))
			{
				_initiatorShipId = data.GetInt("initiatorShipId");
			}
			else
			{
				_initiatorShipId = -1;
			}
			
			// Any other shell type is rejected at construction. Because Create builds events by
			// reflection, this exception reaches Create's caller wrapped in a
			// TargetInvocationException.
			switch (_nukeType)
			{
			case EntityType.MegaNuke:
				break;
			case EntityType.Nuke:
				break;
			case EntityType.CenterNuke:
				break;
			default:
				throw new InvalidOperationException("invalid shell type: " + _nukeType);
			}
		}

		public override void Execute() {
			
			Nuke nuke = null;
			switch(_nukeType) {
				case EntityType.MegaNuke:
					nuke = BattleResourceContainer.Instance.GetMegaNukeGameObject();
					break;
				
				case EntityType.Nuke:
					nuke = BattleResourceContainer.Instance.GetMiniMegaNukeGameObject();
					break;

				case EntityType.CenterNuke:
					// Nuke and CenterNuke share the smaller prefab, but only CenterNuke records a
					// weapon use, and only when this is the main shell and an initiator id was
					// sent.
					nuke = BattleResourceContainer.Instance.GetMiniMegaNukeGameObject();

					if (_isMainShell && _initiatorShipId != -1)
					{
						ShipBase initiator = BattleInstance.Instance.shipManager.GetShip(_initiatorShipId);
						if (initiator != null)
						{
							initiator.OnWeaponUsed(EntityType.CenterNuke);
						}
					}
					break;
				
				default:
					return;
				}
			nuke.Init(_epiCenter, _radius, _speed, _value, _delay);


		    BattleMessages.Instance.ShowWeaponUsageMessageIfNeeded("NONAME", _nukeType);
		}
	}
}
