/*
 * Drives the panel for constructing, upgrading or changing the branch of a building, and for
 * managing the process that is already running on it. After Init, the view watches the building
 * model, and each UpdateData picks between two layouts. With no building, or no current conveyor,
 * it shows the price panel: requirements, resource costs, duration and the build, upgrade or queue
 * buttons. Otherwise it shows the running conveyor with its cancel and queue-move buttons.
 * UpdatePrice sets _enoughEnergy and _enoughWorkers, and both the button layout and
 * PerformBuildingModification read them. Each action button shows its waiting blackout, sends a
 * controller command, and the response callback hides it again.
 */
using UnityEngine;
using AstroLords.Base.Buildings;
using AstroLords.Observers;
using Assets.Scripts.Datatypes;
using BaseLogic;
using Assets.Scripts.AstroLords.Config;
using AstroLords.Base;
using AstroLords.Player;
using AstroLords.Buildings.Controllers;
using Assets.Scripts.AstroLords.Net;
using Assets.Scripts.AstroLords.Services;
using AstroLords.Services;
using AstroLords.Network;
using ModelBuffs;
using AstroLords.Buildings.View;
using Astrolords.Datatypes;
using AstroLords.Datatypes;
using AstroLords.Buffs;

namespace AstroLords.Buildings.View
{
	public class BuildingModificationView :  MonoBehaviour, IObserver
	{
		[SerializeField]
		private WaitingArrowWithBlackout _upgradeBlackout;
		
		[SerializeField]
		private WaitingArrowWithBlackout _inQueueBlackout;
		
		[SerializeField]
		private WaitingArrowWithBlackout _finishBlackout;
		
		[SerializeField]
		private WaitingArrowWithBlackout _pauseBlackout;
		
		[SerializeField]
		private WaitingArrowWithBlackout _cancelBlackout;
		
		[SerializeField]
		private WaitingArrowWithBlackout _moveLeftBlackout;
		
		[SerializeField]
		private WaitingArrowWithBlackout _moveRightBlackout;
		
		IReadonlyBuildingModel _building;
        EntityType _buildingType;
        EntityType _selectedBranch;
		int _buildingLevel;
		
		[SerializeField]
		private UILabel _processTitle;
		
		[SerializeField]
		private GameObject _buildButton;
		
		[SerializeField]
		private GameObject _upgradeButton;
		
		[SerializeField]
		private GameObject _queueButton;
		
		[SerializeField]
		private TwoButtonsOrOneInCenter _buildUpgradeButtonsRow;
		
		[SerializeField]
		private GameObject _cancelButton;
		
		[SerializeField]
		private GameObject _moveLeftButton;
		
		[SerializeField]
		private GameObject _moveRightButton;
		
		[SerializeField]
		private ConveyorView _buildingProcessParent;
		
		[SerializeField]
		private ButtonsResizer _resizer;
		
		[SerializeField]
		private GameObject _upgradePriceParent;
		
		[SerializeField]
		private RequirementView _scienceRequirementView;
		
		[SerializeField]
		private BuildingRequirementView _buildingRequirementView;
		
		[SerializeField]
		private ResourceRequirementView _creditsRequirement;
		
		[SerializeField]
		private ResourceRequirementView _mineralsRequirement;
		
		[SerializeField]
		private ResourceRequirementView _energyRequirement;
		
		[SerializeField]
		private ResourceRequirementView _workersRequirement;
		
		[SerializeField]
		private ResourceRequirementView _microchipsRequirement;
		
		[SerializeField]
		private ResourceRequirementView _deuteriumRequirementOnUpgradeButton;
		
		[SerializeField]
		private ResourceRequirementView _deuteriumRequirementOnInQueueButton;
		
		[SerializeField]
		private ResourceRequirementView _deuteriumRequirement;
		
		[SerializeField]
		private ResourceRequirementView _tritiumRequirementOnUpgradeButton;
		
		[SerializeField]
		private ResourceRequirementView _tritiumRequirementOnInQueueButton;

		[SerializeField]
		private ResourceRequirementView _tritiumRequirement;

		[SerializeField]
		private DurationRequirementView _durationRequirement;

		[SerializeField]
		private UITable _requirementsTable;
	
		[SerializeField]
		bool _fixingNGUIAnchorsInRequirements;
		
		private bool _enoughEnergy;
		private bool _enoughWorkers;

		/// <summary>
		/// _inQueueBlackout is the only blackout checked for null; the others must be assigned in
		/// the inspector.
		/// </summary>
		void DisableBlackouts()
		{
			_upgradeBlackout.Hide();
			if (_inQueueBlackout != null)
				_inQueueBlackout.Hide();
			_finishBlackout.Hide();
			_pauseBlackout.Hide();
			_cancelBlackout.Hide();
			_moveLeftBlackout.Hide();
			_moveRightBlackout.Hide();
		}
		
		/// <summary>
		/// With a live building, its type, level and the given branch are used. With null, this is
		/// a new construction: level 0 and the selected branch equal to the type.
		/// </summary>
		public void Init(IReadonlyBuildingModel building, EntityType buildingType, EntityType selectedBranch)
		{
			DisableBlackouts();
			
			if (building != null)
			{
				
				building.RemoveObserver(this);//вдруг забыли отписаться
			}
			this._building = building;

			if (this._building != null)
			{
				this._building.AddObserver(this);
				this._buildingType = this._building.BuildingType;
				this._buildingLevel = _building.Level;
                this._selectedBranch = selectedBranch;
			}
			else
			{
				_buildingType = buildingType;
				_buildingLevel = 0;
                _selectedBranch = _buildingType;
            }
			
			UpdateData(this._building);
        }

		/// <summary>
		/// Only type and level are set here; _building and _selectedBranch keep whatever an earlier
		/// Init or OnDisable left in them.
		/// </summary>
		public void Init(EntityType buildingType, int buildingLevel)
		{
			this._buildingType = buildingType;
			this._buildingLevel = buildingLevel;
			
			UpdateData(null);
		}

		/// <summary>
		/// Clearing _building makes any later UpdateData fall back to the price panel layout.
		/// </summary>
		void OnDisable()
		{
			if (_building!=null)
				_building.RemoveObserver(this);
			_building = null;
		}

		/// <summary>
		/// The notification argument is ignored; the layout depends only on the stored building and
		/// its current conveyor.
		/// </summary>
		public void UpdateData(IObservable data)
		{
			if ((_building == null) || _building.CurrProcessConveyor == null)
				UpdateUpgradePricePanel();
			else
				UpdateDataForExistingProcess();
		}

		/// <summary>
		/// The price panel and the conveyor view are mutually exclusive. This path hides the price
		/// panel and binds the running conveyor to the process view.
		/// </summary>
		void UpdateDataForExistingProcess()
		{
			UpdateTitle(_building.CurrentProcessType);
			_upgradePriceParent.SetActive(false);
			if (_cancelButton != null)
			{
				// this button should not be visible on base visit
	            var showCancel = BaseModel.AccessLevel == AstroLords.Domain.Missions.Result.ObtainedAccessLevel.FULL_CONTROLL;
				_cancelButton.gameObject.SetActive(showCancel);
				
				if (_resizer != null)
					_resizer.Resize();
			}

			_buildingProcessParent.gameObject.SetActive(true);
			_buildingProcessParent.Init(_building.CurrProcessConveyor, false);

			UpdateMoveInQueueButtonsVisibility();
		}

		/// <summary>
		/// UpdatePrice must run before the button flags below are computed, because it sets
		/// _enoughEnergy and _enoughWorkers. If the config is null, it returns early and the flags
		/// keep their previous values. With full access and too little energy or too few workers,
		/// the queue button appears. For an existing building, the upgrade button is still shown
		/// next to it, so both can be active at once.
		/// </summary>
		void UpdateUpgradePricePanel()
		{
			UpdateTitle(GetProcess());
			
			UpdatePrice();
			
			var hasFullAccess = BaseModel.AccessLevel == AstroLords.Domain.Missions.Result.ObtainedAccessLevel.FULL_CONTROLL;

			var onlyQueueIsAvailable = hasFullAccess && (!_enoughEnergy || !_enoughWorkers);
			
			GameObjectUtils.setActive(_queueButton, onlyQueueIsAvailable);
			GameObjectUtils.setActive(_buildButton, hasFullAccess && !onlyQueueIsAvailable && (_building == null));
			GameObjectUtils.setActive(_upgradeButton, hasFullAccess && (_building != null));
			
			if (_buildUpgradeButtonsRow != null)
				_buildUpgradeButtonsRow.SetVisible(_buildButton.activeSelf || _upgradeButton.activeSelf, _queueButton != null && _queueButton.activeSelf);
			
			GameObjectUtils.setActive(_upgradePriceParent, true);
			GameObjectUtils.setActive(_buildingProcessParent, false);
			GameObjectUtils.setActive(_moveLeftButton, false);
			GameObjectUtils.setActive(_moveRightButton, false);
			if (_resizer != null)
				_resizer.Resize();

			UpdateScienceRequirement();
			UpdateBuildingRequirement();
		}
		
		void UpdateTitle(ProcessType type)
		{
			if (_processTitle != null)
				_processTitle.text = GetProcessLocalizedTitle(type);
		}
		
		/// <summary>
		/// The second key is built from the enum name, for example
		/// CONSTRUCTION_PROCESS_TYPE_UPGRADE, and is joined to the generic title with a space.
		/// </summary>
		public static string GetProcessLocalizedTitle(ProcessType type) 
		{
			return AstroLordsLocalization.getValue("CONSTRUCTION_PROCESS") + " " + AstroLordsLocalization.getValue("CONSTRUCTION_PROCESS_TYPE_" + type.ToString());
		}

		/// <summary>
		/// Choosing the building's own type means a plain upgrade; any other branch type means a
		/// branch change.
		/// </summary>
		ProcessType GetProcess()
		{
			return (_buildingType == _selectedBranch) ? ProcessType.UPGRADE : ProcessType.CHANGE_BRANCH;
		}

		/// <summary>
		/// An existing building looks up the config for its current type and level, using the
		/// chosen process and branch. With no building, the level 0 CONSTRUCTION config of
		/// _buildingType is used.
		/// </summary>
		ProductConfig GetConfig()
		{
			if (_building != null)
				return BuildingConfig.GetBuildingModificationProductConfig(_building.BuildingType, _building.Level, GetProcess(), _selectedBranch);
			else
                return BuildingConfig.GetBuildingModificationProductConfig(_buildingType, 0, ProcessType.CONSTRUCTION);
		}

		/// <summary>
		/// Only the first science requirement in the config is considered; null means there is
		/// none.
		/// </summary>
		ProductConfig.ScienceRequirementsForProduct ScienceRequirement
		{
			get
			{
				var prodConfig = GetConfig();
				
				if (prodConfig == null || prodConfig.ScienceRequirements == null || prodConfig.ScienceRequirements.Count <= 0)
					return null;
				return prodConfig.ScienceRequirements[0];
			}
		}

		/// <summary>
		/// No requirement counts as fulfilled.
		/// </summary>
		bool ScienceRequirementFulfilled
		{
			get
			{
				ProductConfig.ScienceRequirementsForProduct r = ScienceRequirement;
				if (r == null)
					return true;
				

				return BaseService<ScienceService>.instance.Storage.IsScienceStudied(r.Name, r.Level);
			}
		}

		/// <summary>
		/// The label text reads as the localized science title, the short level word, and the level
		/// number. The view also receives whether the requirement exists, so it can hide itself
		/// when there is none.
		/// </summary>
		void UpdateScienceRequirement()
		{
			var r = ScienceRequirement;
			string requirementText = string.Empty;
			if (r!=null)
				requirementText = AstroLordsLocalization.getFormat("sciences_{0}_title", r.Name) + string.Format(" {0} ", AstroLordsLocalization.getValue("SHORT_LEVEL_TITLE")) + r.Level;
			
			_scienceRequirementView.UpdateRequirement(requirementText, ScienceRequirementFulfilled, r!=null);
		}


		/// <summary>
		/// Like the science requirement, only the first building requirement is used.
		/// </summary>
		ProductConfig.BuildingRequirementForProduct BuildingRequirement
		{
			get
			{
				ProductConfig prodConfig = GetConfig();
				
				if (prodConfig == null || prodConfig.BuildingRequirements == null || prodConfig.BuildingRequirements.Count <= 0)
					return null;
				return prodConfig.BuildingRequirements[0];
			}
		}
		
		public bool BuildingRequirementFulfilled
		{
			get
			{
				ProductConfig.BuildingRequirementForProduct r = BuildingRequirement;
				if (r == null)
					return true;
				
				return GetBuildingRequirementFulfilled(r.BuildingType, r.Level, BaseId);
			}
		}

		/// <summary>
		/// Returns true when the base model cannot be found. Otherwise it is enough that one
		/// building of the required type is at or above the level. Example: a level 2 requirement
		/// is met by a matching building at level 3.
		/// </summary>
		public static bool GetBuildingRequirementFulfilled(EntityType buildingType, int buildingLevel, long baseId)
		{
			var baseModel =  BaseView2.ShownPlayer.GetBaseModel(baseId);
			if (baseModel == null)
				return true;
			
			foreach (IReadonlyBuildingModel b in baseModel.Buildings)
			{
				if ((b.BuildingType == buildingType) && (b.Level >= buildingLevel))
					return true;
			}
			return false;
		}

		/// <summary>
		/// When there is no requirement, the view is given None with -1 for level and base.
		/// </summary>
		void UpdateBuildingRequirement()
		{
			if (_buildingRequirementView == null)
				return;// this call can occur after destroy because of calback system
			ProductConfig.BuildingRequirementForProduct r = BuildingRequirement;
			string requirementText = string.Empty;
			if (r!=null)
			{
				requirementText = GetBuildRequiredBuildingText(r);
				_buildingRequirementView.UpdateBuildingRequirement(r.BuildingType, r.Level, BaseId);
			}
			else
			{
				_buildingRequirementView.UpdateBuildingRequirement(EntityType.None, -1, -1);
			}
		}
		
		public static string GetBuildRequiredBuildingText(ProductConfig.BuildingRequirementForProduct requirement)
		{
			return GetBuildRequiredBuildingText(requirement.BuildingType, requirement.Level);
		}
		
		/// <summary>
		/// Produces the localized BUILDING_REQUIRED line, a newline, then "name : level".
		/// </summary>
		public static string GetBuildRequiredBuildingText(EntityType building, int level)
		{
			string name = AstroLordsLocalization.getFormat("CURRENTBUILDING_{0}_TITLE", Entity.EntityTypeToName(building));
			return AstroLordsLocalization.getValue("BUILDING_REQUIRED") + "\n" + name + " : " + level.ToString();
		}
		
		/// <summary>
		/// Falls back to the base currently shown when there is no building model, as in new
		/// construction.
		/// </summary>
		private long BaseId
		{
			get
			{
				if (_building != null)
					return _building.BaseId;
				else
					return BaseView2.ShownBaseId;
			}
		}
		
		/// <summary>
		/// Looked up again on every access, so it follows the current BaseId.
		/// </summary>
		private IReadonlyBaseModel BaseModel
		{
			get { return BaseView2.ShownPlayer.GetBaseModel(BaseId); }
		}
		
		/// <summary>
		/// Energy and worker needs are read from buffed values, so bonuses on this player, base and
		/// building are included. Each flag is true when the need is at most the free amount on the
		/// base. The deuterium and tritium costs go on the upgrade button when both flags hold and
		/// on the queue button otherwise, and the unused one is hidden. Duration is config.Points
		/// divided by the buffed construction performance; for example, 1000 points at performance
		/// 50 gives 20.
		/// </summary>
		void UpdatePrice()
		{
			ProductConfig config = GetConfig();
			// Достаточно ли энергии и работников для этого процесса
			
            if (config == null)
                return;

            long buildingId = -1;
            if (_building != null)
                buildingId = _building.Id;

            BuffableInt outWorkers;
			BuffableInt outEnergy;
			ConveyorModel.GetConsumptionBuffables(config.WorkersConsumption, config.EnergyConsumption, BaseView2.ShownPlayer.Id, BaseId, buildingId, _buildingType, _buildingType, ProcessType.UPGRADE, out outWorkers, out outEnergy);
			
			_energyRequirement.UpdateResourceRequirement(EntityType.Energy,outEnergy.Value,BaseId);
			_workersRequirement.UpdateResourceRequirement(EntityType.Worker,outWorkers.Value,BaseId);
			
			outWorkers.Destroy();
			outEnergy.Destroy();
			
			_enoughWorkers = outWorkers.Value <= BaseModel.FreeWorkers;
			_enoughEnergy = outEnergy.Value <= BaseModel.FreeEnergy;
			bool hasCurrentConvieor = _enoughEnergy && _enoughWorkers;
			
			_creditsRequirement.UpdateResourceRequirement(EntityType.Credits,config.Price.GetQuantityInEntityType(EntityType.Credits),BaseId);
			_mineralsRequirement.UpdateResourceRequirement(EntityType.Minerals,config.Price.GetQuantityInEntityType(EntityType.Minerals),BaseId);
			
			
			if (_deuteriumRequirementOnUpgradeButton != null)
				if (hasCurrentConvieor)
					_deuteriumRequirementOnUpgradeButton.UpdateResourceRequirement(EntityType.Deuterium,config.Price.GetQuantityInEntityType(EntityType.Deuterium),BaseId);
				else
					_deuteriumRequirementOnUpgradeButton.gameObject.SetActive(false);
			
			if (_deuteriumRequirementOnInQueueButton != null)
				if (!hasCurrentConvieor)
					_deuteriumRequirementOnInQueueButton.UpdateResourceRequirement(EntityType.Deuterium,config.Price.GetQuantityInEntityType(EntityType.Deuterium),BaseId);
				else
					_deuteriumRequirementOnInQueueButton.gameObject.SetActive(false);
			
			if (_tritiumRequirementOnUpgradeButton != null)
				if (hasCurrentConvieor)
					_tritiumRequirementOnUpgradeButton.UpdateResourceRequirement(EntityType.Tritium,config.Price.GetQuantityInEntityType(EntityType.Tritium),BaseId);
				else
					_tritiumRequirementOnUpgradeButton.gameObject.SetActive(false);
			
			if (_tritiumRequirementOnInQueueButton != null)
				if (!hasCurrentConvieor)
					_tritiumRequirementOnInQueueButton.UpdateResourceRequirement(EntityType.Tritium,config.Price.GetQuantityInEntityType(EntityType.Tritium),BaseId);
				else
					_tritiumRequirementOnInQueueButton.gameObject.SetActive(false);
			
			if (_deuteriumRequirement!=null)
				_deuteriumRequirement.UpdateResourceRequirement(EntityType.Deuterium,config.Price.GetQuantityInEntityType(EntityType.Deuterium),BaseId);
			if (_tritiumRequirement!=null)
				_tritiumRequirement.UpdateResourceRequirement(EntityType.Tritium,config.Price.GetQuantityInEntityType(EntityType.Tritium),BaseId);
			if (_microchipsRequirement != null)
				_microchipsRequirement.UpdateResourceRequirement(EntityType.Microchip,config.Price.GetQuantityInEntityType(EntityType.Microchip),BaseId);
			
			BuffableLong constructionPerformance = ConveyorModel.GetConstractionPerformanceBuffable(BaseView2.ShownPlayer.Id, BaseId, buildingId, EntityType.MainBuilding, _buildingLevel, _buildingType);
			_durationRequirement.UpdateDurationRequirement(config.Points / constructionPerformance.Value);
			constructionPerformance.Destroy();
	
			MonoBehaviourInstance.RepositionAfterSmallDelay(_requirementsTable);
			if (_fixingNGUIAnchorsInRequirements)
				AppUtils.StartFixingNGUIAnchors(_requirementsTable.transform);
		}
		
		/// <summary>
		/// Every resource key in the price must be covered by what is free on the base. For
		/// example, 500 minerals required against 400 free fails.
		/// </summary>
		bool ResourceRequirementFulfilled
		{
			get
			{
				var config = GetConfig();
				foreach (EntityType type in config.Price.Quantities.Keys)
				{
					if (!OneResourceRequirementFulfilled(type, config))
						return false;
				}
				return true;
			}
		}

		bool OneResourceRequirementFulfilled(EntityType type, ProductConfig config)
		{
			int reserve = BaseModel.FreeEntitiesCountOnBase(type);
			int required = config.Price.GetQuantityInEntityType(type);
			return (reserve >= required);
		}
		
		public void OnUpgradeButtonClick()
		{
			PerformBuildingModification(false);
		}
		
		public void OnBuildButtonClick()
		{
			PerformBuildingModification(true);
		}
		
		/// <summary>
		/// Checks run in a fixed order: science, then building, then resources, and the alert names
		/// the first one that fails. In the resource case, deuterium and tritium are compared
		/// against the player's own totals to pick a more specific message. A shortage of energy or
		/// workers only shows an alert and does not stop the request. The upgrade path needs a
		/// non-null _building.
		/// </summary>
		void PerformBuildingModification(bool buildOrUpgrade)
		{
			if (!ScienceRequirementFulfilled || !BuildingRequirementFulfilled || !ResourceRequirementFulfilled)
			{
				if (!ScienceRequirementFulfilled)
				{
					PopUpController.Instance.showAlertWithMessageKey(AppGlobalConstants.ErrorCodes.UpgradeBuildingNeedToUpgradeScience);
				}
				else if (!BuildingRequirementFulfilled)
				{
					PopUpController.Instance.showAlertWithMessageKey("BUILDING_REQUIREMENT_NOT_FULLFILLED");
				}
				else
				{
					var config = GetConfig();
					if (config.Price.Deuterium > PlayerModel.CurrPlayer.EntitiesCount(EntityType.Deuterium))
						PopUpController.Instance.showAlertWithMessageKey(AppGlobalConstants.ErrorCodes.NotEnoughDeuterium);
					else if (config.Price.Tritium > PlayerModel.CurrPlayer.EntitiesCount(EntityType.Tritium))
						PopUpController.Instance.showAlertWithMessageKey(AppGlobalConstants.ErrorCodes.NotEnoughTritium);
					else
						PopUpController.Instance.showAlertWithMessageKey(AppGlobalConstants.ErrorCodes.NotEnoughResources);
				}
				return;
			}
			if (!_enoughEnergy  || !_enoughWorkers)
				UIBuildWindow.ShowNotEnoughWorkersEnergyForConstructionAlert(_enoughWorkers, _enoughEnergy, true);
			
			// Building a new structure closes the popup and hands placement to the asteroid view;
			// no command is sent from here.
			if (buildOrUpgrade)
			{
				Hide();
				BaseView2.ShownBaseAsteroidModel.SetNewBuildingPositioning(_buildingType);
			}
			else
			{
				_upgradeBlackout.ShowWaiting();

                if (GetProcess() == ProcessType.UPGRADE)
                    BuildingModificationConveyorController.SendUpgradeBuilding(_building.Id, BaseId, BaseView2.ShownPlayer.Id, OnUpgradeResponse);
				else if (GetProcess() == ProcessType.CHANGE_BRANCH)
                    BuildingModificationConveyorController.SendChangeBranch(_building.Id, BaseId, BaseView2.ShownPlayer.Id, _selectedBranch, OnUpgradeResponse);
			}
		}

		void OnUpgradeResponse(CommandData responseData, CommandData requestData)
		{
			_upgradeBlackout.Hide();
		}
		
		/// <summary>
		/// When a resource is short, the energy message takes priority over the workers message.
		/// The conveyor's current IsPaused value is sent with the command.
		/// </summary>
		public void OnPauseResumeButtonClick()
		{
			IReadonlyConveyorModel conveyor = _building.CurrProcessConveyor;
			bool hasEnoughWorker = conveyor.EnoughWorkersWhenActive();
			bool hasEnoughEnergy = conveyor.EnoughEnergyWhenActive();
			
			if (!hasEnoughWorker || !hasEnoughEnergy)
			{
				if (!hasEnoughEnergy)
					PopUpController.Instance.showAlertWithMessageKey("NOT_ENOUGH_ENERGY");
				else
					PopUpController.Instance.showAlertWithMessageKey("NOT_ENOUGH_WORKERS");
				return;
			}
			
			_pauseBlackout.ShowWaiting();
			
			BuildingModificationConveyorController.SendPauseResumeConveyor(conveyor.Id, _building.Id, BaseId, BaseView2.ShownPlayer.Id, conveyor.IsPaused, OnPauseResponse);
		}
		
		void OnPauseResponse(CommandData responseData, CommandData requestData)
		{
			_pauseBlackout.Hide();
		}
		
		public void OnCancelButtonClick()
		{
			ConfirmationPopup.Show(ResponceForCancelButton, AstroLordsLocalization.getValue("CURRENTBUILDING_CANCEL"));
		}
		
		/// <summary>
		/// The popup closes as soon as the cancel command is sent, without waiting for
		/// OnCancelResponse.
		/// </summary>
		void ResponceForCancelButton(bool confirmed)
		{
			if (confirmed)
			{
				IReadonlyConveyorModel conveyor = _building.CurrProcessConveyor;
				
				if (conveyor == null)
				{
					Debug.LogError("There is no slot which works on building with UserName: " + _building.Id);
					return;
				}
				
				_cancelBlackout.ShowWaiting();
				
				BuildingModificationConveyorController.SendCancelConveyor(conveyor.Id, _building.Id, BaseId, BaseView2.ShownPlayer.Id, OnCancelResponse);
				Hide();
			}
		}
		
		void OnCancelResponse(CommandData responseData, CommandData requestData)
		{
			_cancelBlackout.Hide();
		}

		/// <summary>
		/// The deuterium price comes from the conveyor's remaining time, and the player confirms it
		/// before anything is sent.
		/// </summary>
		public void OnInstantCompleteButtonClick()
		{
			IReadonlyConveyorModel conveyor = _building.CurrProcessConveyor;
			bool hasEnoughEnergy = conveyor.EnoughEnergyWhenActive();
			bool hasEnoughWorker = conveyor.EnoughWorkersWhenActive();
			
			if (!hasEnoughWorker || !hasEnoughEnergy)
			{
				UIBuildWindow.ShowNotEnoughWorkersEnergyForConstructionAlert(hasEnoughWorker,hasEnoughEnergy, false);
				return;
			}

			int price = BuildingConfig.GetInstantCompletionPrice(conveyor.RemainingTime);

			SpendingConfirmationPopup.Show(OnInstantCompleteConfirmClick, AstroLordsLocalization.getValue("CONSTRUCTION_BUILDING_FINISH_BUILDING_NOW"), price, CurrencyType.DEUTERIUM);
		}
		
		public void OnInstantCompleteConfirmClick(bool confirmed)
		{
			if (confirmed == false) return;
			
			IReadonlyConveyorModel conveyor = _building.CurrProcessConveyor;
			
			if (conveyor == null)
			{
				Debug.LogError("There is no slot which works on building with UserName: " + _building.Id);
				return;
			}
			
			BuildingModificationConveyorController.SendFinishBuildingInstantly(_building.Id, BaseId, BaseView2.ShownPlayer.Id, onFinishBuildingResponse);
			Hide();
		}
		
		/// <summary>
		/// Only an error needs handling here; a successful finish is left to the model updates.
		/// </summary>
		void onFinishBuildingResponse(CommandData responseData, CommandData requestData)
		{
			string error = NetworkCommandsProcessor.GetError(responseData);
			if (!string.IsNullOrEmpty(error))
			{
				PopUpController.Instance.showAlertWithMessageKey(error);
			}
		}
		
		
		public void Hide()
		{
			PopUpController.Instance.closePopup();
		}
		
		/// <summary>
		/// Swaps the building with the entry just before it in the construction queue. For example,
		/// at index 2 it swaps indices 1 and 2.
		/// </summary>
		public void OnMoveLeftButtonClick()
		{
			_moveLeftBlackout.ShowWaiting();
			
			int ind = BaseModel.ConstructionLine.GetIndInQueue(_building.Id);
			
			ConstructionLineController.SendSwapItemsInQueue(ind - 1, ind, BaseId, BaseView2.ShownPlayer.Id, OnSwapItemsResponse);
		}
		
		public void OnMoveRightButtonClick()
		{
			_moveRightBlackout.ShowWaiting();
			
			int ind = BaseModel.ConstructionLine.GetIndInQueue(_building.Id);
			
			ConstructionLineController.SendSwapItemsInQueue(ind + 1, ind, BaseId, BaseView2.ShownPlayer.Id, OnSwapItemsResponse);
		}
		
		/// <summary>
		/// Both move blackouts are hidden because either button may have sent the swap.
		/// </summary>
		void OnSwapItemsResponse(CommandData responseData, CommandData requestData)
		{
			_moveRightBlackout.Hide();
			_moveLeftBlackout.Hide();
			
			UpdateMoveInQueueButtonsVisibility();
		}
		
		/// <summary>
		/// Both buttons are hidden unless the building's conveyor is waiting in a non-empty queue.
		/// Left is hidden for the first entry and right for the last. For example, in a queue of 3
		/// with this building at index 0, only right is shown.
		/// </summary>
		void UpdateMoveInQueueButtonsVisibility()
		{
			if ( (_building == null) || (_building.CurrProcessConveyor == null) || !_building.CurrProcessConveyor.IsInQueue || (BaseModel.ConstructionLine.BuildingsInQueueCount <= 0))
			{
				_moveLeftButton.SetActive(false);
				_moveRightButton.SetActive(false);
				if (_resizer != null)
					_resizer.Resize();
				return;
			}

			_moveLeftButton.SetActive(BaseModel.ConstructionLine.GetBuildingInQueue(0) != _building.Id);
			_moveRightButton.SetActive(BaseModel.ConstructionLine.GetBuildingInQueue(BaseModel.ConstructionLine.BuildingsInQueueCount - 1) != _building.Id);
			
			if (_resizer != null)
				_resizer.Resize();
		}
	}
}
