/*
 * Turns a maneuver message into a ManeurModel. A message with "steps" at the top level is one
 * phase read from the message itself. Otherwise the "phases" object is read in the fixed order
 * stopping, turning, speedUp, moving, finishing, and absent ones are skipped. Each phase starts
 * from the end speed and bearing of the phase before it, and the first starts from initialSpeed
 * and initialBearing, so the phases form one continuous chain.
 */
using Astrolords.Datatypes;
using System.Collections.Generic;
using UnityEngine;

namespace AstroLords.Base {
    public static class ManeurModelDeserializer {

        public static ManeurModel Create(CommandData data) {
            int startSpeed = data.GetInt("initialSpeed");
            int startBearing = data.GetInt("initialBearing");
            bool accelerated = data.GetBool("accelerated");
            OortLocationModel targetLocation = null;
            // Without a destination the target stays null, which ManeurModel prices as a free
            // maneuver through the buffable cost.
            if (data.ContainsKey("destination")) {
                targetLocation = OortLocationModelDeserializer.Create(data.GetCommandData("destination"));
            }

            List<ManeurPhaseModel> phases = new List<ManeurPhaseModel>();
            ManeurPhaseModel currPhase;

            // Single-phase form: the same data supplies the phase's end values, end time and
            // steps.
            if (data.ContainsKey("steps")) {
                currPhase = ManeurPhaseModelDeserializer.Create(data, startSpeed, startBearing);
                phases.Add(currPhase);
            }
            else {
                CommandData phasesData = data.GetCommandData("phases");
                if (phasesData.ContainsKey("stopping")) {
                    currPhase = ManeurPhaseModelDeserializer.Create(
                        phasesData.GetCommandData("stopping"), startSpeed, startBearing);
                    // Chaining example: a stopping phase that ends at speed 0 and bearing 90 makes
                    // the next present phase start at 0 and 90.
                    startSpeed = currPhase.EndSpeed;
                    startBearing = currPhase.EndBearing;
                    phases.Add(currPhase);
                }
                if (phasesData.ContainsKey("turning")) {
                    currPhase = ManeurPhaseModelDeserializer.Create(
                        phasesData.GetCommandData("turning"), startSpeed, startBearing);
                    startSpeed = currPhase.EndSpeed;
                    startBearing = currPhase.EndBearing;
                    phases.Add(currPhase);
                }
                if (phasesData.ContainsKey("speedUp")) {
                    currPhase = ManeurPhaseModelDeserializer.Create(
                        phasesData.GetCommandData("speedUp"), startSpeed, startBearing);
                    startSpeed = currPhase.EndSpeed;
                    startBearing = currPhase.EndBearing;
                    phases.Add(currPhase);
                }
                if (phasesData.ContainsKey("moving")) {
                    currPhase = ManeurPhaseModelDeserializer.Create(
                        phasesData.GetCommandData("moving"), startSpeed, startBearing);
                    startSpeed = currPhase.EndSpeed;
                    startBearing = currPhase.EndBearing;
                    phases.Add(currPhase);
                }
                if (phasesData.ContainsKey("finishing")) {
                    currPhase = ManeurPhaseModelDeserializer.Create(
                        phasesData.GetCommandData("finishing"), startSpeed, startBearing);
                    startSpeed = currPhase.EndSpeed;
                    startBearing = currPhase.EndBearing;
                    phases.Add(currPhase);
                }
            }

            // The list order built here is the order GetPhase searches by end time.
            return new ManeurModel(accelerated, targetLocation, phases);
        }
    }
}
