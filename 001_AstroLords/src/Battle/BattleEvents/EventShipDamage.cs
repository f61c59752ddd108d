/*
 * Applies one server damage report to a ship. The constructor reads the target, hp, shield,
 * epicenter and destroy flag, plus optional killer, respawn and initiator data. Execute shows an
 * explosion and damage numbers, then either removes the ship and credits the kill, or shows a
 * weapon message and raises a shield or hull damage event. Equals matches two reports by damager,
 * ship, hp, shield and epicenter.
 */
using Assets.Scripts.AstroLords.Config;

using Debug = UnityEngine.Debug;

namespace Battle.BattleEvents
{
	using System;

	using AstroLords.Domain;

	using Astrolords.Datatypes;

	using Battle;
	using Battle.Weapons;

	using UnityEngine;

	public class EventShipDamage : BattleEvent
	{
		[CommandDeserializable("shipId")]
		private int _shipId;

		[CommandDeserializable("hp")]
		private int _hp;

		[CommandDeserializable("shield")]
		private int _shield;

		[CommandDeserializable("epicenter")]
		private Vector2 _center = Vector2.zero;

		[CommandDeserializable("destroy")]
		private bool _destroy;

		/// <summary>
		/// -1 when "damagerId" is absent; a destroying report with -1 names asteroids as the killer
		/// in the kill message.
		/// </summary>
		private int _damagerId = -1;

		private int _initiatorShipId;

		private EntityType _shellType;

		private bool _canBeRespawned;

		public EventShipDamage(CommandData data, long battleServerTime) : base(data, battleServerTime)
		{
			CommandDeserializer.Deserialize(this, data);

			if (data.ContainsKey("damagerId"))
			{
				_damagerId = data.GetInt("damagerId");
			}

			if (data.ContainsKey("canBeRespawned"))
			{
				_canBeRespawned = data.GetBool("canBeRespawned");
			}

			// Both keys must be present; if either is missing, None and -1 suppress the weapon
			// message.
			if (data.ContainsKey("initiatorShipId") && data.ContainsKey("shellType"))
			{
				_initiatorShipId = data.GetInt("initiatorShipId");
				_shellType = (EntityType)data.GetInt("shellType");
			}
			else
			{
				_shellType = EntityType.None;
				_initiatorShipId = -1;
			}
		}

		public static event Action OnShipHPDamaged;

		public static event Action OnShipShieldDamaged;

		public static event Action<ShipType> OnShipExploded;

		public int DamagerId
		{
			get
			{
				return this._damagerId;
			}
		}

		public int ShipId
		{
			get
			{
				return this._shipId;
			}
		}

		public int Hp
		{
			get
			{
				return this._hp;
			}
		}

		public int Shield
		{
			get
			{
				return this._shield;
			}
		}

		public Vector2 Center
		{
			get
			{
				return this._center;
			}
		}

		public override void Execute()
		{
			ShipBase ship = BattleInstance.Instance.shipManager.GetShip(this.ShipId, false);
			if (ship == null)
			{
				return;
			}

			var view = BattleResourceContainer.Instance.GetExplosionGameObject(EntityType.None);
			if (view != null)
			{
				view.transform.position = this.Center;
			}

			// Read before the damage is applied so the notification can show the difference.
			int oldShield = ship.CurrShieldHP;
			int oldHp = ship.CurrHP;

			ship.DamageHP(this.Hp);
			ship.DamageShield(this.Shield);

			// Each amount is the old value minus the event's value, e.g. shield 50 with event
			// shield 30 shows 20.
			DamageNotificationView.Create(oldShield - this.Shield, oldHp - this.Hp, ship.transform.position);

			if (this._destroy)
			{
				// Raised before the ship is removed.
				if (OnShipExploded != null)
				{
					OnShipExploded(ship.Type);
				}

				ship.RemoveShip(_canBeRespawned, true);

				if (this._damagerId != -1)
				{
					var damager = BattleInstance.Instance.shipManager.GetShip(this._damagerId, false);
					if (damager != null)
					{
						// Destroying a drone does not raise the killer's frag count.
						if (!ShipBase.IsDrone(ship.Type))
						{
							++damager.FragsCount;
						}

						BattleMessages.Instance.ShowKillMessage(
								damager.UserNameOfShip
								, ship.UserNameOfShip);
					}

				}
				else
				{
					BattleMessages.Instance.ShowKillMessage(
							AstroLordsLocalization.getValue("BATTLE_MESSAGE_ASTEROIDS")
							, ship.UserNameOfShip);
				}
			}
			else
			{
				var initiator = BattleInstance.Instance.shipManager.GetShip(_initiatorShipId, false);
				// Reports without a shell type, and high-density beam damage, show no weapon
				// message.
				if (initiator != null && this._shellType != EntityType.None && this._shellType != EntityType.HighDensityBeam)
				{
					BattleMessages.Instance.ShowWeaponUsageWithVictimMessageIfNeeded(
							initiator.UserNameOfShip,
							this._shellType,
							ship.UserNameOfShip);
				}

				// Tested after DamageShield, so a hit that leaves the shield at 0 counts as hull
				// damage.
				if (ship.CurrShieldHP == 0)
				{
					if (OnShipHPDamaged != null)
					{
						OnShipHPDamaged();
					}
				}
				else
				{
					if (OnShipShieldDamaged != null)
					{
						OnShipShieldDamaged();
					}
				}
			}
		}

		/// <summary>
		/// The destroy flag, initiator and shell type are not compared, so two reports that differ
		/// only in those are equal.
		/// </summary>
		public override bool Equals(BattleEvent inEvent)
		{
			if (!(inEvent is EventShipDamage))
			{
				return false;
			}

			var equalCandidate = (EventShipDamage)inEvent;

			if (equalCandidate.DamagerId != this.DamagerId)
			{
				return false;
			}

			if (equalCandidate.ShipId != this.ShipId)
			{
				return false;
			}

			if (equalCandidate.Hp != this.Hp)
			{
				return false;
			}

			if (equalCandidate.Shield != this.Shield)
			{
				return false;
			}

			if (equalCandidate.Center != this.Center)
			{
				return false;
			}

			return true;
		}
	}
}
