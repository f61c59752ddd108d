/*
 * A ship type for starbases, built by ShipManager for starbase ship types. It works out weapon and
 * radar slot counts from the level through StarbaseConfig, hands the non-null weapons to its
 * StarbaseView, and tells BattleClient which team received a starbase. It only matches pooled
 * starbases of the same Type.
 */
using System.Collections.Generic;
using AstroLords.Configs;
using AstroLords.Domain;
using AstroLords.Domain.Config;
using Astrolords.Datatypes;
using UnityEngine;

namespace Battle
{
	[RequireComponent(typeof(StarbaseView))]
	public class StarbaseBase : ShipBase
	{
		private bool _isAlien;
		private int _weaponsCount;

		public bool IsAlien { get { return _isAlien; } }

		/// <summary>
		/// Scans the cannon slots from the highest down and returns index+1 of the first slot whose
		/// unlock level is at or below the level. For unlock levels [1,3,5] and level 4: slot 2
		/// needs 5 and is skipped, slot 1 needs 3, so the result is 2.
		/// </summary>
		public static int GetStarbaseWeaponsCountByLevel(int level, EntityType type)
		{
			var starbaseConfig = ConfigController.Instance.getConfig<StarbaseConfig>();
			for (int i = starbaseConfig.CannonSlotsCount - 1; i >= 0; i--)
			{
				var accessibleLevel = starbaseConfig.GetCannonAccessibleLevel(i);
				if (level >= accessibleLevel)
					return i + 1;
			}
			return starbaseConfig.CannonSlotsCount;
		}

		/// <summary>
		/// Same scan as the weapons count, applied to the radar slots.
		/// </summary>
		public static int GetStarbaseRadarCountByLevel(int level, EntityType type)
		{
			var starbaseConfig = ConfigController.Instance.getConfig<StarbaseConfig>();
			for (int i = starbaseConfig.RadarSlotsCount - 1; i >= 0; i--)
			{
				var accessibleLevel = starbaseConfig.GetAccessibleRadarLevel(i);
				if (level >= accessibleLevel)
					return i + 1;
			}
			return starbaseConfig.RadarSlotsCount;
		}

		private StarbaseView _starbaseView;

		public StarbaseView StarbaseView
		{
			get
			{
				return _starbaseView;
			}
		}

		protected override void Awake()
		{
			base.Awake();
			// StarbaseView is guaranteed by RequireComponent on the class.
			_starbaseView = GetComponent<StarbaseView>();
		}

		public override void RemoveShip(bool canBeRespawned, bool showExplosion)
		{
			// Always passes showExplosion true, whatever the caller asked for.
			base.RemoveShip(canBeRespawned, true);
		}

		/// <summary>
		/// Stores the level-derived weapon count and the alien flag, then runs the shared Init.
		/// </summary>
		public void InitStarbase(CommandData data, int level, bool isAlien)
		{
			_weaponsCount = GetStarbaseWeaponsCountByLevel(level, EntityType.Starbase);
			
			_isAlien = isAlien;
			Init(data);
		}

		public override void Init(CommandData data)
		{
			base.Init(data);

            List<Weapons.Weapon> createdWeapons = new List<Weapons.Weapon>();
		    // Collects the weapons in WeaponManager slots 0 to 12, skipping empty slots, so the
		    // view only receives weapons that exist.
		    for (int i = 0; i < 13; i++)
		    {
		        Weapons.Weapon weapon = WeaponManager[i];

		        if (weapon == null)
		        {
		            continue;
		        }

                createdWeapons.Add(weapon);
		    }

			_starbaseView.Init(createdWeapons); 

			BattleClient.Instance.OnStarbaseCreated(UserTeam);
		}
		
		public override void PrepareToMove(int angle)
		{
		}		
		
		public override void OnWeaponUsed(int id, bool subtractEnergy, bool subtractAmmo, bool startCooldown)
		{
			Weapons.Weapon weapon = WeaponManager.GetWeapon(id);
		}
		
		public override bool EqualsTo(PoolItem item)
		{
			if (!base.EqualsTo(item))
				return false;
			
			var starbaseBase = item as StarbaseBase;
			// Besides the base checks, a pooled item must be a starbase of the same Type to be
			// reused.
			return starbaseBase != null && Type == starbaseBase.Type;
		}
	}
}
