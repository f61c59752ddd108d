/*
 * Works out which building types a building's branch panel offers at a given level, and lays them
 * out as labelled buttons. GetShownBuildings builds the list from the level config: the level's
 * branches come first, and the building itself is put in front when it is new or can still be
 * upgraded. Init stores the building, level and selected branch, then fills the title labels and
 * buttons from that list. Button clicks map to positions in the same list and are passed on to
 * UpgradeBuildingView.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using BaseLogic;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.Datatypes;
using ModelBuffs;
using Assets.Scripts.AstroLords.Core.Datatype;
using AstroLords.Base;
using AstroLords.Buildings.Controllers;
using AstroLords.Observers;
using BaseLogic.BuildingConfigFactory;
using AstroLords.Player;
using AstroLords.Buildings.View;
using AstroLords.Buffs;
using Assets.Scripts.AstroLords.Services;
using AstroLords.Network;
using AstroLords.Datatypes;
using Assets.Scripts.AstroLords.Net;
using Astrolords.Datatypes;

namespace AstroLords.Buildings.View
{
	public class BuildingChooseBranchView : MonoBehaviour
	{
        [SerializeField]
        List<BuildingBranchButton> _branchButtons;
        [SerializeField]
        List<UILabel> _branchTitles;
        EntityType _building;
        EntityType _selectedBranch;
        int _level;
        List<EntityType> _shownBuildingTypes;

        /// <summary>
        /// Any index past the end of the shown list maps to EntityType.None instead of throwing.
        /// </summary>
        EntityType GetBranch(int ind)
        {
            if (ind >= _shownBuildingTypes.Count)
                return EntityType.None;
            return _shownBuildingTypes[ind];
        }

        int BranchesCount
        {
            get
            {
                var configLevel = BuildingConfig.GetBuildingConfig(_building).GetLevelConfig(_level);
                return configLevel.BranchesCount;
            }
        }

        /// <summary>
        /// The flag chooses the level config: the nearest one that has branches, or only this exact
        /// level. The building itself is put at index 0 when level is 0, or when level + 1 is
        /// within MaxLevel and that level's ProcessCosts has an UPGRADE entry. Example: level 2,
        /// MaxLevel 3, and level 3 has an UPGRADE cost, with branches A and B, gives [building, A,
        /// B].
        /// </summary>
        public static List<EntityType> GetShownBuildings(EntityType building, int level, bool showBranchesInHigherLevels)
        {
            BuildingLevelConfig configLevel;
            if (showBranchesInHigherLevels)
                configLevel = BuildingConfig.GetBuildingConfig(building).GetNearestConfigWithBranches(level);
            else
                configLevel = BuildingConfig.GetBuildingConfig(building).GetLevelConfig(level);

            var res = new List<EntityType>();
            if (configLevel != null)
            {
                foreach (EntityType t in configLevel.Branches)
                    res.Add(t);
            }
            if (level == 0)
                res.Insert(0, building); 
            else if (BuildingConfig.GetBuildingConfig(building).MaxLevel >= level + 1
                && BuildingConfig.GetBuildingConfig(building).GetLevelConfig(level + 1).ProcessCosts.ContainsKey(ProcessType.UPGRADE))
                res.Insert(0, building);

            return res;
        }

        /// <summary>
        /// A None selection is treated as the plain building, so the building's own button is the
        /// one marked selected. _branchTitles is indexed with the button index, so it needs at
        /// least as many entries as _branchButtons.
        /// </summary>
        public void Init(EntityType building, int level, EntityType selectedBranch)
        {
            this._building = building;
            this._level = level;
            this._selectedBranch = selectedBranch;
            if (_selectedBranch == EntityType.None)
                _selectedBranch = building;

            int ind = BuildingConfig.GetUpgradeInd(building, level, BaseView2.ShownBase.Type);
            BuildingLevelConfig configLevel = BuildingConfig.GetBuildingConfig(_building).GetLevelConfig(_level);

            this._shownBuildingTypes = GetShownBuildings(_building, _level, false);

            for (int i = 0; i < _branchButtons.Count; i++)
            {
                EntityType t = EntityType.None;
                if (_shownBuildingTypes.Count > i)
                    t = _shownBuildingTypes[i];
                if (_shownBuildingTypes.Count > i)
                    _branchTitles[i].text = AstroLordsLocalization.getFormat("{0}_BRANCH_TITLE", Entity.EntityTypeToName(t));
                // A title is shown only when there is a type at this slot and more than one type
                // in the list, so a lone entry gets no heading.
                _branchTitles[i].transform.parent.gameObject.SetActive(_shownBuildingTypes.Count > i && _shownBuildingTypes.Count > 1);
                _branchButtons[i].SetSelected(false);
                // With no branches at this level the buttons are hidden and lose their selection.
                if (configLevel.BranchesCount == 0)
                {
                    _branchButtons[i].gameObject.SetActive(false);
                    continue;
                }
                if (_shownBuildingTypes.Count > i)
                {
                    _branchButtons[i].Init(building, t, t == _selectedBranch);
                    _branchButtons[i].gameObject.SetActive(true);
                }
                else
                {
                    _branchButtons[i].gameObject.SetActive(false);
                }
                if (_branchButtons[i] != null)
                    _branchButtons[i].SetSelected(_selectedBranch == t);
            }
        }

        /// <summary>
        /// The three click handlers are bound to the first three buttons; a click on a slot with no
        /// type is ignored by SelectBranchByInd.
        /// </summary>
        public void OnBranch0Clicked()
        {
            SelectBranchByInd(0);
        }
        public void OnBranch1Clicked()
        {
            SelectBranchByInd(1);
        }
        public void OnBranch2Clicked()
        {
            SelectBranchByInd(2);
        }
        private void SelectBranchByInd(int ind)
        {
            if (_shownBuildingTypes.Count > ind)
                SetSelectedEntityType(GetBranch(ind));
        }
        /// <summary>
        /// This view's own selection is not changed here; UpgradeBuildingView is asked to show the
        /// chosen branch.
        /// </summary>
        void SetSelectedEntityType(EntityType selectedBranch)
        {
            UpgradeBuildingView.Instance.ShowBranch(selectedBranch);
        }		
	}
}
