/*
 * Stores the target scene of a TutorialGoToSpecificSceneStep under the "Scene" key, and writes the
 * type name "GoToScene" as well. On read, the shared step fields come in as arguments.
 */
using Astrolords.Datatypes;
using AstroLords.Quests;
using UnityEngine;

namespace AstroLords.Tutorial
{
    public static class TutorialGoToSpecificSceneStepSerializer
    {
        public const string TypeName = "GoToScene";

        public static TutorialGoToSpecificSceneStep Deserialize(string name, bool isMilestone, bool isOptional, bool isFacultative,string onCurrentTipKey, Advisors onCurrentTipAdvisor, 
                                                                float duration, CommandData data)
        {
            // Serialize always writes this key, so data it produced always carries the scene name.
            var scene = data.GetString("Scene");
            return new TutorialGoToSpecificSceneStep(name, isMilestone, isOptional, isFacultative, onCurrentTipKey, onCurrentTipAdvisor, scene, duration);
        }
        public static CommandData Serialize(TutorialGoToSpecificSceneStep step, CommandData data)
        {
            data.SetString("Type", TypeName);
            data.SetString("Scene", step.TargetSceneName);
            return data;
        }
    }
}
