/*
 * Tracks a starbase's on/off state together with an in-progress toggle, its end time and whether
 * it was accelerated. Begin starts a toggle, Accelerate replaces the end time once, and Complete
 * flips Enabled and ends the toggle; each notifies observers such as StarbaseModel. Duration
 * depends on the direction of the toggle and is read from StarbaseConfig.
 */
using Assets.Scripts.Datatypes;
using AstroLords.Domain.Config;
using AstroLords.Observers;
using UnityEngine;

namespace AstroLords.Base.Buildings
{
    internal class StarbaseSwitch : Observable, IReadonlyStarbaseSwitch
    {
        private bool _enabled;
        private bool _switching;
        private bool _accelerated;
        private long _switchingEndTime;


        public StarbaseSwitch(bool enabled, bool switching, bool accelerated, long switchingEndTime)
        {
            _enabled = enabled;
            _switching = switching;
            _accelerated = accelerated;
            _switchingEndTime = switchingEndTime;
        }

        public bool Enabled { get { return _enabled; } }
        public bool Switching { get { return _switching; } }
        public bool Accelerated { get { return _accelerated; } }
        public long SwitchingEndTime { get { return _switchingEndTime; } }

        /// <summary>
        /// Derived backwards from the end time; for example, end 1000 with duration 300 gives start
        /// 700.
        /// </summary>
        public long SwitchingStartTime
        {
            get
            {
                if (!Switching)
                    return 0;
                return SwitchingEndTime - SwitchingDuration;
            }
        }
        /// <summary>
        /// Enabled is still the pre-toggle state. Disabled means enabling and takes enablingTime;
        /// enabled means disabling and takes the accelerated or normal disabling time. Acceleration
        /// is not considered when enabling.
        /// </summary>
        public long SwitchingDuration
        {
            get
            {
                if(!Switching)
                    return 0;
                long result;
                if(!Enabled)
                    result = StarbaseConfig.Instance.enablingTime;
                else if(Accelerated)
                    result = StarbaseConfig.Instance.acceleratedDisablingTime;
                else
                    result = StarbaseConfig.Instance.disablingTime;
                return result;
            }
        }

        /// <summary>
        /// A no-op when no toggle is in progress, so repeated completes cannot flip the state
        /// twice.
        /// </summary>
        public void Complete()
        {
            if (!_switching)
                return;

            _switching = false;
            _enabled = !_enabled;
            NotifyObservers();
        }

        /// <summary>
        /// Throws if a toggle is already running; a new toggle always starts unaccelerated.
        /// </summary>
        public void Begin(long endTime)
        {
            if (_switching)
                throw new UnityException("Starbase is already switching");

            _switching = true;
            _accelerated = false;
            _switchingEndTime = endTime;
            NotifyObservers ();
        }

        /// <summary>
        /// Applies at most once per toggle and is ignored when no toggle is running.
        /// </summary>
        public void Accelerate(long endTime)
        {
            if (!_switching || _accelerated)
                return;
            _switchingEndTime = endTime;
            _accelerated = true;
            NotifyObservers ();
        }

        public override string ToString()
        {
            return string.Format("[StarbaseSwitch: Enabled={0}, Switching={1}, Accelerated={2}, SwitchingEndTime={3}]", Enabled, Switching, Accelerated, SwitchingEndTime);
        }
        public StarbaseSwitch Clone()
        {
            return new StarbaseSwitch(_enabled, _switching, _accelerated, _switchingEndTime);
        }

        /// <summary>
        /// Only clears observers; the state itself is left unchanged.
        /// </summary>
        public void Destroy()
        {
            ClearObservers();
        }
    }
}
