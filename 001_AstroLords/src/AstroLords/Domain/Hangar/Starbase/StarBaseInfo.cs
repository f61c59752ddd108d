/*
 * Builds a snapshot of a starbase for display: its cannon and radar slots, its officer, artefact
 * and improve cards, its enable/disable switching timers, and its buffed capacities and
 * statistics. The snapshot is filled either from server CommandData or by cloning the live
 * starbase found through PlayerModel. When both a player id and a base id are set, the card
 * properties read the live model instead of the stored lists. RefreshStarbaseBuffs is the only
 * code here that sets the three card capacities, so the slot arrays and fullness checks depend on
 * it having run. Buffables are read and destroyed at once, except those returned by the
 * Calc…Buffable methods or handed to statistics.
 */
using Astrolords.Datatypes;
using System.Collections.Generic;
using AstroLords.Base;
using AstroLords.Base.Buildings;
using AstroLords.Base.Buildings.Starbase;
using AstroLords.Buffs;
using AstroLords.Cards;
using AstroLords.Configs;
using AstroLords.Domain.Base;
using AstroLords.Domain.Config;
using AstroLords.Player;
using UnityEngine;
using AppGlobalVariables = Assets.Scripts.AstroLords.Config.AppGlobalVariables;
using ProcessType = Assets.Scripts.Datatypes.ProcessType;
using Time = UnityEngine.Time;

namespace AstroLords.Domain.Hangar.Starbase {
    public class StarBaseInfo : BaseBuildingInfo {

        /// <summary>
        /// Cards parsed or cloned in the constructors. The public officers, artefacts and improves
        /// properties return these only while Starbase is null.
        /// </summary>
        public List<OfficerModel> _officers;
        public List<ArtefactModel> _artefacts;
        public List<ImproveModel> _improves; 
        
        /// <summary>
        /// Slot capacities after SLOT_LIMIT buffs, written by RefreshStarbaseBuffs. They size the
        /// officerSlots, artefactSlots and improveSlots arrays, so until then those arrays are
        /// empty.
        /// </summary>
        public int officersCapacity = 0;
        public int artefactsCapacity = 0;
        public int improvesCapacity;
        /// <summary>
        /// Unity Time.time, in seconds since startup, taken when a data or live snapshot is built.
        /// </summary>
        public float lastUpdatedLocalContentTime = 0;

        /// <summary>
        /// Number of cannons that count as existing. From data, these are the ones unlocked at the
        /// current Level; from the live model, it is its ExistingCannonsCount.
        /// </summary>
        protected int _cannonCount;
        protected readonly StarbaseConfig _config; 
        
        /// <summary>
        /// Switching start and end as server timestamps. A value of 0 means none is known, and the
        /// Get…SwitchingTime properties then project from the current time.
        /// </summary>
        long _switchingStartDate;
        long _switchingEndDate; 
        
        #region card slots
        /// <summary>
        /// Pairs each card EntityType with its card list and with its card class. Both maps are set
        /// only on the paths that load cards.
        /// </summary>
        private Dictionary<EntityType, System.Collections.IList> _cardsSlotsMap;
        private Dictionary<EntityType, System.Type> _cardsClassesMap;
        #endregion

        private int _currentHealth;
        private int _healthLimit;
       
        /// <summary>
        /// Bare instance with ids -1, a fresh statistics object, and empty cannon and radar lists.
        /// Card lists and capacities are left unset.
        /// </summary>
        protected StarBaseInfo() : base(null, -1, -1) {
            _config = ConfigController.Instance.getConfig<StarbaseConfig>();
            cannons = new List<IReadonlyStarbaseCannonModel>();
            radars = new List<IReadonlyStarbaseRadarModel>();
            statistics = new StarBaseStatistics();
        }
        
        /// <summary>
        /// Data-only snapshot with -1 for both ids, which the Starbase property treats as having no
        /// live model.
        /// </summary>
        public StarBaseInfo(CommandData data) : this(data, -1, -1) {}

        public StarBaseInfo(CommandData data, long baseId, long playerId) : base(data, baseId, playerId) {
            lastUpdatedLocalContentTime = Time.time;
            _config = ConfigController.Instance.getConfig<StarbaseConfig>();
            _switchingEndDate = 0;
            accelerated = false;
            // The presence of a switching object, not a flag value, marks a switch in progress.
            this.switching = data.ContainsKey("switching");
            if (switching) {
                CommandData switchingData = data.GetCommandData("switching");
                _switchingStartDate = switchingData.GetLong("startDate");
                _switchingEndDate = switchingData.GetLong("endDate");
                accelerated = switchingData.GetBool("accelerated");
            }
                       
            // One placeholder cannon is created per configured slot first. Server entries then
            // overwrite them by position, and slots missing from the data still exist.
            cannons = new List<IReadonlyStarbaseCannonModel>();
            for (int i = 0; i < _config.cannonSlots.Count; i++) {
                cannons.Add(new StarbaseCannonModel(i));
            }
            var cannonsFromData = CommandDataUtils.convertArrayToList<StarbaseCannonModel>(data, "cannons");
            _cannonCount = 0;
            for (int i = 0; i < cannonsFromData.Count; i++) {
                cannons[i] = cannonsFromData[i];
                // Only cannons whose accessibleLevel is at most the current Level count as
                // existing; e.g. Level 2 and accessible levels 1, 2, 3 give a count of 2.
                if (cannonsFromData[i].accessibleLevel <= Level) {
                    _cannonCount++;
                }
            }
            // Without a radar key the radar list stays empty.
            if (data.ContainsKey("radar")) {
                radars = new List<IReadonlyStarbaseRadarModel>();
                var radarSlots = CommandDataUtils.convertArrayToList<StarbaseRadarModel>(data.GetCommandData("radar"), "slots");
                foreach (var radarSlot in radarSlots) {
                    radars.Add(radarSlot);
                }
                // When the snapshot belongs to a known base, the raw radar data is also handed to
                // the live model.
                if (StarbaseModifyable != null) {
                    StarbaseModifyable.RadarData2 = data.GetCommandData("radar");
                }
            }else {
                radars = new List<IReadonlyStarbaseRadarModel>();
            }
            
            isUpgrading = data.GetInt("processType")== (int)ProcessType.UPGRADE;
            enabled = data.GetBool("enabled");
            // When the data has no hp key, HP keeps its default of 0.
            if (data.ContainsKey("hp")) {
                HP = data.GetInt("hp");
            }
            // The officers key gates all card parsing. Artifacts and improves are read without
            // their own key checks, and capacities and buffs are refreshed only in this branch.
            if (data.ContainsKey("officers")) {
                _officers = new List<OfficerModel>();
                var cardsData = data.GetCommandData("officers");
                foreach (CommandData officerData in cardsData.GetArray("data")) {
                    _officers.Add(new OfficerModel(officerData, true));
                }
                
                _artefacts = new List<ArtefactModel>();
                cardsData = data.GetCommandData("artifacts");
                foreach (CommandData artefactData in cardsData.GetArray("data")) {
                    artefacts.Add(new ArtefactModel(artefactData));
                }
                
                _improves = new List<ImproveModel>();
                cardsData = data.GetCommandData("improves");
                foreach (CommandData improveData in cardsData.GetArray("data")) {
                    improves.Add(new ImproveModel(improveData, true));
                }
                // cards slots init
                _cardsSlotsMap = new Dictionary<EntityType, System.Collections.IList> {
                    {EntityType.Artifact, _artefacts},
                    {EntityType.Officer, _officers},
                    {EntityType.Improve, _improves}
                };

                _cardsClassesMap = new Dictionary<EntityType, System.Type> {
                    {EntityType.Artifact, typeof (ArtefactModel)},
                    {EntityType.Officer, typeof (OfficerModel)},
                    {EntityType.Improve, typeof (ImproveModel)}
                };
                // statistics must exist before RefreshStarbaseBuffs, which writes buffables and
                // current health into it.
                statistics = new StarBaseStatistics();
                RefreshStarbaseBuffs();
            }else {
                // Without cards, RefreshStarbaseBuffs is not called, so the capacities stay 0 and
                // every slot array is empty.
                this._officers = new List<OfficerModel>();
                this._artefacts = new List<ArtefactModel>();
                this._improves = new List<ImproveModel>();
                statistics = new StarBaseStatistics();
            }
        }
        
        /// <summary>
        /// Builds the snapshot from the live starbase of the given player's base, storing Clone()
        /// results of its cannons, radars and cards.
        /// </summary>
        public StarBaseInfo(long baseId, long playerId) : base(PlayerModel.GetPlayer(playerId).GetBaseModel(baseId).Starbase.Id, baseId, playerId) {
            var starbase = PlayerModel.GetPlayer(playerId).GetBaseModel(baseId).Starbase;
         
            lastUpdatedLocalContentTime = Time.time;
            _config = ConfigController.Instance.getConfig<StarbaseConfig>();
            _switchingEndDate = 0;
            accelerated = false;
            this.switching = starbase.Switch.Switching;
            if (switching) {
                _switchingStartDate = starbase.Switch.SwitchingStartTime;
                _switchingEndDate = starbase.Switch.SwitchingEndTime;
                accelerated = starbase.Switch.Accelerated;
            }
     
            cannons = new List<IReadonlyStarbaseCannonModel>();
            for (int i = 0; i < _config.cannonSlots.Count; i++) {
                cannons.Add(new StarbaseCannonModel(i));
            }
            // Only the first ExistingCannonsCount positions take live cannons; later slots keep
            // their placeholders.
            _cannonCount = starbase.ExistingCannonsCount;
            for (int i = 0; i < _cannonCount; i++) {
                cannons[i] = (starbase.GetCannonByIndex(i) as StarbaseCannonModel).Clone();
            }

            radars = new List<IReadonlyStarbaseRadarModel>();
            for (int i = 0; i < starbase.RadarsCount; i++) {
                radars.Add((starbase.GetRadarByIndex(i) as StarbaseRadarModel).Clone());
            }
   
            isUpgrading = starbase.CurrentProcessType == ProcessType.UPGRADE;
            enabled = starbase.Switch.Enabled;
            // HP is not taken from the live model and is set to 0.
            HP = 0;

            _officers = new List<OfficerModel>();
            foreach (OfficerModel _officer in starbase.CardsHolder.GetOfficers()) {
                _officers.Add(_officer.Clone() as OfficerModel);
            }
            
            _artefacts = new List<ArtefactModel>();
            foreach (ArtefactModel _artefact in starbase.CardsHolder.GetArtifacts()) {
                artefacts.Add(_artefact.Clone() as ArtefactModel);
            }
            
            _improves = new List<ImproveModel>();
            foreach (ImproveModel _improve in starbase.CardsHolder.GetImproves()) {
                improves.Add(_improve.Clone() as ImproveModel);
            }
            // cards slots init
            _cardsSlotsMap = new Dictionary<EntityType, System.Collections.IList> {
                {EntityType.Artifact, artefacts},
                {EntityType.Officer, officers},
                {EntityType.Improve, improves}
            };

            _cardsClassesMap = new Dictionary<EntityType, System.Type> {
                {EntityType.Artifact, typeof (ArtefactModel)},
                {EntityType.Officer, typeof (OfficerModel)},
                {EntityType.Improve, typeof (ImproveModel)}
            };
            statistics = new StarBaseStatistics();
            // Repaired counts are set before RefreshStarbaseBuffs because it fills current health
            // only when repairedCannonsCount is above 0.
            statistics.repairedCannonsCount = starbase.WorkingCannonsCount;
            statistics.repairedRadarsCount = starbase.WorkingRadarsCount;
            RefreshStarbaseBuffs();
        }

        /// <summary>
        /// Live model for this base, or null unless both PlayerId and BaseId differ from -1.
        /// </summary>
        public virtual IReadonlyStarbaseModel Starbase {
            get {
                if (PlayerId != -1 && BaseId != -1) {
                    return PlayerModel.GetPlayer(PlayerId).GetBaseModel(BaseId).Starbase;
                }

                return null;
            }
        }

        /// <summary>
        /// Writable view of the live model. It is null when Starbase is null or is not a
        /// StarbaseModel.
        /// </summary>
        StarbaseModel StarbaseModifyable { 
            get { return Starbase as StarbaseModel; }
        }
        public virtual int HP { get; private set; }
        /// <summary>
        /// With a live model, each call builds a new list from the model's cards, so adding to the
        /// result leaves the model unchanged. Without one, the stored list itself is returned.
        /// </summary>
        public List<OfficerModel> officers {
            get {
                return Starbase == null ? _officers : new List<OfficerModel>(Starbase.CardsHolder.GetOfficers());
            }
        }
        public List<ArtefactModel> artefacts {
            get {
                return Starbase == null ? _artefacts : new List<ArtefactModel>(Starbase.CardsHolder.GetArtifacts());
            }
        }

        public List<ImproveModel> improves {
            get {
                return Starbase == null ? _improves : new List<ImproveModel>(Starbase.CardsHolder.GetImproves());                 
            }
        }
        
        public virtual List<IReadonlyStarbaseCannonModel> cannons { get; private set; }
        public virtual List<IReadonlyStarbaseRadarModel> radars { get; private set; }
        public virtual bool enabled { get; set; }
        public StarBaseStatistics statistics { get; protected set; }
        public virtual bool accelerated { get; set; }
        public virtual bool isUpgrading { get; set; }
        public virtual bool switching { get; set; }
        
        public StarbaseConfig Config {
            get { return _config; }
        }

        /// <summary>
        /// True if any entry in cannons is broken, including placeholder slots beyond cannonCount.
        /// </summary>
        public virtual bool IsCannonsBroken {
            get {
                foreach (var cannon in cannons) {
                    if (cannon.broken)
                        return true;
                }

                return false;
            }
        }
        
        public virtual bool IsRadarsBroken {
            get {
                foreach (IReadonlyStarbaseRadarModel radar in radars) {
                    if (radar.broken)
                        return true;
                }

                return false;
            }
        }
        public virtual int cannonCount {
            get { return _cannonCount; }
        }
        
        /// <summary>
        /// Formats as current/limit, for example 750/1000.
        /// </summary>
        public virtual string GetCurrentHealth {
            get { return string.Format("{0}/{1}", statistics.currentHealth, statistics.healthLimit); }
        }

        public virtual string GetRadarCurrentAndLimit {
            get { return string.Format("{0}/{1}", statistics.repairedRadarsCount, radars.Count); }
        }

        public virtual int RepairedRadarsCount {
            get { return statistics.repairedRadarsCount; }
        }

        public virtual int RepairedCannonsCount {
            get { return statistics.repairedCannonsCount; }
        }

        public virtual int RadarRadius {
            get { return statistics.radarRadius; }
        }

        public virtual int WeaponLimit {
            get { return statistics.weaponLimit; }
        }

        /// <summary>
        /// Scans the capacity-sized slot array for the card type and skips empty (null) slots. Any
        /// other card type returns false.
        /// </summary>
        public bool CardTypeNameAlreadyExists(EntityType cardType,  string name) {
            switch (cardType) {
                case EntityType.Officer:
		            foreach(OfficerModel _information in officerSlots)
		            {
		                if (_information == null)
		                    continue;
		                if (_information.name == name)
		                    return true;
		            }
		            break;
                case EntityType.Improve:
			        foreach(ImproveModel _information in improveSlots)
			        {
			            if (_information == null)
			                continue;            
			            if (_information.name == name)
			                return true;
			        }
			        break;
                case EntityType.Artifact:
                    foreach(ArtefactModel _information in artefactSlots)
                    {
                        if (_information == null)
			                continue;

                        if (_information.name == name)
                            return true;
                    }
                    break;
            }
            return false;
        }
        
        public virtual string GetCannonCurrentAndLimit {
            get { return string.Format("{0}/{1}", statistics.repairedCannonsCount, _cannonCount); }
        }

        public virtual string GetCannonWeaponCurrentAndLimit {
            // The limit comes from the base currently shown by BaseView2, not from this snapshot's
            // statistics.
            get { return string.Format("{0}/{1}", getCurrentWeaponsCount, BaseView2.ShownBase.Starbase.WeaponLimit); }
        }

        /// <summary>
        /// Sums quantity over all cannons and skips entries equal to -1. For example, quantities 5,
        /// -1 and 3 give 8.
        /// </summary>
        public virtual int getCurrentWeaponsCount {
            get {
                int total = 0;
                foreach (StarbaseCannonModel _cannon in cannons) {
                    if (_cannon.quantity == -1)
                        continue;
		            total += _cannon.quantity;
                }
                return total;
            }
        }
        
        /// <summary>
        /// Matches on each cannon's index field rather than its list position, and returns null
        /// when none matches.
        /// </summary>
        public virtual IReadonlyStarbaseCannonModel GetCannonByIndex(int index) {
            foreach (StarbaseCannonModel cannon in cannons) {
                if (cannon.index == index)
                    return cannon;
            }

            return null;
        }
        
	    /// <summary>
	    /// Searches the officers property, so with a live model it looks at the model's current
	    /// officers.
	    /// </summary>
	    public OfficerModel GetOfficer(int id) {
            foreach (OfficerModel _officer in officers) {
                if (_officer.id == id)
                    return _officer;
            }

            return null;
	    }

        public virtual IReadonlyStarbaseRadarModel GetRadarByIndex(int index) {
            foreach (StarbaseRadarModel radar in radars) {
                if (radar.index == index)
                    return radar;
            }
            return null;
        }

        /// <summary>
        /// Array of length officersCapacity, with the cards first and trailing nulls for free
        /// slots. List.CopyTo throws if there are more cards than the capacity. The setter ignores
        /// its value.
        /// </summary>
        public OfficerModel[] officerSlots {
            get {
                OfficerModel[] _array = new OfficerModel[officersCapacity];
                officers.CopyTo(_array);
                return _array;
            }
            set {
            }
        }

        public ImproveModel[] improveSlots {
            get {
                ImproveModel[] _array = new ImproveModel[improvesCapacity];
                improves.CopyTo(_array);
                return _array;
            }
            set {
            }
        }

        public ArtefactModel[] artefactSlots {
            get {
                ArtefactModel[] _array = new ArtefactModel[artefactsCapacity];
                artefacts.CopyTo(_array);
                return _array;
            }
        }

        /// <summary>
        /// A type counts as full when its last slot is filled, for example capacity 3 with 3 cards.
        /// The capacity must be at least 1 for a last slot to exist. Any other type counts as full.
        /// </summary>
        public bool isFullSlotForCardType(EntityType cardType) {
			switch (cardType)
			{
				case EntityType.Officer:
					return null != officerSlots[officerSlots.Length - 1];
				case EntityType.Improve:
					return null != improveSlots[improveSlots.Length - 1];
				case EntityType.Artifact:
					return null != artefactSlots[artefactSlots.Length - 1];
			}
			return true;
		}

        /**
         * Sum of cannon slots of levels starting from 0 to Level inclusive
         **/
        public int NextLevelCannonLimit {
            get {
                int limit = 0;
                // Stops early once the loop passes the configured levels. For example, Level 5
                // with three configured levels of 2, 3 and 4 cannon slots gives 9.
                for (int i = 0; i < Level + 1; i++) {
                    if (i >= _config.Levels.Count) return limit;
                    limit += _config.Levels[i].cannonsIndexes.Count;
                }
                return limit;
            }
        }

        /// <summary>
        /// Same sum as NextLevelCannonLimit, taken over radar slot indexes.
        /// </summary>
        public int NextLevelRadarLimit {
            get {
                int limit = 0;
                for (int i = 0; i < Level + 1; i++) {
                    if (i >= _config.Levels.Count) return limit;
                    limit += _config.Levels[i].radarSlotsIndexes.Count;
                }
                return limit;
            }
        }

        /// <summary>
        /// Merges the buffs of all current cards into StatInfo entries; an empty skill list is
        /// passed.
        /// </summary>
        public List<StatInfo> getStatistics {
		    get {
		        List<SkillInfo> skillInfos = new List<SkillInfo>();
		        return StatInfo.generateStatInfoByBuffContainers(officers, artefacts, improves, skillInfos);
		    }
	    }
        
        /// <summary>
        /// A server end date wins. Otherwise it adds the configured milliseconds of the next switch
        /// to the shown time: disabling (the accelerated variant if accelerated) when enabled, and
        /// enabling when disabled. For example, disabled with enablingTime 60000 gives ShownTime
        /// plus 60 s.
        /// </summary>
        public System.DateTime GetSwitchingTime {
            get {
                if (_switchingEndDate > 0) {
                    return AppUtils.dateByTimestamp(_switchingEndDate);
                }
                if (enabled) {
                    if (accelerated) {
                        return AppGlobalVariables.ShownTime
                            .AddMilliseconds(_config.acceleratedDisablingTime);
                    }
                    return AppGlobalVariables.ShownTime.AddMilliseconds(_config.disablingTime);
                }
                return AppGlobalVariables.ShownTime.AddMilliseconds(_config.enablingTime);
            }
        }
        
        /// <summary>
        /// Makes the same choice as GetSwitchingTime, but adds the configured durations to
        /// AppUtils.serverTick instead of returning a DateTime.
        /// </summary>
        public long GetEndSwitchingTime {
            get {
                if (_switchingEndDate > 0) {
                    return _switchingEndDate;
                }
                if (enabled) {
                    if (accelerated) {
                        return AppUtils.serverTick + _config.acceleratedDisablingTime;
                    }
                    return AppUtils.serverTick + _config.disablingTime;
                }
                return AppUtils.serverTick + _config.enablingTime;
            }
        }
        
        /// <summary>
        /// Server start date when known, otherwise the current server tick.
        /// </summary>
        public long GetStartSwitchingTime {
            get {
                if (_switchingStartDate > 0) {
                    return _switchingStartDate;
                }
                return AppUtils.serverTick;
            }
        }
        
        /// <summary>
        /// Write-only override of the end date. Setting 0 makes the getters project from now again.
        /// </summary>
        public long SwitchingEndDate {
            set { _switchingEndDate = value; }
        }

        /// <summary>
        /// Adds unbroken radars and cannons to the repaired counts already in statistics. It sets
        /// the radar radius from the summed radii of unbroken radars after the radar range buff;
        /// baseId scopes only that buff.
        /// </summary>
        public void CalculateStatistics(long baseId) {
            float radiusSum = 0;
            foreach (StarbaseRadarModel radar in radars) {
                if(radar.broken)
                    continue;

                statistics.repairedRadarsCount++;
                radiusSum += radar.radarRadius;

            }
            // This buffable exists only to read the buffed radius and is destroyed right after.
            // For example, radii 10 and 15 sum to 25 before buffs.
            var radarBuff = new BuffableFloat(radiusSum, "STARBASE/RADAR/RANGE", BaseView2.ShownPlayer.Id, new PredicatesCollection().AddBaseId(baseId));
            statistics.radarRadius =
                Mathf.RoundToInt(radarBuff.Value);
            radarBuff.Destroy();
            // Only the first _cannonCount cannons are checked, so placeholder slots past that
            // count are never counted as repaired.
            for (int i = 0; i < _cannonCount; i++) {
                if (cannons[i].broken)
                    continue;
                statistics.repairedCannonsCount++;
            }

            // Limits sum levels 0 to Level-1, one level fewer than the NextLevel limits, and
            // return once past the configured levels. radarLimit restarts from 0, while
            // cannonLimit adds to its current value.
            statistics.radarLimit = 0;
            for (int i = 0; i < Level; i++) {
                if(i>=_config.Levels.Count)return;
                statistics.cannonLimit += _config.Levels[i].cannonsIndexes.Count;
                statistics.radarLimit += _config.Levels[i].radarSlotsIndexes.Count;
            }
        }
        
        #region starbase optimization methods

        /// <summary>
        /// Recomputes the health and shell buffables and the three card capacities for the base
        /// shown by BaseView2, not for this instance's ids. Each capacity starts from the
        /// ShipsConfig value for STARBASE, or ALIEN_STARBASE when an alien base is shown. It is
        /// then passed through SLOT_LIMIT scoped to that card type.
        /// </summary>
        public void RefreshStarbaseBuffs() {
	        // When no base is shown the lord type falls back to Starbase, the type alien starbases have.
	        EntityType lordType = BaseView2.ShownBase == null ? EntityType.Starbase : BaseView2.ShownBase.Starbase.BuildingType;
	        var mainPredicates = new PredicatesCollection().AddBaseId(BaseView2.ShownBaseId);
            // Predicates narrow step by step: base, then lord (using the base id as lord id, as
            // the Calc methods do), then lord type, then ship type STARBASE.
            var mainLordPredicates = mainPredicates.Copy().AddLordId(BaseView2.ShownBaseId);
	        var mainLordTypePredicates = mainLordPredicates.Copy().AddLordType(lordType);
            var basicPredicates = mainLordTypePredicates.Copy().AddShipType(ShipType.STARBASE);
            statistics.SetBuffables(CalcStarbaseHealthLimitBuffable(BaseView2.ShownBaseId, BaseView2.ShownPlayer.Id),
                                    CalcStarbaseShellsLimitBuffable(BaseView2.ShownBaseId, BaseView2.ShownPlayer.Id));
            // Health is full when at least one cannon is repaired and 0 otherwise, so
            // repairedCannonsCount must be set before this call.
            statistics.currentHealth = statistics.repairedCannonsCount > 0 ? statistics.healthLimit : 0;

	        var lordSpecificPredicates = basicPredicates.Copy().AddCardType(EntityType.Artifact);
	        // определение лимита по аналогии с StarbaseInfo
	        string effect = "SLOT_LIMIT";
	        
	        int artefactSlotsCapacity = 0;
            if (AppGlobalVariables.getUIStrategy.isAlienBaseShowed) {
                artefactSlotsCapacity = ConfigController.Instance.getConfig<ShipsConfig>().Ships[ShipType.ALIEN_STARBASE].artefactCapacity;
            }else{
                artefactSlotsCapacity = ConfigController.Instance.getConfig<ShipsConfig>().Ships[ShipType.STARBASE].artefactCapacity;
            }
	        BuffableInt capacityBuffable = new BuffableInt(artefactSlotsCapacity, effect, BaseView2.ShownPlayer.Id, lordSpecificPredicates);
            artefactsCapacity = capacityBuffable.Value;
	        
	        int improveSlotsCapacity = 0;
            if (AppGlobalVariables.getUIStrategy.isAlienBaseShowed) {
                improveSlotsCapacity = ConfigController.Instance.getConfig<ShipsConfig>().Ships[ShipType.ALIEN_STARBASE].improveCapacity;
            }else{
                improveSlotsCapacity = ConfigController.Instance.getConfig<ShipsConfig>().Ships[ShipType.STARBASE].improveCapacity;
            }
            
	        lordSpecificPredicates = basicPredicates.Copy().AddCardType(EntityType.Improve);
	        // Each capacity buffable is destroyed before the variable is reused, and the last one
	        // is destroyed after reading.
	        capacityBuffable.Destroy();
	        capacityBuffable = new BuffableInt(improveSlotsCapacity, effect, BaseView2.ShownPlayer.Id, lordSpecificPredicates);
	        improvesCapacity = capacityBuffable.Value;

	        int officerSlotsCapacity = 0;
            if (AppGlobalVariables.getUIStrategy.isAlienBaseShowed) {
                officerSlotsCapacity = ConfigController.Instance.getConfig<ShipsConfig>().Ships[ShipType.ALIEN_STARBASE].officerCapacity;
            }else{
                officerSlotsCapacity = ConfigController.Instance.getConfig<ShipsConfig>().Ships[ShipType.STARBASE].officerCapacity;
            }
        
	        lordSpecificPredicates = basicPredicates.Copy().AddCardType(EntityType.Officer);
	        capacityBuffable.Destroy();
	        capacityBuffable = new BuffableInt(officerSlotsCapacity, effect, BaseView2.ShownPlayer.Id, lordSpecificPredicates);
            officersCapacity = capacityBuffable.Value;
	        capacityBuffable.Destroy();
   

        }
        
        /// <summary>
        /// Falls back to Starbase when the player has no model for that base.
        /// </summary>
        public static EntityType GetStarbaseType(long baseId, long playerId) {
	        var baseType = EntityType.Starbase;
	        IReadonlyBaseModel baseModel = PlayerModel.GetPlayer(playerId).GetBaseModel(baseId);
	        if (null != baseModel) {
                baseType = baseModel.Starbase.BuildingType;
            }
     
	        return baseType;
        }
        
	    /// <summary>
	    /// Returns a WEAPON_LIMIT buffable over the configured weapon limit, scoped like the health
	    /// buffable. The caller must Destroy it, as CalcStarbaseShellsLimit does.
	    /// </summary>
	    public static BuffableInt CalcStarbaseShellsLimitBuffable(long baseId, long playerId) {
            int weaponLimit = 0;
            EntityType lordType = GetStarbaseType(baseId, playerId);
            if (AppGlobalVariables.getUIStrategy.isAlienBaseShowed) {
                weaponLimit = ConfigController.Instance.getConfig<ShipsConfig>().Ships[ShipType.ALIEN_STARBASE].WeaponLimit;
            }else{
                weaponLimit = ConfigController.Instance.getConfig<ShipsConfig>().Ships[ShipType.STARBASE].WeaponLimit;
            }
            return new BuffableInt(weaponLimit,
                "WEAPON_LIMIT",
                playerId,
                new PredicatesCollection()
                    .AddBaseId(baseId)
                    .AddLordId(baseId)
                    .AddLordType(lordType)
                    .AddShipType(ShipType.STARBASE));
        }
		
	    /// <summary>
	    /// Reads the buffed value once, then releases the buffable.
	    /// </summary>
	    public static int CalcStarbaseShellsLimit(long baseId, long playerId) {
		    BuffableInt buff = CalcStarbaseShellsLimitBuffable(baseId, playerId);
		    int weaponLimit = buff.Value;
            buff.Destroy();
		    return weaponLimit;
	    }
        
        /// <summary>
        /// Same as the shell version, but applies HEALTH_LIMIT to the configured Health.
        /// </summary>
        public static BuffableInt CalcStarbaseHealthLimitBuffable(long baseId, long playerId) {
            int healthLimit = 0;
            EntityType lordType = GetStarbaseType(baseId, playerId);
            if (AppGlobalVariables.getUIStrategy.isAlienBaseShowed) {
                healthLimit = ConfigController.Instance.getConfig<ShipsConfig>().Ships[ShipType.ALIEN_STARBASE].Health;
            }else{
                healthLimit = ConfigController.Instance.getConfig<ShipsConfig>().Ships[ShipType.STARBASE].Health;
            }
            return new BuffableInt(healthLimit,
                "HEALTH_LIMIT",
                playerId,
                new PredicatesCollection()
                    .AddBaseId(baseId)
                    .AddLordId(baseId)
                    .AddLordType(lordType)
                    .AddShipType(ShipType.STARBASE));
        }
        
        public static int CalcStarbaseHealthLimit(long baseId, long playerId) {
            BuffableInt buff = CalcStarbaseHealthLimitBuffable(baseId, playerId);
            int healthLimit = buff.Value;
            buff.Destroy();
            return healthLimit;
        }
        
        #endregion
        
        /// <summary>
        /// Releases statistics, which received the health and shell buffables from
        /// RefreshStarbaseBuffs.
        /// </summary>
        public void Destroy() {
		    statistics.Destroy();
	    }
    }
}
