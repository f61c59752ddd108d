/*
 * Provides stateless helpers for the Oort cloud map, plus one lazily built cache: a spiral table
 * that maps a sector index to a hex grid cell. Key builders turn bases, missions, sectors and
 * sector entities into string keys. Classifiers map entity types, diplomatic relationships and
 * filter flags onto one another. Geometry helpers use OortCloudConfig and GeometryUtils to convert
 * between drift time, degrees and kilometres, and to place transforms on a circle by bearing. The
 * drag-orbit helpers store distances on ExtendedTBDragOrbit offset by its initialDistance, so each
 * setter undoes its matching getter.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Base.Logic;
using AstroLords.Base;
using AstroLords.Configs;
using AstroLords.Domain;
using AstroLords.Domain.Base;
using AstroLords.Domain.Config;
using AstroLords.Domain.Diplomacy;
using AstroLords.Domain.Missions;
using AstroLords.Player;
using AstroLords.UI;
using AstroLords.UI.Oort;
using UnityEngine;
using Random = UnityEngine.Random;

namespace AstroLords.Domain.OortCloud
{
  public static class OortUtils
  {
    /// <summary>
    /// Maps a spiral index to a hex cell. It stays null until the first sectorPositionByIndex call
    /// fills it.
    /// </summary>
    private static Dictionary<int, Vector2> _hexMap = null;

    /// <summary>
    /// Walks 20 rings outward from cell (0,0), and ring i gets exactly 6i cells. The table
    /// therefore holds 1 + 6·(1+…+20) = 1261 entries, indices 0 to 1260. Tracing ring 1 gives
    /// (1,0), (0,-1), (-1,-1), (-1,0), (-1,1) and (0,1), the six neighbours of the origin. For
    /// rings after the first, the first loop adds one cell to the right of where the previous ring
    /// ended.
    /// </summary>
    private static void generateSpiralHexagon ()
    {
      _hexMap = new Dictionary<int, Vector2>();
      // The walk starts at (1,1) rather than the origin. The first side of ring 1 moves back to
      // (1,0) before writing its first entry.
      int x   = 1;
      int y   = 1;

      int index = 0;
      _hexMap.Add(index, Vector2.zero);
      for (int i = 1; i <= 20; ++i) {
        for (int j = Mathf.Max(0, i - 2); j < Mathf.Max(0, i - 1); ++j) {
          _hexMap.Add(++index, new Vector2(++x, y));
        }

        for (int j = 0; j < Mathf.Max(0, i - 1); ++j) {
          // The row parity tests compare with zero because C# % keeps the sign of the dividend: -1
          // % 2 is -1. Comparing with zero keeps negative rows classified the same way as positive
          // ones when x is shifted to align neighbouring rows.
          if ((y + 1) % 2 != 0)
            x--;
          _hexMap.Add(++index, new Vector2(++x, --y));
        }

        for (int j = 0; j < Mathf.Max(2, i); ++j) {
          if ((y - 1) % 2 == 0)
            x++;
          _hexMap.Add(++index, new Vector2(--x, --y));
        }

        for (int j = 0; j < i; ++j) {
          _hexMap.Add(++index, new Vector2(--x, y));
        }

        for (int j = 0; j < i; ++j) {
          if ((y + 1) % 2 != 0)
            x--;
          _hexMap.Add(++index, new Vector2(x, ++y));
        }

        for (int j = 0; j < i; ++j) {
          if ((y + 1) % 2 != 0)
            x--;
          _hexMap.Add(++index, new Vector2(++x, ++y));
        }

        for (int j = 0; j < i; ++j) {
          _hexMap.Add(++index, new Vector2(++x, y));
        }
      }
    }

    /// <summary>
    /// Builds the table on first use. Any index outside 0–1260, including a negative one, returns
    /// (0,0), the same as index 0, so callers cannot tell the two apart.
    /// </summary>
    public static Vector2 sectorPositionByIndex (int index)
    {
      if (_hexMap == null)
        generateSpiralHexagon();
      if (!_hexMap.ContainsKey(index))
        return Vector2.zero;
      return _hexMap[index];
    }

    public static string keyByBase (long baseId, string userName = null)
    {
      // A null or empty name falls back to the current player's name. For example, baseId 42 with
      // name "alpha" gives "base_alpha_42".
      userName = string.IsNullOrEmpty(userName) ? PlayerModel.CurrPlayer.Name : userName;
      return string.Format("base_{0}_{1}", userName, baseId);
    }

    /// <summary>
    /// A trade station is keyed by its owner name alone with a "sector_" prefix, which is the same
    /// prefix keyBySectorEntity uses. Every other relationship goes through the base-id key, using
    /// the relationship's user name.
    /// </summary>
    public static string keyByBase (DiplomacyBaseInfo baseInfo)
    {
      if (baseInfo.relationship.relationship == DiplomacyRelationship.TRADE_STATION)
        return string.Format("sector_" + baseInfo.relationship.userName);
      return keyByBase((BaseInfo)baseInfo, baseInfo.relationship.userName);
    }

    public static string keyByBase (BaseInfo baseInfo, string userName)
    {
      return keyByBase(baseInfo.id, userName);
    }

    /// <summary>
    /// The name passed on is the player type, a space and the player name. It is never empty, so
    /// this key never falls back to the current player.
    /// </summary>
    public static string keyByBaseWithPlayerType (long baseId, PlayerType playerType, string playerName)
    {
      return keyByBase(baseId, playerType + " " + playerName);
    }

    public static string keyByBase (BaseModel baseInfo, string userName = null)
    {
      return keyByBase(baseInfo.BaseId, userName);
    }

    public static string keyByMission (MissionInfo mission)
    {
      return "mission_" + mission.id;
    }

    /// <summary>
    /// Produces plain "x_y" with no prefix; for example, (3, -2) gives "3_-2".
    /// </summary>
    public static string keyBySector (int x, int y)
    {
      return string.Format("{0}_{1}", x, y);
    }

    public static string keyBySector (RadarSectorInfo sector)
    {
      return keyBySector(sector.x, sector.y);
    }

    public static string keyBySectorEntity (SectorEntity item)
    {
      return string.Format("sector_{0}", item.id);
    }

    /// <summary>
    /// LOCAL and BASE each test membership in their own set. Any other category matches every type
    /// that is not in the local set.
    /// </summary>
    public static bool isTypeInCategory (OortEntityType type, OortEntityCategory category)
    {
      if (category == OortEntityCategory.LOCAL)
        return OortConstants.kLocalOortTypesMap.Contains(type);
      if (category == OortEntityCategory.BASE)
        return OortConstants.kBaseOortTypesMap.Contains(type);
      return !OortConstants.kLocalOortTypesMap.Contains(type);
    }

    /// <summary>
    /// Picks the sub-popup name for an entity. The lookup table is rebuilt on each call.
    /// </summary>
    public static string hexSubPopUpByItem (SectorEntity item)
    {
      Dictionary<OortEntityType, string> dict = new Dictionary<OortEntityType, string>{
        { OortEntityType.UNDEFINED_OBJECT, "unknown" },
        { OortEntityType.USER_ASTEROID, "own_asteroid" },
        { OortEntityType.ENEMY_ASTEROID, "enemy" },
        { OortEntityType.ALLY_ASTEROID, "ally" },
        { OortEntityType.EMPTY_ASTEROID, "empty_asteroid" },
        { OortEntityType.NEUTRAL_ASTEROID, "neutral" },
        { OortEntityType.ALIEN_ASTEROID, "alien_base_unknown" },
        { OortEntityType.ASTEROID_FRAGMENTS, "known" },
        { OortEntityType.SHIP_FRAGMENTS, "known" },
        { OortEntityType.TRADE_STATION, "known" },
        { OortEntityType.NEBULA, "known" },
        { OortEntityType.SPECIAL_FRAGMENTS, "known" },
        { OortEntityType.TRITIUM_BOSS, "known" },
        { OortEntityType.NOTHING, "known" }
      };
      // A base entity is shown as "neutral" in two cases. One is an enemy-typed asteroid with no
      // WarBaseInfo. The other is an entity whose id parses as an integer and whose war info has
      // no spy sources.
      var baseItem = item as SectorWithBaseEntity;
      if (baseItem != null) {
        var enemey = baseItem.baseInfo as WarBaseInfo;
        if (enemey == null && baseItem.type == OortEntityType.ENEMY_ASTEROID) {
          return dict[OortEntityType.NEUTRAL_ASTEROID];
        }
        int tmp;
        if (int.TryParse(baseItem.id, out tmp) && enemey != null && enemey.sourceBaseIdToSpies.Count == 0) {
          return dict[OortEntityType.NEUTRAL_ASTEROID];
        }
      }

      // An alien asteroid counts as known once its spies value is above zero. A null item, or a
      // type missing from the table, yields an empty string.
      if (item is AlienAsteroidInfo && ((AlienAsteroidInfo)item).baseInfo.spies > 0) return "alien_base_known";
      return item != null && dict.ContainsKey(item.type) ? dict[item.type] : string.Empty;
    }

    public static bool isNebula (StarMapEntity type)
    {
      return type == StarMapEntity.BLUE_NEBULA ||
        type == StarMapEntity.VIOLETE_NEBULA ||
        type == StarMapEntity.CYAN_NEBULA ||
        type == StarMapEntity.GREEN_NEBULA;
    }

    /// <summary>
    /// All matches any flag; otherwise the two values must share at least one bit.
    /// </summary>
    public static bool isFilterFlag (FilterOortBasesFlags filterFlag, FilterOortBasesFlags flag)
    {
      return (filterFlag & flag) != 0 || filterFlag == FilterOortBasesFlags.All;
    }

    public static bool isFilterFlag (FilterOortBasesFlags filterFlag, DiplomacyRelationship flag)
    {
      // A relationship missing from this table, such as TRADE_STATION, matches only when the
      // filter is All.
      var dict = new Dictionary<DiplomacyRelationship, FilterOortBasesFlags> {
        { DiplomacyRelationship.ENEMY, FilterOortBasesFlags.Enemy },
        { DiplomacyRelationship.UNION, FilterOortBasesFlags.Ally },
        { DiplomacyRelationship.OWN, FilterOortBasesFlags.Own },
        { DiplomacyRelationship.AI, FilterOortBasesFlags.Ai },
        { DiplomacyRelationship.NEUTRAL, FilterOortBasesFlags.Neutral }
      };
      return dict.ContainsKey(flag) ? isFilterFlag(filterFlag, dict[flag]) : filterFlag == FilterOortBasesFlags.All;
    }

    public static StarMapEntity starMapEntityByEntity (OortEntityType type)
    {
      // An unmapped type is logged and falls back to the entry for UNKNOWN.
      if (!OortConstants.kOortEntityToStarMap.ContainsKey(type)) {
        Debug.LogWarning(string.Format("Can`t convert {0} to StarMap", type));
        return OortConstants.kOortEntityToStarMap[OortEntityType.UNKNOWN];
      }
      return OortConstants.kOortEntityToStarMap[type];
    }

    public static OortEntityType oortEntityByRelationship (DiplomacyRelationship relationship)
    {
      return OortConstants.kRelationshipToOortEntity[relationship];
    }

    public static StarMapEntity starMapEntityByRelationship (DiplomacyRelationship relationship)
    {
      // AI maps to the alien asteroid, trade station to the trade station, and every other
      // relationship to the user asteroid.
      if (relationship == DiplomacyRelationship.AI) return StarMapEntity.ALIEN_ASTEROID;
      if (relationship == DiplomacyRelationship.TRADE_STATION) return StarMapEntity.TRADE_STATION;
      return StarMapEntity.USER_ASTEROID;
    }

    /// <summary>
    /// Each read of either property draws a new random radius, so two calls for the same entity
    /// differ. Small entities use 4 to 6 and all others use 14.9 to 15.1.
    /// </summary>
    public static float radiusByNube (bool isNube)
    {
      return isNube ? getNubesRadius : getNotNubesRadius;
    }

    public static float getNotNubesRadius {
      get { return MathUtil.random(14.9f, 15.1f); }
    }

    public static float getNubesRadius {
      get { return MathUtil.random(4, 6); }
    }

    public static bool isAcceptByRadarRange (
      BaseLocationInfo location1,
      BaseLocationInfo location2,
      int radarRange
    )
    {
      // Measures the distance between the two locations on a sphere of the configured cloud
      // radius. A distance exactly on the boundary counts as in range.
      float oortRadius = ConfigController.Instance.getConfig<OortCloudConfig>().oortCloudRadius;
      float distance = GeometryUtils.distanceBetweenLocations(location1, location2, oortRadius);
      float radarRadiusInKm = calculateRadarRadiusInKm(radarRange);
      return distance <= radarRadiusInKm;
    }

    /// <summary>
    /// The radar radius grows linearly with range: range 3 gives three times HEIGHT_CONST times the
    /// configured sector radius in km.
    /// </summary>
    private static float calculateRadarRadiusInKm (int radarRange)
    {
      float OORT_HEIGHT_CONST =
        OortConstants.HEIGHT_CONST *
        ConfigController.Instance.getConfig<StarbaseConfig>().radarSectorRadiusInKm;
      return radarRange * OORT_HEIGHT_CONST;
    }

    public static bool isNearLocation (ExtendedTBDragOrbit dragOortComponent, BaseLocationInfo locationInfo)
    {
      if (locationInfo == null)
        return false;
      // Shifts the camera yaw by 180 degrees before normalising so it can be compared with the
      // location's longitude. Pitch against latitude, and the two longitude magnitudes, must each
      // be within 5 degrees.
      float correctedCurrentLongitude = GeometryUtils.getCorrectedHalfAngle(dragOortComponent.Yaw - 180f);
      return System.Math.Abs(dragOortComponent.Pitch - locationInfo.latitude) <= 5 &&
       System.Math.Abs(System.Math.Abs(correctedCurrentLongitude) - System.Math.Abs(locationInfo.longitude)) <= 5;
    }

    public static void handlePositionByBearing (
      Transform transform,
      Vector3 center,
      float bearing,
      float speed,
      float radius
    )
    {
      // Places the transform on a circle of the given radius around center and keeps its own z.
      // Bearing 0 points along +x, and the angle grows counterclockwise.
      Vector3 shipPosition = center;
      shipPosition.z = transform.position.z;
      shipPosition.x = center.x + Mathf.Cos(bearing * Mathf.Deg2Rad) * radius;
      shipPosition.y = center.y + Mathf.Sin(bearing * Mathf.Deg2Rad) * radius;
      transform.position = shipPosition;
      // Rotating by bearing minus 90 turns the transform's up axis toward the bearing direction.
      transform.localEulerAngles = new Vector3(0, 0, bearing - 90);

      // The Y scale is 0.8 + 0.02·speed, clamped to 0.8–1.0. Speed 5 gives 0.9, and any speed of
      // 10 or more gives 1.0.
      float scale = Mathf.Clamp(0.8f + 0.2f * speed / 10f, 0.8f, 1.0f);
      GameObjectUtils.setYScale(transform, scale);
    }

    /// <summary>
    /// Works like handlePositionByBearing but in the parent's space: center is taken as a local
    /// position, and localPosition is written.
    /// </summary>
    public static void handleLocalPositionByBearing (
      Transform transform,
      Vector3 center,
      float bearing,
      float speed,
      float radius
    )
    {
      Vector3 shipPosition = center;
      shipPosition.z = transform.localPosition.z;
      shipPosition.x = center.x + Mathf.Cos(bearing * Mathf.Deg2Rad) * radius;
      shipPosition.y = center.y + Mathf.Sin(bearing * Mathf.Deg2Rad) * radius;
      transform.localPosition = shipPosition;
      transform.localEulerAngles = new Vector3(0, 0, bearing - 90);

      float scale = Mathf.Clamp(0.8f + 0.2f * speed / 10f, 0.8f, 1.0f);
      GameObjectUtils.setYScale(transform, scale);
    }

    /// <summary>
    /// Drag-orbit distances are stored offset by initialDistance. This getter and the min and ideal
    /// getters subtract it, and the setters add it back.
    /// </summary>
    public static float oortDistance (ExtendedTBDragOrbit dragOrbit)
    {
      return dragOrbit.Distance - dragOrbit.initialDistance;
    }

    /// <summary>
    /// Divides the hourly drift distance by the drift speed in speed units, giving the distance
    /// covered per hour at one speed unit.
    /// </summary>
    public static float getDistanceTraveledByAsteroidWith1SpeedUnitPerHour (OortCloudConfig config)
    {
      return getDistanceTraveledByDriftingAsteroidPerHour(config) /
      config.driftSpeedInSpeedUnit;
    }

    private static float getDistanceTraveledByDriftingAsteroidPerHour (OortCloudConfig config)
    {
      return degreesToDistance(getDistanceInDegreesTraveledByDriftingAsteroidPerHour(config), config);
    }

    private static float degreesToDistance (float degree, OortCloudConfig config)
    {
      return degree * GeometryUtils.getDistanceFor1Degree(config.oortCloudRadius);
    }

    public static float distanceToDegrees (float distance, OortCloudConfig config)
    {
      return distance / GeometryUtils.getDistanceFor1Degree(config.oortCloudRadius);
    }

    /// <summary>
    /// Spreads one full 360-degree turn over the configured days. For example, 30 days is 720
    /// hours, giving 0.5 degrees per hour.
    /// </summary>
    public static float getDistanceInDegreesTraveledByDriftingAsteroidPerHour (OortCloudConfig config)
    {
      return 360f / (float)TimeSpan.FromDays(config.daysSpentInDriftNeededForFullTurnAroundCloud).TotalHours;
    }

    public static List<BaseLocationInfo> getNebulaPoints (NebulaInfo nebula, float oortRadius)
    {
      List<BaseLocationInfo> points = new List<BaseLocationInfo>();
      // Computes half the rectangle's diagonal; a 6 by 8 km nebula gives sqrt(3² + 4²) = 5 km.
      var diagonal = Mathf.Sqrt(Mathf.Pow(nebula.heightInKm * 0.5f, 2) + Mathf.Pow(nebula.widthInKm * 0.5f, 2));
      for (int i = 0; i < 4; ++i) {
        // Bearings 45, 135, 225 and 315 reach the four corners.
        int bearing = 45 + i * 90;
        points.Add(GeometryUtils.getDestinationPoint(nebula.location, bearing, diagonal, oortRadius));
      }
      return points;
    }

    public static BaseLocationInfo getNebulaRadiusPoint (NebulaInfo nebula, float oortRadius)
    {
      var diagonal = Mathf.Sqrt(Mathf.Pow(nebula.heightInKm * 0.5f, 2) + Mathf.Pow(nebula.widthInKm * 0.5f, 2));
      // Uses only the corner at bearing 45, at half-diagonal distance from the nebula's location.
      return GeometryUtils.getDestinationPoint(nebula.location, 45, diagonal, oortRadius);
    }

    public static List<BaseLocationInfo> getTradeStationPoints (TradeStationInfo tradeStation, float oortRadius)
    {
      List<BaseLocationInfo> points = new List<BaseLocationInfo>();
      // Steps from 0 to 360 inclusive in 40-degree steps, giving 10 points. The first and last
      // points share a bearing, which closes the ring.
      for (int i = 0; i <= 360; i += 40) {
        points.Add(GeometryUtils.getDestinationPoint(tradeStation.location, i, tradeStation.radius, oortRadius));
      }
      return points;
    }

    public static void setOortMinDistance (ExtendedTBDragOrbit dragOrbit, float minDistance)
    {
      dragOrbit.minDistance = minDistance + dragOrbit.initialDistance;
    }

    public static float oortDistanceToStarMap (float distance, OortCloudConfig config)
    {
      // Scales linearly, so a distance equal to the cloud radius maps to 16.5 star-map units.
      return distance * 16.5f / config.oortCloudRadius;
    }

    public static float oortMinDistance (ExtendedTBDragOrbit dragOrbit)
    {
      return dragOrbit.minDistance - dragOrbit.initialDistance;
    }

    public static float oortIdealDistance (ExtendedTBDragOrbit dragOrbit)
    {
      return dragOrbit.IdealDistance - dragOrbit.initialDistance;
    }

    public static void setOortIdealDistance (ExtendedTBDragOrbit dragOrbit, float idealDistance)
    {
      dragOrbit.IdealDistance = idealDistance + dragOrbit.initialDistance;
    }

    public static bool isShowOnlySector (OortDistanceState state)
    {
      // Returns true only when ShowSector is set and ShowRadar is clear.
      return (state & OortDistanceState.ShowSector) != 0 && (state & OortDistanceState.ShowRadar) == 0;
    }

    /// <summary>
    /// Times the speed change and the turn separately and returns the longer of the two. The
    /// accelerated flag selects the intervals. For example, a speed shift of 4 with
    /// speedChangingValue 2 and a 5-minute interval takes 10 minutes. A 90-degree turn with
    /// degreeChangingValue 15 and a 1-minute interval takes 6 minutes. The result is 10 minutes, or
    /// 600000 ms.
    /// </summary>
    public static long getManeuverTime (IReadonlyManeurModel maneuver, OortCloudConfig config)
    {
      var speedShift = Mathf.Abs(maneuver.SpeedShift);
      var bearingShift = Mathf.Abs(maneuver.BearingShift);
      var changeSpeedValue = (float)config.getManeuverSpeedChangingTimeIntervalInMinutes(maneuver.Accelerated);
      var changeRotateValue = (float)config.getManeuverDegreeChangingTimeIntervalInMinutes(maneuver.Accelerated);
      var ticks = Mathf.Max(
       speedShift * changeSpeedValue / config.speedChangingValue,
       bearingShift * changeRotateValue / config.degreeChangingValue
     );
      return (long)TimeSpan.FromMinutes(ticks).TotalMilliseconds;
    }

    public static long getManeuverTime (MovementStorage movement, float maneuverSpeed, float maneuverBearing, bool accelerated, OortCloudConfig config)
    {
      return getManeuverTime(movement.speed, movement.bearing, maneuverSpeed, maneuverBearing, accelerated, config);
    }

    /// <summary>
    /// Unlike the model overload, this one derives the shifts itself and rounds them to whole
    /// units. DeltaAngle takes the shortest turn, so going from bearing 350 to bearing 10 is a
    /// 20-degree shift, not 340.
    /// </summary>
    private static long getManeuverTime (float speed, float bearing, float maneuverSpeed, float maneuverBearing, bool accelerated, OortCloudConfig config)
    {
      var speedShift = Mathf.RoundToInt(Mathf.Abs(speed - maneuverSpeed));
      var bearingShift = Mathf.RoundToInt(Mathf.Abs(Mathf.DeltaAngle(bearing, maneuverBearing)));
      var changeSpeedValue = (float)config.getManeuverSpeedChangingTimeIntervalInMinutes(accelerated);
      var changeRotateValue = (float)config.getManeuverDegreeChangingTimeIntervalInMinutes(accelerated);
      var ticks = Mathf.Max(
       speedShift * changeSpeedValue / config.speedChangingValue,
       bearingShift * changeRotateValue / config.degreeChangingValue
     );
      return (long)TimeSpan.FromMinutes(ticks).TotalMilliseconds;
    }
  }
}
