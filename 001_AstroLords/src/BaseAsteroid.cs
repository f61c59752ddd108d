/*
 * Shows one asteroid base in the "base" scene: it mirrors the building models of
 * BaseView2.ShownBase as Building views, lets the player place or move buildings on the hex grid,
 * and plays explosions. UpdateBuildingViews reconciles the _buildings dictionary with the shown
 * base and then subscribes this object to that base's BuildingsObservable, so each later change
 * comes back through UpdateData and runs the reconciliation again. Placement takes two steps:
 * SetNewBuildingPositioning or SetBuildingMoving records what is being placed and hands a
 * placing-mode view to the HexBuilder, and OnBuildingPlacingConfirmed later sends either a build
 * or a move command depending on _movingBuildingId. Hex crystals are refreshed on science storage
 * updates from Awake until Destroy.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using AstroLords.Services;
using AstroLords.Observers;
using AstroLords.Player;
using AstroLords.Base;
using AstroLords.Base.Buildings;
using Astrolords.Datatypes;
using AstroLords.Common;
using AstroLords;
using Assets.Scripts.Base;
using static Assets.Scripts.Clean.Configuration.BasesConfig;
using Assets.Scripts.Configuration;
 
public class BaseAsteroid : MonoBehaviour, IObserver, IValidatable
{
    [SerializeField] private HexBuilder _hexBuilder;
    [SerializeField] private List<BaseType> _possibleTypes;
    [SerializeField] private bool _isSmall;
    [SerializeField] private Transform _buildingsParent;
    [SerializeField] private Transform _explosionParent;
    [SerializeField]
    GameObject ExplosionPrefab;

    /// <summary>
    /// Base whose BuildingsObservable this object is subscribed to, or null while not subscribed;
    /// it is compared with BaseView2.ShownBase to detect that a different base is now shown.
    /// </summary>
    private IReadonlyBaseModel _observedBase;

    /// <summary>
    /// Building views keyed by building id; after each UpdateBuildingViews the keys match the ids
    /// of the shown base's building models.
    /// </summary>
    private Dictionary<long, Building> _buildings = new Dictionary<long, Building>();

    /// <summary>
    /// SetNewBuildingPositioning and OnCancelBuildingPlacing set it to -1;
    /// OnBuildingPlacingConfirmed treats exactly -1 as a new build and any other value as the id of
    /// the building to move.
    /// </summary>
    private long _movingBuildingId; // less 0 if new. building id if moving
    private EntityType _createdBuildingType;

    /// <summary>
    /// Returns an empty string when valid; only a non-small asteroid must have a buildings parent,
    /// under which building views are spawned.
    /// </summary>
    string IValidatable.Validate()
    {
        if ((_buildingsParent == null) && !_isSmall)
        {
            return string.Format("_buildingsParent not set");
        }
        return string.Empty;
    }

    /// <summary>
    /// Both conditions must hold, so a small asteroid is never chosen when isSmall is false,
    /// whatever types it lists.
    /// </summary>
    public bool CanBeShownFor(BaseType type, bool isSmall = false)
    {
        return ((_possibleTypes.Contains(type)) && (_isSmall == isSmall));
    }

    public List<BaseType> possibleTypes
    {
        get{ return _possibleTypes;}
    }

    public HexBuilder HexBuilder { get { return _hexBuilder; } }

    public Hexagon GetHexagon(HexCoo hexCoo)
    {
        return HexBuilder.GetHex(hexCoo.Line,hexCoo.PositionInLine);
    }

    public long AsteroidId
    {
        get;
        set;
    }

    private void Awake()
    {
        ValidatePrefab();
        InitHexCrystals();
    }

    /// <summary>
    /// Public and also run from OnDestroy, so it can run twice; removing an event handler that is
    /// no longer attached does nothing, and DestroyBuildings has nothing left to do once the
    /// dictionary is empty.
    /// </summary>
    public void Destroy()
    {
        DisposeHexCrystals();

        DestroyBuildings();
    }

    void OnDestroy()
    {
        Destroy();
    }

    void ValidatePrefab()
    {
    }

    #region MonoBehaviour Events
    /// <summary>
    /// Hex clicks are hooked only in the base scene, and OnDisable unhooks them under the same
    /// scene check.
    /// </summary>
    void OnEnable()
    {
        if (Scene.CurrentSceneName != "base")
            return;

        if (HexBuilder != null)
            HexBuilder.HexClicked += HexBuilder_HexClicked;
    }

    void OnDisable()
    {
        if (Scene.CurrentSceneName != "base")
            return;

        if (HexBuilder != null)
            HexBuilder.HexClicked -= HexBuilder_HexClicked;
    }

    public void ShowExplosion()
    {
        if (Scene.CurrentSceneName != "base")
            return;

        if (_explosionParent == null)
            return;

        if (_explosionParent.childCount == 0)
            return;

        // Random.Range with int arguments excludes the upper bound, so with 3 spawn points the
        // index is 0, 1 or 2.
        int posIndex = UnityEngine.Random.Range(0, _explosionParent.childCount);
        Transform pos = _explosionParent.GetChild(posIndex);

        GameObject explosion = ClassUtils.Instantiate(ExplosionPrefab, false) as GameObject;
        // The local transform is reset so the explosion sits exactly at the chosen point with that
        // point's orientation and scale.
        explosion.transform.parent = pos;
        explosion.transform.localPosition = Vector3.zero;
        explosion.transform.localScale = Vector3.one;
        explosion.transform.localRotation = Quaternion.identity;
    }

    #endregion

    #region Buildings
    public IEnumerable<Building> Buildings
    {
        get
        {
            return _buildings.Values;
        }
    }

    /// <summary>
    /// Returns null for an id that has no view.
    /// </summary>
    public Building GetBuildingView(long id)
    {
        if (!_buildings.ContainsKey(id))
            return null;
        return _buildings[id];
    }

    /// <summary>
    /// Existing views are refreshed, missing ones are created and views whose ids are no longer in
    /// the model are destroyed. Example: views {1,2,3} against models {2,3,4} refresh 2 and 3,
    /// create 4 and destroy 1. newAsteroid is passed only to newly created views.
    /// </summary>
    public void UpdateBuildingViews(bool newAsteroid = false)
    {
        if (DebugPanel.GetSwitchEnabled(DebugPanel.SwitchType.GameFlow))
            return;

        if (Scene.CurrentSceneName != "base")
            return;

        // This also clears _observedBase, so AddBuildingsObserver below subscribes without
        // destroying the views rebuilt here.
        if ((_observedBase != null) && (_observedBase != BaseView2.ShownBase))
        {
            DestroyBuildings();
        }

        // need for optimization
        _buildingsToRemove.Clear();
        // The list starts with every cached id, and ids still in the model are struck out in the
        // loop below, leaving only the stale ones.
        foreach (var key in _buildings.Keys)
        {
            _buildingsToRemove.Add(key);
        }

        foreach (IReadonlyBuildingModel buildingModel in BaseView2.ShownBase.Buildings)
        {
            // Remove id in list _buildingsToRemove if present
            _buildingsToRemove.Remove(buildingModel.Id);

            if (_buildings.ContainsKey(buildingModel.Id))
            {
                _buildings[buildingModel.Id].UpdateBuldingInfo(false);
            }
            else
            {
                // create building gameObject and initialize data
                Building building = Building.DeserializeAndInstantiate(BaseView2.ShownBaseId, buildingModel.Id, _buildingsParent, newAsteroid);
                _buildings.Add(building.Id, building);
                // add new observer
                buildingModel.AddObserver(BuildingStateVisualizationView.Instance);
            }
        }

        // remove buildings that were destroyed on server
        foreach (long id in _buildingsToRemove)
        {
            // destroy gameObject
            _buildings[id].Destroy();
            // removing from dictionary
            _buildings.Remove(id);
            // здесь необходимо удалить обсервера
            if (_observedBase != null)
            {
                IReadonlyBuildingModel building = _observedBase.GetBuildingById(id);
                if (building != null)
                {
                    building.RemoveObserver(BuildingStateVisualizationView.Instance);
                }
            }
        }

        // Visualisations and progress bars are refreshed only after the set of views is final.
        BuildingStateVisualizationController.UpdateStateVisualizations(false);

        foreach (Building building in _buildings.Values)
            building.UpdateProductionProgressbars();

        // Subscribes only when not already watching the shown base, so repeated calls add no
        // duplicate observers.
        AddBuildingsObserver();

        UpdateHexCrystals();
    }

    /// <summary>
    /// RemoveBuildingsObserver runs first and calls back into this method; because it clears
    /// _observedBase before doing so, the nested call's own RemoveBuildingsObserver returns at
    /// once, and the nested call destroys and clears the views.
    /// </summary>
    void DestroyBuildings()
    {
        if (Scene.CurrentSceneName != "base")
            return;

        if (_buildings == null)
            return;
        RemoveBuildingsObserver();
        // remove buildings that were Removed on server
        foreach (Building building in _buildings.Values)
        {
            // destroy gameObject
            building.Destroy();
            if (_observedBase != null)
            {
                IReadonlyBuildingModel buildingModel = _observedBase.GetBuildingById(building.Id);
                if (buildingModel != null)
                {
                    buildingModel.RemoveObserver(BuildingStateVisualizationView.Instance);
                }
            }
        }
        _buildings.Clear();
    }

    /// <summary>
    /// Static scratch list reused by UpdateBuildingViews so no new list is allocated per call; it
    /// is shared by all instances.
    /// </summary>
    static List<long> _buildingsToRemove = new List<long>();

    void AddBuildingsObserver()
    {
        if (Scene.CurrentSceneName != "base")
            return;

        if (_observedBase == BaseView2.ShownBase)
            return;
        RemoveBuildingsObserver();
        BaseView2.ShownBase.BuildingsObservable.AddObserver(this);
        _observedBase = BaseView2.ShownBase;
    }

    void RemoveBuildingsObserver()
    {
        if (Scene.CurrentScene != "base")
            return;

        if (_observedBase == null)
            return;
        _observedBase.BuildingsObservable.RemoveObserver(this);
        _observedBase = null;
        DestroyBuildings();
    }

    /// <summary>
    /// Called by the observed base's BuildingsObservable; any change triggers a full reconciliation
    /// and the data argument is not read.
    /// </summary>
    public void UpdateData(IObservable data)
    {
        UpdateBuildingViews();
    }
    #endregion

    #region Building placing

    /// <summary>
    /// Any hex click opens the place-building window; the clicked hex itself is not used.
    /// </summary>
    public void HexBuilder_HexClicked(Hexagon hex)
    {
        MonoSingleton<BaseClient>.Instance.ShowPlaceBuildingWindow();
    }

    /// <summary>
    /// The spawned view is put into placing mode before the HexBuilder receives it.
    /// </summary>
    void PlaceBuilding(EntityType buildingType)
    {
        Building building = BaseResourceContainer.Instance.GetBuildingGameObject(buildingType, _buildingsParent);
        // change on placing mode
        building.SetPlacingMode();

        _hexBuilder.PlaceBuilding(building);
    }

    /// <summary>
    /// For a move the server gets the existing building id instead of a building type.
    /// </summary>
    public void OnBuildingPlacingConfirmed(HexCoo[] positions)
    {
        // отправка на сервер позиции
        // если мувинг то по маске
        if (_movingBuildingId == -1)
        {
            BuildingModificationConveyorController.
                SendBuildBuilding(BaseView2.ShownBaseId, BaseView2.ShownPlayer.Id, _createdBuildingType, positions, OnBuildResponse);
        }
        else
        {
            BuildingModificationConveyorController.
                SendMoveBuilding(BaseView2.ShownBaseId, BaseView2.ShownPlayer.Id, _movingBuildingId, positions, OnBuildingMoveResponse);
        }
    }

    void OnBuildResponse(bool success)
    {
        if (!success)
            return;

        SoundController.Instance.OnStartBuilding();
    }

    /// <summary>
    /// Views are refreshed whatever the response contains.
    /// </summary>
    void OnBuildingMoveResponse(CommandData responseData, CommandData requestData)
    {
        UpdateBuildingViews();
    }

    /// <summary>
    /// The model is looked up by id in the shown base to learn which view type to spawn, so the id
    /// has to exist there.
    /// </summary>
    public void SetBuildingMoving(long buildingId)
    {
        _movingBuildingId = buildingId;
        _createdBuildingType = EntityType.None;

        PlaceBuilding(BaseView2.ShownBase.GetBuildingById(buildingId).BuildingType);
    }

    public void SetNewBuildingPositioning(EntityType buildingType)
    {
        _movingBuildingId = -1;
        _createdBuildingType = buildingType;
        PlaceBuilding(buildingType);
    }

    public void OnCancelBuildingPlacing()
    {
        _movingBuildingId = -1;
        _createdBuildingType = EntityType.None;
    }

    public long MovingBuildingId { get { return _movingBuildingId; } }
    #endregion

    #region Hex crystals
    void InitHexCrystals()
    {
        ScienceService.OnScienceStorageUpdated += UpdateHexCrystals;
    }

    void DisposeHexCrystals()
    {
        ScienceService.OnScienceStorageUpdated -= UpdateHexCrystals;
    }

    /// <summary>
    /// Also called at the end of UpdateBuildingViews, so crystals follow both science and building
    /// changes.
    /// </summary>
    void UpdateHexCrystals()
    {
        if (_hexBuilder != null)
        {
            _hexBuilder.UpdateHexCrystals();
        }
    }
    #endregion
}
