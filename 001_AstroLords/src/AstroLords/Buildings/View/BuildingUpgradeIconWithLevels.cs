/*
 * Fills one upgrade icon: a localized level-range label, the building picture for the sector the
 * upgrade index points to, an optional glow, and a highlight for the upgrade the building has now.
 * The base type comes from the base currently shown, and the info popup uses the stored branch
 * type.
 */
using System;
using AstroLords.Base.Buildings.Model;
using Assets.Scripts.Clean.Configuration;
using Assets.Scripts.Clean.Configuration.BonusConfigs;
using UnityEngine;

namespace AstroLords.Buildings.View
{
    public class BuildingUpgradeIconWithLevels : MonoBehaviour{
        [UnityEngine.SerializeField]
        private UILabel _levels;
        [UnityEngine.SerializeField]
        private UISprite _ico;
        [UnityEngine.SerializeField]
        private GameObject _selection2;
        [UnityEngine.SerializeField]
        private GameObject _glow;
        private EntityType _buildingType;

        public void OnInfoClicked()
        {
            InfoPopups.Show(_buildingType, (Vector3.right * 50), false);
        }

        public void Init(int upgradeInd, EntityType currBuildingType, EntityType branchTypeToSwitchTo, int level) {
            var baseType = AstroLords.Player.BaseView2.ShownBase.Type;

            _buildingType = branchTypeToSwitchTo;
            // Sectors count from one, so upgrade index 0 reads sector 1 for both the level range
            // and the start level used for the picture.
            _levels.text = AstroLordsLocalization.getValue(("LEVEL")) + BasesConfig.Instance.GetBuildingConfig(branchTypeToSwitchTo).DefaultBuildingUIModels.GetRangeForUpgradeAtSector(upgradeInd + 1, baseType);
            if (_ico != null)
            {
                var iconName = AtlasManager.GetBuildingPictureName(branchTypeToSwitchTo, BasesConfig.Instance.GetBuildingConfig(branchTypeToSwitchTo).DefaultBuildingUIModels.GetStartLevelForSector(upgradeInd + 1, baseType), baseType);
                if (_glow != null) {
                    // A picture name containing "glow" turns on the separate glow object, and
                    // "_glow" is then stripped to get the plain sprite name.
                    _glow.SetActive(iconName.Contains("glow"));
                }
                iconName = iconName.Replace("_glow", string.Empty);
                _ico.spriteName = iconName;
                _ico.MakePixelPerfect();
                // MakePixelPerfect resets the sprite to its native size, so the 0.8 shrink must
                // come after it to take effect.
                _ico.transform.localScale *= 0.8f;
            }
            if (_selection2 != null)
            {
                // Highlighted only when this icon shows the building's own type, the building's
                // level is above 0, and this icon's upgrade index equals the one for its current
                // level.
                _selection2.SetActive(currBuildingType == branchTypeToSwitchTo && level > 0 && upgradeInd == BaseLogic.BuildingConfig.GetUpgradeInd(currBuildingType, level, baseType));
            }
        }

        
    }
}
