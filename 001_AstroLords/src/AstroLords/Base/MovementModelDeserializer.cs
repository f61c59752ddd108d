/*
 * Builds a MovementModel from movement data. If "maneuver" is present it builds a maneuver;
 * otherwise it builds a drift with normalized bearing and a speed that defaults to 0. Null data
 * gives a drift at bearing 0 and speed 0.
 */
using Astrolords.Datatypes;
using UnityEngine;

namespace AstroLords.Base {
    static class MovementModelDeserializer {

        public static MovementModel Create(CommandData data) {
            int speed = 0, bearing = 0;
            ManeurModel maneur = null;
            if (data != null) {
                // With a maneuver, the stored bearing and speed stay 0, since the maneuver
                // supplies the current values.
                if (data.ContainsKey("maneuver")) {
                    maneur = ManeurModelDeserializer.Create (data.GetCommandData ("maneuver"));
                } else {
                    bearing = Mathf.RoundToInt (GeometryUtils.correctAngle (data.GetFloat ("bearing")));
                    if (data.ContainsKey ("speed"))
                        speed = Mathf.RoundToInt (data.GetFloat ("speed"));
                    else
                        speed = 0;
                }
            }
            return new MovementModel(maneur, bearing, speed);
        }
    }
}
