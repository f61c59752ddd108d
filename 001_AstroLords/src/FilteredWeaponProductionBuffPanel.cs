/*
 * Lists the production buffs that apply to the weapon plants of the shown base and sums their
 * percentages. For each rocket, laser, bomber or desintegrator building it builds a filter
 * predicate, wraps it in a pattern Buff and tests every buff of the shown player against it. Each
 * match adds a row and adds its value to the total. The list reloads whenever the panel is
 * enabled.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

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


public class FilteredWeaponProductionBuffPanel: FilteredPanel {
    [HideInInspector]
    private float _buffTotalPercent = 0;
    [SerializeField] private UILabel _buffTotalLabel = null;

    [SerializeField] private bool _showPausedBuildings = true;

    [SerializeField] private string _filterPredicate = "BASE_INDEX/{0}/BUILDING_INDEX/*/BUILDING_TYPE/{1}/PRODUCT_TYPE/*/CONSTRUCTION_SLOT/PERFORMANCE";

    void OnEnable() {
        Load();
    }
    
    public override void Load () {
        ClearItems();

        _buffTotalPercent = 0;

        foreach( var building in BaseView2.ShownBase.Buildings ) {
            string buffPredicate = string.Empty;
            // Only these four building types have a product mapping, and every other building is
            // skipped by continue.
            switch( building.BuildingType ) {
                case EntityType.RocketPlant: buffPredicate = Entity.EntityTypeToName( EntityType.Hell ); break;
                case EntityType.LaserPlant: buffPredicate = Entity.EntityTypeToName( EntityType.MomentalLaser ); break;
                case EntityType.Desintegrator: buffPredicate = Entity.EntityTypeToName( EntityType.Shield ); break;
                case EntityType.BomberPlant: buffPredicate = Entity.EntityTypeToName( EntityType.Bomber ); break;
                default: continue;
            }
            // {0} receives the base index and {1} the building type name. The product name goes to
            // {2}, which takes effect only if the predicate text contains that placeholder.
            string fullfilter = string.Format( _filterPredicate, BaseView2.ShownBase.Index, Entity.EntityTypeToName(building.BuildingType), buffPredicate );
            var buffConfig = new BuffConfig( fullfilter );
            // This Buff acts only as a pattern, built with no macro values and no descriptor, and
            // serves as the left side of IsSubsetOf.
            var subset = new Buff( buffConfig, new Dictionary<BuffConfig.MacrosPredicate, long>(), null );
            foreach( var buff in BaseView2.ShownPlayer.Buffs.GetBuffs() ) {
                bool isSubset = subset.IsSubsetOf( buff );
                if( isSubset ) {
                    // A buff that matches the filters of several buildings is added to the total
                    // once per building.
                    _buffTotalPercent += buff.Config.GetFloatBuffValue;
                    var caption = AstroLordsLocalization.getValue( buff.Descriptor.localizedName );
                    SpawnPanel( new BuildingDescriptor( building.BuildingType, building.Level, building.Id ), caption, null, buff.Config.GetBuffValue, null, null );
                }
            }
        }

        if( gameObject.GetComponent<UIGrid>() != null ) {
            gameObject.GetComponent<UIGrid>().repositionNow = true;
        }
        if( gameObject.GetComponent<UITable>() != null ) {
            gameObject.GetComponent<UITable>().repositionNow = true;
        }
        
        if( _buffTotalLabel != null ) {
            // The total is written as a plain number followed by a percent sign, e.g. 15%.
            _buffTotalLabel.text = string.Format( "{0}%", _buffTotalPercent.ToString() );
        }

        if( this._tableRefresh != null ) {
            _tableRefresh.RepositionTable();
        }
    }
}
