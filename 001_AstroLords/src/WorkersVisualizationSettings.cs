/*
 * Holds the limit on how many worker groups may be shown for each graphics quality level, and
 * ranks worker groups when they compete for display. Awake publishes the component as a static
 * Instance and fills the priority tables. Update polls the quality level and asks
 * BuildingStateVisualizationView to rebuild when the limit changes. CompareViews is a comparer
 * that puts higher-priority groups first.
 */
using UnityEngine;
using Assets.Scripts.Clean.Configuration;
using System.Collections.Generic;

public class WorkersVisualizationSettings : MonoBehaviour
{
    /// <summary>
    /// Indexed by QualitySettings quality level, so it needs an entry for every level. A missing
    /// entry throws on access.
    /// </summary>
    public List<int> MaxShownWorkersByQualityLevel;
    public int MaxShownWorkers
    {
        get
        {
            return MaxShownWorkersByQualityLevel[QualitySettings.GetQualityLevel()];
        }
    }
    private int _prevMaxShownWorkers;
    /// <summary>
    /// Building-type priorities used only to break ties between groups in the same process state.
    /// Unlisted types count as 0.
    /// </summary>
    private Dictionary<EntityType, int> prioritiesByBuildings;
    /// <summary>
    /// Process-state priorities: Construction 3, WorkersWorking 2, WorkersIdle 1. Unlisted states
    /// count as 0.
    /// </summary>
    private Dictionary<BuildingStateVisualizationModel.StateVisualization, int> prioritiesByProcesses;
    /// <summary>
    /// Set in Awake. The last instance to wake replaces any earlier one.
    /// </summary>
    public static WorkersVisualizationSettings Instance { get; private set; }
    private void Awake()
    {
        // Records the starting limit so Update reacts only to later quality changes.
        _prevMaxShownWorkers = MaxShownWorkers;

        Instance = this;

        prioritiesByProcesses = new Dictionary<BuildingStateVisualizationModel.StateVisualization, int>();
        prioritiesByProcesses.Add(BuildingStateVisualizationModel.StateVisualization.Construction, 3);
        prioritiesByProcesses.Add(BuildingStateVisualizationModel.StateVisualization.WorkersWorking, 2);
        prioritiesByProcesses.Add(BuildingStateVisualizationModel.StateVisualization.WorkersIdle, 1);

        prioritiesByBuildings = new Dictionary<EntityType, int>();
        prioritiesByBuildings.Add(EntityType.MinibotsPlant, 1);
        prioritiesByBuildings.Add(EntityType.Habitat, 1);
        prioritiesByBuildings.Add(EntityType.LaserPlant, 1);
        prioritiesByBuildings.Add(EntityType.BomberPlant, 1);
        prioritiesByBuildings.Add(EntityType.RocketPlant, 1);
        prioritiesByBuildings.Add(EntityType.Desintegrator, 1);
    }

    private void Update()
    {
        // Polled each frame because a quality change raises no callback here.
        if (_prevMaxShownWorkers != MaxShownWorkers)
        {
            _prevMaxShownWorkers = MaxShownWorkers;
            BuildingStateVisualizationView.Instance.UpdateData(null);
        }
    }

    /// <summary>
    /// Compares process state first. The building type is consulted only when the states are equal.
    /// </summary>
    public int CompareViews(WorkersBunchView one, WorkersBunchView another)
    {
        int onePriority = 0;
        int anotherPriority = 0;

        if (one.Model.Type != another.Model.Type)
        {
            if (prioritiesByProcesses.ContainsKey(one.Model.Type))
            {
                onePriority = prioritiesByProcesses[one.Model.Type];
            }
            if (prioritiesByProcesses.ContainsKey(another.Model.Type))
            {
                anotherPriority = prioritiesByProcesses[another.Model.Type];
            }
        }
        else
        {
            EntityType oneType = EntityType.None;

            // A group whose building cannot be found counts as EntityType.None, which has no
            // priority entry and gets 0.
            Assets.Scripts.Base.Building building = AstroLords.Player.BaseView2.ShownBaseAsteroidModel.GetBuildingView(one.Model.BuildingId);
            if (building != null)
            {
                oneType = building.BuildingType;
            }

            EntityType anotherType = EntityType.None;

            building = AstroLords.Player.BaseView2.ShownBaseAsteroidModel.GetBuildingView(another.Model.BuildingId);
            if (building != null)
            {
                anotherType = building.BuildingType;
            }

            if (prioritiesByBuildings.ContainsKey(oneType))
            {
                onePriority = prioritiesByBuildings[oneType];
            }
            if (prioritiesByBuildings.ContainsKey(anotherType))
            {
                anotherPriority = prioritiesByBuildings[anotherType];
            }
        }

        if (onePriority == anotherPriority)
        {
            return 0;
        }
        else
        {
            // Sorts in descending order. Example: Construction (3) against WorkersIdle (1) gives 3
            // − 1 > 0, so the result is −1 and Construction comes first.
            return (onePriority - anotherPriority > 0) ? -1 : 1;
        }
    }
}
