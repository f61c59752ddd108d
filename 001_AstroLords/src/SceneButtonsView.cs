/*
 * Drives the scene's button bar. Each public handler opens a popup or window, and the rest of the
 * code keeps the right groups of buttons visible. OnEnable shows or hides groups by the current
 * scene, resets the bottom panels to the buildings state, subscribes to changes of the shown base
 * and schedules UpdateView for the next frame; OnDisable unsubscribes. UpdateView runs on that
 * frame and on every shown-base change, and splits the base-scene buttons by whether the player
 * fully controls the base. The panel buttons switch among four panels, and pressing the button of
 * the panel already open falls back to buildings.
 */
using UnityEngine;
using System.Collections.Generic;
using AstroLords.Battle;
using AstroLords.Battle.View;
using AstroLords.Battle.View.StarBaseListsPopup;
using AstroLords.Fight.View;
using AstroLords.Generals;
using AstroLords.Generals.View;
using AstroLords.Player;
using AstroLords.Shop;
using AstroLords.Shop.View;
using AstroLords.Domain.Missions;
using AstroLords.Domain;
using AstroLords.Domain.Missions.Result;
using AstroLords.Observers;
using AstroLords.Buildings.View;
using AstroLords.Starmap;
using AstroLords.Fight.Pvp;
using AstroLords.Datatypes;
using AstroLords.InternalMail;
using AstroLords.Fight.Player;
using AstroLords.Buffs;
using AstroLords.Diplomacy.UI;
using AstroLords.Diplomacy;
using AstroLords.Oort;
using AstroLords.Domain.Diplomacy;
using AstroLords.UI.Oort;
using universeGlobal;
using AstroLords.Events;
using AstroLords.Events.Intro;
using AstroLords.Factories;
using AstroLords.Quests;
using AstroLords.UI.Rating;

/// <summary>
/// Отвечает за переходы в шопы, аукционы, на звезду, изучение науки
/// Должен отображаться либо только в базе, либо только в космосе, по выбору.
/// </summary>
public class SceneButtonsView : MonoBehaviour, IObserver
{
    /// <summary>
    /// Shown only in the base scene when the shown base is under full control. _inspectedBaseParent
    /// covers every other access level in the same scene.
    /// </summary>
    [SerializeField]
    private GameObject _ownBaseParent;
    [SerializeField]
    private GameObject _inspectedBaseParent;

    /// <summary>
    /// These scene groups are set from the current scene each time the view is enabled and are not
    /// touched again until the next enable.
    /// </summary>
    [SerializeField]
    private GameObject _oortParent;
    [SerializeField]
    private GameObject _baseParent;
    [SerializeField]
    private GameObject _baseParent2;
    [SerializeField]
    private GameObject _fightParent;
    /// <summary>
    /// Entries are used without null checks, so each must be assigned. Arena hangar groups show in
    /// both the hangar and fight scenes.
    /// </summary>
    [SerializeField]
    private List<GameObject> _hangarParents;
    [SerializeField]
    private List<GameObject> _arenaHangarParents;

    /// <summary>
    /// SetPanelActive uses all five panels without null checks, so all must be assigned whenever
    /// _basicPanel is, because OnEnable checks only that one.
    /// </summary>
    [SerializeField]
    private GameObject _basicPanel;
    [SerializeField]
    private GameObject _capsPanel;
    [SerializeField]
    private GameObject _transportationPanel;
    [SerializeField]
    private GameObject _buildingsPanel;
    [SerializeField]
    private GameObject _alertsPanel;
    [SerializeField]
    private UIButtonTween _basicPanelTweener;
    [SerializeField]
    private UIButtonTween _transportationPanelTweener;
    [SerializeField]
    private GameObject _arrowOpened;
    [SerializeField]
    private GameObject _arrowClosed;

    /// <summary>
    /// Buildings is the resting state that every toggle returns to.
    /// </summary>
    private enum Panels
    {
        basic = 0,
        caps = 1,
        buildings = 2,
        transportation = 3
    }

    private Panels _activePanel;
    /// <summary>
    /// Магазин
    /// </summary>
    public void OnShopPressed()
    {
        ShopView2.Show();
    }

    /// <summary>
    /// Аукцион
    /// </summary>
    public void OnAuctionPressed()
    {
        AuctionView.Show();
    }

    /// <summary>
    /// Исследования
    /// </summary>
    public void OnSciencePressed()
    {
        ScienceViewPopup.Show();
    }

    /// <summary>
    /// Дипломатия
    /// </summary>
    public void OnDiplomacyPressed()
    {
        DiplomacyPopup.Show();
    }

    public void OnMailPressed()
    {
        MailPopupView.Show();
    }

    public void OnRatingPressed()
    {
        RatingView.Show(null);
    }
    /// <summary>
    /// Чекаем миссии после нажатия кнопки
    /// </summary>
    public void OnMissionsPressed()
    {
        MissionsPopup.Show();
    }

    /// <summary>
    /// Рынок
    /// </summary>
    public void OnMarketButtonPressed()
    {
        BuildingPopup.OpenMarket();
    }

    /// <summary>
    /// Транспорт
    /// </summary>
    public void OnTransportButtonPressed()
    {
        OortUiController.OpenTransportationPopupIfPossible();
    }

    /// <summary>
    /// Транспорт для капитанов
    /// </summary>
    public void OnTransportCyborgsButtonPressed()
    {
        OortUiController.OpenTransportationCyborgsPopupIfPossible();
    }

    /// <summary>
    /// Зданий
    /// </summary>
    public void BuildButtonClicked()
    {
        // Construction is offered only on a base the player fully controls; otherwise the press
        // does nothing.
        if (BaseView2.ShownBase.AccessLevel != ObtainedAccessLevel.FULL_CONTROLL)
            return;
        UIConstructionWindow.Show();
    }

    /// <summary>
    /// Настройки патрулей
    /// </summary>
    public void OortSettingsClicked()
    {
        OortSettingsTabView.Show();
    }


    /// <summary>
    /// Бой на арене
    /// </summary>
    public void OnFightButtonPressed()
    {
        BattleLobbyView.ShowFromCreateBattle();
    }

    /// <summary>
    /// Звездная база
    /// </summary>
    public void OnStarbasePressed()
    {
        // Opens the building popup for the starbase of the base currently shown.
        BaseClient.ShowBuildingPopup(BaseView2.ShownBase.Starbase.Id);
    }

    /// <summary>
    /// Установка значений, которые зависят от модели
    /// </summary>
    private void UpdateView()
    {
        // With no base shown there is nothing to split, and the next change notification calls
        // this again.
        if (BaseView2.ShownBase == null)
            return;
        if (_ownBaseParent != null)
        {
            _ownBaseParent.SetActive(BaseView2.ShownBase.AccessLevel == ObtainedAccessLevel.FULL_CONTROLL
                                     && Scene.CurrentSceneName == "base");
        }
        if (_inspectedBaseParent != null)
        {
            _inspectedBaseParent.SetActive(BaseView2.ShownBase.AccessLevel != ObtainedAccessLevel.FULL_CONTROLL
                                           && Scene.CurrentSceneName == "base");
        }
    }

    #region IObserver Implementation
    public void UpdateData(IObservable data)
    {
        UpdateView();
    }
    #endregion

    private void OnEnable()
    {
        if (_basicPanel != null)
        {
            SetPanelActive(Panels.buildings);
        }
        if (_oortParent != null)
        {
            _oortParent.SetActive(Scene.CurrentScene == "oortCloud");
        }
        if (_baseParent != null)
        {
            _baseParent.SetActive(Scene.CurrentScene == "base");
        }
        if (_baseParent2 != null)
        {
            _baseParent2.SetActive(Scene.CurrentScene == "base");
        }
        if (_fightParent != null)
        {
            _fightParent.SetActive(Scene.CurrentScene == "fight");
        }
        foreach (var item in _hangarParents)
        {
            item.SetActive(Scene.CurrentScene == "hangar");
        }
        foreach (var item in _arenaHangarParents)
        {
            item.SetActive(Scene.CurrentScene == "hangar" || Scene.CurrentScene == "fight");
        }
        BaseView2.ShownBaseChanges.AddObserver(this);
        // The first refresh is deferred by one frame. The this != null test uses Unity's check for
        // a destroyed object, so a view destroyed before that frame skips the refresh.
        MonoBehaviourInstance.ExecuteAtNextFrame(() =>
        {
            if (this != null)
                UpdateView();
        });
    }

    private void OnDisable()
    {
        // Pairs with the subscription in OnEnable, so a disabled view receives no base updates.
        BaseView2.ShownBaseChanges.RemoveObserver(this);
    }

	/// <summary>
	/// Переключает активную видимую панель между основной и панелью зданий.
	/// </summary>
	public void OnBasicPanelPressed()
    {
        if (_activePanel != Panels.basic)
        {
            SetPanelActive(Panels.basic);
        }
        else
        {
            SetPanelActive(Panels.buildings);
        }
    }

    /// <summary>
    /// Переключает активную видимую панель между панелью зданий и панелью капа.
    /// </summary>
    public void OnCapsPanelPressed()
    {
        if (_activePanel != Panels.caps)
        {
            SetPanelActive(Panels.caps);
        }
        else
        {
            SetPanelActive(Panels.buildings);
        }
    }

    /// <summary>
    /// Переключает активную видимую панель между панелью зданий и панелью трансопортировки.
    /// </summary>
    public void OnTransportationPanelPressed()
    {
        if (_activePanel != Panels.transportation)
        {
            SetPanelActive(Panels.transportation);
        }
        else
        {
            SetPanelActive(Panels.buildings);
        }
    }

    /// <summary>
    /// Устанавливает указанную панель, как активную и отображает её.
    /// </summary>
    /// <param name="panel">Панель. Допустимые значения: basic, caps, transportation, buildings</param>
    private void SetPanelActive(Panels panel)
    {
        // Each panel's visibility follows _activePanel. Buildings also needs the base scene, while
        // the alerts panel shows whenever buildings is the active state, in any scene.
        _activePanel = panel;

        _basicPanel.SetActive(_activePanel == Panels.basic);
        _capsPanel.SetActive(_activePanel == Panels.caps);
        _transportationPanel.SetActive(_activePanel == Panels.transportation);
        _buildingsPanel.SetActive(_activePanel == Panels.buildings && Scene.CurrentSceneName == "base");
        _alertsPanel.SetActive(_activePanel == Panels.buildings);

        // Each tweener plays forward for the panel being opened and in reverse otherwise.
        if (_basicPanelTweener != null)
        {
            _basicPanelTweener.Play(_activePanel == Panels.basic);
        }
        if (_transportationPanelTweener != null)
        {
            _transportationPanelTweener.Play(_activePanel == Panels.transportation);
        }

        // Only the basic and transportation panels have their anchors refitted after being shown;
        // caps and buildings do not.
        if (_activePanel == Panels.basic)
        {
            AppUtils.StartFixingNGUIAnchors(_basicPanel.transform);
        }
        if (_activePanel == Panels.transportation)
        {
            AppUtils.StartFixingNGUIAnchors(_transportationPanel.transform);
        }

        // The opened arrow marks only the basic panel; every other state shows the closed arrow.
        if (_arrowOpened != null)
        {
            _arrowOpened.SetActive(_activePanel == Panels.basic);
        }
        if (_arrowClosed != null)
        {
            _arrowClosed.SetActive(_activePanel != Panels.basic);
        }

        // The panel sound plays on every call, including the one from OnEnable.
        SoundController.Instance.OnPanelOpen();
    }

    public void OnRelocateCaptainsPressed()
    {
        // Starts a lords relocation mission from the base currently shown.
        SendMissionWithCaptainsPopup.Show(MissionType.LORDS_RELOCATION, BaseView2.ShownBaseId, null, null);
    }
}
