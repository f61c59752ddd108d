/*
 * Popup that lists buildable buildings on three tabs: Resource, Producing and Enhancement.
 * RespawnItems filters the config list by the shown tab, reuses or creates one preview per match
 * in a pooled list and hides any left over. Reposition then lays out the container 0.1 seconds
 * later. Tab presses and science storage updates while enabled both rebuild the list. Instance is
 * set only while the window is enabled, and Show opens it only for the current player's own base.
 */
using Assets.Scripts.Clean.Configuration;
using AstroLords.Services;
using BaseLogic;
using System.Linq;
using System.Collections.Generic;
using AstroLords.Player;
using UnityEngine;

/// <summary>
/// Base Constructions Window.
/// </summary>
public class UIConstructionWindow : MonoBehaviour
{
    /// <summary>
    /// Template for each preview; OnEnable hides it so only the clones appear in the list.
    /// </summary>
    [SerializeField]
    private GameObject _prefabBuilding;

    [SerializeField]
    private Transform _itemsContainer;

    [SerializeField]
    private UIDraggablePanel _draggablePanel;

    /// <summary>
    /// Indexed by the Tab enum value (Resource 0, Producing 1, Enhancement 2), so the list order
    /// must match the enum order.
    /// </summary>
    [SerializeField]
    private List<GameObject> _tabBacks;

    /// <summary>
    /// Starts as Resource, the enum's zero value, and keeps the last chosen tab when the window is
    /// disabled and enabled again.
    /// </summary>
    private Tab _shownTab;

    private enum Tab
    {
        Resource,
        Producing,
        Enhancement
    }

    /// <summary>
    /// Pool of previews reused across respawns; it only grows, and entries past the number used are
    /// deactivated instead of destroyed.
    /// </summary>
    private List<UIBuildingPreview> buildingPreviews;

    /// <summary>
    /// Instance of <see cref="UIConstructionWindow"/>
    /// </summary>
    /// <value>The instance.</value>
    public static UIConstructionWindow Instance { get; private set; }

    /// <summary>
    /// Shows the resource buildings tab.
    /// </summary>
    public void OnResourceTabPressed()
    {
        SetTab(Tab.Resource);
    }

    /// <summary>
    /// Shows the production buildings tab.
    /// </summary>
    public void OnProducingTabPressed()
    {
        SetTab(Tab.Producing);
    }

    /// <summary>
    /// Shows the enhancement buildings tab.
    /// </summary>
    public void OnEnhancementTabPressed()
    {
        SetTab(Tab.Enhancement);
    }

    private void SetTab(Tab tab)
    {
        // Must be stored before RespawnItems, because its filter reads _shownTab.
        _shownTab = tab;
        for (int i = 0; i < _tabBacks.Count; i++)
        {
            // E.g. Producing (1) activates _tabBacks[1] and deactivates every other entry.
            _tabBacks[i].SetActive((int)tab == i);
        }
        RespawnItems();
    }

    private void Reposition()
    {
        // Layout runs 0.1 seconds later, not at once, so the container is rechecked for null in
        // case the window was destroyed meanwhile.
        MonoBehaviourInstance.ExecuteAfterDelay(0.1F, () =>
        {
            if (_itemsContainer == null) return;

            UIGrid grit = _itemsContainer.GetComponent<UIGrid>();
            if (grit != null)
            {
                // Repositions now and also sets repositionNow, so the grid repositions again on
                // its next update.
                grit.Reposition();
                grit.repositionNow = true;
            }

            UITable uiTable = _itemsContainer.GetComponent<UITable>();
            if (uiTable != null)
            {
                uiTable.Reposition();
                uiTable.repositionNow = true;
            }

            if (_draggablePanel != null)
            {
                // Returns the scroll panel to its start so the list begins from its first item.
                _draggablePanel.ResetPosition();
            }

        });
    }

    // Use this for initialization
    protected void Start()
    {
        // Queues another delayed layout once the component starts.
        Reposition();
    }

    void OnEnable()
    {
        _prefabBuilding.gameObject.SetActive(false);
        // Published for other code while enabled; OnDisable clears it.
        Instance = this;
        RespawnItems();

        // Removed again in OnDisable and OnDestroy; removing a handler that is not subscribed does
        // nothing, so the second removal is harmless.
        ScienceService.OnScienceStorageUpdated += OnScienceUpdated;
    }

    void OnDisable()
    {
        Instance = null;
        ScienceService.OnScienceStorageUpdated -= OnScienceUpdated;
    }

    void OnDestroy()
    {
        ScienceService.OnScienceStorageUpdated -= OnScienceUpdated;
    }


    private void OnScienceUpdated()
    {
        RespawnItems();
    }


    private void RespawnItems()
    {
        IEnumerable<BuildingConfig> buildings = BasesConfig.Instance.GetBuildingsListCopy();

        if (buildingPreviews == null)
        {
            buildingPreviews = new List<UIBuildingPreview>();
        }

        int index = 0;
        // index counts only the buildings on the shown tab, so matches fill pool slots 0..n-1 in
        // config order; e.g. two matches reuse or create previews 0 and 1.
        foreach (BuildingConfig building in buildings.Where(building => building.IsBuildable))
        {
            if (GetBuildingTab(building.BuildingType) != _shownTab)
            {
                continue;
            }

            CreateOrUpdateItem(building, index);

            index++;
        }

        // Hides previews left from an earlier tab that had more items.
        for (var i = index; i < buildingPreviews.Count; i++)
        {
            buildingPreviews[i].gameObject.SetActive(false);
        }

        Reposition();
    }

    private Tab GetBuildingTab(EntityType buildingType)
    {
        // Production is checked first, so a production building lands on Producing even if its
        // type is listed in the switch below.
        if (BuildingConfig.GetBuildingConfig(buildingType).IsProductionBuilding)
        {
            return Tab.Producing;
        }

        // These four types go to Enhancement; every other non-production type goes to Resource.
        switch (buildingType)
        {
            case EntityType.Laboratory:
            case EntityType.Academy:
            case EntityType.WeaponProductionSupport:
            case EntityType.StarbaseSupport:
                return Tab.Enhancement;
            default:
                return Tab.Resource;
        }
    }

    private UIBuildingPreview CreateOrUpdateItem(BuildingConfig inBuildingConfig, int ind)
    {
        UIBuildingPreview preview;
        // Reuses the pooled preview at this slot if there is one, otherwise clones the template
        // and appends it to the pool.
        if (buildingPreviews.Count > ind)
        {
            preview = buildingPreviews[ind];
        }
        else
        {
            preview = (ClassUtils.Instantiate(_prefabBuilding, false) as GameObject).GetComponent<UIBuildingPreview>();
            buildingPreviews.Add(preview);
        }

        preview.gameObject.SetActive(true);
        preview.name = ind.ToString();
        // Setting transform.parent keeps the world transform, so scale and local z are reset below
        // to fit inside the container.
        preview.transform.parent = _itemsContainer;

        preview.InitializeConstruction(inBuildingConfig.BuildingType);

        preview.transform.localScale = Vector3.one;
        Vector3 pos = preview.transform.localPosition;
        pos.z = 0;
        preview.transform.localPosition = pos;

        return preview;
    }

    /// <summary>
    /// Closes the Construction Window.
    /// </summary>
    public void Close()
    {
        // Closing goes through the popup controller, not by deactivating this object.
        PopUpController.Instance.closePopup();
    }

    /// <summary>
    /// Responsible for the building panel that appears after clicking on the constructer window
    /// </summary>
    /// <param name="building"></param>
    public void OnBuildingClick(EntityType building)
    {
        // Opens the build window and fills it with the config of the building that was clicked.
        var dialog = UIBuildWindow.Show();
        dialog.Initialize(BuildingConfig.GetBuildingConfig(building));
    }

    /// <summary>
    /// Shows <see cref="UIConstructionWindow"/>
    /// </summary>
    public static void Show()
    {
        // Does nothing while another player's base is shown.
        if (BaseView2.ShownPlayer != PlayerModel.CurrPlayer)
        {
            return;
        }
        PopUpController.Instance.showPopUp("Base/Buildings/SelectBuilding");
    }
}
