/*
 * Holds a starbase weapon slot's sector, set in the inspector, and the weapon assigned through
 * Init, which StarbaseView uses to look up the view by weapon id.
 */
using AstroLords.Domain;
using Battle.Weapons;
using UnityEngine;

public class StarbaseWeaponView : MonoBehaviour
{
	[SerializeField]
	private WeaponSector _sector;

	public WeaponSector Sector
	{
		get { return _sector; }
	}

	public Weapon Weapon
	{
		get; private set;
	}

	public void Init(Weapon weapon)
	{
		Weapon = weapon;
	}
}
