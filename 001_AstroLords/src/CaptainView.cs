/*
 * Displays one observed lord in a Unity view: portrait, level, experience, home base, free skill
 * points, microchip consumption and the ship. Clicks on it lead to a popup, the shop, the hangar
 * scene or a captains' battle. SetObservedCaptain moves the observer registration from the old
 * lord to the new one, hands the lord to the ship sub-views and the disabled alert, and then fills
 * the labels. After that, each notification from the lord re-runs UpdateMainInfo. The context
 * setters store _type, which only InitMainInfo reads, so they take effect only when called before
 * SetObservedCaptain.
 */
using System.Collections.Generic;
using AstroLords.Base;
using AstroLords.Domain;
using AstroLords.Hangar;
using AstroLords.Observers;
using AstroLords.Player;
using UnityEngine;
using Assets.Scripts.Common;

public class CaptainView : MonoBehaviour, IObserver
{
    /// <summary>
    /// The notification payload is ignored; everything is re-read from _observedLord.
    /// </summary>
    void IObserver.UpdateData(IObservable data)
    {
        UpdateView();
    }

    /// <summary>
    /// Returns -1 when no lord is observed.
    /// </summary>
    public long ShownCaptainId
    {
        get { return _observedLord != null ? _observedLord.Id : -1; }
    }

    /// <summary>
    /// Overload for the case where the ship views get no drag-drop or shell-click handlers.
    /// </summary>
    public void SetObservedCaptain(LordInfo shownLord)
    {
        SetObservedCaptain(shownLord, null, null);
    }

    /// <summary>
    /// The order is unsubscribe from the old lord, clear the neighbours, then subscribe to the new
    /// one. Passing null still resets the ship views, but it skips InitMainInfo and UpdateView.
    /// </summary>
    public void SetObservedCaptain(LordInfo shownLord, System.Action<DragDropContainer, int> onDragItemDrop, System.Action<int> onShipShellsItemClicked)
    {
        if (_observedLord != null)
        {
            _observedLord.RemoveObserver(this);
        }

        // Neighbours belong to the previous lord, so callers that need them must call SetNeirbours
        // after this.
        _neirbours.Clear();

        _observedLord = shownLord;
        if (_observedLord != null)
        {
            _observedLord.AddObserver(this);
        }

        InitShipView(shownLord, onDragItemDrop, onShipShellsItemClicked);
        InitMainInfo(shownLord);

        // UpdateMainInfo dereferences _observedLord without checking it, so the call is guarded
        // here.
        if (_observedLord != null)
        {
            UpdateView();
        }
    }

    private void UpdateView()
    {
        UpdateMainInfo();
    }

    /// <summary>
    /// OnDisable drops the subscription, so it is restored here. The view is refreshed first
    /// because notifications were missed while it was hidden.
    /// </summary>
    void OnEnable()
    {
        if (_switchViewStyleButton != null)
        {
            // The pref holds 1 for the detailed layout and -1 otherwise, and a missing key reads
            // as -1. The checkbox starts checked for the simple layout.
            bool showDetailedView = PlayerPrefs.GetInt(ShowDetailedShipPrefName, -1) == 1;
            _switchViewStyleButton.startsChecked = !showDetailedView;
        }
        if (_observedLord != null)
        {
            UpdateView();
            _observedLord.AddObserver(this);
        }
    }

    void OnDisable()
    {
        if (_observedLord != null)
        {
            _observedLord.RemoveObserver(this);
        }
    }
    /// <summary>
    /// Passed to CaptainPopup on click. It is filled by SetNeirbours and cleared on every
    /// SetObservedCaptain.
    /// </summary>
    private List<LordInfo> _neirbours = new List<LordInfo>();

    private LordInfo _observedLord;

    /// <summary>
    /// Display context chosen by the Set methods; it stays None until one of them is called.
    /// </summary>
    private enum Type
    {
        None,
        BottomPanel,
        Profile,
        ForMission,
        InMission,
        ForBattle
    }

    private void InitMainInfo(LordInfo captain)
    {
        if (captain == null)
        {
            return;
        }

        // True only in the bottom panel for a lord of a player other than BaseView2.ShownPlayer.
        // For example, PlayerId 7 against a shown player 3 gives true.
        bool isLordImpossibleToSelect = _type == Type.BottomPanel && captain != null && captain.PlayerId != AstroLords.Player.BaseView2.ShownPlayer.Id;

        if (_disabledAlert != null)
        {
            if (_type == Type.BottomPanel)
            {
                // In the bottom panel the alert shows only for selectable lords, while the owner
                // avatar and the allied-support marker show only for foreign ones.
                _disabledAlert.gameObject.SetActive(!isLordImpossibleToSelect);
                ShowOwner(isLordImpossibleToSelect);
            }

            // The current player's own lords are passed to the alert by id, and other players'
            // lords are passed as the model.
            if (captain.PlayerId == PlayerModel.CurrPlayer.Id)
            {
                _disabledAlert.SetObservedCaptain(captain.Id);
            }
            else
            {
                _disabledAlert.ShowCaptain(captain);
            }
        }

        if (_isAlliedSupportParent != null)
        {
            _isAlliedSupportParent.SetActive(isLordImpossibleToSelect);
        }
    }

    /// <summary>
    /// Requires a non-null _observedLord. Every widget is null-checked, so prefabs may leave any of
    /// them unassigned.
    /// </summary>
    private void UpdateMainInfo()
    {
        if (_ownerView != null)
        {
            _ownerView.SetUser(_observedLord.Owner.Name, null);
        }

        if (_fullHeight != null)
        {
            _fullHeight.spriteName = AtlasManager.GetLordIconFullHeight(_observedLord.type);
        }

        if (_ico != null)
        {
            _ico.spriteName = AtlasManager.GetLordIcon(_observedLord.type);
        }

        if (_name != null)
        {
            _name.text = _observedLord.name;
        }

        if (_level != null)
        {
            _level.text = (_observedLord.level).ToString();
        }

        if (_exp != null)
        {
            _exp.sliderValue = _observedLord.LevelupProgress;
        }

        if (_expLabel != null)
        {
            _expLabel.text = _observedLord.GetExperienceLabel;
        }

        if (_expBonusParent != null)
        {
            _expBonusParent.SetActive(!_observedLord.IsAlreadyWinToday);
        }

        // If the owner player or the base cannot be found, the asteroid label and icon are hidden,
        // though the label text is still set.
        PlayerModel player = PlayerModel.GetPlayer(_observedLord.PlayerId);
        IReadonlyBaseModel baseModel = player == null ? null : player.GetBaseModel(_observedLord.position.BaseId);

        if (_asteroid != null)
        {
            _asteroid.gameObject.SetActive(baseModel != null);
            _asteroid.text = _observedLord.OwnBaseName;
        }

        if (_asteroidIco != null)
        {
            _asteroidIco.gameObject.SetActive(baseModel != null);
            if (baseModel != null)
                _asteroidIco.spriteName = AtlasManager.GetBaseIconPicName(baseModel.Type);
        }

        UpdateMicrochipsConsumption();

        var freeSkillpoints = _observedLord.freeSkillPoints;
        if (_freeSkillpointsParent != null)
        {
            _freeSkillpointsParent.SetActive(freeSkillpoints > 0);
        }
        if (_freeSkillpoints != null)
        {
            _freeSkillpoints.text = freeSkillpoints.ToString();
        }
        if (_positionParent != null)
        {
            // The row shows only after EnablePositionView and only while the lord is located at a
            // base. If that base is not found on Owner, the label keeps its previous text.
            if (!_positionShown || _observedLord.position.Type != BaseLordLocation.LordsPositionType.BASE)
            {
                _positionParent.SetActive(false);
            }
            else
            {
                _positionParent.SetActive(true);
                var position = _observedLord.Owner.GetBaseModel(_observedLord.position.BaseId);
                if (position != null)
                {
                    _positionLabel.text = position.Name;
                }
            }
        }
    }

    /// <summary>
    /// The flag is never cleared and only takes effect on the next UpdateMainInfo.
    /// </summary>
    public void EnablePositionView()
    {
        _positionShown = true;
    }

    /// <summary>
    /// Runs every frame from Update, so the remaining-time text keeps counting down. The rate label
    /// turns red, and the no-microchip marker shows, while IsHungry is true.
    /// </summary>
    private void UpdateMicrochipsConsumption()
    {
        if (_observedLord == null)
        {
            return;
        }

        if (_consumptionPerHour != null)
        {
            _consumptionPerHour.text = string.Format("{0} {1} ({2})", _observedLord.ConsumptionPerHour, AstroLordsLocalization.getValue("HANGAR_IN_HOUR"), _observedLord.ConsumptionRemainingTime.ToDayHourMinutesSecondsString(3));
        }

        if (_noMicrochipParent != null)
        {
            _noMicrochipParent.SetActive(_observedLord.IsHungry);
        }

        if (_consumptionPerHour != null)
        {
            _consumptionPerHour.color = _observedLord.IsHungry ? Color.red : Color.white;
        }
    }

    /// <summary>
    /// The stored layout is applied first. All three ship views receive the lord and callbacks,
    /// inactive ones included, so flipping the layout later needs no re-init.
    /// </summary>
    private void InitShipView(LordInfo lord, System.Action<DragDropContainer, int> onDragItemDrop, System.Action<int> onShipShellsItemClicked)
    {
        UpdateShipSimpleDetailedSwitch();
        if (_shipViewDetailed != null)
        {
            _shipViewDetailed.SetObservedCaptain(lord, onDragItemDrop, onShipShellsItemClicked);
        }

        if (_shipViewSimple != null)
        {
            _shipViewSimple.SetObservedCaptain(lord, onDragItemDrop, onShipShellsItemClicked);
        }

        if (_shipView != null)
        {
            _shipView.SetObservedCaptain(lord, onDragItemDrop, onShipShellsItemClicked);
        }
    }

    /// <summary>
    /// Flips the shared pref between 1 and -1. Other CaptainView instances apply it only when their
    /// InitShipView runs.
    /// </summary>
    public void OnSwitchShipViewStylePressed()
    {
        bool showDetailedView = PlayerPrefs.GetInt(ShowDetailedShipPrefName, -1) == 1;
        showDetailedView = !showDetailedView;
        PlayerPrefs.SetInt(ShowDetailedShipPrefName, showDetailedView ? 1 : -1);
        UpdateShipSimpleDetailedSwitch();
    }

    /// <summary>
    /// _shipView is left untouched, so it stays visible whatever the pref says.
    /// </summary>
    private void UpdateShipSimpleDetailedSwitch()
    {
        bool showDetailedView = PlayerPrefs.GetInt(ShowDetailedShipPrefName, -1) == 1;

        if (_shipViewDetailed != null)
        {
            _shipViewDetailed.gameObject.SetActive(showDetailedView);
        }

        if (_shipViewSimple != null)
        {
            _shipViewSimple.gameObject.SetActive(!showDetailedView);
        }
    }

    void Update()
    {
        UpdateMicrochipsConsumption();
    }

    /// <summary>
    /// The popup is closed before the hangar scene starts loading.
    /// </summary>
    public void OnGoToHangarClick()
    {
        PopUpController.Instance.closePopup();
        BaseNavigationPanel.OnLoadSceneClicked("hangar", null);
    }

    public void OnShopClick()
    {
        AstroLords.Shop.ShopView2.Show();
    }

    public void OnClosePressed()
    {
        PopUpController.Instance.closePopup();
    }

    public void OnCaptainClick()
    {
        OnCaptainPressed(_observedLord, _neirbours);
    }

    /// <summary>
    /// A null lord is ignored. A lord that can enter a fight asks for confirmation to start a
    /// battle, and otherwise CaptainPopup opens with the neighbour list, which may be null.
    /// </summary>
    public static void OnCaptainPressed(LordInfo cap, List<LordInfo> neirbours = null)
    {
        if (cap == null)
        {
            return;
        }

        if (cap.CanEnterFight)
        {
            ConfirmationPopup.Show(success => OnEnterGeneralsBattleConfirmed(success, cap), AstroLordsLocalization.getValue("GAME_ENTER_GENERALS_FIGHT"));
        }
        else
        {
            CaptainPopup.ShowPopup(cap, neirbours);
        }
    }

    /// <summary>
    /// Cancelling does nothing. If the fight scene cannot be loaded yet, an alert is shown instead
    /// of entering the battle.
    /// </summary>
    private static void OnEnterGeneralsBattleConfirmed(bool confirmed, LordInfo cap)
    {
        if (!confirmed)
        {
            return;
        }

        if (!DLC.IsSceneLoadingAvailable("fight"))
        {
            PopUpController.Instance.showAlertWithMessageKey("GAME_SCENE_IS_STILL_LOADING", new object[0]);
            return;
        }

        ArenaController.EnterCaptainsBattle(cap.Id);
    }

    public void HideOwner()
    {
        ShowOwner(false);
    }

    public void ShowOwner(bool show)
    {
        if (_ownerView != null)
        {
            _ownerView.gameObject.SetActive(show);
        }
    }

    /// <summary>
    /// Hides the owner avatar immediately, besides switching the alert to profile mode.
    /// </summary>
    public void SetIsInProfile()
    {
        _type = Type.Profile;
        if (_disabledAlert != null)
        {
            _disabledAlert.SetIsInProfile();
        }
        HideOwner();
    }

    public void SetForMission()
    {
        _type = Type.ForMission;
        if (_disabledAlert != null)
        {
            _disabledAlert.SetForMission();
        }
    }

    /// <summary>
    /// Only hides the alert, since InitMainInfo re-enables it for the bottom panel alone.
    /// </summary>
    public void SetInMission()
    {
        _type = Type.InMission;
        if (_disabledAlert != null)
        {
            _disabledAlert.gameObject.SetActive(false);
        }
    }

    public void SetForBattleType(BattleType battleType, string joinedBattlePreset)
    {
        _type = Type.ForBattle;
        if (_disabledAlert != null)
        {
            _disabledAlert.SetForBattleType(battleType, joinedBattlePreset);
        }
    }

    /// <summary>
    /// Resets the alert to no battle type with an empty preset.
    /// </summary>
    public void SetForBottomPanel()
    {
        _type = Type.BottomPanel;
        if (_disabledAlert != null)
        {
            _disabledAlert.SetForBattleType(BattleType.None, string.Empty);
        }
    }

    public void OnClick()
    {
        OnCaptainPressed(_observedLord, _neirbours);
    }

    /// <summary>
    /// Copies the elements, so later changes to the caller's list do not reach the view.
    /// </summary>
    public void SetNeirbours(List<LordInfo> caps)
    {
        _neirbours.Clear();
        foreach (LordInfo cap in caps)
        {
            _neirbours.Add(cap);
        }
    }

    /// <summary>
    /// All serialized widgets are optional; every use is null-checked.
    /// </summary>
    [SerializeField] private AvatarView _ownerView;

    private const string ShowDetailedShipPrefName = "ShowDetailedShip";
    [SerializeField] private UISprite _fullHeight;
    [SerializeField] private UISprite _ico;
    [SerializeField] private UILabel _name;
    [SerializeField] private UILabel _level;
    [SerializeField] UISlider _exp;
    [SerializeField] private UILabel _expLabel;
    [SerializeField] private GameObject _expBonusParent;
    [SerializeField] private UISprite _asteroidIco;
    [SerializeField] private UILabel _asteroid;
    [SerializeField] private UILabel _consumptionPerHour;
    [SerializeField] private GameObject _noMicrochipParent;
    [SerializeField] private CaptainDisabledAlert _disabledAlert;
    [SerializeField] private GameObject _isAlliedSupportParent;
    [SerializeField] private GameObject _freeSkillpointsParent;
    [SerializeField] private UILabel _freeSkillpoints;
    [SerializeField] private GameObject _positionParent;
    [SerializeField] private UILabel _positionLabel;
    /// <summary>
    /// Set only by EnablePositionView.
    /// </summary>
    private bool _positionShown;
    [SerializeField] private ShipViewNotBattle _shipViewDetailed;
    [SerializeField] private ShipViewNotBattle _shipViewSimple;
    /// <summary>
    /// Shown regardless of the detailed/simple pref.
    /// </summary>
    [SerializeField] private ShipViewNotBattle _shipView;
    [SerializeField] private UICheckbox _switchViewStyleButton;
    private Type _type;
}
