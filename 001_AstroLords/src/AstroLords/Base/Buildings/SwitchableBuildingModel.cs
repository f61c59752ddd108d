/*
 * A base building that can be paused by hand or automatically, and that counts its worker and
 * energy use only while it is not paused. The per-level consumption values come from two
 * buffables. These are rebuilt whenever the pause flags are loaded through Init or the level
 * changes, and the previous ones are destroyed first. Clone and UpdateFrom carry both pause flags
 * across. The pause setters and UpdateFrom notify observers.
 */
namespace AstroLords.Base.Buildings
{
    using AstroLords.Buffs;
    using Assets.Scripts.Datatypes;
    using System;

    internal class SwitchableBuildingModel : BuildingModel, IAutoPausable, IReadonlyBuildingModel, IReadonlySwitchableBuildingModel, AstroLords.Observers.IObservable
    {
        private bool _autoPaused;
        private bool _manualPaused;
        private BuffableInt _workersConsumption;
        private BuffableInt _energyConsumption;

        public SwitchableBuildingModel(long id, long baseId, long playerId, EntityType buildingType, HexCoo[] positions, int level, ProcessType currentProcessType, ConveyorModel buildingUpgradingConveyor, bool manualPaused, bool autoPaused) : base(id, baseId, playerId, buildingType, positions, level, currentProcessType, buildingUpgradingConveyor)
        {
            this.Init(manualPaused, autoPaused);
        }

        /// <summary>
        /// Copies the building with its own clone of the current process conveyor, so the copy and
        /// the original do not share that conveyor object.
        /// </summary>
        public override BuildingModel Clone()
        {
            ConveyorModel processConveyor = (base.CurrProcessConveyor == null) ? null : (base.CurrProcessConveyor as ConveyorModel).Clone();
            return new SwitchableBuildingModel(this._id, this._baseId, base.PlayerId, base.BuildingType, base.Positions, base.Level, base.CurrentProcessType, processConveyor, this._manualPaused, this._autoPaused);
        }

        /// <summary>
        /// Guarded because the fields are still null on the first call from Init.
        /// </summary>
        private void DestroyBuffables()
        {
            if (this._workersConsumption != null)
            {
                this._workersConsumption.Destroy();
            }
            if (this._energyConsumption != null)
            {
                this._energyConsumption.Destroy();
            }
        }

        /// <summary>
        /// Releases the base state first, then this class's two consumption buffables.
        /// </summary>
        public override void Destroy()
        {
            base.Destroy();
            this.DestroyBuffables();
        }

        private void Init(bool manualPaused, bool autoPaused)
        {
            this._autoPaused = autoPaused;
            this._manualPaused = manualPaused;
            this.UpdateConsumptionBuffables();
        }

        /// <summary>
        /// Destroys the old buffables before making new ones for the current player, base,
        /// building, type and level. Otherwise the old ones would stay alive after the fields are
        /// replaced.
        /// </summary>
        private void UpdateConsumptionBuffables()
        {
            this.DestroyBuffables();
            this._workersConsumption = BaseLogic.BuildingConfig.GetWorkersConsumptionWhenNotPausedBuffable(base.PlayerId, base.BaseId, base.Id, base.BuildingType, base.Level);
            this._energyConsumption = BaseLogic.BuildingConfig.GetEnergyConsumptionWhenNotPausedBuffable(base.PlayerId, base.BaseId, base.Id, base.BuildingType, base.Level);
        }

        public override string ToString() => 
            base.ToString() + $"; [SwitchableBuildingModel: AutoPaused={this.AutoPaused}, ManualPaused={this.ManualPaused}, WorkersConsumptionWhenNotPaused={this.WorkersConsumptionWhenNotPaused}, EnergyConsumptionWhenNotPaused={this.EnergyConsumptionWhenNotPaused}]";

        /// <summary>
        /// Expects buildingModel to be a SwitchableBuildingModel. Its pause flags are copied and
        /// the buffables are rebuilt for the level that base.UpdateFrom has just applied.
        /// </summary>
        public override void UpdateFrom(BuildingModel buildingModel)
        {
            base.UpdateFrom(buildingModel);
            SwitchableBuildingModel model = buildingModel as SwitchableBuildingModel;
            this.Init(model.ManualPaused, model.AutoPaused);
            // One notification after both flags are set. The property setters would notify once
            // per flag.
            base.NotifyObservers();
        }

        /// <summary>
        /// True when either flag is set; an auto pause wins even if the manual flag is off.
        /// </summary>
        public bool Paused
        {
            get
            {
                if (this.AutoPaused)
                {
                    return true;
                }
                return this.ManualPaused;
            }
        }

        public bool AutoPaused
        {
            get => 
                this._autoPaused;
            set
            {
                this._autoPaused = value;
                base.NotifyObservers();
            }
        }

        public bool ManualPaused
        {
            get => 
                this._manualPaused;
            set
            {
                this._manualPaused = value;
                base.NotifyObservers();
            }
        }

        public int WorkersConsumptionWhenNotPaused =>
            this._workersConsumption.Value;

        public int EnergyConsumptionWhenNotPaused =>
            this._energyConsumption.Value;

        /// <summary>
        /// Energy use of the building: the not-paused amount counts only while running, plus
        /// whatever the base class adds. With 5 here and 2 from the base, this gives 7 while
        /// running and 2 while paused.
        /// </summary>
        protected override int EnergyConsumptionVirtual
        {
            get
            {
                int consumption = 0;
                consumption += this.Paused ? 0 : this.EnergyConsumptionWhenNotPaused;
                return (consumption + base.EnergyConsumptionVirtual);
            }
        }

        protected override int WorkerConsumptionVirtual
        {
            get
            {
                int consumption = 0;
                consumption += this.Paused ? 0 : this.WorkersConsumptionWhenNotPaused;
                return (consumption + base.WorkerConsumptionVirtual);
            }
        }

        /// <summary>
        /// Reports the full not-paused amount whatever the current pause state, unlike
        /// WorkerConsumptionVirtual, which drops it to zero while paused.
        /// </summary>
        public int AutoPausableWorkersConsumption =>
            this.WorkersConsumptionWhenNotPaused;

        public int AutoPausableEnergyConsumption =>
            this.EnergyConsumptionWhenNotPaused;

        /// <summary>
        /// A level change rebuilds the consumption buffables, since they are requested for a given
        /// level.
        /// </summary>
        public override int Level
        {
            get => 
                base.Level;
            protected set
            {
                base.Level = value;
                this.UpdateConsumptionBuffables();
            }
        }
    }
}
