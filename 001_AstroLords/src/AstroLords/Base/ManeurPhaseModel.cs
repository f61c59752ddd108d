/*
 * Holds one maneuver phase: its start and end speed and bearing, its end time, and a time-ordered
 * list of steps. Each step gives the speed and bearing from its time onward. UpdateParams copies
 * the step list into a fresh list every time, so later changes to the caller's list do not reach
 * the phase.
 */
using System.Collections.Generic;
using UnityEngine;

namespace AstroLords.Base {
    public class ManeurPhaseModel {
        /// <summary>
        /// Steps built by ManeurPhaseModelDeserializer have any -1 replaced by the value carried
        /// forward from earlier steps.
        /// </summary>
        public struct Step { // -1 - no change
            public readonly int Speed;
            public readonly int Bearing;
            public readonly long Time;

            public Step(int speed, int bearing, long time) {
                Speed = speed;
                Bearing = bearing;
                Time = time;
            }
        }

        int _startBearing, _startSpeed;
        int _endBearing, _endSpeed;
        long _endTime;

        List<Step> _steps;

        /// <summary>
        /// endUpdateTime is stored as EndTime; a null steps list leaves the phase with no steps.
        /// </summary>
        public ManeurPhaseModel(int startBearing, int startSpeed, int endBearing, int endSpeed, long endUpdateTime,
            List<Step> steps) {
            UpdateParams(startBearing, startSpeed, endBearing, endSpeed, endUpdateTime, steps);
        }

        public void UpdateParams(int startBearing, int startSpeed, int endBearing, int endSpeed, long endTime,
            List<Step> steps) {
            _startBearing = startBearing;
            _startSpeed = startSpeed;

            _endBearing = endBearing;
            _endSpeed = endSpeed;
            _endTime = endTime;

            _steps = new List<Step>();
            if (steps != null) {
                foreach(Step step in steps) {
                    _steps.Add(step);
                }
            }
        }

        public void UpdateFrom(ManeurPhaseModel maneur) {
            UpdateParams(maneur.StartBearing, maneur.StartSpeed, maneur.EndBearing, maneur.EndSpeed, maneur.EndTime, maneur._steps);
        }

        public int StartBearing { get { return _startBearing; }}
        public int StartSpeed { get { return _startSpeed; }}

        public int EndBearing { get { return _endBearing; }}
        public int EndSpeed { get { return _endSpeed; } }
        public long EndTime { get { return _endTime; }}

        public override string ToString() {
            return string.Format(
                "[ManeurPhaseModel: EndBearing={0}, EndSpeed={1}, EndTime={2}, steps count = {3}]",
                EndBearing, EndSpeed, EndTime, _steps.Count
                );
        }

        /// <summary>
        /// The search starts at the first step, and a time beyond the last step returns the
        /// last step; the -1 and out-of-range branches cannot be reached from this
        /// loop.
        /// </summary>
        public void GetBearingShift(long time, out int speed, out int bearing) {
            // Stops at the last step whose successor is not strictly earlier than time. So a time
            // before the first step still gets the first step, and a time equal to a step's time
            // gets the step before it. Example: with steps at 10, 20 and 30, times 5 and 20 get
            // the step at 10, time 25 gets the step at 20, and time 40 gets the step at 30.
            int i = 0;
            while(i + 1 < _steps.Count && _steps[i+1].Time < time) {
                i++;
            }
            if (i == -1) {
                speed = StartSpeed;
                bearing = StartBearing;
            }
            else if (i >= _steps.Count) {
                speed = EndSpeed;
                bearing = EndBearing;
            }
            else {
                speed = _steps[i].Speed;
                bearing = _steps[i].Bearing;
            }
        }
    }
}
