/*
 * Holds the client-side state of one building on a base: its ids, hex positions, level, type, and
 * the conveyor running its current process (construction, upgrade, branch change or salvage). The
 * model can be observed, and it also observes its own conveyor, so each conveyor change is passed
 * on to the building's observers through UpdateData. The mutating methods change fields and then
 * call NotifyObservers. Level and type changes also rebuild the stored categories from the
 * CAPACITY buffs of the current level config. UpdateFrom merges refreshed state into an existing
 * instance and keeps its conveyor object where it can.
 */
using System;
using System.Collections.Generic;
using AstroLords.Base.Conveyors;
using AstroLords.Buffs;
using AstroLords.DataConstants;
using AstroLords.Domain;
using AstroLords.Domain.Account;
using AstroLords.Observers;
using Assets.Scripts.Common.Logic;
using Astrolords.Datatypes;
using Assets.Scripts.Datatypes;
using Assets.Scripts.Clean.Configuration;
using BaseLogic;
using Assets.Scripts.AstroLords.Net;
namespace AstroLords.Base.Buildings
{
    internal class BuildingModel : Observable, Observers.IObserver, IReadonlyBuildingModel
    {
        public readonly long _baseId, _id;
        private readonly long _playerId;
        private EntityType _buildingType;
        private HexCoo[] _positions;
        private int _level;
        private ProcessType _currProcessType;
        private ConveyorModel _currProcessConveyor;
        /// <summary>
        /// Categories this building provides capacity for at its current level.
        /// InitStoredCategories rebuilds this list, and UpdateFrom replaces it with the source
        /// model's list by reference.
        /// </summary>
        private IEnumerable<EntityCategory> _storedCategories;

        public BuildingModel(long id, long baseId, long playerId, EntityType buildingType, HexCoo[] positions, int level,
                             ProcessType currentProcessType, ConveyorModel currProcessConveyor)
        {
            _playerId = playerId;
            _id = id;
            _baseId = baseId;
            _buildingType = buildingType;
            _positions = positions;
            _level = level;
            // The conveyor is assigned through the property setter so that this model subscribes
            // as its observer. InitStoredCategories runs last because it reads the level config
            // selected by the type and level set above.
            CurrProcessConveyor = currProcessConveyor;
            CurrentProcessType = currentProcessType;
            InitStoredCategories();
        }
        #region IReadonlyBuildingModel implementation
        public long BaseId
        {
            get { return _baseId; }
        }

        public long Id
        {
            get { return _id; }
        }
        public long PlayerId
        {
            get { return _playerId; }
        }
        public EntityType BuildingType
        {
            get { return _buildingType; }
        }
        /// <summary>
        /// This is looked up on each read, so after ChangeBranch swaps the type it reports the new
        /// type's branch root.
        /// </summary>
        public EntityType BuildingBranchRootType
        {
            get { return BuildingConfig.GetBranchRoot(_buildingType); }
        }
        public HexCoo[] Positions
        {
            get { return _positions; }
        }
        public virtual int Level
        {
            get { return _level; }
            protected set { _level = value; }
        }
        public virtual ProcessType CurrentProcessType
        {
            get { return _currProcessType; }
            protected set { _currProcessType = value; }
        }

        public IReadonlyConveyorModel CurrProcessConveyor
        {
            get { return _currProcessConveyor; }
            // Replacing the conveyor destroys the old one and unsubscribes from it, then
            // subscribes to the new one. Assigning the instance already held does nothing, so that
            // instance is neither destroyed nor subscribed twice.
            set
            {
                if (_currProcessConveyor == value)
                    return;

                if (_currProcessConveyor != null)
                {
                    ConveyorModel oldConveyor = _currProcessConveyor;
                    // The field is cleared before Destroy, so anything that reads
                    // CurrProcessConveyor during that call sees no conveyor.
                    _currProcessConveyor = null;
                    oldConveyor.Destroy();
                    oldConveyor.RemoveObserver(this);
                }

                // A value that is not a ConveyorModel is stored as null, which leaves the building
                // with no process conveyor and no subscription.
                _currProcessConveyor = value as ConveyorModel;
                if (_currProcessConveyor != null)
                    _currProcessConveyor.AddObserver(this);
            }
        }

        /// <summary>
        /// This is fetched from the global config on every access, keyed by the current type.
        /// CurrLevelConfig and NextLevelConfig use it with Level and with Level + 1.
        /// </summary>
        public BuildingConfig Configuration
        {
            get
            {
                return BasesConfig.Instance.GetBuildingConfig(BuildingType);
            }
        }

        public BuildingLevelConfig CurrLevelConfig
        {
            get
            {
                return Configuration.GetLevelConfig(Level);
            }
        }

        public BuildingLevelConfig NextLevelConfig
        {
            get
            {
                return Configuration.GetLevelConfig(Level + 1);
            }
        }

        public ProductConfig GetModificationProcessConfig(ProcessType process)
        {
            return BuildingConfig.GetBuildingModificationProductConfig(_buildingType, _level, process);
        }

        /// <summary>
        /// A building with no conveyor draws no energy and no workers. Subclasses can override both
        /// consumption hooks, and the public properties below always read through them.
        /// </summary>
        protected virtual int EnergyConsumptionVirtual
        {
            get
            {
                if (CurrProcessConveyor != null)
                    return CurrProcessConveyor.EnergyConsumption;
                return 0;
            }
        }

        protected virtual int WorkerConsumptionVirtual
        {
            get
            {
                if (CurrProcessConveyor != null)
                    return CurrProcessConveyor.WorkerConsumption;
                return 0;
            }
        }
        /// <summary>
        /// Current energy consumption
        /// </summary>
        public int EnergyConsumption
        {
            get { return EnergyConsumptionVirtual; }
        }
        /// <summary>
        /// Current worker consumption
        /// </summary>
        public int WorkerConsumption
        {
            get { return WorkerConsumptionVirtual; }
        }
        #endregion
        #region public methods
        public virtual void Destroy()
        {
            ClearObservers();
        }
        /// <summary>
        /// Copies level, process type and the positions array reference from the other model. The
        /// conveyor is destroyed when the source has none, cloned in when this model has none, and
        /// otherwise updated in place, so this model keeps its existing subscription. Stored
        /// categories are taken from the source instead of being recomputed, and observers get a
        /// single notification at the end.
        /// </summary>
        public virtual void UpdateFrom(BuildingModel buildingModel)
        {
            _positions = buildingModel.Positions;
            Level = buildingModel.Level;
            CurrentProcessType = buildingModel.CurrentProcessType;
            if (buildingModel.CurrProcessConveyor == null)
            {
                if (_currProcessConveyor != null)
                    _currProcessConveyor.Destroy();
                CurrProcessConveyor = null;
            }
            else
            {
                // Cloning gives this model its own conveyor instance instead of sharing the
                // source's.
                if (_currProcessConveyor == null)
                    CurrProcessConveyor = buildingModel._currProcessConveyor.Clone();
                else
                {
                    _currProcessConveyor.UpdateFrom(buildingModel._currProcessConveyor);
                }
            }
            _storedCategories = buildingModel._storedCategories;

            NotifyObservers();
        }
        public void Move(HexCoo[] positions)
        {
            _positions = positions;
            NotifyObservers();
        }
        /// <summary>
        /// Clears the running process first and then raises the level. Stored categories are
        /// rebuilt after the increment because they come from the new level's config, and buffs for
        /// this building are recalculated before observers are told.
        /// </summary>
        public virtual void LevelUp()
        {
            RemoveCurrProcess();
            Level += 1;

            InitStoredCategories();

            BuffsController.OnBuildingChanged(PlayerId, Id);

            NotifyObservers();
        }
        /// <summary>
        /// A finished branch change raises the level and switches the type, so level 3 of one type
        /// becomes level 4 of selectedBranch, and categories are rebuilt from that new pair.
        /// Observers are notified before buffs are updated here, which is the reverse of the order
        /// in LevelUp.
        /// </summary>
        public virtual void ChangeBranch(EntityType selectedBranch)
        {
            RemoveCurrProcess();

            Level += 1;
            _buildingType = selectedBranch;

            InitStoredCategories();

            NotifyObservers();
            BuffsController.OnBuildingChanged(PlayerId, Id);
        }
        /// <summary>
        /// Each Start method sets the process type and swaps in the new conveyor; the setter
        /// destroys any conveyor that was there before.
        /// </summary>
        public void StartUpgrading(ConveyorModel upgradingConveyor)
        {
            CurrentProcessType = ProcessType.UPGRADE;
            CurrProcessConveyor = upgradingConveyor;
            NotifyObservers();
        }
        public void StartChangingBranch(ConveyorModel changingBranchConveyor)
        {
            CurrentProcessType = ProcessType.CHANGE_BRANCH;
            CurrProcessConveyor = changingBranchConveyor;
            NotifyObservers();
        }
        public void StartSalvaging(ConveyorModel salvageConveyor)
        {
            CurrentProcessType = ProcessType.SALVAGE;
            CurrProcessConveyor = salvageConveyor;
            NotifyObservers();
        }
        public void CancelCurrProcess()
        {
            RemoveCurrProcess();
            NotifyObservers();
        }
        /// <summary>
        /// Resets the process to NORMAL and drops the conveyor, which the setter destroys and
        /// unsubscribes from. Callers notify observers themselves.
        /// </summary>
        private void RemoveCurrProcess()
        {
            CurrentProcessType = ProcessType.NORMAL;
            CurrProcessConveyor = null;
        }
        public IEnumerable<EntityCategory> StoredCategories
        {
            get { return _storedCategories; }
        }
        /// <summary>
        /// Keeps only the buffs named CAPACITY and takes a category name out of each predicate.
        /// With the predicate '/BASE_ID/${BASE_ID}/CATEGORY/METAL/CAPACITY/', removing the search
        /// string leaves 'METAL/CAPACITY/'. Cutting the last 10 characters, the length of
        /// '/CAPACITY/', then leaves 'METAL'. Predicates without the search string are skipped, and
        /// any text before the search string stays part of the name.
        /// </summary>
        public void InitStoredCategories()
        {
            List<BuffConfig> configs = CurrLevelConfig.GetBuffConfigsCopy();
            // The loop runs backwards so that RemoveAt does not shift entries that have not been
            // checked yet.
            for (int i = configs.Count - 1; i >= 0; i--)
            {
                if (configs[i].Name != "CAPACITY")
                    configs.RemoveAt(i);
            }

            List<EntityCategory> storedCategories = new List<EntityCategory>();
            string searchString = "/BASE_ID/${BASE_ID}/CATEGORY/";
            for (int i = 0; i < configs.Count; i++)
            {
                int startIndex = configs[i].FullPredicate.IndexOf(searchString);
                if (startIndex == -1)
                    continue;

                string nameOfCategory = configs[i].FullPredicate.Remove(startIndex, searchString.Length);
                nameOfCategory = nameOfCategory.Remove(nameOfCategory.Length - "/CAPACITY/".Length);

                EntityCategory category = Entity.NameToEntityCategory(nameOfCategory);
                storedCategories.Add(category);
            }

            _storedCategories = storedCategories;
        }
        #endregion

        #region Object overriden methods
        public override string ToString()
        {
            return string.Format("BuildingModel, BuildingType={0}, level={2}, energy cons={3}, workers cons={4}, process conveyor = {1}",
                BuildingType, _currProcessConveyor == null ? "NONE" : _currProcessConveyor.ToString(), Level, EnergyConsumption, WorkerConsumption);
        }
        #endregion
        #region observer methods
        /// <summary>
        /// The observed conveyor calls this on each change, and the building notifies again so that
        /// its own observers see the conveyor's progress.
        /// </summary>
        public void UpdateData(IObservable data)
        {
            NotifyObservers();
        }
        #endregion

        /// <summary>
        /// Only SetSalvaged sets this, and this class never resets it.
        /// </summary>
        public bool IsSalvaged { get; private set; }

        public void SetSalvaged()
        {
            IsSalvaged = true;
        }

        /// <summary>
        /// Clones the conveyor but passes the same positions array reference. The constructor
        /// recomputes the stored categories and subscribes the clone to its new conveyor.
        /// </summary>
        public virtual BuildingModel Clone()
        {
            ConveyorModel conveyorModel = null;
            if (_currProcessConveyor != null)
            {
                conveyorModel = _currProcessConveyor.Clone();
            }
            return new BuildingModel(Id, _baseId, _playerId, _buildingType, _positions, _level, _currProcessType, conveyorModel);
        }

        public static Buff SolveMacrosForBuilding(IReadonlyBuildingModel building, BuffConfig config)
        {
            return SolveMacrosForBuilding(building.PlayerId, building.BaseId, building.Id, building.BuildingType, config);
        }

        /// <summary>
        /// Builds the macro substitution map for a buff config from BASE_ID, BUILDING_ID and
        /// BUILDING_TYPE, with the enum cast to long. The map is passed with the config to a new
        /// Buff.
        /// </summary>
        public static Buff SolveMacrosForBuilding(long playerId, long baseId, long buildingId, EntityType buildingType, BuffConfig config)
        {
            Dictionary<BuffConfig.MacrosPredicate, long> macrosValues = new Dictionary<BuffConfig.MacrosPredicate, long>();
            macrosValues.Add(BuffConfig.MacrosPredicate.BASE_ID, baseId);
            macrosValues.Add(BuffConfig.MacrosPredicate.BUILDING_ID, buildingId);
            macrosValues.Add(BuffConfig.MacrosPredicate.BUILDING_TYPE, (long)buildingType);

            return new Buff(config, macrosValues, null);
        }
    }
}
