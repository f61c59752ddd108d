/*
 * Shows the construction window for a building type and decides what happens when build is
 * pressed. Initialize fills the title, description, 3D preview or icon, production conveyor items,
 * buffs, and energy and worker costs from the level 1 config. It then calls UpdateRequirements,
 * which records whether the shown base holds enough minerals, credits and microchips. While
 * enabled, the window reruns Initialize with the stored config on every science storage update.
 * OnBuildClick combines the resource flag with a live science check, then weighs buffed
 * consumption and construction line and queue space before starting building placement.
 */
using AstroLords.Base;
using AstroLords.Base.Buildings;
using AstroLords.Buffs;
using AstroLords.Buildings.View;
using AstroLords.Domain;
using AstroLords.Player;
using AstroLords.Services;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.Base;
using Assets.Scripts.Clean.Configuration;
using Assets.Scripts.Common;
using Assets.Scripts.Datatypes;
using BaseLogic;
using System.Linq;
using System;
using System.Collections.Generic;
using UnityEngine;

[Obsolete]
public class UIBuildWindow : MonoBehaviour
{
    [SerializeField]
    UILabel _name;
    [SerializeField]
    UILabel _description;

    [SerializeField]
    private BuildingModificationView _resourceRequirementsView;
    [SerializeField]
    private UIUpgradeWindowBar _containerBuff;

    [SerializeField]
    private GameObject _containerProduction;
    [SerializeField]
    private RenderedObjectTexture _3dView;

    [SerializeField]
    private UISprite _ico;


    [SerializeField]
    private Transform _itemsContainerProduction;
    [SerializeField]
    private ConveyorView _itemPrefabProduction;

    [SerializeField]
    private BuffsView _buffsView;

    [SerializeField]
    private ResourceRequirementView _energyConsumption;
    [SerializeField]
    private ResourceRequirementView _workersConsumption;
    [SerializeField]
    private GameObject _noConsumption;
    [SerializeField]
    private UITable _energyWorkersTable;

    /// <summary>
    /// Holds the conveyor items made for the current config. Initialize destroys and clears them
    /// first, so repeated calls do not stack items.
    /// </summary>
    private List<GameObject> _productionList;

    Color _okColor = new Color(0f, 0.78431374f, 1f);
    Color _noColor = Color.red;


    private BaseLogic.BuildingConfig _buildingConfig;
    private GameObject _model;

    string _requiredScienceName;
    /// <summary>
    /// Set only by UpdateRequirements, so it reflects the config of the latest Initialize call.
    /// </summary>
    bool _enoughResourcesForBuild;

    /// <summary>
    /// Both are recomputed on each build click from buffed consumption against the base's free
    /// workers and energy.
    /// </summary>
    bool _enoughWorkers;
    bool _enoughEnergy;
    
    protected void Start()
    {
    }

    private void OnEnable()
    {
        // Paired with the removal in OnDisable, so science updates reach the window only while it
        // is enabled.
        ScienceService.OnScienceStorageUpdated += OnScienceStorageUpdated;
    }

    private void OnDisable()
    {
        ScienceService.OnScienceStorageUpdated -= OnScienceStorageUpdated;
        if (this._3dView != null)
        {
            _3dView.Hide();
        }
    }

    private void OnScienceStorageUpdated()
    {
        // Rebuilds the whole window from the stored config, which also recomputes the resource
        // flag.
        Initialize(_buildingConfig);
    }

    /// <summary>
    /// Alert keys come in pairs. The second of each pair is used when the message should say the
    /// building will be queued.
    /// </summary>
    static string notEnoughEnergyAlertKey = "CONSTRUCTION_BUILDING_NOT_ENOUGH_ENERGY";
    static string notEnoughEnergyToQueueAlertKey = "CONSTRUCTION_BUILDING_NOT_ENOUGH_ENERGY_WILL_BE_ADDED_TO_QUEUE";
    static string notEnoughWorkersEnergyAlertKey = "CONSTRUCTION_BUILDING_NOT_ENOUGH_WORKERS_ENERGY";
    static string notEnoughWorkersEnergyToQueueAlertKey = "CONSTRUCTION_BUILDING_NOT_ENOUGH_WORKERS_ENERGY_WILL_BE_ADDED_TO_QUEUE";
    static string notEnoughWorkersAlertKey = "CONSTRUCTION_BUILDING_NOT_ENOUGH_WORKERS";
    static string notEnoughWorkersToQueueAlertKey = "CONSTRUCTION_BUILDING_NOT_ENOUGH_WORKERS_WILL_BE_ADDED_TO_QUEUE";


    public void Initialize(BaseLogic.BuildingConfig buildingConfig)
    {
        _buildingConfig = buildingConfig;

        _name.text = AstroLordsLocalization.getFormat("CURRENTBUILDING_{0}_TITLE", Entity.EntityTypeToName(
            _buildingConfig.BuildingType));
        _description.text = AstroLordsLocalization.getFormat("CURRENTBUILDING_{0}_DESCRIPTION", Entity.EntityTypeToName(
            _buildingConfig.BuildingType));
        

        // Created lazily on the first Initialize call.
        if (_productionList == null)
        {
            _productionList = new List<GameObject>();
        }

        foreach (var prod in _productionList)
        {
            GameObject.Destroy(prod);
        }
        _productionList.Clear();

        // On desktop the toggle section tracks the items too, so it is cleared along with the
        // destroyed items.
        if (!Assets.Scripts.AstroLords.Config.AppGlobalVariables.MobileUI && _itemsContainerProduction != null)
        {
            _itemsContainerProduction.GetComponent<UnicalColorUIToggleSectionBehaviour>().Clear();
        }

        if (_model != null)
        {
            GameObject.Destroy(_model);
        }

        if (_3dView != null)
        {
            // The preview model prefab is looked up for the shown base's type.
            var model = BaseResourceContainer.GetBuildingModelPrefab(_buildingConfig.BuildingType, 0, 0, false, BaseView2.ShownBase.Type).gameObject;
            _3dView.Show(model.transform, 2f);
        }

        if (_ico != null)
        {
            _ico.spriteName = BuildingConfig.GetBuildingConfig(_buildingConfig.BuildingType).SpriteName;
            _ico.MakePixelPerfect();
        }
        
        // The production prefab is a template; only its clones are shown.
        _itemPrefabProduction.gameObject.SetActive(false);
        // Conveyor items are listed for production buildings other than the main building. They
        // use the slots of the maximum level, so every product the building can make appears.
        if (_buildingConfig.IsProductionBuilding && _buildingConfig.BuildingType != EntityType.MainBuilding)
        {
            foreach (var conv in _buildingConfig.GetLevelConfig(_buildingConfig.MaxLevel).ConveyorSlots)
            {
                var openLevel = BuildingConfig.GetProductionOpeningLevel(_buildingConfig.BuildingType, conv.Value.Product.ProductType);
                // Each slot becomes a conveyor model for the shown base and player. The model
                // exists only to feed the item view and carries the product's opening level.
                var conveyorModel = new ConveyorModel(-1, BaseView2.ShownBaseId, BaseView2.ShownPlayer.Id, -1,
                    conv.Value.Product.ProductType, 1, 0, false, false, 0, buildingConfig.BuildingType, openLevel, false);
                var item = CreateProductionItem(conveyorModel);
                _productionList.Add(item);

                if (!Assets.Scripts.AstroLords.Config.AppGlobalVariables.MobileUI && _itemsContainerProduction != null)
                {
                    _itemsContainerProduction.GetComponent<UnicalColorUIToggleSectionBehaviour>().Add(item);
                }
            }

            // On desktop the last item is expanded, tweened open and checked, so one product's
            // details show on open. Last() needs at least one slot at the maximum level.
            if (!Assets.Scripts.AstroLords.Config.AppGlobalVariables.MobileUI)
            {
                _productionList.Last().GetComponent<UIButtonTween>().tweenTarget.SetActive(true);
                _productionList.Last().GetComponent<UIButtonTween>().tweenTarget.GetComponent<UITweener>().Play(true);
                _productionList.Last().GetComponent<UIToggle>().isChecked = true;
            }

            if (!Assets.Scripts.AstroLords.Config.AppGlobalVariables.MobileUI && _itemsContainerProduction != null)
            {
                _itemsContainerProduction.GetComponent<UITable>().repositionNow = true;
            }
        }


        var buildCost = _buildingConfig.GetLevelConfig(1).ProcessCosts[ProcessType.CONSTRUCTION];


        if (_containerBuff != null)
        {
            // The buff and production blocks exclude each other: production buildings get the
            // production block, all others the buff block.
            _containerBuff.gameObject.SetActive(!_buildingConfig.IsProductionBuilding);
        }

        if (_containerProduction != null)
        {
            _containerProduction.SetActive(_buildingConfig.IsProductionBuilding);
        }

        UpdateRequirements(_buildingConfig.BuildingType, 1);


        // Because of the toggle above, building icons are drawn only for non-production buildings,
        // and only when the container is active in the hierarchy.
        if (_containerBuff != null && _containerBuff.gameObject.activeInHierarchy)
        {
            _containerBuff.ShowBuildingIconsFor(BaseResourceContainer.Instance.GetBuildingGameObjectPrefab(buildingConfig.BuildingType));
        }

        // Only Capacity buffs and buffs of Undefined type reach the buffs view; every other type
        // is dropped.
        var allBuffs = buildingConfig.GetLevelConfig(1).GetBuffConfigsCopy();
        var capBuffs = new List<BuffConfig>();
        foreach (var buff in allBuffs)
        {
            if(buff.Type == BuffType.Capacity)
            {
                capBuffs.Add(buff);
            }
            else if (buff.Type == BuffType.Undefined)
            {
                capBuffs.Add(buff);
            }
        }
        _buffsView.Show(capBuffs);

        // These are the unbuffed level 1 values. The build click recomputes consumption with buffs
        // before deciding.
        var workersCons = buildingConfig.GetLevelConfig(1).WorkersConsumption;
        var energyCons = buildingConfig.GetLevelConfig(1).EnergyConsumption;
        _energyConsumption.UpdateResourceRequirement(EntityType.Energy, energyCons, BaseView2.ShownBaseId);
        _workersConsumption.UpdateResourceRequirement(EntityType.Worker, workersCons, BaseView2.ShownBaseId);
        if (_noConsumption != null)
        {
            // The no-consumption marker shows only when worker and energy consumption are both 0.
            _noConsumption.SetActive((workersCons == 0 && energyCons == 0));
        }

        // The table is repositioned after a short delay, after the two requirement views above
        // have been updated.
        MonoBehaviourInstance.RepositionAfterSmallDelay(_energyWorkersTable);
    }

    /// <summary>
    /// Evaluated on every read. It is true as soon as any science required for level 1 construction
    /// is not studied; an empty requirement list means not blocked.
    /// </summary>
    bool BuildingBlockedByScienceRequirements
    {
        get
        {
            var buildCost = _buildingConfig.GetLevelConfig(1).ProcessCosts[ProcessType.CONSTRUCTION];

            foreach (var req in buildCost.ScienceRequirements)
            {
                var blocked = !BaseService<ScienceService>.instance.Storage.IsScienceStudied(req.Name, req.Level);
                if (blocked)
                {
                    return true;
                }
            }

            return false;
        }
    }

    private IReadonlyConveyorModel GetBuildingConveyor()
    {
        return new ConveyorModel(
                    -1, BaseView2.ShownBaseId, BaseView2.ShownPlayer.Id, -1L,
                    _buildingConfig.BuildingType, ProcessType.CONSTRUCTION, 0, false,
                    false, 0, EntityType.None, 0, false);
    }

    private GameObject CreateProductionItem(IReadonlyConveyorModel conveyor)
    {
        // Each item is an activated clone of the hidden prefab, bound to the given conveyor.
        var productionItem = ClassUtils.Instantiate(_itemPrefabProduction, false) as ConveyorView;
        productionItem.gameObject.SetActive(true);
        productionItem.Init(conveyor, false);

        if (_itemsContainerProduction != null)
        {
            productionItem.transform.parent = _itemsContainerProduction;

            // On desktop each item gets a click message sent to the container's
            // onUnicalSectionClick, unless it already has one.
            if (!Assets.Scripts.AstroLords.Config.AppGlobalVariables.MobileUI && productionItem.gameObject.GetComponent<UIButtonMessage>() == null)
            {
                UIButtonMessage uiButtonMessage = (productionItem.gameObject.AddComponent<UIButtonMessage>());
                uiButtonMessage.target = _itemsContainerProduction.gameObject;
                uiButtonMessage.functionName = "onUnicalSectionClick";
                uiButtonMessage.trigger = UIButtonMessage.Trigger.OnClick;
            }
        }

        // Local scale and position are reset after reparenting, so the item sits at the
        // container's origin at unit scale.
        productionItem.transform.localScale = Vector3.one;
        productionItem.transform.localPosition = Vector3.zero;
        return productionItem.gameObject;
    }

    public void OnBuildClick()
    {
        // When building is not possible, a science block takes priority over missing resources.
        // Either case closes the window before showing its alert.
        if (!CanBeBuilt)
        {
            if (BuildingBlockedByScienceRequirements)
            {
                Close();
                PopUpController.Instance.showAlertWithMessageKey("{key:CONSTRUCTION_BUILDING_NEED_TO_UPGRADE_SCIENCE}: " + _requiredScienceName);
                return;
            }

            if (!_enoughResourcesForBuild)
            {
                Close();
                PopUpController.Instance.showAlertWithMessageKey(AppGlobalConstants.ErrorCodes.NotEnoughResources);
                return;
            }
        }
        else
        {
            Close();

            var cfg = BuildingConfig.GetBuildingModificationProductConfig(_buildingConfig.BuildingType, 0, ProcessType.CONSTRUCTION);

            BuffableInt workersConsumption;
            BuffableInt energyConsumption;
            // Consumption is recomputed with buffs for construction of this type on the shown
            // base, then compared with free workers and energy.
            ConveyorModel.GetConsumptionBuffables(cfg.WorkersConsumption, cfg.EnergyConsumption,
                BaseView2.ShownPlayer.Id, BaseView2.ShownBaseId, -1, _buildingConfig.BuildingType,
                _buildingConfig.BuildingType, ProcessType.CONSTRUCTION, out workersConsumption, out energyConsumption);

            _enoughWorkers = workersConsumption.Value <= BaseView2.ShownBase.FreeWorkers;
            _enoughEnergy = energyConsumption.Value <= BaseView2.ShownBase.FreeEnergy;

            // The buffable values are only needed for the comparison above and are destroyed once
            // read.
            workersConsumption.Destroy();
            energyConsumption.Destroy();

            var constructionCapacity = BaseView2.ShownBase.ConstructionLine.ConstructionLineCapacity;
            var constructionQueueCapacity = BaseView2.ShownBase.ConstructionLine.ConstructionQueueCapacity;
            var totalQueuesCapacity = constructionCapacity + constructionQueueCapacity;
            var inLineCount = BaseView2.ShownBase.ConstructionLine.BuildingsInLineCount;
            var inQueueCount = BaseView2.ShownBase.ConstructionLine.BuildingsInQueueCount;
            // Example: line capacity 2, queue capacity 3, 1 in line and 3 in queue give total 5
            // and free place 1. The line has room, so directBuild depends only on workers and
            // energy. haveFreeQueuePlace is false because 3 is not below 3.
            var freeQueuePlace =  totalQueuesCapacity - inQueueCount - inLineCount;
            var haveFreeConstructionQueue = freeQueuePlace > 0 ? true : false;
            var haveFreeConstructionLine = constructionCapacity > inLineCount;
            var haveFreeBuildingQueuePlace = haveFreeConstructionLine && haveFreeConstructionQueue;
            var haveFreeQueuePlace = haveFreeConstructionQueue && constructionQueueCapacity > inQueueCount;

            bool directBuild = _enoughWorkers && _enoughEnergy && haveFreeBuildingQueuePlace ? true : false;

            //Check queue place
            if (directBuild || haveFreeQueuePlace)
            {
                ShowNotEnoughWorkersEnergyForConstructionAlert(_enoughWorkers, _enoughEnergy);
            }
            else if (!directBuild && !haveFreeQueuePlace)
            {
                PopUpController.Instance.showAlertWithMessageKey("CONSTRUCTION_BUILDING_NOT_ENOUGH_CONSTRUCTION_QUEUE");
                return;
            }

            // Placement on the asteroid starts after every check has passed; the window is already
            // closed by then.
            BaseView2.ShownBaseAsteroidModel.SetNewBuildingPositioning(_buildingConfig.BuildingType);
        }
    }
    /// <summary>
    /// Chooses between energy-only, workers-and-energy and workers-only messages, and shows nothing
    /// when both are enough. Example: enoughWorkers false, enoughEnergy true and the default flag
    /// give the workers-only queue message.
    /// </summary>
    public static void ShowNotEnoughWorkersEnergyForConstructionAlert(bool enoughWorkers, bool enoughEnergy, bool showWillBeAddedToQueue = true)
    {
        if (enoughWorkers)
        {
            if (!enoughEnergy)
            {
                if (!showWillBeAddedToQueue)
                {
                    PopUpController.Instance.showAlertWithMessageKey(notEnoughEnergyAlertKey);
                }
                else
                {
                    PopUpController.Instance.showAlertWithMessageKey(notEnoughEnergyToQueueAlertKey);
                }
            }
        }
        else if (!enoughEnergy)
        {
            if (!showWillBeAddedToQueue)
            {
                PopUpController.Instance.showAlertWithMessageKey(notEnoughWorkersEnergyAlertKey);
            }
            else
            {
                PopUpController.Instance.showAlertWithMessageKey(notEnoughWorkersEnergyToQueueAlertKey);
            }
        }
        else
        {
            if (!showWillBeAddedToQueue)
            {
                PopUpController.Instance.showAlertWithMessageKey(notEnoughWorkersAlertKey);
            }
            else
            {
                PopUpController.Instance.showAlertWithMessageKey(notEnoughWorkersToQueueAlertKey);
            }
        }
    }

    private void UpdateRequirements(EntityType type, int level)
    {
        // With no level config for the type and level, it logs a warning and closes all popups,
        // leaving the resource flag unchanged.
        var cfg = Assets.Scripts.Clean.Configuration.BasesConfig.Instance.GetBuildingLevelConfig(type, level);
        if (cfg == null)
        {
            UnityEngine.Debug.LogWarning(string.Format("No upgrade config for building of type {0} level {1}", type, level));
            Close();
            return;
        }

        BuildingLevelConfig upgCfg = BuildingConfig.GetLevelConfigForProcess(_buildingConfig.BuildingType, 0, ProcessType.CONSTRUCTION);

        var minerals = upgCfg.ProcessCosts[ProcessType.CONSTRUCTION].Price.GetQuantityInEntityType(EntityType.Minerals);
        var credits = upgCfg.ProcessCosts[ProcessType.CONSTRUCTION].Price.GetQuantityInEntityType(EntityType.Credits);
        var microchips = upgCfg.ProcessCosts[ProcessType.CONSTRUCTION].Price.GetQuantityInEntityType(EntityType.Microchip);

        // All three currencies from the construction price must be covered by the shown base for
        // the flag to be true.
        _enoughResourcesForBuild = BaseView2.ShownBase.EnoughResources(EntityType.Minerals, minerals) && 
            BaseView2.ShownBase.EnoughResources(EntityType.Credits, credits) &&
            BaseView2.ShownBase.EnoughResources(EntityType.Microchip, microchips);

        _resourceRequirementsView.Init(type, level);
    }

    /// <summary>
    /// Buildable only with enough resources and no missing science; the science part is
    /// re-evaluated on every read.
    /// </summary>
    bool CanBeBuilt { get { return _enoughResourcesForBuild && !BuildingBlockedByScienceRequirements; } }

    public void OnInstantCompleteClick()
    {
        Debug.Log("complete for deuterium");
    }
    /// <summary>
    /// Closes every open popup, not only this window.
    /// </summary>
    public void Close()
    {
        PopUpController.Instance.closeAllPopups();
    }

    /// <summary>
    /// Opens the build popup prefab and returns its window; the caller then fills it through
    /// Initialize.
    /// </summary>
    public static UIBuildWindow Show()
    {
        return PopUpController.Instance.showPopUp("Base/Buildings/BuildBuilding").GetComponent<UIBuildWindow>();
    }

    /// <summary>
    /// Cancel closes every popup and returns to the construction window.
    /// </summary>
    public void OnCancelPressed()
    {
        Close();
        UIConstructionWindow.Show();
    }
}
