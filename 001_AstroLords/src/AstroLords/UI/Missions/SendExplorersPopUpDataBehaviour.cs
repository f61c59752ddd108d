/*
 * Drives the pop-up that sends pilots on an exploration mission from one base. On the first data
 * change after each enable, it calculates the normal and accelerated mission figures, fills the
 * arrival fields, hides both waiting indicators and shows the base name. Slider, input and click
 * handlers edit `sentPilots` and call `UpdateData`. The send button creates a normal mission
 * directly. The teleport button opens a premium confirmation, and its accept handler creates an
 * accelerated mission. `createMission` shows the matching waiting indicator and closes pop-ups
 * once the server callback returns a mission.
 */
using AstroLords.Configs;
using AstroLords.Domain.Missions;
using AstroLords.Player;
using AstroLords.UI.Premium;
using UnityEngine;

namespace AstroLords.UI.Missions
{
    public class SendExplorersPopUpDataBehaviour : BaseRecursiveDataTypeObserverBehaviour<SendExplorersPopUpData>
    {
        /// <summary>
        /// Guard so the price and time calculation runs once per enable; `OnEnable` clears it and
        /// `DataHasChanged` sets it.
        /// </summary>
        bool _isSendingTravellingTime;

        [SerializeField] UILabel _sourceName;

        [SerializeField] UIInput _pilotsInput;

        [SerializeField] WaitingArrowWithBlackout _createMissionWaiting;
        [SerializeField] WaitingArrowWithBlackout _teleportMissionWaiting;
        protected override void DataHasChanged(string key, SendExplorersPopUpData data)
        {
            base.DataHasChanged(key, data);
            
            // Passes data to the listener on every change, before the guard, so later edits such
            // as pilot count still propagate.
            SetValueToListener(data, gameObject);
            
            if (_isSendingTravellingTime)
                return;
            
            // Set before the work below, so the `UpdateData` call further down does not repeat the
            // calculation if it leads back into this method.
            _isSendingTravellingTime = true;
            
            // The two calls differ only in the accelerated flag; both use a zero location and no
            // extra parameter.
            long missionPrice, missionTime;
            MissionPriceCalculator.GetMissionPrice(data._baseId, new AstroLords.Base.OortLocationModel(0f, 0f), MissionType.EXPLORATION, null, false, out missionPrice, out missionTime);
            long missionPriceAccelerated, missionTimeAccelerated;
            MissionPriceCalculator.GetMissionPrice(data._baseId, new AstroLords.Base.OortLocationModel(0f, 0f), MissionType.EXPLORATION, null, true, out missionPriceAccelerated, out missionTimeAccelerated);

            // Fills the accelerated and normal arrival fields from the two calculations' outputs.
            GetData.acceleratedArrivalDateTime = AppUtils.dateByTimestampWithoutZone(missionPriceAccelerated);
            GetData.arrivalDateTime = AppUtils.dateByTimestampWithoutZone(missionPrice);

            UpdateData();

            _teleportMissionWaiting.Hide();
            _createMissionWaiting.Hide();

            // The source base is looked up by `_baseId` on the current player, so that base must
            // exist in the player model.
            _sourceName.text = PlayerModel.CurrPlayer.GetBaseModel(data._baseId).Name;
        }

        public override void OnEnable()
        {
            base.OnEnable();

            _isSendingTravellingTime = false;
        }

        public void onSendPilotsPopUpClick()
        {
            // `int.Parse` throws `FormatException` if the label text is not a whole number. The
            // `OnSendPilotsInput` handler keeps that text numeric.
            GetData.sentPilots = int.Parse(_pilotsInput.label.text);
            createMission(GetData, false);
        }

        public void onTeleportPilotsPopUpClick()
        {
            // Does not create the mission itself; the confirm pop-up carries the premium-service
            // object built for this data, and acceptance comes back through
            // `onOneTimePremiumAcceptClick`.
            PopUpController.Instance
                .showPopUpWithData("Premium/Deuterium_confirm",
                                   new object[]
                                   {
                                       ConfigController.Instance.getConfig<MissionConfig>()
                                                       .accelerateMissionPremiumService(MissionType.EXPLORATION,
                                                                                        GetData,
                                                                                        gameObject)
                                   });
        }

        public void onOneTimePremiumAcceptClick(OneTimePremiumPopUpData data)
        {
            // Ignores accept events whose payload belongs to another pop-up type.
            if (!(data.data is SendExplorersPopUpData))
                return;

            // Closes the confirmation pop-up first, then starts the accelerated mission with the
            // payload's data rather than `GetData`.
            PopUpController.Instance.closePopup();
            createMission(data.data as SendExplorersPopUpData, true);
        }

        public void onOneTimePremiumCancelClick(OneTimePremiumPopUpData data) { PopUpController.Instance.closePopup(); }

        public void OnSliderIncrease()
        {
            // Skips the change when no data has been bound yet.
            if (GetData == null)
                return;

            GetData.sentPilots++;
            UpdateData();
        }

        public void OnSliderDecrease()
        {
            if (GetData == null)
                return;

            GetData.sentPilots--;
            UpdateData();
        }

        public void OnSendPilotsInput(string pilotsCount)
        {
            int newCount = 0;
            if (int.TryParse(pilotsCount, out newCount))
            {
                GetData.sentPilots = newCount;
                UpdateData();
            }

            _pilotsInput.text = GetData.sentPilots.ToString();
        }
        
        public void OnPilotsInputChanged()
        {
            int newCount = 0;
            // Unlike `OnSendPilotsInput`, unparseable text is left in the field untouched.
            if (!int.TryParse(_pilotsInput.text, out newCount))
                return;

            GetData.sentPilots = newCount;
            UpdateData();
        }

        void createMission(SendExplorersPopUpData data, bool isAccelerated)
        {
            // Only the indicator for the chosen mode is shown, but the callback hides both.
            if (isAccelerated)
                _teleportMissionWaiting.ShowWaiting();
            else
                _createMissionWaiting.ShowWaiting();
            
            PlayerModel.CurrPlayer.Missions.createExploration(data._baseId,
                                                              data.sentPilots,
                                                              isAccelerated,
                                                              data.sector.id,
                                                              (mission) =>
                                                              {
                                                                  _createMissionWaiting  .Hide();
                                                                  _teleportMissionWaiting.Hide();

                                                                  // A null mission leaves the pop-up open. On success
                                                                  // an accelerated mission closes two pop-ups and a
                                                                  // normal one closes one.
                                                                  if (mission != null)
                                                                  {
                                                                      if (isAccelerated)
                                                                          PopUpController.Instance.closePopup();

                                                                      PopUpController.Instance.closePopup();
                                                                  }
                                                              });
        }
    }
}
