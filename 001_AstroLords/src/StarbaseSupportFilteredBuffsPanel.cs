/*
 * Buff list for starbase support. ConvertFilter extends the base filter substitution with the
 * starbase building type and ship type names. When _lookInBuildings is off, Load defers to the
 * base panel. Otherwise it builds two synthetic buffs from the starbase's building-boosted health
 * and attack bonuses, shows them as rows, repositions the layout and writes the totals.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using AstroLords.Base;
using AstroLords.Buffs;
using AstroLords.Player;
using AstroLords.Domain.Account;

public class StarbaseSupportFilteredBuffsPanel : FilteredBuffsPanel
{
    protected override string ConvertFilter( string filter ) {
        filter = base.ConvertFilter( filter );
		// The base conversion runs first, and then the two starbase placeholders are replaced in
		// the resulting text.
		filter = filter.Replace( "STARBASE_TYPE", Entity.EntityTypeToName( BaseView2.ShownBase.Starbase.BuildingType ) );
		filter = filter.Replace( "STARBASE_SHIP_TYPE", AstroLords.Domain.ShipType.STARBASE.ToString() );
		return filter;
    }

    public override void Load() {
        if ( !_lookInBuildings )
        {
			base.Load();
			return;
        }

        ClearItems();

        _buffTotalPercent = 0;
        _buffTotalValue = 0;

        var descriptors = new Dictionary<BuffConfig.MacrosPredicate, long>();
        var buffs = new List<Buff>();

        int bonusHealth;
        int bonusAttackPower;

        // Fills the health and attack bonuses that become the additions of the two synthetic
        // buffs.
        AstroLords.Buildings.View.StarbaseStatisticView.GetStarbaseInitialParamsWithBuildingBuffs( out bonusHealth, out bonusAttackPower );

        var starbaseHealthConfig = new Astrolords.Datatypes.CommandData();
        // The ${BASE_ID} macro in the predicate is bound to the shown base's Id through the
        // dictionary passed to the Buff constructor.
        starbaseHealthConfig.SetString( "predicate", "/BASE_ID/${BASE_ID}/LORD_ID/*/LORD_TYPE/STARBASE/SHIP_TYPE/*/HEALTH_LIMIT/" );
        starbaseHealthConfig.SetInt( "addition", bonusHealth );
        var healthConfig = new BuffConfig( starbaseHealthConfig );
        
        // Each synthetic buff names the starbase building as its source descriptor.
        var healthBuff = new Buff( healthConfig, new Dictionary<BuffConfig.MacrosPredicate, long>() { { BuffConfig.MacrosPredicate.BASE_ID, BaseView2.ShownBase.Id} }, new BuildingDescriptor( BaseView2.ShownBase.Starbase.BuildingType, BaseView2.ShownBase.Starbase.Level, BaseView2.ShownBase.Starbase.Id ) ); ;
        buffs.Add( healthBuff );

		var starbaseWeaponConfig = new Astrolords.Datatypes.CommandData();
		starbaseWeaponConfig.SetString( "predicate", "/BASE_ID/${BASE_ID}/LORD_ID/*/LORD_TYPE/STARBASE/SHIP_TYPE/*/WEAPON_LIMIT/" );
		starbaseWeaponConfig.SetInt( "addition", bonusAttackPower );
		var weaponConfig = new BuffConfig( starbaseWeaponConfig );
        
        var damageBuff = new Buff( weaponConfig, new Dictionary<BuffConfig.MacrosPredicate, long>() { { BuffConfig.MacrosPredicate.BASE_ID, BaseView2.ShownBase.Id} }, new BuildingDescriptor( BaseView2.ShownBase.Starbase.BuildingType, BaseView2.ShownBase.Starbase.Level, BaseView2.ShownBase.Starbase.Id ) ); ;
        buffs.Add( damageBuff );

		foreach( var buff in buffs ) {
            // Each row is shown with the full list of both buffs passed alongside.
            ShowBuff( buff, buffs );
        }

        if( gameObject.GetComponent<UIGrid>() != null ) {
            gameObject.GetComponent<UIGrid>().repositionNow = true;
        }
        if( gameObject.GetComponent<UITable>() != null ) {
            gameObject.GetComponent<UITable>().repositionNow = true;
        }

        if( _buffTotalLabel != null ) {
			// Totals are written as the percent followed by the value, e.g. a percent of 0 and a
			// value of 150 give 0% +150.
			_buffTotalLabel.text = string.Format( "{0}% +{1}", _buffTotalPercent.ToString(), _buffTotalValue.ToString() );
        }

        if( this._tableRefresh != null ) {
            _tableRefresh.RepositionTable();
        }
    }
}
