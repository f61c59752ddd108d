/*
 * Lays out a building's upgrade tree as a fixed grid of icon components: one root icon, then a
 * second and a third tier, each with a centre column and up to two side columns. The centre column
 * shows the root building itself with upgrade indexes 1 and 2. The side columns show branch types
 * from the nearest branching config with indexes 0 and 1. Both side columns are hidden when no
 * branching config exists, and the third column is also hidden when only one branch is defined.
 */
using System;
using System.Linq;
using Assets.Scripts.Clean.Configuration;
using Assets.Scripts.Clean.Configuration.BonusConfigs;
using AstroLords.Player;
using UnityEngine;

namespace AstroLords.Buildings.View {
    public class BuildingUpgradeIcons : MonoBehaviour {

        [SerializeField] private BuildingUpgradeIconWithLevels _model1;
        [SerializeField] private BuildingUpgradeIconWithLevels _model2Branch1;
        [SerializeField] private BuildingUpgradeIconWithLevels _model2Branch2;
        [SerializeField] private BuildingUpgradeIconWithLevels _model2Branch3;
        [SerializeField] private BuildingUpgradeIconWithLevels _model3Branch1;
        [SerializeField] private BuildingUpgradeIconWithLevels _model3Branch2;
        [SerializeField] private BuildingUpgradeIconWithLevels _model3Branch3;

        public void Init(EntityType buildingRoot, EntityType selectedBranch, int level) {

            // A null result means the building has no branches, so only the root icon and the
            // centre column are filled.
            var branchChackConfig = BaseLogic.BuildingConfig.GetBuildingConfig(buildingRoot).GetNearestConfigWithBranches(0);

            if (_model1 != null) {
                _model1.Init(0, buildingRoot, selectedBranch, level);
            }
            if (_model2Branch2 != null)
            {
                _model2Branch2.Init(1, buildingRoot, selectedBranch, level);
                if (_model3Branch2 != null)
                {
                    _model3Branch2.Init(2, buildingRoot, selectedBranch, level);
                }
            }

            // Visibility is set before the early return so the side columns are hidden even when
            // the method stops there.
            GameObjectUtils.setActive(_model2Branch1, branchChackConfig != null);
            GameObjectUtils.setActive(_model2Branch3, branchChackConfig != null && branchChackConfig.Branches.Count() > 1);
            GameObjectUtils.setActive(_model3Branch1, branchChackConfig != null);
            GameObjectUtils.setActive(_model3Branch3, branchChackConfig != null && branchChackConfig.Branches.Count() > 1);

            if (branchChackConfig == null) {
                return;
            }

            if (_model2Branch1 != null) {
                _model2Branch1.Init(0, branchChackConfig.GetBranch(0), selectedBranch, level);
                if (_model3Branch1 != null)
                {
                    _model3Branch1.Init(1, branchChackConfig.GetBranch(0), selectedBranch, level);
                }
            }
            // The second side column is filled only when a second branch exists; with one branch
            // it is hidden.
            if (_model2Branch3 != null && branchChackConfig.Branches.Count() > 1)
            {
                _model2Branch3.Init(0, branchChackConfig.GetBranch(1), selectedBranch, level);
                if (_model3Branch3 != null) {
                    _model3Branch3.Init(1, branchChackConfig.GetBranch(1), selectedBranch, level);
                }
            }
        }

        /// <summary>
        /// Unlike Init, this checks no reference or config for null, so it needs all three
        /// second-tier icons assigned and a building that has branches. Each icon gets the upgrade
        /// index of its own type for the next level, level + 1.
        /// </summary>
        public void InitProductionChooseBranchIcons(EntityType buildingRoot, EntityType selectedBranch, int level)
        {
            var branchCheckConfig = BaseLogic.BuildingConfig.GetBuildingConfig(buildingRoot).GetNearestConfigWithBranches(0);
            _model2Branch2.Init(BaseLogic.BuildingConfig.GetUpgradeInd(buildingRoot, level + 1, Player.BaseView2.ShownBase.Type), buildingRoot, selectedBranch, level);
            _model2Branch1.Init(BaseLogic.BuildingConfig.GetUpgradeInd(branchCheckConfig.GetBranch(0), level + 1, Player.BaseView2.ShownBase.Type), branchCheckConfig.GetBranch(0), selectedBranch, level);
            if (branchCheckConfig.BranchesCount > 1)
            {
                _model2Branch3.Init(BaseLogic.BuildingConfig.GetUpgradeInd(branchCheckConfig.GetBranch(1), level + 1, Player.BaseView2.ShownBase.Type), branchCheckConfig.GetBranch(1), selectedBranch, level);
            }
        }



    }
}
