/*
 * Fills the icon, labels and shells slider for one base's starbase, and redraws whenever that
 * starbase notifies its observers. SetStarbase resolves the starbase from a player id and base id,
 * moves the observer registration, and draws. OnEnable and OnDisable keep the registration only
 * while the view is active. Every widget is null-checked, so the same component serves layouts
 * that include only some of them. The buff buttons open BuffablePopup for health, radar radius or
 * weapon limit.
 */
using AstroLords.Base.Buildings;
using AstroLords.Base.Buildings.Starbase;
using AstroLords.Buffs;
using AstroLords.Buildings.View;
using AstroLords.Observers;
using AstroLords.Player;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.Datatypes;
using UnityEngine;

public class StarbaseMainInfo : MonoBehaviour, IObserver {

  private IReadonlyStarbaseModel _starbase; 

  [SerializeField] private StarbaseSwitchView _switch;
  [SerializeField] private UISprite _ico;
  [SerializeField] private UILabel _level;
  [SerializeField] private UILabel _cannonsCount;
  [SerializeField] private UILabel _radarRadius;
  [SerializeField] private UILabel _radarsCount;
  [SerializeField] private UILabel _radarsCountAndLimit;
  [SerializeField] private UILabel _hp;

  [SerializeField] private UILabel _shellsCountAndLimit;
  [SerializeField] private UISlider _shellsSlider;
  
  public void SetStarbase(long baseId, long playerId) {
    var baseModel = PlayerModel.GetPlayer(playerId).GetBaseModel(baseId);

    // The previous starbase is unsubscribed before the field changes, so it no longer triggers
    // redraws here.
    if (_starbase != null) {
      _starbase.RemoveObserver(this);
    }
    _starbase = baseModel.Starbase;
    if (_starbase != null) {
      _starbase.AddObserver(this);
    }
    UpdateView();
  }

  private void OnEnable() {
    // This returns early when SetStarbase has not been called yet.
    if (_starbase == null) {
      return;
    }
    UpdateView();
    _starbase.AddObserver(this);
  }

  private void OnDisable() {
    if (_starbase == null) {
      return;
    }
    _starbase.RemoveObserver(this);
  }

  private void UpdateView() {
    bool isCurrent;
    if (_ico != null) {
      _ico.spriteName = AtlasManager.GetBuildingPictureName(_starbase.BuildingType, _starbase.Level, out isCurrent);
      // GetBuildingPictureName reports through isCurrent whether the icon gets the deuterium tint.
      _ico.color = isCurrent ? AppGlobalConstants.DeuteriumColor : Color.white;
    }

    if (_level != null) {
      _level.text = _starbase.Level.ToString();
    }

    if (_cannonsCount != null) {
      _cannonsCount.text = _starbase.ExistingCannonsCount.ToString();
    }

    if (_radarRadius != null) {
      _radarRadius.text = _starbase.RadarRadius.ToString();
    }
    
    if (_radarsCount != null) {
      _radarsCount.text = _starbase.ExistingRadarsCount.ToString();
    }

    if (_radarsCountAndLimit != null) {
      // Shown as working over existing radars, for example "2/3".
      _radarsCountAndLimit.text =
          string.Format("{0}/{1}", _starbase.WorkingRadarsCount, _starbase.ExistingRadarsCount);
    }

    if (_hp != null) {
      _hp.text = _starbase.HealthLimit.ToString();
    }

    if (_shellsCountAndLimit != null) {
      _shellsCountAndLimit.text = string.Format("{0}/{1}", _starbase.ShellsCount, _starbase.WeaponLimit);
    }

    if (_shellsSlider != null) {
      // The float cast avoids integer division. Clamp01 keeps the value in 0..1 when shells exceed
      // the limit. For example, 30 shells with a limit of 40 gives 0.75.
      _shellsSlider.sliderValue = Mathf.Clamp01((float)_starbase.ShellsCount / _starbase.WeaponLimit);
    }

    if (_switch != null) {
      // The switch is re-initialised on every redraw with the base model found through the
      // starbase's own player and base ids.
      _switch.Init(PlayerModel.GetPlayer(_starbase.PlayerId).GetBaseModel(_starbase.BaseId));
    }
  }

  public void UpdateData(IObservable data) {
    UpdateView();
  }

  public void OnHPBuffsPressed() {
     // Each buff button casts the starbase's buffable value to BuffableNumber for the popup.
     BuffablePopup.Show((BuffableNumber)_starbase.HealthLimitBuffable, true);
  }

  public void OnRadiusBuffsPressed() {
     BuffablePopup.Show((BuffableNumber)_starbase.RadarRadiusBuffable, true);
  }

  public void OnShellsBuffsPressed() {
    BuffablePopup.Show((BuffableNumber)_starbase.WeaponLimitBuffable, true);
  }
}
