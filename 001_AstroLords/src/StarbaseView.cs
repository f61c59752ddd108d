/*
 * Starbase ship view that places one weapon view per combat weapon into parent slots set in the
 * inspector, and builds circle colliders from its collider children. Init filters the weapon list,
 * destroys old weapon views and creates new ones. GetWeaponView later finds a view by the id of
 * its assigned weapon. Colliders are measured in world space and serialized as a type name, a
 * rounded center and a rounded radius.
 */
using System;
using System.Collections.Generic;
using Astrolords.Datatypes;
using Battle;
using UnityEngine;

public class StarbaseView : ShipView
{
	[SerializeField]
	private List<Transform> _weaponParents;

	[SerializeField]
	private Transform _collidersParent;

	private List<StarbaseWeaponView> _weapons;

	private StarbaseBase _starbaseBase;

	public List<Transform> WeaponParents
	{
		get { return _weaponParents; }
	}

	public StarbaseWeaponView GetWeaponView(int weaponId)
	{
		foreach (StarbaseWeaponView weapon in _weapons)
		{
			// Views whose Weapon has not been assigned through StarbaseWeaponView.Init are
			// skipped.
			if (weapon.Weapon != null && weapon.Weapon.Id == weaponId)
			{
				return weapon;
			}
		}
		return null;
	}

	public void Init(List<Battle.Weapons.Weapon> weapons)
	{
		// Null when the ship base is not a StarbaseBase.
		_starbaseBase = _shipBase as StarbaseBase;

		// Shield and Move entries are removed from the caller's own list. Walking backward keeps
		// RemoveAt from skipping entries.
		for (int i = weapons.Count - 1; i >= 0; i--)
		{
			if (weapons[i].Type == EntityType.Shield || weapons[i].Type == EntityType.Move)
			{
				weapons.RemoveAt(i);
			}
		}
		if (_weapons != null)
		{
			for (int i = 0; i < _weapons.Count; i++)
			{
				Destroy(_weapons[i].gameObject);
			}
		}
		_weapons = new List<StarbaseWeaponView>();
		// Views are created only for as many weapons as there are slots, so extra weapons get
		// none. Resetting the local transform puts each view exactly on its slot.
		for (int i = 0; i < Mathf.Min(weapons.Count, _weaponParents.Count); i++)
		{
			StarbaseWeaponView weapon = BattleResourceContainer.Instance.CreateStarbaseWeapon(i, _starbaseBase.IsAlien);
			weapon.transform.parent = _weaponParents[i];
			weapon.transform.localScale = Vector3.one;
			weapon.transform.localPosition = Vector3.zero;
			weapon.transform.localRotation = Quaternion.identity;
			_weapons.Add(weapon);
		}
	}

	public List<StarbaseCollider> GetColliders()
	{
		var colliders = new List<StarbaseCollider>();
		for (int i = 0; i < _collidersParent.childCount; i++)
		{
			Transform colliderTransform = _collidersParent.GetChild(i);
			Collider colldr = colliderTransform.collider;
			if (colldr == null)
			{
				Debug.LogError("Starbase collider transform doesnt have any collider");
				continue;
			}
			// Only sphere colliders become circles. The center is the world point of the sphere
			// center, and the radius is scaled by the child's local x scale: radius 0.5 at scale
			// 200 gives 100.
			var circleCollider = colldr as SphereCollider;
			if (circleCollider != null)
			{
				var circleColliderObj = new StarbaseCircleCollider(
					circleCollider.transform.TransformPoint(circleCollider.center),
					circleCollider.transform.localScale.x*circleCollider.radius);
				colliders.Add(circleColliderObj);
			}
			else
			{
				Debug.LogError("Starbase collider type is unsupported");
			}
		}
		return colliders;
	}

	/// <summary>
	/// Serialize writes the enum name, such as "CIRCLE", under "type"; subclasses add their shape
	/// fields.
	/// </summary>
	public abstract class StarbaseCollider
	{
		public readonly ColliderType Type;

		public StarbaseCollider(ColliderType type)
		{
			Type = type;
		}

		public enum ColliderType
		{
			CIRCLE,
			LINE
		}

		public virtual CommandData Serialize()
		{
			var data = new CommandData();
			data.SetString("type", Type.ToString());
			return data;
		}

		public abstract void DebugDraw(Vector2 shift);
	}

	public class StarbaseCircleCollider : StarbaseCollider
	{
		private Vector2 _center;
		private float _radius;

		public StarbaseCircleCollider(Vector2 center,
			float radius)
			: base(ColliderType.CIRCLE)
		{
			_center = center;
			_radius = radius;
		}

		/// <summary>
		/// Center and radius are rounded to whole numbers for the command data.
		/// </summary>
		public override CommandData Serialize()
		{
			CommandData data = base.Serialize();
			var center = new CommandData();
			center.SetInt("x", Mathf.RoundToInt(_center.x));
			center.SetInt("y", Mathf.RoundToInt(_center.y));
			data.SetCommandData("center", center);
			data.SetInt("radius", Mathf.RoundToInt(_radius));
			return data;
		}

		public override void DebugDraw(Vector2 shift)
		{
			// Drawn in white, offset by shift.
			DebugPanel.DrawCircle(_center + shift, _radius, Color.white, 0);
		}
	}
}
