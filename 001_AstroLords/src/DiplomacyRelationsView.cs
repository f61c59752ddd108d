/*
 * Draws the diplomacy screen as a layout of relation items around the player's own item. It covers
 * unions, pirate raids, espionages and aggressions, and each category is followed by placeholder
 * slots for free capacity, unresearched science levels and a purchasable extra limit. UpdateView
 * rebuilds everything from DiplomacyService, the player's missions and premium services. It runs
 * again on enable, on diplomacy, mission or premium changes, and on filter or zoom changes.
 * Checkboxes drop whole categories. The combobox hides existing relations whose owner's fraction
 * or guild does not match, using short player info that InitFilterWaiting fetches. Items come from
 * one pool per zoom size, and their positions are multiplied by that size's factor.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using AstroLords.Task;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts;
using AstroLords.Buffs;
using Assets.Scripts.Base.Logic;
using System.Linq;
using AstroLords.Services;
using AstroLords.Player;
using Assets.Scripts.AstroLords.UI.Common;
using AstroLords.Domain.Missions;
using AstroLords.Fractions;
using Domain = AstroLords.Domain;
using Premium = AstroLords.Premium;

public class DiplomacyRelationsView : MonoBehaviour, AstroLords.Observers.IObserver
{
    #region filters stuff
    /// <summary>
    /// The flags combine one category bit per checkbox with at most one fraction bit from the
    /// combobox; All holds only the four fraction bits and is used here just to pick the first
    /// combobox title.
    /// </summary>
    [Flags]
    private enum FilterValues
    {
        Nothing = 0,
        Unions = 2,
        PirateRaids = 4,
        Espionages = 8,
        Agressions = 16,
        EnemyFractions = 32,
        AllyFractions = 64,
        OwnFraction = 128,
        OwnGuild = 256,
        All = EnemyFractions | AllyFractions | OwnFraction | OwnGuild,
    };

    private string GetFilterTitle(FilterValues val)
    {
        return AstroLordsLocalization.getFormat("DIPLOMACY_FILTER_{0}_TITLE", val.ToString());
    }
    #endregion

    /// <summary>
    /// One pooled item list per prefab size, index-aligned with _itemPrefabsBySizes and
    /// _scaleValues; only the list at _scale is filled by UpdateView.
    /// </summary>
    private List<List<DiplomacyRelationView>> _shownItems;
    [SerializeField]
    private List<DiplomacyRelationView> _itemPrefabsBySizes;
    [SerializeField]
    private GameObject _itemsParent;
    [SerializeField]
    private Transform _itemsOwnPos;

    [SerializeField]
    private List<Transform> _unionPositions;

    [SerializeField]
    private List<Transform> _pirateRaidPositions;

    [SerializeField]
    private List<Transform> _espionagePositions;

    [SerializeField]
    private List<Transform> _agressionPositions;


    #region filters
    [SerializeField]
    private PopupListWithIcons _filterCombobox;
    [SerializeField]
    private CheckboxWith3States _unionFilterCheckbox;
    [SerializeField]
    private CheckboxWith3States _raidFilterCheckbox;
    [SerializeField]
    private CheckboxWith3States _espionageFilterCheckbox;
    [SerializeField]
    private CheckboxWith3States _agressionFilterCheckbox;
    [SerializeField]
    private WaitingArrowWithBlackout _filterWaiting; // this waiting shows while waiting PlayerShortInfoManager to download all data
    // also it means that while waiting any filtering changes should not lead to objects disappearing
    [SerializeField]
    private UIButton _minusButton;
    [SerializeField]
    private UIButton _plusButton;

    /// <summary>
    /// Active category and fraction bits, rebuilt by OnFilterChanged and read by UpdateView and
    /// ItemFilteredByFraction.
    /// </summary>
    private FilterValues _filter;

    private MissionsModel _observerMissions;

    /// <summary>
    /// One position multiplier per prefab size, indexed by _scale.
    /// </summary>
    [SerializeField]
    private List<float> _scaleValues;
    /// <summary>
    /// Index into the prefab, pool and scale-factor lists, kept in range by SetScale.
    /// </summary>
    private int _scale;

    [SerializeField]
    private UILabel _agressionsCount;
    [SerializeField]
    private UILabel _raidsCount;
    [SerializeField]
    private UILabel _espionagesCount;
    [SerializeField]
    private UILabel _unionsCount;

    /// <summary>
    /// Unfinished raid and espionage mission counts from the last UpdateView; OnMissionsChange
    /// compares against them to skip needless redraws.
    /// </summary>
    private int _currRaidsCount;
    private int _currEspionagesCount;
    #endregion

    /// <summary>
    /// Short-info requests from InitFilterWaiting whose callback has not returned yet; when this
    /// reaches 0 the waiting overlay is hidden.
    /// </summary>
    private int _relationsToDownloadFraction;

    /// <summary>
    /// Creates an empty pool per prefab size. Combobox entries are added in the order that
    /// OnFilterChanged maps back to fraction flags (0 all, 1 enemy, 2 ally, 3 own fraction, 4 own
    /// guild). All four checkboxes start checked to match the initial _filter.
    /// </summary>
    private void Awake()
    {
        _shownItems = new List<List<DiplomacyRelationView>>();
        foreach (var prefab in _itemPrefabsBySizes)
        {
            _shownItems.Add(new List<DiplomacyRelationView>());
            prefab.gameObject.SetActive(false);
        }

        var filters = new List<string>();
        filters.Add(GetFilterTitle(FilterValues.All));
        filters.Add(GetFilterTitle(FilterValues.EnemyFractions));
        filters.Add(GetFilterTitle(FilterValues.AllyFractions));
        filters.Add(GetFilterTitle(FilterValues.OwnFraction));
        filters.Add(GetFilterTitle(FilterValues.OwnGuild));
        _filterCombobox.SetItems(null, null, filters, null, 0);

        _unionFilterCheckbox.Checked = true;
        _raidFilterCheckbox.Checked = true;
        _espionageFilterCheckbox.Checked = true;
        _agressionFilterCheckbox.Checked = true;
        _filter = FilterValues.Unions | FilterValues.PirateRaids | FilterValues.Espionages | FilterValues.Agressions;

        // Starts at the second size, so UpdateView needs at least two prefab sizes and two scale
        // values.
        _scale = 1;

        _filterWaiting.Hide();
    }

    /// <summary>
    /// Draws once before subscribing, then follows diplomacy, mission and premium service changes
    /// until OnDisable.
    /// </summary>
    void OnEnable()
    {
        UpdateView();
        DiplomacyService.OnDiplomacyChange += OnDiplomacyChange;
        // The missions model is cached so OnDisable unsubscribes from the same object it
        // subscribed to here.
        _observerMissions = PlayerModel.CurrPlayer.Missions;
        _observerMissions.OnMissionsChange += OnMissionsChange;

        BaseModel.PremiumServices.AddObserver(this);
    }

    void OnDisable()
    {
        DiplomacyService.OnDiplomacyChange -= OnDiplomacyChange;
        if (_observerMissions != null)
        {
            _observerMissions.OnMissionsChange -= OnMissionsChange;
        }

        if (BaseModel.PremiumServices != null)
        {
            BaseModel.PremiumServices.RemoveObserver(this);
        }
    }

    /// <summary>
    /// Observer callback from premium services; any change redraws in full because premium state
    /// decides the extra raid slot and whether union and espionage limits can be bought.
    /// </summary>
    public void UpdateData(AstroLords.Observers.IObservable data)
    {
        UpdateView();
    }

    private void OnMinusClicked()
    {
        SetScale(_scale - 1);
    }

    private void OnPlusClicked()
    {
        SetScale(_scale + 1);
    }

    /// <summary>
    /// Clamps to the available sizes. For example, with 3 prefabs, plus at scale 2 asks for 3,
    /// which clamps back to 2 and returns without redrawing.
    /// </summary>
    private void SetScale(int newScale)
    {
        newScale = Mathf.Clamp(newScale, 0, _itemPrefabsBySizes.Count - 1);
        if (newScale == _scale)
        {
            return;
        }

        _scale = newScale;
        UpdateView();
    }

    private void OnDiplomacyChange(DiplomacyService.DiplomacyChangedReason reason)
    {
        UpdateView();
    }

    private void OnFilterChanged()
    {
        // Starts from no bits and adds them back, so a category whose checkbox was cleared drops
        // out of the filter.
        FilterValues filter = FilterValues.Nothing;
        switch (_filterCombobox.SelectedInd)
        {
            case 0:
                //all filter is ok, cause it means only three checkboxes
                break;
            case 1:
                filter = FilterValues.EnemyFractions;
                break;
            case 2:
                filter = FilterValues.AllyFractions;
                break;
            case 3:
                filter = FilterValues.OwnFraction;
                break;
            case 4:
                filter = FilterValues.OwnGuild;
                break;
        }

        if (_unionFilterCheckbox.Checked)
        {
            filter |= FilterValues.Unions;
        }

        if (_raidFilterCheckbox.Checked)
        {
            filter |= FilterValues.PirateRaids;
        }

        if (_espionageFilterCheckbox.Checked)
        {
            filter |= FilterValues.Espionages;
        }

        if (_agressionFilterCheckbox.Checked)
        {
            filter |= FilterValues.Agressions;
        }

        if (_filter == filter)
        {
            return;
        }

        _filter = filter;
        UpdateView();
    }

    /// <summary>
    /// Formats "count/limit" for a category label. Science buffs are folded into the base limit,
    /// while all other buffs are summed separately and appended as a colored +N. For example,
    /// OriginalValue 3, a science buff of 1.0, another buff of 2.0 and 4 existing items give 4/4
    /// followed by +2. Each addition is rounded with Mathf.RoundToInt, and a non-science total of 0
    /// or less adds nothing.
    /// </summary>
    private string GetCountAndLimit(BuffableInt buffable, int existingCount)
    {
        int origValue = buffable.OriginalValue;
        int buffArtifactSupport = 0;
        var list = buffable.CalcAppliedBuffs();
        foreach (var buff in list)
        {
            if (buff.Descriptor.descriptorType == EntityType.Science)
            {
                origValue += Mathf.RoundToInt(buff.Config.Addition);
            }
            else
            {
                buffArtifactSupport += Mathf.RoundToInt(buff.Config.Addition);
            }
        }
        string result = string.Format("{0}/{1}", existingCount, origValue);

        if (buffArtifactSupport > 0)
        {
            // NGUI color markup: the bracketed hex color opens the colored span and [-] closes it.
            result += string.Format("[{0}]+{1}[-]", AppUtils.ColorToHex(AppGlobalConstants.DeuteriumColor), buffArtifactSupport);
        }

        return result;
    }

    /// <summary>
    /// Rebuilds the whole screen. It first computes how many slots each category shows and writes
    /// the count labels. It then sizes the current pool to the total and fills items in a fixed
    /// order: own item, unions, raids, espionages, aggressions. curr runs through the pool across
    /// all categories, while posId restarts per category and advances only for visible items, so
    /// hidden relations leave no gap in the layout.
    /// </summary>
    private void UpdateView()
    {
        // Runs before drawing so that missing short info is requested; items whose info is still
        // missing are drawn unfiltered.
        InitFilterWaiting();

        _minusButton.isEnabled = _scale > 0;
        _plusButton.isEnabled = _scale < _itemPrefabsBySizes.Count - 1;

        var itemPrefab = _itemPrefabsBySizes[_scale];
        var shownItems = _shownItems[_scale];
        var scaleVal = _scaleValues[_scale];

        // Asks AppUtils.AdjustViewsCount for 0 items in every other size's pool, so after a zoom
        // change only the current size's pool is given items.
        for (int i = 0; i < _shownItems.Count; i++)
        {
            if (i == _scale)
            {
                continue;
            }    
            AppUtils.AdjustViewsCount(_shownItems[i], 
                                        _itemsParent, 
                                        _itemPrefabsBySizes[i], 
                                        0, true);
        }

        #region unions
        var unionScience = ScienceService.GetScience("unions");
        bool canBuyInUnions = CalcCanBuyUnionsLimit();
        int unionsCount = DiplomacyService.instance.unions.Count;
        int unionOffersCount = DiplomacyService.instance.unionOffers.Count;
        int unionLimit = DiplomacyService.CalcUnionsCapacity();
        // Free slots are the capacity left after existing unions and pending offers, floored at 0;
        // for example, limit 5 with 2 unions and 1 offer gives 2 free slots.
        int freeUnionsCount = Mathf.Max(0, unionLimit - unionsCount - unionOffersCount);
        // One slot per science level not yet reached; maxLevel 3 at level 1 gives 2.
        int unionScienceOppCount = unionScience.maxLevel - unionScience.level;
        // The buy-more slot appears only when capacity is full and the premium union limit can
        // still be bought.
        int additionalUnion = (freeUnionsCount == 0 && canBuyInUnions) ? 1 : 0;
        BuffableInt buffableUnionLimit = DiplomacyService.CalcUnionsCapacityBuffable();
        // The label uses the counts from before filtering, so it does not change when the unions
        // checkbox is cleared.
        _unionsCount.text = GetCountAndLimit(buffableUnionLimit, unionsCount + unionOffersCount);

        // A cleared checkbox zeroes every part of the category, so it gets no pool items and none
        // of the loops below draws it.
        if ((_filter & FilterValues.Unions) == 0)
        {
            unionsCount = 0;
            unionOffersCount = 0;
            freeUnionsCount = 0;
            unionScienceOppCount = 0;
            additionalUnion = 0;
        }

        // With the numbers above: 2 unions, 1 offer, 2 free, 2 science slots and no buy slot make
        // 7 items.
        int unionsTotalCount = unionsCount + unionOffersCount + freeUnionsCount + unionScienceOppCount + additionalUnion;
        #endregion

        #region pirate raids
        // Cached for OnMissionsChange; raid missions still underway count against the limit
        // alongside active conflicts.
        _currRaidsCount = this.GetCurrentMissionsCount(MissionType.PIRATE_RAID);
        bool isNotPremium = BaseModel.PremiumServices.GetPremiumAccountOrSubscriptionService() == null;
        var raidScience = ScienceService.GetScience("pirateraid");
        // Active raids are read from DiplomacyService's conflicts list.
        int activeRaidsCount = DiplomacyService.instance.conflicts.Count;
        int currRaidsCount = _currRaidsCount;
        int raidLimit = DiplomacyService.CalcPirateRaidsCapacity();
        int freeRaidsCount = Mathf.Max(0, raidLimit - activeRaidsCount - currRaidsCount);
        int raidScienceOppCount = raidScience.maxLevel - raidScience.level;
        // The extra raid slot depends only on the player having no premium account or
        // subscription, not on a purchasable limit.
        int additionalRaid = (freeRaidsCount == 0 && isNotPremium) ? 1 : 0;
        BuffableInt buffableRaidLimit = DiplomacyService.CalcPirateRaidsCapacityBuffable();
        _raidsCount.text = GetCountAndLimit(buffableRaidLimit, activeRaidsCount + currRaidsCount);

        if ((_filter & FilterValues.PirateRaids) == 0)
        {
            activeRaidsCount = 0;
            currRaidsCount = 0;
            freeRaidsCount = 0;
            raidScienceOppCount = 0;
            additionalRaid = 0;
        }

        int raidsTotalCount = activeRaidsCount + currRaidsCount + freeRaidsCount + raidScienceOppCount + additionalRaid;
        #endregion

        #region espionages
        _currEspionagesCount = this.GetCurrentMissionsCount(MissionType.ESPIONAGE);
        bool canBuyMoreEspionages = CalcCanBuyEspionagesLimit();
        var espionageScience = ScienceService.GetScience("espionage");
        // Active espionages are read from DiplomacyService's wars list and share their limit with
        // unfinished espionage missions.
        int activeEspionagesCount = DiplomacyService.instance.wars.Count;
        int currEspionagesCount = _currEspionagesCount;
        int espionageLimit = DiplomacyService.CalcEspionagesCapacity();
        int freeEspionagesCount = Mathf.Max(0, espionageLimit - activeEspionagesCount - currEspionagesCount);
        int espionageScienceOppCount = espionageScience.maxLevel - espionageScience.level;
        int additionalEspionage = (freeEspionagesCount == 0 && canBuyMoreEspionages) ? 1 : 0;
        BuffableInt buffableEspLimit = DiplomacyService.CalcEspionagesCapacityBuffable();
        _espionagesCount.text = GetCountAndLimit(buffableEspLimit, activeEspionagesCount + currEspionagesCount);

        if ((_filter & FilterValues.Espionages) == 0)
        {
            activeEspionagesCount = 0;
            currEspionagesCount = 0;
            freeEspionagesCount = 0;
            espionageScienceOppCount = 0;
            additionalEspionage = 0;
        }

        int espionagesTotalCount = activeEspionagesCount + currEspionagesCount + freeEspionagesCount + espionageScienceOppCount + additionalEspionage;
        #endregion

        #region agressions
        int agressionsCount = DiplomacyService.instance.agressions.Count;
        // Aggressions have no limit or placeholders for capacity; a single empty slot is drawn
        // only when there are none.
        int agressionsTotalValue = agressionsCount == 0 ? 1 : 0;
        _agressionsCount.text = agressionsCount.ToString();

        if ((_filter & FilterValues.Agressions) == 0)
        {
            agressionsCount = 0;
            agressionsTotalValue = 0;
        }

        int agressionsTotalCount = agressionsCount + agressionsTotalValue;
        #endregion

        #region rating

        // The leading 1 is the player's own item, which is always drawn first whatever the
        // filters.
        int totalCount = 1 + unionsTotalCount + raidsTotalCount + espionagesTotalCount + agressionsTotalCount;
        // The pool is sized for every slot, including relations the fraction filter will hide, so
        // the indexes below stay aligned with these counts.
        AppUtils.AdjustViewsCount(shownItems, _itemsParent, itemPrefab, totalCount);

        int curr = 0;
        shownItems[curr].Show(DiplomacyService.instance.getRelation(PlayerModel.CurrPlayerName, Domain.Diplomacy.PlayerType.USER));
        shownItems[curr].transform.localPosition = _itemsOwnPos.localPosition * scaleVal;
        ++curr;

        #region unions
        int posId = 0;
        // A relation hidden by the fraction filter still takes a pool item, deactivated, but no
        // position, so the next visible union moves into its place.
        for (int i = 0; i < unionsCount; ++i)
        {
            // filter
            if (ItemFilteredByFraction(DiplomacyService.instance.unions[i].userName))
            {
                shownItems[curr].gameObject.SetActive(false);
                ++curr;
                continue;
            }

            shownItems[curr].Show(DiplomacyService.instance.unions[i]);
            shownItems[curr].transform.localPosition = _unionPositions[posId].localPosition * scaleVal;
            ++curr;
            ++posId;
        }

        // Offers and the free, science and buy slots are never filtered by fraction; only existing
        // relations are checked against player short info.
        for (int i = 0; i < unionOffersCount; ++i)
        {
            shownItems[curr].ShowUnionOffer(DiplomacyService.instance.unionOffers[i].Username, DiplomacyService.instance.unionOffers[i].OfferToMe);
            shownItems[curr].transform.localPosition = _unionPositions[posId].localPosition * scaleVal;
            ++curr;
            ++posId;
        }

        // not calcing when _filter = None
        for (int i = 0; i < freeUnionsCount; ++i)
        {
            shownItems[curr].Show(Domain.Diplomacy.DiplomacyRelationshipType.Union, false);
            shownItems[curr].transform.localPosition = _unionPositions[posId].localPosition * scaleVal;
            ++curr;
            ++posId;
        }

        for (int i = 0; i < unionScienceOppCount; ++i)
        {
            shownItems[curr].Show(Domain.Diplomacy.DiplomacyRelationshipType.Union, true);
            shownItems[curr].transform.localPosition = _unionPositions[posId].localPosition * scaleVal;
            ++curr;
            ++posId;
        }

        for (int i = 0; i < additionalUnion; ++i)
        {
            shownItems[curr].Show(Domain.Diplomacy.DiplomacyRelationshipType.Union, false, true);
            shownItems[curr].transform.localPosition = _unionPositions[posId].localPosition * scaleVal;
            ++curr;
            ++posId;
        }
        #endregion unions

        #region raids
        // posId restarts because each category has its own position list, while curr keeps running
        // through the shared pool.
        posId = 0;
        for (int i = 0; i < activeRaidsCount; ++i)
        {
            // filter
            if (ItemFilteredByFraction(DiplomacyService.instance.conflicts[i].userName))
            {
                shownItems[curr].gameObject.SetActive(false);
                ++curr;
                continue;
            }

            shownItems[curr].Show(DiplomacyService.instance.conflicts[i]);
            shownItems[curr].transform.localPosition = _pirateRaidPositions[posId].localPosition * scaleVal;
            ++curr;
            ++posId;
        }

        // Unfinished raid missions follow the active conflicts and use the next positions.
        for (int i = 0; i < currRaidsCount; ++i)
        {
            shownItems[curr].Show(Domain.Diplomacy.DiplomacyRelationshipType.PirateRaid, false, false, true);
            shownItems[curr].transform.localPosition = _pirateRaidPositions[posId].localPosition * scaleVal;
            ++curr;
            ++posId;
        }

        // not calcing when _filter = None
        for (int i = 0; i < freeRaidsCount; ++i)
        {
            shownItems[curr].Show(Domain.Diplomacy.DiplomacyRelationshipType.PirateRaid, false, false, false);
            shownItems[curr].transform.localPosition = _pirateRaidPositions[posId].localPosition * scaleVal;
            ++curr;
            ++posId;
        }

        for (int i = 0; i < raidScienceOppCount; ++i)
        {
            shownItems[curr].Show(Domain.Diplomacy.DiplomacyRelationshipType.PirateRaid, true, false, false);
            shownItems[curr].transform.localPosition = _pirateRaidPositions[posId].localPosition * scaleVal;
            ++curr;
            ++posId;
        }

        for (int i = 0; i < additionalRaid; ++i)
        {
            shownItems[curr].Show(Domain.Diplomacy.DiplomacyRelationshipType.PirateRaid, false, true, false);
            shownItems[curr].transform.localPosition = _pirateRaidPositions[posId].localPosition * scaleVal;
            ++curr;
            ++posId;
        }
        #endregion

        #region espionages
        posId = 0;
        for (int i = 0; i < activeEspionagesCount; ++i)
        {
            // filter
            if (ItemFilteredByFraction(DiplomacyService.instance.wars[i].userName))
            {
                shownItems[curr].gameObject.SetActive(false);
                ++curr;
                continue;
            }

            shownItems[curr].Show(DiplomacyService.instance.wars[i]);
            shownItems[curr].transform.localPosition = _espionagePositions[posId].localPosition * scaleVal;
            ++curr;
            ++posId;
        }

        for (int i = 0; i < currEspionagesCount; ++i)
        {
            shownItems[curr].Show(Domain.Diplomacy.DiplomacyRelationshipType.Espionage, false, false, true);
            shownItems[curr].transform.localPosition = _espionagePositions[posId].localPosition * scaleVal;
            ++curr;
            ++posId;
        }

        // not calcing when _filter = None
        for (int i = 0; i < freeEspionagesCount; ++i)
        {
            shownItems[curr].Show(Domain.Diplomacy.DiplomacyRelationshipType.Espionage, false, false, false);
            shownItems[curr].transform.localPosition = _espionagePositions[posId].localPosition * scaleVal;
            ++curr;
            ++posId;
        }

        for (int i = 0; i < espionageScienceOppCount; ++i)
        {
            shownItems[curr].Show(Domain.Diplomacy.DiplomacyRelationshipType.Espionage, true, false, false);
            shownItems[curr].transform.localPosition = _espionagePositions[posId].localPosition * scaleVal;
            ++curr;
            ++posId;
        }

        for (int i = 0; i < additionalEspionage; ++i)
        {
            shownItems[curr].Show(Domain.Diplomacy.DiplomacyRelationshipType.Espionage, false, true, false);
            shownItems[curr].transform.localPosition = _espionagePositions[posId].localPosition * scaleVal;
            ++curr;
            ++posId;
        }
        #endregion

        #region agressions
        posId = 0;
        for (int i = 0; i < agressionsCount; ++i)
        {
            // filter
            if (ItemFilteredByFraction(DiplomacyService.instance.agressions[i].userName))
            {
                shownItems[curr].gameObject.SetActive(false);
                ++curr;
                continue;
            }
            shownItems[curr].Show(DiplomacyService.instance.agressions[i]);
            shownItems[curr].transform.localPosition = _agressionPositions[posId].localPosition * scaleVal;
            ++curr;
            ++posId;
        }

        // not calcing when _filter = None
        for (int i = 0; i < agressionsTotalValue; ++i)
        {
            shownItems[curr].Show(Domain.Diplomacy.DiplomacyRelationshipType.Agression, false, false, false);
            shownItems[curr].transform.localPosition = _agressionPositions[posId].localPosition * scaleVal;
            ++curr;
            ++posId;
        }
        #endregion

        #endregion rating
    }

    /// <summary>
    /// UpdateView checks both purchase limits through instance helpers; the union check itself is
    /// public and static so it can be called without a view.
    /// </summary>
    private bool CalcCanBuyUnionsLimit()
    {
        return CanBuyIncreasingUnionsLimit();
    }

    /// <summary>
    /// Returns true while the player owns fewer union-limit premium services than the configured
    /// MaxQuantity, and false when that service has no config entry. For example, MaxQuantity 2
    /// with one bought gives true, and with two bought gives false.
    /// </summary>
    public static bool CanBuyIncreasingUnionsLimit()
    {
        var config = Premium.PremiumServicesConfig.Instance.Configs;
        Premium.PremiumServicesConfig.PremiumServiceConfig servConfig;
        if (config.TryGetValue(Premium.PremiumServicesConfig.IncreasingUnionLimit, out servConfig))
        {
            // check if user can buy another service
            int unionCount = BaseModel.PremiumServices.GetServices(Premium.PremiumServicesConfig.IncreasingUnionLimit).Count;
            return unionCount < servConfig.MaxQuantity;
        }
        return false;
    }

    /// <summary>
    /// Same rule for the espionage-slot service: true when the bought count is below MaxQuantity,
    /// and false when the service is not configured.
    /// </summary>
    private bool CalcCanBuyEspionagesLimit()
    {
        bool result = false;
        var config = Premium.PremiumServicesConfig.Instance.Configs;
        Premium.PremiumServicesConfig.PremiumServiceConfig servConfig;
        if (config.TryGetValue(Premium.PremiumServicesConfig.IncreaseEspionageSlotsLimit, out servConfig))
        {
            int boughtSlotsCount = BaseModel.PremiumServices.GetServices(Premium.PremiumServicesConfig.IncreaseEspionageSlotsLimit).Count;
            result = boughtSlotsCount < servConfig.MaxQuantity;
        }
        return result;
    }

    /// <summary>
    /// Counts the current player's missions of the given type that are not finished; finished ones
    /// no longer take a slot in UpdateView.
    /// </summary>
    private int GetCurrentMissionsCount(MissionType type)
    {
        int result = 0;
        foreach (var mission in PlayerModel.CurrPlayer.Missions.getMissions)
        {
            if (mission.type == type && !mission.IsFinished)
            {
                ++result;
            }
        }
        return result;
    }

    /// <summary>
    /// Redraws only when the unfinished raid or espionage count differs from the values cached by
    /// the last UpdateView, since those counts are all this screen reads from missions.
    /// </summary>
    private void OnMissionsChange(Domain.Missions.MissionInfo changedMission)
    {
        int raids = GetCurrentMissionsCount(MissionType.PIRATE_RAID);
        int espionages = GetCurrentMissionsCount(MissionType.ESPIONAGE);
        if (raids != _currRaidsCount || espionages != _currEspionagesCount)
        {
            this.UpdateView();
        }
    }

    #region Filter with fraction
    /// <summary>
    /// Returns true when the relation should be hidden. A player whose short info is not yet
    /// downloaded is never hidden. Otherwise every fraction bit set in _filter must hold (allied,
    /// enemy, same fraction, same guild index), and a bit that is not set passes. With no fraction
    /// bit set, as for combobox index 0, nothing is hidden. For example, with OwnGuild set, a
    /// player whose GuildInd differs from the current guild is hidden.
    /// </summary>
    private bool ItemFilteredByFraction(string userName)
    {
        var shortInfo = PlayerShortInfoManager.GetIfAlreadyDownloaded(userName);
        if (shortInfo == null)
        {
            return false;
        }

        bool result = (_filter & FilterValues.AllyFractions) == 0
                        || FractionsConfig.Instance.FractionsAreAllied(PlayerModel.CurrPlayer.Fraction.Name, shortInfo.Fraction);
        result = result
            && ((_filter & FilterValues.EnemyFractions) == 0
                || FractionsConfig.Instance.FractionsAreEnemies(PlayerModel.CurrPlayer.Fraction.Name, shortInfo.Fraction));
        result = result
            && ((_filter & FilterValues.OwnFraction) == 0
                || PlayerModel.CurrPlayer.Fraction.Name == shortInfo.Fraction);
        result = result
            && ((_filter & FilterValues.OwnGuild) == 0
                || PlayerModel.CurrPlayer.Guild == shortInfo.GuildInd);

        return !result;
    }

    /// <summary>
    /// Requests short info for every relation not yet downloaded and shows the waiting overlay until
    /// all callbacks have come back, then redraws so the filters apply when any info came.
    /// </summary>
    private void InitFilterWaiting()
    {
        // Shown on every redraw, then hidden either by the last pending callback or right below
        // when nothing needs fetching.
        _filterWaiting.ShowWaiting();
        // Each call restarts the count; names whose info is already cached are skipped, so only
        // missing ones are requested.
        _relationsToDownloadFraction = 0;
        bool anyDownloaded = false;
        foreach (var rel in DiplomacyService.instance.getAllRelations)
        {
            if (PlayerShortInfoManager.GetIfAlreadyDownloaded(rel.userName) != null)
            {
                continue;
            }
            ++_relationsToDownloadFraction;
            PlayerShortInfoManager.Get(rel.userName,
                                        (info) =>
                                        {
                                            // Captured per call: a redraw is only worth doing if
                                            // at least one request returned info, because failed
                                            // requests leave the filter result unchanged.
                                            anyDownloaded |= info != null;
                                            --_relationsToDownloadFraction;
                                            if (_relationsToDownloadFraction == 0)
                                            {
                                                _filterWaiting.Hide();
                                                // No redraw if the view was disabled while waiting;
                                                // OnEnable draws it again.
                                                if (anyDownloaded && isActiveAndEnabled)
                                                {
                                                    UpdateView();
                                                }
                                            }
                                        });
        }

        // With nothing to download the overlay would never close through a callback, so it is
        // hidden here.
        if (_relationsToDownloadFraction == 0)
        {
            _filterWaiting.Hide();
        }
    }
    #endregion
}
