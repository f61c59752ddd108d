/*
 * Holds a base's motion as either a drift state, made of stored bearing and speed, or a current
 * maneuver. While a maneuver exists, CurrBearing and CurrSpeed are read from it at the server
 * tick, and the stored values are ignored. Finishing a maneuver copies its end values into the
 * stored state, while removing it keeps the old stored state. Every change notifies observers.
 */
using UnityEngine;

namespace AstroLords.Base {
    class MovementModel : Observers.Observable, IReadonlyMovementModel {

        ManeurModel _currManeur;
        int _currBearing, _currSpeed;

        public MovementModel(ManeurModel currManeur, int currBearing, int currSpeed) {
            _currBearing = currBearing;
            _currSpeed = currSpeed;
            _currManeur = currManeur;
        }

        /// <summary>
        /// An existing maneuver is updated in place, keeping the same object and its observers;
        /// otherwise a clone of the argument is kept.
        /// </summary>
        public void UpdateManuer(ManeurModel maneur) {
            if (_currManeur != null) {
                _currManeur.UpdateFrom(maneur);
            }
            else {
                _currManeur = maneur.Clone();
            }
            NotifyObservers();
        }

        public void Destroy() {
            if (_currManeur != null) {
                _currManeur.Destroy();
            }
        }

        /// <summary>
        /// The source's CurrBearing and CurrSpeed are its computed values, so a source in a
        /// maneuver gives the values at the current tick. Observers can be notified twice here,
        /// once inside UpdateManuer or RemoveManeur and once at the end.
        /// </summary>
        public void UpdateFrom(MovementModel movement) {
            _currBearing = movement.CurrBearing;
            _currSpeed = movement.CurrSpeed;

            if (_currManeur == null) {
                if (movement.CurrManeur != null) {
                    UpdateManuer((movement.CurrManeur as ManeurModel).Clone());
                }
            }
            else {
                if (movement.CurrManeur != null) {
                    _currManeur.UpdateFrom(movement.CurrManeur as ManeurModel);
                }
                else {
                    RemoveManeur();
                }
            }

            NotifyObservers();
        }


        public void FinishManeur() {
            if (_currManeur == null) {
                return;
            }
            // ManeurModel.EndBearing is the current phase's end. Past all phases that is the last
            // phase, so the stored state becomes the maneuver's final values.
            _currBearing = _currManeur.EndBearing;
            _currSpeed = _currManeur.EndSpeed;
            _currManeur = null;
            NotifyObservers();
        }

        public void RemoveManeur() {
            // Unlike FinishManeur, this keeps the stored bearing and speed and does not call the
            // maneuver's Destroy.
            _currManeur = null;
            NotifyObservers();
        }

        public IReadonlyManeurModel CurrManeur { get { return _currManeur; } }
        public int CurrBearing {
            get {
                if (_currManeur != null) {
                    int bearing;
                    int speed;
                    // Speed is filled as well, but only bearing is returned.
                    _currManeur.GetBearingSpeed(Assets.Scripts.AstroLords.Config.AppGlobalVariables.ServerTick,
                        out speed, out bearing);
                    return bearing;
                }
                else {
                    return _currBearing;
                }
            }
        }
        public int CurrSpeed {
            get {
                if (_currManeur != null) {
                    int bearing;
                    int speed;
                    _currManeur.GetBearingSpeed(Assets.Scripts.AstroLords.Config.AppGlobalVariables.ServerTick,
                        out speed, out bearing);
                    return speed;
                }
                else {
                    return _currSpeed;
                }
            }
        }

        public int EnergyConsumption
        {
            get {
                // Zero while drifting.
                return _currManeur == null ? 0 : _currManeur.EnergyConsumption;
            }
        }

        public override string ToString() {
            return string.Format("[CurrBearing={0}, CurrSpeed={1}, CurrManeur={2}]",
                CurrBearing, CurrSpeed, CurrManeur == null ? "drift" : CurrManeur.ToString());
        }

        public MovementModel Clone() {
            // Copies the stored drift values, not the ones derived from the maneuver, together
            // with a cloned maneuver.
            return new MovementModel(_currManeur == null ? null : _currManeur.Clone(), _currBearing, _currSpeed);
		}
	}
}
