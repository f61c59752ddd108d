/*
 * Renders one mission entry of a missions list from a MissionInfo and routes its buttons to
 * popups, diplomacy, battle-replay and player-model calls. Show stores the mission, then fills the
 * header, the lords block, the detail sub-views, the buttons, the win/loss markers and the battle
 * start time. Every other method reads that stored mission, so Show must run before Update or any
 * button handler does useful work. Many serialized references are null-checked so that layouts can
 * omit them, while others are used unchecked and must be assigned. Button handlers show a waiting
 * overlay, start an asynchronous request and hide the overlay in its callback.
 */
using System.Collections.Generic;
using AstroLords.Domain.Diplomacy;
using AstroLords.Domain.Missions;
using AstroLords.Domain.OortCloud;
using AstroLords.OortCloud;
using AstroLords.Services;
using Battle;
using UnityEngine;

public class MissionView2 : MonoBehaviour
{
	[SerializeField]
	private UITable _mainTable;

	[SerializeField]
	private UILabel _index;

	[SerializeField]
	private UISprite _ico;

	[SerializeField]
	private UILabel _title;

	[SerializeField]
	private UILabel _status;

	[SerializeField]
	private UILabel _timeBeforeUpdate;

	[SerializeField]
	private UILabel _sourceBase;

	[SerializeField]
	private UILabel _sourceCoo;

	[SerializeField]
	private UILabel _destinationBase;

	[SerializeField]
	private UILabel _destinationCoo;

	[SerializeField]
	private UISprite _destinationIco;

	[SerializeField]
	private GameObject _flightForwardParent;

	[SerializeField]
	private GameObject _flightBackwardParent;

	[SerializeField]
	private GameObject _pirateRaidBack;

	[SerializeField]
	private GameObject _espionageBack;

	[SerializeField]
	private GameObject _robberyOwnBack;

	[SerializeField]
	private GameObject _robberyIncomingBack;

	[SerializeField]
	private GameObject _robberyAlliedBack;

	[SerializeField]
	private GameObject _assistBack;

	[SerializeField]
	private GameObject _supportBack;

	[SerializeField]
	private GameObject _counterEspionageBack;

	[SerializeField]
	private GameObject _captureEmptyBack;

	[SerializeField]
	private GameObject _explorationBack;

	[SerializeField]
	private GameObject _cyborgsTransportBack;

	[SerializeField]
	private GameObject _captainRelocationBack;

	[SerializeField]
	private GameObject _spiesEvacuationBack;

	[SerializeField]
	private GameObject _escapeBack;

	[SerializeField]
	private EspionageMissionDetails _espionageDetails;

	[SerializeField]
	private CaptainsMissionDetails _captains;

	[SerializeField]
	private CaptureEmptyDetails _captureEmptyDetails;

	[SerializeField]
	private GameObject _winParent;

	[SerializeField]
	private GameObject _loseParent;

	[SerializeField]
	private UISprite _explorationResultIco;

	[SerializeField]
	private RobbedResourcesMissionDetails _robbedDetails;

	[SerializeField]
	private TransportationMissionDetails _transportationDetails;

	[SerializeField]
	private ExplorationMissionDetails _explorationDetails;

	/// <summary>
	/// Set only by Show and null until then; Update skips the timer while it is null, but the
	/// button handlers read it without checking.
	/// </summary>
	private MissionInfo _missionInfo;

	[SerializeField]
	private GameObject _lordsParent;

	[SerializeField]
	private AvatarView _sourceLord;

	[SerializeField]
	private UILabel _sourceLordStatus;

	[SerializeField]
	private AvatarView _destinationLord;

	[SerializeField]
	private UILabel _destinationLordStatus;

	[SerializeField]
	private GameObject _deleteButton;

	[SerializeField]
	private WaitingArrowWithBlackout _deleteWaiting;

	[SerializeField]
	private GameObject _cancelButton;

	[SerializeField]
	private WaitingArrowWithBlackout _cancelWaiting;

	[SerializeField]
	private GameObject _counterAttackButton;

	[SerializeField]
	private GameObject _attackButton;

	[SerializeField]
	private GameObject _inspectButton;

	[SerializeField]
	private GameObject _createNewPirateRaidButton;

	[SerializeField]
	private GameObject _playReplayButton;

	[SerializeField]
	private UILabel _replayStartTime;

	[SerializeField]
	private WaitingArrowWithBlackout _playReplayWaiting;

	[SerializeField]
	private GameObject _saveReplayButton;

	[SerializeField]
	private GameObject _joinButton;

	[SerializeField]
	private ButtonsResizer _resizer;

	[SerializeField]
	private WaitingArrowWithBlackout _inspectWaiting;

	[SerializeField]
	private GameObject _battleStartTimeParent;

	[SerializeField]
	private UILabel _battleStartTime;

	/// <summary>
	/// A null missionInfo still replaces the stored mission: the widgets keep their old content but
	/// Update stops refreshing the timer. index is shown only if the optional _index label exists.
	/// The anchor fixing call runs last, after every child has been switched on or off.
	/// </summary>
	public void Show(MissionInfo missionInfo, int index)
	{
		_missionInfo = missionInfo;
		if (_missionInfo != null)
		{
			InitHeader(index);
			ShowLords(missionInfo);
			if (_explorationDetails != null)
			{
				_explorationDetails.Show(missionInfo);
			}
			if (_espionageDetails != null)
			{
				_espionageDetails.Show(missionInfo);
			}
			UpdateButtons();
			if (_captains != null)
			{
				_captains.Show(_missionInfo);
			}
			if (_captureEmptyDetails != null)
			{
				_captureEmptyDetails.Show(_missionInfo);
			}
			UpdateWinLoose();
			if (_robbedDetails != null)
			{
				_robbedDetails.Show(missionInfo);
			}
			if (_transportationDetails != null)
			{
				_transportationDetails.Show(missionInfo);
			}
			UpdateBattleEndsAtView();
			AppUtils.StartFixingNGUIAnchors(base.transform);
		}
	}

	/// <summary>
	/// The result is read from the attacker's side, so for an incoming attack the outcome is
	/// inverted. Example: an incoming attack with attacker.isWin true shows the loss marker, while
	/// an own robbery with the same result shows the win marker.
	/// </summary>
	private void UpdateWinLoose()
	{
		// showWin drives the win marker and showLoss the loss marker; with no result both stay off.
		bool showWin = false;
		bool showLoss = false;
		MissionWithResult missionWithResult = _missionInfo as MissionWithResult;
		if (missionWithResult != null && missionWithResult.result != null)
		{
			if (missionWithResult.accessory != MissionAccessory.INCOMING_ATTACK)
			{
				if (missionWithResult.result.attacker.isWin)
				{
					showWin = true;
				}
				else
				{
					showLoss = true;
				}
			}
			else if (missionWithResult.result.attacker.isWin)
			{
				showLoss = true;
			}
			else
			{
				showWin = true;
			}
		}
		if (_winParent != null)
		{
			_winParent.SetActive(showWin);
		}
		if (_loseParent != null)
		{
			_loseParent.SetActive(showLoss);
		}
		// The exploration result icon is optional; without it the method ends here.
		if (!(_explorationResultIco != null))
		{
			return;
		}
		ExplorationMissionInfo explorationMissionInfo = _missionInfo as ExplorationMissionInfo;
		// The icon shows only for an exploration mission whose result exists and whose type is not
		// NOTHING.
		bool active = explorationMissionInfo != null && explorationMissionInfo.result != null && explorationMissionInfo.result.type != OortEntityType.NOTHING;
		_explorationResultIco.gameObject.SetActive(active);
		if (active)
		{
			_explorationResultIco.spriteName = OortEntityModel.GetIcoByType(explorationMissionInfo.result.type);
		}
	}

	/// <summary>
	/// _ico, _title, _status, both base labels, both coordinate labels, both flight parents and all
	/// background objects are used without null checks, so every layout must assign them.
	/// </summary>
	private void InitHeader(int index)
	{
		if (_index != null)
		{
			_index.text = index.ToString();
		}
		_ico.spriteName = AtlasManager.GetMissionTypePicName(_missionInfo.type);
		_title.text = _missionInfo.LocalizedTitle;
		_status.text = _missionInfo.LocalizedStatus;
		_sourceBase.text = _missionInfo.LocalizedSourceName;
		_sourceCoo.text = _missionInfo.source.ShownLocationInfo.getFormatedLocation;
		_destinationBase.text = _missionInfo.LocalizedDestinationName;
		_destinationCoo.text = _missionInfo.LocalizedDestinationCoo;
		if (_destinationIco != null)
		{
			string destinationIco = _missionInfo.DestinationIco;
			// A null or empty icon name hides the destination icon instead of showing an empty
			// sprite.
			if (string.IsNullOrEmpty(destinationIco))
			{
				_destinationIco.gameObject.SetActive(false);
			}
			else
			{
				_destinationIco.gameObject.SetActive(true);
				_destinationIco.spriteName = destinationIco;
			}
		}
		// The two flight markers are set independently from the mission's own flags.
		_flightForwardParent.SetActive(_missionInfo.isMovingToDestination);
		_flightBackwardParent.SetActive(_missionInfo.isReturning);
		GameObject missionBack = null;
		// ROBBERY and CAPTURE share the three robbery backgrounds, picked by accessory. Any type
		// not listed here leaves missionBack null.
		switch (_missionInfo.type)
		{
		case MissionType.PIRATE_RAID:
			missionBack = _pirateRaidBack;
			break;
		case MissionType.ESPIONAGE:
			missionBack = _espionageBack;
			break;
		case MissionType.ROBBERY:
		case MissionType.CAPTURE:
			switch (_missionInfo.accessory)
			{
			case MissionAccessory.OWN:
				missionBack = _robberyOwnBack;
				break;
			case MissionAccessory.UNION:
				missionBack = _robberyAlliedBack;
				break;
			case MissionAccessory.INCOMING_ATTACK:
				missionBack = _robberyIncomingBack;
				break;
			}
			break;
		case MissionType.ATTACK_ASSISTANCE:
			missionBack = _assistBack;
			break;
		case MissionType.SUPPORT:
			missionBack = _supportBack;
			break;
		case MissionType.COUNTER_ESPIONAGE_ON_ALLY:
			missionBack = _counterEspionageBack;
			break;
		case MissionType.CAPTURE_EMPTY_ASTEROID:
			missionBack = _captureEmptyBack;
			break;
		case MissionType.EXPLORATION:
			missionBack = _explorationBack;
			break;
		case MissionType.CYBORGS_TRANSPORTATION:
			missionBack = _cyborgsTransportBack;
			break;
		case MissionType.LORDS_RELOCATION:
			missionBack = _captainRelocationBack;
			break;
		case MissionType.SPIES_EVACUATION:
			missionBack = _spiesEvacuationBack;
			break;
		case MissionType.ESCAPE:
			missionBack = _escapeBack;
			break;
		}
		// Every background is switched off except the chosen one, so reusing the view for another
		// mission type leaves no stale background. Robbery or capture with an accessory not listed
		// leaves missionBack null and all of them off.
		_robberyOwnBack.SetActive(_robberyOwnBack == missionBack);
		_robberyAlliedBack.SetActive(_robberyAlliedBack == missionBack);
		_robberyIncomingBack.SetActive(_robberyIncomingBack == missionBack);
		_pirateRaidBack.SetActive(_pirateRaidBack == missionBack);
		_espionageBack.SetActive(_espionageBack == missionBack);
		_assistBack.SetActive(_assistBack == missionBack);
		_supportBack.SetActive(_supportBack == missionBack);
		_counterEspionageBack.SetActive(_counterEspionageBack == missionBack);
		_captureEmptyBack.SetActive(_captureEmptyBack == missionBack);
		_explorationBack.SetActive(_explorationBack == missionBack);
		_cyborgsTransportBack.SetActive(_cyborgsTransportBack == missionBack);
		_captainRelocationBack.SetActive(_captainRelocationBack == missionBack);
		_spiesEvacuationBack.SetActive(_spiesEvacuationBack == missionBack);
		_escapeBack.SetActive(_escapeBack == missionBack);
		// Called here so the timer label is correct before the first Update frame.
		UpdateTime();
	}

	/// <summary>
	/// A finished mission shows the absolute nextUpdateDate. A running one shows the remaining
	/// time, except that a robbery waiting in the battle queue or waiting for battle results hides
	/// the countdown.
	/// </summary>
	private void UpdateTime()
	{
		if (_timeBeforeUpdate != null)
		{
			if (_missionInfo.IsFinished)
			{
				_timeBeforeUpdate.text = _missionInfo.nextUpdateDate.ToDateTimeString();
				_timeBeforeUpdate.gameObject.SetActive(true);
			}
			else
			{
				bool active = true;
				if (_missionInfo is RobberyMissionInfo robberyMissionInfo)
				{
					active = robberyMissionInfo.status != RobberyMissionStatus.WAITING_IN_BATTLE_QUEUE && robberyMissionInfo.status != RobberyMissionStatus.WAITING_FOR_BATTLE_RESULTS;
				}
				_timeBeforeUpdate.gameObject.SetActive(active);
				// The clamp turns an overdue remaining time into zero. Example: a RemainingTime of
				// -5 is displayed as 0.
				_timeBeforeUpdate.text = MathHlp.Max(0L, _missionInfo.RemainingTime).ToDayHourMinutesSecondsString(3);
			}
		}
	}

	/// <summary>
	/// Only the countdown is refreshed each frame; every other widget changes only when Show is
	/// called again.
	/// </summary>
	private void Update()
	{
		if (_missionInfo != null)
		{
			UpdateTime();
		}
	}

	public void OnDetailsPressed()
	{
		// Hands the mission id to the MissionsPopup singleton.
		MissionsPopup.Instance.OnDetailsPressed(_missionInfo.id);
	}

	/// <summary>
	/// Hides the lords block for single-player missions. The WINNER/LOSER labels show only when the
	/// mission has a result, and the source side is treated as the attacker: attacker.isWin gives
	/// the source WINNER. This is not inverted for incoming attacks, because these labels name
	/// sides rather than the player.
	/// </summary>
	private void ShowLords(MissionInfo mission)
	{
		if (!(_lordsParent == null))
		{
			string flightSourceUsername = mission.FlightSourceUsername;
			string flightDestinationUsername = mission.FlightDestinationUsername;
			if (!mission.MultiplayerMission)
			{
				_lordsParent.SetActive(false);
				return;
			}
			_lordsParent.SetActive(true);
			_sourceLord.SetUser(flightSourceUsername);
			_destinationLord.SetUser(flightDestinationUsername);
			MissionWithResult missionWithResult = mission as MissionWithResult;
			if (missionWithResult == null || missionWithResult.result == null)
			{
				_sourceLordStatus.gameObject.SetActive(false);
				_destinationLordStatus.gameObject.SetActive(false);
				return;
			}
			_sourceLordStatus.gameObject.SetActive(true);
			_destinationLordStatus.gameObject.SetActive(true);
			if (missionWithResult.result.attacker.isWin)
			{
				_sourceLordStatus.text = AstroLordsLocalization.getValue("WINNER");
				_destinationLordStatus.text = AstroLordsLocalization.getValue("LOSER");
			}
			else
			{
				_sourceLordStatus.text = AstroLordsLocalization.getValue("LOSER");
				_destinationLordStatus.text = AstroLordsLocalization.getValue("WINNER");
			}
		}
	}

	private void UpdateButtons()
	{
		// A missing delete button ends the method here. A missing cancel button ends it below. In
		// either case the counter-attack, attack, inspect, replay and join buttons are left
		// untouched and the resizer is not run.
		if (_deleteButton == null)
		{
			return;
		}
		_deleteButton.SetActive(_missionInfo.IsFinished);
		if (_cancelButton == null)
		{
			return;
		}
		_cancelButton.SetActive(_missionInfo.CanBeCanceled);
		// Counter-attack is offered only for an incoming attack whose sender has a diplomacy
		// relation with at least one base. Example: a relation with basesCount 0 hides the button.
		bool canCounterAttack = _missionInfo.accessory == MissionAccessory.INCOMING_ATTACK;
		DiplomacyRelationInfo relation = BaseService<DiplomacyService>.instance.getRelation(_missionInfo.FlightSourceUsername, PlayerType.USER);
		if (relation == null || relation.basesCount == 0)
		{
			canCounterAttack = false;
		}
		_counterAttackButton.SetActive(canCounterAttack);
		DiplomacyBaseInfo diplomacyBaseInfo = null;
		// Attack and inspect need the destination base to be known to DiplomacyService; otherwise
		// diplomacyBaseInfo stays null and both buttons hide.
		if (_missionInfo.destination != null && _missionInfo.destination.destinationBase != null)
		{
			DiplomacyBaseInfo @base = BaseService<DiplomacyService>.instance.GetBase(_missionInfo.destination.originalUserName, _missionInfo.destination.destinationBase.id);
			if (@base != null)
			{
				diplomacyBaseInfo = @base;
			}
		}
		// Only finished espionage or robbery missions qualify.
		bool canAttackOrInspect = (_missionInfo.type == MissionType.ESPIONAGE || _missionInfo.type == MissionType.ROBBERY) && _missionInfo.IsFinished;
		_attackButton.SetActive(canAttackOrInspect && diplomacyBaseInfo != null);
		_inspectButton.SetActive(canAttackOrInspect && diplomacyBaseInfo != null);
		if (_createNewPirateRaidButton != null)
		{
			_createNewPirateRaidButton.SetActive(_missionInfo.IsFinished && _missionInfo.type == MissionType.PIRATE_RAID);
		}
		// Both replay buttons appear only when a battle result exists. Without one, the start time
		// label is not rewritten and keeps its previous text.
		if (_missionInfo is MissionWithResult missionWithResult && missionWithResult.result != null)
		{
			_playReplayButton.SetActive(value: true);
			_saveReplayButton.SetActive(value: true);
			_replayStartTime.text = missionWithResult.result.BattleStartTime.ToDateTimeString();
		}
		else
		{
			_playReplayButton.SetActive(value: false);
			_saveReplayButton.SetActive(value: false);
		}
		RobberyMissionInfo robberyMissionInfo = _missionInfo as RobberyMissionInfo;
		// Length of the current leg, from the previous server update to the next one.
		long legDuration = _missionInfo.nextUpdateDate - _missionInfo.previousUpdateDate;
		// The join window is a percentage of the current flight leg. Example: leg 1000 ticks,
		// config 20 gives 200; 150 ticks after departure joinTimeLeft is 50 and Join shows, at 250 ticks
		// joinTimeLeft is -50 and it hides.
		long joinWindow = (long)(MissionConfig.Instance.DeniedTimeIntervalInPercentageForAssistMission / 100f * (float)legDuration);
		// ServerTick minus previousUpdateDate is the time already spent on this leg; joinTimeLeft is what
		// remains of the join window.
		long joinTimeLeft = joinWindow - (Assets.Scripts.AstroLords.Config.AppGlobalVariables.ServerTick - _missionInfo.previousUpdateDate);
		// Join is offered only for an allied robbery still flying out, and only while joinTimeLeft stays
		// positive.
		_joinButton.SetActive(robberyMissionInfo != null && robberyMissionInfo.accessory == MissionAccessory.UNION && robberyMissionInfo.status == RobberyMissionStatus.MOVING_TO_DESTINATION && joinTimeLeft > 0);
		// Runs after all the toggles so the resizer lays out only the buttons that ended up
		// active.
		if (_resizer != null)
		{
			_resizer.Resize();
		}
	}

	public void OnCreateNewPirateRaidPressed()
	{
		// Opens the pirate-raid sender for the same source this mission left from.
		SendMissionWithCyborgsPopup.ShowSendPirateRaid(_missionInfo.source.id);
	}

	/// <summary>
	/// Assumes destination and destinationBase are non-null, which UpdateButtons requires before it
	/// shows the inspect button. The waiting overlay is hidden in the completion callback.
	/// </summary>
	public void OnInspectPressed()
	{
		_inspectWaiting.ShowWaiting();
		DiplomacyController.WatchPlayerBase(_missionInfo.destination.originalUserName, _missionInfo.destination.destinationBase.id, delegate
		{
			_inspectWaiting.Hide();
		});
	}

	public void OnDeletePressed()
	{
		// Nothing is sent unless the user confirms. The removal takes a list, here holding just
		// this mission's id.
		ConfirmationPopup.Show(delegate(bool confirmed)
		{
			if (confirmed)
			{
				_deleteWaiting.ShowWaiting();
				AstroLords.Player.PlayerModel.CurrPlayer.Missions.removeMission(new List<string>
				{
					_missionInfo.id
				}, OnMissionDeleted);
			}
		}, AstroLordsLocalization.getValue("REMOVE_TITLE"));
	}

	/// <summary>
	/// The waiting overlay hides whether or not the removal succeeded. Only on success does the
	/// popup go back to its headers.
	/// </summary>
	private void OnMissionDeleted(bool success)
	{
		_deleteWaiting.Hide();
		if (success)
		{
			MissionsPopup.Instance.OnHeadersPressed();
		}
	}

	public void OnCancelPressed()
	{
		_cancelWaiting.ShowWaiting();
		// Same pattern as delete but without confirmation; OnMissionCanceled hides the overlay.
		AstroLords.Player.PlayerModel.CurrPlayer.Missions.cancelMission(_missionInfo.id, OnMissionCanceled);
	}

	private void OnMissionCanceled(bool success)
	{
		_cancelWaiting.Hide();
		if (success)
		{
			MissionsPopup.Instance.OnHeadersPressed();
		}
	}

	/// <summary>
	/// Picks the player to attack. An own mission targets the destination, and an incoming attack
	/// targets the sender. Otherwise, if the sender is in union with the player the destination is
	/// targeted, and if not, the sender is.
	/// </summary>
	public void OnAttackPressed()
	{
		string targetUserName = string.Empty;
		if (_missionInfo.accessory == MissionAccessory.OWN)
		{
			targetUserName = _missionInfo.FlightDestinationUsername;
		}
		else if (_missionInfo.accessory == MissionAccessory.INCOMING_ATTACK)
		{
			targetUserName = _missionInfo.FlightSourceUsername;
		}
		else if (BaseService<DiplomacyService>.instance.getRelation(_missionInfo.FlightSourceUsername, PlayerType.USER)?.relationship == DiplomacyRelationship.UNION)
		{
			targetUserName = _missionInfo.FlightDestinationUsername;
		}
		else
		{
			targetUserName = _missionInfo.FlightSourceUsername;
		}
		DiplomacyRelationInfo relation = BaseService<DiplomacyService>.instance.getRelation(targetUserName, PlayerType.USER);
		// If the chosen target has no diplomacy relation, the press does nothing.
		if (relation != null)
		{
			SendMissionWithCaptainsPopup.Show(new MissionAttackPopUpInfo(relation.getUserName, relation.playerType));
		}
	}

	/// <summary>
	/// Relies on the mission being a MissionWithResult with a result, the same condition under
	/// which UpdateButtons shows this button.
	/// </summary>
	public void OnPlayReplayPressed()
	{
		_playReplayWaiting.ShowWaiting();
		string battleId = (_missionInfo as MissionWithResult).result.battleId;
		BattleRepeatController.Instance.PlayBattleRepeatRequest(battleId, string.Empty, OnPlayReplayResponse);
	}

	/// <summary>
	/// The overlay hides whatever the outcome; success is not otherwise used.
	/// </summary>
	private void OnPlayReplayResponse(bool success)
	{
		_playReplayWaiting.Hide();
	}

	public void OnSaveReplayPressed()
	{
		// Same precondition as playing the replay: the mission must carry a battle result.
		string battleId = (_missionInfo as MissionWithResult).result.battleId;
		BattleRepeatController.SaveReplay(battleId);
	}

	public void OnJoinMissionPressed()
	{
		// The cast yields null for non-robbery missions; UpdateButtons shows Join only for allied
		// robberies.
		MissionsPopup.ShowJoinMissionWindow(_missionInfo as RobberyMissionInfo);
	}

	/// <summary>
	/// Only the exploration and espionage details are hidden. _missionInfo is kept, so Update keeps
	/// refreshing the timer.
	/// </summary>
	public void Hide()
	{
		if (_explorationDetails != null)
		{
			_explorationDetails.Hide();
		}
		if (_espionageDetails != null)
		{
			_espionageDetails.Hide();
		}
	}

	/// <summary>
	/// The battle start block shows only while a robbery is still flying to its target. It then
	/// displays nextUpdateDate, the end of the outbound leg, as the battle start time.
	/// </summary>
	private void UpdateBattleEndsAtView()
	{
		if (!(_battleStartTimeParent == null))
		{
			RobberyMissionInfo robberyMissionInfo = _missionInfo as RobberyMissionInfo;
			bool isFlyingToTarget = robberyMissionInfo != null && robberyMissionInfo.status == RobberyMissionStatus.MOVING_TO_DESTINATION;
			_battleStartTimeParent.SetActive(isFlyingToTarget);
			if (isFlyingToTarget)
			{
				_battleStartTime.text = robberyMissionInfo.nextUpdateDate.ToDateTimeString();
			}
		}
	}
}
