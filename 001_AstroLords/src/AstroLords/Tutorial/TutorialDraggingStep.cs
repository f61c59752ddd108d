/*
 * Defines a tutorial step in which the player drags a control, together with its CommandData
 * serializer. The finger-step base and its serializer handle the drag vector, the dragged control
 * and the highlight settings. This step adds a second control, identified by id and name, whose
 * becoming clickable counts as proof that the drag succeeded. Update polls that control every
 * frame until the chapter records the step as completed.
 */
using Astrolords.Datatypes;
using AstroLords.Quests;
using UnityEngine;

namespace AstroLords.Tutorial
{
    public static class TutorialDraggingStepSerializer
    {
        public const string TypeName = "Dragging";

        public static TutorialDraggingStep Deserialize(string name, bool isMilestone, bool isOptional, bool isFacultative, string onCurrentTipKey, Advisors onCurrentTipAdvisor,
                           float duration, CommandData data)
        {
            // The id is read without a default, while the name falls back to empty.
            var seenAfterDrag = data.GetInt("SeenAfterDraggingControlId");
            var seenName = data.GetString("SeenAfterDraggingControlName", string.Empty);

            int draggedControlId;
            string draggedName;
            Vector2 dragVector;
            HighlightSettings highlightSettings;
            // The shared finger parameters come from the base serializer, so every finger step
            // stores them the same way.
            TutorialStepWithFingerSerializer.DeserializeFingerParams(data, out dragVector, out draggedControlId, out draggedName,out highlightSettings);
            return new TutorialDraggingStep(name, isMilestone, isOptional, isFacultative, highlightSettings, onCurrentTipKey, onCurrentTipAdvisor,
                                            dragVector, draggedControlId, draggedName,
                                            seenAfterDrag, seenName, duration);
        }

        public static CommandData Serialize(TutorialDraggingStep step, CommandData data)
        {
            // The shared finger fields are written first and Type afterward, so if the base also
            // set Type, this step's type name is what remains.
            TutorialStepWithFingerSerializer.Serialize(step, data);
            data.SetString("Type", TypeName);
            data.SetInt("SeenAfterDraggingControlId", step.SeenAfterDraggingControlId);
            data.SetString("SeenAfterDraggingControlName", step.SeenAfterDraggingControlName);
            return data;
        }
    }


    public class TutorialDraggingStep : TutorialStepWithFinger
    {
        public TutorialDraggingStep(string name, bool isMilestone, bool isOptional, bool isFacultative,
                                    HighlightSettings highlightSettings, string onCurrentTipKey, Advisors onCurrentTipAdvisor,
                                    Vector2 dragVector, int draggedControlId, string draggedControlName,
                                    int seenAfterDraggingControlId, string seenAfterDraggingControlName, 
                                    float duration)
            : base(name, isMilestone, isOptional, isFacultative, highlightSettings, onCurrentTipKey, onCurrentTipAdvisor,
                    dragVector, draggedControlId, draggedControlName, duration)
        {
            SeenAfterDraggingControlId = seenAfterDraggingControlId;
            SeenAfterDraggingControlName = seenAfterDraggingControlName;
        }

        public override TutorialStep Clone()
        {
            return new TutorialDraggingStep(Name, IsMilestone, IsOptional, IsFacultative, HighlightSettings, OnCurrentTipKey, OnCurrentTipAdvisor, 
                                            DragVector, DraggedControlId, DraggedControlName, SeenAfterDraggingControlId, SeenAfterDraggingControlName, Duration);
        }

        public override string DefaultDebugName
        {
            get { return string.Format("Dragging step"); }
        }

        /// <summary>
        /// -1 and empty are only field initializers; the constructor always overwrites them.
        /// </summary>
        public int SeenAfterDraggingControlId = -1;
        public string SeenAfterDraggingControlName = string.Empty;

        public override void OnEditingGUI()
        {
            base.OnEditingGUI();

            GUILayout.BeginHorizontal();
            GUILayout.Label("Succesfull dragging indicator control");
            DebugPanel.NumericTextField(ref SeenAfterDraggingControlId);
            SeenAfterDraggingControlName = GUILayout.TextField(SeenAfterDraggingControlName);
            GUILayout.EndHorizontal();
        }


        public override void Update()
        {
            base.Update();
            // Once the chapter marks this step complete, polling stops, so OnStepCompleted is not
            // called again on later frames.
            if (TutorialController.PlayedChapter.IsCompleted(this))
                return;

            // The control is looked up by both id and name through TutorialControlsModel. It must
            // exist and be clickable for the drag to count.
            var control = TutorialControlsModel.Instance.GetControl(SeenAfterDraggingControlId, SeenAfterDraggingControlName);
            if (control != null && control.IsClickable)
            {
                TutorialController.PlayedChapter.OnStepCompleted(this);
            }
        }

   
    }
}
