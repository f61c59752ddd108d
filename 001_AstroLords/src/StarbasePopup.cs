/*
 * The main starbase popup. When enabled, it becomes the static Instance, takes the starbase of the
 * base BaseView2 shows, opens the armory tab and subscribes to that starbase. Observer
 * notifications refresh the main info views. Update polls each frame so the upgrade button,
 * remaining time and progress slider stay current. Next and prev cycle through the current
 * player's bases with wrap-around, moving the subscription and reopening the armory tab. The cards
 * and radars tabs set up their views only when those tabs are shown.
 */
using AstroLords.Base.Buildings.Starbase;
using AstroLords.Buildings.View;
using AstroLords.Observers;
using AstroLords.Player;
using AstroLords.Shop;
using Assets.Scripts.Datatypes;
using System.Collections.Generic;
using AstroLords.Base.Buildings;
using UnityEngine;
using AstroLords.Buffs;

public class StarbasePopup : MonoBehaviour, IObserver {

  private IReadonlyStarbaseModel _starbase;
  private bool _shownEquippingAllowed;

  [SerializeField] private List<StarbaseMainInfo> _mainInfoViews;
  [SerializeField] private UITabControl _tabButtons;
  [SerializeField] private GameObject _upgradeProgressParent;
  [SerializeField] private UILabel _upgradeProgressLabel;
  [SerializeField] private UISlider _upgradeProgressSlider;
  [SerializeField] private GameObject _upgradeParent;
  [SerializeField] private CardsDraggingView _cardsDragging;
  [SerializeField] private StarbaseStatisticView _statisticsView;
  [SerializeField] private StarbaseRadarsView _radars;
  [SerializeField] private GameObject _selectStarbaseParent;
  [SerializeField] private StarbaseCannonsView _cannonsView;

  public static StarbasePopup Instance {
    get; private set;
  }

  public static void Show() {
    PopUpController.Instance.showPopUp("Hangar/StarbasePopup");
  }

  private void OnEnable() {
    Instance = this;
    // This must run before AddObserver, because it assigns _starbase.
    InitStarbaseSelection();
    SetArmoryTabActive();
    _starbase.AddObserver(this);
  }

  private void SetArmoryTabActive()
  {
    _tabButtons.SetActiveTab(0);
    InitArmoryTab();
  }

  private void OnDisable() {
    // This unsubscribes from whichever starbase is shown now, which ShiftStarbase keeps in step.
    _starbase.RemoveObserver(this);
  }
	
  private void Update() {
    // The remaining time changes continuously, so it is polled each frame.
    UpodateUpgradeProgress();
  }
 
  private void ShowMainInfo() {
    foreach (var starbaseMainInfo in _mainInfoViews) {
      starbaseMainInfo.SetStarbase(_starbase.BaseId, _starbase.PlayerId);
    }
  }

  /// <summary>
  /// Each main info view resolves the starbase again from its ids.
  /// </summary>
  private void UpdateView() {
    ShowMainInfo();
  }

  public void UpdateData(IObservable data) {
    UpdateView();
  }

  private void InitArmoryTab() {
    _cannonsView.SetStarbase(_starbase);
    ShowMainInfo();
  }

  public void OnClosePressed() {
    PopUpController.Instance.closePopup();
  }
  
  public void OnShopClick() {
    ShopView2.Show(ProductCategory.BASIC, _starbase.BaseId);
  }

  private void UpodateUpgradeProgress() {
    if (_upgradeParent != null) {
      // The upgrade button shows only when the starbase is idle, below its maximum level, and
      // under full control.
      _upgradeParent.SetActive(_starbase.CurrentProcessType == ProcessType.NORMAL &&
                               _starbase.Level < _starbase.Configuration.MaxLevel &&
                               FullControl);
    }

    // Progress is hidden for any process other than UPGRADE.
    if (_starbase.CurrentProcessType != ProcessType.UPGRADE) {
      _upgradeProgressParent.SetActive(false);
      return;
    }

    _upgradeProgressParent.SetActive(true);
    _upgradeProgressLabel.text = _starbase.CurrProcessConveyor.RemainingTime.ToDayHourMinutesSecondsString();
    _upgradeProgressSlider.sliderValue = _starbase.CurrProcessConveyor.Progress;
  }

  public void OnUpgradePressed() {
    // Pressing has no effect while an upgrade is running.
    if (_starbase.CurrentProcessType != ProcessType.UPGRADE) {
      BuildingPopup.ShowUpgradeOrChangeBranch(_starbase.Id, _starbase.BaseId);
    }
  }
  
  public void OnCardsTabShown() {
    if (_cardsDragging != null) {
      _cardsDragging.InitStarbase(_starbase.BaseId, _starbase.PlayerId);
    }
  }

  public void OnRadarsTabShown() {
    _radars.SetStarbase(_starbase);
    _statisticsView.Init(_starbase);
  }

  private bool CanSelectStarbases {
    get {
      // Switching is allowed only among the current player's own bases, and only when there is
      // more than one.
      return BaseView2.IsCurrPlayerShown && PlayerModel.CurrPlayer.BasesCount > 1;
    }
  }

  private void InitStarbaseSelection() {
    if (_selectStarbaseParent != null) {
      _selectStarbaseParent.SetActive(CanSelectStarbases);
    }
    SetStarbase(BaseView2.ShownBase.Id);
  }

  private void SetStarbase(long baseId) {
    // The base comes from BaseView2.ShownPlayer, while ShiftStarbase indexes CurrPlayer.
    // CanSelectStarbases makes sure these are the same player before any shift.
    var baseModel = BaseView2.ShownPlayer.GetBaseModel(baseId);
    _starbase = baseModel.Starbase;
      _shownEquippingAllowed = FullControl;
  }
  
  private bool FullControl {
    // True at access level FULL_CONTROLL or higher.
    get { return BaseView2.ShownPlayer.GetBaseModel(_starbase.BaseId).AccessLevel >= AstroLords.Domain.Missions.Result.ObtainedAccessLevel.FULL_CONTROLL; }
  }

  /// <summary>
  /// Next moves the index down by one, and prev moves it up by one.
  /// </summary>
  public void NextButtonClicked() {
    ShiftStarbase(-1);
  }

  public void PrevButtonClicked() {
    ShiftStarbase(1);
  }

  private void ShiftStarbase(int shift) {
    
    if (!CanSelectStarbases) {
      return;
    }
    
    var baseInd = PlayerModel.CurrPlayer.GetBaseIndById(_starbase.BaseId);
    // Adding BasesCount keeps the dividend non-negative, because C# % can return a negative
    // result. With three bases, index 0 and shift -1 give (0+3-1)%3 = 2. Index 2 and shift +1 give
    // 0.
    baseInd = (baseInd + PlayerModel.CurrPlayer.BasesCount + shift) % PlayerModel.CurrPlayer.BasesCount;
    // The old starbase is unsubscribed before SetStarbase replaces the field, and the new one is
    // subscribed afterwards.
    _starbase.RemoveObserver(this);
    SetStarbase(PlayerModel.CurrPlayer.GetBaseIdByIndex(baseInd));
    _starbase.AddObserver(this);

    // The armory tab is reopened, which re-initialises the cannons and main info for the new
    // starbase.
    SetArmoryTabActive();
  }
}
