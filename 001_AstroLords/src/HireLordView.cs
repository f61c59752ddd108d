#region Description

//HireLordView, class within MVC, currently represents a Popup for choosing a general to hire.

#endregion

using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.AstroLords.Config;
using AstroLords.Configs;
using AstroLords.Domain;
using AstroLords.Generals;
using AstroLords.UI;
using Astrolords.Datatypes;
using UnityEngine;


	/// <summary>
	/// Lord-type picker popup. The types sit in a list treated as a carousel, each rotation shifts
	/// it one step, and index 3 is the selection. Every rotation refreshes the icons, descriptions,
	/// unique skills and premium ship for that type.
	/// </summary>
	public class HireLordView : BaseDataTypeObserverBehaviour<bool>, IHireLordViewForRotationView
	{
		[SerializeField] List<UISprite> _lordsPositionsIcons;
		[SerializeField] List<UILabel> _lordsPositionsTypeNames;
		[SerializeField] GeneralRotationView _generalRotationView;
		[SerializeField] GameObject _closeButton;
		[SerializeField] UILabel _typeTitle;
		[SerializeField] UILabel _shipTitle;
		[SerializeField] UILabel _classDescription;

		[SerializeField] UILabel _weaponSkillsCount;
		[SerializeField] UILabel _leadershipSkillsCount;
		[SerializeField] UILabel _pilotingSkillsCount;

		[SerializeField] UILabel _premiumShipName;
		[SerializeField] UISprite _premiumShipPic;

		[SerializeField] List<UILabel> _uniqueSkillNames;
		[SerializeField] List<UISprite> _uniqueSkillIcons;

		[SerializeField] UIInput _lordNameInput;
		[SerializeField] TweenAlpha _lordNameInputTween;

		[SerializeField] UIViewport _shipCameraViewport;
		[SerializeField] Transform _modelHolder;
		GameObject _shipModel;

		List<EntityType> _lordsOnPositions;
		List<SkillConfigInfo> _uniqueSkills;

		/// <summary>
		/// Default carousel order, which DataHasChanged copies afresh on each show. The icon list
		/// must hold at least as many sprites as there are entries, and SelectedLord needs at least
		/// four entries.
		/// </summary>
		List<EntityType> _accessibleLordTypes = new List<EntityType> {
			EntityType.Warrior,
			EntityType.Spier,
			EntityType.Navigator,
			EntityType.Operative,
			EntityType.Defender,
			EntityType.Cyborg,
			EntityType.Scientist
		};

		public static event Action OnHireLordShown;
		public static event Action OnRotateLordPressed;
		public static event Action OnHireLordChosen;


		/// <summary>
		/// The rotation events are implemented explicitly over private delegates, so outside code
		/// reaches them only through the interface.
		/// </summary>
		event Action _onRotatedLeft;
		event Action IHireLordViewForRotationView.OnRotatedLeft {
			add { _onRotatedLeft += value; }
			remove{ _onRotatedLeft -= value; }
		}
		event Action _onRotatedRight;
		event Action IHireLordViewForRotationView.OnRotatedRight {
			add { _onRotatedRight += value; }
			remove{ _onRotatedRight -= value; }
		}

		/// <summary>
		/// Returns the list object itself rather than a copy; DataHasChanged replaces it with a new
		/// list on each show.
		/// </summary>
		List<EntityType> IHireLordViewForRotationView.GetLordsOnPositions(){ return _lordsOnPositions;}

		public static void Show(bool mandatoryGeneralSelection)
		{
			// WasShown is set before the popup actually opens. The popup opens later, after the
			// popup-init wait, and on low memory after closing all popups and an extra 0.7 second
			// delay.
			WasShown = true;
			var popupPath = "Arena/HireLordView";

			if (QualityResourcesController.LowOnMemory)
			{
				PopUpController.Instance.closeAllPopups();
				MonoBehaviourInstance.ExecuteAfterDelay(0.7f, () => GameController.Instance.WaitForPopupsInitedAndCall(() => {
					PopUpController.Instance.showPopUpWithData(popupPath,mandatoryGeneralSelection);	
				}));
			}
			else
			{
				GameController.Instance.WaitForPopupsInitedAndCall(() => {
					PopUpController.Instance.showPopUpWithData(popupPath,mandatoryGeneralSelection);	
				});
			}

		}


		public static bool WasShown { get; private set;}

		/// <summary>
		/// Index 3 is the middle of the seven default positions.
		/// </summary>
		EntityType SelectedLord{ get { return _lordsOnPositions[3]; } }


		void Start () {
		}

		/// <summary>
		/// The name-input tween pulses only while the label still shows the invitation prompt,
		/// checked each frame.
		/// </summary>
		void Update () {
			SetTweenEnabled(_lordNameInput.label.text == AstroLordsLocalization.getValue("GENERAL_NAME_INPUT_INVITATION"));
		}


		/// <summary>
		/// Runs with the popup data: rebuilds the carousel in default order, hides the close button
		/// when selection is mandatory, caps the name length and starts on a random type.
		/// </summary>
		protected override void DataHasChanged (string key, bool mandatorySelection)
		{
			transform.localScale = Vector3.one;

			base.DataHasChanged (key, mandatorySelection);

			_lordsOnPositions = new List<EntityType>();
			foreach (var lordType in _accessibleLordTypes)
				_lordsOnPositions.Add(lordType);


			UpdateLordPositions();
			_closeButton.gameObject.SetActive(!mandatorySelection);
			_lordNameInput.maxChars = ConfigLord.NameMaxLength;

			// Random.Range with integers excludes the upper bound, so count is 1 to 6 and the
			// inclusive loop rotates 2 to 7 times. With count 2, three left rotations give the
			// order Defender, Cyborg, Scientist, Warrior, Spier, Navigator, Operative and select
			// Warrior. Each rotation also raises the rotation events.
			for (int i = 0, count = UnityEngine.Random.Range(1,7); i <= count; i++)
			{
				RotateLeft();
			}

			if (OnHireLordShown != null)
				OnHireLordShown();
		}

		void UpdateLordPositions()
		{
			for (int i = 0; i < _lordsOnPositions.Count; i++)
			{
				_lordsPositionsIcons[i].spriteName = AtlasManager.GetLordIconFullHeight (_lordsOnPositions[i]);
				// Outside the mobile UI, icons are sized pixel-perfect and doubled when the
				// resource quality index is 0.
				if(!AppGlobalVariables.MobileUI)
				{
					_lordsPositionsIcons[i].MakePixelPerfect();
					if(QualityResourcesController.GetCurrResourceQualityInd() == 0)
						_lordsPositionsIcons[i].transform.localScale*=2;

					_lordsPositionsIcons[i].MarkAsChanged();
				}
				// There may be fewer type-name labels than positions; extra positions get only an
				// icon.
				if(_lordsPositionsTypeNames.Count > i)
					_lordsPositionsTypeNames[i].text = AstroLords.Domain.LordInfo.GetLocalizedTypeName(_lordsOnPositions[i]);
			}
			if (_typeTitle != null) _typeTitle.text = AstroLords.Domain.LordInfo.GetLocalizedTypeName (SelectedLord);
			_classDescription.text = AstroLords.Domain.LordInfo.GetLocalizedTypeDescription(SelectedLord);

			if (_shipTitle != null) _shipTitle.text = string.Format(AstroLordsLocalization.getValue("HIRE_LORD_SHIP_TITLE"), ConfigGeneralPresets.Instance.Presets[SelectedLord].FirstPremiumShipInd.ToString());



			// Unique skills are leadership skills whose accessible-type list contains the selected
			// type and nothing else.
			_uniqueSkills = new List<SkillConfigInfo>();
			foreach (var skill in SkillConfig.Instance.GetSkillsByCategory(TreeSkillCategory.LEADERSHIP).skillConfigs.Values)
			{
				if (skill.AccessibleLordTypes.Contains(SelectedLord) && skill.AccessibleLordTypes.Count == 1)
					_uniqueSkills.Add(skill);
			}
			// Fills one label and icon per slot in order, and blanks the slots beyond the found
			// skills and hides their icons. The icon list is indexed in step with the name list.
			for (int i = 0; i < _uniqueSkillNames.Count; i++)
			{
				if (i < _uniqueSkills.Count)
				{
					_uniqueSkillNames[i].text = _uniqueSkills[i].GetLocalizedTitle();
					_uniqueSkillIcons[i].spriteName = _uniqueSkills[i].GetLocalizedPicName(false);
					_uniqueSkillIcons[i].gameObject.SetActive(true);
				}
				else
				{
					_uniqueSkillNames[i].text = string.Empty;
					_uniqueSkillIcons[i].gameObject.SetActive(false);
				}
			}

			var info = SkillConfig.Instance.GetSkillsByCategory(TreeSkillCategory.PILOT);
			// The first premium ship in the selected type's preset supplies the name and the
			// picture.
			var type = ConfigGeneralPresets.Instance.Presets[SelectedLord].PremiumShips[0];
			_premiumShipName.text = AstroLordsLocalization.getFormat("SHIPS_{0}_DESCRIPTION", type.ToString());

			AtlasManager.SetBigImageForShip(type, _premiumShipPic);

			_premiumShipPic.MakePixelPerfect();
			NGUIUtils.ClampSpriteScaleRelatively(_premiumShipPic, 260, 130, false);
		}


		public void OnUniqueSkill1Clicked() {
			ShowUniqueSkillPopup(0);
		}

		public void OnUniqueSkill2Clicked() {
			ShowUniqueSkillPopup(1);
		}

		public void OnUniqueSkill3Clicked() {
			ShowUniqueSkillPopup(2);
		}

		public void OnUniqueSkill4Clicked() {
			ShowUniqueSkillPopup(3);
		}

		public void OnUniqueSkill5Clicked() {
			ShowUniqueSkillPopup(4);
		}

		public void ShowUniqueSkillPopup(int i) {
			// Only the upper bound is checked, so the click handlers' indexes 0 to 4 are ignored
			// when fewer unique skills exist.
			if(_uniqueSkills.Count <= i)
				return;


			var info = _uniqueSkills[i];
			ShowSkillInfo(info, 1);
		}

		public static void ShowSkillInfo(SkillConfigInfo skillConfig, int level) {
			var des = skillConfig.GetDescription;

			AstroLords.UI.GeneralInfoPopup.ShowSkill(skillConfig.GetLocalizedTitle(), des, skillConfig.GetLocalizedPicName(false));

		}

		/// <summary>
		/// Sums, over the selected type's preset skills learned in one category, the total points
		/// each needs to reach its level, and writes the sum to the label.
		/// </summary>
		void SetSkillsLearnedPointsCount(TreeSkillCategory category, UILabel countLabel)
		{
			var learnedSkills = ConfigGeneralPresets.Instance.Presets[SelectedLord].LearnedSkillsByType[category];
			var skillPointsCount = 0;
			foreach (var skill in learnedSkills)
				skillPointsCount+=skill.GetConfig().GetTotalSkillPointsToReachLevel(skill.Level);

			countLabel.text = skillPointsCount.ToString();
		}

		public void Close()
		{
			WasShown = false;
			PopUpController.Instance.closePopup();
		}

		/// <summary>
		/// Sends the hire request only for a valid name. OnHireLordChosen fires right after the
		/// send call returns, not on the response, and the popup closes only on a successful
		/// response.
		/// </summary>
		public void HireLord()
		{
			if (!ValidateGeneralName(_lordNameInput.text))
				return;

			GeneralController.SendHireNewCaptain(SelectedLord, _lordNameInput.text, OnHireLordResponse);

			if (OnHireLordChosen != null)
				OnHireLordChosen();
		}

		void OnHireLordResponse(bool success)
		{
			if (success)
			{
				Close();
			}
		}

		bool ValidateGeneralName(string generalName)
		{
			// The unchanged invitation prompt counts as no name, just like an empty string.
			if (generalName == AstroLordsLocalization.getValue("GENERAL_NAME_INPUT_INVITATION") || string.IsNullOrEmpty(generalName))
			{
				PopUpController.Instance.showAlertWithMessageKey("GENERAL_NAME_INPUT_ALERT");
				return false;
			}

			return true;
		}

		/// <summary>
		/// Moves the first entry to the end, so the entry at index 4 becomes selected.
		/// </summary>
		public void RotateRight(){
			_lordsOnPositions.Add(_lordsOnPositions[0]);
			_lordsOnPositions.RemoveAt(0);
			UpdateLordPositions();
			if (_onRotatedRight != null)
				_onRotatedRight();

			if (OnRotateLordPressed != null)
				OnRotateLordPressed();
		}

		/// <summary>
		/// Moves the last entry to the front, so the entry at index 2 becomes selected.
		/// </summary>
		public void RotateLeft(){
			_lordsOnPositions.Insert(0, _lordsOnPositions[_lordsOnPositions.Count - 1]);
			_lordsOnPositions.RemoveAt(_lordsOnPositions.Count-1);
			UpdateLordPositions();
			if (_onRotatedLeft != null)
				_onRotatedLeft();

			if (OnRotateLordPressed != null)
				OnRotateLordPressed();
		}

		public override void OnEnable ()
		{
			base.OnEnable ();
		}

		public override void OnDisable ()
		{
			base.OnDisable ();
		}

		/// <summary>
		/// Acts only when the state changes. Turning the tween off resets alpha to 1 so the input
		/// is not left faded, and turning it on restarts it forward.
		/// </summary>
		void SetTweenEnabled(bool enabled){
			if (_lordNameInputTween == null)
				return;
			if (_lordNameInputTween != null && _lordNameInputTween.enabled != enabled) {
				_lordNameInputTween.enabled = enabled;
				if (!_lordNameInputTween.enabled) {
					_lordNameInputTween.alpha = 1;
				} else {
					_lordNameInputTween.Play (true);
				}
			}
		}
	}

	public interface IHireLordViewForRotationView{
		event  Action OnRotatedLeft;
		event Action OnRotatedRight;

		List<EntityType> GetLordsOnPositions();
	}
