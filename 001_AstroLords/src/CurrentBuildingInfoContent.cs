/*
 * Shows the info panel for a building and refreshes its buff panels. ShowBuildingInfo reduces the
 * type to its branch root and switches off every info panel, every buff icon and label, and the
 * scrollbar. It then switches on the panel for that root and records it in _activeInfo, which Hide
 * later switches off. The instance that ran Awake last becomes the static Instance.
 */
using UnityEngine;
using System.Collections.Generic;


public class CurrentBuildingInfoContent : MonoBehaviour
{
    /// <summary>
    /// Panel switched on by the last Show… helper and switched off by Hide; while it is still null,
    /// Hide does nothing.
    /// </summary>
    GameObject _activeInfo;

    [SerializeField]
    GameObject EnergyProduction;
    [SerializeField]
    GameObject MineCrystalProduction;
    [SerializeField]
    GameObject Science;
    [SerializeField]
    GameObject Academy;
    [SerializeField]
    GameObject MDIWeaponryProduction;
    [SerializeField]
    GameObject StarbaseSupportInfo;
    [SerializeField]
    GameObject NanoProduction;
    [SerializeField]
    GameObject ArmoryInfo;
    [SerializeField]
    GameObject MinibotsWarehouseInfo;
    [SerializeField]
    GameObject _scrollbar;
    [SerializeField]
    List<FilteredBuffsPanel> _buffsPanels;

    /// <summary>
    /// Every ShowBuildingInfo call hides all of these icons and labels, and nothing in this class
    /// switches them back on.
    /// </summary>
    public List<UILabel> BuffsValuesLabels = new List<UILabel>();
    public List<UISprite> BuffsIcons = new List<UISprite>();

    /// <summary>
    /// Set in Awake, so it is null before any instance has awoken and refers to the most recently
    /// awakened one afterwards.
    /// </summary>
    public static CurrentBuildingInfoContent Instance { get; private set; }

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
    }

    void Update()
    {
    }

    public void Hide()
    {
        if (_activeInfo == null)
            return;
        _activeInfo.SetActive(false);
    }

    public void ShowBuildingInfo(EntityType buildingType)
    {
        // Every type in a branch is replaced by the branch root, so the switch below only needs
        // cases for root types.
        buildingType = BaseLogic.BuildingConfig.GetBranchRoot(buildingType);
        // Everything is switched off first so that at most one info panel stays visible; a type
        // with no case below leaves every panel and the scrollbar hidden.
        EnergyProduction.SetActive(false);
        MineCrystalProduction.SetActive(false);
        Science.SetActive(false);
        Academy.SetActive(false);
        MDIWeaponryProduction.SetActive(false);
        StarbaseSupportInfo.SetActive(false);
        NanoProduction.SetActive(false);
        ArmoryInfo.SetActive(false);
        MinibotsWarehouseInfo.SetActive(false);

        BuffsIcons.ForEach(x => x.gameObject.SetActive(false));
        BuffsValuesLabels.ForEach(x => x.gameObject.SetActive(false));
        _scrollbar.SetActive(false);

        switch (buildingType)
        {
            case EntityType.PowerPlant:
                ShowPowerPlantInfo();
                _scrollbar.SetActive(true);
                break;

            // Warehouse is shown with the armory panel.
            case EntityType.Warehouse:
                ShowArmoryInfo();
                _scrollbar.SetActive(true);
                break;


            case EntityType.MinibotsWarehouse:
                ShowMinibotsWarehouseInfo();
                _scrollbar.SetActive(true);
                break;
            case EntityType.Mine:
                ShowMineInfo();
                _scrollbar.SetActive(true);
                break;
            case EntityType.Academy:
                ShowAcademyInfo();
                _scrollbar.SetActive(true);
                break;
            case EntityType.WeaponProductionSupport:
                ShowMDIInfo();
                _scrollbar.SetActive(true);
                break;
            case EntityType.Laboratory:
                ShowScienceInfo();
                _scrollbar.SetActive(true);
                break;
            case EntityType.StarbaseSupport:
                ShowOplotnfo();
                _scrollbar.SetActive(true);
                break;

            // MainBuilding gets the scrollbar but no info panel, and _activeInfo keeps whichever
            // panel was recorded before.
            case EntityType.MainBuilding:
                _scrollbar.SetActive(true);
                break;
        }
        UpdateView();
    }

    void ShowPowerPlantInfo()
    {
        EnergyProduction.SetActive(true);
        _activeInfo = EnergyProduction;
    }
    void ShowArmoryInfo()
    {
        ArmoryInfo.SetActive(true);
        _activeInfo = ArmoryInfo;
    }

    void ShowMinibotsWarehouseInfo()
    {
        MinibotsWarehouseInfo.SetActive(true);
        _activeInfo = MinibotsWarehouseInfo;
    }

    void ShowMineInfo()
    {
        MineCrystalProduction.SetActive(true);
        _activeInfo = MineCrystalProduction;
    }

    void ShowScienceInfo()
    {
        Science.SetActive(true);
        _activeInfo = Science;
    }

    void ShowAcademyInfo()
    {
        Academy.SetActive(true);
        _activeInfo = Academy;
    }

    void ShowMDIInfo()
    {
        MDIWeaponryProduction.SetActive(true);
        _activeInfo = MDIWeaponryProduction;
    }
    void ShowOplotnfo()
    {
        StarbaseSupportInfo.SetActive(true);
        _activeInfo = StarbaseSupportInfo;
    }

    void ShowNanoProduction()
    {
        NanoProduction.SetActive(true);
        _activeInfo = NanoProduction;
    }

    /// <summary>
    /// Only buff panels active in the hierarchy are refreshed, so those under an info panel that
    /// was just switched off are skipped.
    /// </summary>
    public void UpdateView()
    {
        foreach (var panel in _buffsPanels)
            if(panel.gameObject.activeInHierarchy)
                panel.UpdateView();
    }
}
