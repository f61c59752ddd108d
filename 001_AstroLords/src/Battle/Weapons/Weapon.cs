/*
 * Holds one weapon's type, ammo, slot and rounds per shot as read from server CommandData. It
 * reads energy cost and cooldown from BattleConfig by type. A slot index of -1 means the weapon is
 * not equipped; Dress and Undress change that. Serialize writes back only the type and slot.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Astrolords.Datatypes;
using UnityEngine;

namespace Battle.Weapons
{
	public class Weapon
	{
		private readonly int _id = -1;

		/// <summary>
		/// -1 means not equipped. Dress sets a value from 0 to 12 and Undress puts -1 back.
		/// </summary>
		private int _slotIndex = -1;

		private EntityType _type = EntityType.None;

		/// <summary>
		/// When ammo is -1, SubtractAmmo leaves it unchanged.
		/// </summary>
		private int _ammo = -1;

		/// <summary>
		/// One shared instance. The WeaponManager indexer returns it for any slot that is missing.
		/// </summary>
		public static Weapon Empty = new Weapon(EntityType.None, 0);

		/// <summary>
		/// Copies only type and ammo. Id, slot and RoundsPerShot keep their defaults.
		/// </summary>
		public Weapon(Weapon weapon)
			: this(weapon.Type, weapon.Ammo)
		{
		}

		public Weapon(EntityType type, int count)
		{
			_type = type;
			_ammo = count;
		}

		/// <summary>
		/// The id and slotIndex keys are optional and fall back to -1. The quantity, type and
		/// bullets keys are read without a presence check.
		/// </summary>
		public Weapon(CommandData data)
		{
			if (data.ContainsKey("id"))
			{
				_id = data.GetInt("id");
			}
			if (data.ContainsKey("slotIndex"))
			{
				_slotIndex = data.GetInt("slotIndex");
			}
			_ammo = data.GetInt("quantity");
			_type = (EntityType)data.GetInt("type");
			RoundsPerShot = data.GetInt("bullets");
		}

		public int RoundsPerShot { get; private set; }

		public int SlotIndex => _slotIndex;

		public int Ammo
		{
			get
			{
				return _ammo;
			}
			set
			{
				if (value < 0)
				{
					throw new ArgumentException("value");
				}
				_ammo = value;
			}
		}

		public EntityType Type => _type;

		public int Id => _id;

		/// <summary>
		/// Any weapon type other than None uses the enum name as its sprite name.
		/// </summary>
		public string SpriteName => (_type != EntityType.None) ? _type.ToString() : "activeweapon";

		public event Action used;

		/// <summary>
		/// The sequence is built lazily. Null entries are logged and skipped rather than stopping
		/// it.
		/// </summary>
		public static IEnumerable<Weapon> Deserialize(ArrayList data)
		{
			foreach (CommandData item in data)
			{
				if (item == null)
				{
					Debug.LogError("weapon cannot be null");
					continue;
				}
				Weapon weapon = new Weapon(item);
				yield return weapon;
			}
		}

		/// <summary>
		/// Copies only type and ammo. Id, slot and RoundsPerShot stay as they are.
		/// </summary>
		public void Set(Weapon weapon)
		{
			_type = weapon.Type;
			_ammo = weapon.Ammo;
		}

		/// <summary>
		/// The copy holds this weapon's old type and ammo, so the two weapons exchange those values
		/// while each keeps its own slot and id.
		/// </summary>
		public void Swap(Weapon weapon)
		{
			Weapon copy = new Weapon(this);
			Set(weapon);
			weapon.Set(copy);
		}

		public CommandData Serialize()
		{
			CommandData commandData = new CommandData();
			// Ammo, id and rounds per shot are not written.
			commandData.SetInt("type", (int)_type);
			commandData.SetInt("slotIndex", SlotIndex);
			return commandData;
		}

		public bool IsInUse()
		{
			return SlotIndex != -1;
		}

		public void Undress()
		{
			_slotIndex = -1;
		}

		public void Dress(int slotIndex)
		{
			// Valid slots are 0 to 12. Anything else throws.
			if (slotIndex < 0 || slotIndex >= 13)
			{
				throw new IndexOutOfRangeException("slotIndex");
			}
			_slotIndex = slotIndex;
		}

		/// <summary>
		/// The default -1 subtracts one shot's worth (RoundsPerShot). Ammo is clamped at zero here
		/// because the Ammo setter check is bypassed.
		/// </summary>
		public void SubtractAmmo(int shells = -1)
		{
			if (_ammo != -1)
			{
				if (shells == -1)
				{
					_ammo = Math.Max(0, _ammo - RoundsPerShot);
				}
				else
				{
					_ammo = Math.Max(0, _ammo - shells);
				}
			}
		}

		public long CooldownEnd { get; private set; }

		/// <summary>
		/// Listeners of used run before the new CooldownEnd is stored.
		/// </summary>
		public void StartCooldown(long serverTime)
		{
			if (this.used != null)
			{
				this.used();
			}
			CooldownEnd = serverTime + Cooldown;
		}

		/// <summary>
		/// A None type, a missing BattleConfig or a missing weapon config each give int.MaxValue.
		/// </summary>
		public int EnergyCost
		{
			get
			{
				if (_type == EntityType.None)
				{
					return int.MaxValue;
				}
				BattleConfig battleConfig = BattleConfig.Instance;
				if (battleConfig == null)
				{
					Debug.Log("EnergyCost cant be found for " + _type);
					return int.MaxValue;
				}
				WeaponBattleConfig weaponBattleConfig = battleConfig.GetWeaponBattleConfig(_type);
				if (weaponBattleConfig == null)
				{
					Debug.Log("EnergyCost cant be found for " + _type);
					return int.MaxValue;
				}
				return weaponBattleConfig.EnergyRequirement;
			}
		}

		public WeaponBattleConfig Config => BattleConfig.Instance.GetWeaponBattleConfig(_type);

		public long Cooldown
		{
			get
			{
				// When no config exists for the type, the result is long.MaxValue.
				WeaponBattleConfig weaponBattleConfig = BattleConfig.Instance.GetWeaponBattleConfig(_type);
				if (weaponBattleConfig != null)
				{
					return weaponBattleConfig.Cooldown;
				}
				return long.MaxValue;
			}
		}
	}
}
