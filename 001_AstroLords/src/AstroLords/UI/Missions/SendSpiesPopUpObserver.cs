/*
 * Drives the popup that sends spies on espionage missions or starts pirate raids. Button handlers
 * check science, spy count and radar reach, show one of two waiting overlays and call
 * createMission. createMission either starts a pirate raid or runs the static SendSpies flow, and
 * each request callback hides the overlays again. SendSpies may first ask the player to pay the
 * out-of-radar price and then re-enters itself with that confirmation set. DataHasChanged loads
 * missing base lists once per enable and computes arrival dates for valid data.
 */
using System;
using System.Collections.Generic;
using AstroLords.Base;
using AstroLords.BaseObserver;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.Utilities;
using AstroLords.Configs;
using AstroLords.Domain;
using AstroLords.Domain.Base;
using AstroLords.Domain.Diplomacy;
using AstroLords.Domain.Missions;
using AstroLords.Domain.OortCloud;
using AstroLords.OortCloud;
using AstroLords.Player;
using AstroLords.Services;
using AstroLords.UI.Diplomacy.Domain;
using AstroLords.UI.Premium;
using UnityEngine;

namespace AstroLords.UI.Missions {
    /// <summary>
    /// Holds an accelerated and a regular long value, both set together by the constructor.
    /// </summary>
    public struct GetTravellingData
    {
        public long accelerated;
        public long regular;

        public GetTravellingData(long accelerated , long regular)
        {
            this.accelerated = accelerated;
            this.regular = regular;
        }
    }

    public class SendSpiesPopUpObserver: BaseRecursiveDataTypeObserverBehaviour<SendSpiesPopUpData>
	{
		[SerializeField] private GameObject _footer;
		[SerializeField] private GameObject _content;
	    /// <summary>
	    /// Set to true in OnEnable and cleared the first time DataHasChanged fills the source base
	    /// list, so that list is fetched at most once per enable.
	    /// </summary>
	    private bool _isNeedSourceBases;
	    /// <summary>
	    /// Same rule as the source flag, applied to the destination bases of espionage missions.
	    /// </summary>
	    private bool _isNeedDestinationBases;
		[SerializeField] private WaitingArrowWithBlackout _sendSpiesWaiting;
		[SerializeField] private WaitingArrowWithBlackout _teleportSpiesWaiting;
	    [SerializeField] private UIInput _spiesInput;
	    
		/// <summary>
		/// Both waiting overlays start hidden on every enable, and both lazy base loads are
		/// re-armed.
		/// </summary>
		public override void OnEnable()
		{
			_teleportSpiesWaiting.Hide();
			_sendSpiesWaiting.Hide();
			base.OnEnable();
			_isNeedSourceBases = true;
			_isNeedDestinationBases = true;
		}

		public override void OnDisable()
		{
			base.OnDisable();
		}

        private void createMission(SendSpiesPopUpData data, bool isAccelerated)
        {
            createMission(data, isAccelerated, false);
        }

		/// <summary>
		/// Pirate raids call closePopup twice and then request the raid, hiding the overlays when
		/// it answers. Every other type goes through SendSpies, which closes the popup only on
		/// success but hides the overlays in both outcomes.
		/// </summary>
		private void createMission(SendSpiesPopUpData data, bool isAccelerated, bool outOfRadarRangeConfirmed)
		{
			if (data.type == MissionType.PIRATE_RAID)
			{
			    PopUpController.Instance.closePopup();
				PopUpController.Instance.closePopup();
				PlayerModel.CurrPlayer.Missions.createPirateRaid(data.current.id, data.sentSpies, isAccelerated, delegate(MissionInfo mission)
					{
						_sendSpiesWaiting.Hide();
						_teleportSpiesWaiting.Hide();
					});
			}
			else
			{
				SendSpies(data, isAccelerated, outOfRadarRangeConfirmed, success =>
				{
					if (success)
					{
						PopUpController.Instance.closePopup();
					}

					_sendSpiesWaiting.Hide();
					_teleportSpiesWaiting.Hide();
				});
			}
		}

		/// <summary>
		/// Sends spies from outside the popup. It wraps the diplomacy base in ESPIONAGE popup data
		/// built from the player's extended bases and sets the source base and spy count. It then
		/// starts the flow unconfirmed, so the out-of-radar confirmation can still appear.
		/// </summary>
		public static void SendSpies(long sourceBase, int spies, DiplomacyBaseInfo destination, bool accelerated, Action<bool> onResponse)
		{
			var data = new SendSpiesPopUpData(MissionType.ESPIONAGE, BaseService<BasesService>.instance.ExtendedBases, destination.relationship.userName, new List<AstroLords.Domain.Base.BaseInfo> { destination }, null, DiplomacyService.GetPlayerTypeFromName(destination.relationship.userName), destination);
			data.current = BaseService<BasesService>.instance.GetExtendedBaseInfo(sourceBase);
			data.sentSpies = spies;
			SendSpies(data, accelerated, false, onResponse);
		}

		/// <summary>
		/// Reports false through onResponse when the confirmation is declined, when zero spies are
		/// sent or when the pre-spoil result is zero. Otherwise it reports whether the mission
		/// request returned a non-null mission.
		/// </summary>
		private static void SendSpies(SendSpiesPopUpData data, bool isAccelerated, bool outOfRadarRangeConfirmed, Action<bool> onResponse)
		{
			bool isTargetInStarbaseRadar;
			IReadonlyBaseModel currBase = PlayerModel.CurrPlayer.GetBaseModel(data.current.id);
			var asteroidtype = OortAsteroidModel.GetAsteroidType(PlayerModel.GetPlayerAddIfNotExists(data.destination.originalUserName));
			var targetAstroid = new OortAsteroidModel(asteroidtype, data.destination.originalUserName, data.destination.destinationBase.id, string.Empty);
			// The target counts as in radar when the current base's starbase radar has a hex
			// holding an asteroid model built from the destination user and base id.
			isTargetInStarbaseRadar = currBase.Starbase.RadarContents.GetHexContainingItem(targetAstroid) != null;

			bool isInAggression = BaseService<DiplomacyService>.instance.IsInAgression(data.destination.username);
			// Targets under aggression or inside radar use the regular espionage request. All
			// others need the player to accept the out-of-radar price.
			bool needsDeuteriumForTripInSystem = isInAggression || isTargetInStarbaseRadar;

			// An unconfirmed out-of-radar send stops here and shows the spending popup. Accepting
			// re-enters this method with the confirmation set, so the popup appears once per
			// attempt.
			if (!needsDeuteriumForTripInSystem && !outOfRadarRangeConfirmed)
			{
				SpendingConfirmationPopup.Show(confirmed =>
				{
					if (!confirmed)
					{
						onResponse?.Invoke(false);
						return;
					}

					SendSpies(data, isAccelerated, true, onResponse);

				}, AstroLordsLocalization.getValue("SEND_SPIES_OUT_OF_RADAR"), MissionConfig.Instance.espionageMissionSendOutRadarRangePrice);
				return;
			}

			// The last espionage time is recorded before the spy count checks below, so it is
			// updated even when those checks stop the send.
			BaseService<DiplomacyService>.instance.updateLastEspionageTime(data.destination);
			if (data.sentSpies == 0)
			{
				PopUpController.Instance.showAlertWithMessageKey("CANT_SEND_0_SPIES");
				onResponse?.Invoke(false);
				return;
			}

			//!!!! prespoil mechanics block !!!!
			int preSpoiledSpies = SpoilingController.PreSpoil(data.sentSpies, EntityType.Spy, data.current.id);
			// A pre-spoil result of zero aborts with an alert, and any other result lets the
			// request go ahead.
			if(preSpoiledSpies == 0)
			{
				PopUpController.Instance.showAlertWithMessageKey("SPIES_PRESPOILED");
				onResponse?.Invoke(false);
				return;
			}

			if (needsDeuteriumForTripInSystem)
			{
				PlayerModel.CurrPlayer.Missions.createEspionage(data.current.id, data.sentSpies, isAccelerated, data.destination, mission =>
					{
						onResponse?.Invoke(mission != null);
					});
			}
			else
			{
				PlayerModel.CurrPlayer.Missions.createEspionageOutOfRadarRange(data.current.id, data.sentSpies, isAccelerated, data.destination, mission =>
					{
						onResponse?.Invoke(mission != null);
					});
			}
		}


		/// <summary>
		/// This is the regular, non-accelerated send. An alert blocks it when the asteroid movement
		/// science level is not studied or the spy count is zero. The send overlay is shown only
		/// when isAcceptToSendSpies passes, but createMission runs either way.
		/// </summary>
		public void onSendSpiesPopUpClick(SendSpiesPopUpData data)
		{
			if (!BaseService<ScienceService>.instance.Storage.IsScienceStudied(OortCloudConfig.Instance.scienceRequirementForAsteroidMovement.name, OortCloudConfig.Instance.scienceRequirementForAsteroidMovement.level))
			{
				PopUpController.Instance.showAlertWithMessageKey("SCIENCE_REQUIRED_astromovement_1");
				return;
			}
			if (data.sentSpies == 0)
			{
				PopUpController.Instance.showAlertWithMessageKey("CANT_SEND_PIRATE_RAID_WITH_0_SPIES");
				return;
			}
			if (isAcceptToSendSpies(data.destination, data.type))
			{
				_sendSpiesWaiting.ShowWaiting();
			}
			createMission(data, false);
		}

		/// <summary>
		/// Accepts pirate raids every time. Espionage is accepted when there is no relation with
		/// the target, when the relation is aggression, or when any of the player's extended bases
		/// has the destination base in radar range. Example: a non-aggressive relation with no base
		/// in range returns false.
		/// </summary>
		public static bool isAcceptToSendSpies(MissionDestinationBaseInfo destination, MissionType missionType)
		{
			//if attak or base is mine, accept sending spies
			if (missionType == MissionType.PIRATE_RAID)
			{
				return true;
			}
			var relation = BaseService<DiplomacyService>.instance.getRelation(destination.username);
			if (relation == null || relation is AgressionInfo)
			{
				return true;
			}
			foreach (var base1 in BaseService<BasesService>.instance.ExtendedBases)
			{
				if (BaseService<OortService>.instance.isAcceptBasesByRadarRange(base1, destination.destinationBase))
				{
					return true;
				}
			}
			return false;
		}

		public void onTeleportSpiesPopUpClick(SendSpiesPopUpData data)
		{
			if (SendMissionWithCaptainsPopup.ShowCantAccelerateMinDurationIfNeeded(data.arrivalDate, data.type))
			{
				return;
			}
			// The acceleration price comes from the mission config, and only its deuterium part is
			// charged here.
			var accelerateResources = ConfigController.Instance.getConfig<MissionConfig>().accelerateMissionPremiumService(data.type, data, gameObject);
			int accelerateDeuterium = accelerateResources.deuterium;

			// An accepted target confirms deuterium alone and passes false. Any other target adds
			// the out-of-radar price to the deuterium in one container and passes true, so
			// SendSpies does not ask for that price a second time.
			if (isAcceptToSendSpies(data.destination, data.type))
			{
				SpendingConfirmationPopup.Show(confirmed =>
				{
					onOneTimePremiumAcceptClick(data, confirmed, false);
				}, AstroLordsLocalization.getValue("ACCELERATE_MISSION"), accelerateDeuterium, CurrencyType.DEUTERIUM);
			}
			else 
			{

				EntityContainer resources = new EntityContainer(false);
				resources.Add(EntityType.Deuterium, accelerateDeuterium);
				var sendOutOfRadarRangeCost = ConfigController.Instance.getConfig<MissionConfig>().espionageMissionSendOutRadarRangePrice.Quantities;
				foreach (var resource in sendOutOfRadarRangeCost)
				{
					resources.Add(resource.Key, resource.Value);
				}

				SpendingConfirmationPopup.Show(confirmed =>
				{
					onOneTimePremiumAcceptClick(data, confirmed, true);
				}, AstroLordsLocalization.getValue("ACCELERATE_SPY_MISSION_OUT_OF_RADAR_QUESTION"), resources);
			}
		}

		/// <summary>
		/// A declined confirmation does nothing. An accepted one shows the teleport overlay and
		/// creates an accelerated mission with the given out-of-radar confirmation.
		/// </summary>
		public void onOneTimePremiumAcceptClick(SendSpiesPopUpData data, bool confirmed, bool outOfRadarRangeConfirmed)
		{
			if (!confirmed)
			{
				return;
			}

			_teleportSpiesWaiting.ShowWaiting();
			createMission(data, true, outOfRadarRangeConfirmed);
		}

		/// <summary>
		/// Closes the popup only when the cancelled premium popup carried send-spies data.
		/// </summary>
		public void onOneTimePremiumCancelClick(OneTimePremiumPopUpData data)
		{
			if (!(data.data is SendSpiesPopUpData))
			{
				return;
			}
			PopUpController.Instance.closePopup();
		}
		
		/// <summary>
		/// Steps the spy count by one and republishes the data, with no limits applied here.
		/// </summary>
		public void OnSliderIncrease()
		{
			if (GetData == null)
			{
				return;
			}
			GetData.sentSpies++;
			UpdateData();
		}

		public void OnSliderDecrease()
		{
			if (GetData == null)
			{
				return;
			}
			GetData.sentSpies--;
			UpdateData();
		}

		/// <summary>
		/// Publishes the typed count when it parses. The input text is then rewritten from the
		/// stored count either way, so text such as "abc" reverts to the last valid number.
		/// </summary>
		public void OnSendSpiesInput(string spiesCount)
		{
			int gettedSpies = 0;
			
			if(int.TryParse(spiesCount, out gettedSpies))
			{
				GetData.sentSpies = gettedSpies;
				UpdateData();
			}
			
			_spiesInput.text = GetData.sentSpies.ToString();
		}

		public void OnInputChanged()
		{
			int sentSpies;
			if (!int.TryParse(_spiesInput.text, out sentSpies))
			{
				return;
			}

			GetData.sentSpies = sentSpies;
			UpdateData();
		}
		
		protected override void DataHasChanged(string key, SendSpiesPopUpData data)
		{
			base.DataHasChanged(key, data);

			// Data is valid when it has a source base, and espionage data also needs a destination
			// base and the destination base list. The content and footer are shown only for valid
			// data.
			var isValidData = data != null && data.current != null;
			if (GetData.type == MissionType.ESPIONAGE)
			{
				isValidData = isValidData && data.destination.destinationBase != null && data.destinationBases != null;
			}
			
			GameObjectUtils.setActive(_content, isValidData);
			GameObjectUtils.setActive(_footer, isValidData);

			bool update = false;
			if (isValidData)
			{
				
				// Without a destination base, the price is computed for location (0, 0).
				IReadonlyOortLocationModel oortLocation = data.destination.destinationBase == null ? new OortLocationModel(0, 0) : data.destination.destinationBase.Location;
				long arrivalDateInSec, tripDurationInSec, arrivalDateInSecAccelerated, tripDurationAccelerateInSec;
				// Both calls compute the arrival date and trip duration for the same route, one
				// without and one with acceleration. Only the two arrival dates are stored.
				MissionPriceCalculator.GetMissionPrice(data.current.id, oortLocation, GetData.type, null, false, out arrivalDateInSec, out tripDurationInSec);
				MissionPriceCalculator.GetMissionPrice(data.current.id, oortLocation, GetData.type, null, true, out arrivalDateInSecAccelerated, out tripDurationAccelerateInSec);
				GetData.accelerated = arrivalDateInSecAccelerated;
				GetData.arrivalDate = arrivalDateInSec;
				SetValueToListener(data, gameObject);
			}
			else
			{
				// Each missing list is loaded at most once per enable, and UpdateData runs only
				// when a list was just filled.
				if (_isNeedSourceBases && GetData.bases == null)
				{
					update = true;
					_isNeedSourceBases = false;
					GetData.bases = new List<ExtendedBaseInfo>(BaseService<BasesService>.instance.Bases.Values);
				}

				if (_isNeedDestinationBases && GetData.destinationBases == null && GetData.type == MissionType.ESPIONAGE)
				{
					update = true;
					_isNeedDestinationBases = false;
					GetData.destinationBases = BaseService<DiplomacyService>.instance.getAvailableDestinationBases(GetData.destination.username, GetData.destination.playerType);
				}
				if (update)
				{
					UpdateData();
				}
			}
		}

		private string keyBySendSpiesData(SendSpiesPopUpData data)
		{
			// The key joins type, source base id, destination username and destination base id
			// with underscores, for example ESPIONAGE_12_name_34.
			return (data.type.ToString() + "_" + data.current.id + "_" + data.destination.username + "_" + data.destination.destinationBase.id);
		}
	}
}
