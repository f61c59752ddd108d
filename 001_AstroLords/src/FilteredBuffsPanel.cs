/*
 * Lists, for the shown base or building, the player buffs that match a set of configured filter
 * templates, with one panel per buff source and a running total. Load turns each template into a
 * Buff through ConvertFilter and collects these as match targets. In building mode it can also
 * write a per-filter value into the current building info labels. It then passes every player
 * buff, plus an optional asteroid energy entry, to ShowBuff. ShowBuff spawns or merges panels and
 * adds to _buffTotalPercent and _buffTotalValue, which Load resets first and writes to the total
 * label last.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AstroLords.Buffs;
using AstroLords.Buildings.View;
using AstroLords.Player;
using UnityEngine;

using AstroLords.Domain.Account;


public class FilteredBuffsPanel : FilteredPanel
{
    /// <summary>
    /// Filter templates with {0}, {1} and {2} placeholders, filled by ConvertFilter. A template's
    /// position also indexes _entityPicForPredicates and the building info labels and icons.
    /// </summary>
    public List<string> _filterPredicates;
    /// <summary>
    /// Sprite names matched to _filterPredicates by index. It may be shorter than that list, and
    /// every read of it is guarded by a count check.
    /// </summary>
    public List<string> _entityPicForPredicates;

    /// <summary>
    /// Sums of multiplier buffs and of flat additions for the buffs shown. Load resets both,
    /// ShowBuff adds to them, and BuffConfig.GetShownValue combines them for _buffTotalLabel.
    /// </summary>
    protected float _buffTotalPercent = 0;
    protected float _buffTotalValue = 0;
    [SerializeField]
    protected UILabel _buffTotalLabel;
    [SerializeField]
    private bool _showAsteroidEnergy = false;
    /// <summary>
    /// Borrowed from CurrentBuildingInfoContent in Load and never reset there, so they keep the
    /// lists from an earlier Load even when the current one skips the assignment.
    /// </summary>
    private List<UILabel> _buffsValuesLabels;
    private List<UISprite> _buffsIcons;
    [SerializeField]
    protected bool _lookInBuildings = true;
    [SerializeField]
    private bool _showPausedBuildings = true;

    private void OnEnable()
    {
        Load();
    }

    public void UpdateView()
    {
        Load();
    }

    /// <summary>
    /// Fills the template as {0} = shown base id, {1} = shown building id and {2} = its entity type
    /// name. With no building popup open, {1} becomes -1 and {2} becomes the name for
    /// EntityType.None.
    /// </summary>
    protected virtual string ConvertFilter(string filter)
    {
        long buildingId = -1;
        EntityType entityType = EntityType.None;
        if (BuildingPopup.ShownBuilding != null)
        {
            buildingId = BuildingPopup.ShownBuilding.Id;
            entityType = BuildingPopup.ShownBuilding.BuildingType;
        }

        return string.Format(filter, BaseView2.ShownBaseId, buildingId, Entity.EntityTypeToName(entityType));
    }

    public override void Load()
    {
        // Alien players get no list, and the panels and totals from an earlier Load stay
        // untouched.
        if (BaseView2.ShownPlayer.IsAlien)
            return;

        ClearItems();
        _buffTotalPercent = 0;
        _buffTotalValue = 0;

        if (_lookInBuildings && CurrentBuildingInfoContent.Instance != null)
        {
            _buffsValuesLabels = CurrentBuildingInfoContent.Instance.BuffsValuesLabels;
            _buffsIcons = CurrentBuildingInfoContent.Instance.BuffsIcons;
        }

        // find total buffs:
        Dictionary<BuffConfig.MacrosPredicate, long> predicates = new Dictionary<BuffConfig.MacrosPredicate, long>();
        // Collects the filter buffs in template order, so ShowBuff's counter lines up with
        // _entityPicForPredicates.
        List<Buff> showedBuffs = new List<Buff>();
        foreach (string filter in _filterPredicates)
        {
            BuffConfig buffConfig = new BuffConfig(ConvertFilter(filter));
            // The same empty predicate dictionary is passed for every filter.
            Buff checkedBuff = new Buff(buffConfig, predicates);
            showedBuffs.Add(checkedBuff);

            // show static values, which are not in player buffs
            int constValue = 0;
            // These buffs also have a base value taken from the base or ship config, which the
            // player buff list does not contain. That base value becomes the starting value of the
            // BuffableInt below.
            if (buffConfig.Name == "CAPACITY")
            {
                Dictionary<EntityCategory, int> capacities = Assets.Scripts.Clean.Configuration.BasesConfig.Instance.GetBaseConfig(BaseView2.ShownBase.Type).MaxCapacityDictionary;
                // The CATEGORY constant from the filter is parsed as an EntityCategory name and
                // used to look up the base type's capacity. Enum.Parse throws if the text is not a
                // name, and the lookup throws if the category has no entry.
                constValue = capacities[(EntityCategory)Enum.Parse(typeof (EntityCategory), buffConfig.GetConstantValue(BuffConfig.MacrosPredicate.CATEGORY).ToString())];
            }
            if (buffConfig.Name == "RESEARCH_POINTS_GENERATION")
                constValue = Assets.Scripts.Clean.Configuration.BasesConfig.Instance.GetBaseConfig(BaseView2.ShownBase.Type).ResearchPointsGeneration;
            if (buffConfig.Name == "ENERGY_GENERATION")
                constValue =
                    Assets.Scripts.Clean.Configuration.BasesConfig.Instance.GetBaseConfig(BaseView2.ShownBase.Type).
                        EnergyGeneration;
            if (buffConfig.Name == "WEAPON_LIMIT")
            {
                constValue = AstroLords.Configs.ConfigController.Instance.getConfig<AstroLords.Domain.ShipsConfig>().Ships[AstroLords.Domain.ShipType.STARBASE].WeaponLimit;
            }
                

            // IndexOf returns the first match, so two identical template strings write to the same
            // label. The check keeps the index inside the label list, but it does not check
            // _buffsIcons.
            if (_buffsValuesLabels != null && _buffsValuesLabels.Count > _filterPredicates.IndexOf(filter))
            {
                int index = _filterPredicates.IndexOf(filter);
                _buffsValuesLabels[index].gameObject.SetActive(true);
                var checkedBuffPredicates = new Dictionary<BuffConfig.MacrosPredicate, long>();
                // Checking only base values (building does not have efffect before upgrading)
                for (int i = 0; i < checkedBuff.Config.PredicatesCount; i++)
                {
                    BuffConfig.MacrosPredicate predicate = checkedBuff.Config.GetPredicate(i);
                    // Records each predicate of the filter buff with its value, so the BuffableInt
                    // below is scoped to the same base and building.
                    checkedBuffPredicates.Add(predicate, checkedBuff.GetValueByMacrosPredicate(predicate));
                }
                // The label shows constValue after the current player's buffs matching those
                // predicates are applied. For buffs outside the four named cases, the starting
                // value is 0.
                _buffsValuesLabels[index].text = new BuffableInt(constValue, buffConfig.Name, PlayerModel.CurrPlayer.Id, new PredicatesCollection(checkedBuffPredicates)).Value.ToString();
                if (_entityPicForPredicates.Count > index)
                {
                    // Assumes _buffsIcons is at least as long as the label list.
                    _buffsIcons[index].spriteName = _entityPicForPredicates[index];
                    _buffsIcons[index].gameObject.SetActive(true);
                }
                else
                {
                    _buffsIcons[index].gameObject.SetActive(false);
                }
                    
            }
        }
        // get buff that are for shown base or for shown building:
        foreach (Buff checkedBuff in BaseView2.ShownPlayer.Buffs.GetBuffs())
            ShowBuff(checkedBuff, showedBuffs);

        // for energy generation show building bonus - asteroids
        if (_showAsteroidEnergy)
        {
            // A synthetic buff whose descriptor is the asteroid itself, so the base type's own
            // energy generation appears as its own row. The ${BASE_ID} macro is resolved from
            // predicatesAsteroid.
            BuffsContainer asteroidEnergyBuff = new BuffsContainer(
                "/BASE_ID/${BASE_ID}/ENERGY_GENERATION/",
                Assets.Scripts.Clean.Configuration.BasesConfig.Instance.GetBaseConfig(BaseView2.ShownBase.Type)
                    .EnergyGeneration,
                0f,
                new AsteroidDescriptor(new System.Collections.ArrayList()
                {
                    BaseView2.ShownBase.Name,
                    BaseView2.ShownBase.Type.ToString()
                }));
            Dictionary<BuffConfig.MacrosPredicate, long> predicatesAsteroid = new Dictionary<BuffConfig.MacrosPredicate, long>();
            predicatesAsteroid.Add(BuffConfig.MacrosPredicate.BASE_ID, BaseView2.ShownBaseId);
            Buff checkedBuff = new Buff(asteroidEnergyBuff, predicatesAsteroid);
            // Goes through the same filter matching as the player buffs, so it appears only if it
            // intersects one of the filter buffs.
            ShowBuff(checkedBuff, showedBuffs);

        }

        // Asks whichever NGUI layout component is present to lay the new rows out again.
        if (gameObject.GetComponent<UIGrid>() != null)
        {
            gameObject.GetComponent<UIGrid>().repositionNow = true;
        }
        if (gameObject.GetComponent<UITable>() != null)
        {
            gameObject.GetComponent<UITable>().repositionNow = true;
        }

        if (_buffTotalLabel != null)
            _buffTotalLabel.text = BuffConfig.GetShownValue(_buffTotalPercent, _buffTotalValue);
        if (_tableRefresh != null)
            _tableRefresh.RepositionTable();
    }

    /// <summary>
    /// Shows checkedBuff only if it intersects one of buffFilters and its apply order suits the
    /// panel's mode. The first intersecting filter supplies the icon by position. A panel is
    /// spawned or merged, and the totals grow only when a new panel was created.
    /// </summary>
    protected void ShowBuff(Buff checkedBuff, List<Buff> buffFilters)
    {
        // Buffs without a descriptor have no source to title a row. Limit-order buffs are skipped.
        if (checkedBuff.Descriptor == null || checkedBuff.Config.Order == BuffApplyOrder.Limit)
            return;

        bool isInBuildingBuffs = _lookInBuildings;
        bool intesectionExists = false;
        Buff intersectedBuff = null;
        string entityIconNameForBuff = String.Empty;
        int counter = 0;
        foreach (Buff buff in buffFilters)
        {
            if (checkedBuff.IntersectionExists(buff))
            {
                intesectionExists = true;
                intersectedBuff = buff;
                // The counter equals the matched filter's index in showedBuffs. Past the end of
                // the sprite list, the icon name stays empty.
                if(counter < _entityPicForPredicates.Count)
                    entityIconNameForBuff = _entityPicForPredicates[counter];
                break;
            }
            counter++;
        }

        // Equivalent to "apply order is First" when _lookInBuildings is true, and to "apply order
        // is not First" when it is false.
        if (intesectionExists == true && (checkedBuff.Config.Order == BuffApplyOrder.First) == isInBuildingBuffs)
        {
            string title = checkedBuff.Descriptor.localizedName;
            string currentBuffValue = checkedBuff.Config.GetBuffValue;

            // hardcoded for summing, because only it works
            if (checkedBuff.Descriptor.descriptorType == EntityType.MainBuilding)
            {
                if (intersectedBuff.Config.Name == "RESEARCH_POINTS_GENERATION")
                {
                    // Works on a clone of the base's science BuffableInt that is limited to custom
                    // buffs. It adds the main building's current level buffs, with macros resolved
                    // for that building, reads the resulting value, and then destroys the clone.
                    BuffableInt scienceProduction = BaseView2.ShownBase.ScienceGenerationBuffClone;
                    scienceProduction.SetUseOnlyCustomBuffs(true);
                    currentBuffValue = FilteredBuffsView.GetScienceBuffsSummingText();
                    List<Buff> customBuffs = new List<Buff>();
                    var building = BaseView2.ShownBase.GetBuildingByType(EntityType.MainBuilding);
                    var buildingLevelConfig = building.CurrLevelConfig;
                    foreach (var buffConfig in buildingLevelConfig.GetBuffConfigsCopy())
                    {
                        customBuffs.Add(AstroLords.Base.Buildings.BuildingModel.SolveMacrosForBuilding(
                            building, buffConfig));
                    }
                    scienceProduction.AddCustomBuffs(customBuffs);
                    currentBuffValue = scienceProduction.Value.ToString();
                    scienceProduction.Destroy();
                }
            }

            bool addedToExistingPanel; // we don't want populate equal panels (but with Stargate or Planetarium building descriptions)
            SpawnPanel(checkedBuff.Descriptor, title, null, currentBuffValue, entityIconNameForBuff, null, out addedToExistingPanel);
            if (!addedToExistingPanel) // we don't want multiple adding shown parent values
            {
                // A buff counts as a percentage when its multiplier is non-zero. Otherwise its
                // flat addition counts. For example, multipliers 0.1 and 0.05 on two new panels
                // give a percent total of 0.15.
                if (checkedBuff.Config.Multiplier != 0)
                    _buffTotalPercent += checkedBuff.Config.Multiplier;
                else
                    _buffTotalValue += checkedBuff.Config.Addition;
            }
        }
    }
}
