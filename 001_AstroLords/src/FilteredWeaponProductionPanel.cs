/*
 * Lists every shell-producing conveyor in the shown base's producing buildings, with its caption,
 * order count and hourly output. It sums the output of running conveyors into
 * TotalWeaponProduction. The list is rebuilt on each enable, and Awake publishes the component
 * through the static Instance so other code can read the total.
 */
using UnityEngine;

using AstroLords.Player;
using AstroLords.Database;
using AstroLords.UI;

using AstroLords.Buffs;
using AstroLords.Buildings.View;
using AstroLords.Buildings.DataManager;
using AstroLords.Garage.View;
using AstroLords.World;
using AstroLords.Base;
using AstroLords.Base.Buildings;
using AstroLords.Domain.Account;

public class FilteredWeaponProductionPanel : FilteredPanel
{
    [HideInInspector]
    public float TotalWeaponProduction = 0;

    public static FilteredWeaponProductionPanel Instance {
        get; private set;
    }

    void Awake() {
        // Each Awake overwrites Instance, so when there are several panels the last one awakened
        // is the one exposed.
        Instance = this;
    }

    void OnEnable() {
        Load();
    }

    public override void Load() {
        ClearItems();

        TotalWeaponProduction = 0;

        foreach( var building in BaseView2.ShownBase.Buildings ) {
            var prodBuilding = building as IReadonlyProducingBuildingModel;
            // Buildings that do not implement the producing-building interface are skipped.
            if( prodBuilding == null ) continue;
            var conveyors = prodBuilding.Conveyors;
            foreach( var conveyor in conveyors ) {
                if( Entity.EntityTypeToCategory( conveyor.ResultType ) != EntityCategory.Shell ) continue;

                string caption = AstroLordsLocalization.getFormat( "CURRENTBUILDING_{0}_TITLE", Entity.EntityTypeToName( building.BuildingType ) );
                string levelStr = AstroLordsLocalization.getValue( "CURRENTBUILDING_LEVEL" );
                string buildingLevel = building.Level.ToString();
                string weaponCaption = AstroLordsLocalization.getFormat( "weapons_{0}_TITLE", Entity.EntityTypeToName( conveyor.ResultType ) );
                string fullCaption = string.Format( "{0}. {1}: {2}, {3}", caption, levelStr, buildingLevel, weaponCaption );

                // Points per second times 3600 gives points per hour, e.g. 0.5 becomes 1800.
                float producitionPerHour = conveyor.PointsPerSecond * 3600;
                // Paused or unassigned conveyors show 0 per hour and add nothing to the total.
                if( conveyor.IsPaused || !conveyor.IsAssigned ) {
                    producitionPerHour = 0;
                }
                else TotalWeaponProduction += producitionPerHour;

                // The 0.# format keeps at most one decimal, e.g. 12.34 shows as 12.3 and 1800
                // stays 1800.
                string producitionCaption = string.Format( "{0:0.#} / {1}", producitionPerHour, AstroLordsLocalization.getValue( "CURRENTBUILDING_HOUR" ) );

                int orderedCount = conveyor.OrderedCount;
                // A single order on a conveyor that produces nothing is displayed as 0 of the
                // maximum.
                if( orderedCount == 1 && producitionPerHour == 0 ) {
                    orderedCount = 0;
                }
                int maxOrderCount = conveyor.MaxOrderCount;
                string ordersCaption = string.Format( "{0}/{1}", orderedCount, maxOrderCount );

                SpawnPanel( new BuildingDescriptor( building.BuildingType, building.Level, building.Id ), fullCaption, ordersCaption, producitionCaption, null, null );
            }

        }
        
        if( gameObject.GetComponent<UIGrid>() != null ) {
            gameObject.GetComponent<UIGrid>().repositionNow = true;
        }
        if( gameObject.GetComponent<UITable>() != null ) {
            gameObject.GetComponent<UITable>().repositionNow = true;
        }
        
        if( this._tableRefresh != null ) {
            _tableRefresh.RepositionTable();
        }
    }
}
