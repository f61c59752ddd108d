/*
 * Reads and writes the input-control fields shared by every TutorialInputStep, on top of the
 * press-button fields handled by TutorialPressButtonStepSerializer.
 */
using Astrolords.Datatypes;
using AstroLords.Quests;
using UnityEngine;

namespace AstroLords.Tutorial
{
    public static class TutorialInputStepSerializer
    {
        public static void DeserializeInputStepParams(CommandData data, out int controlId, out string controlName, out int inputControlId, out string inputControlName, out HighlightSettings highlightSettings)
        {
            TutorialPressButtonStepSerializer.DeserializePressButtonParams(data, out controlId, out controlName, out highlightSettings);
            // Without an InputControlId key, the input control defaults to the pressed control's
            // id and name. With the key present, a missing name becomes empty.
            if (data.ContainsKey("InputControlId"))
            {
                inputControlId = data.GetInt("InputControlId");
                inputControlName = data.ContainsKey("InputControlName") ? data.GetString("InputControlName") : string.Empty;
            }
            else
            {
                inputControlId = controlId;
                inputControlName = controlName;
            }
        }

        public static CommandData Serialize(TutorialInputStep step, CommandData data)
        {
            data = TutorialPressButtonStepSerializer.Serialize(step, data);
            // Both keys are always written, so a later read takes the first branch above.
            data.SetString("InputControlName", step.InputButtonName);
            data.SetInt("InputControlId", step.InputControlId);
            return data;
        }
    }
}
