/*
 * Keeps the espionage tab in step with the selected asteroid. Each selection change, and each
 * enable, pushes the selected base and the bases holding the player's spies into the OortModel
 * singleton, and shows the auto-espionage block only for an own base. Update refreshes the spy and
 * storage labels at most once per second of server time, and only while an asteroid owned by the
 * current player is selected.
 */
using AstroLords;
using AstroLords.Base;
using AstroLords.Domain.Diplomacy;
using AstroLords.OortCloud;
using AstroLords.Player;
using AstroLords.Services;
using Assets.Scripts.AstroLords.Config;
using UnityEngine;

public class OortBottomPanelEspionageTabView : MonoBehaviour {
  private const long UpdateInterval = 1000; // ms
  [SerializeField]
  private UILabel _freeSpies, _occupiedSpies, _totalSpies, _freePlace;
  [SerializeField]
  private GameObject _autoespionageParent, _ownbaseSelectedParent;

  private long _prevUpdateTime;

  private void Update() {
    if (AppGlobalVariables.ServerTick < _prevUpdateTime + UpdateInterval) {
      return;
    }
    bool isAeBase = OortView2.Instance.SelectedAsteroid != null &&
                    OortView2.Instance.SelectedAsteroid.AsteroidModel != null &&
                    OortView2.Instance.SelectedAsteroid.AsteroidModel.OwnerName == PlayerModel.CurrPlayerName;
    _ownbaseSelectedParent.SetActive(isAeBase);
    // Returns before stamping _prevUpdateTime, so while no own asteroid is selected the check
    // repeats every frame and the labels refresh as soon as one is chosen.
    if (!isAeBase) return;
    _prevUpdateTime = AppGlobalVariables.ServerTick;
    // These counts come from BaseView2's shown base, not from the selected asteroid.
    long mySpiesCounter = BaseView2.ShownBase.EntitiesCountOnBase(EntityType.Spy);
    long spiesInOtherBases = Mathf.Max(0, DiplomacyService.instance.getMyTotalSpiesFromBase(BaseView2.ShownBaseId));
    _occupiedSpies.text = spiesInOtherBases.ToString();
    _freeSpies.text = mySpiesCounter.ToString();
    // The total is spies on the base plus spies placed elsewhere; for example, 4 at home and 3 out
    // shows 7.
    _totalSpies.text = (mySpiesCounter + spiesInOtherBases).ToString();
    // Free people storage, clamped at 0: a capacity of 50 holding 53 people shows 0.
    _freePlace.text = Mathf.Max(0, BaseView2.ShownBase.GetStorageCapacity(EntityCategory.People) - BaseView2.ShownBase.EntitiesCountByCategoryOnBase(EntityCategory.People)).ToString();
  }

  private void OnEnable() {
    OortView2.OnSelectedObjectChanged += OnSelectedObjChanged;
    // Called once on enable so the state matches a selection made while the tab was disabled.
    OnSelectedObjChanged();
  }

  private void OnDisable() {
    OortView2.OnSelectedObjectChanged -= OnSelectedObjChanged;
  }

  private void OnSelectedObjChanged() {
    OortAsteroidModel oortModel = OortView2.Instance.SelectedObject.AsteroidModel;
    DiplomacyBaseInfo selectedBase = null;
    if (oortModel != null) {
      selectedBase = OortView2.Instance.SelectedObject.AsteroidModel.BaseModel;
    }
    // Null when the selected object has no asteroid model, which also hides the auto-espionage
    // block.
    global::OortModel.Instance.currentBase = selectedBase;
    global::OortModel.Instance.allBasesWithMySpies = AstroLords.UI.Oort.OortController.Instance.getAllBasesWithMySpiesFromBase(selectedBase);
    _autoespionageParent.SetActive(selectedBase != null && selectedBase.IsOwn);
  }
}
