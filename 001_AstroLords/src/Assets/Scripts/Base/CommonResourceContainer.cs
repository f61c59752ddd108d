/*
 * Maps game entity types to prefab asset paths and asset bundle names, loads the prefabs through
 * DLC.Load (one Oort prefab uses Resources.Load instead), and either returns them or spawns
 * instances. Lookup methods such as GetAsteroidPrefab and GetStarbaseWeaponPath only pick a path
 * and bundle pair; the Create methods call them and then spawn a copy through
 * ClassUtils.Instantiate or the Pool. GetOortZoomedResourcePrefab reuses the small asteroid lookup
 * for asteroid map entities. CreateStarbaseInstance passes cannon data on to the spawned
 * StarbaseWeaponsView. Most failed loads are logged and turned into a null return.
 */
namespace Assets.Scripts.Base
{
    using global::AstroLords.Base.Buildings;
    using global::AstroLords.Base.Buildings.Starbase;
    using global::AstroLords.Domain;
    using global::AstroLords.UI.Oort;
    using global::AstroLords.Core.View;
    using UnityEngine;
    using System.Collections.Generic;
    using Assets.Scripts.Clean.Configuration;

    /// <summary>
    /// Stateless holder of static factory and lookup methods, so callers can use it anywhere
    /// without an instance.
    /// </summary>
    public class CommonResourceContainer
    {
        public static BaseAsteroid CreateAsteroidInstance(BasesConfig.BaseType type, bool isSmall = false)
        {
            // The lookup returns the BaseAsteroid component on the loaded prefab, not a scene
            // object, so a copy has to be spawned before it is used.
            var prefab = GetAsteroidPrefab(type, isSmall);
            // The `as` cast gives null instead of throwing if the spawned object is not a
            // BaseAsteroid.
            return ClassUtils.Instantiate(prefab, true) as BaseAsteroid;
        }

        public static Transform CreateOortStarbaseDisabled()
        {
            // The resource name depends only on the global MobileUI flag; both variants are loaded
            // from Resources rather than from an asset bundle.
            string path;
            if (Assets.Scripts.AstroLords.Config.AppGlobalVariables.MobileUI)
            {
                path = "OortStarbaseDisabledMobile";
            }
            else
            {
                path = "OortStarbaseDisabled";
            }

            // Each call spawns a new copy and returns only its transform, so the caller owns the
            // new GameObject and must destroy it.
            return (UnityEngine.Object.Instantiate(Resources.Load(path)) as GameObject).transform;
        }

        public static BaseAsteroid GetAsteroidPrefab(BasesConfig.BaseType type, bool isSmall)
        {
            // Every asteroid path starts under this folder. The branch below picks the subfolder
            // and the bundle together, so the two must stay paired when a prefab is moved.
            string path = "BaseAsteroids/";
            string assetBundleName = null;

            if (isSmall)
            {
                // Small variants mostly live in Small/ inside the AsteroidsSmall bundle. For
                // example, MAIN_PREMIUM_2 with isSmall true resolves to
                // "BaseAsteroids/Small/Asteroid_Main_Premium_2_Small" in AsteroidsSmall.
                switch (type)
                {
                    case BasesConfig.BaseType.MAIN_DEFAULT:
                        path += "Small/Asteroid_Main_Default_Small";
                        assetBundleName = "AsteroidsSmall";
                        break;
                    case BasesConfig.BaseType.MAIN_PREMIUM_1:
                        path += "Small/Asteroid_Main_Premium_Small";
                        assetBundleName = "AsteroidsSmall";
                        break;
                    case BasesConfig.BaseType.MAIN_PREMIUM_2:
                        path += "Small/Asteroid_Main_Premium_2_Small";
                        assetBundleName = "AsteroidsSmall";
                        break;
                    case BasesConfig.BaseType.MAIN_PREMIUM_3:
                        path += "Small/Asteroid_Main_Premium_3_Small";
                        assetBundleName = "AsteroidsSmall";
                        break;
                    // The three default secondary types share one prefab, so a visual difference
                    // between them cannot come from this lookup.
                    case BasesConfig.BaseType.SECONDARY_1:
                    case BasesConfig.BaseType.SECONDARY_2:
                    case BasesConfig.BaseType.SECONDARY_3:
                        path += "Small/Asteroid_Secondary_Default_Small";
                        assetBundleName = "AsteroidsSmall";
                        break;
                    case BasesConfig.BaseType.SECONDARY_PREMIUM_1:
                        path += "Small/Asteroid_Secondary_Premium_Small";
                        assetBundleName = "AsteroidsSmall";
                        break;
                    case BasesConfig.BaseType.SECONDARY_PREMIUM_2:
                        path += "Small/Asteroid_Secondary_Premium_2_Small";
                        assetBundleName = "AsteroidsSmall";
                        break;
                    case BasesConfig.BaseType.SECONDARY_PREMIUM_3:
                        path += "Small/Asteroid_Secondary_Premium_3_Small";
                        assetBundleName = "AsteroidsSmall";
                        break;
                    case BasesConfig.BaseType.ALIEN:
                        path += "Small/Alien_Asteroid_Small";
                        assetBundleName = "AsteroidsSmall";
                        break;
                    // EMPTY is the exception in the small branch: it uses the
                    // Other/Crystal_Asteroid prefab from the AsteroidsOther bundle.
                    case BasesConfig.BaseType.EMPTY:
                        path += "Other/Crystal_Asteroid";
                        assetBundleName = "AsteroidsOther";
                        break;
                    // The default case only logs. The load below still runs with the bare
                    // "BaseAsteroids/" path and a null bundle name, and the null check reports
                    // both values.
                    default:
                        Debug.LogError("Asteroid prefab not found.");
                        break;
                }
            }
            else
            {
                // Full-size variants live in Base/ inside AsteroidsBase. ALIEN and EMPTY come from
                // AsteroidsOther instead, with ALIEN in the Other/ folder and EMPTY in Base/.
                switch (type)
                {
                    case BasesConfig.BaseType.MAIN_DEFAULT:
                        path += "Base/Asteroid_Main_Default";
                        assetBundleName = "AsteroidsBase";
                        break;
                    case BasesConfig.BaseType.MAIN_PREMIUM_1:
                        path += "Base/Asteroid_Main_Premium";
                        assetBundleName = "AsteroidsBase";
                        break;
                    case BasesConfig.BaseType.MAIN_PREMIUM_3:
                        path += "Base/Asteroid_Main_Premium_3";
                        assetBundleName = "AsteroidsBase";
                        break;
                    case BasesConfig.BaseType.MAIN_PREMIUM_2:
                        path += "Base/Asteroid_Main_Premium_2";
                        assetBundleName = "AsteroidsBase";
                        break;
                    case BasesConfig.BaseType.SECONDARY_1:
                    case BasesConfig.BaseType.SECONDARY_2:
                    case BasesConfig.BaseType.SECONDARY_3:
                        path += "Base/Asteroid_Secondary_Default";
                        assetBundleName = "AsteroidsBase";
                        break;
                    case BasesConfig.BaseType.SECONDARY_PREMIUM_1:
                        path += "Base/Asteroid_Secondary_Premium";
                        assetBundleName = "AsteroidsBase";
                        break;
                    case BasesConfig.BaseType.SECONDARY_PREMIUM_2:
                        path += "Base/Asteroid_Secondary_Premium_2";
                        assetBundleName = "AsteroidsBase";
                        break;
                    case BasesConfig.BaseType.SECONDARY_PREMIUM_3:
                        path += "Base/Asteroid_Secondary_Premium_3";
                        assetBundleName = "AsteroidsBase";
                        break;
                    case BasesConfig.BaseType.ALIEN:
                        path += "Other/Alien_Asteroid";
                        assetBundleName = "AsteroidsOther";
                        break;
                    case BasesConfig.BaseType.EMPTY:
                        path += "Base/Crystal_Asteroid";
                        assetBundleName = "AsteroidsOther";
                        break;
                    default:
                        Debug.LogError("Asteroid prefab not found.");
                        break;
                }
            }

            var prefab = DLC.Load(path, assetBundleName) as GameObject;

            if (prefab == null)
            {
                // Path and bundle are logged before the error so a wrong pairing can be seen in
                // the log.
                Debug.Log("Path: " + path + "; assetBundleName: " + assetBundleName);
                Debug.LogError(string.Format("Prefab for asteroid {0} not set", type.ToString()));
                return null;
            }

            // Returns the component on the prefab asset itself. Callers such as
            // CreateAsteroidInstance must spawn a copy before changing it.
            return prefab.GetComponent<BaseAsteroid>();
        }

        public static GameObject GetSunPrefab()
        {
            // Returns the prefab asset without spawning it, so the caller is responsible for
            // creating an instance.
            return DLC.Load("OORTassets/Sun/Sun", "OORTassets") as GameObject;
        }

        private static string GetZoomedName(bool isZoomed)
        {
            return isZoomed? "Near" : "Far";
        }

        public static Transform GetOortZoomedResourcePrefab(StarMapEntity starMapEntity, bool near)
        {
            string path = string.Empty;
            string assetBundleName = string.Empty;

            // The near flag only matters for ALIEN_ASTEROID, EXPLORATION_MISSION and MISSION;
            // every other case picks the same prefab at either zoom level.
            switch (starMapEntity)
            {
                case StarMapEntity.USER_ASTEROID:
                    // Player asteroids use the generic far-zoom star marker instead of an asteroid
                    // model.
                    path = "OORTassets/NotZoomedResources/Star";
                    assetBundleName = "OORTassets";
                    break;
                case StarMapEntity.BLUE_NEBULA:
                    path = "OORTassets/Nebulas/BlueNebula";
                    assetBundleName = "OORTassets";
                    break;
                case StarMapEntity.CYAN_NEBULA:
                    path = "OORTassets/Nebulas/CyanNebula";
                    assetBundleName = "OORTassets";
                    break;
                case StarMapEntity.VIOLETE_NEBULA:
                    path = "OORTassets/Nebulas/VioleteNebula";
                    assetBundleName = "OORTassets";
                    break;
                case StarMapEntity.GREEN_NEBULA:
                    path = "OORTassets/Nebulas/GreenNebula";
                    assetBundleName = "OORTassets";
                    break;
                case StarMapEntity.UNDEFINED_OBJECT:
                    path = "OORTassets/MystAsteroid/MystAsteroid";
                    assetBundleName = "OORTassets";
                    break;
                // Asteroid map entities delegate to the small asteroid prefabs and return straight
                // away, skipping the shared load below.
                case StarMapEntity.MAIN_ASTEROID_DEFAULT:
                    return GetAsteroidPrefab(BasesConfig.BaseType.MAIN_DEFAULT, true).transform;
                case StarMapEntity.MAIN_ASTEROID_PREMIUM_1:
                    return GetAsteroidPrefab(BasesConfig.BaseType.MAIN_PREMIUM_1, true).transform;
                case StarMapEntity.MAIN_ASTEROID_PREMIUM_2:
                    return GetAsteroidPrefab(BasesConfig.BaseType.MAIN_PREMIUM_2, true).transform;
                case StarMapEntity.MAIN_ASTEROID_PREMIUM_3:
                    return GetAsteroidPrefab(BasesConfig.BaseType.MAIN_PREMIUM_3, true).transform;
                case StarMapEntity.SECONDARY_ASTEROID_DEFAULT:
                    // The default secondary entity maps to SECONDARY_1, which shares its prefab
                    // with SECONDARY_2 and SECONDARY_3.
                    return GetAsteroidPrefab(BasesConfig.BaseType.SECONDARY_1, true).transform;
                case StarMapEntity.SECONDARY_ASTEROID_PREMIUM_1:
                    return GetAsteroidPrefab(BasesConfig.BaseType.SECONDARY_PREMIUM_1, true).transform;
                case StarMapEntity.SECONDARY_ASTEROID_PREMIUM_2:
                    return GetAsteroidPrefab(BasesConfig.BaseType.SECONDARY_PREMIUM_2, true).transform;
                case StarMapEntity.SECONDARY_ASTEROID_PREMIUM_3:
                    return GetAsteroidPrefab(BasesConfig.BaseType.SECONDARY_PREMIUM_3, true).transform;
                case StarMapEntity.ALIEN_ASTEROID:
                    // An alien asteroid shows its small model only when near; when far it reuses
                    // the same star marker as USER_ASTEROID.
                    if (near)
                    {
                        return GetAsteroidPrefab(BasesConfig.BaseType.ALIEN, true).transform;
                    }
                    else
                    {
                        path = "OORTassets/NotZoomedResources/Star";
                        assetBundleName = "OORTassets";
                    }
                    break;
                case StarMapEntity.EMPTY_ASTEROID:
                    return GetAsteroidPrefab(BasesConfig.BaseType.EMPTY, true).transform;

                case StarMapEntity.OBELISK:
                    path = "OORTassets/Obelisk/Obelisk";
                    assetBundleName = "OORTassets";
                    break;
                case StarMapEntity.ASTEROID_FRAGMENTS:
                    path = "OORTassets/ShattersAsteroid/ShattersAsteroid";
                    assetBundleName = "OORTassets";
                    break;
                case StarMapEntity.SHIP_FRAGMENTS:
                    path = "OORTassets/ShattersShips/ShattersShips";
                    assetBundleName = "OORTassets";
                    break;
                case StarMapEntity.TRADE_STATION:
                    path = "OORTassets/Trade station/TradeStation";
                    assetBundleName = "OORTassets";
                    break;
                case StarMapEntity.TRITIUM_BOSS:
                    path = "OORTassets/TritiumBoss/TritiumBoss";
                    assetBundleName = "OORTassets";
                    break;
                case StarMapEntity.UNKNOWN:
                    path = "OORTassets/EmptyStar/EmptyStar";
                    assetBundleName = "OORTassets";
                    break;
                case StarMapEntity.EXPLORATION_MISSION:
                    // The near variant loads the current-position version of the exploration
                    // mission marker; the far one loads the plain marker.
                    if (near)
                    {
                        path = "OORTassets/MissionsLines/hex_explorationMission_currentPosition";
                        assetBundleName = "OORTassets";
                    }
                    else
                    {
                        path = "OORTassets/MissionsLines/hex_explorationMission";
                        assetBundleName = "OORTassets";
                    }
                    break;
                case StarMapEntity.MISSION:
                    if (near)
                    {
                        path = "OORTassets/MissionsLines/mission_currentPosition";
                        assetBundleName = "OORTassets";
                    }
                    else
                    {
                        path = "OORTassets/MissionsLines/mission";
                        assetBundleName = "OORTassets";
                    }
                    break;
            }

            // Only cases that set a path and did not return early reach this load.
            var prefab = DLC.Load(path, assetBundleName) as GameObject;

            if (prefab == null)
            {
                Debug.LogError("Cant find OortZoomedResource prefab " + path);
                return null;
            }

            // Returns the prefab's transform, not a spawned instance.
            return prefab.transform;
        }

        // ================================= STARBASES ====================================================

        public static GameObject CreateStarbaseInstance(IReadonlyStarbaseModel starbase, bool isAlien, bool isSmall)
        {
            // Copies the model's cannons into a new list and passes it to the main overload with
            // the premium flag taken from BuildingType. The list passed on is never null, so
            // weapons are always shown through this route.
            var zCannons = new List<IReadonlyStarbaseCannonModel>();
            foreach (var zCannon in starbase.ExistingCannons)
            {
                zCannons.Add(zCannon);
            }

            return CreateStarbaseInstance(starbase.ExistingCannonsCount, zCannons, starbase.BuildingType == EntityType.StarbasePremium, isAlien, isSmall);
        }

        public static GameObject CreateStarbaseInstance(int cannonsCount, IEnumerable<IReadonlyStarbaseCannonModel> cannons, bool isPremium, bool isAlien, bool isSmall)
        {
            // The premium flag picks the EntityType given to the view's Init call. It only changes
            // the path in the small branch.
            EntityType starbaseType = isPremium ? EntityType.StarbasePremium : EntityType.Starbase;
            string path = null, assetBundleName = null;
            string alienOrUser = string.Empty;

            if (isAlien)
            {
                // Relies on the enum name, so renaming ALIEN also renames the folder this code
                // expects.
                alienOrUser = "/" + BasesConfig.BaseType.ALIEN.ToString();
            }

            if (isSmall)
            {
                string premiumOrNot = isPremium ? "/BasePremium" : string.Empty;
                // Example: alien, premium, small and 3 cannons give
                // "Starbases/Base/ALIEN/BasePremium/Starbase3" in StarbasesBase. The cannon count
                // picks the prefab, so every count used needs its own asset.
                path = "Starbases/Base" + alienOrUser + premiumOrNot + "/Starbase" + cannonsCount;
                assetBundleName = "StarbasesBase";
            }
            else
            {
                // Hangar paths leave out the premium folder. Example: a non-alien starbase with 2
                // cannons gives "Starbases/Hangar/Starbase2" in StarbasesHangar.
                path = "Starbases/Hangar" + alienOrUser + "/Starbase" + cannonsCount;
                assetBundleName = "StarbasesHangar";
            }

            var prefab = DLC.Load(path, assetBundleName) as GameObject;
            if (prefab == null)
            {
                Debug.LogError("Cant find starbase prefab #" + cannonsCount);
                return null;
            }

            var starbaseView = prefab.GetComponent<BuildingView>();
            GameObject go;
            // The pooled route is used only when the prefab has a BuildingView and a Pool instance
            // exists; otherwise the prefab is instantiated directly without calling Init.
            if (starbaseView != null && Pool.Instance != null)
            {
                // Init takes the cannon count minus one, so 3 cannons pass 2. The prefab's view is
                // set up before it is handed to Pop, and the popped copy is set up again with the
                // same values.
                starbaseView.Init(starbaseType, cannonsCount - 1, BasesConfig.BaseType.NONE, false);
                go = Pool.Instance.Pop(starbaseView).gameObject;
                starbaseView = go.GetComponent<BuildingView>();
                starbaseView.Init(starbaseType, cannonsCount - 1, BasesConfig.BaseType.NONE, false);
            }
            else
            {
                go = ClassUtils.Instantiate(prefab, true) as GameObject;
            }

            // Reads StarbaseWeaponsView from the spawned object; the prefab is expected to carry
            // it.
            var weapons = go.GetComponent<StarbaseWeaponsView>();
            // A null cannon list skips Show, so the starbase is returned without weapons being set
            // up.
            if (cannons != null)
            {
                weapons.Show(cannons, cannonsCount, isSmall, isAlien);
            }

            return go;
        }

        // ================================= STARBASE WEAPONS ====================================================

        [System.ObsoleteAttribute]
        public static StarbaseWeaponView CreateStarbaseWeapon(WeaponSector type)
        {
            // Maps the five sectors in order to Riffle_01 through Riffle_05, always from the
            // hangar folder and the StarbasesWeaponsLarge bundle. The spawn flag here is false,
            // while the index-based overload passes true.
            string path = "StarbaseWeapons/Hangar/";
            switch(type)
            {
                case WeaponSector.Basic:
                    path = path + "Riffle_01";
                    break;
                case WeaponSector.Level1:
                    path = path + "Riffle_02";
                    break;
                case WeaponSector.Level2:
                    path = path + "Riffle_03";
                    break;
                case WeaponSector.Level3:
                    path = path + "Riffle_04";
                    break;
                case WeaponSector.Unique:
                    path = path + "Riffle_05";
                    break;
            }

            // Logs every load, unlike the other weapon loaders.
            Debug.Log("Loading starbase weapon: " + path);
            var prefab = DLC.Load(path, "StarbasesWeaponsLarge") as GameObject;
            if (prefab == null)
            {
                Debug.LogError("Cant find prefab for starbase weapon for sector " + type.ToString());
                return null;
            }

            var weaponController = prefab.GetComponent<StarbaseWeaponView>();
            return ClassUtils.Instantiate(weaponController, false) as StarbaseWeaponView;
        }

        public static StarbaseWeaponView CreateStarbaseWeapon(int weaponIndex, bool isSmall, bool isAlien)
        {
            string path, assetBundleName;
            // isSmall is passed as the battle-or-hangar switch, so small starbases get Battle
            // models from StarbaseWeaponsSmall and large ones get Hangar models from
            // StarbasesWeaponsLarge.
            GetStarbaseWeaponPath(weaponIndex, isSmall, isAlien, out path, out assetBundleName);

            var prefab = DLC.Load(path, assetBundleName) as GameObject;
            if (prefab == null)
            {
                Debug.LogError("Cant find prefab for starbase weapon with ind = " + weaponIndex.ToString() + " path=" + path);
                return null;
            }

            var weaponController = prefab.GetComponent<StarbaseWeaponView>();
            return ClassUtils.Instantiate(weaponController, true) as StarbaseWeaponView;
        }

        public static void GetStarbaseWeaponPath(int weaponInd, bool fightOrHangarModel, bool isAlien, out string path, out string assetBundleName)
        {
            // True selects the Battle folder and the small weapons bundle; false selects the
            // Hangar folder and the large one.
            if (fightOrHangarModel)
            {
                path = "StarbaseWeapons/Battle/";
                assetBundleName = "StarbaseWeaponsSmall";
            }
            else
            {
                path = "StarbaseWeapons/Hangar/";
                assetBundleName = "StarbasesWeaponsLarge";
            }

            if (isAlien)
            {
                // Alien weapons sit in an ALIEN subfolder of the same bundle, so the bundle name
                // does not change.
                path += "ALIEN/";
            }

            // Indices do not map to file numbers in order: 0 is Riffle_06, 1 to 3 are Riffle_01 to
            // Riffle_03, 4 is Riffle_05 and 5 is Riffle_04. For example, index 4 in battle,
            // non-alien mode gives "StarbaseWeapons/Battle/Riffle_05".
            switch (weaponInd)
            {
                case 0:
                    path = path + "Riffle_06";
                    break;
                case 1:
                    path = path + "Riffle_01";
                    break;
                case 2:
                    path = path + "Riffle_02";
                    break;
                case 3:
                    path = path + "Riffle_03";
                    break;
                case 4:
                    path = path + "Riffle_05";
                    break;
                case 5:
                    path = path + "Riffle_04";
                    break;
            }
        }

        public static StarbaseWeaponView CreateStarbaseDestroyedWeaponGameObject()
        {
            // One shared prefab from StarbaseWeaponsCommon is used for every destroyed weapon,
            // whatever its type, size or owner.
            string path = "StarbaseWeapons/Common/Destroyed_Riffle";
            // Spawns the loaded object with the false flag and returns its StarbaseWeaponView
            // component; there is no null check on the load, unlike the other weapon loaders.
            return (ClassUtils.Instantiate(DLC.Load(path, "StarbaseWeaponsCommon"), false) as GameObject).GetComponent<StarbaseWeaponView>();
        }
        // ================================= HANGARS ====================================================

        public static GameObject GetHangarShipPrefab(ShipType type)
        {
            // Each ship type maps to a folder name in ShipsHangar, and premium variants add the
            // _PREM suffix. USER_SHIP_1 maps to ASSASIN and USER_SHIP_0 to DREADNOUGHT.
            string path = "Ships/Hangar/";
            switch (type)
            {
                case ShipType.ATLANTIS:
                    path += "ATLANTIS";
                    break;
                case ShipType.PREMIUM_ATLANTIS:
                    path += "ATLANTIS_PREM";
                    break;
                case ShipType.BATTLESHIP:
                    path += "BATTLESHIP";
                    break;
                case ShipType.PREMIUM_BATTLESHIP:
                    path += "BATTLESHIP_PREM";
                    break;
                case ShipType.CRUISER:
                    path += "CRUISER";
                    break;
                case ShipType.PREMIUM_CRUISER:
                    path += "CRUISER_PREM";
                    break;
                case ShipType.DESTROYER:
                    path += "DESTROYER";
                    break;
                case ShipType.PREMIUM_DESTROYER:
                    path += "DESTROYER_PREM";
                    break;
                case ShipType.FRIGATE:
                    path += "FRIGATE";
                    break;
                case ShipType.PREMIUM_FRIGATE:
                    path += "FRIGATE_PREM";
                    break;
                case ShipType.SCOUT:
                    path += "SCOUT";
                    break;
                case ShipType.PREMIUM_SCOUT:
                    path += "SCOUT_PREM";
                    break;
                case ShipType.TITAN:
                    path += "TITAN";
                    break;
                case ShipType.PREMIUM_TITAN:
                    path += "TITAN_PREM";
                    break;
                case ShipType.USER_SHIP_1:
                    path += "ASSASIN";
                    break;
                case ShipType.PREMIUM_USER_SHIP_1:
                    path += "ASSASIN_PREM";
                    break;
                case ShipType.USER_SHIP_0:
                    path += "DREADNOUGHT";
                    break;
                case ShipType.PREMIUM_USER_SHIP_0:
                    path += "DREADNOUGHT_PREM";
                    break;
                default:
                    Debug.LogError("Could not find ship prefab of type " + type.ToString());
                    // An unmapped type returns before any load is attempted.
                    return null;
            }

            // Returns the prefab asset itself; CreateHangarShip is the route that spawns a copy.
            return DLC.Load(path, "ShipsHangar") as GameObject;
        }

        public static GameObject CreateHangarShip(ShipType type)
        {
            var prefab = GetHangarShipPrefab(type);

            // Covers both an unmapped type and a failed load, since the lookup returns null in
            // either case.
            if (prefab == null)
            {
                Debug.LogError("Could not load a ship.");
                return null;
            }
            // A direct cast is used here instead of `as`, so a non-GameObject result throws
            // InvalidCastException instead of giving null.
            return (GameObject)ClassUtils.Instantiate(prefab, false);
        }
    }
}
