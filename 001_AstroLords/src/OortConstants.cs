/*
 * Holds shared values for the Oort map UI: locale and notification keys, the map radius and hex
 * sizes, camera zoom distances and pitch limits, render layers and timers. It also holds lookup
 * tables that group entity types and translate relationships and entity types into map and
 * star-map categories.
 */
using System.Collections.Generic;
using AstroLords.Domain.Diplomacy;
using AstroLords.Domain.OortCloud;
using AstroLords.UI;
using AstroLords.UI.Oort;
using UnityEngine;

public static class OortConstants {

  #region notifications

  public const string OORT_TRANSPORTATION_BASE_IS_UNDER_ATTACK = "OORT_TRANSPORTATION_BASE_IS_UNDER_ATTACK";

  // Some locale keys
  public const string STARBASE_DISABLED_MESSAGE = "STARBASE_DISABLED";
  public const string STARBASE_CHANGING_STATE = "STARBASE_CHANGING_STATE";
  public const string OBJECT_IS_OUT_OF_RADAR = "OBJECT_IS_OUT_OF_RADAR";
  public const string TO_EARLY_UPDATE_INSPECTION_REPORT = "TO_EARLY_UPDATE_INSPECTION_REPORT";

  #endregion

  public const float kOortRadius = 16.5f;
  /// <summary>
  /// Square root of 3, about 1.732.
  /// </summary>
  public static readonly float HEIGHT_CONST = Mathf.Sqrt(3f);

  public const float kMinZoomedDistance = 0.5f;
  public const float kShowZoomedPrefabDistance = 1.0f;

  /// <summary>
  /// Zoom distances rise in steps: 0.05 for inspection, 0.5 and 1.0 up close, 20, 21 and 30 for the
  /// radar, and 45 for the whole cloud.
  /// </summary>
  public const float kMinRadarZoomedDistance = 20.0f;
  public const float kMiddleRadarZoomedDistance = 21.0f;
  public const float kMaxRadarZoomedDistance = 30.0f;

  public const float kMaxOortZoomedDistance = 45.0f;

  public const float kMinIspectZoomedDistance = 0.05f;
  /// <summary>
  /// Pitch limits in degrees: inspection allows down to -60, and the default allows down to -90.
  /// </summary>
  public const float IspectZoomedMinPitch = -60.0f;

  public const float DefaultMinPitch = -90.0f;

  public static readonly Vector2 kHexSize = new Vector2(44f, 38f);
  public static readonly float kHexHeight = 36;
  public static readonly Vector2 kStarLabelScale = new Vector2(0.1f, 10f);

  public const float kUpdateMissionTime = 1.0f;

  public const int kCountItemsInSmallCluster = 2;

  /// <summary>
  /// Six entity types grouped as local objects and tested with Contains.
  /// </summary>
  public static readonly HashSet<OortEntityType> kLocalOortTypesMap = new HashSet<OortEntityType> {
    OortEntityType.UNKNOWN,
    OortEntityType.UNDEFINED_OBJECT,
    OortEntityType.ASTEROID_FRAGMENTS,
    OortEntityType.SHIP_FRAGMENTS,
    OortEntityType.SPECIAL_FRAGMENTS,
    OortEntityType.TRITIUM_BOSS
  };

  /// <summary>
  /// The three asteroid types tied to a player base; alien and neutral asteroids are not included.
  /// </summary>
  public static readonly HashSet<OortEntityType> kBaseOortTypesMap = new HashSet<OortEntityType> {
    OortEntityType.ALLY_ASTEROID,
    OortEntityType.ENEMY_ASTEROID,
    OortEntityType.USER_ASTEROID
  };

  /// <summary>
  /// Maps four string keys, each with a numeric prefix, to single relationship filter flags.
  /// </summary>
  public static readonly Dictionary<string, FilterOortBasesFlags> kRelationshipFilterButtons = new Dictionary<string, FilterOortBasesFlags> {
    {"1btn_allies", FilterOortBasesFlags.Ally},
    {"2btn_enemies", FilterOortBasesFlags.Enemy},
    {"3tbtn_aliens", FilterOortBasesFlags.Ai},
    { "4tbtn_clans", FilterOortBasesFlags.Clan}
  };

  // условия maneuver-а
  public const string START_MANEUVER = "START_MANEUVER";
  public const string ACCELERATE_MANEUVER = "ACCELERATE_MANEUVER";

  public const float kMaxAsteroidSpeed = 10f;

  // Слои
  public const int kOldGuiLayer = 12;
  /// <summary>
  /// Layer index that OortInfoPopUpObserver gives to popup models and their children.
  /// </summary>
  public const int kGUIAnimLayer = 14;

  // кнопки
  public const string ZOOM_IN = "ZOOM_IN";
  public const string ZOOM_OUT = "ZOOM_OUT";
  public const string ZOOM_IN_ICON = "zoom-in-icon";
  public const string ZOOM_OUT_ICON = "zoom-in-icon";

  // попап инфо
  public const string HexInfoContent = "hex_info_popup";
  public const string kArrow = "arrow";

  /// <summary>
  /// Measured in seconds, unlike the millisecond interval used by the espionage tab.
  /// </summary>
  public const float kRefreshGridAsteroidsTimeInSeconds = 10;

  /// <summary>
  /// One entry for each of five relationships; looking up any other value with the indexer throws
  /// KeyNotFoundException.
  /// </summary>
  public static readonly Dictionary<DiplomacyRelationship, OortEntityType> kRelationshipToOortEntity = new Dictionary<DiplomacyRelationship, OortEntityType> {
    { DiplomacyRelationship.OWN, OortEntityType.USER_ASTEROID },
    { DiplomacyRelationship.AI, OortEntityType.ALIEN_ASTEROID },
    { DiplomacyRelationship.ENEMY, OortEntityType.ENEMY_ASTEROID },
    { DiplomacyRelationship.UNION, OortEntityType.ALLY_ASTEROID },
    { DiplomacyRelationship.NEUTRAL, OortEntityType.NEUTRAL_ASTEROID }
  };

  /// <summary>
  /// Enemy and ally asteroids both map to USER_ASTEROID, and SPECIAL_FRAGMENTS maps to OBELISK.
  /// USER_ASTEROID and NEUTRAL_ASTEROID have no entry, so the indexer throws for them.
  /// </summary>
  public static readonly Dictionary<OortEntityType, StarMapEntity> kOortEntityToStarMap = new Dictionary<OortEntityType, StarMapEntity> {
    { OortEntityType.UNKNOWN, StarMapEntity.UNKNOWN },
    { OortEntityType.ASTEROID_FRAGMENTS, StarMapEntity.ASTEROID_FRAGMENTS },
    { OortEntityType.EMPTY_ASTEROID, StarMapEntity.EMPTY_ASTEROID },
    { OortEntityType.ALIEN_ASTEROID, StarMapEntity.ALIEN_ASTEROID },
    { OortEntityType.SHIP_FRAGMENTS, StarMapEntity.SHIP_FRAGMENTS },
    { OortEntityType.SPECIAL_FRAGMENTS, StarMapEntity.OBELISK },
    { OortEntityType.TRADE_STATION, StarMapEntity.TRADE_STATION },
    { OortEntityType.UNDEFINED_OBJECT, StarMapEntity.UNDEFINED_OBJECT },
    { OortEntityType.TRITIUM_BOSS, StarMapEntity.TRITIUM_BOSS },
    { OortEntityType.ENEMY_ASTEROID, StarMapEntity.USER_ASTEROID },
    { OortEntityType.ALLY_ASTEROID, StarMapEntity.USER_ASTEROID }
  };

  public const string kFilterOortGridKey = "FilterOortGridKey";
}
