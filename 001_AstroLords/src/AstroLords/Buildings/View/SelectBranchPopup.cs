/*
 * Lists the branch buildings a placed building can switch to and passes the player's pick on to
 * the upgrade view. Show opens the popup through the popup controller, then calls Init. Init
 * stores the building and base ids, looks the building up on the shown player's base and fills the
 * table with one preview per entry from GetShownBuildings. CanChangeBranch runs the same lookup as
 * a gate. A click reads the branch config from the clicked preview and forwards it with the stored
 * ids.
 */
using System.Collections.Generic;
using Assets.Scripts.Common;
using UnityEngine;

namespace AstroLords.Buildings.View
{
    public class SelectBranchPopup : MonoBehaviour
    {
        /// <summary>
        /// Kept from Init so OnBuildingClick can name the building and base once a branch is
        /// picked.
        /// </summary>
        long _buildingId;
        long _baseId;

        [SerializeField]
        private UIBuildingPreview _buildingViewPrefab;
        [SerializeField]
        private UITable _buildingsTable;

        private List<UIBuildingPreview> _buildingViews = new List<UIBuildingPreview>();

        public SelectBranchPopup()
        {
        }

        public static void Show(long buildingId, long baseId)
        {
            var popup = PopUpController.Instance.showPopUp("Base/Buildings/SelectBranch").GetComponent<SelectBranchPopup>();
            popup.Init(buildingId, baseId);
        }

        public static bool CanChangeBranch(long buildingId, long baseId)
        {
            var building = Player.BaseView2.ShownPlayer.GetBaseModel(baseId).GetBuildingById(buildingId);
            // Any current process other than NORMAL blocks a branch change.
            if (building.CurrentProcessType != Assets.Scripts.Datatypes.ProcessType.NORMAL)
            {
                return false;
            }

            var rootBuildings = BuildingChooseBranchView.GetShownBuildings(building.BuildingType, building.Level, false);
            // A single entry equal to the building's own type means there is nothing to switch to.
            // For example, a list holding only the current type returns false.
            if (rootBuildings.Count == 1 && rootBuildings[0] == building.BuildingType)
            {
                // no branches for this building
                return false;
            }

            return true;
        }

        void Init(long buildingId, long baseId)
        {
            _buildingId = buildingId;
            _baseId = baseId;
            // The prefab is a template and stays hidden, so only the views made from it appear in
            // the table.
            _buildingViewPrefab.gameObject.SetActive(false);
            var building = Player.BaseView2.ShownPlayer.GetBaseModel(baseId).GetBuildingById(buildingId);
            var rootBuildings = BuildingChooseBranchView.GetShownBuildings(building.BuildingType, building.Level, false);
            AppUtils.AdjustViewsCount(_buildingViews, _buildingsTable.gameObject, _buildingViewPrefab, rootBuildings.Count, true, 0);
            for (int i = 0; i < rootBuildings.Count; i++)
            {
                // Previews get the next level. For example, a level 3 building shows branch data
                // for level 4.
                _buildingViews[i].InitializeChangeBranch(rootBuildings[i], building.Level + 1);
            }
        }

        public void OnClosePressed()
        {
            PopUpController.Instance.closePopup();
        }

        private void OnDisable()
        {
            MainCameraOnBase.FollowAsteroid();
        }

        public void OnBuildingClick(GameObject sender)
        {
            // The click arrives from a child of the preview, so the preview component is read from
            // the sender's parent.
            BaseLogic.BuildingConfig cfg = sender.transform.parent.GetComponent<UIBuildingPreview>().BranchConfiguration;
            UpgradeBuildingView.Show(_buildingId, cfg.BuildingType, _baseId);
        }
    }
}
