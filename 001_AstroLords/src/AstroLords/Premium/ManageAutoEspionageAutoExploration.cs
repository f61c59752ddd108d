/*
 * Popup that manages auto espionage or auto exploration for a chosen base or general, with a
 * number of spies or pilots to commit. The static Show methods open the prefab, call Init,
 * register the popup as an observer of premium services, and then list bases or generals according
 * to the config type. _selectedCount is the single working value. Every input (slider, text field,
 * plus/minus, step buttons) changes it and then calls OnSpiesPilotsCountUpdated. That method
 * clamps the count, syncs the other widgets inside the _programaticalChangesEnabled guard, and
 * refreshes the Apply button. Activation sends a new service request, and Apply changes the count
 * on an existing service.
 */
using System;
using UnityEngine;
using AstroLords.Observers;
using AstroLords.Player;
using Assets.Scripts.Base.Logic;
using Assets.Scripts.Clean.Configuration;
using AstroLords.Premium;

namespace AstroLords.Premium
{
	public class ManageAutoEspionageAutoExploration : ManageLocalPremiumServicePopup
	{
		[SerializeField]
		private GameObject _pilotsIco;

		[SerializeField]
		private GameObject _spiesIco;

		[SerializeField]
		private UIInput _count;

		[SerializeField]
		private GameObject _applyButton;

		[SerializeField]
		private UISlider _countSlider;

		[SerializeField]
		private PlusMinusBehaviourWithAcceleration _plusMinus;

		/// <summary>
		/// Upper bound for the slider: units of the matching type on the selected base, or 50 when
		/// the selected item is not a base.
		/// </summary>
		private int _maxCount;

		private int _selectedCount;
		private EntityType _spiesOrPilots;

		/// <summary>
		/// Set while typed text is being parsed, so the field is not rewritten under the user's
		/// cursor.
		/// </summary>
		private bool _inputIsInProgress;

		private void Awake()
		{
			// The plus/minus widget is optional; when present it adjusts the count by the step
			// amount it reports.
			if(_plusMinus != null)
			{
				_plusMinus.Subscribe(OnIncreaseQuantity, OnDecreaseQuantity);
			}
		}

		public static void ShowForAutoExploration(string question)
		{
			string PredictionServiceName = PremiumServicesConfig.AutoExplorationServiceName;
			ManageAutoEspionageAutoExploration manageAutoEspionageAutoExplorationPopup = PopUpController.Instance.showPopUp("Premium/AutoEspionageAutoExplorationPopup").GetComponent<ManageAutoEspionageAutoExploration>();
			manageAutoEspionageAutoExplorationPopup.Init(question, PredictionServiceName, null);
			BaseModel.PremiumServices.AddObserver(manageAutoEspionageAutoExplorationPopup);

			PremiumServicesConfig.PremiumServiceConfig config = PremiumServicesConfig.Instance.Configs[PredictionServiceName];
			// Base-bound service types list the player's bases; all other types list generals.
			if(config.Type == PremiumServicesConfig.PremiumServiceType.APPLYABLE_ON_BASE)
				manageAutoEspionageAutoExplorationPopup.InitBases();
			else
				manageAutoEspionageAutoExplorationPopup.InitGenerals();
		}

		public static void ShowForAutoEspionage(string question)
		{
			string PredictionServiceName = PremiumServicesConfig.AutoEspionageServiceName;
			ManageAutoEspionageAutoExploration manageAutoEspionageAutoExplorationPopup = PopUpController.Instance.showPopUp("Premium/AutoEspionageAutoExplorationPopup").GetComponent<ManageAutoEspionageAutoExploration>();
			manageAutoEspionageAutoExplorationPopup.Init(question, PredictionServiceName, null);
			BaseModel.PremiumServices.AddObserver(manageAutoEspionageAutoExplorationPopup);

			PremiumServicesConfig.PremiumServiceConfig config = PremiumServicesConfig.Instance.Configs[PredictionServiceName];
			if(config.Type == PremiumServicesConfig.PremiumServiceType.APPLYABLE_ON_BASE)
				manageAutoEspionageAutoExplorationPopup.InitBases();
			else
				manageAutoEspionageAutoExplorationPopup.InitGenerals();
		}

		protected override void Init(string question, string serviceName, Response onResponse)
		{
			base.Init(question, serviceName, onResponse);
			InitPilotsSpies(serviceName);
			// Added on every Init; the matching removal in OnDisable keeps repeated shows from
			// stacking handlers.
			_count.validator += OnSpiesPilotsInput;
		}

		protected override void OnDisable()
		{
			base.OnDisable();
			_count.validator -= OnSpiesPilotsInput;
		}

		protected override void UpdateSelectedItemView(SelectableItemViewForPremium itemToSelect)
		{
			base.UpdateSelectedItemView(itemToSelect);
			UpdateSpiesPilotsCount(itemToSelect);
		}
			
		void InitPilotsSpies(string serviceName)
		{
			UpdateApplyButton();
			// Hidden here regardless of the check above, so the button stays hidden until a count
			// change runs UpdateApplyButton again.
			_applyButton.gameObject.SetActive(false);
			// Any service name other than auto espionage is treated as pilots.
			if(serviceName == PremiumServicesConfig.AutoEspionageServiceName)
			{
				_spiesOrPilots = EntityType.Spy;
				_pilotsIco.SetActive(false);
				_spiesIco.gameObject.SetActive(true);
			}
			else
			{
				_spiesOrPilots = EntityType.Pilot;
				_pilotsIco.SetActive(true);
				_spiesIco.SetActive(false);
			}

		}

		public void OnSpiesPilotsSliderChanged()
		{
			// Ignores slider events caused by OnSpiesPilotsCountUpdated writing sliderValue
			// itself.
			if(_programaticalChangesEnabled)
				return;

			// Maps 0..1 onto 1.._maxCount. With _maxCount 11 and slider 0.5 the count is
			// round(0.5*10+1) = 6.
			_selectedCount = Mathf.RoundToInt(_countSlider.sliderValue * (_maxCount - 1) + 1f);
			UpdateApplyButton();
			OnSpiesPilotsCountUpdated();
		}

		public char OnSpiesPilotsInput(string input)
		{
			// Passes a space as the next character; int.TryParse accepts trailing white space by
			// default, so "12" still parses as 12.
			OnSpiesPilotsInput(input, ' ');
			return ' ';
		}

		public char OnSpiesPilotsInput(string input, char nextChar)
		{
			_inputIsInProgress = true;

			int res;
			// Parses the text as it will be after this keystroke: text "1" and next char '5' give
			// 15. If parsing fails, the previous count is kept.
			if(int.TryParse(input + nextChar, out res))
			{
				_selectedCount = res;
			}

			OnSpiesPilotsCountUpdated();
			_inputIsInProgress = false;
			return nextChar;
		}

		void OnIncreaseQuantity(int count)
		{
			_selectedCount += count;
			OnSpiesPilotsCountUpdated();
		}

		void OnDecreaseQuantity(int count)
		{
			_selectedCount -= count;
			OnSpiesPilotsCountUpdated();
		}

		public void OnSliderIncrease()
		{
			_selectedCount++;
			UpdateApplyButton();
			OnSpiesPilotsCountUpdated();
		}

		public void OnSliderDecrease()
		{
			_selectedCount--;
			UpdateApplyButton();
			OnSpiesPilotsCountUpdated();
		}

		void UpdateApplyButton()
		{
			// No selection or no existing service means nothing to apply to.
			if(SelectedItem == null || SelectedItem.Service==null)
			{
				_applyButton.gameObject.SetActive(false);
				return;
			}

			var autoExpl = SelectedItem.Service as AutoexplorationModel;
			var autoEsp = SelectedItem.Service as AutoespionageModel;
			// Stays 0 when the service is of neither model type.
			int activatedCount = 0;
			if(autoExpl!=null)
			{
				activatedCount = autoExpl.Pilots;
			}
			if(autoEsp!=null)
			{
				activatedCount = autoEsp.Spies;
			}

			// Apply is offered only when the chosen count differs from the count the service
			// already uses.
			_applyButton.gameObject.SetActive(_selectedCount != activatedCount);
		}

		protected override void OnActivateConfirmed(bool confirmed)
		{
			if(!confirmed)
				return;

			var currItem = SelectedItem;

			// -1 marks the target kind that does not apply: a base item sends lordId -1 and a
			// general item sends baseId -1.
			long baseId = -1;
			long lordId = -1;
			if(currItem is SelectableBaseViewForPremium)
				baseId = (currItem as SelectableBaseViewForPremium).BaseId;
			if(currItem is SelectableGeneralViewForPremium)
				lordId = (currItem as SelectableGeneralViewForPremium).GeneralId;

			int pilotsCount = -1;
			int spiesCount = -1;

			// Only the active unit type carries the selected count; the other stays -1.
			if(_spiesOrPilots == EntityType.Spy)
				spiesCount = _selectedCount;
			else
				pilotsCount = _selectedCount;

			PremiumServicesController.Instance.Activate(_serviceName, SelectedIntervalName, baseId, lordId, spiesCount, pilotsCount, AutoProlongChecked);
			ShowAlertIfNotEnoughCyborgs(spiesCount, pilotsCount);
		}

		protected override void OnProlongConfirmed(bool confirmed)
		{
			base.OnProlongConfirmed(confirmed);
		}

		private void ShowAlertIfNotEnoughCyborgs(int spiesCount, int pilotsCount)
		{
			var currItem = SelectedItem;
			var selectableBaseViewForPremium = currItem as SelectableBaseViewForPremium;

			// Warns when the base holds fewer units than requested; the -1 and 0 values passed for
			// the unused type never trigger a warning.
			if (PlayerModel.CurrPlayer.GetBaseModel(selectableBaseViewForPremium.BaseId).EntitiesCountOnBase(EntityType.Pilot) < pilotsCount)
			{
				PopUpController.Instance.showAlertWithMessageKey("PREMIUM_NOT_ENOUGH_PILOTS");
			}

			if (PlayerModel.CurrPlayer.GetBaseModel(selectableBaseViewForPremium.BaseId).EntitiesCountOnBase(EntityType.Spy) < spiesCount)
			{
				PopUpController.Instance.showAlertWithMessageKey("PREMIUM_NOT_ENOUGH_SPIES");
			}
		}

		private void UpdateSpiesPilotsCount(SelectableItemViewForPremium selectedItem)
		{
			var mode = EntityType.Pilot;
			if(_serviceName == PremiumServicesConfig.AutoEspionageServiceName)
				mode = EntityType.Spy;
			if(_serviceName == PremiumServicesConfig.AutoExplorationServiceName)
				mode = EntityType.Pilot;

			var spBase = SelectedItem as SelectableBaseViewForPremium;
			if(spBase == null)
			{
				// Items that are not bases have no unit count to read, so the cap is fixed at 50.
				_maxCount = 50;
			}
			else
			{
				_maxCount = PlayerModel.CurrPlayer.GetBaseModel(spBase.BaseId).EntitiesCountOnBase (mode);
			}

			var autoExpl = SelectedItem.Service as AutoexplorationModel;
			var autoEsp = SelectedItem.Service as AutoespionageModel;

			// An existing service starts from its current count; otherwise the start is half the
			// cap, e.g. 9 pilots on the base give 4.
			if(autoExpl!=null)
			{
				_selectedCount = autoExpl.Pilots;
			}
			else if (autoEsp != null)
			{
				_selectedCount = autoEsp.Spies;
			}
			else
			{
				_selectedCount = _maxCount / 2;
			}

			OnSpiesPilotsCountUpdated();
		}

		private void OnSpiesPilotsCountUpdated()
		{
			// The count never drops below 1, whatever the input path.
			_selectedCount = Mathf.Max(1, _selectedCount);

			_programaticalChangesEnabled = true;

			// Skipped when _maxCount is 1 or less, which avoids dividing by zero. Example: count 6
			// with _maxCount 11 puts the slider at 0.5.
			if(_maxCount > 1)
				_countSlider.sliderValue = Mathf.Clamp01((float)(_selectedCount - 1) / (float)(_maxCount - 1));

			if(!_inputIsInProgress)
				_count.text = _selectedCount.ToString();

			UpdateApplyButton();

			_programaticalChangesEnabled = false;
		}

		private void OnSpiesPilotsCountKeyPressed()
		{
			OnSpiesPilotsInput(_count.text);
		}

		

		public void OnApplyPressed()
		{
			// Re-reads the text field so a value typed but not yet committed is the one applied.
			_selectedCount = Int32.Parse(_count.text);
			OnSpiesPilotsCountUpdated();
			if(_spiesOrPilots == EntityType.Spy)
			{
				PremiumServicesController.Instance.SetSpies(SelectedItem.Service.Id, _selectedCount);
				ShowAlertIfNotEnoughCyborgs(_selectedCount, 0);
			}
			else
			{
				PremiumServicesController.Instance.SetPilots(SelectedItem.Service.Id, _selectedCount);
				ShowAlertIfNotEnoughCyborgs(0, _selectedCount);
			}
		}

	}
}
