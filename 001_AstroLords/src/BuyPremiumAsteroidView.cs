/*
 * Shows a paged strip of premium asteroid variants for the currently shown base's type and lets
 * the player preview one in 3D with its main building. The variants are the keys of the asteroid
 * upgrade price table for that type. A static shift chooses which consecutive keys fill the fixed
 * slots, and the prev and next buttons move it by one. Preview mode swaps the slot table for one
 * large rendered model, and CancelPreview or disabling the popup swaps them back.
 */
using System.Collections.Generic;
using AstroLords.Player;
using UnityEngine;
using BasesConfig = Assets.Scripts.Clean.Configuration.BasesConfig;

public class BuyPremiumAsteroidView : PopupNoParameters {
    [SerializeField]
    private List<PremiumAsteroidView> _asteroidSelections;
    [SerializeField]
    private UIButton _prevButton;
    [SerializeField]
    private UIButton _nextButton;
    [SerializeField]
    private GameObject _cancelPreviewButton;
    [SerializeField]
    private GameObject _asteroidsPreviewTable;
    [SerializeField]
    private RenderedObjectTexture _bigAsteroidPreview;

    /// <summary>
    /// Index of the variant in the first slot; it is static, so all instances share it and it
    /// survives reopening the popup.
    /// </summary>
    private static int _shiftValue = 0;

    public static BuyPremiumAsteroidView Instance { get; private set; }

    /// <summary>
    /// Records this popup as Instance and redraws the slots.
    /// </summary>
    public override void DataChanged(string key, object data) {
        transform.localScale = Vector3.one;
        Instance        = this;
        UpdateAsteroids();
    }
    
    public void PrevButtonPressed() {
        _shiftValue--;
        if (_shiftValue < 0) {
            _shiftValue = 0;            
        }
        UpdateAsteroids();
    }


    /// <summary>
    /// Advances only while the window's end stays within the variant count; for example, with 3
    /// slots and 5 variants the shift goes 0, 1, 2 and stops, leaving variants 2 to 4 visible.
    /// </summary>
    public void NextButtonPressed() {        
        if (_shiftValue + _asteroidSelections.Count + 1 <= GetPremiumAsteroidVariantsCount(BaseView2.ShownBase.Type)) {
            _shiftValue++;            
        }
        UpdateAsteroids();
    }


    public void Close() {
        PopUpController.Instance.closePopup();
    }

    private void UpdateAsteroids() {
        UpdatePrevNextButtons();
        for (int i = _shiftValue; i < _shiftValue + _asteroidSelections.Count; i++) {            
            _asteroidSelections[i - _shiftValue].ShowAsteroid(GetShownAsteroidType(i));
        }
    }

    private void UpdatePrevNextButtons() {
        _prevButton.isEnabled = _shiftValue > 0;
        _nextButton.isEnabled = _shiftValue + _asteroidSelections.Count + 1 <= GetPremiumAsteroidVariantsCount(BaseView2.ShownBase.Type);
    }


    /// <summary>
    /// Returns -1 when the shown base type has no upgrade prices, which disables next and makes
    /// every slot NONE.
    /// </summary>
    public static int GetPremiumAsteroidVariantsCount(BasesConfig.BaseType currAsteroid) {
        if (BasesConfig.Instance.AsteroidUpgradePrices.ContainsKey(BaseView2.ShownBase.Type)) {
            return BasesConfig.Instance.AsteroidUpgradePrices[BaseView2.ShownBase.Type].Keys.Count;
        }
        return -1;
    }

    /// <summary>
    /// Returns the key at position shift in the table's key enumeration, or NONE when out of range,
    /// so slots past the end show nothing.
    /// </summary>
    private BasesConfig.BaseType GetShownAsteroidType(int shift) {
        if (shift < 0 || shift >= GetPremiumAsteroidVariantsCount(BaseView2.ShownBase.Type)) {
            return BasesConfig.BaseType.NONE;
        }
        int i = 0;
        foreach (var type in BasesConfig.Instance.AsteroidUpgradePrices[BaseView2.ShownBase.Type].Keys) {
            if (shift == i) {
                return type;
            }
            i++;
        }
        return BasesConfig.BaseType.NONE;
    }

    /// <summary>
    /// Leaves preview mode so the popup reopens on the slot table.
    /// </summary>
    public override void OnDisable() {
        base.OnDisable();
        CancelPreview();
    }

    private void InitPreview() {        
        CancelPreview();
    }

    public void OnPreviewAsteroid1Pressed() {
        var type = GetShownAsteroidType(_shiftValue);
        PreviewAsteroid(type);
    }

    /// <summary>
    /// Each preview button maps to a fixed slot offset from _shiftValue.
    /// </summary>
    public void OnPreviewAsteroid2Pressed() {
        var type = GetShownAsteroidType(_shiftValue + 1);
        PreviewAsteroid(type);
    }

    public void OnPreviewAsteroid3Pressed() {
        var type = GetShownAsteroidType(_shiftValue + 2);
        PreviewAsteroid(type);
    }

    private void PreviewAsteroid(BasesConfig.BaseType type) {
        if (type == BasesConfig.BaseType.NONE || !PremiumAsteroidView.CanShow3DAsteroids) {
            return;
        }
        
        _cancelPreviewButton.SetActive(true);
        _asteroidsPreviewTable.SetActive(false);
        _bigAsteroidPreview.gameObject.SetActive(true);

        _bigAsteroidPreview.Show(Assets.Scripts.Base.CommonResourceContainer.GetAsteroidPrefab(type, false).transform,
            Assets.Scripts.Base.BaseResourceContainer.GetBuildingModelPrefab(EntityType.MainBuilding, 0, 0, false, type).transform);
    }

    /// <summary>
    /// Opens the popup straight into preview mode with the cancel button hidden, so this preview
    /// offers no way back to the slot table.
    /// </summary>
    public static void ShowPreviewAsteroidPopup(BasesConfig.BaseType type) {
        if (type == BasesConfig.BaseType.NONE || !PremiumAsteroidView.CanShow3DAsteroids) {
            return;
        }

        var popup = PopUpController.Instance.showPopUp("Base/PremiumAsteroidsPopUp").GetComponent<BuyPremiumAsteroidView>();
        popup.PreviewAsteroid(type);
        popup._cancelPreviewButton.SetActive(false);
    }

    public void CancelPreviewPressed() {
        CancelPreview();
    }

    public void CancelPreview() {
        _cancelPreviewButton.SetActive(false);
        _asteroidsPreviewTable.SetActive(true);
        _bigAsteroidPreview.gameObject.SetActive(false);
        _bigAsteroidPreview.Hide();
    }

    public static void Show() {
        PopUpController.Instance.showPopUp("Base/PremiumAsteroidsPopUp");
    }
}
