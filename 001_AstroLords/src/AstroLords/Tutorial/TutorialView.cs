/*
 * Points the player at things during the tutorial. It shows a 2D arrow aimed at a tutorial control
 * or a scene transform, a drag finger, a building selection highlight and an unblocking effect.
 * The instance registers as the static Instance on enable and clears it on disable.
 * ShownTutorialControlId and ShownTransform record the current target; -1 and null mean there is
 * none, or that the target is not a control. Hiding the arrow, fully or on disable, also removes
 * the building selection.
 */
using System;

namespace AstroLords.Tutorial
{
	public class TutorialView : UnityEngine.MonoBehaviour
	{
		public static TutorialView Instance
		{
			get;
			private set;
		}
		public int ShownTutorialControlId
		{
			get;
			private set;
		}
		public UnityEngine.Transform ShownTransform
		{
			get;
			private set;
		}
		public bool ArrowShown
		{
			get
			{
				return !this._arrow.IsHidden;
			}
		}
		[UnityEngine.SerializeField]
		private Tutorial2DArrow _arrow;
		[UnityEngine.SerializeField]
		private TutorialFinger _finger;
		[UnityEngine.SerializeField]
		private UnityEngine.GameObject _unblockingEffectPrefab;
		private void OnEnable()
		{
			TutorialView.Instance = this;
		}
		private void OnDisable()
		{
			TutorialView.Instance = null;
			// Removing the selection here stops a building highlight from outliving the disabled
			// view.
			this.HideBuildingSelection();
		}
		public void HideArrowAndFinger()
		{
			if (this._arrow != null)
			{
				this._arrow.Hide();
			}
			if (this._finger != null)
			{
				this._finger.Hide();
			}
			this.HideBuildingSelection();
			// -1 marks that no tutorial control is targeted.
			this.ShownTutorialControlId = -1;
			this.ShownTransform = null;
		}
		public void HideFinger()
		{
			if (this._finger != null)
			{
				this._finger.Hide();
			}
		}
		public void HideArrow()
		{
			if (this._arrow != null)
			{
				this._arrow.Hide();
			}
			this.HideBuildingSelection();
		}
		private void HideBuildingSelection()
		{
			if (BuildingStateVisualizationView.Instance != null)
			{
				BuildingStateVisualizationView.Instance.RemoveSelectionView();
			}
		}
		public void ShowArrow(int tutorialControlId, string tutorialControlName, HighlightSettings highlightSettings)
		{
			// The control is looked up by id and name; if none is found, the call does nothing and
			// the earlier state stays.
			TutorialControl control = TutorialControlsModel.Instance.GetControl(tutorialControlId, tutorialControlName);
			if (control != null)
			{
				this.ShownTutorialControlId = tutorialControlId;
				// Left and right arrows sit beside the control, so their offset comes from its
				// width; up and down arrows use its height.
				bool isHorizontalArrow = highlightSettings.ArrowDirection == Tutorial2DArrow.ArrowDirection.Left || highlightSettings.ArrowDirection == Tutorial2DArrow.ArrowDirection.Right;
				UnityEngine.Vector2 highlightCenterShift;
				bool isRound;
				if (!highlightSettings.TutorialControlParamsOverriden)
				{
					highlightCenterShift = new UnityEngine.Vector2(control.CenterShiftX, control.CenterShiftY);
					isRound = control.IsRound;
				}
				else
				{
					// The override size is written onto the control itself, so it stays on that
					// control after this call.
					control.OverridenSizeX = highlightSettings.HighlightSize.x;
					control.OverridenSizeY = highlightSettings.HighlightSize.y;
					highlightCenterShift = highlightSettings.HighlightShift;
					isRound = highlightSettings.HighlightIsRound;
				}
				// Worked case: a 200 by 80 control with ArrowShift 10 gives 80*0.5+10 = 50 for an
				// up or down arrow, and 200*0.5+10 = 110 for a left or right one.
				float arrowShift = ((!isHorizontalArrow) ? (control.GetSize().y * 0.5f) : (control.GetSize().x * 0.5f)) + highlightSettings.ArrowShift;
				// GetSize is passed as a function, not a value, so the arrow can ask for the size
				// again later.
				this._arrow.Show(control, highlightSettings, arrowShift, new Func<UnityEngine.Vector2>(control.GetSize), highlightCenterShift, isRound, control.CanMove);
			}
		}
		public void ShowArrow(UnityEngine.Transform targetPos, long buildingId)
		{
			// A 3D target is not a tutorial control, so the id resets to -1; the arrow always
			// points from the top.
			this.ShownTutorialControlId = -1;
			this.ShownTransform = targetPos;
			this._arrow.Show3D(targetPos, Tutorial2DArrow.ArrowDirection.Top);
			// A building id of -1 means no building selection is added.
			if (buildingId != -1L && BuildingStateVisualizationView.Instance != null)
			{
				BuildingStateVisualizationView.Instance.AddOrReplaceSelectionView(buildingId);
			}
		}
		public void ShowFinger(UnityEngine.Transform sourceTransform, UnityEngine.Vector2 dragVector, UnityEngine.Vector2 dragShift)
		{
			if (this._finger != null)
			{
				this.ShownTutorialControlId = -1;
				this.ShownTransform = sourceTransform;
				// The position is given as a function, so the finger follows the transform as it
				// moves.
				this._finger.Show(() => this.GetScreenPosForTransform(sourceTransform), dragVector, dragShift, true);
			}
		}
		private UnityEngine.Vector2 GetScreenPosForTransform(UnityEngine.Transform sourceTransform)
		{
			UnityEngine.Vector2 result;
			// A missing transform or root, or no UICamera under the root, gives (0,0).
			if (sourceTransform == null || sourceTransform.root == null)
			{
				result = UnityEngine.Vector2.zero;
			}
			else
			{
				UICamera uiCamera = sourceTransform.root.GetComponentInChildren<UICamera>();
				if (uiCamera == null)
				{
					result = UnityEngine.Vector2.zero;
				}
				else
				{
					// Turns the local position into world space through the parent, then into the
					// UI camera's local space; the z component is dropped.
					result = uiCamera.transform.InverseTransformPoint(sourceTransform.parent.TransformPoint(sourceTransform.localPosition));
				}
			}
			return result;
		}
		public bool FingerShown
		{
			get
			{
				return !this._finger.IsHidden;
			}
		}
		public void ShowUnblockingEffect(UnityEngine.Transform transform)
		{
			// The effect is made a child of the given transform, so it follows that object.
			NGUITools.AddChild(transform.gameObject, this._unblockingEffectPrefab, false);
		}
	}
}
