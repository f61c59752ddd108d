/*
 * A panel for a base being viewed. It shows the resources that can be robbed, the access level,
 * the spy report time and a refresh countdown, and it routes its buttons to diplomacy actions.
 * OnShownBaseChanged rebuilds everything when the shown base changes or the panel is enabled;
 * Update refreshes only the countdown, and only while the main parent is active. Own bases show
 * just the own-base group, allies get union buttons, and other players get the espionage and
 * robbery groups. Every reference is null-checked except _remainingTimeToUpdate, which
 * UpdateRemainingTime writes whenever _refreshButton is set.
 */
using UnityEngine;
using AstroLords.Domain;
using AstroLords.Services;
using AstroLords.InternalMail;
using AstroLords.Domain.Diplomacy;
using AstroLords.Player;
using Diplomacy.Domain.Missions;
using UnityEngine.Serialization;
using Assets.Scripts.AstroLords.Config;

public class RobbedResourcesView : MonoBehaviour {
	[SerializeField]
	GameObject _parent;
	[SerializeField]
	GameObject _ownBaseParent;
	[SerializeField]
	GameObject _enemyParent;
	[SerializeField]
	GameObject _allyParent;
	
	[SerializeField]
	EntityContainerView _resourcesToRobView;
	[SerializeField]
	GameObject _resourcesToRobNoAccessParent;
	
	[SerializeField]
	GameObject _tritiumParent;
	[SerializeField]
	UILabel _tritium;
	[SerializeField]
	GameObject _deuteriumParent;
	[SerializeField]
	UILabel _deuterium;
	
	[SerializeField]
	UILabel _minerals;
	[SerializeField]
	UILabel _microchips;
	[SerializeField]
	UILabel _shells;
	[SerializeField]
	UILabel _minibots;
	
	[SerializeField]
	UILabel _accessLevel;
	[SerializeField]
	UILabel _remainingTimeToUpdate;
	[SerializeField]
	UILabel _spyReportState;
	[SerializeField]
	UIButton _refreshButton;
	
	[SerializeField]
	UILabel _baseTitle;
	
	[SerializeField]
	GameObject _robbedResourcesParent;
	[SerializeField]
	GameObject _accessLevelParent;
	[SerializeField]
	GameObject _espionageButtonsParent;
	[SerializeField]
	GameObject _unionButtonsParent;
	[SerializeField]
	GameObject _sendMessageParent;
	
	[SerializeField]
	UITable _table;
	[SerializeField]
	UIGrid _grid;

	void Awake () {
		// The handler stays subscribed from Awake until OnDestroy, so a destroyed panel is not
		// called on later base changes.
		BaseView2.OnCurrentIndexBaseChanged += OnShownBaseChanged;
	}
	
	void OnDestroy() {
		BaseView2.OnCurrentIndexBaseChanged -= OnShownBaseChanged;	
	}
	
	void OnEnable() {
		// The panel redraws on every enable, so it shows the current base even when no change
		// event has fired.
		OnShownBaseChanged();
	}

	void OnShownBaseChanged () {
		if (_table != null) {
			_table.RepositionAfterSmallDelay();
		}
		
		if (_grid != null) {
			_grid.RepositionAfterSmallDelay();
		}
		
		
		// A null player, or a player with the current player's name, counts as the own base: only
		// the own-base group is shown and nothing else is filled in.
		if (BaseView2.ShownPlayer == null || BaseView2.ShownPlayer.Name == PlayerModel.CurrPlayer.Name) {
			if (_parent != null) {
				_parent.SetActive(false);
			
			}
			if (_ownBaseParent != null) {
				_ownBaseParent.SetActive(true);
			}
			if (_enemyParent != null) {
				_enemyParent.SetActive(false);
			}
			if (_allyParent != null) {
				_allyParent.SetActive(false);
			}
			
			return;
		}
		
		var resourcesToRob = BaseView2.ShownBase.ResourcesToBeRobbed;
		
		// With no robbable data, the tritium and deuterium rows are hidden and the other count
		// labels show ???.
		if (resourcesToRob == null) {
			if (_tritiumParent != null) {
				_tritiumParent.SetActive(false);
			}

			if (_deuteriumParent != null) {
				_deuteriumParent.SetActive(false);
			}

			if (_tritium != null) {
				_tritium.text = "???";
			}

			if (_minerals != null) {
				_minerals.text = "???";
			}

			if (_microchips != null) {
				_microchips.text = "???";
			}

			if (_shells != null) {
				_shells.text = "???";
			}

			if (_minibots != null) {
				_minibots.text = "???";
			}
		} else {
			// The tritium and deuterium rows appear only for positive amounts. Shells are counted
			// by category; the other resources are counted by entity type.
			if (_tritiumParent != null) {
				_tritiumParent.SetActive(resourcesToRob.Tritium > 0);
			}

			if (_deuteriumParent != null) {
				_deuteriumParent.SetActive(resourcesToRob.Deuterium > 0);
			}

			if (_tritium != null) {
				_tritium.text = resourcesToRob.Tritium.ToString();
			}

			if (_deuterium != null) {
				_deuterium.text = resourcesToRob.Deuterium.ToString();
			}

			if (_minerals != null) {
				_minerals.text = resourcesToRob.GetQuantityInEntityType(EntityType.Minerals).ToString();
			}

			if (_microchips != null) {
				_microchips.text = resourcesToRob.GetQuantityInEntityType(EntityType.Microchip).ToString();
			}

			if (_shells != null) {
				_shells.text = resourcesToRob.GetQuantityByCategory(EntityCategory.Shell).ToString();
			}

			if (_minibots != null) {
				_minibots.text = resourcesToRob.GetQuantityInEntityType(EntityType.Minibot).ToString();
			}

			
			if (_resourcesToRobView != null) {
				_resourcesToRobView.gameObject.SetActive(true);
				_resourcesToRobView.SetEntityContainer(resourcesToRob, null);
			}
		}
		
		// Allies never see the robbable container or the no-access note. For anyone else, the
		// container shows when data exists and the no-access note shows when it does not,
		// overriding the visibility set above.
		if (BaseView2.ShownPlayer.IsAlly) {
			if (_resourcesToRobView != null) {
				_resourcesToRobView.gameObject.SetActive(false);
			}
			if (_resourcesToRobNoAccessParent != null) {
				_resourcesToRobNoAccessParent.SetActive(false);
			}
		} else if (_resourcesToRobView != null) {
			if (resourcesToRob != null) {
				_resourcesToRobView.gameObject.SetActive(true);
				_resourcesToRobView.SetEntityContainer(resourcesToRob, null);
				if (_resourcesToRobNoAccessParent != null) {
					_resourcesToRobNoAccessParent.SetActive(false);
				}
			} else {
				_resourcesToRobView.gameObject.SetActive(false);
				if (_resourcesToRobNoAccessParent != null) {
					_resourcesToRobNoAccessParent.SetActive(true);
				}
			}
		}
		
		if (_parent != null) {
			_parent.SetActive(true);
		}

		if (_ownBaseParent != null) {
			_ownBaseParent.SetActive(false);
		}

		
		if (_enemyParent != null) {
			_enemyParent.SetActive(!BaseView2.ShownPlayer.IsAlly);
		}
		if (_allyParent != null) {
			_allyParent.SetActive(BaseView2.ShownPlayer.IsAlly);
		}
		
		UpdateRemainingTime();
		
		if (_accessLevel != null) {
			// The access level enum is written as its integer value.
			_accessLevel.text = ((int)BaseView2.ShownBase.AccessLevel).ToString();
		}
		
		if (_baseTitle != null) {
			_baseTitle.text = DiplomacyService.GetBaseTitle(BaseView2.ShownPlayer.Name, BaseView2.ShownPlayer.PlayerType);
		}

		if (_spyReportState != null) {
			// The inspection time is converted to local time and appended to the localized prefix.
			_spyReportState.text = AstroLordsLocalization.getValue("SPY_RECORD_AS_OF") + " " + AppGlobalVariables.GetLocalTime(BaseView2.ShownBase.InspectionTime).ToTimeString();
		}
		
		if (_refreshButton != null) {
			_refreshButton.gameObject.SetActive(!BaseView2.ShownPlayer.IsAlien);
		}
        
        if (_spyReportState != null) {
            _spyReportState.gameObject.SetActive(true);
        }

		// An enemy base is any other player's base that is not an ally. It shows the robbery,
		// access and espionage groups, while allies get the union buttons instead.
		var isEnemyBase = BaseView2.ShownPlayer.Name != PlayerModel.CurrPlayer.Name && !BaseView2.ShownPlayer.IsAlly;
		
		if (_robbedResourcesParent != null) {
			_robbedResourcesParent.SetActive(isEnemyBase);
		}
		if (_accessLevelParent != null) {
			_accessLevelParent.SetActive(isEnemyBase);
		}
		if (_espionageButtonsParent != null) {
			_espionageButtonsParent.SetActive(isEnemyBase);
		}
		if (_unionButtonsParent != null) {
			_unionButtonsParent.SetActive(!isEnemyBase);
		}
		
		if (_sendMessageParent != null) {
			// The message button appears only for players whose name maps to the user player type.
			_sendMessageParent.SetActive(DiplomacyService.GetPlayerTypeFromName(BaseView2.ShownPlayer.Name) == PlayerType.USER);
		}
	}
	
	public void OnUpdatePressed(GameObject sender) {
		DiplomacyController.WatchPlayerBase(BaseView2.ShownPlayer.Name, BaseView2.ShownBase.Id);
	}

	void UpdateRemainingTime() {
		if (_refreshButton == null) {
			return;
		}

		if (!BaseView2.ShownPlayer.IsAlien) {
			long remainingTimeToUpdateFromServer;
			// Both zero and long.MaxValue give a remaining time of 0. Since 0 is not below zero,
			// the button stays disabled.
			if (BaseView2.ShownBase.NextUpdateInspectionTime == 0 || BaseView2.ShownBase.NextUpdateInspectionTime == long.MaxValue) {
				remainingTimeToUpdateFromServer = 0;
			} else {
				remainingTimeToUpdateFromServer = BaseView2.ShownBase.NextUpdateInspectionTime - AppGlobalVariables.ServerTick;
			}
			
			// Only a negative remaining time enables the refresh button, and it is shown as zero.
			// Example: next update at tick 500 with the server at tick 520 gives -20, shown as
			// zero with the button enabled.
			if (remainingTimeToUpdateFromServer < 0) {
				remainingTimeToUpdateFromServer = 0;
				_refreshButton.isEnabled = true;
			} else {
				_refreshButton.isEnabled = false;
			}

			_remainingTimeToUpdate.text = remainingTimeToUpdateFromServer.ToDayHourMinutesSecondsString(3);
		} else {
			// Alien bases cannot be refreshed here, so the countdown text is blanked.
			_refreshButton.isEnabled = false;
			_remainingTimeToUpdate.text = string.Empty;
		}
	}

	public void OnLeaveBaseClick() {
		Debug.Log("Leave base");
		
		// Returns to the scene the inspection was opened from, then resets the shown player to the
		// current player's first base.
		Scene.LoadScene(DiplomacyController.SceneInspectionCalledFrom, false);
		
		BaseView2.SetShownPlayer(PlayerModel.CurrPlayer.Name, PlayerModel.CurrPlayer.GetBaseIdByIndex(0));
	}
	
	public void OnMessageButtonClick() {
		MailPopupView.ShowMessageTo(BaseView2.ShownPlayer.Name);
	}
	
	public void OnSabotageButtonClick() {
		DiplomacyRelationInfo relation = BaseService<DiplomacyService>.instance.getRelation(BaseView2.ShownPlayer.Name, PlayerType.USER);
		// Sabotage is refused with an alert when the relation is with an AI player.
		if (relation.relationship == DiplomacyRelationship.AI) {
			PopUpController.Instance.showAlertWithMessageKey("SABOTAGE_ON_ALIEN_NOT_POSSIBLE");
			return;
		}
		
		var baseModel = relation.baseById(BaseView2.ShownBaseId) as WarBaseInfo;
		SabotagePopUpObserver.Show(baseModel);
	}
	
	public void OnEvacuateButtonClick() {
		DiplomacyRelationInfo relation = BaseService<DiplomacyService>.instance.getRelation(BaseView2.ShownPlayer.Name, PlayerType.USER);
		WarBaseInfo baseModel = relation.baseById(BaseView2.ShownBaseId) as WarBaseInfo;

		// The evacuation runs inside the confirmation callback; only a confirmed evacuation also
		// leaves the base.
		ConfirmationPopup.Show(delegate (bool confirmed) {
			DiplomacyController.OnEvacuationBtnConfirmed(confirmed, baseModel);
			if (confirmed) {
				this.OnLeaveBaseClick();
			}
		}, AstroLordsLocalization.getValue("DIPLOMACY_EVACUATION_CONFIRMATION"));

	}
	
	public void OnAddSpiesButtonClick() {
		DiplomacyRelationInfo relation = BaseService<DiplomacyService>.instance.getRelation(BaseView2.ShownPlayer.Name, PlayerType.USER);
		var baseModel = relation.baseById(BaseView2.ShownBaseId) as WarBaseInfo;
		DiplomacyController.ShowAddSpiesWindow(relation, baseModel);
	}
	
	public void OnCounterEspionageButtonClick() {

		DiplomacyRelationInfo relation = BaseService<DiplomacyService>.instance.getRelation(BaseView2.ShownPlayer.Name, PlayerType.USER);

		long sendBaseId = PlayerModel.CurrPlayer.GetBaseIdByIndex(0);
		// Counter-espionage is sent from the current player's first base to the ally's base with
		// the highest access level.
		SendMissionWithCyborgsPopup.ShowSendCounterEspionageToAlly(sendBaseId, relation.baseById(relation.GetAsteroidIdWithMaxAccessLevel()));
	}
	
	public void OnSupportButtonClick() {
		// The relation is cast with as, so a relation that is not a UnionInfo reaches the popup as
		// null.
		UnionInfo union = BaseService<DiplomacyService>.instance.getRelation(BaseView2.ShownPlayer.Name, PlayerType.USER) as UnionInfo;
		DiplomacyController.ShowUnionTransportLordsPopup(union);
	}
	
	public void OnAttackBaseClick(GameObject sender) {
		var targetBase = BaseService<DiplomacyService>.instance.getRelationBase(BaseView2.ShownPlayer.Name, BaseView2.ShownPlayer.PlayerType, BaseView2.ShownBase.Id);
		SendMissionWithCaptainsPopup.Show(new MissionAttackPopUpInfo(BaseView2.ShownPlayer.Name, BaseView2.ShownPlayer.PlayerType, targetBase, null));
	}
	
	void Update() {
		// The countdown updates every frame, but only while the foreign-base group is visible.
		if (_parent != null && _parent.activeSelf) {
			UpdateRemainingTime();
		}
	}
}
