/*
 * A tutorial step that is completed when the game reaches a named scene. IsAccessible requires a
 * go-to-scene button for that scene to be registered in TutorialControlsModel and to be clickable.
 * Update polls the current scene every frame and reports completion only while this instance is
 * one of the chapter's current steps.
 */
using Astrolords.Datatypes;
using AstroLords.Quests;
using UnityEngine;

namespace AstroLords.Tutorial
{
    public class TutorialGoToSpecificSceneStep : TutorialStep
    {
        public TutorialGoToSpecificSceneStep(string name, bool isMilestone, bool isOptional, bool isFacultative,
                                    string onCurrentTipKey, Advisors onCurrentTipAdvisor, string targetSceneName,
                                    float duration)
            : base(name, isMilestone, isOptional, isFacultative, onCurrentTipKey, onCurrentTipAdvisor, duration)
        {
            TargetSceneName = targetSceneName;
        }

        public override TutorialStep Clone()
        {
            return new TutorialGoToSpecificSceneStep(Name, IsMilestone, IsOptional, IsFacultative, OnCurrentTipKey, OnCurrentTipAdvisor, TargetSceneName, Duration);
        }

        public override string DefaultDebugName
        {
            get { return string.Format("Go to scene {0}", TargetSceneName); }
        }

        public string TargetSceneName;

        public override bool IsAccessible
        {
            get
            {
                var goSceneButton = GetTargetButton();
                if (goSceneButton == null)
                    return false;

                return goSceneButton.IsClickable;
            }
        }

        /// <summary>
        /// Linear search that returns the first registered button whose TargetSceneName matches
        /// exactly, or null if none does.
        /// </summary>
        public TutorialGoToSceneButton GetTargetButton()
        {
            var goSceneButtons = TutorialControlsModel.Instance.GetGoToSceneButtons();
            foreach (var scene in goSceneButtons)
            {
                if (scene.TargetSceneName == TargetSceneName)
                    return scene;
            }
            return null;
        }

        public override void OnEditingGUI()
        {
            base.OnEditingGUI();

            GUILayout.BeginHorizontal();
            GUILayout.Label("Target scene is " + TargetSceneName);
            // Each button sets one fixed scene identifier. The comparisons in Update and
            // GetTargetButton are exact, so these strings must match the scene names used at
            // runtime.
            if (GUILayout.Button("Base"))
            {
                TargetSceneName = "base";
            }
            if (GUILayout.Button("Hangar"))
            {
                TargetSceneName = "hangar";
            }
            if (GUILayout.Button("Oort"))
            {
                TargetSceneName = "oortCloud";
            }
            if (GUILayout.Button("Fight"))
            {
                TargetSceneName = "fight";
            }
            GUILayout.EndHorizontal();
        }

        public override void Update()
        {
            base.Update();

            if (Scene.CurrentScene == TargetSceneName)            
            {
                foreach (var step in TutorialController.PlayedChapter.CurrentSteps)
                {
                    // Casting to object forces a reference comparison, so only this exact instance
                    // counts, not another step that compares equal.
                    if ((object)step == (object)this)
                    {
                        TutorialController.PlayedChapter.OnStepCompleted(this);
                        // Stopping at the first match limits completion to one call per Update.
                        break;
                    }
                }
            }
        }

    }
}
