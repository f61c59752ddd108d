/*
 * Fills upgrade window icons and level labels for one building. The data comes from that
 * building's default UI models in the bases config, keyed by the type of the base currently shown.
 * ShowBuildingIconsFor is the only entry point, and each sprite or label is filled only if it is
 * assigned in the inspector; unassigned ones are skipped. Icons get the building picture for a
 * sector's start level, while labels get the localized LEVEL text followed by that sector's
 * upgrade range. BaseView2.ShownBase must be set before the call, since its Type is read for every
 * assigned element.
 */
using UnityEngine;

/// <summary>
/// Component for showing building icons for levels on the UiBuildingUpgradeWindow
/// </summary>
[System.Obsolete]
public class UIUpgradeWindowBar : MonoBehaviour
{
    #region UNITY_INSPECTOR_FIELDS

    /// <summary>
    /// Sector 1 icon; each other icon field below reads either sector 2 or sector 3.
    /// </summary>
    [SerializeField]
    private UISprite _iconLevels15;

    /// <summary>
    /// Each Levels69 icon in all three branches reads sector 2, so all three show the same sprite
    /// for a given building.
    /// </summary>
    [SerializeField]
    private UISprite _iconLevels69Branch1;

    /// <summary>
    /// Each Level10 icon in all three branches reads sector 3.
    /// </summary>
    [SerializeField]
    private UISprite _iconLevel10Branch1;

    [SerializeField]
    private UISprite _iconLevels69Branch2;

    [SerializeField]
    private UISprite _iconLevel10Branch2;

    [SerializeField]
    private UISprite _iconLevels69Branch3;

    [SerializeField]
    private UISprite _iconLevel10Branch3;

    /// <summary>
    /// Only label for sector 1; each Branch2 label reads sector 2 and each Branch3 label reads
    /// sector 3.
    /// </summary>
    [SerializeField]
    private UILabel _labelSector1;

    [SerializeField]
    private UILabel _labelBranch2Sector1;

    [SerializeField]
    private UILabel _labelBranch2Sector2;

    [SerializeField]
    private UILabel _labelBranch2Sector3;

    [SerializeField]
    private UILabel _labelBranch3Sector1;

    [SerializeField]
    private UILabel _labelBranch3Sector2;

    [SerializeField]
    private UILabel _labelBranch3Sector3;

    #endregion

    /// <summary>
    /// shows building icons per upgrade sector
    /// </summary>
    /// <param name="building"> Building for which upgrade Window are we showing </param>
    public void ShowBuildingIconsFor(Assets.Scripts.Base.Building building)
    {
        if (_iconLevels15 != null)
        {
            // The sector and the shown base's type choose a start level, and
            // GetBuildingPictureName turns building type plus that level into a sprite name.
            _iconLevels15.spriteName = AtlasManager.GetBuildingPictureName(building.BuildingType,
                              Assets.Scripts.Clean.Configuration.BasesConfig.Instance
                              .GetBuildingConfig(building.BuildingType).DefaultBuildingUIModels
                              .GetStartLevelForSector(1, AstroLords.Player.BaseView2.ShownBase.Type));
            // MakePixelPerfect resizes the sprite to its native size, and the scale is cut to 80%
            // only after that. Reversed, the 80% would be overwritten; in this order, repeated
            // calls never compound the shrink.
            _iconLevels15.MakePixelPerfect();
            _iconLevels15.transform.localScale *= 0.8f;
        }

        if (_iconLevels69Branch1 != null)
        {
            // Sector 2, the same lookup used for the other two Levels69 icons.
            _iconLevels69Branch1.spriteName = AtlasManager.GetBuildingPictureName(building.BuildingType,
                              Assets.Scripts.Clean.Configuration.BasesConfig.Instance.GetBuildingConfig
                              (building.BuildingType).DefaultBuildingUIModels.GetStartLevelForSector(2,
                              AstroLords.Player.BaseView2.ShownBase.Type));
            _iconLevels69Branch1.MakePixelPerfect();
            _iconLevels69Branch1.transform.localScale *= 0.8f;
        }

        if (_iconLevel10Branch1 != null)
        {
            // Sector 3, the same lookup used for the other two Level10 icons.
            _iconLevel10Branch1.spriteName = AtlasManager.GetBuildingPictureName(building.BuildingType,
                              Assets.Scripts.Clean.Configuration.BasesConfig.Instance
                              .GetBuildingConfig(building.BuildingType).DefaultBuildingUIModels
                              .GetStartLevelForSector(3, AstroLords.Player.BaseView2.ShownBase.Type));
            _iconLevel10Branch1.MakePixelPerfect();
            _iconLevel10Branch1.transform.localScale *= 0.8f;
        }

        if (_iconLevels69Branch2 != null)
        {
            // Repeats the sector 2 lookup, so this icon matches the branch 1 sector 2 icon.
            _iconLevels69Branch2.spriteName = AtlasManager.GetBuildingPictureName(building.BuildingType,
                              Assets.Scripts.Clean.Configuration.BasesConfig.Instance
                              .GetBuildingConfig(building.BuildingType).DefaultBuildingUIModels
                              .GetStartLevelForSector(2, AstroLords.Player.BaseView2.ShownBase.Type));
            _iconLevels69Branch2.MakePixelPerfect();
            _iconLevels69Branch2.transform.localScale *= 0.8f;
        }

        if (_iconLevel10Branch2 != null)
        {
            // Repeats the sector 3 lookup from the branch 1 Level10 icon.
            _iconLevel10Branch2.spriteName = AtlasManager.GetBuildingPictureName(building.BuildingType,
                              Assets.Scripts.Clean.Configuration.BasesConfig.Instance
                              .GetBuildingConfig(building.BuildingType).DefaultBuildingUIModels
                              .GetStartLevelForSector(3, AstroLords.Player.BaseView2.ShownBase.Type));
            _iconLevel10Branch2.MakePixelPerfect();
            _iconLevel10Branch2.transform.localScale *= 0.8f;
        }

        if (_iconLevels69Branch3 != null)
        {
            // Third sector 2 icon; the sprite name is the same as the two above.
            _iconLevels69Branch3.spriteName = AtlasManager.GetBuildingPictureName(building.BuildingType,
                              Assets.Scripts.Clean.Configuration.BasesConfig.Instance
                              .GetBuildingConfig(building.BuildingType).DefaultBuildingUIModels
                              .GetStartLevelForSector(2, AstroLords.Player.BaseView2.ShownBase.Type));
            _iconLevels69Branch3.MakePixelPerfect();
            _iconLevels69Branch3.transform.localScale *= 0.8f;
        }

        if (_iconLevel10Branch3 != null)
        {
            // Third sector 3 icon; config and base type are looked up again for every element,
            // with no shared result.
            _iconLevel10Branch3.spriteName = AtlasManager.GetBuildingPictureName(building.BuildingType,
                              Assets.Scripts.Clean.Configuration.BasesConfig.Instance
                              .GetBuildingConfig(building.BuildingType).DefaultBuildingUIModels
                              .GetStartLevelForSector(3, AstroLords.Player.BaseView2.ShownBase.Type));
            _iconLevel10Branch3.MakePixelPerfect();
            _iconLevel10Branch3.transform.localScale *= 0.8f;
        }

        if (_labelSector1 != null)
        {
            // The localized LEVEL text is joined directly to the range's string form with no
            // separator added here.
            _labelSector1.text = AstroLordsLocalization.getValue("LEVEL") + Assets.Scripts.Clean.Configuration.BasesConfig
                              .Instance.GetBuildingConfig(building.BuildingType).DefaultBuildingUIModels
                              .GetRangeForUpgradeAtSector(1, AstroLords.Player.BaseView2.ShownBase.Type);
        }

        if (_labelBranch2Sector1 != null)
        {
            // All three Branch2 labels ask for the sector 2 range, so they show identical text.
            _labelBranch2Sector1.text = AstroLordsLocalization.getValue("LEVEL") + Assets.Scripts.Clean.Configuration
                              .BasesConfig.Instance.GetBuildingConfig(building.BuildingType).DefaultBuildingUIModels
                              .GetRangeForUpgradeAtSector(2, AstroLords.Player.BaseView2.ShownBase.Type);
        }

        if (_labelBranch2Sector2 != null)
        {
            // Same sector 2 range as the label above.
            _labelBranch2Sector2.text = AstroLordsLocalization.getValue("LEVEL") + Assets.Scripts.Clean.Configuration
                              .BasesConfig.Instance.GetBuildingConfig(building.BuildingType).DefaultBuildingUIModels
                              .GetRangeForUpgradeAtSector(2, AstroLords.Player.BaseView2.ShownBase.Type);
        }

        if (_labelBranch2Sector3 != null)
        {
            // Same sector 2 range once more.
            _labelBranch2Sector3.text = AstroLordsLocalization.getValue("LEVEL") + Assets.Scripts.Clean.Configuration
                              .BasesConfig.Instance.GetBuildingConfig(building.BuildingType).DefaultBuildingUIModels
                              .GetRangeForUpgradeAtSector(2, AstroLords.Player.BaseView2.ShownBase.Type);
        }

        if (_labelBranch3Sector1 != null)
        {
            // All three Branch3 labels ask for the sector 3 range, so they show identical text.
            _labelBranch3Sector1.text = AstroLordsLocalization.getValue("LEVEL") + Assets.Scripts.Clean.Configuration
                              .BasesConfig.Instance.GetBuildingConfig(building.BuildingType).DefaultBuildingUIModels
                              .GetRangeForUpgradeAtSector(3, AstroLords.Player.BaseView2.ShownBase.Type);
        }

        if (_labelBranch3Sector2 != null)
        {
            // Same sector 3 range as the label above.
            _labelBranch3Sector2.text = AstroLordsLocalization.getValue("LEVEL") + Assets.Scripts.Clean.Configuration
                              .BasesConfig.Instance.GetBuildingConfig(building.BuildingType).DefaultBuildingUIModels
                              .GetRangeForUpgradeAtSector(3, AstroLords.Player.BaseView2.ShownBase.Type);
        }

        if (_labelBranch3Sector3 != null)
        {
            // Last label, again the sector 3 range; nothing else is set after it.
            _labelBranch3Sector3.text = AstroLordsLocalization.getValue("LEVEL") + Assets.Scripts.Clean.Configuration
                              .BasesConfig.Instance.GetBuildingConfig(building.BuildingType).DefaultBuildingUIModels
                              .GetRangeForUpgradeAtSector(3, AstroLords.Player.BaseView2.ShownBase.Type);
        }
    }
}
