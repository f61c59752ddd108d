/*
 * Fills a mission details panel with the worker, pilot and spy counts of a cyborg transportation
 * mission. The panel hides itself for any other mission type or for null. Each row is active only
 * when its count is above zero. The table is repositioned afterwards through a short-delay helper.
 */
using AstroLords.Domain.Missions;
using UnityEngine;

public class TransportationMissionDetails: MonoBehaviour
{
    [SerializeField] private UITable _table;
    [SerializeField] private GameObject _workersParent;
    [SerializeField] private UILabel _workers;
    [SerializeField] private GameObject _pilotsParent;
    [SerializeField] private UILabel _pilots;
    [SerializeField] private GameObject _spiesParent;
    [SerializeField] private UILabel _spies;

    public void Show(MissionInfo genericMission)
    {
        var mission = genericMission as CyborgsTransportationInfo;

        if (mission == null)
        {
            gameObject.SetActive(false);
            return;
        }

        gameObject.SetActive(true);

        _workersParent.SetActive(mission.GetWorkerCount > 0);
        _workers.text = mission.GetWorkerCount.ToString();
        
        _pilotsParent.SetActive(mission.GetPilotsCount > 0);
        _pilots.text = mission.GetPilotsCount.ToString();
        
        _spiesParent.SetActive(mission.GetSpyCount > 0);
        _spies.text = mission.GetSpyCount.ToString();

        MonoBehaviourInstance.RepositionAfterSmallDelay(_table);
    }
}
