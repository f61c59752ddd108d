/*
 * Holds the state of the send-spies pop-up: the player's bases and the chosen one, the
 * destination, the spy count, and times and prices taken from MissionConfig. The constructor's
 * order matters. The bases setter picks the current base first. The destination object must exist
 * before the destinationBases setter runs, because that setter fills in a default target.
 * sentSpies is always kept within the current base's spies.
 */
using System;
using System.Collections.Generic;
using AstroLords.Domain;
using AstroLords.Domain.Base;
using AstroLords.Domain.Missions;
using UnityEngine;
using AstroLords.Player;
using AstroLords.Configs;
using AstroLords.Services;
using AstroLords.Domain.Diplomacy;

namespace AstroLords.UI.Diplomacy.Domain
{
	public class SendSpiesPopUpData:ISendMessageReceiver
	{
		public readonly MissionType type;

        private List<ExtendedBaseInfo> _bases;
        /// <summary>
        /// When non-null, the list must have at least one entry. The base shown in BaseView2 is
        /// preferred, with the last match winning, and index 0 is the fallback. _current is
        /// assigned directly, so the current setter's spy default, alert and Oort selection are
        /// skipped.
        /// </summary>
        public List<ExtendedBaseInfo> bases 
        {
            get 
            {
                return this._bases;
            }

            set 
            {
                this._bases = value;
                if(value == null)
                {
                    return;
                }

                var playerBaseId = BaseView2.ShownBaseId;

                int indexForCurrent = 0;
                for (int i = 0; i < this._bases.Count; i++)
                {
                    var playerBase = _bases[i];
                    if (playerBase.id == playerBaseId)
                    {
                        indexForCurrent = i;
                    }
                }

                this._current = _bases[indexForCurrent];

            }

        }

        private ExtendedBaseInfo _current;

        public ExtendedBaseInfo current
        {
            get 
            {
                return this._current;
            }
            set 
            {
                this._current = value;
                // Defaults to half the base's spies. Mathf.RoundToInt sends .5 to the even number:
                // 7 gives 4 and 5 gives 2. This must follow the assignment of _current, because
                // the sentSpies setter clamps against it.
                this.sentSpies = Mathf.RoundToInt(this._current.spies * 0.5f);
                var currentBaseModel = PlayerModel.CurrPlayer.GetBaseModel(_current.id);
                // With an enabled starbase in the "oortCloud" scene, the base's Oort model is
                // selected in the asteroid panel. With a disabled starbase an alert is shown, but
                // the base stays selected.
                if (currentBaseModel.Starbase.Enabled)
                {
                    if (Scene.CurrentSceneName == "oortCloud")
                    {
                        AsteroidSelectionPanelView.SetSelectedEntity(currentBaseModel.OortModel);
                    }
                }
                else
                {
                    PopUpController.Instance.showAlertWithMessageKey("STARBASE_DISABLED");
                }


            }
        }

		public int AcceleratePrice
		{
			get
			{
				// This is a dictionary lookup by the mission type, so a type missing from the
				// config throws KeyNotFoundException.
				return ConfigController.Instance.getConfig<MissionConfig>().missionTypeToAccelerationPriceInDeuterium[type];
			}
		}

		public DateTime getArrivalDateTime
		{
			get
			{
				return AppUtils.dateByTimestampWithoutZone(arrivalDate);
			}
		}

		public DateTime getAcceleratedArrivalDateTime
		{
			get
			{
				return AppUtils.dateByTimestampWithoutZone(accelerated);
			}
		}

		public string missionId {
			get;
			set;
		}

		public long accelerated {
			get;
			set;
		}

		public long arrivalDate {
			get;
			set;
		}

        private List<BaseInfo> _destinationBases;
        public List<BaseInfo> destinationBases
        {
            get 
            {
                return this._destinationBases;
            }
            set 
            {
                this._destinationBases = value;
                // The first destination base is used only when no target was set already, so a
                // destinationBase passed to the constructor is kept. A non-null list must not be
                // empty.
                if (value == null || this.destination.destinationBase != null) {
                    return;
                }
                this.destination.destinationBase = _destinationBases[0];
            }
        }

		private int _sentSpies;
		public int sentSpies
		{
			get
			{
				return this._sentSpies;
			}

			set
			{
				// The value is held in [0, current.spies], so current must be set first. With 10
				// spies, 12 becomes 10 and -3 becomes 0.
				this._sentSpies = Mathf.Clamp(value, 0, this.current.spies);
			}
		}

		public string destinationKey 
        {
            get {
                return destination == null ? String.Empty : destination.commandData.ToString();
            }
        }

		public MissionDestinationBaseInfo destination;

        UnityEngine.GameObject _sendMessageReceiver;
        public UnityEngine.GameObject receiver
        {
            get 
            {
                return this._sendMessageReceiver;
            }
        }

        /// <summary>
        /// Order: bases (which picks current), then the new destination and its base and player
        /// type, then destinationBases. The last of these reads destination.destinationBase, so it
        /// must run after destination exists.
        /// </summary>
        public SendSpiesPopUpData(MissionType type, List<ExtendedBaseInfo> bases = null, string userName = null, List<BaseInfo> destinationBases = null, UnityEngine.GameObject sendMessageReceiver = null, PlayerType playerType = PlayerType.USER, BaseInfo destinationBase = null)
		{
			this.type 	= type;

            this.bases  = bases;

            this.destination = new MissionDestinationBaseInfo(userName);

            this.destination.destinationBase = destinationBase;
            this.destination.playerType = playerType;

            this.destinationBases = destinationBases;

            _sendMessageReceiver = sendMessageReceiver;
		}


		long travelingTime 
		{
			get 
			{
				// Minutes from config are turned into milliseconds: 30 gives 30 * 60 * 1000 =
				// 1,800,000.
				return ConfigController.Instance.getConfig<MissionConfig>().pirateRaidMissionArrivalTimeInMinutes * 60 * 1000;
			}
		}

		public DateTime TravelingTime
		{
			get 
			{
				return AppUtils.dateByTimestampWithoutZone(travelingTime);
			}
		}

		public DateTime AcceleratedTravelingTime
		{
			get 
			{
				// The PIRATE_RAID acceleration multiplier times travelingTime is clamped from
				// below by the ESPIONAGE minimum arrival time. Example: 0.5 * 1,800,000 = 900,000,
				// raised to 1,200,000 if that is the minimum.
				return AppUtils.dateByTimestampWithoutZone(
					(long)Mathf.Clamp(ConfigController.Instance.getConfig<MissionConfig>().missionTypeToArrivalTimeAccelerationMultiplier[MissionType.PIRATE_RAID] * travelingTime, ConfigController.Instance.getConfig<MissionConfig>().GetMinArrivalTime(MissionType.ESPIONAGE), long.MaxValue)
					);
			}
		}

	}
}
