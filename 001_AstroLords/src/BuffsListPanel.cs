/*
 * Builds a list of buff rows under this object from a building's level configs, with one
 * instantiated BuffUIPanel prefab per row. TangleToBuilding pairs the buffs of the level in effect
 * with those of the level being built or upgraded to, matched by full predicate, and also updates
 * the two consumption panels. TangleToBuildingConfig lists the buffs of one config alone. Both
 * methods destroy the rows of the previous call first and ask an attached UIGrid to lay out the
 * new ones. Buffs whose predicate localization marks as not visible never get a row.
 */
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

public class BuffsListPanel : MonoBehaviour
{
    private readonly Buff performanceBuff = new Buff(new BuffConfig("BASE_ID/*/BUILDING_ID/*/BUILDING_TYPE/*/PRODUCT_TYPE/*/CONSTRUCTION_SLOT/PERFORMANCE"), new Dictionary<BuffConfig.MacrosPredicate, long>(), null);
    /// <summary>
    /// Pattern buff with wildcards in every macro slot, and TangleToBuildingConfig drops any buff
    /// that is a subset of it.
    /// </summary>
    private readonly Buff pointsBuff = new Buff(new BuffConfig("BASE_ID/*/BUILDING_ID/*/BUILDING_TYPE/*/PRODUCT_TYPE/*/POINTS"), new Dictionary<BuffConfig.MacrosPredicate, long>(), null);
    private const string PerfomanceBuffString = "BASE_ID/*/BUILDING_ID/*/BUILDING_TYPE/*/PRODUCT_TYPE/*/CONSTRUCTION_SLOT/PERFORMANCE";
    private const string PointsBuffString = "BASE_ID/*/BUILDING_ID/*/BUILDING_TYPE/*/PRODUCT_TYPE/*/POINTS";
    [SerializeField]
    private Base.GUI.BuffUIPanel _energyConsumption;
    [SerializeField]
    private UnityEngine.GameObject _buffPanelPrefab;
    [SerializeField]
    private Base.GUI.BuffUIPanel _workersConsumption;
    /// <summary>
    /// Rows created by the most recent call; each call destroys them before adding new ones.
    /// </summary>
    private List<UnityEngine.GameObject> _buffPanels = new List<UnityEngine.GameObject>();

    /// <summary>
    /// The flags choose the two columns. isConstruction shows nothing current and uses the
    /// building's current config as the next column. isUpgrade compares the current config with the
    /// next upgrade config, and with neither flag only the current config is shown.
    /// </summary>
    public void TangleToBuilding(Building inBuilding, bool isConstruction, bool isUpgrade)
    {
        // Only logged; execution continues, and currentConfig then holds the current level and nextConfig
        // the next level.
        if (isConstruction && isUpgrade)
        {
            Debug.LogError("BuffsListPanel.TangleToBuilding assert failed, isConstruction==isUpgrade==true");
        }
        // The consumption panels are refreshed only when both are linked.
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
            foreach (UnityEngine.GameObject oldPanel in this._buffPanels)
            {
                // The row is deactivated first because Destroy takes effect only at the end of the
                // frame, so the old row could otherwise still be shown this frame.
                oldPanel.SetActive(false);
                UnityEngine.Object.Destroy(oldPanel);
            }
            this._buffPanels.Clear();
            // buffPairs holds pairs [current, next]; a null in either slot means that side has no
            // matching buff.
            List<BuffConfig> buffPairs = new List<BuffConfig>();
            BuildingLevelConfig currentConfig = isConstruction ? null : inBuilding.GetCurrentConfig();
            BuildingLevelConfig nextConfig = isUpgrade ? inBuilding.GetNextConfig(ProcessType.UPGRADE) : (isConstruction ? inBuilding.GetCurrentConfig() : null);
            BuildingLevelConfig prevConfig = inBuilding.GetPrevLevelConfig();
            List<BuffConfig> currentBuffs = new List<BuffConfig>();
            if (currentConfig != null)
            {
                if (inBuilding.GetProcessType() == ProcessType.CONSTRUCTION)
                {
                    // While constructing, the buffs in effect are those of the previous level;
                    // currentConfig is non-null only when isConstruction is false.
                    currentBuffs = (prevConfig != null) ? prevConfig.GetBuffConfigsCopy() : new List<BuffConfig>();
                }
                else
                {
                    currentBuffs = inBuilding.GetCurrentConfig().GetBuffConfigsCopy();
                }
                foreach (BuffConfig currentBuff in currentBuffs)
                {
                    if (!AstroLordsLocalization.BuffIsVisible(currentBuff.FullPredicate))
                    {
                        continue;
                    }
                    buffPairs.Add(currentBuff);
                    buffPairs.Add(null);
                }
            }
            // A next-level buff with the same full predicate as a listed one fills that entry's
            // empty second slot; otherwise it starts a new pair with an empty current slot. For
            // example, current buffs A and B with next buffs B2 (same predicate as B) and C give
            // [A, null, B, B2, null, C], which makes three rows: A only now, B changing to B2, and
            // C only after.
            if (nextConfig != null)
            {
                foreach (BuffConfig nextBuff in nextConfig.GetBuffConfigsCopy())
                {
                    if (!AstroLordsLocalization.BuffIsVisible(nextBuff.FullPredicate))
                    {
                        continue;
                    }
                    BuffConfig existing = System.Linq.Enumerable.FirstOrDefault(
                        buffPairs, (BuffConfig xx) => (xx != null) && (xx.FullPredicate == nextBuff.FullPredicate));
                    if (existing != null)
                    {
                        buffPairs[buffPairs.IndexOf(existing) + 1] = nextBuff;
                    }
                    else
                    {
                        buffPairs.Add(null);
                        buffPairs.Add(nextBuff);
                    }
                }
            }
            // Fills the base and building id macros for the Buff objects built below.
            Dictionary<BuffConfig.MacrosPredicate, long> predicateMap = new Dictionary<BuffConfig.MacrosPredicate, long>();
            predicateMap.Add(BuffConfig.MacrosPredicate.BASE_ID, BaseView2.ShownBaseId);
            predicateMap.Add(BuffConfig.MacrosPredicate.BUILDING_ID, inBuilding.Id);
            for (int i = 0; i < (buffPairs.Count / 2); i++)
            {
                // The filter below looks at the next buff when present and otherwise at the
                // current one, while the row itself still gets both raw configs.
                BuffConfig rowConfig = null;
                if (buffPairs[i * 2] != null)
                {
                    rowConfig = buffPairs[i * 2];
                }
                if (buffPairs[(i * 2) + 1] != null)
                {
                    rowConfig = buffPairs[(i * 2) + 1];
                }
                Buff buff = new Buff(rowConfig, predicateMap, null);
                // No rows are made for a starbase model or for buffs named
                // CONSTRUCTION_SLOT/MAX_ORDER_COUNT or POINTS. Row names come from the pair index,
                // so skipped pairs leave gaps in the numbering.
                if (!((inBuilding.BuildingModel is IReadonlyStarbaseModel) || ((buff.Config.Name == "CONSTRUCTION_SLOT/MAX_ORDER_COUNT") || (buff.Config.Name == "POINTS"))))
                {
                    UnityEngine.Object rowObject = ClassUtils.Instantiate(this._buffPanelPrefab, base.transform.position, Quaternion.identity, false);
                    rowObject.name = i.ToString();
                    UnityEngine.GameObject row = (UnityEngine.GameObject) rowObject;
                    row.transform.parent = base.transform;
                    row.transform.localScale = Vector3.one;
                    row.GetComponent<Base.GUI.BuffUIPanel>().TangleToBuffs(buffPairs[i * 2], buffPairs[(i * 2) + 1]);
                    this._buffPanels.Add(row);
                }
            }
            // Asks the grid to lay out the new rows; without a grid they all stay at this object's
            // position.
            if (base.GetComponent<UIGrid>())
            {
                base.GetComponent<UIGrid>().repositionNow = true;
            }
        }
    }

    /// <summary>
    /// Lists one config's buffs in the current column only, with no consumption panels and only the
    /// base id macro filled.
    /// </summary>
    public void TangleToBuildingConfig(BuildingLevelConfig inConfig)
    {
        if (this._buffPanelPrefab == null)
        {
            Debug.LogWarning("No buff panel prefab was linked!");
        }
        else
        {
            foreach (UnityEngine.GameObject oldPanel in this._buffPanels)
            {
                UnityEngine.Object.Destroy(oldPanel);
            }
            this._buffPanels.Clear();
            List<BuffConfig> buffConfigs = inConfig.GetBuffConfigsCopy();
            // Counts only the rows actually created, so row names here run without gaps.
            int index = 0;
            Dictionary<BuffConfig.MacrosPredicate, long> predicateMap = new Dictionary<BuffConfig.MacrosPredicate, long> {
                { 
                    BuffConfig.MacrosPredicate.BASE_ID,
                    BaseView2.ShownBaseId
                }
            };
            using (List<BuffConfig>.Enumerator enumerator = buffConfigs.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    BuffConfig buffConfig = enumerator.Current;
                    if (!AstroLordsLocalization.BuffIsVisible(buffConfig.FullPredicate))
                    {
                        continue;
                    }
                    Buff candidate = new Buff(buffConfig, predicateMap, null);
                    // Buffs covered by the POINTS pattern are left out.
                    if (!candidate.IsSubsetOf(this.pointsBuff))
                    {
                        UnityEngine.Object rowObject = ClassUtils.Instantiate(this._buffPanelPrefab, base.transform.position, Quaternion.identity, false);
                        rowObject.name = index.ToString();
                        UnityEngine.GameObject row = (UnityEngine.GameObject) rowObject;
                        row.transform.parent = base.transform;
                        row.transform.localScale = Vector3.one;
                        row.GetComponent<Base.GUI.BuffUIPanel>().TangleToBuffs(buffConfig, null);
                        this._buffPanels.Add(row);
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
