/*
 * Shows one Oort-cloud entity (usually an asteroid) as a name, an icon, an optional location and a
 * base lifetime label. It also decides what happens when such an icon is clicked. Show stores the
 * model, and Update then refreshes the lifetime label every frame from the current player's base
 * data and the server tick. The static OnAsteroidIconClick is also called directly by
 * AsteroidSelectionPanelView. It either drives the Oort camera and selection, selects a base
 * outside the Oort scene, or opens another player's base through diplomacy.
 */
using AstroLords;
using AstroLords.Base;
using AstroLords.Domain.OortCloud;
using AstroLords.OortCloud;
using AstroLords.Player;
using AstroLords.Services;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.Base.Logic;
using System;
using UnityEngine;
using Assets.Scripts.Utilities;

public class AsteroidIconView : MonoBehaviour
{
    [SerializeField]
    private UILabel _asteroidName;
    [SerializeField]
    private UISprite _asteroidIcon;
    [SerializeField]
    private UILabel _asteroidLocation;
    [SerializeField]
    private bool _showLocationOnAnyScene;
    [SerializeField]
    private UILabel _labelLifeTime;

    /// <summary>
    /// Set only by Show; null means no entity is chosen, and Update then leaves the lifetime label
    /// alone.
    /// </summary>
    private OortEntityModel _model;

    /// <summary>
    /// -1 whenever the shown model is null or is not an OortAsteroidModel;
    /// AsteroidSelectionPanelView compares icons by this id.
    /// </summary>
    public long AsteroidId { get; private set; }

    public OortEntityModel Model
    {
        get { return _model; }
    }

    /// <summary>
    /// Null for any entity that is not an asteroid, so callers must null-check before using
    /// asteroid fields.
    /// </summary>
    public OortAsteroidModel AsteroidModel
    {
        get { return _model as OortAsteroidModel; }
    }
	    
    void OnDisable()
    {

    }

    void Update()
    {
        // In the Oort cloud scene the lifetime label is always hidden and nothing else is
        // computed.
        if (Scene.CurrentScene == "oortCloud")
        {
            if (_labelLifeTime != null) _labelLifeTime.gameObject.SetActive(false);
            return;
        }
        if (_model == null || PlayerModel.CurrPlayer == null) return;
        // A base model is looked up only for asteroids owned by the current player; for foreign
        // asteroids bm stays null and the else branches run.
        IReadonlyBaseModel bm = AsteroidModel != null && AsteroidModel.OwnerName == PlayerModel.CurrPlayerName ? PlayerModel.CurrPlayer.GetBaseModel(AsteroidModel.AsteroidId) : null;
        // The countdown shows only for a base with a non-zero Index whose expiration time passes
        // BaseModel.isShowExpireAtByAsteroidTime.
        if (bm != null && PlayerModel.CurrPlayer != null && bm.Index != 0 && BaseModel.isShowExpireAtByAsteroidTime(bm.ExpirationTime) && _labelLifeTime != null)
        { 
            long timeLeft = PlayerModel.CurrPlayer.GetBaseModel(bm.Id).ExpirationTime - AppUtils.serverTick;
            _labelLifeTime.gameObject.SetActive(true);
            _labelLifeTime.text = timeLeft.ToDayHourMinutesSecondsString(3);
            // The colour threshold is 60*60*24*2 = 172800 in server-tick units; for example,
            // timeLeft 100000 gives red and 200000 gives white.
            _labelLifeTime.color = timeLeft < 60 * 60 * 24 * 2 ? Color.red : Color.white;
        }
        else if (PlayerModel.CurrPlayer == BaseView2.ShownPlayer)
        {
            if (_labelLifeTime != null)
                _labelLifeTime.text = AstroLordsLocalization.getValue("UNLIMITED");
        }
        else if (_labelLifeTime != null)
        {
            _labelLifeTime.text = string.Empty;
        }
    }

    /// <summary>
    /// Builds the localization key from the enum name, e.g. USER_ASTEROID gives
    /// "OORTOBJECTS_USER_ASTEROID_TITLE". Nebulae must not come here.
    /// </summary>
    public static string GetOortObjectTitle(OortEntityType type)
    {

        AppUtils.Assert(type != OortEntityType.NEBULA, "Nebula is localized another way");

        return AstroLordsLocalization.getFormat("OORTOBJECTS_{0}_TITLE", type.ToString());
    }

    /// <summary>
    /// Same key scheme as GetOortObjectTitle, with the _PICTURE suffix, so a nebula is not excluded
    /// here.
    /// </summary>
    public static string GetOortObjectIco(OortEntityType type)
    {
        return AstroLordsLocalization.getFormat("OORTOBJECTS_{0}_PICTURE", type.ToString());
    }
    
    public void Show(OortEntityModel model)
    {
        _model = model;
        if (model != null)
        {
            _asteroidIcon.gameObject.SetActive(true);
            _asteroidName.text = model.Title;
            _asteroidIcon.spriteName = model.Ico;
            _asteroidIcon.MakePixelPerfect();
            // After MakePixelPerfect sets the sprite's native size, it is clamped to fit an 85 by
            // 73 box.
            NGUIUtils.ClampSpriteScaleRelatively(_asteroidIcon, 85, 73, false);
            
            if (_asteroidLocation != null)
            {
                // The location is hidden while isOwnNube is set. Otherwise it shows only in the
                // Oort cloud scene, unless _showLocationOnAnyScene allows every scene.
                bool showLocation = !ScienceService.instance.isOwnNube;
                showLocation &= Scene.CurrentSceneName == "oortCloud" || _showLocationOnAnyScene;
                if (showLocation)
                {
                    // Asteroid coordinates take priority; other entities show theirs only when
                    // they are non-empty, otherwise the label is cleared.
                    if(AsteroidModel != null){
                        _asteroidLocation.text = AsteroidModel.Coo.ToFormattedString();
                    }else if(!model.Coo.IsEmpty){
                        _asteroidLocation.text = model.Coo.ToFormattedString();
                    }else{
                        _asteroidLocation.text = string.Empty;   
                    }
                }
                else
                {
                    _asteroidLocation.text = string.Empty;
                }
            }

            if (AsteroidModel != null)
            {
                AsteroidId = AsteroidModel.AsteroidId;
            }
            else
            {
                AsteroidId = -1;
            }
        }
        else
        {
            // A null model leaves a placeholder text and hides the icon, but the view itself is
            // still activated below.
            _asteroidName.text = "asteroid\nnot selected";
            _asteroidIcon.gameObject.SetActive(false);
            
            AsteroidId = -1;
        }
        // Show always activates the view, even for a null model; only Hide deactivates it.
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void OnClick()
    {
        OnAsteroidIconClick(this._model);

    }

    /// <summary>
    /// Always closes every popup first. The rest depends on whether the viewed player is the
    /// current player, and then on the current scene.
    /// </summary>
    public static void OnAsteroidIconClick(OortEntityModel model)
    {
        PopUpController.Instance.closeAllPopups();
        OortAsteroidModel asteroidModel = model as OortAsteroidModel;
        var baseInfo = asteroidModel != null ? asteroidModel.BaseModel : null;

        if (BaseView2.ShownPlayer == PlayerModel.CurrPlayer)
        {
            if (Scene.CurrentSceneName == "oortCloud")
            {
                if (OortView2.Instance != null)
                {
                    // Clicking the object that is already selected steps the camera: Oort, then
                    // Radar (or Inspection), then Oort again. Clicking a different object keeps
                    // the current distance state.
                    OortEntityView targetView = OortView2.Instance.GetView(model);
                    var state = OortCameraController.DistanceState.Oort;
                    if (targetView != null)
                    {
                        if (OortView2.Instance.SelectedObject != null && targetView.Model.Equals(OortView2.Instance.SelectedObject.Model))
                        {
                            if (OortView2.Instance.DistanceState == OortCameraController.DistanceState.Oort)
                            {
                                // At Oort distance, a selected object that is not yet centred is
                                // first rotated to and stays at Oort. Only a centred one moves
                                // closer, to Radar if its base allows it, otherwise to Inspection.
                                if (OortView2.Instance.SelectedObjectAtScreenCenter)
                                {
                                    if (targetView.AsteroidModel != null && targetView.AsteroidModel.BaseModel.RadarCanBeShown)
                                    {
                                        state = OortCameraController.DistanceState.Radar;
                                    }
                                    else
                                    {
                                        state = OortCameraController.DistanceState.Inspection;
                                    }
                                }
                                else
                                {
                                    state = OortCameraController.DistanceState.Oort;
                                    OortView2.Instance.RotateToLocation(targetView.Location);
                                }
                            }
                            else if (OortView2.Instance.DistanceState == OortCameraController.DistanceState.Radar)
                            {
                                state = OortCameraController.DistanceState.Inspection;
                            }
                            else
                            {
                                state = OortCameraController.DistanceState.Oort;
                            }
                        }
                        else
                        {
                            state = OortView2.Instance.DistanceState;
                        }

                        OortView2.Instance.SetSelectedObject(targetView, state);
                    }
                    // Runs even when no view exists for the model, so the selection panel follows
                    // the click in any case.
                    AsteroidSelectionPanelView.SetSelectedEntity(model);
                    
                }
                // In the Oort scene, clicking one of the player's own asteroids whose starbase is
                // disabled also raises an alert.
                if(asteroidModel != null &&  asteroidModel.OwnerName == PlayerModel.CurrPlayerName && !PlayerModel.CurrPlayer.GetBaseModel(asteroidModel.AsteroidId).Starbase.Enabled)
                {
                    PopUpController.Instance.showAlertWithMessageKey("STARBASE_DISABLED");
                }
            }
            else if (baseInfo != null)
            {
                AppGlobalVariables.getUIStrategy.selectBase(baseInfo);
                // Outside the Oort scene the panel gets a freshly built USER_ASTEROID model from
                // the base id, not the clicked model.
                AsteroidSelectionPanelView.SetSelectedEntity(new OortAsteroidModel(OortEntityType.USER_ASTEROID, PlayerModel.CurrPlayerName, baseInfo.id, string.Empty));
            }
        }
        else
        {
            // For another player's view the click opens that player's base for this asteroid
            // through diplomacy.
            DiplomacyController.WatchPlayerBase(BaseView2.ShownPlayer.Name, asteroidModel.AsteroidId);
        }
    }
    
    /// <summary>
    /// True only for asteroid models owned by the current player; every other entity type gives
    /// false.
    /// </summary>
    public bool IsOwn{
        get{
            if(_model is OortAsteroidModel){
                return (_model as OortAsteroidModel).OwnerName == PlayerModel.CurrPlayerName;    
            }
            return false;
        }
    }
}
