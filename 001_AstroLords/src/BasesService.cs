using AstroLords.Player;
using AstroLords.Domain.Hangar.Starbase;
using AstroLords.Domain.Base;
using System.Collections.Generic;
using AstroLords.Domain.Missions;
using Assets.Scripts.Clean;
using Assets.Scripts.Clean.Configuration;
using AstroLords.Domain;
using AstroLords.Services;


public class BasesService : BaseService<BasesService>
{
    // ------- Bases ----------
    //each base
    private Dictionary<long, ExtendedBaseInfo> _bases = new Dictionary<long, ExtendedBaseInfo>();
    public BasesService()
    {
    }

    #region public properties

    public StarBaseInfo CurrentStarBase
    {
        get
        {
            // Returns null rather than throwing when the shown base is not one of the player's
            // bases.
            if (!_bases.ContainsKey(BaseView2.ShownBaseId)) {
            return null;
            }
            return _bases[BaseView2.ShownBaseId].starBase;
        }
    }

    public ExtendedBaseInfo CurrentBase
    {
        get
        {
            return _bases.ContainsKey(BaseView2.ShownBaseId) ? _bases[BaseView2.ShownBaseId] : null;
        }
    }

    /// <summary>
    /// store all user's base records
    /// </summary>
    public List<BaseInfo> AllUserBases
    {
        get
        {
            return DictionaryUtils.convertFromDictToList<ExtendedBaseInfo, BaseInfo>(_bases.Values);
        }
    }

    /// <summary>
    /// Gets the bases dictionary.
    /// </summary>
    /// <value>The bases.</value>
    public Dictionary<long, ExtendedBaseInfo> Bases
    {
        // This returns the live dictionary, so callers can change the stored bases without going
        // through AddBase or ClearBases.
        get { return _bases; }
    }

    public List<ExtendedBaseInfo> ExtendedBases
    {
        // A new list is built on each call, so changing it leaves the stored bases as they are.
        get { return new List<ExtendedBaseInfo>(_bases.Values); }
    }

    /// <summary>
    /// Determines whether the current base has enemy spies
    /// </summary>
    /// <value><c>true</c> if this instance has enemy spies; otherwise, <c>false</c>.</value>
    public bool isCurrentBaseContainsSpies
    {
        // CurrentBase is null when the shown base id is not registered, so this getter then returns
        // false.
        get { ExtendedBaseInfo currentBase = CurrentBase; return currentBase != null && DiplomacyService.instance.getTotalEnemySpiesOnBase(currentBase.id) > 0; }
    }
    #endregion

    #region public method
    /// <summary>
    /// Add one base to my bases
    /// </summary>
    /// <param name="data">Data.</param>
    /// <param name="baseId">Base identifier.</param>
    /// <param name="playerId">Player identifier.</param>
    /// <param name="index">Index.</param>
    /// <param name="name">Name.</param>
    /// <param name="baseType">Base type.</param>
    /// <param name="location">Location.</param>
    public void AddBase(Astrolords.Datatypes.CommandData data, long baseId, long playerId, int index, string name, BasesConfig.BaseType baseType, BaseLocationInfo location)
    {
        // Add throws if baseId is already registered, so a base must be cleared or absent before
        // it is added again.
        _bases.Add(baseId, new ExtendedBaseInfo(baseId, playerId, index, name, baseType, location, data));
    }


    /// <summary>
    /// delete all base records and free resource in base instance
    /// </summary>
    public void ClearBases()
    {
        // Each base is destroyed before the dictionary is cleared, because after Clear the
        // instances can no longer be reached to free their resources.
        foreach (ExtendedBaseInfo baseInfo in _bases.Values)
            baseInfo.Destroy();
        _bases.Clear();
    }

    public int getTotalSpiesByBaseIncludeSpiesInMission(ExtendedBaseInfo baseInfo)
    {
        // The total adds spies sitting on the base, spies placed elsewhere from it and spies still
        // travelling in missions, e.g. 3 + 2 + 1 = 6.
        return getSpiesOnBase(baseInfo.id) + DiplomacyService.instance.getMyTotalSpiesFromBase(baseInfo.id) + getSpiesInMissionForBase(baseInfo.id);
    }

    public int getSpiesInMissionForBase(long baseId)
    {
        int resultSpies = 0;
        foreach (MissionInfo mission in PlayerModel.CurrPlayer.Missions.getMissions)
        {
            // Only missions in progress that started from this base count; other mission types add
            // nothing.
            if (mission.isInProgress && mission.source.id == baseId)
            {
                if (mission is EvacuationSpiesMissionInfo)
                    resultSpies += (mission as EvacuationSpiesMissionInfo).spies;
                else if (mission is EspionageMissionInfo)
                    resultSpies += (mission as EspionageMissionInfo).spies;
            }
        }
        return resultSpies;
    }

    public bool isExistBaseById(long baseId)
    {
        return _bases.ContainsKey(baseId);
    }
    
    public BaseInfo GetBaseInfo(long baseId)
    {
        if (_bases.ContainsKey(baseId))
            return _bases[baseId];
        return null;
    }
    
    public ExtendedBaseInfo GetExtendedBaseInfo(long baseId)
    {
        if (_bases.ContainsKey(baseId))
            return _bases[baseId];
        return null;
    }
    
    /// <summary>
    /// Gets the spies count on base.
    /// </summary>
    /// <returns>The spies on base.</returns>
    /// <param name="baseId">Base identifier.</param>
    public int getSpiesOnBase(long baseId)
    {
        // Counts come from the model of the shown player, not from the base records held here.
        return BaseView2.ShownPlayer.GetBaseModel(baseId).EntitiesCountOnBase(EntityType.Spy);
    }

    public int getRealMaxCapacityByBase(long baseId, EntityCategory category)
    {
        return BaseView2.ShownPlayer.GetBaseModel(baseId).GetStorageCapacity(category);
    }

    #endregion
    
    public override void Init()
    {
        base.Init();
    }
}
