/*
 * Holds the Oort screen's shared state as a singleton that is set in the constructor and cleared
 * in Dealloc. Its bindable properties for the filter, spies list, radar, selected sector and
 * current base notify Binding on every set. Dictionaries hold radars per base key, relationships
 * by name, actual bases and auto inspections per id. Radars are created lazily from the configured
 * update interval. The maximum speed is computed through a temporary buffed value.
 */
using System;
using System.Collections.Generic;

using AstroLords;
using UnityEngine;

using AstroLords.UI;
using AstroLords.Domain.OortCloud;
using AstroLords.UI.Oort;
using Astrolords.Datatypes;
using AstroLords.Buffs;
using AstroLords.Domain.Missions;
using AstroLords.Domain.Base;
using AstroLords.Player;
using AstroLords.Domain.Maintenance;
using AstroLords.Domain.Diplomacy;
using AstroLords.Base;
using AstroLordsLocalization = global::AstroLordsLocalization;
using AstroLordsLocalizationGeneral = global::AstroLordsLocalization;


[System.Serializable]
[Beebyte.Obfuscator.Skip]
public class OortModel : IBindable, IModelBindable, IDealloc
{
   public static OortModel Instance { get; private set; }
   
   private Dictionary<string, RadarInfo> _radarsMap;
   private Dictionary<string, DiplomacyRelationInfo> _relationshipMap;
   
   private Dictionary<string, CommandData> _actualBasesMap;
   
   private Dictionary<long, RadarAutoInspectionObserver> _autoInspectionsMap;
   
   public event Action<DiplomacyBaseInfo> OnCurrentBaseChange;
   /// <summary>
   /// These wrappers route their get and set through the public properties, so the setters' side
   /// effects and notifications still apply.
   /// </summary>
   public readonly BindingProperty<RadarInfo> currentRadarProperty;
   public readonly BindingProperty<DiplomacyBaseInfo> currentBaseProperty;
   public readonly BindingProperty<RadarSectorInfo> selectedSectorProperty;
   
   public int configMaxSpeed;
   public float configOortUpdateTimeInSeconds;
   
   public OortModel()
    {
        Instance = this;
        
        currentRadarProperty = new BindingProperty<RadarInfo>(() => currentRadar, (value) => { currentRadar = value; });
        currentBaseProperty = new BindingProperty<DiplomacyBaseInfo>(() => currentBase, (value) => { currentBase = value; });
        selectedSectorProperty = new BindingProperty<RadarSectorInfo>(() => selectedSector, (value) => { selectedSector = value; });
        
        _radarsMap = new Dictionary<string, RadarInfo>();
        _relationshipMap = new Dictionary<string, DiplomacyRelationInfo>();
        _autoInspectionsMap = new Dictionary<long, RadarAutoInspectionObserver>();
        _actualBasesMap = new Dictionary<string, CommandData>();
        
        startSelectedBaseInfo = new StartSelectedBaseInfo();
        
        _lastUpdatingTime = 0;
    }
    
    public void Dealloc()
    {
        Instance = null;
        
        _radarsMap.Clear();
        _radarsMap = null;
        
        ClearRelationships();
        _relationshipMap = null;
        
        _autoInspectionsMap.Clear();
        _autoInspectionsMap = null;
        // The start-selection object is kept but reset, so holders of the reference see it
        // cleared.
        startSelectedBaseInfo.baseInfo = null;
        startSelectedBaseInfo.isNeedToSelect = false;
    }
    [SerializeField]
    private FilterOortBasesFlags _filterFlag = FilterOortBasesFlags.All;
    
    [Bindable]
    public virtual FilterOortBasesFlags filterFlag
    {
    	get {return _filterFlag;}
    	set
        {
            _filterFlag = value;
            Binding.dataModelChanged(this, "filterFlag");
        }
    }
    
    private List<DiplomacyBaseInfo> _allBasesWithMySpies;
    [Bindable]
    public virtual List<DiplomacyBaseInfo> allBasesWithMySpies
    {
        get { return _allBasesWithMySpies; }
        set
        {
            _allBasesWithMySpies = value;
            Binding.dataModelChanged(this, "allBasesWithMySpies");
        }
    }
    
    private RadarInfo _currentRadar;
    [Bindable]
    public virtual RadarInfo currentRadar
    {
        get { return _currentRadar; }
        set
        {
            _currentRadar = value;
            Binding.dataModelChanged(this, "currentRadar");
        }
    }
    
    private RadarSectorInfo _selectedSector;
    [Bindable]
    public virtual RadarSectorInfo selectedSector
    {
        get { return _selectedSector; }
        // Moves the isSelected flag from the previous sector to the new one, so at most one sector
        // is flagged through this setter. It also refreshes bindings on the current radar before
        // announcing the sector change.
        set
        {
            if (_selectedSector != null)
                _selectedSector.isSelected = false;
            _selectedSector = value;
            if (_selectedSector != null)
                _selectedSector.isSelected = true;
            currentRadarProperty.dataChanged();
            Binding.dataModelChanged(this, "selectedSector");
        }
    }
    
    private DiplomacyBaseInfo _currBase;
    [Bindable]
    public virtual DiplomacyBaseInfo currentBase
    {
        get { return _currBase; }
        // OnCurrentBaseChange fires before the Binding notification, and it fires even when the
        // same base is assigned again.
        set
        {
            _currBase = value;
            if(OnCurrentBaseChange != null)
                OnCurrentBaseChange(_currBase);
            Binding.dataModelChanged(this, "currentBase");
        }
    }
    
    public BaseLocationInfo zoomedLocationInfo { get; set; }
    
    public bool isShowRadarSector { get; set; }
    
    public StartSelectedBaseInfo startSelectedBaseInfo { get; set; }
    
    public int allMyBasesCount { get; set; }
    
    public Dictionary<string, DiplomacyRelationInfo> relationshipMap {  get { return _relationshipMap; } }
    
    public void AddRelationship(string name, DiplomacyRelationInfo relationship)
    {
        bool hasMessage = false;
        foreach (var info in relationship.bases)
        {
            if (info.ShownLocationInfo == null)
            {
                hasMessage = true;
            }
        }
            
        // Dictionary.Add throws on a name that is already present, so a relationship must be
        // removed before it is re-added.
        _relationshipMap.Add(name, relationship);
    }
    
    public void RemoveRelationship(string name)
    {
        _relationshipMap.Remove(name);
    }
    
    public void ClearRelationships()
    {
    	_relationshipMap.Clear();
    }
    
    public Dictionary<string, CommandData> actualBasesMap { get { return _actualBasesMap; } }
    
    private float _lastUpdatingTime = 0;
    public float lastUpdatingTime {
    	get { return _lastUpdatingTime; }
    	set { _lastUpdatingTime = value; }
    }
    
    public Dictionary<long, RadarAutoInspectionObserver> autoInspectionsMap { get { return _autoInspectionsMap; } }
    
    /// <summary>
    /// Wraps configMaxSpeed in a MOVEMENT_SPEED buff value for the current player and this base,
    /// reads the buffed result, then destroys the wrapper.
    /// </summary>
    public int maxSpeedByBaseId(long baseId)
    {
    	BuffableInt movementSpeed = new BuffableInt(configMaxSpeed, "MOVEMENT_SPEED", PlayerModel.CurrPlayer.Id, new PredicatesCollection().AddBaseId(baseId));
        int rez = movementSpeed.Value;
        movementSpeed.Destroy();
        return rez;
    }
    
    /// <summary>
    /// Returns null after Dealloc. Otherwise it creates the radar on the first request for its key,
    /// so a later change to configOortUpdateTimeInSeconds does not affect radars that already
    /// exist.
    /// </summary>
    public RadarInfo radarByBase(long baseId, string userName = null)
    {
        if (_radarsMap == null)
            return null;
        
        string key = OortUtils.keyByBase(baseId, userName);
        
        if (!_radarsMap.ContainsKey(key))
        {
        	_radarsMap.Add(key, new RadarInfo(configOortUpdateTimeInSeconds));
        }
        
        return _radarsMap[key];
    }
    
    public bool isFirstLoad { get; set; }
    public bool isOwnNube { get; set; }
}

/// <summary>
/// Describes what the Oort screen should select or zoom to when it opens. With the defaults, a
/// sector id of -1 and a type of UNKNOWN, no sector is targeted.
/// </summary>
public class StartSelectedBaseInfo
{
    public bool isNeedToSelect;
    public bool isNeedToZoom;
    public BaseInfo baseInfo;
    public long sectorId;
    public OortEntityType sectorType;
    
    public StartSelectedBaseInfo(BaseInfo startSelectedBase = null, bool isNeedToSelect = false, long startSelectedSectorId = -1, OortEntityType startSelectedSectorType = OortEntityType.UNKNOWN, bool isNeedToZoom = false)
    {
        this.isNeedToSelect = isNeedToSelect;
        baseInfo = startSelectedBase;
        sectorId = startSelectedSectorId;
        sectorType = startSelectedSectorType;
        this.isNeedToZoom = isNeedToZoom;
    }
}
