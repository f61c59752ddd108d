/*
 * Runs a popup that moves either raw resources (minerals, microchips, minibots) or cyborgs
 * (workers, pilots, spies) from one of the player's bases to another. User edits come from plus
 * and minus buttons, sliders and text inputs. Each one writes a TransportationData.currentQuantity
 * on the bound TransportationPopUpData. DataHasChanged then sets the current bases, recomputes
 * travel time and tax, and redraws labels and sliders. While enabled, the popup observes every
 * base's resources, so stock changes of the three raw resources refresh it. A transport click must
 * pass HandleAccessToSendResources; it then shows a waiting arrow and sends a cyborg mission or a
 * resource transfer, whose response hides the arrows, applies resource counts locally and closes
 * the popup.
 */
using AstroLords.Base;
using AstroLords.Commands;
using AstroLords.Commands.Mission;
using AstroLords.Configs;
using AstroLords.Domain;
using AstroLords.Domain.Missions;
using AstroLords.Observers;
using AstroLords.Player;
using AstroLords.Services;
using AstroLords.UI.Base.Domain;
using AstroLords.UI.Premium;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace AstroLords.UI.Base {
    public sealed class TransportationPopUpObserver : BaseRecursiveDataTypeObserverBehaviour<TransportationPopUpData>, IObserver {
        //--- FIELDS ---
        [SerializeField]
        private TabButtonsView _tabs;
        [SerializeField] 
        private UILabel _sourceMineralsLabel;
        [SerializeField]
        private UILabel _sourceMicrochipsLabel;
        [SerializeField]
        private UILabel _sourceMinibotsLabel;
        [SerializeField]
        private UILabel _sourceWorkersLabel;
        [SerializeField]
        private UILabel _sourcePilotsLabel;
        [SerializeField]
        private UILabel _sourceSpiesLabel;
        [SerializeField]
        private UILabel _destMineralsLabel;
        [SerializeField]
        private UILabel _destMicrochipsLabel;
        [SerializeField]
        private UILabel _destMinibotsLabel;
        [SerializeField]
        private UILabel _destWorkersLabel;
        [SerializeField]
        private UILabel _destPilotsLabel;
        [SerializeField]
        private UILabel _destSpiesLabel;
        [SerializeField]
        private UILabel _mineralsTaxLabel;
        [SerializeField]
        private UILabel _microchipsTaxLabel;
        [SerializeField]
        private UILabel _minibotsTaxLabel;
        [SerializeField]
        private UILabel _workersTaxLabel;
        [SerializeField]
        private UILabel _pilotsTaxLabel;
        [SerializeField]
        private UILabel _spiesTaxLabel;
        [SerializeField]
        private PopupListWithIcons _sourceBasesCombobox;
        [SerializeField]
        private PopupListWithIcons _destBasesCombobox;
        [SerializeField]
        private UILabel _duration;
        /// <summary>
        /// Entity type changed by the generic OnIncreaseResourcesClick and
        /// OnDecreaseResourcesClick; set by OnSelectResource or by a per-resource click handler
        /// right before it delegates.
        /// </summary>
        private EntityType _currResource;
        /// <summary>
        /// False until InitComboboxes has filled both base lists. While it is false,
        /// OnSelectionChange ignores selection events and InitComboboxes(true) performs a full
        /// rebuild. It is cleared on enable so each time the popup appears the source list is
        /// reselected to the shown base.
        /// </summary>
        private bool _inited;
        [SerializeField]
        private WaitingArrowWithBlackout _createTransportationWaiting;
        [SerializeField]
        private WaitingArrowWithBlackout _teleportTransportationWaiting;

        [SerializeField] 
        private UISlider _mineralsSlider;
        [SerializeField]
        private UIInput _mineralsInput;
        [SerializeField]
        private UISlider _microchipsSlider;
        [SerializeField]
        private UIInput _microchipsInput;
        [SerializeField]
        private UISlider _minibotsSlider;
        [SerializeField]
        private UIInput _minibotsInput;
        [SerializeField]
        private UISlider _workersSlider;
        [SerializeField]
        private UIInput _workersInput;
        [SerializeField]
        private UISlider _pilotsSlider;
        [SerializeField]
        private UIInput _pilotsInput;
        [SerializeField]
        private UISlider _spiesSlider;
        [SerializeField]
        private UIInput _spiesInput;

        /// <summary>
        /// Guard flag, true only inside UpdateView and UpdateProgressbars. While it is set,
        /// OnSliderValueChanged and nested UpdateView calls return at once, so slider values
        /// written from the data are not turned back into quantities and do not start a second
        /// redraw.
        /// </summary>
        private bool _programmaticalChangesEnabled;

        //--- METHODS ---
        private void UpdateLabels() {
            // Source labels also fill their tax labels; destination calls pass null because
            // UpdateLabel touches the tax label only on the source side.
            UpdateLabel(_sourceMineralsLabel, _mineralsTaxLabel, EntityType.Minerals, true);
            UpdateLabel(_sourceMicrochipsLabel, _microchipsTaxLabel, EntityType.Microchip, true);
            UpdateLabel(_sourceMinibotsLabel, _minibotsTaxLabel, EntityType.Minibot, true);
            UpdateLabel(_sourceWorkersLabel, _workersTaxLabel, EntityType.Worker, true);
            UpdateLabel(_sourcePilotsLabel, _pilotsTaxLabel, EntityType.Pilot, true);
            UpdateLabel(_sourceSpiesLabel, _spiesTaxLabel, EntityType.Spy, true);
            UpdateLabel(_destMineralsLabel, null, EntityType.Minerals, false);
            UpdateLabel(_destMicrochipsLabel, null, EntityType.Microchip, false);
            UpdateLabel(_destMinibotsLabel, null, EntityType.Minibot, false);
            UpdateLabel(_destWorkersLabel, null, EntityType.Worker, false);
            UpdateLabel(_destPilotsLabel, null, EntityType.Pilot, false);
            UpdateLabel(_destSpiesLabel, null, EntityType.Spy, false);
        }

        /// <summary>
        /// Prints the source or destination quantity of one entity type and colours it by the
        /// storage capacity of the matching base for that entity's category; for example, quantity
        /// 1000 against capacity 1000 is red and 999 is white.
        /// </summary>
        private void UpdateLabel(UILabel label, UILabel taxLabel, EntityType type, bool source) {
            TransportationData data = null;
            // Picks the per-resource data for the type; each of the six types this popup handles
            // has a case.
            switch (type) {
                case EntityType.Minerals: data = GetData.MineralsData; break;
                case EntityType.Microchip: data = GetData.MicrochipsData; break;
                case EntityType.Minibot: data = GetData.MinibotsData; break;
                case EntityType.Worker: data = GetData.WorkersData; break;
                case EntityType.Pilot: data = GetData.PilotsData; break;
                case EntityType.Spy: data = GetData.SpiesData; break;
            }
            var quantity = 0;
            IReadonlyBaseModel baseModel;
            if (source) {
                quantity = data.currentSourceQuantity;
                baseModel = GetData.CurrentSourceBase;
                // The tax is shown next to the source amount only; for destination calls taxLabel
                // is null and must stay untouched.
                taxLabel.text = data.currentTax.ToString();
            } else {
                quantity = data.currentDestinationQuantity;
                baseModel = GetData.CurrentDestinationBase;
            }
            var entityCategory = Entity.EntityTypeToCategory(type);
            // The comparison is <=, so reaching the capacity exactly already counts as exceeded.
            var isLimitExceeded = baseModel.GetStorageCapacity(entityCategory) <= quantity;
            label.text = quantity.ToString();
            label.color = (isLimitExceeded) ? Color.red : Color.white;
        }

        //--- Overrides ---
        public override void Init() {
            base.Init();
        }

        public override void Dealloc() {
            base.Dealloc();
        }
        
        /// <summary>
        /// Subscribes to resource changes on every base of the current player; OnDisable removes
        /// the same subscriptions, so the two must stay paired.
        /// </summary>
        public override void OnEnable() {
            base.OnEnable();
            foreach (var baseModel in PlayerModel.CurrPlayer.Bases) {
                baseModel.AddResourceObserver(this);
            }
            // Makes the next DataHasChanged rebuild both comboboxes and select the shown base as
            // source again.
            _inited = false;
        }
        
        public override void OnDisable() {
            base.OnDisable();
            foreach (var baseModel in PlayerModel.CurrPlayer.Bases) {
                baseModel.RemoveResourceObserver(this);
            }
        }
        /// <summary>
        /// Observer callback for base resource changes: only minerals, microchips and minibots
        /// trigger a refresh; other types and non-resource notifications are dropped.
        /// </summary>
        public void UpdateData(IObservable data) {
            var resourceObservable = (data as OneResourceObservable); 
            if (resourceObservable == null || (resourceObservable.Type != EntityType.Minerals &&
            resourceObservable.Type != EntityType.Microchip && resourceObservable.Type != EntityType.Minibot)) {
                return;
            }
            
            UpdateView();
        }

        /// <summary>
        /// Reloads every resource figure into the data, then redraws through DataHasChanged; a call
        /// arriving while the flag is set returns without doing anything.
        /// </summary>
        private void UpdateView() {
            if (_programmaticalChangesEnabled) {
                return;
            }

            _programmaticalChangesEnabled = true;
            GetData.UpdateAllResources();
            DataHasChanged(string.Empty, GetData);
            _programmaticalChangesEnabled = false;
        }

        /// <summary>
        /// Combobox selection callback. The source is read first, then InitComboboxes(false)
        /// rebuilds both lists before the destination index is read, so that index refers to the
        /// refreshed destination list.
        /// </summary>
        private void OnSelectionChange() {
            // Ignores selection events raised before the first build or during a rebuild, when
            // _inited is false.
            if (!_inited) {
                return;
            }

            // SelectedInd indexes AllBases directly, so the combobox must keep the item order
            // InitComboboxes built from that list.
            GetData.CurrentSourceBase = GetData.AllBases[_sourceBasesCombobox.SelectedInd];
            InitComboboxes(false);

            GetData.CurrentDestinationBase = GetData.AllDestinationBases[_destBasesCombobox.SelectedInd];
            UpdateView();
        }

        public void SwitchToResources() {
            switchToTab(false);
        }

        public void SwitchToCyborgs() {
            switchToTab(true);
        }

        public void OnTransportClick() {            
            transportResources(false);
        }

        public void OnTransportLosslessClick() {
            // The access checks run before the confirmation dialog, so no price is offered for a
            // blocked or empty transfer; transportResources repeats them after the player
            // confirms.
            if (!HandleAccessToSendResources()) {
                return;
            }

            var missionConfig = ConfigController.Instance.getConfig<MissionConfig>();
            // The deuterium price depends on the active tab: cyborg and resource transfers have
            // separate prices in MissionConfig.
            var priceInDeuterium =
                GetData.isTransportCyborgs ? missionConfig.improvedCyborgsTransportationPriceInDeuterium : missionConfig.improvedResourcesTransportationPriceInDeuterium;
            SpendingConfirmationPopup.Show(confirmed => {
                if (!confirmed) return;

                transportResources(true);
            }, AstroLordsLocalization.getValue("ACCELERATE_TRANSPORTATION_RESOURCES"), priceInDeuterium, CurrencyType.DEUTERIUM);
        }

        /// <summary>
        /// Closes the popup whatever data is passed in.
        /// </summary>
        public void onOneTimePremiumCancelClick(OneTimePremiumPopUpData data) {
            PopUpController.Instance.closePopup();
        }
        
        /// <summary>
        /// Lets the generic increase and decrease handlers act on the chosen resource's type.
        /// </summary>
        public void OnSelectResource(TransportationData resource) {
            _currResource = resource.type;            
        }

        public void OnIncreaseMineralsClick() {
            _currResource = EntityType.Minerals;
            OnIncreaseResourcesClick();
        }

        public void DecreaseMineralsClick() {
            _currResource = EntityType.Minerals;
            OnDecreaseResourcesClick();
        }

        public void OnIncreaseMicrochipsClick() {
            _currResource = EntityType.Microchip;
            OnIncreaseResourcesClick();
        }
        
        public void DecreaseMicrochipsClick() {
            _currResource = EntityType.Microchip;
            OnDecreaseResourcesClick();
        }

        public void OnIncreaseMinibotsClick() {
            _currResource = EntityType.Minibot;
            OnIncreaseResourcesClick();
        }
        
        public void DecreaseMinibotsClick() {
            _currResource = EntityType.Minibot;
            OnDecreaseResourcesClick();
        }

        public void OnIncreaseWorkersClick() {
            _currResource = EntityType.Worker;
            OnIncreaseResourcesClick();
        }
        
        public void DecreaseWorkersClick() {
            _currResource = EntityType.Worker;
            OnDecreaseResourcesClick();
        }

        public void OnIncreasePilotsClick() {
            _currResource = EntityType.Pilot;
            OnIncreaseResourcesClick();
        }
        
        public void DecreasePilotsClick() {
            _currResource = EntityType.Pilot;
            OnDecreaseResourcesClick();
        }

        public void OnIncreaseSpiesClick() {
            _currResource = EntityType.Spy;
            OnIncreaseResourcesClick();
        }
        
        public void DecreaseSpiesClick() {
            _currResource = EntityType.Spy;
            OnDecreaseResourcesClick();
        }

        /// <summary>
        /// Moves the selected entity's quantity by one and refreshes through the inherited
        /// parameterless UpdateData; nothing happens when the data has no entry for _currResource.
        /// </summary>
        public void OnIncreaseResourcesClick() {
            if (GetData.GetTransportationDataByEntityType(_currResource) == null)
                return;
            
            GetData.GetTransportationDataByEntityType(_currResource).currentQuantity++;
            UpdateData();
        }

        public void OnDecreaseResourcesClick() {
            if (GetData.GetTransportationDataByEntityType(_currResource) == null)
                return;
            
            GetData.GetTransportationDataByEntityType(_currResource).currentQuantity--;
            UpdateData();
        }

        /// <summary>
        /// initOrUpdate false forces a rebuild, which OnSelectionChange uses after the source
        /// changes. True rebuilds only when not yet inited, and only in that mode is the shown base
        /// selected as source.
        /// </summary>
        private void InitComboboxes(bool initOrUpdate) {
            if (!initOrUpdate) {
                _inited = false;
            }
            if (_inited) {
                return;
            }
            var atlasNames = new List<string>();
            var stringList = new List<string>();
            var itemList = new ArrayList();

            // By default the current source selection is kept; it changes only when initOrUpdate
            // is true and a base with the shown base's name exists.
            var sourceBasesSelectedInd = _sourceBasesCombobox.SelectedInd;
            var isSourceListInited = false;
            foreach (var baseModel in GetData.AllBases) {
                stringList.Add(baseModel.Name);
                atlasNames.Add(AtlasManager.GetBaseIconPicName(baseModel.Type));
                itemList.Add(baseModel.Id);
                // The first base whose name equals the shown base's name wins; the match is by
                // name, not id.
                if (!isSourceListInited && baseModel.Name == BaseView2.ShownBase.Name && initOrUpdate) {
                    isSourceListInited = true;
                    sourceBasesSelectedInd = stringList.Count-1;
                }
            }            
            _sourceBasesCombobox.SetItems(atlasNames, null, stringList, null, sourceBasesSelectedInd, itemList);
            // The destination is remembered by base id rather than index because the destination
            // list is rebuilt; -1 means nothing was selected yet.
            long selectedDestBaseId = -1;
            if (_destBasesCombobox.SelectedItem != null) {
                selectedDestBaseId = (long) _destBasesCombobox.SelectedItem;
            }
            atlasNames = new List<string>();
            stringList = new List<string>();
            itemList = new ArrayList();
            // Falls back to the first destination when the previous one is gone; for example,
            // previous id 42 with new ids [7, 42] gives index 1, and with [7, 9] gives index 0.
            var destBasesSelectedIndex = 0;
            foreach (var baseModel in GetData.AllDestinationBases) {
                stringList.Add(baseModel.Name);
                atlasNames.Add(AtlasManager.GetBaseIconPicName(baseModel.Type));
                itemList.Add(baseModel.Id);
                if (selectedDestBaseId == baseModel.Id) {
                    destBasesSelectedIndex = stringList.Count-1;
                }
            }
            _destBasesCombobox.SetItems(atlasNames, null, stringList, null, destBasesSelectedIndex, itemList);

            // Current bases are read back from the comboboxes after SetItems, so the data and the
            // visible selection agree.
            GetData.CurrentSourceBase = GetData.AllBases[_sourceBasesCombobox.SelectedInd];
            GetData.CurrentDestinationBase = GetData.AllDestinationBases[_destBasesCombobox.SelectedInd];
            
            // Set last, so any selection callback raised by SetItems above is ignored by
            // OnSelectionChange.
            _inited = true;
        }

        protected override void DataHasChanged(string key, TransportationPopUpData data) {
            if (data == null) {
                return;
            }
            base.DataHasChanged(key, data);
            // Runs first so CurrentSourceBase and CurrentDestinationBase exist before travel time,
            // tax and labels use them; once inited, it does nothing until _inited is cleared.
            InitComboboxes(true);
            SetValueToListener(data, gameObject);
            UpdateTravellingTime();
            // Tax is handled before UpdateLabels because the labels print currentTax.
            UpdateTax();
            UpdateLabels();
            UpdateProgressbars();
            // _duration may be unassigned; in that case the duration text is skipped.
            if (_duration != null) {
                _duration.text = GetData.Duration.ToDayHourMinutesSecondsString(3);
            }
        }

        private void UpdateTravellingTime() {
            // Travel time is computed only for cyborg transfers; resource transfers keep whatever
            // Duration the data already holds.
            if (GetData.CurrentSourceBase == null || GetData.CurrentDestinationBase == null || !GetData.isTransportCyborgs) {
                return;
            }
            var travellingTime = GetData.GetTravelingTime();
            // A non-positive travel time leaves the previous arrivalTime and Duration unchanged.
            if (travellingTime > 0) {
                GetData.arrivalTime = AppUtils.dateByTimestampWithoutZone(travellingTime);
                GetData.Duration = travellingTime;
            }
        }

        private void UpdateTax() {
            if (GetData.CurrentSourceBase == null || GetData.CurrentDestinationBase == null) {
                return;
            }
            GetData.HandleTax();
        }

        /// <summary>
        /// The checks run in order: an active robbery on either base, then each sent quantity
        /// against source stock, then an empty transfer. The first two show an alert; an empty
        /// transfer is refused silently.
        /// </summary>
        private bool HandleAccessToSendResources() {
            if (IsBaseUnderAttack(GetData.CurrentSourceBase.Id, GetData.CurrentDestinationBase.Id)) {
                PopUpController.Instance.showAlertWithMessageKey("OORT_TRANSPORTATION_BASE_IS_UNDER_ATTACK");
                return false;
            }
            if (!isEnoughResourcesOnBase(GetData.getSendingResources)) {
                PopUpController.Instance.showAlertWithMessageKey(Assets.Scripts.AstroLords.Config.AppGlobalConstants.ErrorCodes.NotEnoughResources);
                return false;
            }
            if (GetData.getSendingResources.Count == 0) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// improved selects the deuterium-paid variant; it decides which waiting arrow is shown and
        /// is passed on with the request.
        /// </summary>
        private void transportResources(bool improved) {
            if (!HandleAccessToSendResources()) {
                return;
            }

            AsyncToken token = null;
            if (improved) {
                _teleportTransportationWaiting.ShowWaiting();
            }
            else {
                _createTransportationWaiting.ShowWaiting();
            }

            // Cyborgs travel as a mission, and its success callback also hides the create arrow;
            // resources go through the base service instead.
            if (GetData.isTransportCyborgs) {
                token = PlayerModel.CurrPlayer.Missions.createCyborgsTranspotation(GetData.CurrentSourceBase.Id, GetData.CurrentDestinationBase.Id, GetData.getSendingResources, improved, 
                    (MissionInfo success) => {
                        _createTransportationWaiting.Hide();
                    });
                token.AddResponderWithCommand<MissionCreateCyborgsTransportationCommand>(onCyborgsTransported);
            }
            else {
                // The minerals tax is sent as the one tax for every resource in the transfer.
                token = AppService.BaseService.BaseTransportResources(GetData.CurrentSourceBase.Id, GetData.CurrentDestinationBase.Id, GetData.getSendingResources, improved,
                    GetData.MineralsData.tax);
            
                token.AddResponderWithCommand<BaseTransportResourcesCommand>(onResourcesTransported);
            }
        }

        /// <summary>
        /// Applies the transfer to local base models from the values carried by the command, then
        /// closes the popup.
        /// </summary>
        private void onResourcesTransported(BaseTransportResourcesCommand command) {
            _teleportTransportationWaiting.Hide();
            _createTransportationWaiting.Hide();
            ChangeResourcesOnBase(command.sourceBaseId, command.destinationBaseId, command.resources, command.improved, command.tax);
            PopUpController.Instance.closePopup();
        }
        
        /// <summary>
        /// Unlike the resource path, no local base counts are changed here.
        /// </summary>
        private void onCyborgsTransported(MissionCreateCyborgsTransportationCommand command) {
            _teleportTransportationWaiting.Hide();
            _createTransportationWaiting.Hide();
            PopUpController.Instance.closePopup();
        }

        /// <summary>
        /// Tab 0 is resources and tab 1 is cyborgs; the flag also decides whether travel time is
        /// computed and which lossless price applies.
        /// </summary>
        private void switchToTab(bool isCyborgs) {
            GetData.isTransportCyborgs = isCyborgs;
            _tabs.SetSelected(isCyborgs ? 1 : 0);  
            UpdateData();
        }
        
        /// <summary>
        /// The destination gains each quantity minus its rounded-up tax unless improved; the source
        /// loses the full quantity. For example, 95 units with tax 0.1 gives ceil(9.5) = 10, so 85
        /// arrive and 95 leave.
        /// </summary>
        private void ChangeResourcesOnBase(long sourceBaseId, long destinationBaseId, List<ResourceInfo> resources, bool improved, float tax) {
            var resourcesAfterTransport = new List<ResourceInfo>(resources.Count);
            foreach (var resource in resources) {
                resourcesAfterTransport.Add(new ResourceInfo(resource.type, resource.quantity - (improved ? 0 : Mathf.CeilToInt(tax*resource.quantity))));
            }
            AppUtils.addResourcesForBase(destinationBaseId, resourcesAfterTransport);

            // A negative source id skips the source deduction; the destination has already been
            // credited above.
            if (sourceBaseId < 0) {
                return;
            }
            foreach (var resourceInfo in resources) {
                // Reads the current count and writes back the reduced absolute value rather than a
                // delta.
                var currResourceQuantity = PlayerModel.CurrPlayer.GetBaseModel(sourceBaseId).EntitiesCountOnBase(resourceInfo.type);
                AppUtils.changeEntitiesCountOnBase(sourceBaseId, resourceInfo.type,
                    currResourceQuantity - resourceInfo.quantity);
            }
        }

        /// <summary>
        /// Compares each sent quantity with sourceQuantity of the matching data; sending exactly
        /// the stock passes.
        /// </summary>
        private bool isEnoughResourcesOnBase(List<ResourceInfo> resources) {
            foreach (var resourceInfo in resources) {
                var data = GetData.GetTransportationDataByEntityType(resourceInfo.type); 
                if (resourceInfo.quantity > data.sourceQuantity) {
                    return false;
                }
            }
            return true;
        }
        
        /// <summary>
        /// Only robbery missions still under way count; returning or finished robberies and other
        /// incoming mission types are skipped. A robbery aimed at either the source or the
        /// destination blocks the transfer.
        /// </summary>
        private bool IsBaseUnderAttack(long sourceBaseId, long destinationBaseId) {
            var incomingAttacks = PlayerModel.CurrPlayer.Missions.incomingAttacks;
            if (incomingAttacks.Count == 0) {
                return false;
            }
            foreach (var attackMission in incomingAttacks) {
                if (!(attackMission is RobberyMissionInfo)) {
                    continue;
                }
                var robberyMission = (RobberyMissionInfo) attackMission;
                if (robberyMission.status == RobberyMissionStatus.RETURNING || robberyMission.status == RobberyMissionStatus.FINISHED) {
                    continue;
                }
                if (robberyMission.destination.destinationBase.id == sourceBaseId ||
                    robberyMission.destination.destinationBase.id == destinationBaseId) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Text input callback: each field that parses as an integer overwrites its quantity, while
        /// empty or unparsable text keeps the old value. Only sliders and inputs are redrawn here,
        /// not labels or tax.
        /// </summary>
        public void OnInputChanged() {
            int result;
            if (Int32.TryParse(_mineralsInput.text, out result)) {
                GetData.GetTransportationDataByEntityType(EntityType.Minerals).currentQuantity = result;
            }

            if (Int32.TryParse(_microchipsInput.text, out result)) {
                GetData.GetTransportationDataByEntityType(EntityType.Microchip).currentQuantity = result;
            }

            if (Int32.TryParse(_minibotsInput.text, out result)) {
                GetData.GetTransportationDataByEntityType(EntityType.Minibot).currentQuantity = result;
            }

            if (Int32.TryParse(_workersInput.text, out result)) {
                GetData.GetTransportationDataByEntityType(EntityType.Worker).currentQuantity = result;
            }

            if (Int32.TryParse(_pilotsInput.text, out result)) {
                GetData.GetTransportationDataByEntityType(EntityType.Pilot).currentQuantity = result;
            }

            if (Int32.TryParse(_spiesInput.text, out result)) {
                GetData.GetTransportationDataByEntityType(EntityType.Spy).currentQuantity = result;
            }

            UpdateProgressbars();
        }

        private void UpdateProgressbars() {
            // The flag stays set while slider values are written, so the slider change handlers
            // ignore them.
            _programmaticalChangesEnabled = true;
            SetSliderValue(_mineralsSlider, _mineralsInput, GetData.MineralsData);
            SetSliderValue(_microchipsSlider, _microchipsInput, GetData.MicrochipsData);
            SetSliderValue(_minibotsSlider, _minibotsInput, GetData.MinibotsData);
            SetSliderValue(_workersSlider, _workersInput, GetData.WorkersData);
            SetSliderValue(_pilotsSlider, _pilotsInput, GetData.PilotsData);
            SetSliderValue(_spiesSlider, _spiesInput, GetData.SpiesData);
            _programmaticalChangesEnabled = false;
        }

        /// <summary>
        /// Slider position is the chosen share of source stock; for example, 250 of 1000 gives
        /// 0.25, and with zero stock it is 0 instead of a division by zero. An input the player is
        /// editing is not overwritten.
        /// </summary>
        private void SetSliderValue(UISlider slider, UIInput sliderText, TransportationData data) {
            slider.sliderValue = data.sourceQuantity == 0 ? 0 : (float) data.currentQuantity / data.sourceQuantity;
            if (sliderText != null && !sliderText.selected) {
                sliderText.text = data.currentQuantity.ToString();
            }
               
        } 

        public void OnMineralsSliderChanged(float sliderValue) {
            OnSliderValueChanged(GetData.MineralsData, sliderValue);
        }

        public void OnMicrochipsSliderChanged(float sliderValue) {
            OnSliderValueChanged(GetData.MicrochipsData, sliderValue);
        }

        public void OnMinibotsSliderChanged(float sliderValue) {
            OnSliderValueChanged(GetData.MinibotsData, sliderValue);
        }

        public void OnWorkersSliderChanged(float sliderValue) {
            OnSliderValueChanged(GetData.WorkersData, sliderValue);
        }

        public void OnPilotsSliderChanged(float sliderValue) {
            OnSliderValueChanged(GetData.PilotsData, sliderValue);
        }

        public void OnSpiesChanged(float sliderValue) {
            OnSliderValueChanged(GetData.SpiesData, sliderValue);
        }

        /// <summary>
        /// Turns a slider fraction back into a quantity; for example, 0.333 with 1000 in stock
        /// rounds to 333, and a full redraw follows. Changes written by the code itself are
        /// ignored.
        /// </summary>
        private void OnSliderValueChanged(TransportationData resourceData, float sliderValue) {
            if (_programmaticalChangesEnabled) {
                return;
            }

            resourceData.currentQuantity = Mathf.RoundToInt(sliderValue * resourceData.sourceQuantity);
            DataHasChanged(string.Empty, GetData);
        }
    }
}
