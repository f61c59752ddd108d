/*
 * Shows, for the selected asteroid's base, how many bases hold the player's spies from it and how
 * many captains it has. The view refreshes on enable and on every selection change in OortView2.
 * Both labels are hidden when nothing with a base model is selected.
 */
using System.Collections.Generic;
using AstroLords;
using AstroLords.Domain.Diplomacy;
using AstroLords.OortCloud;
using AstroLords.Player;
using AstroLords.Services;
using AstroLords.UI.Oort;
using UnityEngine;

public class OortBottomPanelView : MonoBehaviour {
  [SerializeField]
  private UILabel _espionagesFromSelectedAsteroidCount;
  [SerializeField]
  private UILabel _captainsOnSelectedAsteroidCount;

  private void OnEnable() {
    OortView2.OnSelectedObjectChanged += UpdateView;
    this.UpdateView();
  }

  private void OnDisable() {
    OortView2.OnSelectedObjectChanged -= UpdateView;
  }

  public void UpdateView() {
    if (OortView2.Instance == null) {
      return;
    }
    OortAsteroidView asteroidView = OortView2.Instance.SelectedAsteroid;
    if(asteroidView == null || asteroidView.AsteroidModel == null || asteroidView.AsteroidModel.BaseModel == null) {
      _espionagesFromSelectedAsteroidCount.gameObject.SetActive(false);
      _captainsOnSelectedAsteroidCount.gameObject.SetActive(false);
      return;
    }
    List<DiplomacyBaseInfo> bases = OortController.Instance.getAllBasesWithMySpiesFromBase(asteroidView.AsteroidModel.BaseModel);
    // A null list hides the espionage count, while an empty list shows 0.
    _espionagesFromSelectedAsteroidCount.gameObject.SetActive(bases != null);
    if (bases != null) {
      _espionagesFromSelectedAsteroidCount.text = bases.Count.ToString();
    }
    _captainsOnSelectedAsteroidCount.gameObject.SetActive(true);
    int numberOfCaps = OortView2.Instance.SelectedObject.AsteroidModel.BaseModel.GetCapsOnBase.Count;
    // Own asteroids show captains against the player's capacity, so 3 captains with a capacity of
    // 5 gives "3/5"; other asteroids show just the count.
    if (OortView2.Instance.SelectedAsteroid.IsOwnAsteroid) {
      _captainsOnSelectedAsteroidCount.text = string.Format("{0}/{1}", numberOfCaps, PlayerModel.CurrPlayer.GeneralsCapacity);
    } else {
      _captainsOnSelectedAsteroidCount.text = numberOfCaps.ToString();
    }
  }
}
