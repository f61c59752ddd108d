/*
 * Reads and writes a TutorialInputTextStep in CommandData. It delegates the control and highlight
 * fields to TutorialInputStepSerializer and stores the minimum length itself.
 */
using Astrolords.Datatypes;
using AstroLords.Quests;
using System;
using UnityEngine;

namespace AstroLords.Tutorial
{
    public static class TutorialInputTextStepSerializer
    {
        public const string TypeName = "InputText";

        public static TutorialInputTextStep Deserialize(string name, bool isMilestone, bool isOptional, bool isFacultative, string onCurrentTipKey, Advisors onCurrentTipAdvisor, 
                                                        float duration, CommandData data)
        {
            // Stored under "MinKeys", not "MinInput" as in the number step, even though both
            // classes name the field minInput.
            var minInput = data.GetInt("MinKeys");
            int controlId;
            string controlName;
            int inputControlId;
            string inputControlName;
            HighlightSettings highlightSettings;
            TutorialInputStepSerializer.DeserializeInputStepParams(data, out controlId, out controlName, out inputControlId, out inputControlName, out highlightSettings);
            return new TutorialInputTextStep(name, isMilestone, isOptional, isFacultative, controlId, controlName, inputControlId, inputControlName, highlightSettings,
                                                onCurrentTipKey, onCurrentTipAdvisor, minInput, duration);
        }


        public static CommandData Serialize(TutorialInputTextStep step, CommandData data)
        {
            // Shared fields are written first, then Type and MinKeys, so these two take precedence
            // over any matching keys written by the shared serializer.
            data = TutorialInputStepSerializer.Serialize(step, data);
            data.SetString("Type", TypeName);
            data.SetInt("MinKeys", step.minInput);
            return data;
        }


    }
}
