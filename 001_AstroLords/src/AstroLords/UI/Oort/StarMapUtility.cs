/*
 * Static helpers behind the star map view. They map sector entities to StarMapEntity kinds and
 * derive a starbase's cannon count and the indexes of its broken cannons; handleStarBaseWeapons
 * takes that kind and that index set to fill each LOD's weapon slots with intact or destroyed
 * cannon models. Other helpers attach behaviours and views to nebula and trade station prefabs,
 * adjust particle renderers, and place mission markers by interpolating between start and end
 * points from server time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using AstroLords.Base;
using AstroLords.Domain;
using AstroLords.Domain.Base;
using AstroLords.Domain.OortCloud;
using AstroLords.Domain.Diplomacy;
using AstroLords.Domain.Missions;
using Assets.Scripts.Base;
using static Assets.Scripts.Clean.Configuration.BasesConfig;
using AstroLords.Domain.Tutorial;
using AstroLords.Domain.Hangar.Cannons;
using AstroLords.Base.Techs;
using AstroLords.Player;
using AstroLords.Base.Buildings;

namespace AstroLords.UI.Oort {
    public static class StarMapUtility {
        /// <summary>
        /// Each child of starBase that has children is treated as one LOD, and for each LOD the
        /// slots WeaponSlot_00 up to the cannon count minus one are collected, so STARBASE_3 gives
        /// WeaponSlot_00, 01 and 02. A non-starbase kind yields a count of -1, so no slots are
        /// looked up or filled. The same transform is returned.
        /// </summary>
        public static Transform handleStarBaseWeapons(Transform starBase, StarMapEntity type, HashSet<int> starbaseDamagedCannons) {
            int weaponsCount = GetWeaponsCountByStarbase(type);
            var lodsByIndex = new List<List<Transform>>();
            for (int i = 0; i < starBase.childCount; i++) {
                var LOD = starBase.GetChild(i);
                if (LOD.childCount == 0) {
                    continue;
                }

                var weaponsByIndex = new List<Transform>();
                for (int j = 0; j < weaponsCount; j++) {
                    string weaponSlotName = string.Format("WeaponSlot_{0}", j.ToString("00"));
                    var weapon = LOD.FindChild(weaponSlotName);
                    if (null == weapon) {
                        Debug.LogError(string.Format("Weapons parent for starbase not found, {0}-th lod, {1}-th weapon", i, j));
                    }
                    weaponsByIndex.Add(weapon);
                }
                lodsByIndex.Add(weaponsByIndex);
            }

            foreach (var transformArray in lodsByIndex) {
                for (int i = 0; i < weaponsCount; i++) {
                    // A slot that already holds a model is left alone, so repeated calls do not
                    // stack models.
                    if (transformArray[i].childCount > 0) {
                        continue;
                    }
                    BaseType baseType = IsStarbaseAlien(type) ? BaseType.ALIEN : BaseType.MAIN_DEFAULT;
                    // The slot index is the cannon index, matching the set built by
                    // getStarbaseDamagedCannons.
                    GameObject bodyObj = starbaseDamagedCannons.Contains(i) ?
                           CommonResourceContainer.CreateStarbaseDestroyedWeaponGameObject().gameObject :
                           CommonResourceContainer.CreateStarbaseWeapon(i, false, IsStarbaseAlien(type)).gameObject;

                    // Removes the cannon activity component so the displayed model carries no
                    // cannon behaviour; Unity destroys it at the end of the frame.
                    var cannon = bodyObj.GetComponentInChildren<CannonActivity>();
                    if (null != cannon) {
                        UnityEngine.Object.Destroy(cannon);
                    }

                    // After reparenting, the local transform is reset so the model sits at the
                    // slot's origin with unit scale.
                    bodyObj.transform.parent = transformArray[i];
                    bodyObj.transform.localScale = Vector3.one;
                    bodyObj.transform.localPosition = Vector3.zero;
                    bodyObj.transform.localRotation = Quaternion.identity;

                    // Applied recursively so every child object of the model shares the root's
                    // layer.
                    GameObjectUtils.setLayerRecursevly(bodyObj.gameObject, NGUIUtils.NGUI_3D_LAYER);
                }
            }

            return starBase;
        }

        /// <summary>
        /// Trade stations are excluded from the base-type lookup even when they carry a base; a
        /// trade station that is not a DynamicSectorEntity falls through to the OortUtils mapping.
        /// A null sector gives UNKNOWN.
        /// </summary>
        public static StarMapEntity starMapEntityBySectorEntity(SectorEntity sectorItem, Dictionary<BaseType, StarMapEntity> baseTypeToStarMapEntityMap) {
            if (null == sectorItem) {
                return StarMapEntity.UNKNOWN;
            }
            if (sectorItem is SectorWithBaseEntity && sectorItem.type != OortEntityType.TRADE_STATION) {
                return StarMapUtility.starMapEntityByBaseType((sectorItem as SectorWithBaseEntity).baseInfo.Type, baseTypeToStarMapEntityMap);
            } else if(sectorItem is DynamicSectorEntity){
                return (sectorItem as DynamicSectorEntity).starMapType;
            } else {
                return OortUtils.starMapEntityByEntity(sectorItem.type);
            }
        }

        /// <summary>
        /// Alien and regular starbases with the same number share a count; any other kind returns
        /// -1.
        /// </summary>
        public static int GetWeaponsCountByStarbase(StarMapEntity type) {
            switch (type) {
                case StarMapEntity.STARBASE_1 :
                case StarMapEntity.STARBASE_1_ALIEN:
                    return 1;
                case StarMapEntity.STARBASE_2:
                case StarMapEntity.STARBASE_2_ALIEN:
                    return 2;
                case StarMapEntity.STARBASE_3:
                case StarMapEntity.STARBASE_3_ALIEN:
                    return 3;
                case StarMapEntity.STARBASE_4:
                case StarMapEntity.STARBASE_4_ALIEN:
                    return 4;
                case StarMapEntity.STARBASE_5:
                case StarMapEntity.STARBASE_5_ALIEN:
                    return 5;
                case StarMapEntity.STARBASE_6:
                case StarMapEntity.STARBASE_6_ALIEN:
                    return 6;
                default:
                    return -1;
            }
        }

        public static bool IsStarbaseAlien(StarMapEntity type) {
            switch (type) {
                case StarMapEntity.STARBASE_1_ALIEN:
                case StarMapEntity.STARBASE_2_ALIEN:
                case StarMapEntity.STARBASE_3_ALIEN:
                case StarMapEntity.STARBASE_4_ALIEN:
                case StarMapEntity.STARBASE_5_ALIEN:
                case StarMapEntity.STARBASE_6_ALIEN:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Inverse of GetWeaponsCountByStarbase and IsStarbaseAlien, so (4, true) gives
        /// STARBASE_4_ALIEN; counts outside 1 to 6 give UNKNOWN.
        /// </summary>
        public static StarMapEntity StarMapEntityByStarbase(int cannonCount, bool isAlien) {
            if (!isAlien) {
                switch (cannonCount) {
                    case 1:
                        return StarMapEntity.STARBASE_1;
                    case 2:
                        return StarMapEntity.STARBASE_2;
                    case 3:
                        return StarMapEntity.STARBASE_3;
                    case 4:
                        return StarMapEntity.STARBASE_4;
                    case 5:
                        return StarMapEntity.STARBASE_5;
                    case 6:
                        return StarMapEntity.STARBASE_6;
                }
            } else {
                switch (cannonCount) {
                    case 1:
                        return StarMapEntity.STARBASE_1_ALIEN;
                    case 2:
                        return StarMapEntity.STARBASE_2_ALIEN;
                    case 3:
                        return StarMapEntity.STARBASE_3_ALIEN;
                    case 4:
                        return StarMapEntity.STARBASE_4_ALIEN;
                    case 5:
                        return StarMapEntity.STARBASE_5_ALIEN;
                    case 6:
                        return StarMapEntity.STARBASE_6_ALIEN;
                }
            }
            return StarMapEntity.UNKNOWN;
        }

        /// <summary>
        /// A null starbase gives UNKNOWN; otherwise only its cannon count and the alien flag decide
        /// the kind.
        /// </summary>
        public static StarMapEntity starMapEntityByStarbase(AstroLords.Domain.Hangar.Starbase.StarBaseInfo starBase, bool isAlien) {
            if (null == starBase) {
                return StarMapEntity.UNKNOWN;
            }

            return StarMapEntityByStarbase(starBase.cannonCount, isAlien);
        }

        /// <summary>
        /// The alien flag comes from the sector type being ALIEN_ASTEROID, not from the base; null,
        /// trade station and other sector entities give UNKNOWN.
        /// </summary>
        public static StarMapEntity starMapEntityByStarbaseSectorEntity(SectorEntity sectorItem) {
            if (sectorItem is SectorWithBaseEntity && sectorItem.type != OortEntityType.TRADE_STATION) {
                return StarMapUtility.starMapEntityByStarbase((sectorItem as SectorWithBaseEntity).baseInfo.starBase, sectorItem.type == OortEntityType.ALIEN_ASTEROID);
            } else if(sectorItem is AlienAsteroidInfo && sectorItem.type != OortEntityType.TRADE_STATION) {
                return StarMapUtility.starMapEntityByStarbase((sectorItem as AlienAsteroidInfo).baseInfo.starBase, sectorItem.type == OortEntityType.ALIEN_ASTEROID);
            }
            return StarMapEntity.UNKNOWN;
        }

        /// <summary>
        /// Index i in the result matches cannon i and weapon slot i, so cannons [intact, broken,
        /// broken] give {1, 2}.
        /// </summary>
        public static HashSet<int> getStarbaseDamagedCannons(AstroLords.Domain.Hangar.Starbase.StarBaseInfo starBase) {
            var damagedCannons = new HashSet<int>();
            if (null == starBase) {
                return damagedCannons;
            }

            for (int i = 0; i < starBase.cannons.Count; i++) {
                if (starBase.cannons[i].broken) {
                    damagedCannons.Add(i);
                }
            }
            return damagedCannons;
        }

        /// <summary>
        /// Uses the same sector filter as starMapEntityByStarbaseSectorEntity; anything else gives
        /// an empty set, so handleStarBaseWeapons then builds only intact cannons.
        /// </summary>
        public static HashSet<int> getStarbaseDamagedCannonsBySectorEntity(SectorEntity sectorItem) {
            if (sectorItem is SectorWithBaseEntity && sectorItem.type != OortEntityType.TRADE_STATION) {
                return StarMapUtility.getStarbaseDamagedCannons((sectorItem as SectorWithBaseEntity).baseInfo.starBase);
            } else if (sectorItem is AlienAsteroidInfo && sectorItem.type != OortEntityType.TRADE_STATION) {
                return StarMapUtility.getStarbaseDamagedCannons((sectorItem as AlienAsteroidInfo).baseInfo.starBase);
            }
            return new HashSet<int>();
        }

        public static void handleNebula(StarMapResource resource, NebulaInfo nebula, OortCloudConfig config) {
            // Stores the nebula's larger side as a fraction of the Oort cloud radius, so 300
            // against a cloud radius of 1000 gives 0.3; the info object passed in is modified.
            nebula.radius = Mathf.Max(nebula.widthInKm, nebula.heightInKm) / config.oortCloudRadius;
            var behaviour = resource.prefab.gameObject.AddComponent<NebulaBehaviour>();
            behaviour.NebulaInfo = nebula;

            float oortRadius = OortUtils.oortDistanceToStarMap(Mathf.Max(nebula.widthInKm, nebula.heightInKm),  config) * 2;
            var oortEntityView = resource.prefab.GetComponent<AstroLords.OortCloud.OortEntityView>();
            oortEntityView.Show(new AstroLords.OortCloud.OortNebulaModel(nebula.id, new AstroLords.Base.OortLocationModel(nebula.location), nebula.nebulaType, nebula.StartTime), Vector3.zero);
        }


        /// <summary>
        /// Attaches a TradeStationBehaviour, resets the prefab scale and shows its view; the
        /// returned value is whatever the behaviour exposes as baseInfo after its tradeStation is
        /// assigned.
        /// </summary>
        public static DiplomacyBaseInfo handleTradeStation(StarMapResource resource, TradeStationInfo tradeStation, OortCloudConfig config) {
            var behaviour = resource.prefab.gameObject.AddComponent<TradeStationBehaviour>();
            behaviour.tradeStation = tradeStation;
            float oortRadius = OortUtils.oortDistanceToStarMap(resource.radius,  config);
            resource.prefab.localScale = Vector3.one;
            var oortEntityView = resource.prefab.GetComponent<AstroLords.OortCloud.OortEntityView>();
            oortEntityView.Show(new AstroLords.OortCloud.OortTradeStationModel(tradeStation.name, new AstroLords.Base.OortLocationModel(tradeStation.location), tradeStation.radius, tradeStation.id), Vector3.zero);
            return behaviour.baseInfo;
        }

        /// <summary>
        /// Only particle systems on the prefab itself are changed, not those on children; a null
        /// prefab is ignored.
        /// </summary>
        public static void setStartParticleSize(Transform prefab, float value) {
            if (null == prefab) {
                return;
            }

            var systems = prefab.GetComponents<ParticleSystem>();
            foreach (var system in systems) {
                system.startSize = value;
            }
        }
        /// <summary>
        /// Unlike setStartParticleSize, this reaches renderers on children too and needs a non-null
        /// prefab.
        /// </summary>
        public static void setMaxParticleSize(Transform prefab, float value) {
            var renders = prefab.GetComponentsInChildren<ParticleSystemRenderer>();

            foreach (var render in renders) {
                render.maxParticleSize = value;
            }
        }
        public static void setBillboards(Transform prefab) {
            var particleRenderers = prefab.GetComponents<ParticleSystemRenderer>();

            foreach (var particleRenderer in particleRenderers) {
                particleRenderer.renderMode = ParticleSystemRenderMode.Billboard;
            }

            // GetComponentsInChildren includes the root, so this pass also covers the child
            // renderers the first pass did not reach.
            var particleRenderers2 = prefab.GetComponentsInChildren<ParticleSystemRenderer>();

            foreach (var particleRenderer in particleRenderers2) {
                particleRenderer.renderMode = ParticleSystemRenderMode.Billboard;
            }
        }

        public static void updateExplorationMissionLocation(StarMapResource resource, AstroLords.Domain.Missions.ExplorationMissionInfo mission, bool isShowedMissions, DiplomacyBaseInfo currentBase, RadarInfo currentRadar) {
            // The marker shows only when requested and when the current base is the player's own
            // base that launched the mission.
            isShowedMissions = isShowedMissions && currentBase != null && currentBase.relationship.relationship == AstroLords.Domain.Diplomacy.DiplomacyRelationship.OWN && currentBase.id == mission.source.id;
            var sectorInfo = currentRadar != null ? currentRadar.getSectorByIndex(mission.destination.index) : null;
            // With no radar, or with the destination sector absent from it, both markers are
            // hidden.
            if (null == sectorInfo) {
                GameObjectUtils.setActive(resource.prefab, false);
                GameObjectUtils.setActive(resource.zoomedPrefab, false);
                return;
            }

            var endPosition = Vector2.zero;
            // Hex grid with odd rows shifted half a cell right: with kHexSize (2, 1.5), sector (3,
            // 5) lands at x = 6 + 1 = 7, y = 7.5, relative to the origin used as the start.
            endPosition.y = OortConstants.kHexSize.y * sectorInfo.y;
            endPosition.x = OortConstants.kHexSize.x * sectorInfo.x;
            endPosition.x += sectorInfo.y % 2 != 0 ? OortConstants.kHexSize.x * 0.5f : 0;

            // With k = 0.5 the trail position stops at most about halfway, while the zoomed marker
            // uses k * 2 and covers the full path.
            var movementInfo = getMissionProgressMovement(mission, resource, Vector2.zero, endPosition, 0.5f);

            resource.location = Vector3.Lerp(movementInfo.startPosition, movementInfo.endPosition, movementInfo.k);
            resource.zoomedPrefab.localPosition = Vector3.Lerp(movementInfo.startPosition, movementInfo.endPosition, Mathf.Clamp01(movementInfo.k * 2));

            // The trail prefab is rotated toward the travel direction and stretched along x to
            // twice the distance covered; the angle's endpoints swap while the mission returns.
            float relativeDistance = (VectorUtils.getVector2(resource.location) - VectorUtils.getVector2(movementInfo.startPosition)).magnitude;
            float angle = movementInfo.isReturning ? VectorUtils.angle(endPosition, Vector2.zero) : VectorUtils.angle(Vector2.zero, endPosition);

            GameObjectUtils.setLocalZRotate(resource.prefab, angle);
            GameObjectUtils.setXScale(resource.prefab, relativeDistance * 2);
            GameObjectUtils.setActive(resource.prefab, isShowedMissions);
            GameObjectUtils.setActive(resource.zoomedPrefab, isShowedMissions);
        }

        public static StarMapMissionMovement getMissionProgressMovement(MissionInfo mission, StarMapResource resource, Vector3 startPosition, Vector3 endPosition, float k = 1) {
            // Times are measured from the last server update: tickLeftTime is what remained then,
            // elapsedTime is what has passed since.
            float tickLeftTime = mission.arrivalDate - mission.previousUpdateDate;
            float totalTime = mission.travellingTime;
            float elapsedTime = AppUtils.serverTick - mission.previousUpdateDate;
            var movement = new StarMapMissionMovement();

            movement.startPosition = startPosition;
            movement.endPosition = endPosition;
            movement.isReturning = (mission.isReturning || mission.canceled);
            // Returning or canceled missions travel from the end back to the start.
            if (mission.isReturning || mission.canceled) {
                movement.startPosition = endPosition;
                movement.endPosition = startPosition;
            }

            if (totalTime != 0) {
                // Moves the start to where the mission was at its last update: with travellingTime
                // 100 and 40 left, start becomes the point 60 percent along the route;
                // Vector3.Lerp clamps the fraction to 0..1.
                movement.startPosition = Vector3.Lerp(movement.endPosition, movement.startPosition, tickLeftTime / totalTime);
            }
            if (tickLeftTime != 0) {
                // Progress since that update, held inside 0.01..0.99 and scaled by k, so 10
                // elapsed of 40 left gives 0.25 * k. With zero time left, movement.k is not set
                // here.
                movement.k = Mathf.Clamp(elapsedTime / tickLeftTime, 0.01f, 0.99f) * k;
            }
            return movement;
        }


        public static void updateMissionLocation(StarMapResource resource, MissionInfo mission, bool isShowedMissions, Dictionary<string, StarMapResource> starMapResourcesMap) {

            // A missing destination returns early, leaving both markers' position and visibility
            // unchanged.
            var destination = getDestinationByMission(mission, resource);
            if (null == destination) {
                return;
            }
            var startPosition = getLocationByBase(mission.source, mission.userName, mission.playerType, resource.radius, starMapResourcesMap);
            var endPosition = getLocationByBase(destination.destinationBase, destination.username, destination.playerType, resource.radius, starMapResourcesMap);

            var movementInfo = getMissionProgressMovement(mission, resource, startPosition, endPosition, 0.5f);

            resource.location = Vector3.Lerp(movementInfo.startPosition, movementInfo.endPosition, movementInfo.k);
            resource.zoomedPrefab.localPosition = Vector3.Lerp(movementInfo.startPosition, movementInfo.endPosition, Mathf.Clamp01(movementInfo.k * 2));

            // The trail runs from the adjusted start to the current location and faces the end
            // point.
            GameObjectUtils.setZScale(resource.prefab, Vector3.Distance(movementInfo.startPosition, resource.location));
            resource.prefab.LookAt(movementInfo.endPosition);
            GameObjectUtils.setActive(resource.prefab, isShowedMissions);
            GameObjectUtils.setActive(resource.zoomedPrefab, isShowedMissions);
        }

        public static AstroLords.Domain.Missions.MissionDestinationBaseInfo getDestinationByMission(AstroLords.Domain.Missions.MissionInfo mission, StarMapResource resource) {
            var destination = AstroLords.Domain.Missions.MissionUtils.getDestinationByMission(mission);
            if (null != destination) {
                return destination;
            }

            // Pirate missions take the location stored on the resource; others ask MissionUtils.
            // The fallback destination is a placeholder base with ids -1, an empty name and type
            // NONE at that location.
            var locationInfo = (mission is AstroLords.Domain.Missions.PirateMissionInfo)? resource.locationInfo : AstroLords.Domain.Missions.MissionUtils.getLocationByMission(mission);
            if (null != locationInfo) {
                return new AstroLords.Domain.Missions.MissionDestinationBaseInfo(mission.userName, new BaseInfo(-1, -1, string.Empty, BaseType.NONE, locationInfo));
            }
            return null;
        }

        public static Vector3 getLocationByBase(BaseInfo baseInfo, string userName, AstroLords.Domain.Diplomacy.PlayerType playerType, float radius, Dictionary<string, StarMapResource> starMapResourcesMap) {
            // A base already drawn on the map supplies its rendered location so the marker meets
            // it; otherwise the point is derived from the base's longitude and latitude on a
            // sphere of the given radius.
            var key = OortUtils.keyByBase(baseInfo, userName);
            if (starMapResourcesMap.ContainsKey(key)) {
                return starMapResourcesMap[key].location;
            } else {
                return GeometryUtils.getSphereLocation(baseInfo.longitude, baseInfo.latitude, radius);
            }
        }

        public static StarMapEntity starMapEntityByBaseType(BaseType type, Dictionary<BaseType, StarMapEntity> baseTypeToStarMapEntityMap) {
            // A missing mapping is logged and alerted, and UNDEFINED_OBJECT is returned rather
            // than throwing.
            if (!baseTypeToStarMapEntityMap.ContainsKey(type)) {
                Debug.Log("Exception: Not found starMap by type " + type);
                PopUpController.Instance.showAlertWithMessageKey("EXCEPTION: Not found starMap by type" + type.ToString());
                return StarMapEntity.UNDEFINED_OBJECT;
            }

            return baseTypeToStarMapEntityMap[type];
        }
    }
}
