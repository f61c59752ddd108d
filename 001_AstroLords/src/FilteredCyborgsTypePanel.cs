/*
 * Fills twelve fixed labels with counts of workers, pilots and spies on the shown base: available,
 * in use, ordered and hourly production speed. Load runs the available, in-use and production
 * fillers in that order and then re-lays out the table. FillProduction resets its per-type
 * accumulator fields, walks every conveyor of every producing building, sorts each conveyor's
 * figures into the matching type, and then writes the order and speed labels.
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
using AstroLords.Domain.Missions;


public class FilteredCyborgsTypePanel : FilteredPanel
{
    /// <summary>
    /// All twelve labels are dereferenced without null checks, so each one must be assigned in the
    /// Inspector.
    /// </summary>
    [SerializeField]
    private UILabel _availableWorkers;

    [SerializeField]
    private UILabel _inuseWorkers;

    [SerializeField]
    private UILabel _orderedWorkers;

    [SerializeField]
    private UILabel _prodSpeedWorkers;

    [SerializeField]
    private UILabel _availablePilots;

    [SerializeField]
    private UILabel _inusePilots;

    [SerializeField]
    private UILabel _orderedPilots;

    [SerializeField]
    private UILabel _prodSpeedPilots;

    [SerializeField]
    private UILabel _availableSpies;

    [SerializeField]
    private UILabel _inuseSpies;

    [SerializeField]
    private UILabel _orderedSpies;

    [SerializeField]
    private UILabel _prodSpeedSpies;

    /// <summary>
    /// Accumulators that only FillProduction uses. ResetProductionTotals clears them at the start
    /// of every pass, so repeated Loads do not double count.
    /// </summary>
    private float _totalWorkersOrdered;
    private float _totalPilotsOrdered;
    private float _totalSpiesOrdered;

    private float _currentProductionWorkers;
    private float _currentProductionPilots;
    private float _currentProductionSpies;

    private float _maxProductionWorkers;
    private float _maxProductionPilots;
    private float _maxProductionSpies;

    private void Awake()
    {
    }
    
    private void OnEnable()
    {
        Load();
    }

    public override void Load()
    {
        FillAvailable();
        FillInUse();
        FillProduction();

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

    private void FillAvailable()
    {
        // Workers come from the base's free-worker count. Pilots and spies come from the number of
        // those entities present on the base.
        _availableWorkers.text = string.Format("{0}", BaseView2.ShownBase.FreeWorkers);
        _availablePilots.text = string.Format("{0}", BaseView2.ShownBase.EntitiesCountOnBase(EntityType.Pilot));
        _availableSpies.text = string.Format("{0}", BaseView2.ShownBase.EntitiesCountOnBase(EntityType.Spy));
    }

    private void FillInUse()
    {
        FillWorkersInUse();
        FillPilotsInUse();
        FillSpiesInUse();
    }

    private void FillWorkersInUse()
    {
        int workers = 0;
        foreach (var building in BaseView2.ShownBase.Buildings)
        {
            // Workers in use are the sum of every building's worker consumption.
            workers += building.WorkerConsumption;
        }

        _inuseWorkers.text = string.Format("{0}", workers);
    }

    private void FillPilotsInUse()
    {
        int pilots = 0;
        // Counts pilots on exploration missions that are in progress, across all of the shown
        // player's missions. The missions are not filtered by base.
        foreach (MissionInfo missionInfo in BaseView2.ShownPlayer.Missions.getMissions)
        {
            ExplorationMissionInfo explorationMissionInfo = missionInfo as ExplorationMissionInfo;
            if (explorationMissionInfo != null)
            {
                if (explorationMissionInfo.isInProgress)
                {
                    pilots += explorationMissionInfo.pilots;
                }
            }
        }

        _inusePilots.text = string.Format("{0}", pilots);
    }

    private void FillSpiesInUse()
    {
        _inuseSpies.text = string.Format("{0}", BaseService<DiplomacyService>.instance.getMyTotalSpiesFromBase(BaseView2.ShownBase.Id));
    }

    private void FillProduction()
    {
        ResetProductionTotals();
        foreach (var building in BaseView2.ShownBase.Buildings)
        {
            IReadonlyProducingBuildingModel producingBuilding = building as IReadonlyProducingBuildingModel;
            if (producingBuilding == null)
                continue;
            var conveyors = producingBuilding.Conveyors;
            foreach (var conveyor in conveyors)
            {
                // Same rate rule as the cyborg production list: 3,600,000 divided by the
                // per-product duration, so 60,000 gives 60 per hour.
                float currentProduction = 1000 * 3600 / conveyor.DurationPerOneProduct;
                float maxProduction = currentProduction;
                // An idle conveyor zeroes both the current and the maximum rate.
                if (conveyor.IsPaused || !conveyor.IsAssigned)
                {
                    currentProduction = 0;
                    maxProduction = 0;
                }

                int ordered = conveyor.OrderedCount;
                // A single order on an idle conveyor counts as none.
                if (ordered == 1 && currentProduction == 0)
                    ordered = 0;

                // Conveyors producing any other type are ignored.
                switch (conveyor.ResultType)
                {
                    case EntityType.Worker:
                        CalculateWorkersProduction(ordered, currentProduction, maxProduction);
                        break;

                    case EntityType.Pilot:
                        CalculatePilotsProduction(ordered, currentProduction, maxProduction);
                        break;

                    case EntityType.Spy:
                        CalculateSpiesProduction(ordered, currentProduction, maxProduction);
                        break;
                }
            }
        }
        FillTotalOrders();
        FillTotalProduction();
    }

    private void ResetProductionTotals()
    {
        _totalWorkersOrdered = 0;
        _totalPilotsOrdered = 0;
        _totalSpiesOrdered = 0;

        _currentProductionWorkers = 0;
        _currentProductionPilots = 0;
        _currentProductionSpies = 0;

        _maxProductionWorkers = 0;
        _maxProductionPilots = 0;
        _maxProductionSpies = 0;
    }

    private void CalculateWorkersProduction(float orderCount, float currentProductionInHours,
        float maxProductionInHours)
    {
        _totalWorkersOrdered += orderCount;
        _currentProductionWorkers += currentProductionInHours;
        _maxProductionWorkers += maxProductionInHours;
    }

    private void CalculatePilotsProduction(float orderCount, float currentProductionInHours,
        float maxProductionInHours)
    {
        _totalPilotsOrdered += orderCount;
        _currentProductionPilots += currentProductionInHours;
        _maxProductionPilots += maxProductionInHours;
    }

    private void CalculateSpiesProduction(float orderCount, float currentProductionInHours,
        float maxProductionInHours)
    {
        _totalSpiesOrdered += orderCount;
        _currentProductionSpies += currentProductionInHours;
        _maxProductionSpies += maxProductionInHours;
    }

    private void FillTotalOrders()
    {
        _orderedWorkers.text = string.Format("{0}", _totalWorkersOrdered); 
        _orderedPilots.text = string.Format("{0}", _totalPilotsOrdered);
        _orderedSpies.text = string.Format("{0}", _totalSpiesOrdered);
    }

    private void FillTotalProduction()
    {
        // Rates are summed as floats and rounded only for display. For example, 20.4 + 39.3 = 59.7
        // is shown as 60 per hour.
        _prodSpeedWorkers.text = string.Format("{0}/{1}", Mathf.RoundToInt(_currentProductionWorkers), AstroLordsLocalization.getValue("CURRENTBUILDING_HOUR"));
        _prodSpeedPilots.text = string.Format("{0}/{1}", Mathf.RoundToInt(_currentProductionPilots), AstroLordsLocalization.getValue("CURRENTBUILDING_HOUR"));
        _prodSpeedSpies.text = string.Format("{0}/{1}", Mathf.RoundToInt(_currentProductionSpies), AstroLordsLocalization.getValue("CURRENTBUILDING_HOUR"));
    }

}
