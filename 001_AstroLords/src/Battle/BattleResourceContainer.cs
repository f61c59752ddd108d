/*
 * Serves as the battle scene's single lookup point for prefabs, exposed through a static Instance
 * that is set when the component wakes. Prefabs kept per type are found by a linear scan of
 * serialized lists, and some lookups fall back to a default prefab. Most getters then hand the
 * chosen prefab to Pop, which asks the shared Pool for a copy and turns a missing prefab into
 * null. Getters with a typed result cast the pooled copy back to the prefab's view type, and the
 * trajectory preview is the one resource instantiated directly.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Base;
using AstroLords.Domain;
using Battle.Effects.View;
using Battle.Weapons;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Battle
{
	/// <summary>
	/// The battle scene's prefabs: ships, shells, explosions and effects. Pooled ones are handed
	/// out through the Pool, so the caller gets an active copy and pushes it back when done; a
	/// prefab missing from the scene's lists gives null.
	/// </summary>
	public class BattleResourceContainer : MonoBehaviour
	{
		/// <summary>
		/// Selects one of the three ship-destruction explosions in GetDestoryShipEffect.
		/// </summary>
		public enum ExplosionSize
		{
			Small,
			Medium,
			Big
		}

		/// <summary>
		/// A prefab kept for one entity type (a shell, or the weapon whose explosion it is).
		/// </summary>
		[Serializable]
		public class PrefabByEntityType
		{
			public EntityType Type;
			public PoolItem Prefab;
		}

		[Serializable]
		public class ShipPrefab
		{
			public ShipType Type;
			public ShipBase Prefab;
		}

		public Material BlueTeamShieldOuter;
		public Material RedTeamShieldOuter;

		/// <summary>
		/// Searched in order by GetShipPrefab; if two entries share a type, the first one wins.
		/// </summary>
		[SerializeField] private List<ShipPrefab> _ships;
		/// <summary>
		/// Starbase prefabs by level, from level 1; the alien list goes the same way.
		/// </summary>
		[SerializeField] private List<StarbaseBase> _starbases;
		[SerializeField] private List<StarbaseBase> _alienStarbases;

		[SerializeField] private List<PrefabByEntityType> _regularShells;
		[SerializeField] private PoolItem _defaultRegularShell;
		[SerializeField] private List<PrefabByEntityType> _momentalLasers;
		[SerializeField] private LinedEffectView _deathRay;
		[SerializeField] private PoolItem _fighters;
		[SerializeField] private PoolItem _bombers;
		[SerializeField] private PoolItem _mine;
		[SerializeField] private PoolItem _mineExplosion;
		[SerializeField] private PoolItem _constructionShell;
		[SerializeField] private BarrierView _constructionBarrier;
		[SerializeField] private BlackHoleView _constructionBlackHole;
		[SerializeField] private BlackHoleView _starbasePortal;
		[SerializeField] private BlackHoleView _destinationMarker;
		[SerializeField] private TeleportPortalView _teleportPortal;
		[SerializeField] private SubspaceView _subspace;
		[SerializeField] private MegaNuke _megaNuke;
		[SerializeField] private MiniMegaNuke _miniMegaNuke;

		[SerializeField] private List<PrefabByEntityType> _explosions;
		[SerializeField] private PoolItem _defaultExplosion;
		[SerializeField] private PoolItem _smallShipExplosion;
		[SerializeField] private PoolItem _mediumShipExplosion;
		[SerializeField] private PoolItem _bigShipExplosion;
		[SerializeField] private PoolItem _shellsCollision;
		[SerializeField] private PoolItem _teleportEffect;
		[SerializeField] private PoolItem _disappearingBlink;
		[SerializeField] private PoolItem _subSpaceShipOverlay;
		[SerializeField] private ShieldHitView _shieldHit;

		[SerializeField] private List<PoolItem> _asteroids;
		[SerializeField] private List<PoolItem> _surpriseAsteroids;

		[SerializeField] private EffectOnShipView _disabilityEffect;
		[SerializeField] private EffectOnShipView _bogOnShipEffect;
		[SerializeField] private EffectOnShipView _unlimEnergyEffect;
		[SerializeField] private EffectOnShipView _invulnerabilityEffect;
		[SerializeField] private EffectOnShipView _afterJoinInvulnerabilityEffect;
		[SerializeField] private EffectOnShipView _dispelEffect;
		[SerializeField] private EffectOnShipView _blueScreenEffect;
		[SerializeField] private ZoneEffectView _bogZoneEffect;
		[SerializeField] private ZoneEffectView _immobilizerZoneEffect;

		[SerializeField] private LineRenderer _shellTrajectoryPreview;
		[SerializeField] private Texture _noiseTexture;

		public static BattleResourceContainer Instance { get; private set; }

		private void Awake()
		{
			// A later container's Awake replaces the reference, so the newest instance in the
			// scene is the one served.
			Instance = this;
		}

		private void OnDestroy()
		{
			// Keeps an older container, destroyed after a newer one has woken, from clearing the
			// newer reference.
			if (Instance == this)
			{
				Instance = null;
			}
		}

		public ShipBase GetShipPrefab(ShipType type)
		{
			foreach (ShipPrefab ship in _ships)
			{
				if (ship.Type == type)
				{
					return ship.Prefab;
				}
			}
			// A missing type is logged and yields null rather than throwing, so callers have to
			// check the result.
			Debug.LogError("No battle ship prefab of type " + type);
			return null;
		}

		public StarbaseBase GetStarbasePrefab(int level, bool isAlien)
		{
			List<StarbaseBase> starbases = isAlien ? _alienStarbases : _starbases;
			// Levels are 1-based: level 1 reads index 0, and with two prefabs listed, level 3 is
			// logged and gives null.
			if (level < 1 || level > starbases.Count)
			{
				Debug.LogError("No battle starbase prefab of level " + level);
				return null;
			}
			return starbases[level - 1];
		}

		public StarbaseWeaponView CreateStarbaseWeapon(int weaponIndex, bool isAlien)
		{
			// Goes to CommonResourceContainer with true as its second argument, not through this
			// container's lists and Pop.
			return CommonResourceContainer.CreateStarbaseWeapon(weaponIndex, true, isAlien);
		}

		public PoolItem GetRegularShellGameObject(EntityType shellType)
		{
			// A shell type with no entry falls back to the default shell; if that field is unset
			// too, Pop gives null.
			return Pop(Find(_regularShells, shellType) ?? _defaultRegularShell);
		}

		public PoolItem GetMomentalLaserGameObject(EntityType shellType)
		{
			// Unlike regular shells, lasers have no default, so an unlisted type gives null.
			return Pop(Find(_momentalLasers, shellType));
		}

		public PoolItem GetDeathRayGameObject()
		{
			return Pop(_deathRay);
		}

		public PoolItem GetFightersGameObject()
		{
			return Pop(_fighters);
		}

		public PoolItem GetBombersGameObject()
		{
			return Pop(_bombers);
		}

		public PoolItem GetMineGameObject()
		{
			return Pop(_mine);
		}

		public PoolItem GetMineExplosionGameObject()
		{
			return Pop(_mineExplosion);
		}

		public PoolItem GetConstructionShellGameObject()
		{
			return Pop(_constructionShell);
		}

		public BarrierView GetConstructionBarrierGameObject()
		{
			// These fields are passed to Pop as PoolItem, so their types derive from it; the cast
			// back relies on the pool returning a copy of the prefab's own type. An unset field
			// gives null, which the cast passes through unchanged.
			return (BarrierView)Pop(_constructionBarrier);
		}

		public BlackHoleView GetConstructionBlackHoleGameObject()
		{
			return (BlackHoleView)Pop(_constructionBlackHole);
		}

		public BlackHoleView CreateStarbasePortalGameObject()
		{
			return (BlackHoleView)Pop(_starbasePortal);
		}

		public BlackHoleView CreateDestinationMarker()
		{
			return (BlackHoleView)Pop(_destinationMarker);
		}

		public TeleportPortalView CreateTeleportPortalView()
		{
			return (TeleportPortalView)Pop(_teleportPortal);
		}

		public SubspaceView CreateSubspaceView()
		{
			return (SubspaceView)Pop(_subspace);
		}

		public Nuke GetMegaNukeGameObject()
		{
			return (Nuke)Pop(_megaNuke);
		}

		public Nuke GetMiniMegaNukeGameObject()
		{
			return (Nuke)Pop(_miniMegaNuke);
		}

		/// <summary>
		/// The explosion of the given shell type, or the plain one for a type with none of its own
		/// (EntityType.None gives the plain one).
		/// </summary>
		public PoolItem GetExplosionGameObject(EntityType shellType)
		{
			return Pop(Find(_explosions, shellType) ?? _defaultExplosion);
		}

		public PoolItem GetDestoryShipEffect(ExplosionSize size)
		{
			switch (size)
			{
				case ExplosionSize.Small:
					return Pop(_smallShipExplosion);
				case ExplosionSize.Big:
					return Pop(_bigShipExplosion);
				// Medium, and any value outside the enum, uses the medium explosion.
				default:
					return Pop(_mediumShipExplosion);
			}
		}

		public PoolItem CreateShellsCollizionEffect()
		{
			return Pop(_shellsCollision);
		}

		public PoolItem CreateTeleportEffectView()
		{
			return Pop(_teleportEffect);
		}

		public PoolItem CreateDisappearingBlink()
		{
			return Pop(_disappearingBlink);
		}

		public PoolItem GetSubSpaceShipOverlayGameObject()
		{
			return Pop(_subSpaceShipOverlay);
		}

		public ShieldHitView CreateShieldHitView()
		{
			return (ShieldHitView)Pop(_shieldHit);
		}

		/// <summary>
		/// A random asteroid model; a surprise asteroid takes one of the surprise models. The
		/// caller scales it to the size.
		/// </summary>
		public PoolItem GetRandomAsteroidGameObject(AsteroidType type, int size, EntityType prizeType)
		{
			// Only SURPRISE selects the surprise list; every other type uses the regular
			// asteroids.
			List<PoolItem> asteroids = type == AsteroidType.SURPRISE ? _surpriseAsteroids : _asteroids;
			if (asteroids == null || asteroids.Count == 0)
			{
				return null;
			}
			// Random.Range with int bounds excludes the upper one, so the index runs from 0 to
			// Count - 1; a list of three picks 0, 1 or 2 with equal chance.
			return Pop(asteroids[Random.Range(0, asteroids.Count)]);
		}

		public EffectOnShipView GetDisabilityEffect()
		{
			return (EffectOnShipView)Pop(_disabilityEffect);
		}

		public EffectOnShipView GetBogOnShipEffect()
		{
			return (EffectOnShipView)Pop(_bogOnShipEffect);
		}

		public EffectOnShipView GetUnlimEnergyEffect()
		{
			return (EffectOnShipView)Pop(_unlimEnergyEffect);
		}

		public EffectOnShipView GetInvulnerabilityEffect()
		{
			return (EffectOnShipView)Pop(_invulnerabilityEffect);
		}

		public EffectOnShipView GetAfterJoinInvulnerabilityEffect()
		{
			return (EffectOnShipView)Pop(_afterJoinInvulnerabilityEffect);
		}

		public EffectOnShipView CreateDispelInstance()
		{
			return (EffectOnShipView)Pop(_dispelEffect);
		}

		public EffectOnShipView GetBlueScreenEffect()
		{
			return (EffectOnShipView)Pop(_blueScreenEffect);
		}

		public ZoneEffectView GetBogZoneEffect()
		{
			return (ZoneEffectView)Pop(_bogZoneEffect);
		}

		public ZoneEffectView GetImmobilizerZoneEffect()
		{
			return (ZoneEffectView)Pop(_immobilizerZoneEffect);
		}

		/// <summary>
		/// A new line of its own for the aiming preview, not pooled.
		/// </summary>
		public LineRenderer CreateShellTrajectoryPreview()
		{
			if (_shellTrajectoryPreview == null)
			{
				return null;
			}
			// Instantiate makes a fresh copy outside the pool on every call, so each call adds a
			// new object to the scene.
			return (LineRenderer)Instantiate(_shellTrajectoryPreview);
		}

		public Texture GetNoiseTexture()
		{
			return _noiseTexture;
		}

		/// <summary>
		/// Returns the first entry with a matching type, or null for a null list or no match, which
		/// lets callers chain a default with ??.
		/// </summary>
		private static PoolItem Find(List<PrefabByEntityType> prefabs, EntityType type)
		{
			if (prefabs != null)
			{
				foreach (PrefabByEntityType prefab in prefabs)
				{
					if (prefab.Type == type)
					{
						return prefab.Prefab;
					}
				}
			}
			return null;
		}

		private static PoolItem Pop(PoolItem prefab)
		{
			// A null prefab never reaches the pool, so the getter of an unset field quietly gives
			// null.
			return prefab == null ? null : Pool.Instance.Pop(prefab);
		}
	}
}
