/*
 * Defines a tutorial step completed by pressing a hex on the selected asteroid's radar. It extends
 * the press-button step and keeps its control id, name and highlight data. A hex fits when it
 * passes the explored filter, holds the required entity type if one is set, and matches the hex
 * index when one is given. The same test picks the hex to point at and judges a pressed hex.
 * Update repeats the search every half second, and the cached result drives accessibility, the
 * target transform and the stored button name.
 */
using System;
using AstroLords;
using AstroLords.Base;
using AstroLords.Domain;
using AstroLords.Domain.OortCloud;
using AstroLords.OortCloud;
using AstroLords.Player;
using AstroLords.Quests;
using UnityEngine;


namespace AstroLords.Tutorial {
	public class TutorialPressOnHexStep : TutorialPressButtonStep, TutorialPressOnTransform {
		
		public OortEntityType RequiredEntity { get; private set; }
		public bool ExploredRequired { get; private set; }
		/// <summary>
		/// Together with ExploredRequired this encodes three choices: unexplored, explored, or
		/// either; the editor never sets both true.
		/// </summary>
		public bool NotExploredRequired { get; private set; }
		
		public TutorialPressOnHexStep(string name, bool isMilestone, bool isOptional, bool isFacultative,
                         int controlId, string controlName, HighlightSettings highlightSettings, string onCurrentTipKey,
                         Advisors onCurrentTipAdvisor, float duration, OortEntityType requiredEntity, bool exploredRequired, bool notExploredRequired)
			: base(name, isMilestone, isOptional, isFacultative, controlId, controlName, highlightSettings, onCurrentTipKey, onCurrentTipAdvisor, duration) {
			RequiredEntity = requiredEntity;
			ExploredRequired = exploredRequired;
			NotExploredRequired = notExploredRequired;
		}
		
		
		Transform TutorialPressOnTransform.GetTargetTransform() {
			UpdateFittingHex();
			
			if (_fittingHex != null) {
				return _fittingHex.transform;
			}
			return null;
		}
		
		long TutorialPressOnTransform.GetBuildingId() {
			return -1;
		}
		
		/// <summary>
		/// The hex index is stored as the control name. An empty step name, or one starting with
		/// '-', turns the index filter off. A control name that is not a number parses to 0, so hex
		/// 0 is then required.
		/// </summary>
		public int HexIndex {
			get {
				if (string.IsNullOrEmpty(Name) || Name[0] == '-') {//Guarding from asking index of hexes that not apply to the current level
					return -1;
				}
				int result;
				int.TryParse(TutorialButtonName, out result);
				return result;
			}
		}
		
		private const float SearchHexInterval = 0.5f;
		RadarHexView _fittingHex;
		float searchHexRemainingTime = SearchHexInterval;
		public override TutorialStep Clone() {
			return new TutorialPressOnHexStep(Name, IsMilestone, IsOptional, IsFacultative, 
				TutorialControlId, TutorialButtonName, HighlightSettings, OnCurrentTipKey, OnCurrentTipAdvisor, Duration, RequiredEntity, ExploredRequired, NotExploredRequired);
		}

		public override string DefaultDebugName {
			get { return string.Format("Pressing hex"); }
		}

		public override bool IsAccessible {
			get {
				// Reflects only the last search, so it stays false until OnBecameCurrentStep or
				// Update has run a search.
				return _fittingHex != null;
			}
		}

		private RadarHexView GetFittingHex() {
			if (OortView2.Instance == null || OortView2.Instance.SelectedAsteroid == null || !OortView2.Instance.SelectedAsteroid.CanShowRadar) {
				return null;
			}
			if (OortView2.Instance.CameraState != OortCameraController.DistanceState.Radar) {
				return null;
			}
			RadarModel radarContents = PlayerModel.CurrPlayer.GetBaseModel(OortView2.Instance.SelectedAsteroid.AsteroidModel.AsteroidId).Starbase.RadarContents;
			RadarModel.Hex fittingHexModel = null;
			foreach (RadarModel.Hex hexModel in radarContents.Hexes) {
				if (HexFitsStepConditions(hexModel)) {
					fittingHexModel = hexModel;
					break;
				}
			}
			if (fittingHexModel == null) {
				return null;
			}
			return OortView2.Instance.GetRadarHexView(fittingHexModel.Index);
		}
		
		bool HexFitsStepConditions(RadarModel.Hex hexModel) {
			if (NotExploredRequired && hexModel.Inspected) {
				return false;
			}
			if (ExploredRequired && !hexModel.Inspected) {
				return false;
			}
			// UNKNOWN means there is no entity requirement; otherwise the hex must contain at
			// least one item of that type.
			if (RequiredEntity != OortEntityType.UNKNOWN) {
				bool requiredEntityFind = false;
				foreach (OortEntityModel entity in hexModel.Items) {
					if (entity.Type == RequiredEntity) {
						requiredEntityFind = true;
						break;
					}
				}
				if (!requiredEntityFind) {
					return false;
				}
			}
			if (HexIndex != -1 && hexModel.Index != HexIndex) {
				return false;
			}
			return true;
		}


		private static int tmp1 = -1;
		private static int tmp2 = -1;
		private static Vector2 _scroll = Vector2.zero;
		public override void OnEditingGUI() {
			base.OnEditingGUI();
			GUILayout.BeginHorizontal();
			GUILayout.Label("Hex index = Tutorial control name");
			GUILayout.EndHorizontal();
			
			GUILayout.BeginHorizontal();
			// The toolbar index is found by matching enum names as strings and then parsed back
			// into the enum. If the current value is not found, the first entry is selected.
			string[] entityTypes = System.Enum.GetValues(typeof(OortEntityType)).ToStringArray();
			tmp1 = 0;
			for (int i = 0; i < entityTypes.Length; i++) {
				if (entityTypes[i] == RequiredEntity.ToString()) {
					tmp1 = i;
				}
			}
			tmp1 = DebugPanel.ToolbarMultiline(tmp1, entityTypes, 6);
			RequiredEntity = (OortEntityType)Enum.Parse(typeof(OortEntityType), entityTypes[tmp1]);
			GUILayout.EndHorizontal();
			
			GUILayout.BeginHorizontal();
			// Maps the two flags to one choice: 0 is unexplored, 1 explored, 2 either. The switch
			// writes both flags back so they cannot disagree.
			tmp1 = NotExploredRequired ? 0 : (ExploredRequired ? 1 : 2);
			tmp1 = GUILayout.Toolbar(tmp1, new string[] {"unexplored", "explored", "doesnt matter"});
			switch (tmp1) {
				case 0:
					NotExploredRequired = true;
					ExploredRequired = false;
					break;
				case 1:
					NotExploredRequired = false;
					ExploredRequired = true;
					break;
				case 2:
					NotExploredRequired = false;
					ExploredRequired = false;
					break;
			}
			GUILayout.EndHorizontal();
		}

		void OnHexPressed(int hexInd) {
			RadarModel.Hex hexModel = null;
			if (OortView2.Instance == null || OortView2.Instance.SelectedAsteroid == null || !OortView2.Instance.SelectedAsteroid.CanShowRadar) {
				return;
			}
			if (OortView2.Instance.CameraState != OortCameraController.DistanceState.Radar) {
				return;
			}
			RadarModel radarContents = PlayerModel.CurrPlayer.GetBaseModel(OortView2.Instance.SelectedAsteroid.AsteroidModel.AsteroidId).Starbase.RadarContents;
			hexModel = radarContents.GetHexByInd(hexInd);
			if (hexModel == null) {
				return;
			}
			
			if (!HexFitsStepConditions(hexModel)) {
				return;
			}
			TutorialController.PlayedChapter.OnStepCompleted(this);
		}

		public override void OnTutorialStart() {
			base.OnTutorialStart ();
			OortView2.OnRadarHexPressed += OnHexPressed;
		}

		public override void OnTutorialEnd() {
			base.OnTutorialEnd();
			OortView2.OnRadarHexPressed -= OnHexPressed;
		}

		public override void OnBecameCurrentStep() {
			base.OnBecameCurrentStep ();
			UpdateFittingHex();
		}

		public override void Update() {
			base.Update();
			// Counts down by frame time; once it drops below zero the timer resets to 0.5 s and
			// the hex is searched again.
			searchHexRemainingTime -= Time.deltaTime;
			if (searchHexRemainingTime < 0) {
				searchHexRemainingTime = SearchHexInterval;
				UpdateFittingHex();
			}
		}

		/// <summary>
		/// Searches again, and only when the result changes does it store it and write its index
		/// into TutorialButtonName, or "-1" when nothing fits. Because HexIndex reads that name, a
		/// found hex, say index 7, pins the filter to 7. When hex 7 stops fitting, "-1" lifts the
		/// filter, so the next search may take any fitting hex.
		/// </summary>
		void UpdateFittingHex() {
			RadarHexView fitting = GetFittingHex();
			if (_fittingHex == fitting) return;
			_fittingHex = fitting;
			if (_fittingHex == null) {
				TutorialButtonName = (-1).ToString();
			}
			else {
				TutorialButtonName = _fittingHex.Model.Index.ToString();
			}
		}
	}
}
