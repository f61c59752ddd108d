/*
 * Lists one row per conveyor that produces workers, pilots or spies on the shown base, showing the
 * hourly rate and the ordered count against the maximum. Active conveyors add their rate to
 * TotalCyborgsProduction, a single figure for all three types. Other code can read it through the
 * static Instance set in Awake.
 */
using System;
using AstroLords.Base;
using AstroLords.Base.Buildings;
using AstroLords.Buffs;
using AstroLords.Configs;
using AstroLords.Domain;
using AstroLords.Player;
using AstroLords.Services;
using UnityEngine;

using AstroLords.Domain.Account;


public class FilteredCyborgsProductionPanel : FilteredPanel
{
    [HideInInspector]
    public float TotalCyborgsProduction;

    public static FilteredCyborgsProductionPanel Instance { get; private set; }

    private void Awake()
    {
        Instance = this;
    }

    private void OnEnable()
    {
        Load();
    }

    public override void Load()
    {
        ClearItems();
        TotalCyborgsProduction = 0;

        foreach (var building in BaseView2.ShownBase.Buildings)
        {
            // Only buildings that have conveyors take part.
            IReadonlyProducingBuildingModel producingBuilding = building as IReadonlyProducingBuildingModel;
            if (producingBuilding == null)
                continue;
            var conveyors = producingBuilding.Conveyors;
            foreach (var conveyor in conveyors)
            {
                if (conveyor.ResultType == EntityType.Worker || conveyor.ResultType == EntityType.Pilot || conveyor.ResultType == EntityType.Spy)
                { 
                    BuffableDescriptor descriptor = new BuildingDescriptor(building.BuildingType, building.Level,
                        building.Id);
                    string title = AstroLordsLocalization.getFormat("CURRENTBUILDING_{0}_TITLE", Entity.EntityTypeToName(building.BuildingType));
                    string levelText = AstroLordsLocalization.getValue("CURRENTBUILDING_LEVEL");
                    string levelValue = building.Level.ToString();
                    string productName = AstroLordsLocalization.getFormat("weapons_{0}_TITLE", conveyor.ResultType.ToString());
                    string description = String.Format("{0}. {1}: {2}, {3}", title, levelText, levelValue, productName);

                    // Treats the duration per product as milliseconds. For example, 3,600,000
                    // divided by 60,000 gives 60 products per hour.
                    float currentProduction = 1000*3600/conveyor.DurationPerOneProduct;
                    // Paused or unassigned conveyors show a zero rate and add nothing to the
                    // total.
                    if (conveyor.IsPaused || !conveyor.IsAssigned)
                    {
                        currentProduction = 0;
                    }
                    else
                    {
                        TotalCyborgsProduction += currentProduction;
                    }
                    // The value is already rounded to an int, so the "0.#" format never shows a
                    // decimal.
                    string orderValue = String.Format("{0:0.#} / {1}", Mathf.RoundToInt(currentProduction),
                        AstroLordsLocalization.getValue("CURRENTBUILDING_HOUR"));

                    int ordered = conveyor.OrderedCount;
                    // A single order on an idle conveyor is shown as 0 ordered.
                    if (ordered == 1 && currentProduction == 0)
                        ordered = 0;

                    int maxOrder = conveyor.MaxOrderCount;

                    string description2value = String.Format("{0}/{1}", ordered, maxOrder);
                    // By position, the ordered/max text fills SpawnPanel's orderValue parameter
                    // and the rate text fills productionValue.
                    SpawnPanel(new BuildingDescriptor(building.BuildingType, building.Level,
                        building.Id), description, description2value, orderValue, null, null);
                }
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
