/*
 * Parses a sabotage event: its kind, the target base name, and the effect as a whole-number
 * percentage.
 */
using AstroLords.Domain.Diplomacy;
using Astrolords.Datatypes;
using UnityEngine;

namespace AstroLords.Domain.Events
{
    public sealed class SabotageEventInfo : BaseEventInfo
    {
        public readonly SabotageType sabotageType;
        public readonly string baseName;
        public readonly int percentage;

        public SabotageEventInfo(CommandData commandData) : base(commandData)
        {
            sabotageType = (SabotageType) commandData.GetInt("sabotageType");
            baseName = commandData.GetString("baseName");
            // The server sends a fraction; for example, 0.256 × 100 = 25.6 rounds to 26.
            percentage = Mathf.RoundToInt(commandData.GetFloat("percentage") * 100);
        }
    }
}
