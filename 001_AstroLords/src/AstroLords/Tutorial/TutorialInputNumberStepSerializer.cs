/*
 * Reads and writes a TutorialInputNumberStep in CommandData. The control, input control and
 * highlight fields go through TutorialInputStepSerializer; this serializer adds only the minimum
 * value under "MinInput" and the type name.
 */
using Astrolords.Datatypes;
using AstroLords.Quests;
using UnityEngine;

namespace AstroLords.Tutorial
{
    public static class TutorialInputNumberStepSerializer
    {
        public const string TypeName = "InputNumber";

        public static TutorialInputNumberStep Deserialize(string name, bool isMilestone, bool isOptional, bool isFacultative,string onCurrentTipKey, Advisors onCurrentTipAdvisor, 
                                                        float duration, CommandData data)
        {
            var minInput = data.GetInt("MinInput");
            int controlId;
            string controlName;
            int inputControlId;
            string inputControlName;
            HighlightSettings highlightSettings;
            // The shared parameters are read by the input-step serializer, which also supplies the
            // fallback when no separate input control is stored.
            TutorialInputStepSerializer.DeserializeInputStepParams(data, out controlId, out controlName, out inputControlId, out inputControlName, out highlightSettings);
            return new TutorialInputNumberStep(name, isMilestone, isOptional, isFacultative, controlId, controlName, inputControlId, inputControlName, highlightSettings,
                                                onCurrentTipKey, onCurrentTipAdvisor, minInput, 
                                                duration);
        }

        public static CommandData Serialize(TutorialInputNumberStep step, CommandData data)
        {
            // The shared fields are written first, and Type and MinInput follow, so they overwrite
            // any same-named keys the shared serializer might have set.
            data = TutorialInputStepSerializer.Serialize(step, data);
            data.SetString("Type", TypeName);
            data.SetInt("MinInput", step.minInput);
            return data;
        }
    }
}
