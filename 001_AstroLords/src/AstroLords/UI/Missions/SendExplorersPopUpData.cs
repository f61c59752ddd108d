/*
 * Holds the editable state of the pop-up that sends explorer pilots to a radar sector. The
 * constructor reads the per-explorer cargo capacities and the loss limit from MissionConfig, and
 * starts the selection at half the pilots on the base. The capacity, death-chance and
 * acceleration-price getters are recomputed on every read from the current pilot selection or
 * config. The pilot count on the base is re-read live each time.
 */
using AstroLords.Configs;
using AstroLords.Domain;
using AstroLords.Domain.Missions;
using AstroLords.Domain.OortCloud;
using AstroLords.Player;
using UnityEngine;

namespace AstroLords.UI.Missions
{
    public class SendExplorersPopUpData : ISendMessageReceiver
    {
        public readonly RadarSectorInfo sector;
        public readonly long _baseId;
        private readonly int _maxLostPilots;
        private readonly int _mineralsCapacityPerExplorer;
        private readonly int _microchipsCapacityPerExplorer;

        private int _sentPilots;
        private GameObject _sendMessageReceiver;

        public SendExplorersPopUpData(RadarSectorInfo sector, long baseId, GameObject sendMessageReceiver = null)
        {
            this.sector = sector;
            _baseId = baseId;
            // _baseId must be set before this line, because totalPilots looks up the base by it.
            // RoundToInt rounds halves to even, so 7 pilots give 3.5, which becomes 4, and 5
            // pilots give 2.
            _sentPilots = Mathf.RoundToInt(totalPilots * 0.5f);
            MissionConfig missionConfig = ConfigController.Instance.getConfig<MissionConfig>();
            _maxLostPilots = missionConfig.maxLostPilots;
            _mineralsCapacityPerExplorer = missionConfig.mineralsCapacityPerExplorer;
            _microchipsCapacityPerExplorer = missionConfig.microchipsCapacityPerExplorer;
            _sendMessageReceiver = sendMessageReceiver;
        }

        public int totalPilots
        {
            get
            {
                return PlayerModel.CurrPlayer.GetBaseModel(_baseId).EntitiesCountOnBase(EntityType.Pilot);
            }
        }

        public int sentPilots
        {
            get
            {
                return _sentPilots;
            }
            set
            {
                // Any value is forced into 0..totalPilots: -3 becomes 0, and 20 with 12 pilots on
                // the base becomes 12.
                _sentPilots = Mathf.Clamp(value, 0, totalPilots);
            }
        }

        public long MineralsCapacity
        {
            get
            {
                // The capacity is cast to long before multiplying so that large capacities times
                // pilot counts don't overflow int; 500 per explorer times 10 pilots gives 5000.
                return (long)_mineralsCapacityPerExplorer * sentPilots;
            }
        }

        public long MicrochipsCapacity
        {
            get
            {
                return (long)_microchipsCapacityPerExplorer * sentPilots;
            }
        }

        public int chanceOfDeath
        {
            get
            {
                // This is the loss limit as a percentage of the pilots sent, capped at 99. With a
                // limit of 3, sending 10 pilots gives 30, and sending 2 gives 150, capped to 99.
                // With zero pilots and a positive limit, the division yields infinity, which is
                // also capped to 99.
                return Mathf.FloorToInt(Mathf.Clamp(_maxLostPilots / (float)sentPilots * 100, 0f, 99f));
            }
        }

        public System.DateTime arrivalDateTime { get; set; }
        public System.DateTime acceleratedArrivalDateTime { get; set; }
        public int AcceleratePrice
        {
            get
            {
                return ConfigController.Instance.getConfig<MissionConfig>()
                    .missionTypeToAccelerationPriceInDeuterium[MissionType.EXPLORATION];
            }
        }

        public GameObject receiver { get { return _sendMessageReceiver; } }
    }
}
