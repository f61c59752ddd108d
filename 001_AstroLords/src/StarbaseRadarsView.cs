/*
 * Lists a starbase's radars as pooled item views in a grid, and redraws when the starbase notifies
 * its observers. The SelectedStarbase setter moves the observer registration from the old starbase
 * to the new one. OnDisable sets it to null, so SetStarbase must be called again after the view is
 * re-enabled before it receives updates.
 */
using AstroLords.Base.Buildings;
using AstroLords.Base.Buildings.Starbase;
using AstroLords.Observers;
using AstroLords.Player;
using Assets.Scripts.Datatypes;
using System.Collections.Generic;
using Assets.Scripts.AstroLords.Config;
using UnityEngine;

public class StarbaseRadarsView : MonoBehaviour, IObserver {

  [SerializeField] private StarBaseRadarItemUI _radarPrefab;
  [SerializeField] private UIGrid _radarGrid;

  [SerializeField] private UISprite _ico;

  private IReadonlyStarbaseModel _starbase;
  private List<StarBaseRadarItemUI> _shownRadars = new List<StarBaseRadarItemUI>();

  private IReadonlyStarbaseModel SelectedStarbase {
    get {
      return _starbase;
    }

    set {
      // Assigning the same starbase again does nothing, so it is never registered twice.
      if (value == _starbase) return;

      if (_starbase != null) {
        _starbase.RemoveObserver(this);
      }

      _starbase = value;

      if (_starbase != null) {
        _starbase.AddObserver(this);
      }
    }
  }

  public void SetStarbase(IReadonlyStarbaseModel starbase) {
    SelectedStarbase = starbase;
    UpdateView();
  }

  private void OnEnable() {
    // The prefab is a template and stays hidden.
    _radarPrefab.gameObject.SetActive(false);
  }

  private void OnDisable() {
    SelectedStarbase = null;
  }

  public void UpdateData(IObservable data) {
    UpdateView();
  }

  private void UpdateView() {
    // The pool is sized to RadarsCount, and the loop fills it by enumerating Radars, so both must
    // give the same count.
    AppUtils.AdjustViewsCount(_shownRadars, _radarGrid.gameObject, _radarPrefab, SelectedStarbase.RadarsCount);
    
    int i = 0;
    foreach (var radar in SelectedStarbase.Radars) {
      _shownRadars[i].Init(radar, SelectedStarbase.BaseId);
      i++;
    }
    _radarGrid.RepositionAfterSmallDelay();

    if (_ico != null) {
      bool isCurrent;
      // Uses the same icon and deuterium tint rule as StarbaseMainInfo.
      _ico.spriteName = AtlasManager.GetBuildingPictureName(_starbase.BuildingType, _starbase.Level, out isCurrent);
      _ico.color = isCurrent ? AppGlobalConstants.DeuteriumColor : Color.white;
    }
  }
}
