/*
 * Reads one phase from server data: end bearing and speed, an optional end time, and a steps
 * object whose keys are times. Steps are sorted by time. Then every missing speed or bearing is
 * filled with the value in force before it, starting from the given initial values.
 */
using Astrolords.Datatypes;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AstroLords.Base {
    public static class ManeurPhaseModelDeserializer {

        public static ManeurPhaseModel Create(CommandData data, int initialSpeed, int initialBearing) {
            // The "bearing" and "speed" keys hold the phase's end bearing and end speed.
            int endBearing = Mathf.RoundToInt(data.GetFloat("bearing"));
            int endSpeed = Mathf.RoundToInt(data.GetFloat("speed"));
            // An absent endTime leaves 0.
            long endTime = 0;
            if (data.ContainsKey("endTime")) {
                endTime = data.GetLong("endTime");
            }

            CommandData stepsData = data.GetCommandData("steps");

            List<ManeurPhaseModel.Step> steps = new List<ManeurPhaseModel.Step>();
            foreach (string stepsKey in stepsData.GetKeys()) {
                // Keys must be whole-number strings; Int64.Parse throws on anything else.
                long time = Int64.Parse(stepsKey);
                CommandData cmd  = stepsData.GetCommandData(stepsKey);
                int newSpeed = -1;
                if(cmd.ContainsKey("speed")) {
                    newSpeed = Mathf.RoundToInt(cmd.GetFloat("speed"));
                }
                int newBearing = -1;
                if(cmd.ContainsKey("bearing")) {
                    newBearing = Mathf.RoundToInt(cmd.GetFloat("bearing"));
                }

                ManeurPhaseModel.Step step = new ManeurPhaseModel.Step(newSpeed, newBearing, time);
                int ind = 0;
                // Insertion keeps steps ordered by time; a step with the same time as an existing
                // one goes before it.
                while (ind < steps.Count && steps[ind].Time < time) {
                    ind++;
                }
                steps.Insert(ind, step);
            }

            // Example: initial speed 10 and bearing 90, with steps {5: speed 20} and {8: bearing
            // 180}, become (20, 90, 5) and (20, 180, 8).
            int tmpSpeed = initialSpeed;
            int tmpBearing = initialBearing;
            for (int i = 0; i < steps.Count; i++) {
                if (steps[i].Speed != -1) {
                    tmpSpeed = steps[i].Speed;
                }
                if (steps[i].Bearing != -1) {
                    tmpBearing = steps[i].Bearing;
                }
                steps[i] = new ManeurPhaseModel.Step(tmpSpeed, tmpBearing, steps[i].Time);
            }
            return new ManeurPhaseModel(initialBearing, initialSpeed, endBearing, endSpeed, endTime, steps);
        }
    }
}
