/*
 * Lists every building on the shown base that consumes energy, one row each, showing its title,
 * level and consumption. The rows are rebuilt from scratch on every Load, which also runs when the
 * panel is enabled.
 */
using AstroLords.Base;
using AstroLords.Base.Buildings;
using AstroLords.Buffs;
using AstroLords.Configs;
using AstroLords.Domain;
using AstroLords.Player;
using AstroLords.Services;
using UnityEngine;

using AstroLords.Domain.Account;


public class FilteredEnergyConsumptionPanel : FilteredPanel
{
    private void Awake()
    {

    }
    
    private void OnEnable()
    {
        Load();
    }

    public override void Load()
    {
        ClearItems();

        foreach (var building in BaseView2.ShownBase.Buildings)
        {
            // Buildings with zero or negative consumption get no row.
            if (building.EnergyConsumption > 0)
            {
                string title = string.Format("{0}. {1}: {2}", AstroLordsLocalization.getFormat("CURRENTBUILDING_{0}_TITLE", Entity.EntityTypeToName(building.BuildingType)),
                    AstroLordsLocalization.getValue("CURRENTBUILDING_LEVEL"), building.Level.ToString());

                SpawnPanel(new BuildingDescriptor(building.BuildingType, building.Level,
                    building.Id), title, null, building.EnergyConsumption.ToString(), null, null);
            }
        }

        if (gameObject.GetComponent<UIGrid>() != null)
        {
            gameObject.GetComponent<UIGrid>().repositionNow = true;
        }
        if (gameObject.GetComponent<UITable>() != null)
        {
            gameObject.GetComponent<UITable>().repositionNow = true;
        }
        if (_tableRefresh != null)
            _tableRefresh.RepositionTable();
    }
}
