/*
 * Maps equipped weapons by slot index. It is built either from server CommandData or from a list
 * of Weapon objects, and it answers slot, type and id lookups. Weapons whose slot is -1 are
 * dropped in both constructors.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Astrolords.Datatypes;
using System.Linq;
using UnityEngine;

namespace Battle.Weapons
{
	public class WeaponManager
	{
		private Dictionary<int, Weapon> _weapons = new Dictionary<int, Weapon>();

		public Dictionary<int, Weapon> Weapons => _weapons;

		public WeaponManager(ArrayList weaponsData)
		{
			// A null list is only logged, leaving an empty dictionary.
			if (weaponsData == null)
			{
				Debug.LogError("no devices received from server!");
				return;
			}
			foreach (CommandData weaponData in weaponsData)
			{
				if (weaponData == null)
				{
					throw new ArgumentNullException("weapon");
				}
				Weapon weapon = new Weapon(weaponData);
				if (weapon.IsInUse())
				{
					// When two weapons name the same slot, the later one replaces the earlier one.
					if (_weapons.ContainsKey(weapon.SlotIndex))
					{
						_weapons[weapon.SlotIndex] = weapon;
					}
					else
					{
						_weapons.Add(weapon.SlotIndex, weapon);
					}
				}
			}
		}

		public WeaponManager(IEnumerable<Weapon> weapons)
		{
			SetWeapons(weapons);
		}

		public void SetWeapons(IEnumerable<Weapon> allWeapons)
		{
			// Replaces the dictionary rather than clearing it. SetWeapon then re-dresses each
			// weapon into the slot it already holds.
			_weapons = new Dictionary<int, Weapon>();
			foreach (Weapon item in allWeapons.Where((Weapon w) => w.IsInUse()))
			{
				SetWeapon(item.SlotIndex, item);
			}
		}

		public bool IsEmptySlot(int slotId)
		{
			if (_weapons == null)
			{
				return true;
			}
			if (!_weapons.ContainsKey(slotId))
			{
				return true;
			}
			if (_weapons[slotId] == null)
			{
				return true;
			}
			// A weapon with zero ammo counts as an empty slot. Ammo of -1 does not.
			if (_weapons[slotId].Ammo == 0)
			{
				return true;
			}
			return false;
		}

		public void SetWeapon(int index, Weapon weapon)
		{
			if (_weapons.ContainsKey(index))
			{
				_weapons[index] = weapon;
			}
			else
			{
				_weapons.Add(index, weapon);
			}
			// Dress keeps the weapon's own slot index matching the dictionary key it was stored
			// under.
			weapon.Dress(index);
		}

		public Weapon this[int index]
		{
			get
			{
				if (!_weapons.ContainsKey(index))
				{
					// A missing slot yields the shared Weapon.Empty. A null stored value is
					// returned as null.
					return Weapon.Empty;
				}
				return _weapons[index];
			}
		}

		public Weapon GetWeapon(EntityType type)
		{
			// Returns the first match in dictionary enumeration order, and null when none matches.
			foreach (Weapon weapon in _weapons.Values)
			{
				if (weapon != null && weapon.Type == type)
				{
					return weapon;
				}
			}
			return null;
		}

		public Weapon GetWeapon(int weaponId)
		{
			foreach (Weapon weapon in _weapons.Values)
			{
				if (weapon != null && weapon.Id == weaponId)
				{
					return weapon;
				}
			}
			// Unlike the lookup by type, a missing id throws instead of returning null.
			throw new KeyNotFoundException($"Cannot find weapon with id: {weaponId}");
		}
	}
}
