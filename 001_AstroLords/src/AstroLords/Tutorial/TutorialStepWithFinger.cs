using UnityEngine;
using AstroLords.Quests;
using Astrolords.Datatypes;

namespace AstroLords.Tutorial
{
	/// <summary>
	/// Step with animation of our finger.
	/// Supported cases:
	/// * click on UIButton
	/// * drag of UIButton.
	/// 
	/// Working in way to simulate situations when player did action and thus step is over.
	/// </summary>
	public abstract class TutorialStepWithFinger : TutorialPressButtonStep
	{
		/// <summary>
		/// The limit applies to the squared length, so any vector longer than one unit counts as
		/// movement.
		/// </summary>
		private const float MinDrag = 1f;

        public TutorialStepWithFinger(string name, bool isMilestone, bool isOptional, bool isFacultative, HighlightSettings highlightSettings, string onCurrentTipKey, 
            Quests.Advisors onCurrentTipAdvisor, Vector2 dragVector, int draggedControlId, string draggedControlName, float duration)
            : base(name, isMilestone, isOptional, isFacultative, draggedControlId, draggedControlName, highlightSettings, onCurrentTipKey, onCurrentTipAdvisor, duration)
        {
            DragVector = dragVector;
        }
	
		public virtual int DraggedControlId
		{
			get 
			{
				return _tutorialControlId;
			}
		}

		public virtual string DraggedControlName
		{
			get
			{
				return TutorialButtonName; 
			}
		}

		public Vector2 DragVector;
		
		/// <summary>
		/// Returns true if point should move on screen. Some animations may not have movent, for example animations 
		/// where point press or "rotates" around.
		/// </summary>
		/// <value><c>true</c> if finger can be shown; otherwise, <c>false</c>.</value>
		public bool FingerCanBeShown
		{
			get
			{
				// Comparing squared length avoids a square root; for example (1,1) gives 2, which
				// exceeds 1.
				return DragVector.sqrMagnitude > MinDrag;
			}
		}

		/// <summary>
		/// Gets a value indicating whether this instance is available. Pressing on button is enough.
		/// </summary>
		/// <value><c>true</c> if this instance is available; otherwise, <c>false</c>.</value>
		public override bool IsAccessible 
        {
			get 
            { 
	            // Not accessible until the control is registered and currently clickable.
	            TutorialControl tc =  TutorialControlsModel.Instance.GetControl(DraggedControlId, DraggedControlName);
	            if(tc==null)
					return false;
	            
	            // evaluate current buttons state
	            // while drag or click should be finished on particular button
	            return tc.IsClickable;
			}
		}

        public override void OnEditingGUI()
        {
            base.OnEditingGUI();
            GUILayout.BeginHorizontal();
            GUILayout.Label("Dragged vector");
            float val = DragVector.x;
            DebugPanel.NumericTextField(ref val);
            DragVector.x = val;
            val = DragVector.y;
            DebugPanel.NumericTextField(ref val);
            DragVector.y = val;
            GUILayout.EndHorizontal();
        }

        public override void OnBecameCurrentStep()
        {
            base.OnBecameCurrentStep();
			// The finger is hidden on entry, so subclasses must show it again themselves.
			TutorialView.Instance.HideFinger ();
		}
	}

	/// <summary>
	/// Serializes classes implementing <see cref="AstroLords.Tutorial.TutorialStepWithFinger"/>.
	/// It's not direct children of <see cref="AstroLords.Tutorial.TutorialStep"/>, because it can have more than one implementation/subclass for each
	/// type of step.
	/// </summary>
	public static class TutorialStepWithFingerSerializer 
	{
        public static CommandData Serialize(TutorialStepWithFinger step, CommandData data)
		{
            // The vector is stored scaled to screen height and truncated to whole numbers, so
            // fractional parts are lost.
            data.SetInt("DragVectorX", (int)TutorialDebugPanel.ToScreenHeightIndependant(step.DragVector.x));
            data.SetInt("DragVectorY", (int)TutorialDebugPanel.ToScreenHeightIndependant(step.DragVector.y));
            data.SetInt("DraggedControlId", step.DraggedControlId);
            // An empty name is not written, so readers must handle the key being absent.
            if (!string.IsNullOrEmpty(step.DraggedControlName))
            {
                data.SetString("DraggedControlName", step.DraggedControlName);
            }
            // Base button fields are written last, into the same data object.
            TutorialPressButtonStepSerializer.Serialize(step, data);
			return data;
        }

        /// <summary>
        /// Reads back what Serialize writes: the drag vector (scaled back to this screen's height),
        /// the dragged control's id and name (empty when absent) and the highlight settings.
        /// </summary>
        public static void DeserializeFingerParams(CommandData data, out UnityEngine.Vector2 dragVector, out int draggedControlId,
            out string draggedControlName, out HighlightSettings highlightSettings)
        {
            dragVector = new UnityEngine.Vector2(
                TutorialDebugPanel.FromScreenHeightIndependant(data.GetInt("DragVectorX", 0)),
                TutorialDebugPanel.FromScreenHeightIndependant(data.GetInt("DragVectorY", 0)));
            draggedControlId = data.GetInt("DraggedControlId", 0);
            draggedControlName = data.GetString("DraggedControlName", string.Empty);
            highlightSettings = HighlightSettingsSerializer.Deserialize(data);
        }
	}
}
