/*
 * Lists the production conveyors of the shown base's buildings whose product category is in
 * _shownCategories, one row per conveyor. Each row shows the building title and level, orders
 * against the maximum, and a rate labelled with CURRENTBUILDING_HOUR. The rate is greyed when the
 * conveyor is paused or unassigned. Rows come from SpawnPanel, inherited from FilteredPanel, and
 * are rebuilt on every enable.
 */
using System.Collections.Generic;
using AstroLords.Base.Buildings;
using AstroLords.Domain.Account;
using AstroLords.Player;
using UnityEngine;

public class FactoriesConveyorsSpeedPanel : FilteredPanel
{
    /// <summary>
    /// Sum of all listed conveyor rates, paused ones included; reset on each Load.
    /// </summary>
    private float _totalSpeed = 0;
    [SerializeField]
    private List<EntityCategory> _shownCategories;

    void Awake()
    {
    }

    void OnEnable()
    {
        Load();
    }

    public override void Load()
    {
        ClearItems();
        _totalSpeed = 0;
        foreach (IReadonlyBuildingModel building in BaseView2.ShownBase.Buildings)
        {
            // Buildings that are not producing buildings have no conveyors and are skipped.
            var producingBuilding = building as IReadonlyProducingBuildingModel;
            if (producingBuilding == null)
            {
                continue;
            }
            var conveyors = producingBuilding.Conveyors;
            foreach (var conveyor in conveyors)
            {
                if (_shownCategories.Contains(Entity.EntityTypeToCategory(conveyor.ResultType)))
                {
                    string title = string.Format("{0}. {1}: {2}", AstroLordsLocalization.getFormat("CURRENTBUILDING_{0}_TITLE", Entity.EntityTypeToName(building.BuildingType)), AstroLordsLocalization.getValue("CURRENTBUILDING_LEVEL"), building.Level);
                    string buildingName = AstroLordsLocalization.getFormat("weapons_{0}_TITLE", conveyor.ResultType.ToString());

                    // Example: a DurationPerOneProduct of 36000 gives 100.
                    float speed = 3600000f / conveyor.DurationPerOneProduct;
                    bool isWorking = !conveyor.IsPaused && conveyor.IsAssigned;
                    _totalSpeed += speed;
                    // The rate is rounded to a whole number, so the one-decimal format never shows
                    // a fraction.
                    string speedMessage = string.Format("{0:0.#}\n{1}", Mathf.RoundToInt(speed), AstroLordsLocalization.getValue("CURRENTBUILDING_HOUR"));

                    if (isWorking == false)
                    {
                        // NGUI colour markup greys the text.
                        speedMessage = string.Format("[777777]{0}[-]", speedMessage);
                    }
                    int currWaitingCount = conveyor.OrderedCount;
                    // A single order on a conveyor with a zero rate is shown as 0 orders.
                    if (currWaitingCount == 1 && speed == 0)
                    {
                        currWaitingCount = 0;
                    }
                    int maxWaitingCount = conveyor.MaxOrderCount;
                    string queueMsg = string.Format("{0}/{1}", currWaitingCount, maxWaitingCount);
                    SpawnPanel(new BuildingDescriptor(building.BuildingType, building.Level, building.Id), title, queueMsg, speedMessage, AtlasManager.GetEntityPicName((conveyor.ResultType)), AtlasManager.GetEntityAtlas(conveyor.ResultType));
                }
            }
        }

        // Repositions both layout components if present, then the inherited table refresher.
        if (gameObject.GetComponent<UIGrid>() != null)
        {
            gameObject.GetComponent<UIGrid>().repositionNow = true;
        }
        if (gameObject.GetComponent<UITable>() != null)
        {
            gameObject.GetComponent<UITable>().repositionNow = true;
        }
        if (_tableRefresh != null)
        {
            _tableRefresh.RepositionTable();
        }
    }

}
