/*
 * Lists a building's upgrade parameters for a selected branch as ParameterUpgradeView rows in a
 * grid. Init gets the row data from UpgradeBuildingView.GetBuildingUpgradeParameters, resizes the
 * pooled row list to the parameter count and fills the rows in order. The grid is repositioned one
 * frame later.
 */
using System.Collections.Generic;
using AstroLords.Base.Buildings;
using AstroLords.Base.Store;
using AstroLords.Buffs;
using BaseLogic;
using UnityEngine;

namespace AstroLords.Buildings.View
{
    public class BuildingBuffsUpgradeView : MonoBehaviour
    {
        [SerializeField] private UIGrid _parametersGrid;
        [SerializeField] private ParameterUpgradeView _parameterUpgradePrefab;

        /// <summary>
        /// Row pool used by Init; AddUpgrade also appends to it.
        /// </summary>
        private List<ParameterUpgradeView> _upgrades = new List<ParameterUpgradeView>();

        public void Init(IReadonlyBuildingModel building, EntityType selectedBranch)
        {
            _parameterUpgradePrefab.gameObject.SetActive(false);

            List<ParameterUpgradeView.Data> parameters = UpgradeBuildingView.GetBuildingUpgradeParameters(building, selectedBranch);

            AppUtils.AdjustViewsCount(_upgrades, _parametersGrid.gameObject, _parameterUpgradePrefab, parameters.Count, true);

            for (int i = 0; i < parameters.Count; i++)
            {
                _upgrades[i].Init(parameters[i]);
            }
            // The reposition is queued for the next frame rather than run immediately after the
            // rows are filled.
            MonoBehaviourInstance.ExecuteAtNextFrame(() =>
            {
                _parametersGrid.repositionNow = true;
            });
        }

        /// <summary>
        /// Reads the buff configs for the given building type at the given level from
        /// BuildingConfig.
        /// </summary>
        private List<BuffConfig> GetBuffConfigsCopy(EntityType type, int level)
        {
            return BuildingConfig.GetBuildingConfig(type).GetLevelConfig(level).GetBuffConfigsCopy();
        }

        /// <summary>
        /// Creates and activates a row directly under the grid without going through
        /// AdjustViewsCount, then appends it to the pool that a later Init resizes.
        /// </summary>
        private void AddUpgrade(string paramNameKey, string paramValueCurr, string paramValueUpgraded, Color currColor, Color upgradedColor, string iconSpriteName)
        {
            ParameterUpgradeView upgrade = NGUITools.AddChild(_parametersGrid.gameObject, _parameterUpgradePrefab.gameObject).GetComponent<ParameterUpgradeView>();
            upgrade.gameObject.SetActive(true);
            upgrade.Init(new ParameterUpgradeView.Data(paramNameKey, paramValueCurr, paramValueUpgraded, currColor, upgradedColor, iconSpriteName));
            _upgrades.Add(upgrade);
        }
    }
}
