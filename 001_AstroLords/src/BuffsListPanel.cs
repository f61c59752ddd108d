using Assets.Scripts.Base;
using Assets.Scripts.Datatypes;
using Assets.Scripts.GUI;
using AstroLords.Base.Buildings;
using AstroLords.Buffs;
using AstroLords.Domain.Account;
using AstroLords.Player;
using BaseLogic;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;
using System.Linq;

/// <summary>
/// Builds the list of buff rows for a building, pairing each current-level buff with its next-level
/// buff by predicate.
/// </summary>
public class BuffsListPanel : MonoBehaviour
{
    private readonly Buff performanceBuff = new Buff(new BuffConfig("BASE_ID/*/BUILDING_ID/*/BUILDING_TYPE/*/PRODUCT_TYPE/*/CONSTRUCTION_SLOT/PERFORMANCE"), new Dictionary<BuffConfig.MacrosPredicate, long>(), null);
    private readonly Buff pointsBuff = new Buff(new BuffConfig("BASE_ID/*/BUILDING_ID/*/BUILDING_TYPE/*/PRODUCT_TYPE/*/POINTS"), new Dictionary<BuffConfig.MacrosPredicate, long>(), null);
    private const string PerfomanceBuffString = "BASE_ID/*/BUILDING_ID/*/BUILDING_TYPE/*/PRODUCT_TYPE/*/CONSTRUCTION_SLOT/PERFORMANCE";
    private const string PointsBuffString = "BASE_ID/*/BUILDING_ID/*/BUILDING_TYPE/*/PRODUCT_TYPE/*/POINTS";
    [SerializeField]
    private Base.GUI.BuffUIPanel _energyConsumption;
    [SerializeField]
    private UnityEngine.GameObject _buffPanelPrefab;
    [SerializeField]
    private Base.GUI.BuffUIPanel _workersConsumption;
    private List<UnityEngine.GameObject> _buffPanels = new List<UnityEngine.GameObject>();

    public void TangleToBuilding(Building inBuilding, bool isConstruction, bool isUpgrade)
    {
        // Only logged; execution continues, and config then holds the current level and config2
        // the next level.
        if (isConstruction && isUpgrade)
        {
            Debug.LogError("BuffsListPanel.TangleToBuilding assert failed, isConstruction==isUpgrade==true");
        }
        if ((this._energyConsumption != null) && (this._workersConsumption != null))
        {
            this._energyConsumption.TangleToBuilding(inBuilding);
            this._workersConsumption.TangleToBuilding(inBuilding);
        }
        if (this._buffPanelPrefab == null)
        {
            Debug.LogWarning("No buff panel prefab was linked!");
        }
        else
        {
            // Old rows are hidden before Destroy because Destroy takes effect only at the end of
            // the frame.
            foreach (UnityEngine.GameObject obj2 in this._buffPanels)
            {
                obj2.SetActive(false);
                UnityEngine.Object.Destroy(obj2);
            }
            this._buffPanels.Clear();
            // list holds pairs [current, next]; a null in either slot means that side has no
            // matching buff.
            List<BuffConfig> list = new List<BuffConfig>();
            BuildingLevelConfig config = isConstruction ? null : inBuilding.GetCurrentConfig();
            BuildingLevelConfig config2 = isUpgrade ? inBuilding.GetNextConfig(ProcessType.UPGRADE) : (isConstruction ? inBuilding.GetCurrentConfig() : null);
            BuildingLevelConfig config3 = inBuilding.GetPrevLevelConfig();
            List<BuffConfig> list2 = new List<BuffConfig>();
            if (config != null)
            {
                if (inBuilding.GetProcessType() == ProcessType.CONSTRUCTION)
                {
                    // While constructing, the buffs in effect are those of the previous level;
                    // config is non-null only when isConstruction is false.
                    list2 = (config3 != null) ? config3.GetBuffConfigsCopy() : new List<BuffConfig>();
                }
                else
                {
                    list2 = inBuilding.GetCurrentConfig().GetBuffConfigsCopy();
                }
                foreach (BuffConfig current in list2)
                {
                    if (!AstroLordsLocalization.BuffIsVisible(current.FullPredicate))
                    {
                        continue;
                    }
                    list.Add(current);
                    // Placeholder for the next-level buff, filled in below when a next-level buff
                    // has the same predicate.
                    list.Add(null);
                }
            }
            if (config2 != null)
            {
                foreach (BuffConfig item2 in config2.GetBuffConfigsCopy())
                {
                    if (!AstroLordsLocalization.BuffIsVisible(item2.FullPredicate))
                    {
                        continue;
                    }
                    BuffConfig existing = System.Linq.Enumerable.FirstOrDefault(
                        list, (BuffConfig xx) => (xx != null) && (xx.FullPredicate == item2.FullPredicate));
                    if (existing != null)
                    {
                        // Puts the next-level buff into the slot right after its matching current
                        // buff.
                        list[list.IndexOf(existing) + 1] = item2;
                    }
                    else
                    {
                        // A buff new at the next level gets an empty current slot.
                        list.Add(null);
                        list.Add(item2);
                    }
                }
            }
            Dictionary<BuffConfig.MacrosPredicate, long> predicateMap = new Dictionary<BuffConfig.MacrosPredicate, long>();
            predicateMap.Add(BuffConfig.MacrosPredicate.BASE_ID, BaseView2.ShownBaseId);
            predicateMap.Add(BuffConfig.MacrosPredicate.BUILDING_ID, inBuilding.Id);
            for (int i = 0; i < (list.Count / 2); i++)
            {
                // The next-level config takes precedence for building the Buff, but both sides are
                // still passed to the row.
                BuffConfig config4 = null;
                if (list[i * 2] != null)
                {
                    config4 = list[i * 2];
                }
                if (list[(i * 2) + 1] != null)
                {
                    config4 = list[(i * 2) + 1];
                }
                Buff buff = new Buff(config4, predicateMap, null);
                // Starbase models show no rows at all; max order count and points buffs are never
                // shown as rows.
                if (!((inBuilding.BuildingModel is IReadonlyStarbaseModel) || ((buff.Config.Name == "CONSTRUCTION_SLOT/MAX_ORDER_COUNT") || (buff.Config.Name == "POINTS"))))
                {
                    UnityEngine.Object obj3 = ClassUtils.Instantiate(this._buffPanelPrefab, base.transform.position, Quaternion.identity, false);
                    // Rows are named by pair index, so skipped pairs leave gaps in the names.
                    obj3.name = i.ToString();
                    UnityEngine.GameObject item = (UnityEngine.GameObject) obj3;
                    item.transform.parent = base.transform;
                    item.transform.localScale = Vector3.one;
                    item.GetComponent<Base.GUI.BuffUIPanel>().TangleToBuffs(list[i * 2], list[(i * 2) + 1]);
                    this._buffPanels.Add(item);
                }
            }
            if (base.GetComponent<UIGrid>())
            {
                // Asks NGUI's grid to lay out the newly added rows.
                base.GetComponent<UIGrid>().repositionNow = true;
            }
        }
    }

    /// <summary>
    /// Lists buffs of one level config with no comparison; points buffs are left out via a subset
    /// check against a wildcard points buff.
    /// </summary>
    public void TangleToBuildingConfig(BuildingLevelConfig inConfig)
    {
        if (this._buffPanelPrefab == null)
        {
            Debug.LogWarning("No buff panel prefab was linked!");
        }
        else
        {
            foreach (UnityEngine.GameObject obj2 in this._buffPanels)
            {
                UnityEngine.Object.Destroy(obj2);
            }
            this._buffPanels.Clear();
            List<BuffConfig> list = inConfig.GetBuffConfigsCopy();
            // Counts only created rows, so names stay 0, 1, 2 without gaps.
            int index = 0;
            Dictionary<BuffConfig.MacrosPredicate, long> predicateMap = new Dictionary<BuffConfig.MacrosPredicate, long> {
                { 
                    BuffConfig.MacrosPredicate.BASE_ID,
                    BaseView2.ShownBaseId
                }
            };
            using (List<BuffConfig>.Enumerator enumerator = list.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    BuffConfig item = enumerator.Current;
                    if (!AstroLordsLocalization.BuffIsVisible(item.FullPredicate))
                    {
                        continue;
                    }
                    Buff candidate = new Buff(item, predicateMap, null);
                    if (!candidate.IsSubsetOf(this.pointsBuff))
                    {
                        UnityEngine.Object obj3 = ClassUtils.Instantiate(this._buffPanelPrefab, base.transform.position, Quaternion.identity, false);
                        obj3.name = index.ToString();
                        UnityEngine.GameObject gameObject = (UnityEngine.GameObject) obj3;
                        gameObject.transform.parent = base.transform;
                        gameObject.transform.localScale = Vector3.one;
                        gameObject.GetComponent<Base.GUI.BuffUIPanel>().TangleToBuffs(item, null);
                        this._buffPanels.Add(gameObject);
                        index++;
                    }
                }
            }
            if (base.GetComponent<UIGrid>())
            {
                base.GetComponent<UIGrid>().repositionNow = true;
            }
            if (base.GetComponent<UIGrid>())
            {
                base.GetComponent<UIGrid>().repositionNow = true;
            }
        }
    }
}
