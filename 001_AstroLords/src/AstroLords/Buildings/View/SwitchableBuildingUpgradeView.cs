/*
 * Shows a switchable building's current level, the next level (one higher) and, through the buffs
 * upgrade view, that building's buff changes for the chosen branch.
 */
using AstroLords.Base.Buildings;
using UnityEngine;

namespace AstroLords.Buildings.View
{
    public class SwitchableBuildingUpgradeView : MonoBehaviour
    {
        [SerializeField]
        private BuildingBuffsUpgradeView _buffsUpgrade;

        [SerializeField]
        private UILabel _currLevel; 

        [SerializeField]
        private UILabel _nextLevel;

        public void Init(IReadonlySwitchableBuildingModel building, EntityType selectedBranch)
        {
            _currLevel.text = building.Level.ToString();
            // The next level is just the current level plus one, so level 3 shows 4; no max-level
            // check is made here.
            _nextLevel.text = (building.Level + 1).ToString();
            _buffsUpgrade.Init(building, selectedBranch);
        }
    }
}
