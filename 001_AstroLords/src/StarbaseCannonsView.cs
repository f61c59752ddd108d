/*
 * A Unity view bound to one starbase model at a time. SetStarbase moves the observer registration
 * from the old model to the new one and redraws. The model's notifications then come in through
 * UpdateData, and UpdateView sets the number of rows to CannonsCount and fills each row again from
 * Cannons. Disabling the view drops both the registration and the model, so SetStarbase must be
 * called again after the view is enabled.
 */
using System.Collections.Generic;
using AstroLords.Base.Buildings;
using AstroLords.Base.Buildings.Starbase;
using AstroLords.Observers;
using UnityEngine;

/// <summary>
/// Lists one row per cannon slot of the selected starbase and updates when it notifies.
/// </summary>
public class StarbaseCannonsView : MonoBehaviour, IObserver {

  [SerializeField] private StarBaseCannonItemUI _cannonPrefab;
  [SerializeField] private UIGrid _cannonGrid;

  private IReadonlyStarbaseModel _starbase;
  private List<StarBaseCannonItemUI> _shownCannons = new List<StarBaseCannonItemUI>();

  public void SetStarbase(IReadonlyStarbaseModel starbase) {
    if (_starbase != starbase) {
      if (_starbase != null) {
        _starbase.RemoveObserver(this);
      }
      _starbase = starbase;
      if (_starbase != null) {
        _starbase.AddObserver(this);
      }
    }
    UpdateView();
  }

  private void OnEnable() {
    _cannonPrefab.gameObject.SetActive(false);
  }

  private void OnDisable() {
    if (_starbase != null) {
      _starbase.RemoveObserver(this);
      _starbase = null;
    }
  }

  public void UpdateData(IObservable data) {
    UpdateView();
  }

  private void UpdateView() {
    // Rows are paired with cannons by position, so Cannons must yield no more items than
    // CannonsCount.
    AppUtils.AdjustViewsCount(_shownCannons, _cannonGrid.gameObject, _cannonPrefab, _starbase.CannonsCount);

    int i = 0;
    foreach (var cannon in _starbase.Cannons) {
      _shownCannons[i].Init(cannon, _starbase.BaseId);
      i++;
    }
    _cannonGrid.RepositionAfterSmallDelay();
  }
}
