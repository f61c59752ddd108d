/*
 * Defines a tutorial step completed by clicking a building of a given type and level on the base
 * currently shown. While the tutorial runs, it subscribes to the base client's building-click
 * event and checks each clicked building against the stored type and level. The same type and
 * level select the target building. That building decides accessibility, the transform to point at
 * and the reported id. The editor panel edits the type by name and the level as a number.
 */
using System.Collections.Generic;
using AstroLords.Base.Buildings;
using AstroLords.Base;
using AstroLords.Player;
using AstroLords.Quests;
using UnityEngine;

namespace AstroLords.Tutorial {
	public class TutorialPressOnBuildingStep : TutorialStep, TutorialPressOnTransform{

		public EntityType buildingType;
		/// <summary>
		/// Despite the name, this is compared by equality: only a building at exactly this level
		/// matches, both for targeting and for completing the step.
		/// </summary>
		public int minLevel;
		
		public TutorialPressOnBuildingStep(string name, bool isMilestone, bool isOptional, bool isFacultative, string onCurrentTipKey,
			Advisors onCurrentTipAdvisor, EntityType buildingType, int minLevel, float duration)
			: base(name, isMilestone, isOptional, isFacultative, onCurrentTipKey, onCurrentTipAdvisor, duration) {
			this.buildingType = buildingType;
			this.minLevel = minLevel;
		}

		public override TutorialStep Clone() {
			return new TutorialPressOnBuildingStep(Name, IsMilestone, IsOptional, IsFacultative, OnCurrentTipKey, 
				OnCurrentTipAdvisor, buildingType, minLevel, Duration);
		}

		public override string DefaultDebugName {
			get { return string.Format("Press on building {0} lvl {1}", Entity.EntityTypeToName(buildingType), minLevel); }
		}

		public override bool IsAccessible {
			get {
				// Outside the base scene the step is never reachable, even when a matching
				// building exists.
				if (Scene.CurrentScene != "base") return false;
				return GetTargetBuilding() != null;
			}
		}

		public IReadonlyBuildingModel GetTargetBuilding() {
			IEnumerable<IReadonlyBuildingModel> buildingModels = BaseView2.ShownBase.GetBuildingsByType(buildingType);
			// Returns the first matching building in the order the base reports them; a second
			// building of the same type and level is never chosen.
			foreach (var buildingModel in buildingModels) {
				if (buildingModel.Level == minLevel) return buildingModel;
			}
			return null;
		}
		
		public Transform GetTargetTransform() {
			IReadonlyBuildingModel target = GetTargetBuilding();
            return BaseView2.ShownBaseAsteroidModel.GetBuildingView(target.Id).transform;
		}
		
		/// <summary>
		/// Returns -1 if building get destroyed during canceling steps or something else bed ;-]
		/// </summary>
		public long GetBuildingId() {
			IReadonlyBuildingModel target = GetTargetBuilding();
			if (target != null) return target.Id;
			return -1;
		}

		public override void OnEditingGUI() {
			base.OnEditingGUI();

			GUILayout.BeginHorizontal();
			GUILayout.Label("Building type");
			EntityType typed = Entity.NameToEntityType(GUILayout.TextField(Entity.EntityTypeToName(buildingType)));
			// Text that does not convert to a known type yields None. None is ignored, so the
			// field keeps its last valid type while the user is still typing.
			if (typed != EntityType.None) {
				buildingType = typed;
			}
			GUILayout.EndHorizontal();

			GUILayout.BeginHorizontal();
			GUILayout.Label("Building lvl");
			DebugPanel.NumericTextField(ref minLevel);
			GUILayout.EndHorizontal();
		}
		
		private void OnBuildingPressed(long buildingId) {
			IReadonlyBuildingModel currentBuilding = BaseView2.ShownBase.GetBuildingById(buildingId);
			if (currentBuilding.BuildingType == buildingType && currentBuilding.Level == minLevel) {
				TutorialController.PlayedChapter.OnStepCompleted(this);
			}
		}

		public override void OnTutorialStart() {
			base.OnTutorialStart();
			BaseClient.OnBuildingClicked += OnBuildingPressed;

		}

		public override void OnTutorialEnd() {
			base.OnTutorialEnd();
			BaseClient.OnBuildingClicked -= OnBuildingPressed;
		}
	}
}
