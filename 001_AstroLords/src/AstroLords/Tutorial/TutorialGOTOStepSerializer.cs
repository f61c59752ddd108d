/*
 * Converts TutorialGOTOStep branch data to and from CommandData. Reading accepts step targets
 * stored either as strings or as integers and turns both into strings; writing always stores
 * strings.
 */
using Astrolords.Datatypes;
using AstroLords.Quests;
using System;
using UnityEngine;

namespace AstroLords.Tutorial
{
    public static class TutorialGOTOStepSerializer
    {
        public const string TypeName = "TutorialGOTOStep";

        public static TutorialGOTOStep Deserialize(string name, bool isMilestone, bool isOptional, bool isFacultative,string onCurrentTipKey, Advisors onCurrentTipAdvisor, 
                                                    float duration, CommandData data)
        {
            var checkedControlId = data.GetInt("CheckedControlId");
            var checkedControlName = data.GetString("CheckedControlName");
            // An integer value such as 7 becomes "7", which PointedStep later parses back as index
            // 7. A string value is kept as it is and may be a step name.
            var stepSuccesId = data.GetRawValue("SuccessStepId") is string ? data.GetString("SuccessStepId") : data.GetInt("SuccessStepId").ToString();
            var stepFailId = data.GetRawValue("FailStepId") is string ? data.GetString("FailStepId") : data.GetInt("FailStepId").ToString();

            return new TutorialGOTOStep(name, isMilestone, isOptional, isFacultative, onCurrentTipKey, onCurrentTipAdvisor, checkedControlId, checkedControlName,
                                        stepSuccesId, stepFailId,
                                        duration);
        }
        public static CommandData Serialize(TutorialGOTOStep step, CommandData data)
        {
            data.SetInt("CheckedControlId", step.CheckedControlId);
            data.SetString("CheckedControlName", step.CheckedControlName);
            // Targets are written as strings, so data saved here takes the string branch on the
            // next read.
            data.SetString("SuccessStepId", step.SuccessStepId);
            data.SetString("FailStepId", step.FailStepId);
            data.SetString("Type", TypeName);
            return data;
        }
    }

}
