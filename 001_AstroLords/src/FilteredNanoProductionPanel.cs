/*
 * Lists each conveyor on the shown base whose product falls in the Minibot or Microchip category,
 * with one row per conveyor showing the hourly point rate and the ordered count against the
 * maximum. Active conveyors add their rate to TotalNanoProduction. Other code can read it through
 * the static Instance set in Awake.
 */
using System;
using AstroLords.Base.Buildings;
using AstroLords.Buffs;
using AstroLords.Configs;
using AstroLords.Domain;
using AstroLords.Player;
using AstroLords.Services;
using UnityEngine;

using AstroLords.Domain.Account;


public class FilteredNanoProductionPanel : FilteredPanel
{
    [HideInInspector]
    public float TotalNanoProduction;

    public static FilteredNanoProductionPanel Instance { get; private set; }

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
        TotalNanoProduction = 0;

        foreach (var building in BaseView2.ShownBase.Buildings)
        {
            IReadonlyProducingBuildingModel producingBuilding = building as IReadonlyProducingBuildingModel;
            if (producingBuilding == null)
                continue;
            var conveyors = producingBuilding.Conveyors;
            foreach (var conveyor in conveyors)
            {
                if (Entity.EntityTypeToCategory(conveyor.ResultType) != EntityCategory.Minibot && Entity.EntityTypeToCategory(conveyor.ResultType) != EntityCategory.Microchip)
                    continue;
                string title = AstroLordsLocalization.getFormat("CURRENTBUILDING_{0}_TITLE", Entity.EntityTypeToName(building.BuildingType));
                string levelText = AstroLordsLocalization.getValue("CURRENTBUILDING_LEVEL");
                string levelValue = building.Level.ToString();
                string productName = AstroLordsLocalization.getFormat("weapons_{0}_TITLE", Entity.EntityTypeToName(conveyor.ResultType));
                string description = String.Format("{0}. {1}: {2}, {3}", title, levelText, levelValue, productName);

                // The rate is points per second times 3600. For example, 0.0125 points per second
                // gives 45 per hour.
                float currentProduction = conveyor.PointsPerSecond*3600;
                if (conveyor.IsPaused || !conveyor.IsAssigned)
                {
                    currentProduction = 0;
                }
                else
                {
                    TotalNanoProduction += currentProduction;
                }
                // "0.#" shows at most one decimal, so 12.34 is displayed as 12.3.
                string orderValue = String.Format("{0:0.#} / {1}", currentProduction,
                    AstroLordsLocalization.getValue("CURRENTBUILDING_HOUR"));

                int ordered = conveyor.OrderedCount;
                if (ordered == 1 && currentProduction == 0)
                    ordered = 0;

                // The maximum shown is the order size allowed by price.
                string description2value = String.Format("{0}/{1}", ordered, conveyor.MaxOrderSizeByPrice());
                SpawnPanel(new BuildingDescriptor(building.BuildingType, building.Level,
                    building.Id), description, description2value, orderValue, null, null);
                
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
