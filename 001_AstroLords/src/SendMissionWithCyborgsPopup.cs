/*
 * One popup for sending cyborgs: pilots for exploration and spies for pirate raids, espionage and
 * both kinds of counter-espionage. The static Show* entry points either open the shared
 * "Missions/SendCyborgsPopup" prefab and call Init, or, for exploration and self counter-espionage
 * on non-mobile UI, open other screens instead. Init stores the mission parameters, InitView
 * builds the layout for the mission type once, and UpdateView refreshes the amount, flight
 * durations, cooldown and ally spy data. Every amount change from the slider, the plus/minus
 * buttons or the text input passes through ChangeAmount, which clamps the value and calls
 * UpdateView. Sending checks the cooldown, asks for deuterium confirmation when accelerated, then
 * sends a request for the mission type and closes the popup on success.
 */
using System.Collections.Generic;
using AstroLords.Base;
using AstroLords.Domain.Missions;
using AstroLords.Domain.OortCloud;
using AstroLords.Domain.Diplomacy;
using AstroLords.Domain.Espionage;
using AstroLords.Domain;
using AstroLords.Player;
using AstroLords.Services;
using AstroLords.UI;
using AstroLords.UI.Missions;
using UnityEngine;
using Assets.Scripts.AstroLords.Config;
using System;

public class SendMissionWithCyborgsPopup : MonoBehaviour
{
	[SerializeField] private UILabel _title;
	[SerializeField] private GameObject _nextAttemptParent;
	[SerializeField] private UILabel _nextAttemptRemainingTime;

	[SerializeField] private AvatarView _sender;
	[SerializeField] private AvatarView _victim;
	[SerializeField] private PopupListWithIcons _sourceAsterSelection;
	[SerializeField] private PopupListWithIcons _destAsterSelection;
	[SerializeField] private GameObject _destObjParent;
	[SerializeField] private GameObject _destPirateRaidParent;
	[SerializeField] private List<UISprite> _cyborgIcons;
	[SerializeField] private UILabel _amountOnSourceBase;
	[SerializeField] private UILabel _amountToSendLabel;
	[SerializeField] private UILabel _amountOnDestBase;
	[SerializeField] private GameObject _amountOnDestParent;
	[SerializeField] private WaitingArrowWithBlackout _spiesOnAllyWaiting;
	
	[SerializeField] private GameObject _allyCounterespionageParent;
	[SerializeField] private UILabel _allyCounterespionageEnemyName;
	[SerializeField] private UILabel _allyCounterespionageAccessLevel;
	[SerializeField] private UILabel _allyCounterespionageTriesCount;
	[SerializeField] private UILabel _allyCounterespionageOwnLostSpies;
	[SerializeField] private UILabel _allyCounterespionageEnemySpiesKilled;
	
	[SerializeField] private UILabel _flightDuration;
	[SerializeField] private UILabel _acceleratedFlightDuration;

	[SerializeField] private GameObject _flightDurationsParent;
	[SerializeField] private GameObject _flightDurationsParent2;

	[SerializeField] private GameObject _sendMissionParent;
	[SerializeField] private GameObject _counterEspionageParent;
	
	[SerializeField] private WaitingArrowWithBlackout _sendWaiting;
	[SerializeField] private List<GameObject> _accelParents;
	[SerializeField] private WaitingArrowWithBlackout _sendAcceleratedWaiting;
	[SerializeField] private UILabel _accelPrice;

	[SerializeField] private UISlider _slider;
	[SerializeField] private PlusMinusBehaviourWithAcceleration _plusMinus;
    
	private MissionType _type;
	private long _sourceBaseId;
	private DiplomacyBaseInfo _destination;
	/// <summary>
	/// Destination the popup was opened with, kept so OnDestChanged can return to it when the extra
	/// dropdown entry appended in InitView is picked.
	/// </summary>
	private DiplomacyBaseInfo _openedDestination;
	/// <summary>
	/// Only the exploration request reads this; the other Show paths pass -1.
	/// </summary>
	private long _hexId;
	private int _amountToSend;
	/// <summary>
	/// Server-tick time before which CheckDelayAndSend refuses to send and the countdown is shown;
	/// set to 0 for types without a cooldown.
	/// </summary>
	private long _nextAttemptTime;
	/// <summary>
	/// Server reply for ally counter-espionage; cleared on Init and on destination change so that
	/// UpdateView requests it again.
	/// </summary>
	private EspionageActivityInfo _allyCounterEspionageInfo;
	/// <summary>
	/// UpdateView runs on every amount change, so this flag stops a second spy request while one is
	/// still pending.
	/// </summary>
	private bool _spiesOnAllyRequestSent;
    
	public static void ShowSendExplorers(long baseId, long hexId)
	{
		// Mobile UI uses this popup; otherwise the separate explorers popup opens for the sector
		// built from the hex id.
		if (AppGlobalVariables.MobileUI) {
			Show(MissionType.EXPLORATION, baseId, null, hexId);
		} else {
			RadarSectorInfo currentSector = new RadarSectorInfo((int)hexId, -1);
			PopUpController.Instance.showPopUpWithData("Missions/Explorers/send_explorers_popup", new SendExplorersPopUpData(currentSector, baseId, null));
		}
	}

	public static void ShowSendEspionage(long sourceBaseId, DiplomacyBaseInfo destination)
	{
		Show(MissionType.ESPIONAGE, sourceBaseId, destination, -1);
	}

	public static void ShowSendPirateRaid(long sourceBaseId)
	{
		Show(MissionType.PIRATE_RAID, sourceBaseId, null, -1);
	}
    
	public static void ShowSendCounterEspionageToAlly(long sourceBaseId, DiplomacyBaseInfo destination)
	{
		Show(MissionType.COUNTER_ESPIONAGE_ON_ALLY, sourceBaseId, destination, -1);
	}

	public static void ShowCounterEspionage(long sourceBaseId, string spiesOwnerName)
	{
		// An empty owner name falls back to the first user with activity; only the non-mobile path
		// uses the name.
		if (string.IsNullOrEmpty(spiesOwnerName)) {
			spiesOwnerName = DiplomacyService.instance.getFirstUserNameWithActivity;
		}

		if (AppGlobalVariables.MobileUI) {
			Show(MissionType.COUNTER_ESPIONAGE_SELF, sourceBaseId, null, -1);
		} else {
			DiplomacyController.showCounterEspionageByUserName(spiesOwnerName);
		}
	}

	private static void Show(MissionType type, long sourceBaseId, DiplomacyBaseInfo destination, long hexId)
	{
		// Init runs right after the prefab is shown, so the view is built from the parameters
		// passed here.
		var popup = PopUpController.Instance.showPopUp("Missions/SendCyborgsPopup").GetComponent<SendMissionWithCyborgsPopup>();
		popup.Init(type, sourceBaseId, destination, hexId);
	}

	private void Init(MissionType type, long sourceBaseId, DiplomacyBaseInfo destination, long hexId)
	{
		if (_spiesOnAllyWaiting != null) {
			_spiesOnAllyWaiting.Hide();
		}

		_type = type;
		_sourceBaseId = sourceBaseId;
		_destination = destination;
		_openedDestination = destination;
		_hexId = hexId;
		// Clearing the ally info makes UpdateView request fresh spy data for
		// COUNTER_ESPIONAGE_ON_ALLY.
		_allyCounterEspionageInfo = null;
		InitView();
		UpdateView();
	}

	/// <summary>
	/// Preselects half of the available cyborgs by integer division, so 7 available gives 3; the
	/// slider gets one step per cyborg. With 0 available the step count is 0 and UpdateView leaves
	/// the slider value alone.
	/// </summary>
	private void OnMaxAmountChanged() 
	{
		int maxAmount = GetMaxAmountToSend();
		_amountToSend = maxAmount / 2;
		_slider.numberOfSteps = maxAmount;
	}

	private void InitView()
	{
		OnMaxAmountChanged();

		// With no destination (exploration, pirate raid, self counter-espionage) the victim is the
		// first user with espionage activity.
		string username = _destination != null ? _destination.relationship.userName : DiplomacyService.instance.getFirstUserNameWithActivity;
		_sender.SetUser(PlayerModel.CurrPlayerName);

		if (_type == MissionType.EXPLORATION || _type == default(MissionType)) {
			_victim.gameObject.SetActive(false);
		} else {
			_victim.gameObject.SetActive(true);
			_victim.SetUser(username);
		}

		foreach (UISprite icon in _cyborgIcons) {
			icon.spriteName = _type == MissionType.EXPLORATION ? AtlasManager.GetEntityPicName(EntityType.Pilot) : AtlasManager.GetEntityPicName(EntityType.Spy);
		}
        
		var iconNames = new List<string>();
		var titles = new List<string>();
		int selectedInd = -1;

		// selectedInd takes the base's Index field rather than its position in this loop, and
		// stays -1 if no base matches the source id.
		foreach (var it in PlayerModel.CurrPlayer.Bases) {
			iconNames.Add(AtlasManager.GetBaseIconPicName(it.Type));
			titles.Add(it.Name);
			if (it.Id == _sourceBaseId) {
				selectedInd = it.Index;
			}
		}
		_sourceAsterSelection.SetItems(iconNames, null, titles, null, selectedInd);
		// The source is fixed for exploration and self counter-espionage, and there is nothing to
		// choose with fewer than two bases.
		_sourceAsterSelection.Locked = _type == MissionType.EXPLORATION || _type == MissionType.COUNTER_ESPIONAGE_SELF || PlayerModel.CurrPlayer.BasesCount < 2;

		switch (_type) {
		case MissionType.PIRATE_RAID:
			_destObjParent.SetActive(false);
            _destPirateRaidParent.SetActive(true);
			break;

		case MissionType.EXPLORATION:
			_destObjParent.SetActive(true);
			_destPirateRaidParent.SetActive(false);
			iconNames.Clear();
			titles.Clear();
			// Exploration shows a single undefined Oort object as a locked destination.
			iconNames.Add(AsteroidIconView.GetOortObjectIco(OortEntityType.UNDEFINED_OBJECT));
			titles.Add(AsteroidIconView.GetOortObjectTitle(OortEntityType.UNDEFINED_OBJECT));
			_destAsterSelection.SetItems(iconNames, null, titles, null, selectedInd);
			_destAsterSelection.Locked = true;
			break;

		case MissionType.COUNTER_ESPIONAGE_SELF:
			_destObjParent.SetActive(true);
			_destPirateRaidParent.SetActive(false);
			iconNames.Clear();
			titles.Clear();

			// Self counter-espionage acts on the source base itself, so that base is also shown as
			// the destination.
			var sourceBase = PlayerModel.CurrPlayer.GetBaseModel(_sourceBaseId);
			iconNames.Add(AtlasManager.GetBaseIconPicName(sourceBase.Type));
			titles.Add(sourceBase.Name);
			_destAsterSelection.SetItems(iconNames, null, titles, null, selectedInd);
			_destAsterSelection.Locked = true;
			break;

		// ESPIONAGE and COUNTER_ESPIONAGE_ON_ALLY land here; this branch reads
		// _destination.relationship, so it needs a non-null destination.
		default:
			_destObjParent.SetActive(true);
			_destPirateRaidParent.SetActive(false);
			iconNames.Clear();
			titles.Clear();

			int ind = 0;
			bool hasDestinationInRelationship = false;
			foreach (DiplomacyBaseInfo it in _destination.relationship.diplomacyBases) {
				if (it.id == _destination.id) {
					hasDestinationInRelationship = true;
				}
				iconNames.Add(AtlasManager.GetBaseIconPicName(it.Type));
				titles.Add(it.BaseName);
				if (it.id == _destination.id) {
					selectedInd = ind;
				}
				ind++;
			}
			// If the destination is not among the relationship's bases, it is appended and
			// selected; e.g. two listed bases give entries 0 and 1, and the destination becomes
			// entry 2. OnDestChanged maps indexes past basesCount back to _openedDestination.
			if (!hasDestinationInRelationship) {
				iconNames.Add(AtlasManager.GetBaseIconPicName(_destination.Type));
				titles.Add(_destination.BaseName);
				selectedInd = ind;
			}
			_destAsterSelection.SetItems(iconNames, null, titles, null, selectedInd);
			_destAsterSelection.Locked = _destination.relationship.basesCount < 2;
			break;
		}

		// A price of -1 hides every accelerated-send control.
		int accPrice = MissionConfig.GetAcceleratePrice(_type);
		foreach (var acParent in _accelParents) {
			acParent.SetActive(accPrice != -1);
		}
		if (accPrice != -1) {
			_accelPrice.text = accPrice.ToString();
		}

		// Self counter-espionage swaps the send panel for the counter-espionage panel.
		var isCounterEspionageOnSelf = _type == MissionType.COUNTER_ESPIONAGE_SELF;
		_counterEspionageParent.SetActive(isCounterEspionageOnSelf);
		_sendMissionParent.SetActive(!isCounterEspionageOnSelf);
	}
    
	/// <summary>
	/// Recomputes everything that depends on the current source, destination and amount; Init and
	/// every change handler call it.
	/// </summary>
	private void UpdateView()
	{
		if (_type == MissionType.COUNTER_ESPIONAGE_SELF) {
			_title.text = AstroLordsLocalization.getValue("COUNTERESPIONAGE_BUTTON_TITLE");
		} else {
			_title.text = AstroLordsLocalization.getFormat("MISSION_TYPE_TITLE_{0}", _type);
		}
		string username = _destination != null ? _destination.relationship.userName : DiplomacyService.instance.getFirstUserNameWithActivity;
		// The storage entry for the source base is only read for self counter-espionage.
		var baseStorages = DiplomacyService.instance.getAllStoragesWithActivity;
		if (_type == MissionType.COUNTER_ESPIONAGE_SELF) {
			// Cooldown ends one configured interval after the last banish attempt; this needs the
			// source base to be a key in the storages.
			_nextAttemptTime = baseStorages[_sourceBaseId].banishAttemptDate + DiplomacyConfig.Instance.espionageBanishCooldownInterval;
		} else if (_type == MissionType.COUNTER_ESPIONAGE_ON_ALLY) {
			// For ally counter-espionage, the cooldown is the latest time among existing missions
			// against this player and base.
			_nextAttemptTime = GetPrevCounterEspionageTimeOnPlayer(username, _destination.id);
		} else {
			_nextAttemptTime = 0;
		}
		UpdateNextAttemptDateView();

		_flightDurationsParent.SetActive(_type != MissionType.COUNTER_ESPIONAGE_SELF);
		_flightDurationsParent2.SetActive(_type != MissionType.COUNTER_ESPIONAGE_SELF);
		if (_type != MissionType.COUNTER_ESPIONAGE_SELF) {

			// Types without a destination are priced against the location (0, 0).
			IReadonlyOortLocationModel destination = _destination != null ? _destination.Location : new OortLocationModel(0f, 0f);
			long missionDuration;
			long acceleratedMissionDuration;
			long missionCurrencyStoragePrice;
			// The two calls differ only in the accelerated flag, which gives the normal and the
			// accelerated duration.
			MissionPriceCalculator.GetMissionPrice(_sourceBaseId, destination, _type, null, false, out missionDuration, out missionCurrencyStoragePrice);
			MissionPriceCalculator.GetMissionPrice(_sourceBaseId, destination, _type, null, true, out acceleratedMissionDuration, out missionCurrencyStoragePrice);
			_flightDuration.text = missionDuration.ToDayHourMinutesSecondsString(3);
			_acceleratedFlightDuration.text = acceleratedMissionDuration.ToDayHourMinutesSecondsString(3);
		}

		// The guard skips the division when the source has no cyborgs; 1f forces float division,
		// so 3 of 7 gives about 0.43.
		if (_slider.numberOfSteps > 0) {
			_slider.sliderValue = 1f * _amountToSend / _slider.numberOfSteps;
		}

		_amountToSendLabel.text = _amountToSend.ToString();
		// Shows what stays on the source after sending: 7 available and 3 chosen shows 4.
		_amountOnSourceBase.text = (GetMaxAmountToSend() - _amountToSend).ToString();

		_allyCounterespionageParent.SetActive(_type == MissionType.COUNTER_ESPIONAGE_ON_ALLY);
		if (_type == MissionType.COUNTER_ESPIONAGE_SELF) {
			if (_amountOnDestParent != null) {
				_amountOnDestParent.SetActive(true);
				_amountOnDestBase.text = baseStorages[_sourceBaseId].totalEnemySpies.ToString();
			}
		} else if (_type == MissionType.COUNTER_ESPIONAGE_ON_ALLY) {
			if (_amountOnDestParent != null) {
				_amountOnDestParent.SetActive(true);
			}
			// A cached reply is shown from _destination.EnemySpies; without one, a request starts.
			if (!_spiesOnAllyRequestSent) {
				if (_allyCounterEspionageInfo != null) {
					if (_amountOnDestBase != null) {
						_amountOnDestBase.text = _destination.EnemySpies.ToString();
					}
					ShowAllyCounterEspionage();
				} else {
					_spiesOnAllyWaiting.ShowWaiting();
					// The base id is captured so the callback can tell whether the user changed
					// the destination before the reply arrived.
					long baseId = _destination.id;
					_spiesOnAllyRequestSent = true;
					DiplomacyService.instance.SendGetSpiesOnAllyBase(username, baseId, (espionageInfo) =>
                        {
                            _spiesOnAllyWaiting.Hide();
                            _allyCounterEspionageInfo = espionageInfo;
                            _spiesOnAllyRequestSent = false;
                            // A null reply closes the popup with the no-spies alert.
                            if (_allyCounterEspionageInfo == null) {
                                CloseIfNoEnemySpiesFound(-1);
                                return;
                            }
                            // A reply for a base that is no longer selected is not displayed.
                            if (baseId != _destination.id) {
                                return;
                            }
                            ShowAllyCounterEspionage();
                        });
				}
			}
		} else {
			if (_amountOnDestParent != null) {
				_amountOnDestParent.SetActive(false);
			}
		}
	}
    
	/// <summary>
	/// Copies the spy count and owner onto _destination, so the cached path in UpdateView and the
	/// ally mission request in Send can read them.
	/// </summary>
	private void ShowAllyCounterEspionage()
	{
		int spies = -1;
		if (_allyCounterEspionageInfo != null) {
			spies = _allyCounterEspionageInfo.spies;
			_destination.EnemySpies = spies;
			_destination.EnemySpiesOwner = _allyCounterEspionageInfo.username;
			if (_amountOnDestBase != null) {
				_amountOnDestBase.text = spies.ToString();
			}

			_allyCounterespionageEnemyName.text = _allyCounterEspionageInfo.username;
			_allyCounterespionageAccessLevel.text = _allyCounterEspionageInfo.accessLevelId.ToString();
			_allyCounterespionageTriesCount.text = _allyCounterEspionageInfo.banishAttempts.ToString();
			_allyCounterespionageOwnLostSpies.text = _allyCounterEspionageInfo.lostedSpies.ToString();
			_allyCounterespionageEnemySpiesKilled.text = _allyCounterEspionageInfo.defeatedSpies.ToString();
		}
	}

	private void CloseIfNoEnemySpiesFound(int enemySpies)
	{
		// Any count of zero or less closes the popup and shows the alert; UpdateView passes -1 for
		// a null reply.
		if (enemySpies <= 0) {
			PopUpController.Instance.closePopup();
			PopUpController.Instance.showAlertWithMessageKey("NO_SPIES_ON_ALLY_ASTEROID");
		}
	}

	private void Update()
	{
		// Runs every frame so the cooldown countdown keeps ticking.
		UpdateNextAttemptDateView();
	}

	private void UpdateNextAttemptDateView()
	{
		long remains = _nextAttemptTime - AppGlobalVariables.ServerTick;
		// The countdown hides itself once the remaining time reaches zero.
		_nextAttemptParent.SetActive(remains > 0);
		if (remains > 0) {
			_nextAttemptRemainingTime.text = remains.ToDayHourMinutesSecondsString(3);
		}
	}

	private void Awake()
	{
		// The plus/minus buttons pass their step delta to the increase and decrease handlers.
		_plusMinus.Subscribe(OnSliderIncreased, OnSliderDecreased, null);
	}
    
	public void OnClosePressed()
	{
		PopUpController.Instance.closePopup();
	}

	// Send

	public void OnSendPressed()
	{
		CheckDelayAndSend(false);
	}

	public void OnSendAcceleratedPressed()
	{
		CheckDelayAndSend(true);
	}

	private void CheckDelayAndSend(bool accelerated)
	{
		// The cooldown check applies to both the normal and the accelerated button.
		if (_nextAttemptTime > AppGlobalVariables.ServerTick) {
			PopUpController.Instance.showAlertWithMessageKey("COUNTERESPIONAGE_DELAY_DESCRIPTION");
			return;
		}
		if (!accelerated) {
			Send(false);
		} else {
			string msgKey = "ACCELERATE_MISSION";
			// Accelerated sending waits for the user to confirm spending the configured deuterium
			// price, the same price InitView shows.
			SpendingConfirmationPopup.Show(OnSendAccelConfirmed, AstroLordsLocalization.getValue(msgKey), MissionConfig.GetAcceleratePrice(_type), CurrencyType.DEUTERIUM);
		}
	}
    
	private void OnSendAccelConfirmed(bool confirmed)
	{
		if (!confirmed) {
			return;
		}
		Send(true);
	}

	private void Send(bool accelerated)
	{
		// Amounts are already clamped to zero or more, so this only rejects sending zero.
		if (_amountToSend <= 0) {
			PopUpController.Instance.showAlertWithMessageKey("CANT_SEND_0_CYBORGS");
			return;
		}

		// Shows the waiting indicator of the pressed button; OnSendResponse hides it again.
		GetWaiting(accelerated).ShowWaiting();
		switch (_type) {
		case MissionType.COUNTER_ESPIONAGE_SELF:
			// The spies owner is looked up again at send time from the first user with activity.
			string spiesOwner = DiplomacyService.instance.getFirstUserNameWithActivity;
			DiplomacyService.instance.CreateCounterEspionage(_sourceBaseId, _amountToSend, spiesOwner, success => 
                { OnSendResponse(accelerated, success);
                });
			break;
		case MissionType.EXPLORATION:
			PlayerModel.CurrPlayer.Missions.createExploration(_sourceBaseId, _amountToSend, accelerated, _hexId, mission => 
                {
                    OnSendResponse(accelerated, mission != null); 
                });
			break;
		case MissionType.PIRATE_RAID:
			PlayerModel.CurrPlayer.Missions.createPirateRaid(_sourceBaseId, _amountToSend, accelerated, mission => 
                {
                    OnSendResponse(accelerated, mission != null); 
                });
			break;
		case MissionType.ESPIONAGE:
			SendSpiesPopUpObserver.SendSpies(_sourceBaseId, _amountToSend, _destination, accelerated, success => 
                { OnSendResponse(accelerated, success);
                });
			break;
		case MissionType.COUNTER_ESPIONAGE_ON_ALLY:
			// EnemySpiesOwner was filled in by ShowAllyCounterEspionage from the server reply.
			PlayerModel.CurrPlayer.Missions.createUnionCounterEspionage(
                _sourceBaseId, _amountToSend, accelerated, 
                _destination.EnemySpiesOwner, 
                _destination.relationship.userName, _destination.id, 
                mission => 
                    { OnSendResponse(accelerated, mission != null); 
                }); break;
		}
	}

	/// <summary>
	/// On failure the popup stays open so the user can try again.
	/// </summary>
	private void OnSendResponse(bool accelerated, bool success)
	{
		GetWaiting(accelerated).Hide();
		if (success) {
			PopUpController.Instance.closePopup();
		}
	}

	private WaitingArrowWithBlackout GetWaiting(bool accelerated)
	{
		return accelerated ? _sendAcceleratedWaiting : _sendWaiting;
	}

	// Input

	public void OnSliderChanged()
	{
		// Maps the slider fraction to a count, e.g. 0.43 of 7 steps rounds to 3; when the count is
		// unchanged, nothing is redrawn.
		int amountToSend = Mathf.RoundToInt(_slider.sliderValue * _slider.numberOfSteps);
		if (_amountToSend == amountToSend) {
			return;
		}
		ChangeAmount(amountToSend);
	}

	public void OnSliderIncreased(int delta)
	{
		ChangeAmount(_amountToSend + delta);
	}

	public void OnSliderDecreased(int delta)
	{
		ChangeAmount(_amountToSend - delta);
	}

    [SerializeField] private UIInput _cyborgsInput;
	public void OnInputChanged()
	{
		int amountToSend;
		// Text that is not a whole number is ignored.
		if (!int.TryParse(_cyborgsInput.text, out amountToSend)) {
			return;
		}
		ChangeAmount(amountToSend);
		// Writes the clamped value back, so typing 50 with 7 available shows 7.
		if (amountToSend != _amountToSend) {
			_cyborgsInput.text = _amountToSend.ToString();
		}
	}

	private void ChangeAmount(int newAmount)
	{
		// Keeps the amount between 0 and the cyborgs on the source base.
		newAmount = Mathf.Clamp(newAmount, 0, GetMaxAmountToSend());
		_amountToSend = newAmount;
		UpdateView();
	}

	public void OnSourceChanged()
	{
		// Maps the dropdown index to a base id; the new base resets the amount to half of its
		// cyborgs.
		_sourceBaseId = PlayerModel.CurrPlayer.GetBaseIdByIndex(_sourceAsterSelection.SelectedInd);
		OnMaxAmountChanged();
		UpdateView();
	}

	public void OnDestChanged()
	{
		// A new destination needs fresh ally spy data.
		_allyCounterEspionageInfo = null;
		// Assumes the dropdown order matches relationship.bases; past its end lies the appended
		// destination, the one the popup was opened with.
		_destination = _destAsterSelection.SelectedInd < _destination.relationship.basesCount
			? _destination.relationship.bases[_destAsterSelection.SelectedInd] as DiplomacyBaseInfo : _openedDestination;
		UpdateView();
	}

	private int GetMaxAmountToSend()
	{
		// Pilots for exploration and spies otherwise, matching the icons set in InitView.
		EntityType entityType = _type == MissionType.EXPLORATION ? EntityType.Pilot : EntityType.Spy;
		return PlayerModel.CurrPlayer.GetBaseModel(_sourceBaseId).EntitiesCountOnBase(entityType);
	}

	// Utils

	private long GetPrevCounterEspionageTimeOnPlayer(string victimName, long baseId)
	{
		long result = 0;

		foreach (MissionInfo di in PlayerModel.CurrPlayer.Missions.getMissions) {
			var info = di as CounterEspionageOnAllyMissionInfo;
			if (info == null) {
				continue;
			}
			if (di.FlightDestinationUsername != victimName) {
				continue;
			}
			if (di.destination.destinationBase.id != baseId) {
				continue;
			}
			long time;
			if (!di.IsFinished && di.isReturning) {
				time = di.previousUpdateDate;
			} else {
				time = di.nextUpdateDate;
			}
			if (result < time) {
				result = time;
			}
		}
		return result;
	}
}
