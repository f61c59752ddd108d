/*
 * Shows or hides a selection highlight object on a building branch button.
 */
using UnityEngine;

namespace AstroLords.Buildings.View
{
    public class BuildingBranchButton : MonoBehaviour{
        [UnityEngine.SerializeField]
        private GameObject _selection;

        public void Init(EntityType buildingType, EntityType branchType, bool selected) {
            if (_selection != null) {
                _selection.SetActive(buildingType == branchType);
            }
            SetSelected(selected);
        }

        /// <summary>
        /// If _selection is not assigned, the call does nothing.
        /// </summary>
        public void SetSelected(bool selected) {
            if (_selection != null) {
                _selection.SetActive(selected);
            }
        }
    }
}
