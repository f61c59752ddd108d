/*
 * Builds the info panel for a switchable building: the pause/resume controls, boost, market and
 * storage buttons, worker and energy consumption, and the buffs list. Init binds the panel to one
 * building model and registers it as an observer. Any change the model reports calls UpdateData,
 * which reruns Init, so the whole panel is rebuilt from the model each time. OnEnable and
 * OnDisable add and remove the registration, so a hidden panel gets no updates. Each button is
 * shown only when the shown base is under full control. The pause request goes to the server, and
 * the panel is refreshed in its callback.
 */
using System;
using AstroLords.Base.Buildings;
using AstroLords.Observers;
using AstroLords.Player;
using AstroLords.Premium;
using AstroLords.Shop;
using Astrolords.Datatypes;
using Assets.Scripts.Datatypes;
using AstroLords.Banking;
using UnityEngine;

namespace AstroLords.Buildings.View
{
    public class SwitchableBuildingView : MonoBehaviour, IObserver
    {
        /// <summary>
        /// The building being shown, or null; Init and the enable/disable handlers register and
        /// unregister this view with it.
        /// </summary>
        private IReadonlySwitchableBuildingModel _building;

        [SerializeField]
        private WaitingArrowWithBlackout _pauseWaiting;

        [SerializeField]
        private UILabel _pauseResumeButtonLabel;

        [SerializeField]
        private UISprite _pauseResumeButtonSprite;

        [SerializeField]
        private GameObject _pauseResumeButton;

        [SerializeField]
        private UISlider _pauseResumeButtonSlider;

        [SerializeField]
        private PremiumServiceSwitch _boostButtonParent;

        [SerializeField]
        private GameObject _marketButtonParent;

        [SerializeField]
        private GameObject _storageButton;

        [SerializeField]
        private ResourceRequirementView _workersConsumption;

        [SerializeField]
        private ResourceRequirementView _energyConsumption;

        [SerializeField]
        private UILabel _sameBuildingsPanelTitle;

        [SerializeField]
        private BuffsView _buffsView;

        public void Init(IReadonlySwitchableBuildingModel building)
        {
            // The observer is removed from the previous building first, so switching buildings
            // never leaves this view registered with two models. When UpdateData passes the same
            // building back in, the view is removed and re-added, leaving exactly one
            // registration.
            if (_building != null)
            {
                _building.RemoveObserver(this);
            }
            _building = building;
            if (building == null)
            {
                return;
            }
            building.AddObserver(this);
            InitButtons();
            InitConsumption();
            InitBuffsPanel();
        }

        void OnDisable()
        {
            if (_building != null)
            {
                _building.RemoveObserver(this);
            }
        }

        void OnEnable()
        {
            if (_building != null)
            {
                _building.AddObserver(this);
            }
        }

        public void UpdateData(IObservable data)
        {
            Init(_building);
        }

        private void Hide()
        {
            PopUpController.Instance.closePopup();
        }

        private string BoostPremiumServiceName
        {
            get
            {
                // The premium service is chosen from the branch root, not from the exact building
                // type, so every building in one branch shares the same boost. Any other branch
                // gets an empty name, and InitButtons hides the boost button for it.
                switch (_building.BuildingBranchRootType)
                {
                    case EntityType.Mine:
                        return PremiumServicesConfig.BoostMinesName;
                    case EntityType.Laboratory:
                        return PremiumServicesConfig.AccelerateScienceServiceName;
                    case EntityType.PowerPlant:
                        return PremiumServicesConfig.BoostPowerPlantsName;
                    case EntityType.WeaponProductionSupport:
                        return PremiumServicesConfig.BoostWeaponProductioName;
                    default:
                        return string.Empty;
                }
            }
        }

        private void InitButtons()
        {
            _pauseWaiting.Hide();
            // This runs before the null check, so the button's visibility follows full control
            // even when no building is bound.
            _pauseResumeButton.SetActive(BaseView2.ShownBase.FullControl);

            if (_building == null)
            {
                return;
            }
            if (_pauseResumeButtonSlider != null)
            {
                // The slider encodes the state as 1 for paused and 0 for running.
                // OnPauseResumeSliderChanged reads it back with the same encoding.
                _pauseResumeButtonSlider.sliderValue = (_building.Paused ? 1 : 0);
            }
            if (_pauseResumeButtonSprite != null)
            {
                _pauseResumeButtonSprite.color = _building.Paused ? Color.green : Color.yellow;
            }
            if (_pauseResumeButtonLabel != null)
            {
                _pauseResumeButtonLabel.text = _building.Paused
                   ? AstroLordsLocalization.getValue("CURRENTBUILDING_RESUME")
                   : AstroLordsLocalization.getValue("CURRENTBUILDING_PAUSE");
            }
            if (_marketButtonParent != null)
            {
                _marketButtonParent.SetActive(_building.BuildingType == EntityType.Market && BaseView2.ShownBase.FullControl);
            }
            var premiumServiceName = BoostPremiumServiceName;

            var showBoostButton = !string.IsNullOrEmpty(premiumServiceName)
                                  && BaseView2.ShownBase.FullControl;
            _boostButtonParent.gameObject.SetActive(showBoostButton);
            if (showBoostButton)
            {
                _boostButtonParent.SetPremService(premiumServiceName);
            }
            if (_storageButton != null)
            {
                _storageButton.SetActive((_building.BuildingBranchRootType == EntityType.Warehouse
                    || _building.BuildingBranchRootType == EntityType.MinibotsWarehouse) && BaseView2.ShownBase.FullControl);
            }
        }

        public void OnPauseResumePressed()
        {
            // Nothing is sent while the building has a process on its conveyor.
            if (_building.CurrProcessConveyor != null)
                return;

            _pauseWaiting.ShowWaiting();

            // The current Paused value is sent, not the wanted one. The callback reruns
            // InitButtons to redraw from the model, then removes the waiting overlay.
            ManualPausingController.SendPauseResumeBuilding(BaseView2.ShownBaseId, _building.Id,
                BaseView2.ShownPlayer.Id, _building.Paused, (response, request) =>
                {
                    InitButtons();
                    _pauseWaiting.Hide();
                });
        }

        public void OnPauseResumeSliderChanged()
        {
            if (_building == null)
            {
                return;
            }

            // newState is true when the slider is on the running side. The request is sent only
            // when the slider disagrees with the model. For example, a paused building (Paused
            // true) with the slider dragged to 0 gives newState true, which matches, so it
            // toggles. If the slider is left at 1, newState is false, which does not match, so
            // nothing happens.
            bool newState = _pauseResumeButtonSlider.sliderValue < 0.5f;
            if (_building.Paused == newState)
            {
                OnPauseResumePressed();
            }
        }

        public void OnBoostClicked()
        {
            var premiumServiceName = BoostPremiumServiceName;

            // The popup is closed before the purchase offer opens.
            Hide();
            PremiumServicesView.ShowBuyServiceProposition(string.Empty, premiumServiceName, null);
        }

        public void OnStorageClicked()
        {
            Hide();
            ShopView2.Show();
        }

        private void InitConsumption()
        {
            // The requirement counts as met when free workers cover only the extra that running
            // needs beyond what the building uses now. Example: running needs 10 and the building
            // uses 0 while paused, so 6 free gives 6 >= 10, which is unmet. While it runs and uses
            // 10, the extra is 0, so it is always met. The last argument is true only for nonzero
            // consumption.
            _workersConsumption.UpdateRequirement(_building.WorkersConsumptionWhenNotPaused.ToString(),
                BaseView2.ShownBase.FreeWorkers >= _building.WorkersConsumptionWhenNotPaused - _building.WorkerConsumption,
                _building.WorkersConsumptionWhenNotPaused > 0);
            // Energy uses the same rule: free energy must cover running consumption minus what is
            // consumed now.
            _energyConsumption.UpdateRequirement(_building.EnergyConsumptionWhenNotPaused.ToString(),
                BaseView2.ShownBase.FreeEnergy >= _building.EnergyConsumptionWhenNotPaused - _building.EnergyConsumption,
                _building.EnergyConsumptionWhenNotPaused > 0);
        }

        private void InitBuffsPanel()
        {
            EntityType rootType = _building.BuildingBranchRootType;
            if (_sameBuildingsPanelTitle != null)
            {
                // Only these branch roots get a title. Its localization key is formed by putting
                // the building type name into the format.
                if (rootType == EntityType.PowerPlant || rootType == EntityType.Mine || rootType == EntityType.Laboratory
                    || rootType == EntityType.Warehouse || rootType == EntityType.MinibotsWarehouse)
                {
                    _sameBuildingsPanelTitle.gameObject.SetActive(true);
                    _sameBuildingsPanelTitle.text = AstroLordsLocalization.getFormat("{0}_BUILDINGS_PANEL_TITLE", _building.BuildingType.ToString());
                }
                else
                {
                    _sameBuildingsPanelTitle.transform.gameObject.SetActive(false);
                }
            }
            // The buff list always comes from the building's current level config.
            _buffsView.Show(_building.CurrLevelConfig.GetBuffConfigsCopy());
        }
    }
}
