/*
 * A row showing one parameter's current and upgraded values, with optional icons, filled from an
 * immutable Data object. Init copies the name to both name labels when the second label exists,
 * strips plus signs from both values and applies their colors. For each icon that is present, it
 * shows the icon only when a sprite name is given and switches the atlas only when an atlas name
 * is given. It then sets the icon to its native size and clamps it to 24 by 24.
 */
using UnityEngine;

namespace AstroLords.Buildings.View
{
    public class ParameterUpgradeView : MonoBehaviour
    {
        [SerializeField] private UILabel _paramName;
        /// <summary>
        /// Optional label; when null only _paramName shows the name.
        /// </summary>
        [SerializeField] private UILabel _paramNameNextLevel;
        [SerializeField] private UILabel _paramValueCurr;
        [SerializeField] private UILabel _paramValueUpgraded;
        [SerializeField] private UISprite _icoCurrLevel;
        [SerializeField] private UISprite _icoNextLevel;


        public void Init(ParameterUpgradeView.Data data)
        {
            _paramName.text = data.paramName;
            if (_paramNameNextLevel != null)
            {
                _paramNameNextLevel.text = data.paramName;
            }
            // Every plus sign is removed, so "+15%" shows as "15%".
            _paramValueCurr.text = data.paramValueCurr.Replace("+", string.Empty);
            _paramValueUpgraded.text = data.paramValueUpgraded.Replace("+", string.Empty);
            _paramValueCurr.color = data.currColor;
            _paramValueUpgraded.color = data.upgradedColor;

            if (_icoCurrLevel != null)
            {
                _icoCurrLevel.gameObject.SetActive(!string.IsNullOrEmpty(data.spriteName));
                // Without an atlas name the icon keeps the atlas it already has.
                if (!string.IsNullOrEmpty(data.atlasName))
                {
                    _icoCurrLevel.atlas = AtlasManager.GetAtlasByName(data.atlasName);
                }

                _icoCurrLevel.spriteName = data.spriteName;
                // The icon is first set to its native pixel size, and the 24 by 24 clamp is
                // applied after that.
                _icoCurrLevel.MakePixelPerfect();
                NGUIUtils.ClampSpriteScaleRelatively(_icoCurrLevel, 24, 24, false);
            }
            if (_icoNextLevel != null)
            {
                _icoNextLevel.gameObject.SetActive(!string.IsNullOrEmpty(data.spriteName));
                if (!string.IsNullOrEmpty(data.atlasName))
                {
                    _icoNextLevel.atlas = AtlasManager.GetAtlasByName(data.atlasName);
                }
                _icoNextLevel.spriteName = data.spriteName;
                _icoNextLevel.MakePixelPerfect();
                NGUIUtils.ClampSpriteScaleRelatively(_icoNextLevel, 24, 24, false);
            }
        }
		 
        /// <summary>
        /// Immutable values for one row; atlasName defaults to null, which leaves the icon's atlas
        /// unchanged.
        /// </summary>
        public class Data
        {
            public readonly string paramName;
            public readonly string paramValueCurr;
            public readonly string paramValueUpgraded;
            public readonly string spriteName;
            public readonly string atlasName;
            public readonly Color currColor;
            public readonly Color upgradedColor;

            public Data(string paramName, string paramValueCurr, string paramValueUpgraded, Color currColor, Color upgradedColor, string spriteName, string atlasName = null)
            {
                this.paramName = paramName;
                this.paramValueCurr = paramValueCurr;
                this.paramValueUpgraded = paramValueUpgraded;
                this.currColor = currColor;
                this.upgradedColor = upgradedColor;
                this.spriteName = spriteName;
                this.atlasName = atlasName;
            }
        }
    }
}
