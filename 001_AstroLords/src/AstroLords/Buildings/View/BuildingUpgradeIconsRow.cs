/*
 * Shows one icon for each branch that BuildingChooseBranchView.GetShownBuildings returns for the
 * given level, and hides any extra icon slots.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Clean.Configuration;
using Assets.Scripts.Clean.Configuration.BonusConfigs;
using UnityEngine;
namespace AstroLords.Buildings.View {
    public class BuildingUpgradeIconsRow : MonoBehaviour{
        [SerializeField]
        private List<BuildingUpgradeIconWithLevels> _branchViews;

        public void Init(EntityType building, EntityType selectedBranch, int level) {

            List<EntityType> shownBranches = BuildingChooseBranchView.GetShownBuildings(building, level, false);
            int upgInd = 0;

            for (var i = 0; i < _branchViews.Count; i++) {
                // Each shown slot gets its own branch's upgrade index at the current level; with
                // three slots and two shown branches, the third slot is hidden.
                if (shownBranches.Count > i) {

                    upgInd = BaseLogic.BuildingConfig.GetUpgradeInd(shownBranches[i], level, Player.BaseView2.ShownBase.Type);
                    GameObjectUtils.setActive(_branchViews[i], true);
                    _branchViews[i].Init(upgInd, building, shownBranches[i], level);
                }
                else {
                    GameObjectUtils.setActive(_branchViews[i], false);
                }
            }
        }
    }
}
