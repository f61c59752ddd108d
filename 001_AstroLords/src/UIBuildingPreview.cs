/*
 * Fills one building card in a build or branch list: name, picture, conveyor product icons and a
 * blackout listing science still to study. InitializeConstruction shows a type at level 1.
 * InitializeChangeBranch shows a branch at a given level, keeping the branch root as Configuration
 * and the chosen branch as BranchConfiguration. Both go through Initialize, whose flag decides
 * whether BlackoutAndShowRequirements checks the CONSTRUCTION or CHANGE_BRANCH cost. Click
 * handlers read BranchConfiguration to learn what was picked.
 */
using AstroLords.Buildings.View;
using AstroLords.Domain;
using AstroLords.Services;
using AstroLords.Tutorial;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.Datatypes;
using BaseLogic;
using System.Collections.Generic;
using UnityEngine;

public class UIBuildingPreview : MonoBehaviour
{
    [SerializeField]
    private UILabel _name;
    [SerializeField]
    private UISprite _buildingPreview;

    [SerializeField]
    private UISprite _icoGlow;

    [SerializeField]
    private UIGrid _reuirementsGrid;
    [SerializeField]
    private GameObject _scienceRequirementPrefab;
    [SerializeField]
    private GameObject _scienceMissingBlackout;
    /// <summary>
    /// Created on the first unmet requirement and reused for later ones. With several unmet
    /// sciences, its labels end up showing the last one in the list.
    /// </summary>
    private GameObject _scienceRequirementsView;

    [SerializeField]
    private TutorialControl _control;
    [SerializeField]
    private UITable _itemPrefabTable;
    [SerializeField]
    private EntityTypeView _itemPrefabProduction;

    public BuildingConfig Configuration
    {
        get;
        private set;
    }

    public BuildingConfig BranchConfiguration
    {
        get;
        private set;
    }

    private int _level;
    /// <summary>
    /// True for construction, false for a branch change. It selects the process type and the level
    /// used to read costs.
    /// </summary>
    private bool _constructionOrChangeBranch;
    List<EntityTypeView> _shownConveyors = new List<EntityTypeView>();

    public void InitializeChangeBranch(EntityType buildingType, int level)
    {
        Initialize(buildingType, level, false);
    }

    public void InitializeConstruction(EntityType buildingType)
    {
        Initialize(buildingType, 1, true);
    }

    private void Initialize(EntityType buildingType, int level, bool constructionOrChangeBranch)
    {
        _level = level;
        _constructionOrChangeBranch = constructionOrChangeBranch;
        
        if(_constructionOrChangeBranch)
        {
            Configuration = Assets.Scripts.Clean.Configuration.BasesConfig.Instance.GetBuildingConfig(buildingType);
            BranchConfiguration = Configuration;
        }
        else
        {
            // In branch mode, costs come from the branch root's config, while the name, tutorial
            // names and conveyors come from the chosen branch.
            Configuration = Assets.Scripts.Clean.Configuration.BasesConfig.Instance.GetBuildingConfig(BaseLogic.BuildingConfig.GetBranchRoot(buildingType));
            BranchConfiguration = Assets.Scripts.Clean.Configuration.BasesConfig.Instance.GetBuildingConfig(buildingType);
        }
        

        if (_name != null)
        {
            _name.text = AstroLordsLocalization.getFormat("CURRENTBUILDING_{0}_TITLE", Entity.EntityTypeToName(BranchConfiguration.BuildingType));
        }

        if (_buildingPreview != null)
        {
            // Construction sets the sprite name directly; branch mode lets AtlasManager set the
            // picture at level 1.
            if(_constructionOrChangeBranch)
            {
                 _buildingPreview.spriteName = AtlasManager.GetBuildingPictureName(buildingType);
            }
            else
            {
                AtlasManager.SetBuildingPicture(_constructionOrChangeBranch ? buildingType : buildingType, 1, _buildingPreview);
            }
            _buildingPreview.MakePixelPerfect();
        }


        BlackoutAndShowRequirements();

        // The template is hidden after BlackoutAndShowRequirements. The clone made from it was set
        // active on its own, so it stays visible.
        _scienceRequirementPrefab.SetActive(false);

        // The glow is switched on only for StarbasePremium.
        if (_icoGlow != null && buildingType == EntityType.StarbasePremium)
        {
            _icoGlow.gameObject.SetActive(true);
        }
        // Tutorial names use the branch type, for example BUILD_ followed by the type name and
        // _BUTTON.
        TutorialControl.SetTutorialControlName(BranchConfiguration.BuildingType.ToString(), transform);
        TutorialControl.SetTutorialShowableName(string.Format("BUILD_{0}_BUTTON", BranchConfiguration.BuildingType.ToString()), transform);

        if(_itemPrefabProduction != null)
        {
            _itemPrefabProduction.gameObject.SetActive(false);
        }

        // Conveyor icons use the slots of the branch's maximum level.
        var interBuildingLogisticCfg = BranchConfiguration.GetLevelConfig(BranchConfiguration.MaxLevel);
        AppUtils.AdjustViewsCount(_shownConveyors, _itemPrefabTable.gameObject, _itemPrefabProduction, interBuildingLogisticCfg.ConveyorSlots.Count, true, 0);
        int cnt = 0;
        foreach(var t in interBuildingLogisticCfg.ConveyorSlots.Keys)
        {
            // Views are filled from the back. With 3 slots, the first key goes to view 2, the
            // second to view 1 and the third to view 0, so the table lists slots in reverse key
            // order.
            _shownConveyors[interBuildingLogisticCfg.ConveyorSlots.Count - cnt - 1].Init(t);
            cnt++;
        }

        MonoBehaviourInstance.RepositionAfterSmallDelay(_itemPrefabTable);

    }

    void BlackoutAndShowRequirements()
    {
        var proc = _constructionOrChangeBranch ? ProcessType.CONSTRUCTION : ProcessType.CHANGE_BRANCH;
        // Construction reads costs at the given level, while a branch change reads the level below
        // because the card was given the next level. Example: a level 3 building passes 4, and the
        // CHANGE_BRANCH cost comes from the root's level 3 config.
        var buildCost = Configuration.GetLevelConfig(_constructionOrChangeBranch ? _level : (_level - 1)).ProcessCosts[proc];

        bool blocked = false;
        for (int i = 0; i < buildCost.ScienceRequirements.Count; i++)
        {
            ProductConfig.ScienceRequirementsForProduct scienceNeeded = buildCost.ScienceRequirements[i];
            string scienceName = scienceNeeded.Name;
            int scienceLevel = scienceNeeded.Level;
            AstroLords.Domain.TreeScienceType category = scienceNeeded.Category;
            // A requirement counts as met only when the science service and its storage both exist
            // and report it studied. If either is missing, the card is blocked.
            if ((BaseService<ScienceService>.instance != null) && (BaseService<ScienceService>.instance.Storage != null) && BaseService<ScienceService>.instance.Storage.IsScienceStudied(scienceName, scienceLevel))
            {
                continue;
            }
            blocked = true;
            if (_scienceRequirementsView == null)
            {
                _scienceRequirementsView = ClassUtils.Instantiate(_scienceRequirementPrefab, true) as GameObject;
            }
            _scienceRequirementsView.transform.parent = _reuirementsGrid.transform;
            _scienceRequirementsView.transform.localScale = Vector3.one;
            _scienceRequirementsView.transform.localPosition = Vector3.zero;
            _scienceRequirementsView.transform.localRotation = Quaternion.identity;
            _scienceRequirementsView.gameObject.SetActive(true);
            for (int j = 0; j < _scienceRequirementsView.transform.childCount; j++)
            {
                UILabel label = _scienceRequirementsView.transform.GetChild(j).GetComponent<UILabel>();
                if (label != null)
                {
                    label.text = string.Format("{0} {1}", AstroLordsLocalization.getValue("CONSTRUCTION_RESEARCH_SCIENCE_REQUIREMENT"), scienceNeeded.GetScienceInfo().GetLocalizedTitleWithLevel());
                }
            }
        }
        if (_reuirementsGrid != null)
        {
            _reuirementsGrid.Reposition();
        }

        if (_scienceMissingBlackout != null)
        {
            // Shown when at least one requirement is unmet, hidden otherwise.
            _scienceMissingBlackout.SetActive(blocked);
        }
    }

    public void OnClick()
    {
        // The click reports the chosen building's type. In branch mode that is the chosen branch,
        // not the branch root.
        UIConstructionWindow.Instance.OnBuildingClick(BranchConfiguration.BuildingType);
    }
}
