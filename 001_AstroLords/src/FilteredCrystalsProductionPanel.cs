/*
 * Lists each building on the shown base whose current level buffs fall inside the mineral
 * production performance filter for this base index, with one row per matching buff. Active
 * buildings add their value to BuffTotalPercent, which is public so other code can read it through
 * the static Instance. Instance is set in Awake, so the most recently awakened panel is the one it
 * points to.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AstroLords.Base.Buildings;
using AstroLords.Buffs;
using AstroLords.Configs;
using AstroLords.Domain;
using AstroLords.Player;
using AstroLords.Services;
using UnityEngine;

using AstroLords.Domain.Account;


public class FilteredCrystalsProductionPanel : FilteredPanel
{
    [SerializeField]
    private UILabel _productionTotalLabel;

    [HideInInspector]
    public float BuffTotalPercent;

    public static FilteredCrystalsProductionPanel Instance { get; private set; }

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
        BuffTotalPercent = 0;

        // find total buffs:
        string filter = string.Format("BASE_INDEX/{0}/BUILDING_INDEX/*/BUILDING_TYPE/MAIN/PRODUCT_TYPE/MINERALS/CONSTRUCTION_SLOT/PERFORMANCE",
            BaseView2.ShownBase.Index);
        // The wildcard building index lets a single filter cover every building of the base.
        Buff checkedBuff = new Buff(new BuffConfig(filter), new Dictionary<BuffConfig.MacrosPredicate, long>());
        foreach (var building in BaseView2.ShownBase.Buildings)
        {
            foreach (var buffConfig in building.CurrLevelConfig.GetBuffConfigsCopy())
            {
                // The building is fetched again by id from the shown base before its macros are
                // resolved against it.
                Buff buff = AstroLords.Base.Buildings.BuildingModel.SolveMacrosForBuilding(BaseView2.ShownBase.GetBuildingById(building.Id), buffConfig);
                bool isIntersecting = buff.IsSubsetOf(checkedBuff);
                // Only First-order buffs that lie inside the filter are listed.
                if (isIntersecting && buffConfig.Order == BuffApplyOrder.First)
                {
                    string title = string.Format("{0}. {1}: {2}", AstroLordsLocalization.getFormat("CURRENTBUILDING_{0}_TITLE", Entity.EntityTypeToName(building.BuildingType)),
                        AstroLordsLocalization.getValue("CURRENTBUILDING_LEVEL"), building.Level.ToString());
                    float currentProduction = buffConfig.GetFloatBuffValue;
                    // Both numbers start from the configured value. Pausing zeroes only the
                    // current value, so the row still shows the capacity. Example: buildings
                    // giving 5 and 3, with the second paused, produce rows "5 / 5 / hour" and "0 /
                    // 3 / hour" and a total of 5.
                    float maxProduction = buffConfig.GetFloatBuffValue;
                    IReadonlySwitchableBuildingModel switchableBuilding = building as IReadonlySwitchableBuildingModel;
                    if (switchableBuilding != null && switchableBuilding.Paused)
                    {
                        currentProduction = 0;
                    }
                    else
                    {
                        BuffTotalPercent += currentProduction;
                    }
                    string orderValue = string.Format("{0} / {1} / {2}", currentProduction, maxProduction,
                        AstroLordsLocalization.getValue("CURRENTBUILDING_HOUR"));

                    // Each row is keyed by building type, level and id. SpawnPanel merges two
                    // buffs from the same building into one panel.
                    SpawnPanel(new BuildingDescriptor(building.BuildingType, building.Level,
                        building.Id), title, null, orderValue, null, null);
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
        // Unity's implicit bool check skips the label when none is assigned.
        if (_productionTotalLabel) _productionTotalLabel.text = String.Format("{0}", BuffTotalPercent.ToString());
        if (_tableRefresh != null)
            _tableRefresh.RepositionTable();
    }
}
