/*
 * Models one maneuver as a target location plus an ordered list of phases, each ending at its
 * EndTime. The speed and bearing properties answer for whichever phase is current at the server
 * tick. Every constructor and UpdateFrom go through UpdateParams, which builds a buffable energy
 * cost tied to the current player and the shown base and then notifies observers, so both must
 * exist before a maneuver is created. For a maneuver without a target, energy cost is computed on
 * read from config prices and passed through the buffable value. A maneuver to a location uses the
 * plain config sum instead. Destroy releases the buffable value.
 */
using AstroLords.Buffs;
using AstroLords.Domain;
using AstroLords.Observers;
using AstroLords.Player;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.Base.Logic;
using System.Collections.Generic;
using UnityEngine;

namespace AstroLords.Base {
    public class ManeurModel : Observable, IReadonlyManeurModel {
        private bool _accelerated;
        private IReadonlyOortLocationModel _targetLocation;
        private List<ManeurPhaseModel> _phases;

        /// <summary>
        /// Buffable cost keyed by the maneuver energy consumption id and scoped to the current
        /// player and the shown base; UpdateParams replaces it on every call.
        /// </summary>
        BuffableInt BuffableEnergyConsumption;

        public ManeurModel(bool accelerated, OortLocationModel targetLocation,
            List<ManeurPhaseModel> phases) {
            if (phases.Count == 0) Debug.Log("hi");
            UpdateParams(accelerated, targetLocation, phases);
        }

        public ManeurModel(int endBearing, int endSpeed, IReadonlyOortLocationModel targetLocation) :
        this(-1, -1, endBearing, endSpeed, targetLocation) {}

        /// <summary>
        /// Builds one phase that never ends (EndTime long.MaxValue) and has no steps, so the end
        /// bearing and speed are returned at any time; the maneuver is not accelerated. The
        /// two-argument constructor passes -1 as start bearing and speed.
        /// </summary>
        public ManeurModel(int startBearing, int startSpeed, int endBearing, int endSpeed, IReadonlyOortLocationModel targetLocation) {
            List<ManeurPhaseModel> phases = new List<ManeurPhaseModel>();
            ManeurPhaseModel phase = new ManeurPhaseModel(startBearing, startSpeed, endBearing, endSpeed, long.MaxValue, null);
            phases.Add(phase);

            UpdateParams(false, targetLocation, phases);
        }

        public void UpdateParams(bool accelerated, IReadonlyOortLocationModel targetLocation,
            List<ManeurPhaseModel> phases) {
            _accelerated = accelerated;
            _targetLocation = targetLocation;
            _phases = phases;

            BuffableEnergyConsumption = new BuffableInt(0,
                "MANEUVER/ENERGY_CONSUMPTION", PlayerModel.CurrPlayer.Id,
                new PredicatesCollection().AddBaseId(BaseModel.ShownBaseModel.BaseId));

            NotifyObservers();
        }

        public ManeurModel Clone() {
            // The clone receives the same target location object and the same phase list instance,
            // so later changes to either are seen through both. A target that is not an
            // OortLocationModel becomes null.
            return new ManeurModel(this.Accelerated, this.TargetLocation as OortLocationModel, this._phases);
        }

        public void Destroy() {
            BuffableEnergyConsumption.Destroy();
        }

        public void UpdateFrom(ManeurModel maneur) {
            // Unlike Clone, the target location is copied here, while the phase list is still
            // shared with maneur.
            OortLocationModel maneurLocation = maneur.TargetLocation == null
                ? null : (maneur.TargetLocation as OortLocationModel).Clone();
            UpdateParams(maneur.Accelerated, maneurLocation, maneur._phases);
        }

        private ManeurPhaseModel CurrPhase {
            get {
                return GetPhase(AppGlobalVariables.ServerTick);
            }
        }

        /// <summary>
        /// Returns the first phase whose EndTime is not before time, or the last phase once time is
        /// past all of them. Example: with phases ending at 100 and 200, time 100 gets the first
        /// phase, 150 gets the second, and 500 also gets the second.
        /// </summary>
        private ManeurPhaseModel GetPhase(long time) {
            int ind = 0;
            while(ind < _phases.Count -1 && _phases[ind].EndTime < time) {
                ind++;
            }
            return _phases[ind];
        }

        public int StartBearing { get {
            return CurrPhase.StartBearing;
        }}
        public int StartSpeed { get {
            return CurrPhase.StartSpeed;
        }}
        public bool Accelerated { get { return _accelerated; }}
        public IReadonlyOortLocationModel TargetLocation { get { return _targetLocation; }}
        public int EndBearing { get {
            return CurrPhase.EndBearing;
        }}
        public int EndSpeed { get {
            return CurrPhase.EndSpeed;
        }}
        public long EndPhaseTime { get {
            return CurrPhase.EndTime;
        }}
        /// <summary>
        /// End of the whole maneuver, taken from the last phase whatever the current one is.
        /// </summary>
        public long EndTime { get {
            return _phases[_phases.Count - 1].EndTime;
        }}

        public override string ToString() {
            return string.Format(
                "[Maneur: Accelerated={0}, TargetLocation={1}, EndBearing={2}, EndSpeed={3}, EndTime={4}]",
                Accelerated, TargetLocation == null ? "no location" : TargetLocation.ToString(),
                EndBearing, EndSpeed, EndPhaseTime);
        }

        public int EnergyConsumption {
            get {
                if (TargetLocation == null) {
                    // Each change is clamped to 0..1, so any change in speed or bearing counts as
                    // one unit. Example: speeds 5 and 2 give 1, which costs one unit of the speed
                    // price.
                    int speedChange = (int)Mathf.Clamp01(Mathf.Abs(StartSpeed - EndSpeed));
                    int bearingChangeDegrees = (int)Mathf.Clamp01(Mathf.Abs(StartBearing - EndBearing));

                    int resCost = Mathf.RoundToInt (speedChange * OortCloudConfig.Instance.maneuverSpeedChangingPricePerUnitInEnergy) +
                        Mathf.RoundToInt (bearingChangeDegrees * OortCloudConfig.Instance.maneuverDegreeChangingPricePerUnitInEnergy);

                    // The raw cost becomes the buffable base value, and the buffed Value is
                    // returned.
                    BuffableEnergyConsumption.UpdateInitialValue(resCost, false);

                    return BuffableEnergyConsumption.Value;
                } else {
                    // With a target location, the cost is the sum of both unit prices, unbuffed.
                    return OortCloudConfig.Instance.maneuverSpeedChangingPricePerUnitInEnergy +
                        OortCloudConfig.Instance.maneuverDegreeChangingPricePerUnitInEnergy;
                }
            }
        }

        public void GetBearingSpeed(long time, out int speed, out int bearing) {
            // Picks the phase for that time, then the step inside that phase.
            GetPhase(time).GetBearingShift(time, out speed, out bearing);
        }

        public int BearingShift {
            get {
                // DeltaAngle gives the shortest signed turn from EndBearing to StartBearing, in
                // -180..180. Example: end 350 and start 10 give 20.
                return Mathf.RoundToInt(Mathf.DeltaAngle(EndBearing, StartBearing));
            }
        }
        public int SpeedShift {
            get {
                // Positive when the maneuver slows down.
                return StartSpeed - EndSpeed;
            }
        }

        /// <summary>
        /// Server quote for a maneuver to a chosen point: the duration is computed as quoted end
        /// time minus server time, plus energy and mineral costs.
        /// </summary>
        public class ManeurToSpecificPointPrice {
            public readonly long Duration;
            public readonly int Energy;
            public readonly int Minerals;

            public ManeurToSpecificPointPrice(long duration, int energy, int minerals) {
                Duration = duration;
                Energy = energy;
                Minerals = minerals;
            }
        }
    }
}
