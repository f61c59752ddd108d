/*
 * Keeps the panel of the current player's asteroid icons and the "selected asteroid" view. It can
 * use a slide-out panel of pooled AsteroidIconView instances, or a selection popup when
 * _useSelectionPopup is set. A single live instance is stored in a static field, so the static
 * entry points UpdateAsteroidSelectionPanel, ShowAsteroidSelection and SetSelectedEntity act on
 * whichever panel last woke up. Show rebuilds or reuses the icons from the UI strategy's base list
 * and then re-applies the selection. SetSelectedEntity updates the avatar, the selected view and
 * the resource blocker. When the panel is open, it also hides the icon that matches the selection.
 */
using System;
using System.Collections.Generic;
using AstroLords.Domain;
using AstroLords.OortCloud;
using AstroLords.Player;
using AstroLords.Services;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.Base.Logic;
using UnityEngine;

public class AsteroidSelectionPanelView : MonoBehaviour {

    [SerializeField]
    private TweenScale _scaledPanel;
    [SerializeField]
    private AsteroidIconView _asteroidIconPrefab;
    [SerializeField]
    private UITable _asteroidsIconsTable;
    [SerializeField]
    private GameObject _moreAsteroidsTip;
    [SerializeField]
    private GameObject _baseSceneParent;
    /// <summary>
    /// The last list passed to Show; popup selection indexes into it, so it must be set before
    /// ShowPopupSelection runs.
    /// </summary>
    private List<OortEntityModel> _modelsToShow;
    /// <summary>
    /// Toggled only by the desktop branch of OnShowHideSwitchPressed; while false,
    /// SetSelectedEntity skips the icon visibility pass.
    /// </summary>
    private bool _panelShown = false;
    [SerializeField]
    private AsteroidIconView _selectedAsteroidView;
    [SerializeField]
    private GameObject _resourcesPanelBlocker;
    [SerializeField]
    AvatarView _avatar;

 	/// <summary>
 	/// Pool of icons reused by position across Show calls; entries past the current base count are
 	/// destroyed.
 	/// </summary>
 	private List<AsteroidIconView> _asteroidIcons = new List<AsteroidIconView>();
    /// <summary>
    /// -1 means the selection is not an asteroid.
    /// </summary>
    private long _selectedAsteroidId = -1;

    void Awake()
    {
        // Without authentication the static instance is never set, so UpdateAsteroidSelectionPanel
        // does nothing for this panel.
        if (!ALNetwork.IsAuthenticated)
        {
            return;
        }

        _instance = this;

        if (_baseSceneParent != null)
        {
            // The base-scene-only part is visible only when the current scene is "base".
            _baseSceneParent.SetActive(Scene.CurrentScene == "base");
        }
        UpdateAsteroidSelectionPanel();
        
    }

    void OnDestroy()
    {
		_instance = null;	  
    }

    [SerializeField]
    private bool _useSelectionPopup;


    /// <summary>
    /// openPanel makes the slide-out visible and plays its tween; with false the icons are
    /// refreshed in place without animation.
    /// </summary>
    private void Show(List<OortEntityModel> bases, bool openPanel)
    {
        _modelsToShow = bases;

        if (!_useSelectionPopup)
        {
            if (openPanel)
            {
                _scaledPanel.gameObject.SetActive(true);
            }

            _asteroidIconPrefab.Hide();

            int count = 0;
            var availableCount = 0;
            foreach (var model in bases)
            {
                AsteroidIconView icon;
                // When the pool runs short, a new icon is cloned from the prefab and parented
                // under the table with a reset transform.
                if (count == _asteroidIcons.Count)
                {
                    icon = ClassUtils.Instantiate(_asteroidIconPrefab, false) as AsteroidIconView;
                    icon.transform.parent = this._asteroidsIconsTable.transform;
                    icon.transform.localScale = Vector3.one;
                    icon.transform.localPosition = Vector3.zero;
                    icon.transform.localRotation = Quaternion.identity;

                    this._asteroidIcons.Add(icon);
                }
                else
                {
                    icon = this._asteroidIcons[count];
                }
                ++count;


                icon.Show(model);

                availableCount++;

                var asteroidModel = model as OortAsteroidModel;
                if (null != asteroidModel)
                {
                    // The icon for the base being viewed is hidden, provided that base belongs to
                    // the current player.
                    if (asteroidModel.AsteroidId == BaseView2.ShownBaseId && asteroidModel.OwnerName == PlayerModel.CurrPlayerName)
                    {
                        icon.Hide();
                        --availableCount;
                    }
                }

                this._asteroidsIconsTable.repositionNow = true;

            }
            // Trims the pool from the end. For example, 5 pooled icons and 3 bases destroy indexes
            // 4 and 3, leaving 0..2.
            count = _asteroidIcons.Count - 1;
            while (count >= bases.Count)
            {
                Destroy(this._asteroidIcons[count].gameObject);
                this._asteroidIcons.RemoveAt(count);
                --count;
            }
            this._asteroidsIconsTable.repositionNow = true;

            if (openPanel)
            {
                _scaledPanel.Play(true);
                _scaledPanel.updateTable = true;
            }

            if (_moreAsteroidsTip != null && PlayerModel.CurrPlayer != null)
            {
                // The hint is shown only when the player owns exactly one base.
                _moreAsteroidsTip.SetActive(PlayerModel.CurrPlayer.BasesCount == 1);
            }
        }
        else if (openPanel)
        {
            this.ShowPopupSelection();
        }

        OortEntityModel selectedObject;
        // Without an Oort view (outside the Oort scene) the selection falls back to the shown
        // base's Oort model. Inside it, the Oort view's selected object is used.
        if (OortView2.Instance == null)
        {
            selectedObject = BaseView2.ShownBase != null ? BaseView2.ShownBase.OortModel : null;
        }
        else if (OortView2.Instance.SelectedObject != null)
        {
            selectedObject = OortView2.Instance.SelectedObject.Model;
        }
        else
        {
            selectedObject = null;
        }
        if (selectedObject != null)
        {
            SetSelectedEntity(selectedObject);
        }

        // When another player's bases are shown, the slider is closed.
        if (BaseView2.ShownPlayer != PlayerModel.CurrPlayer)
        {
            HideSlider();
        }
    }

    private void ShowPopupSelection()
    {
        // Only asteroid entries go into the popup list, which is why OnBaseSelectedFromPopup skips
        // non-asteroids when it maps the index back.
        var availableBases = new List<AstroLords.Domain.Diplomacy.DiplomacyBaseInfo>();

        foreach (var model in this._modelsToShow)
        {
            var asteroidModel = model as OortAsteroidModel;
            if (null == asteroidModel)
                continue;

            availableBases.Add(asteroidModel.BaseModel);
        }

        ElementSelectionPopup.ShowAsteroids(availableBases, -1, this.OnBaseSelectedFromPopup);

    }

    private void OnBaseSelectedFromPopup(int selectedInd)
    {
        // An index of -1 ends without any action.
        if (-1 == selectedInd)
        {
            return;
        }

        // The index counts only the asteroid models of _modelsToShow, as the popup list did.
        foreach (var model in _modelsToShow)
        {
            if (!(model is OortAsteroidModel))
                continue;
            if (selectedInd-- == 0)
            {
                AsteroidIconView.OnAsteroidIconClick(model);
                return;
            }
        }

    }

    private void HideSlider()
    {
        if (_useSelectionPopup)
        {
            return;
        }
        _scaledPanel.Play(false);
        _scaledPanel.updateTable = true;
    }
    /// <summary>
    /// When the panel is marked closed, the whole panel object is deactivated; when it is open, the
    /// table is laid out again.
    /// </summary>
    private void OnShowingAnimationFinished()
    {
        if (_useSelectionPopup)
        {
            return;
        }
        if (!_panelShown)
        {
            _scaledPanel.gameObject.SetActive(false);
        }
        else
        {
            _asteroidsIconsTable.repositionNow = true;
        }
    }



    public void OnShowHideSwitchPressed()
    {
        // Only the current player's own bases can be opened this way.
        if (BaseView2.ShownPlayer != PlayerModel.CurrPlayer)
        {
            return;
        }

        // On the mobile UI the panel is re-shown on every press and _panelShown is left as it is.
        // The desktop UI toggles between showing and hiding.
        if (AppGlobalVariables.MobileUI)
        {
            this.Show(AppGlobalVariables.getUIStrategy.AllUserBasesForComponent(this), true);
        }
        else
        {
            if (!_panelShown)
            {
                _panelShown = true;

                this.Show(AppGlobalVariables.getUIStrategy.AllUserBasesForComponent(this), true);
            }
            else
            {
                HideSlider();
                _panelShown = false;
            }
        }
    }

    private static AsteroidSelectionPanelView _instance;

    public static void ShowAsteroidSelection()
    {
        _instance.OnShowHideSwitchPressed();
    }


    public void UpdatePanel()
    {
        if (BaseView2.ShownPlayer == null)
        {
            return;
        }

        // A null base list from the UI strategy is replaced by an empty one, so Show then trims
        // the pool to zero icons.
        var shownPlayerBases = AppGlobalVariables.getUIStrategy.AllUserBasesForComponent(this) ?? new List<OortEntityModel>();

        Show(shownPlayerBases, false);
    }

    public static void UpdateAsteroidSelectionPanel()
    {
        if (_instance != null)
        {
            var shownPlayerBases = AppGlobalVariables.getUIStrategy.AllUserBasesForComponent(_instance) ?? new List<OortEntityModel>();
            _instance.Show(shownPlayerBases, false);
        }
    }

    /// <summary>
    /// Works through the static instance, so a panel must have woken up with authentication first.
    /// </summary>
    public static void SetSelectedEntity(OortEntityModel selectedObject)
    {
        var selectedEntityModel = selectedObject as OortAsteroidModel;
        var isOwn = selectedEntityModel != null && selectedEntityModel.OwnerName == PlayerModel.CurrPlayerName;
        string userName = string.Empty;
        if(selectedEntityModel!=null){
            userName = selectedEntityModel.OwnerName;
        }
        _instance.ShowAvatar(userName);
        if (selectedEntityModel != null)
        {
            _instance._selectedAsteroidId = selectedEntityModel.AsteroidId;
        }
        else
        {
            _instance._selectedAsteroidId = -1;
        }
        _instance._selectedAsteroidView.Show(selectedObject);

        if (_instance._resourcesPanelBlocker != null)
        {
            // The resource blocker covers the panel only in the Oort cloud scene when the
            // selection is not the player's own asteroid.
            _instance._resourcesPanelBlocker.SetActive(!isOwn && Scene.CurrentSceneName == "oortCloud");
        }

        if (!_instance._panelShown)
        {
            return;
        }

        int activeCount = 0;
        foreach (var m in _instance._asteroidIcons)
        {
			// For an own selection, only the own icon with the same asteroid id is hidden. For any
			// other selection, an icon is hidden only when both its asteroid id and its owner
			// match. A non-asteroid selection shows all icons.
			if(isOwn && m.IsOwn){
				m.gameObject.SetActive(m.AsteroidId != _instance._selectedAsteroidId);
			}
            else{
           		m.gameObject.SetActive(selectedEntityModel == null || m.AsteroidId != selectedEntityModel.AsteroidId || m.AsteroidModel.OwnerName != selectedEntityModel.OwnerName);
            }
            activeCount += m.gameObject.activeSelf ? 1 : 0;

            _instance._asteroidsIconsTable.repositionNow = true;
        }

        if (_instance._moreAsteroidsTip != null)
        {
            _instance._moreAsteroidsTip.SetActive(isOwn && PlayerModel.CurrPlayer.BasesCount == 1);
        }

    }

    private void ShowAvatar(string userName){
        if(_avatar == null){
            return;
        }
        // No avatar is shown for the current player's own asteroids or when there is no owner
        // name.
        if(userName == PlayerModel.CurrPlayerName || string.IsNullOrEmpty(userName)){
            _avatar.gameObject.SetActive(false);
        }
        else{
            _avatar.gameObject.SetActive(true);
            _avatar.SetUser(userName);
        }
    }
}
