/*
 * Drives the arena battle lobby popup in two phases. Before a battle is joined, the player picks a
 * tab (PvP, PvE or training), a battle type, a bet and a captain, then creates a battle. Once
 * ArenaModel.JoinedBattle is set, it shows the battle details, the players list, ready and unready
 * buttons, start-immediately controls and the opponent-search countdown. The static Show entry
 * points open the popup, and OnEnable registers the live Instance and subscribes to the arena
 * players list and the auto-join model. Update polls ArenaController every frame and calls
 * UpdateView, the central refresh, when the state changes. The last tab and the last PvP and PvE
 * battle types are stored through SettingsController and restored on the next opening.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AstroLords.Domain;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.Common;
using Assets.Scripts.Common.Hlp;
using UnityEngine;
using AstroLords.Observers;
using AstroLords.Player;
using AstroLords.Arena;
using AstroLords.Buildings.View;
using AstroLords.Buffs;
using AstroLords.Tutorial;
using AstroLords.UI;
using Arena;
using Zalderex.GameServices.Unity.Common;


/// <summary>
/// Acts as an IObserver so the two arena models can push changes through UpdateData; the static
/// Instance points at this component only between OnEnable and OnDisable.
/// </summary>
public class BattleLobbyView : MonoBehaviour, IObserver
{
	/// <summary>
	/// Resource path given to PopUpController.showPopUp in Show; the object it creates must carry
	/// this component.
	/// </summary>
	const string PopupName = "Arena/BattleLobbyPopup";
	const string SelectedBattleModePvEPrefName = "BattleLobbySelectedBattleModePvE";
	const string SelectedBattleModePvPPrefName = "BattleLobbySelectedBattleModePvP";

	/// <summary>
	/// Tutorial hideable key that must be unblocked before InitBonusBattleType builds the bonus
	/// tables; while it is blocked, no bonus battle type is ever offered.
	/// </summary>
	const string TutorialHideableForPromoBattle = "PROMO_BATTLE_HIDEABLE";

	/// <summary>
	/// Set in Show from ArenaController.GetOnlyTrainingAccessible. When true, the default tab is
	/// forced to training, the PvP and PvE tab presses only show an alert, bonus buffs are ignored,
	/// and ToBattlePressed creates a tutorial training.
	/// </summary>
	bool _onlyTrainingAvailable = false;
	
	/// <summary>
	/// Largest players count that still uses the short players list; above it UpdatePlayersList
	/// switches to the long list. It is static and can be changed at runtime through
	/// DebugSetShortListMaxPlayers.
	/// </summary>
	public static int ShortListMaxItemsCount = 6;
	
	/// <summary>
	/// Values are cast to int for the tab buttons' selected index and for the saved setting, so PvP
	/// = 0, PvE = 1 and Tranining = 2 must match both the button order and previously stored
	/// values.
	/// </summary>
	public enum BattleTabs
	{
		Unknown = -1,
		PvP,
		PvE,
		Tranining,
	}
	
	/// <summary>
	/// Observables are matched by reference against the two registered in OnEnable. A players list
	/// change only refreshes when the count changed; an auto-join model change triggers a full
	/// UpdateView.
	/// </summary>
	public void UpdateData(IObservable data)
	{
		if (data == ArenaModel.PlayersListObservable)
		{
			UpdateOnPlayersChange();
		}

		if (data == AstroLords.Arena.AutoJoinBattlesModel.ModelObservable)
		{
			UpdateView();
		}
	}
	
	/// <summary>
	/// Last state handled by UpdateViewOnStateChange. OnEnable resets it to None, so the first
	/// frame with any other state refreshes the view.
	/// </summary>
	ArenaController.JoinedBattleState _prevState;
	/// <summary>
	/// Starts at -1 so the first joined-battle frame always differs from a real count and refreshes
	/// footer and mid content.
	/// </summary>
	int _prevPlayersCount = -1;
	
	public static BattleLobbyView Instance
	{
		get;
		private set;
	}

	#region Top

	[SerializeField]
	WaitingArrowWithBlackout _closeWaiting;
	
	[SerializeField]
	UILabel _currStatusTitleLabel;
	#region Tabs

	[SerializeField]
	TabButtonsView _battleTypeSelection;

	[SerializeField]
	BattleLobbyBattleTypeDetails _battleDetails;

	/// <summary>
	/// The tab shown while no battle is joined. ShowFromCreateBattle fills it from settings, and it
	/// may be overwritten by InitBonusBattleType or OnCloseBonusAdPressed.
	/// </summary>
	BattleTabs _shownTab = BattleTabs.Unknown;
	
	/// <summary>
	/// Reads the tab stored by SaveShownTab and casts it without a range check; training-only
	/// players get Tranining whatever was saved.
	/// </summary>
	BattleTabs GetDefaultBattleTab()
	{
		BattleTabs res = (BattleTabs)SettingsController.GetSettingInt(SettingsController.SettingsEnum.BattleLobbySelectedTab);
		if (_onlyTrainingAvailable)
		{
			res = BattleTabs.Tranining;
		}
		return res;
	}

	/// <summary>
	/// Entry point for creating a new battle. It first picks a base captain and aborts with an
	/// alert when the player has no lords or no captain is set. It then opens the popup, restores
	/// the saved tab and lets the bonus setup override tab and type before the first UpdateView.
	/// </summary>
	public static void ShowFromCreateBattle()
	{
		//дефолтное поведение, если не было показа персонажа. Он нужен, чтобы при первом появлении битвы
		//был доступный капитан
		SetFreeDefaultCaptain();	
		
		//если ни одного свободного капитана
		if (PlayerModel.CurrPlayer.OwnLords.Count == 0 || ArenaModel.CurrentGeneralForBattle == null)
		{
			PopUpController.Instance.showAlertWithMessageKey("CAPTAIN_REQUIRED");
			return;
		}
		
		// Show runs only after the captain check, so the lobby never opens in create mode without
		// a captain.
		var popup = Show();
		var tab = popup.GetDefaultBattleTab();
		popup._shownTab = tab;
		// Must come after _shownTab is assigned: when a timed bonus applies, InitBonusBattleType
		// overwrites both _shownTab and ShownType.
		Instance.InitBonusBattleType();

		popup.UpdateView();
	}

	/// <summary>
	/// The training tab always maps to Training. For PvP or PvE, the saved type is used only if the
	/// matching side's config still lists it and marks it available; otherwise the config's default
	/// for that side is returned. Example: a saved PvE type that has become unavailable yields
	/// ConfigAutoJoinBattle.GetDefaultBattleType(true).
	/// </summary>
	static Assets.Scripts.Common.BattleType GetDefaultBattleModeForTab(BattleTabs tab)
	{
		if (tab == BattleTabs.Tranining)
		{
			return BattleType.Training;
		}

		SettingsController.SettingsEnum prefs = SettingsController.SettingsEnum.BattleLobbySelectedBattleModePvP;
		if(tab != BattleTabs.PvP)
		{
			prefs = SettingsController.SettingsEnum.BattleLobbySelectedBattleModePvE;
		}
		// -1 means no type has been saved yet; any other stored int is cast back to BattleType.
		if (SettingsController.GetSettingInt(prefs) != -1)
		{
			var res = (BattleType)SettingsController.GetSettingInt(prefs);

			// Only PvP or PvE reach this point, so the vs-aliens flag is true exactly for PvE.
			var config = ConfigAutoJoinBattle.GetBattleCreationConfigs(tab != BattleTabs.PvP);
			if (config.ContainsKey(res)  && config[res].IsAvailable)
			{
				return res;
			}
		}
		return ConfigAutoJoinBattle.GetDefaultBattleType(tab != BattleTabs.PvP);
	}

	/// <summary>
	/// Opens the lobby for a battle that already exists, as OnPlaySinglePressed does after
	/// recreating one. No tab or bonus setup happens here; UpdateView shows the battle details
	/// because JoinedBattle is set.
	/// </summary>
	public static void ShowFromPresetBattle()
	{
		var popup = Show();
		popup.UpdateView();
	}

	/// <summary>
	/// Shift 0 returns the current captain when it is at a base; otherwise the search in
	/// GetCaptainIdAtShift steps downward to another base captain. The result is -1 when there is
	/// none.
	/// </summary>
	public static long GetFreeDefaultCaptainId()
	{
		return GetCaptainIdAtShift(0);
	}

	/// <summary>
	/// Writes straight into ArenaModel rather than going through ArenaController; a -1 id is passed
	/// on unchanged.
	/// </summary>
	static void SetFreeDefaultCaptain()
	{
		ArenaModel.SetGeneralForBattle(GetFreeDefaultCaptainId());
	}

	/// <summary>
	/// Common opening step for both entry points. It creates the popup, picks the default captain
	/// and caches the training-only flag. If ArenaModel still has no captain, it falls back to
	/// SelectFirstAccessibleCaptain, and it returns the component so callers can finish setup.
	/// </summary>
	static BattleLobbyView Show()
	{
		var popup = PopUpController.Instance.showPopUp(PopupName).GetComponent<BattleLobbyView>();

		SetFreeDefaultCaptain();

		// Read before any UpdateView, so tab defaults, footer buttons and bonus checks all see the
		// current value.
		Instance._onlyTrainingAvailable = ArenaController.GetOnlyTrainingAccessible();
		
		if (ArenaModel.CurrentGeneralForBattle == null )
		{
			Instance.SelectFirstAccessibleCaptain();
		}
		
		return popup;
	}

	/// <summary>
	/// Creates the observable before anything can assign ShownType; the setter notifies it and
	/// needs it to exist.
	/// </summary>
	void Awake()
	{
		ShownBattleTypeObservable = new Observable();
	}
	
	/// <summary>
	/// Makes this component the live Instance and resets per-opening state. Clearing the long-list
	/// flag lets each opening start with the short list when few players are present.
	/// </summary>
	void OnEnable()
	{
		Instance = this;
		
		_longPlayersListShown = false;
		_prevState = ArenaController.JoinedBattleState.None;

		ArenaModel.PlayersListObservable.AddObserver(this);
		AutoJoinBattlesModel.ModelObservable.AddObserver(this);
	}

	/// <summary>
	/// Unsubscribing stops a closed popup from receiving model updates. Clearing Instance makes the
	/// static callers (ShiftCaptain, OnPlayerRemovedFromBattle, DebugSetShortListMaxPlayers) skip
	/// this view.
	/// </summary>
	void OnDisable()
	{
		Instance = null;

		ArenaModel.PlayersListObservable.RemoveObserver(this);
		AutoJoinBattlesModel.ModelObservable.RemoveObserver(this);
	}

	/// <summary>
	/// While a battle is joined, closing means leaving it first; the popup only closes after a
	/// successful server answer.
	/// </summary>
	public void OnClosePressed()
	{
		LeaveBattle();
	}

	/// <summary>
	/// Per-frame polling covers four things: a full refresh on state changes, the search countdown,
	/// players count changes, and the ready cooldown timer.
	/// </summary>
	void Update()
	{
		//во время реджойнинга не получаем состояние батлы, не можем обновить вью
		if (ArenaController.RejoiningBattle)
		{
			return;
		}
		
		UpdateViewOnStateChange();
		UpdateTopLowerPanelWaiting();
		UpdateOnPlayersChange();
		UpdateReadyWaiting();
	}

	/// <summary>
	/// Footer and mid content refresh only when the players count changes, so swapping one player
	/// for another at the same count triggers nothing here. The last count is not updated while no
	/// battle is joined.
	/// </summary>
	void UpdateOnPlayersChange()
	{
		if (ArenaModel.JoinedBattle != null)
		{
			if (_prevPlayersCount != ArenaModel.PlayersCount)
			{
				UpdateFooter();
				UpdateMidContent();
			}
			_prevPlayersCount = ArenaModel.PlayersCount;
		}

		UpdateMaxPlayersInBattle();	// каждый кадр - таймер может превратиться в нуль
	}

	/// <summary>
	/// Refreshes the whole view only on a state transition. If the previous state was not None,
	/// JoinedBattle has disappeared and no rejoin is running, every popup is closed and _prevState
	/// is left as it was.
	/// </summary>
	private void UpdateViewOnStateChange()
	{
		if (_prevState == ArenaController.State)
		{
			return;
		}

		if (_prevState != ArenaController.JoinedBattleState.None && ArenaModel.JoinedBattle == null && !ArenaController.RejoiningBattle)
		{
			//по неизвестной причине выгнали из битвы, закрываем попап
			PopUpController.Instance.closeAllPopups();
			return;
		}

		_prevState = ArenaController.State;

		UpdateView();
	}

	/// <summary>
	/// Order matters here. ShowTab or ShowBattleDetails set ShownType and the bet first, because
	/// the top panels, bonus promo, availability check, mid content and footer all read them.
	/// </summary>
	void UpdateView()
	{
		//во время реджойнинга не получаем состояние батлы, не можем обновить вью
		if (ArenaController.RejoiningBattle)
		{
			return;
		}

		if (ArenaModel.JoinedBattle == null)
		{
			ShowTab(_shownTab);
		}
		else
		{
			ShowBattleDetails();
		}
		
		UpdateTopLowerPanelBattleSettings();
		UpdateTopLowerPanelWaiting();

		UpdateBonusBattleTypeAd();
		UpdateAvailableBattle();
		UpdateMidContent();
		UpdateFooter();
    }

	#region AutoJoinAvailable

	/// <summary>
	/// Used only before joining. If the shown type's config exists but is no longer available,
	/// ShiftBattleType(0) runs; the unavailable type is not in the selectable list, so it lands on
	/// the first selectable type.
	/// </summary>
	void UpdateAvailableBattle()
	{
		if(ArenaModel.JoinedBattle != null)
		{
			return;
		}
		var config = ConfigAutoJoinBattle.GetBattleCreationConfig(_shownTab != BattleTabs.PvP, ShownType);
		if (config == null || config.IsAvailable)
		{
			return;
		}
		ShiftBattleType(0);
	}

	#endregion

	/// <summary>
	/// Shared by UpdateView and UpdateOnPlayersChange; the captain view and players list each hide
	/// themselves depending on whether a battle is joined.
	/// </summary>
	void UpdateMidContent()
	{
		UpdateStartImmediatelyAndClose();
		UpdateDetailedCaptainView();
		UpdatePlayersList();
	}

	/// <summary>
	/// Not joined: the popup simply closes. Joined: a blocker is shown and the server is asked to
	/// leave; on failure the popup stays open and the blocker is hidden.
	/// </summary>
	void LeaveBattle()
	{
		if (ArenaModel.JoinedBattle != null)
		{
			_closeWaiting.ShowWaiting();
			ArenaController.LeaveBattle(ArenaModel.JoinedBattle.ExistingId, OnLeaveResponse);
		}
		else
		{
			PopUpController.Instance.closePopup();
		}		
	}

	void OnLeaveResponse(bool success)
	{
		_closeWaiting.Hide();
		if (success)
		{
			PopUpController.Instance.closePopup();
		}
	}

	/// <summary>
	/// Returns true after showing the training-only alert, and the tab handlers stop on true.
	/// </summary>
	bool ShowOnlyTrainingIfNeeded()
	{
		if (_onlyTrainingAvailable)
		{
			//у игрока нет ни одного  расположенного капитана
			PopUpController.Instance.showAlertWithMessageKey("ARENA_ONLY_TRAINING");
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// The type of the tab being left is saved before switching. Returning to that tab later
	/// restores its last battle type through GetDefaultBattleModeForTab.
	/// </summary>
	public void OnPvPTabPressed()
	{
		if (ShowOnlyTrainingIfNeeded())
		{
			return;
		}
		SaveShownBattleType();
		SetShownTab(BattleTabs.PvP);
		SaveShownTab();
		UpdateView();
	}

	public void OnPvETabPressed()
	{
		if (ShowOnlyTrainingIfNeeded())
		{
			return;
		}
		SaveShownBattleType();
		SetShownTab(BattleTabs.PvE);
		SaveShownTab();
		UpdateView();
	}

	/// <summary>
	/// The training tab is never blocked, even for training-only players. Leaving PvP or PvE still
	/// saves that tab's type, because saving happens before the switch.
	/// </summary>
	public void OnTrainingTabPressed()
	{
		SaveShownBattleType();
		SetShownTab(BattleTabs.Tranining);
		SaveShownTab();
		UpdateView();
	}
	
	/// <summary>
	/// Used only before a battle is joined. It takes the tab's default type, but a pending bonus
	/// type replaces it while the promo has not been closed, and then it switches the top area to
	/// tab selection.
	/// </summary>
	void ShowTab(BattleTabs tab)
	{
		AppUtils.Assert(ArenaModel.JoinedBattle == null, "Cant switch tabs after battle created");

		SetShownTab(tab);
        
		BattleType shownType = GetDefaultBattleModeForTab(_shownTab);

		var bonusType = GetBonusBattleType();

		if (!_bonusAdClosed && bonusType != BattleType.None)
		{
			shownType = bonusType;
		}

		// Also resets the bet to the highest one the captain may use and refreshes the footer and
		// the big disabled alert.
		SetShownBattleType(shownType);
		_battleTypeSelection.SetSelected((int)_shownTab);
		_battleDetails.gameObject.SetActive(false);
		_battleTypeSelection.gameObject.SetActive(true);
		_currStatusTitleLabel.text = AstroLordsLocalization.getValue("ARENA_CHOOSE_BATTLE_MODE");
	}

	void SetShownTab(BattleTabs tab)
	{
		_shownTab = tab;
	}

	void SaveShownTab()
	{
		SettingsController.SetSetting(SettingsController.SettingsEnum.BattleLobbySelectedTab, (int)_shownTab);
	}
	
	/// <summary>
	/// Joined branch of UpdateView: hides tab selection, lets the details widget draw the battle
	/// and shows the battle's own bet. ShownType is not changed here.
	/// </summary>
	void ShowBattleDetails()
	{
		AppUtils.Assert(ArenaModel.JoinedBattle != null, "Battle should exist to show its details");
		
		_battleDetails.gameObject.SetActive(true);
		_battleDetails.UpdateView();
		_battleTypeSelection.gameObject.SetActive(false);

		_currStatusTitleLabel.text = AstroLordsLocalization.getValue("ARENA_BATTLE_MODE");

		ShowBet(ArenaModel.JoinedBattle.Bet);
	}

	/// <summary>
	/// Created in Awake and notified by the ShownType setter.
	/// </summary>
	public Observable ShownBattleTypeObservable {get; private set;}
	BattleType _shownType = BattleType.None;
	/// <summary>
	/// Assigning the current value is ignored, so observers are notified only on an actual change.
	/// </summary>
	public BattleType ShownType
	{
		get
		{
			return _shownType;
		}
		set
		{
			if(_shownType == value)
			{
				return;
			}
			_shownType = value;
			ShownBattleTypeObservable.NotifyObservers();
		}
	}

	/// <summary>
	/// A new type means a new set of config bets, so the bet is reset to the highest allowed one.
	/// ShowBet refreshes _minLevelForBet through its out parameter just before the alert reads it
	/// together with the quest preset.
	/// </summary>
	void SetShownBattleType(BattleType shownType)
	{
		ShownType = shownType;
		ShowBet(GetHighestBet());
		UpdateFooter();
		if (_disabledAlertBig != null)
		{	// bottom alert
			_disabledAlertBig.SetForBattleType(shownType, JoinedBattlePreset);
			_disabledAlertBig.SetMinLevel(_minLevelForBet);
		}
	}
    #endregion
    #endregion
    
    /// <summary>
    /// Optional; SetShownBattleType checks it for null before use.
    /// </summary>
    [SerializeField]
    CaptainDisabledAlert _disabledAlertBig;

	#region BattleSettings
	//Либо battle settings, либо waiting panel
	[SerializeField]
	GameObject _waitingPanelParent;
	/// <summary>
	/// Holds the search countdown, which is shown only after the start-immediately delay is over.
	/// </summary>
	[SerializeField]
	GameObject _waitingParent;
	[SerializeField]
	UILabel _waitingTimerLabel;
	
	
	[SerializeField]
	WaitingArrowWithBlackout _levelRestrictionsWaiting;
	/// <summary>
	/// Checked means search restrictions are already removed; it mirrors the negation of
	/// ArenaModel.SearchRestrictionsExist.
	/// </summary>
	[SerializeField]
	CheckboxWith3States _removeRestrictionsCheckbox;
	
	
	[SerializeField]
	GameObject _battleSettingsParent;
	
	[SerializeField]
	UILabel _selectedBattleTypeLabel;
	[SerializeField]
	GameObject _selectingBattleTypeParent;

	[SerializeField]
	UILabel _playersInShownBattleCount;
	[SerializeField]
	GameObject _playersInShownBattleParent;
	[SerializeField]
	GameObject _minLevelForBetParent;
	[SerializeField]
	UILabel _minLevelForBetLabel;

	[SerializeField]
	UILabel _respawnYes;
	[SerializeField]
	UILabel _respawnNo;
	
	[SerializeField]
	GameObject _selectingBetParent;

	[SerializeField]
	ProductInfoView _selectedBet;
	[SerializeField]
	GameObject _betParent;
	/// <summary>
	/// Bet that is displayed and passed to CreateBattle. It is null when GetHighestBet finds no
	/// captain or no bet the captain's level allows.
	/// </summary>
	EntityContainer _shownBet = null;
	/// <summary>
	/// Minimum bet level written through ShowBet's out parameter. Before joining it is the smallest
	/// MinLevel over the shown type's bets, or int.MaxValue when the config has none. After joining
	/// it comes from the battle's bet. It is passed to every captain availability check.
	/// </summary>
	int _minLevelForBet = 0;

	/// <summary>
	/// Hidden during opponent search, where the waiting panel takes its place; otherwise it
	/// revalidates and redraws the selected battle type.
	/// </summary>
	void UpdateTopLowerPanelBattleSettings()
	{
		if (ArenaController.State == ArenaController.JoinedBattleState.SearchingOpponents)
		{
			_battleSettingsParent.SetActive(false);
		}
		else
		{
			_battleSettingsParent.SetActive(true);
			ShowSelectedBattleType();
		}
	}

	/// <summary>
	/// Runs every frame from Update as well as from UpdateView, so the countdown label stays
	/// current.
	/// </summary>
	void UpdateTopLowerPanelWaiting()
	{
		if (ArenaController.State != ArenaController.JoinedBattleState.SearchingOpponents)
		{
			_waitingPanelParent.SetActive(false);
		}
		else
		{
			_battleSettingsParent.SetActive(false);

			_waitingPanelParent.SetActive(true);
			// A negative server delay means the start-immediately countdown has ended, so the
			// search timer is shown; while the delay runs, the timer stays hidden.
			if (ArenaModel.StartImmediatelyDelayRemainingTime < 0)
			{
				long remainingMilliseconds;
				// With no configured start-immediately duration, the label counts up the time
				// since the search started; otherwise it counts down the time left before
				// start-immediately.
				if (ArenaController.StartImmediatelyDuration <= 0)
				{
					remainingMilliseconds = AppGlobalVariables.ServerTick - ArenaModel.StartSearching;
				}
				else
				{
					remainingMilliseconds = ArenaController.RemainingTimeBeforeStartImmediately;
				}
				
				remainingMilliseconds = MathHlp.Max(0, remainingMilliseconds);
				// Milliseconds to whole seconds, truncated, with negatives clamped to 0 first:
				// 2999 ms shows 2.
				int remainingSec = (int) (remainingMilliseconds * 0.001f);
				
				_waitingParent.SetActive(true);
				_waitingTimerLabel.text = remainingSec.ToString();
			}
			else
			{
				_waitingParent.SetActive(false);
			}
			
			
			//лимиты
			BattleTypeConfig config = ConfigAutoJoinBattle.GetBattleCreationConfig(ArenaModel.JoinedBattle.VsAlien, ArenaModel.JoinedBattle.Type);
			// The remove-restrictions checkbox is offered only when the joined battle's config
			// enables the extra mode.
			bool showCheckbox = (config != null && config.IsExtraModeEnabled );
			_removeRestrictionsCheckbox.gameObject.SetActive(showCheckbox);
			_removeRestrictionsCheckbox.Checked = !ArenaModel.SearchRestrictionsExist;
		}
		UpdateStartImmediatelyAndClose();
	}
	
	public void OnWaitingInfoPressed()
	{
	}
	
	/// <summary>
	/// Acts only while a joined battle is searching and still has restrictions; the checkbox is
	/// ticked only after the server reports success.
	/// </summary>
	public void OnDropLevelRestrictmentPressed()
	{
		if(ArenaModel.JoinedBattle == null)
		{
			return;
		}
		if(ArenaController.State != ArenaController.JoinedBattleState.SearchingOpponents)
		{
			return;
		}
		if(!ArenaModel.SearchRestrictionsExist)
		{
			return;
		}
		ArenaController.RemoveLevelRestrictions(delegate(bool success)
			{
				_levelRestrictionsWaiting.Hide();
				if(success)
				{
					_removeRestrictionsCheckbox.Checked = true;
				}
			});
		
	}
	
	/// <summary>
	/// The title follows the current tab's side. The description key is built from the battle
	/// type's string form, as ARENA_BATTLE_RESULT_&lt;type&gt;_DESCRIPTION.
	/// </summary>
	public void OnBattleTypeInfoPressed()
	{
		var titleKey = GetBattleModeTitleKey(ShownType, _shownTab != BattleTabs.PvP);
		string title = AstroLordsLocalization.getValue(titleKey);
		string description = AstroLordsLocalization.getValue("ARENA_BATTLE_RESULT_" + Entity.BattleTypeToString(ShownType) + "_DESCRIPTION");
		GeneralInfoPopup.Show(title, description, AtlasManager.BattleSymbolSpriteName);
	}

	public void OnRemoveRestrictionsInfoPressed()
	{
		var msg = AstroLordsLocalization.getValue("GAME_DOWNLOADING_NEW_CONTENT_13");
		PopUpController.Instance.showAlertWithMessageKey(msg);
	}
	
	public void OnNextBattleTypePressed()
	{
		ShiftBattleType(1);
	}

	public void OnPrevBattleTypePressed()
	{
		ShiftBattleType(-1);
	}

	/// <summary>
	/// A shown type that is missing from the list counts as index 0, so shift 1 then selects the
	/// second type and shift 0 the first. The new choice is also saved, because
	/// ShowSelectedBattleType saves it.
	/// </summary>
	void ShiftBattleType(int shift)
	{
		
		List<BattleType> availableTypes = GetSelectableBattleTypes(_shownTab);
		int selectedInd = availableTypes.IndexOf(ShownType);
		if(selectedInd == -1)
		{
			selectedInd = 0;
		}
		// Wraps in both directions. Example: 3 types, index 0, shift -1 gives (0 - 1 + 3) % 3 = 2.
		// An empty list leaves the shown type as it is.
		if (availableTypes.Count == 0)
		{
			return;
		}
		selectedInd = (selectedInd + shift + availableTypes.Count) % availableTypes.Count;

		SetShownBattleType(availableTypes[selectedInd]);
		ShowSelectedBattleType();
	}

	/// <summary>
	/// Joined: only the battle's own type. Training tab: only Training. Otherwise, the available
	/// non-Training types of the PvP or vs-aliens config, in the config's key enumeration order,
	/// which is the order ShiftBattleType cycles through.
	/// </summary>
	List<BattleType> GetSelectableBattleTypes(BattleTabs shownTab)
	{
		if (ArenaModel.JoinedBattle != null)
		{
			return new List<BattleType>(){ArenaModel.JoinedBattle.Type};		
		}
		if (shownTab == BattleTabs.Tranining)
		{
			return new List<BattleType>(){BattleType.Training};		
		}

		var allConfigs = ConfigAutoJoinBattle.GetBattleCreationConfigs(shownTab != BattleTabs.PvP);
		var allConfigTypes = allConfigs.Keys;
		List<BattleType> res = new List<BattleType>();
		foreach (var config in allConfigTypes)
		{
			if(allConfigs[config].IsAvailable == false)
			{
				continue;
			}
			
			//не выбираем битву на тренировке
			if(config == BattleType.Training)
			{
				continue;
			}
			
			res.Add(config);
		}

		return res;
	}

	/// <summary>
	/// Repairs ShownType in two steps: first the tab default, then the first selectable type if the
	/// default is not selectable either. The second step assumes the list holds at least one type.
	/// </summary>
	void ShowSelectedBattleType()
	{
		#region Проверка валидности показываемой битвы

		List<BattleType> selectableTypes = GetSelectableBattleTypes(_shownTab);
		if (!selectableTypes.Contains(ShownType))
		{
			SetShownBattleType(GetDefaultBattleModeForTab(_shownTab));
		}

		if (!selectableTypes.Contains(ShownType))
		{
			SetShownBattleType(selectableTypes[0]);
		}

		#endregion
		
		_selectedBattleTypeLabel.text = AstroLordsLocalization.getValue(GetBattleModeTitleKey(ShownType, _shownTab != BattleTabs.PvP));
		// The arrows for cycling types appear only when there is more than one choice.
		_selectingBattleTypeParent.SetActive(selectableTypes.Count > 1);

		UpdateStatistics();
		ShowRespawn();
		
		// Saving on every redraw keeps the stored PvP or PvE choice in step with any repair made
		// above.
		SaveShownBattleType();
	}

	/// <summary>
	/// With a bet shown, the players count comes from BattleStatisticManager, keyed by side, bet
	/// credits, type and the config's respawn mode, and the min-level hint is hidden. Without a
	/// bet, the hint shows the minimum captain level needed for one.
	/// </summary>
	void UpdateStatistics()
	{
		if (ArenaModel.JoinedBattle != null)
		{	// not do for already joined battles
			_playersInShownBattleParent.SetActive(false);
		}
		else
		{
			_playersInShownBattleParent.SetActive(false);
		
			if(_shownBet != null)
			{
				RespawnableMode respMode = ConfigAutoJoinBattle.GetBattleCreationConfig(_shownTab != BattleTabs.PvP, ShownType).RespMode;
				_playersInShownBattleCount.text = BattleStatisticManager.ReturnQuantity(_shownTab != BattleTabs.PvP, _shownBet.Credits, ShownType, respMode).ToString();
				_minLevelForBetParent.SetActive(false);
			}
		
			if(_shownBet == null)
			{
				_minLevelForBetParent.SetActive(true);
				_minLevelForBetLabel.text = AstroLordsLocalization.getValue("BATTLE_LOBBY_MIN_LEVEL_FOR_BET") + _minLevelForBet.ToString();
			}
			
		}
	}

	/// <summary>
	/// Only PvP and PvE store a type; the training tab's type is fixed and never saved.
	/// </summary>
	void SaveShownBattleType()
	{
		if (_shownTab == BattleTabs.PvP)
		{
			SettingsController.SetSetting(SettingsController.SettingsEnum.BattleLobbySelectedBattleModePvP, (int) ShownType);
		}
		else if (_shownTab == BattleTabs.PvE)
		{
			SettingsController.SetSetting(SettingsController.SettingsEnum.BattleLobbySelectedBattleModePvE, (int) ShownType);
		}
	}

	/// <summary>
	/// Maps a type and side to a localization key. TrainingTutorial and Duel use the same key on
	/// both sides, and any unlisted type, including None, falls back to ARENA_RANDOM.
	/// </summary>
	public static string GetBattleModeTitleKey(BattleType type, bool vsAliens)
	{
		switch (type)
		{
		case BattleType.BossFight:
			return "ARENA_BOSS_FIGHT";
		case BattleType.Training:
			if(!vsAliens)
			{
				return "ARENA_TRAINING";
			}
			return "ARENA_TRAINING_VS_ALIENS";
		case BattleType.TeamDeathMatch:
			if(!vsAliens)
			{
				return "ARENA_TEAM_DEATH_MATCH";
			}
			return "ARENA_TEAM_DEATH_MATCH_VS_ALIENS";
		case BattleType.TeamDeathMatch1:
			if(!vsAliens)
			{
				return "ARENA_TEAM_DEATH_MATCH1";
			}
			return "ARENA_TEAM_DEATH_MATCH1_VS_ALIENS";
		case BattleType.TeamDeathMatch2:
			if(!vsAliens)
			{
				return "ARENA_TEAM_DEATH_MATCH2";
			}
			return "ARENA_TEAM_DEATH_MATCH2_VS_ALIENS";
		case BattleType.TeamDeathMatch3:
			if(!vsAliens)
			{
				return "ARENA_TEAM_DEATH_MATCH3";
			}
			return "ARENA_TEAM_DEATH_MATCH3_VS_ALIENS";
		case BattleType.DeathMatch:
			if(!vsAliens)
			{
				return "ARENA_DEATH_MATCH";
			}
			return "ARENA_DEATH_MATCH_VS_ALIENS";
		case BattleType.TrainingTutorial:
			if(!vsAliens)
			{
				return "ARENA_TRAINING_TUTORIAL";
			}
			return "ARENA_TRAINING_TUTORIAL";
		case BattleType.Duel:
			if(!vsAliens)
			{
				return "ARENA_DUEL";
			}
			return "ARENA_DUEL";
		case BattleType.Quest:
			if(!vsAliens)
			{
				return "ARENA_QUEST";
			}
			return "ARENA_QUEST_VS_ALIENS";
		case BattleType.SmartTeamDeathMatch:
			if(!vsAliens)
			{
				return "ARENA_SMART_TEAM_DEATH_MATCH";
			}
			return "ARENA_SMART_TEAM_DEATH_MATCH_VS_ALIENS";
		default:
			break;	
		}
				
		return "ARENA_RANDOM";
	}
	
	/// <summary>
	/// Before joining, the respawn mode comes from the shown type's creation config; after joining,
	/// from the battle itself. A mode other than True or False hides both labels.
	/// </summary>
	void ShowRespawn()
	{
		RespawnableMode respMode;
		if (ArenaModel.JoinedBattle == null)
		{
			respMode = ConfigAutoJoinBattle.GetBattleCreationConfig(_shownTab != BattleTabs.PvP, ShownType).RespMode;
		}
		else
		{
			respMode = ArenaModel.JoinedBattle.Respawnable;
		}
		_respawnYes.gameObject.SetActive(respMode == RespawnableMode.True);
		_respawnNo.gameObject.SetActive(respMode == RespawnableMode.False);
	}

	
	public void OnNextBetPressed()
	{
		ShiftBet(1);
	}

	public void OnPrevBetPressed()
	{
		ShiftBet(-1);
	}

	/// <summary>
	/// No-op while no bet is shown. Bets are matched by their single-key quantity, because
	/// GetAvailableBets builds new containers on every call. The index wraps: 3 bets, index 2,
	/// shift 1 gives 0.
	/// </summary>
	void ShiftBet(int shift)
	{
		if(_shownBet == null)
		{
			return;
		}
		
		var allBets = GetAvailableBets();
		int selectedInd = -1;
		for (int i = 0; i < allBets.Count; i++)
		{
			if (allBets[i].ReturnQuantityIfOneKey() == _shownBet.ReturnQuantityIfOneKey())
			{
				selectedInd = i;
				break;
			}
		}
		AppUtils.Assert(selectedInd != -1, "Can shift bets, selected ind not found");
		
		selectedInd = (selectedInd + shift + allBets.Count) % allBets.Count;

		var nextBet = allBets[selectedInd];
		ShowBet(nextBet);
	}

	/// <summary>
	/// Stores the bet and refreshes _minLevelForBet through the out parameter. A null or empty bet
	/// is displayed as zero credits, and the bet arrows appear only when more than one bet is
	/// available.
	/// </summary>
	void ShowBet(EntityContainer bet)
	{
		_shownBet = bet;
		var allBets = GetAvailableBets(out _minLevelForBet);
		
		if (bet == null)
		{
			// The replacement is for display only; _shownBet stays null.
			bet = new EntityContainer(false);
		}

		if (_betParent != null)
		{
			_betParent.SetActive(true);	
		}

		if (bet == null || bet.IsEmpty)
		{
			_selectedBet.Init(EntityType.Credits, 0);
		}
		else
		{
			_selectedBet.Init(bet.ReturnQuantityTypeIfOneKey(), bet.ReturnQuantityIfOneKey());
		}
		_selectingBetParent.SetActive(allBets != null && allBets.Count > 1);
		
		UpdateStatistics();
	}

	/// <summary>
	/// Joined: the battle's own bet. Otherwise, the allowed bet with the largest quantity, where
	/// ties keep the earlier one; null when there is no captain or no allowed bet. Example: bets
	/// 100, 500 and 250 give 500.
	/// </summary>
	EntityContainer GetHighestBet()
	{
		if (ArenaModel.JoinedBattle != null)
		{
			return ArenaModel.JoinedBattle.Bet;
		}
		var availableBets = GetAvailableBets();
		if (availableBets == null)
		{
			return null;
		}
		
		EntityContainer res = null;
		foreach (var bet in availableBets)
		{
			int betQuantity = bet.ReturnQuantityIfOneKey();
			if (res == null || res.ReturnQuantityIfOneKey() < betQuantity)
			{
				res = bet;
			}
		}
		return res;
	}
	
	List<EntityContainer> GetAvailableBets()
	{
		int minLevelForBet;
		return GetAvailableBets(out minLevelForBet);
	}

	/// <summary>
	/// Not joined: one credits container per config bet whose MinLevel the captain has reached,
	/// while the out value becomes the smallest MinLevel over all bets, reachable or not. Example:
	/// bets at levels 5 and 10 with a level 7 captain give one bet and a minimum of 5. Joined: a
	/// one-item list with the battle's bet. Its minimum is the MinLevel of the config bet whose
	/// Amount equals the battle's credits, or 1 when there is no config or no owner name.
	/// </summary>
	List<EntityContainer> GetAvailableBets(out int minLevelForBet)
	{
		minLevelForBet = int.MaxValue;
		if (ArenaModel.JoinedBattle == null)
		{
			// When no captain matches the current id, the result is null, which GetHighestBet and
			// ShowBet treat as no bets.
			var captain = PlayerModel.CurrPlayer.GetGeneralById(ArenaModel.CurrentGeneralIdForBattle);
			if(captain == null)
			{
				return null;
			}
			var localConfig = ConfigAutoJoinBattle.GetBattleCreationConfig(_shownTab != BattleTabs.PvP, ShownType);
			var resList = new List<EntityContainer>();
			foreach (var bet in localConfig.Bets)
			{
				if(captain.level >= bet.MinLevel)
				{
					resList.Add(new EntityContainer(new Dictionary<EntityType, int>(){{EntityType.Credits, bet.Amount}}));
				}
				if(bet.MinLevel < minLevelForBet)
				{
					minLevelForBet = bet.MinLevel;
				}
			}
			return resList;
		}
		else
		{
			var existingConfig = ConfigAutoJoinBattle.GetBattleCreationConfig(ArenaModel.JoinedBattle.VsAlien, ArenaModel.JoinedBattle.Type);
			
			if(existingConfig != null && !string.IsNullOrEmpty(ArenaModel.JoinedBattle.OwnerName))
			{
				foreach (var bet in existingConfig.Bets)
				{
					if(bet.Amount == ArenaModel.JoinedBattle.Bet.Credits)
					{
						minLevelForBet = bet.MinLevel;
					}
				}
			}
			else
			{
				minLevelForBet = 1;
			}

			return new List<EntityContainer>(){ArenaModel.JoinedBattle.Bet};

		}
	}	
	#endregion

	[SerializeField]
	CaptainView _captain;
	[SerializeField]
	GameObject _selectCaptainParent;
	/// <summary>
	/// Side portraits filled by UpdateBackGenerals in the order shift -2, -1, +1, +2; they are
	/// indexed against four ids, so the list holds at most four.
	/// </summary>
	[SerializeField]
	List<UISprite> _backCaptains;
	/// <summary>
	/// First-seen local scale per portrait, so the quality scaling always starts from the original
	/// size.
	/// </summary>
	Dictionary<UISprite, Vector3> _backCaptainsBaseScales = new Dictionary<UISprite, Vector3>();

	[SerializeField]
	GameObject _playersListParent;
	[SerializeField]
	BattleLobbyPlayersView _playersViewDuel;
	[SerializeField]
	BattleLobbyPlayersView _playersViewShort;
	[SerializeField]
	BattleLobbyPlayersView _playersViewLong;

	//если показ перешёл в лист
	//и количество игроков уменьшилось - не показываем короткий список снова
    bool _longPlayersListShown = false;

	/// <summary>
	/// Not joined: the duel create button shows for Duel, otherwise the single or team create
	/// buttons, with the second flag off for Training or training-only players. Joined: Ready needs
	/// a player who is not ready, no search running, a lobby that is not Single and enough players
	/// for the battle's ready minimum, and in a duel both players. Unready shows while ready and
	/// not searching.
	/// </summary>
	void UpdateFooter()
	{
		if (ArenaModel.JoinedBattle == null)
		{
			bool showDuelCreate = ShownType == BattleType.Duel;
			_createDuelButtonParent.SetActive(showDuelCreate);
			if (showDuelCreate)
			{
				_createSingleOrTeamButtonParent.gameObject.SetActive(false);
			}
			else
			{
				_createSingleOrTeamButtonParent.gameObject.SetActive(true);	
				if (ShownType == BattleType.Training || _onlyTrainingAvailable)
				{
					_createSingleOrTeamButtonParent.SetVisible(true, false);
				}
				else
				{
					_createSingleOrTeamButtonParent.SetVisible(true, true);
				}
			}

			_readyButtonParent.SetActive(false);
			_unreadyButtonParent.SetActive(false);
		}
		else
		{
			_createDuelButtonParent.SetActive(false);
			_createSingleOrTeamButtonParent.gameObject.SetActive(false);
			var currPlayerInLobby = ArenaModel.GetCurrPlayerInLobby();
            
            bool isPlayerReady = currPlayerInLobby != null && currPlayerInLobby.IsReady;
            bool isSearching = ArenaController.State == ArenaController.JoinedBattleState.SearchingOpponents;
            
            bool showReady = !isPlayerReady && !isSearching;
            
            if (ArenaModel.JoinedBattle.LobbyType == PresetBattleModel.LobbyTypeEnum.Single)
            {
                showReady = false;
            }
            
            if (ArenaModel.PlayersCount < ArenaModel.JoinedBattle.MinTeamMembersForReady)
            {	// not enough players
				showReady = false;
            }
            
            if (ArenaModel.JoinedBattle.Type == BattleType.Duel && ArenaModel.PlayersCount < 2)// не кликабелен перед получением списка игроков
            {	// not enough players in duel
				showReady = false;
            }
            
            _readyButtonParent.SetActive(showReady);
            _unreadyButtonParent.SetActive(isPlayerReady && !isSearching);
		}
		
		UpdateStartImmediatelyAndClose();
		UpdateMinTeamSize();
		UpdateMaxPlayersInBattle();
	}

	/// <summary>
	/// While searching before start-immediately is sent, the button area is shown and the first
	/// blocking reason is marked, in this order: server countdown running, too few players (labels
	/// show the mode's MinTeamMembersForStart), not the owner. The disabled overlay shows whenever
	/// any reason applies. The close button is hidden during the countdown, in a Single lobby
	/// outside this state, and until the joined battle's players arrive. Example: countdown over,
	/// too few players, owner gives the min-team reason with the overlay on.
	/// </summary>
	void UpdateStartImmediatelyAndClose()
	{
		bool showCloseButton = true;
		
		long serverCountdown = -1;
		if (ArenaController.State == ArenaController.JoinedBattleState.SearchingOpponents && !ArenaModel.JoinedBattle.StartImmediatelySent)
		{	// can be pressed, or cuntdown, or other conditions			
			bool countdownEnded = true;
			string owner = string.Empty;
			if (ArenaModel.JoinedBattle != null)
			{
				serverCountdown = ArenaModel.StartImmediatelyDelayRemainingTime;
				countdownEnded = serverCountdown < 0;
				owner = ArenaModel.JoinedBattle.OwnerName;
			}
			
			if (!countdownEnded)
			{
				showCloseButton = false;
			}
			
			var currPlayerInLobby = ArenaModel.GetCurrPlayerInLobby();
			bool isOwner = currPlayerInLobby != null && currPlayerInLobby.IsOwner;
			
			bool enoughPlayersToStartImmediately = ArenaController.EnoughPlayersToStartImmediately();
			
			var visibleStartImmediatelyDisabled = true;
			var visibleStartImmediatelyCountdown = !countdownEnded && visibleStartImmediatelyDisabled;
			if (!countdownEnded)
			{	// no vievable or don't available - they are equally
				visibleStartImmediatelyDisabled = false;
			}

			_startImmediatelyButtonParent.SetActive(true);
			_startImmediatelyDisabledCountdownParent.SetActive(visibleStartImmediatelyCountdown);
			// Integer division happens before rounding, so 4500 ms shows 4.
			_startImmediatelyDisabledCountdownLabel.text = Mathf.RoundToInt(serverCountdown / 1000).ToString();

			bool visibleMinTeam = !enoughPlayersToStartImmediately && visibleStartImmediatelyDisabled;
			if (!enoughPlayersToStartImmediately)
			{	// no vievable or don't available - they are equally
				visibleStartImmediatelyDisabled = false;
			}
			if(!enoughPlayersToStartImmediately)
			{	// show teams
				var config = ArenaModel.JoinedBattle.AutoJoinConfig;
				AppUtils.Assert(config != null, "Autojoin battle config should exist if enoughPlayersToStartImmediately==false");
				// The mode config is picked by the negated restrictions flag, so removing
				// restrictions changes the minimum shown.
				var modeConfig = ArenaModel.JoinedBattle.AutoJoinConfig.GetModeConfig(!ArenaModel.SearchRestrictionsExist);
				AppUtils.Assert(modeConfig != null, "Autojoin battle modeConfig should exist if enoughPlayersToStartImmediately==false");
				foreach (var label in _startImmediatelyDisabledMinTeamLabels)
				{
					label.text = modeConfig.MinTeamMembersForStart.ToString();
				}
			}
			_startImmediatelyDisabledMinTeamParent.SetActive(visibleMinTeam);

			bool visibleNotOwner = !isOwner && visibleStartImmediatelyDisabled;
			if (!isOwner)
			{
				visibleStartImmediatelyDisabled = false;
			}
			_startImmediatelyDisabledNotOwnerParent.SetActive(visibleNotOwner);

			_startImmediatelyDisabledParent.SetActive(!visibleStartImmediatelyDisabled);
			
		}
		else
		{
			_startImmediatelyButtonParent.SetActive(false);
			if(ArenaModel.JoinedBattle != null && ArenaModel.JoinedBattle.LobbyType == PresetBattleModel.LobbyTypeEnum.Single)
			{
				showCloseButton = false;
			}
		}

		if (!ArenaModel.JoinedBattlePlayersReceived && ArenaModel.JoinedBattle != null)
		{
			showCloseButton = false;
		}
		_closeButtonParent.SetActive(showCloseButton);
	}
	
	/// <summary>
	/// Folds two checks into one callback: false at once if a captain alert was shown, otherwise
	/// the answer of the low-shells confirmation. A null onResponse is allowed.
	/// </summary>
	static void CheckCaptainReadyForBattle(Action<bool> onResponse, BattleType battleType, string battlePreset, int minLevelForBet)
	{
		if (ShowCaptainCantGetReadyIfNeeded(ArenaModel.CurrentGeneralIdForBattle, battleType, battlePreset, minLevelForBet))
		{
			//подтверждаем в обёртке
			if(onResponse != null)
			{
				onResponse(false);
			}
			return;
		}
		
		DoAfterShellsConfirmation(delegate(bool confirmed)
		{
			//подтверждаем в обёртке
			if (onResponse != null)
			{
				onResponse(confirmed);
			}
		});
	}

	/// <summary>
	/// Holds the preset name only for a joined Quest battle; in every other case it is an empty
	/// string, which the captain checks receive as no preset.
	/// </summary>
	public string JoinedBattlePreset
	{
		get
		{
			if (ArenaModel.JoinedBattle == null ||
				ArenaModel.JoinedBattle.Type != BattleType.Quest)
			{
				return string.Empty;
			}
			
			return ArenaModel.JoinedBattle.BattlePresetType;
		}
	}
	
	#region Single or Team create

	[SerializeField]
	TwoButtonsOrOneInCenter _createSingleOrTeamButtonParent;
	
	[SerializeField]
	WaitingArrowWithBlackout _toBattleWaiting;
	[SerializeField]
	WaitingArrowWithBlackout _toTeamBattleWaiting;

	/// <summary>
	/// Training-only players get a tutorial training with no shells confirmation. Everyone else
	/// confirms low shells first, then creates a battle with the shown type, bet and side, with
	/// false as the fourth argument. Either blocker is hidden whatever the outcome.
	/// </summary>
	public void ToBattlePressed()
	{
		//показали предупреждения - больше не обрабатываем
		if (ShowCaptainCantGetReadyIfNeeded(ArenaModel.CurrentGeneralIdForBattle, ShownType, JoinedBattlePreset, _minLevelForBet))
		{
			return;
		}
		
		if(_onlyTrainingAvailable)
		{
			_toBattleWaiting.ShowWaiting();
			ArenaController.CreateTutorialTraining(ArenaModel.CurrentGeneralIdForBattle, delegate(bool success)
			                               {
				_toBattleWaiting.Hide();
			});
		}
		else
		{
			DoAfterShellsConfirmation(
				delegate(bool confirmed)
				{
					if (!confirmed)
					{
						return;
					}
			
			_toBattleWaiting.ShowWaiting();
			ArenaController.CreateBattle(ShownType, _shownBet, _shownTab != BattleTabs.PvP, false, delegate(bool success)
			                               {
				_toBattleWaiting.Hide();
			});
				});
		}
	}

	/// <summary>
	/// Asks for confirmation only when the selected captain's ship reports a weapon-not-loaded
	/// warning; otherwise it answers true synchronously, so the continuation runs before this
	/// returns. It expects the current captain to exist and onResponse to be non-null.
	/// </summary>
	static void DoAfterShellsConfirmation(Action<bool> onResponse)
	{
		var battleLord = PlayerModel.CurrPlayer.GetGeneralById(ArenaModel.CurrentGeneralIdForBattle);
		if (battleLord.ship.WeaponNotLoadedWarning)
		{
			ConfirmationPopup.Show(
				delegate(bool confirmed)
					{
						onResponse(confirmed);
					},  //если подтвердили, продолжаем
				AstroLordsLocalization.getValue("BATTLE_LOBBY_FEW_SHELLS_CONFIRMATION"));
			
		}
		else
		{
			onResponse(true);
		}
	}

	/// <summary>
	/// Unlike ToBattlePressed, it skips the shells confirmation, always passes an empty preset and
	/// sends true as the fourth CreateBattle argument.
	/// </summary>
	public void ToTeamBattlePressed()
	{
		//показали предупреждения - больше не обрабатываем
		if (ShowCaptainCantGetReadyIfNeeded(ArenaModel.CurrentGeneralIdForBattle, ShownType, string.Empty, _minLevelForBet))
		{
			return;
		}
		
		_toTeamBattleWaiting.ShowWaiting();
		ArenaController.CreateBattle(ShownType, _shownBet, _shownTab != BattleTabs.PvP, true, delegate(bool success)
		{
			_toTeamBattleWaiting.Hide();
		});
	}
	#endregion
	
	#region Ready Unready
	[SerializeField]
	GameObject _readyButtonParent;
	[SerializeField]
	WaitingArrowWithBlackout _readyWaiting;

	[SerializeField]
	GameObject _readyTimerParent;
	
	[SerializeField]
	UILabel _readyTimerLabel;
	/// <summary>
	/// Server tick at which Ready was last sent; the cooldown in UpdateReadyWaiting counts from
	/// here, not from the response.
	/// </summary>
	long _lastReadySendingTime;
	/// <summary>
	/// While true, UpdateReadyWaiting leaves the timer alone until the server answers.
	/// </summary>
	bool _isWaitingReadyResponse = false;
	
	/// <summary>
	/// Only reachable with a joined battle, since it reads JoinedBattle.Type; the captain check and
	/// the shells confirmation must both pass before Ready is sent.
	/// </summary>
	public void OnReadyPressed()
	{
		if (ShowCaptainCantGetReadyIfNeeded(ArenaModel.CurrentGeneralIdForBattle, ArenaModel.JoinedBattle.Type, JoinedBattlePreset, _minLevelForBet))
		{
			return;
		}

		DoAfterShellsConfirmation(delegate(bool confirmed)
		{
			if(!confirmed)
			{
				return;
			}

			_lastReadySendingTime = AppGlobalVariables.ServerTick;
			_readyWaiting.ShowWaiting();
			_isWaitingReadyResponse = true;
			ArenaController.SendGetReady(ArenaModel.CurrentGeneralIdForBattle, OnReadyResponse);
		});
	}
	
	/// <summary>
	/// Opens the visible cooldown and redraws, so the footer swaps Ready for Unready.
	/// </summary>
	void OnReadyResponse()
	{
		_isWaitingReadyResponse = false;
		_readyWaiting.Hide();
		_readyTimerParent.SetActive(true);
		UpdateView();
	}
	
	/// <summary>
	/// Shows whole seconds left. Sent at tick 10000 with a 5000 ms interval and now at 12500, it
	/// shows 2500 / 1000 = 2; it hides once the value goes negative, so 0 shows for the last
	/// second.
	/// </summary>
	void UpdateReadyWaiting()
	{
		if(!_readyTimerParent.activeSelf || _isWaitingReadyResponse)
		{
			return;
		}
		
		long timeLeft = _lastReadySendingTime + ConfigGeneralVisualization.Instance.LobbyReadyPressingInterval - AppGlobalVariables.ServerTick;
		_readyTimerLabel.text = (timeLeft / 1000).ToString();

		if (timeLeft < 0)
		{
			_readyTimerParent.SetActive(false);
		}
	}

	[SerializeField]
	WaitingArrowWithBlackout _playSingleWaiting;
	/// <summary>
	/// Turns a joined lobby into a single battle with the same bet, type and side. They are
	/// captured before LeaveBattle so they survive the leave. The new battle is created with false
	/// as the fourth argument, and the lobby reopens for it only when creation succeeds; a failed
	/// leave hides the blocker and stops.
	/// </summary>
	public void OnPlaySinglePressed()
	{
		CheckCaptainReadyForBattle(
			delegate(bool confirmed)
			{
				//закрыли предупреждения
				if(!confirmed)
				{
					return;
				}
				//нормально, не закрыли, запускаем
				_playSingleWaiting.ShowWaiting();
				
				var currBet = ArenaModel.JoinedBattle.Bet;
				var currBattleType = ArenaModel.JoinedBattle.Type;
				bool withAliens = ArenaModel.JoinedBattle.VsAlien;
				ArenaController.LeaveBattle(ArenaModel.JoinedBattleId, delegate(bool left)
				{
					if(!left)
					{
						_playSingleWaiting.Hide();
						return;
					}
					
					ArenaController.CreateBattle(currBattleType, currBet, withAliens, false, delegate(bool created)
					{
						_playSingleWaiting.Hide();
						if (created)
						{
							ShowFromPresetBattle();
						}
					});
					
				});
			}, ArenaModel.JoinedBattle.Type, JoinedBattlePreset, _minLevelForBet);
	}
	
	[SerializeField]
	GameObject _unreadyButtonParent;
	[SerializeField]
	WaitingArrowWithBlackout _unreadyWaiting;
	
	public void OnUnreadyPressed()
	{
		_unreadyWaiting.ShowWaiting();
		ArenaController.SendGetUnready(OnUnreadyResponse);
	}
	
	/// <summary>
	/// If the battle is gone after unready, the lobby closes with a cannot-rejoin alert; in either
	/// case it redraws.
	/// </summary>
	void OnUnreadyResponse(bool success)
	{
		//если анреди была для выхода
		if(ArenaModel.JoinedBattle == null)
		{
			PopUpController.Instance.closePopup();
			PopUpController.Instance.showAlertWithMessageKey("UNREADY_BATTLE_FAIL_CANT_REJOIN");
		}
		_unreadyWaiting.Hide();
		
		UpdateView();
		//покажем кнопку ready
	}
	#endregion

	#region StartImmediately
	[SerializeField]
	GameObject _startImmediatelyButtonParent;
	[SerializeField]
	GameObject _startImmediatelyDisabledParent;
	[SerializeField]
	GameObject _startImmediatelyDisabledCountdownParent;
	[SerializeField]
	UILabel _startImmediatelyDisabledCountdownLabel;
	[SerializeField]
	GameObject _startImmediatelyDisabledMinTeamParent;
	[SerializeField]
	List<UILabel> _startImmediatelyDisabledMinTeamLabels;
	[SerializeField]
	GameObject _startImmediatelyDisabledNotOwnerParent;
	[SerializeField]
	WaitingArrowWithBlackout _startImmediatelyWaiting;
	
	//создание
	[SerializeField]
	GameObject _createDuelButtonParent;
	[SerializeField]
	WaitingArrowWithBlackout _toDuelWaiting;

	/// <summary>
	/// No captain availability check runs here, only the shells confirmation; true is passed as the
	/// fourth CreateBattle argument.
	/// </summary>
	public void ToDuelBattlePressed()
	{
		DoAfterShellsConfirmation(delegate(bool confirmed)
		{
			if (!confirmed)
			{
				return;
			}

			_toDuelWaiting.ShowWaiting();
			ArenaController.CreateBattle(ShownType, _shownBet, _shownTab != BattleTabs.PvP, true, delegate(bool success)
			{
				_toDuelWaiting.Hide();
			});
		});
	}

	public void StartImmediatelyPressed()
	{
		_startImmediatelyWaiting.ShowWaiting();
		ArenaController.StartImmediately(delegate(bool success)
		{
			_startImmediatelyWaiting.Hide();
		});
	}

	#endregion

	#region Close
	[SerializeField]
	GameObject _closeButtonParent;
	#endregion

	#region MinTeamSizeFooter
	[SerializeField]
	GameObject _minTeamSizeFooter;
	[SerializeField]
	GameObject _minTeamStartAlone;
	[SerializeField]
	UILabel _minteamSizeCount;
	[SerializeField]
	GameObject _minTeamNotEnough;
	#endregion
	#region Players list


	/// <summary>
	/// Only while joined. Duel always uses the duel view. Otherwise the short view is used up to
	/// ShortListMaxItemsCount players and the long view beyond. Once the long view is shown it
	/// stays for this opening, so with the default 6, going from 7 players to 5 keeps the long
	/// list. Only the active view is updated.
	/// </summary>
	void UpdatePlayersList()
	{
		bool showPlayersList = ShowPlayersList;
		_playersListParent.SetActive(showPlayersList);
		if (!showPlayersList)
		{
			return;
		}

		//выбирает, какой список показывать
		BattleLobbyPlayersView selectedPlayerView = null;
		if (ArenaModel.JoinedBattle.Type == BattleType.Duel)
		{
			selectedPlayerView = _playersViewDuel;
		}
		else if (ArenaModel.PlayersCount <= ShortListMaxItemsCount && !_longPlayersListShown)
		{
			selectedPlayerView = _playersViewShort;
		}
		else
		{
			selectedPlayerView = _playersViewLong;
			_longPlayersListShown = true;
		}
		_playersViewDuel.gameObject.SetActive(selectedPlayerView == _playersViewDuel);
		if (_playersViewDuel.gameObject.activeSelf)
		{
			_playersViewDuel.UpdateView();
		}
		_playersViewShort.gameObject.SetActive(selectedPlayerView == _playersViewShort);
		if (_playersViewShort.gameObject.activeSelf)
		{
			_playersViewShort.UpdateView();
		}
		_playersViewLong.gameObject.SetActive(selectedPlayerView == _playersViewLong);
		if (_playersViewLong.gameObject.activeSelf)
		{
			_playersViewLong.UpdateView();
		}
	}
	#endregion
	
	bool IsSearchingPlayers
	{
		get
		{
			return ArenaController.State == ArenaController.JoinedBattleState.SearchingOpponents;
		}
	}
	

	bool ShowDetailedCaptainView
	{
		get
		{
			return ArenaModel.JoinedBattle == null;
		}
	}
	
	bool ShowPlayersList
	{
		get
		{
			return ArenaModel.JoinedBattle != null;
		}
	}

	#region Lord select

	/// <summary>
	/// Only before joining. It rebinds the captain view when the selected id changed, shows the
	/// selection arrows when the player has more than one lord, and refreshes the side portraits.
	/// </summary>
	void UpdateDetailedCaptainView()
	{
		bool showCaptain = ShowDetailedCaptainView;
		_captain.gameObject.SetActive(showCaptain);
		if (!showCaptain)
		{
			return;
		}

		if (_captain.ShownCaptainId != ArenaModel.CurrentGeneralIdForBattle)
		{
			_captain.SetObservedCaptain(ArenaModel.CurrentGeneralForBattle);
		}
		_selectCaptainParent.SetActive(PlayerModel.CurrPlayer.OwnLords.Count > 1);
		UpdateBackGenerals();
	}

	public void OnNextCaptainPressed()
	{
			ShiftCaptain(1);
	}

	public void OnPrevCaptainPressed()
	{
		ShiftCaptain(-1);
	}

	/// <summary>
	/// Static so it works from outside the lobby; the view redraws only when a lobby is open.
	/// </summary>
	public static void ShiftCaptain(int shift)
	{
		var id = GetCaptainIdAtShift(shift);
		ArenaController.SetGeneralForBattle(id);
		if(Instance != null)
		{
			Instance.UpdateView();
		}
	}

	/// <summary>
	/// Wraps the index around the lord list. When the lord found is missing or not at a base, it
	/// retries with the shift moved one step further from zero (0 moves to -1). It gives up with -1
	/// once the shift's magnitude exceeds the lord count. Example: 4 lords, current at index 1,
	/// shift 1 tries index 2, then index 3 via shift 2, and so on.
	/// </summary>
	static long GetCaptainIdAtShift(int shift)
	{
		if (PlayerModel.CurrPlayer.OwnLords.Count == 0)
		{
			return -1;
		}
        
		int currInd = PlayerModel.CurrPlayer.GetGeneralInd(ArenaModel.CurrentGeneralIdForBattle);
		currInd = (currInd + shift + PlayerModel.CurrPlayer.OwnLords.Count) % PlayerModel.CurrPlayer.OwnLords.Count;

		LordInfo lordShift = PlayerModel.CurrPlayer.GetGeneralByInd(currInd);
		if (lordShift == null || lordShift.position.Type != BaseLordLocation.LordsPositionType.BASE)
		{
			if (Mathf.Abs(shift) > PlayerModel.CurrPlayer.OwnLords.Count)
			{	//если не найден не дефолтный лорд доступный лорд - дефолтный пришёл
				return -1;
			}

			return GetCaptainIdAtShift(shift > 0 ? shift + 1 : shift - 1);
		}
		return PlayerModel.CurrPlayer.GetGeneralByInd(currInd).Id;
	}

	/// <summary>
	/// Fetches the neighbours at -2, -1, +1 and +2 and blanks (-1) any slot that equals the current
	/// captain or repeats another slot. Example: two base lords, A current at index 0 and B: slots
	/// give A, B, B, A; the first and last equal A and the third repeats B, so only the -1 slot
	/// shows B.
	/// </summary>
	void UpdateBackGenerals()
	{
		if (_backCaptains == null)
		{
			return;
		}
        
		List<long> generalIds = new List<long>();
        
		// -2, -1, +1 , +2
		generalIds.Add(GetCaptainIdAtShift(-2));
		generalIds.Add(GetCaptainIdAtShift(-1));
		generalIds.Add(GetCaptainIdAtShift(1));
		generalIds.Add(GetCaptainIdAtShift(2));
        
		// validate: if 2 available - select -2, +1
		// if 3, select -2, +1 ,+2 etc.
		if (generalIds[0] == generalIds[1] || ArenaModel.CurrentGeneralIdForBattle == generalIds[0])//повторяется
		{
			generalIds[0] = -1;
		}
		if(ArenaModel.CurrentGeneralIdForBattle == generalIds[1]) //повторяется
		{
			generalIds[1] = -1;
		}
		
		if(AppUtils.ContainsCount(generalIds, generalIds[2]) > 1 || ArenaModel.CurrentGeneralIdForBattle == generalIds[2])
		{
			generalIds[2] = -1;
		}
		if(AppUtils.ContainsCount(generalIds, generalIds[3]) > 1 || ArenaModel.CurrentGeneralIdForBattle == generalIds[3])
		{
			generalIds[3] = -1;
		}
		
		for (int i = 0; i < _backCaptains.Count; i++)
		{
			if (generalIds[i] != -1)
			{
				_backCaptains[i].spriteName = AtlasManager.
					GetLordIconFullHeight(PlayerModel.CurrPlayer.GetGeneralById(generalIds[i]).type);
				_backCaptains[i].gameObject.SetActive(true);
				if (!_backCaptainsBaseScales.ContainsKey(_backCaptains[i]))
				{
					_backCaptainsBaseScales[_backCaptains[i]] = _backCaptains[i].transform.localScale;
				}
				if (QualityResourcesController.GetCurrResourceQualityInd() == 0)
				{
					// Doubles the portrait's original scale, so repeated refreshes keep the same size.
					_backCaptains[i].transform.localScale = _backCaptainsBaseScales[_backCaptains[i]] * 2;
				}
			}
			else
			{
				_backCaptains[i].gameObject.SetActive(false);
			}
		}
        
	}


	#endregion

	#region DebugSetMaxPlayersCountForList
	
	/// <summary>
	/// Changes the short-list limit for every lobby and redraws an open one; setting the same value
	/// does nothing.
	/// </summary>
	public static void DebugSetShortListMaxPlayers(int newVal)
	{
		if (ShortListMaxItemsCount == newVal)
		{
			return;
		}

		ShortListMaxItemsCount = newVal;
		if (Instance != null)
		{
			Instance.UpdateMidContent();
		}
	}
	#endregion

	/// <summary>
	/// Picks the first lord that passes the availability check with no battle type, no preset and
	/// the current min bet level. If none passes, it takes the first lord at all, and it logs an
	/// error only when the player has no lords.
	/// </summary>
	void SelectFirstAccessibleCaptain()
	{
		foreach (var lord in PlayerModel.CurrPlayer.OwnLords)
		{
			if (!CaptainDisabledAlert.UpdateCaptainAvailableStatus(lord, null, null, null, false, BattleType.None, string.Empty, _minLevelForBet))
			{
				continue;
			}
			ArenaController.SetGeneralForBattle(lord.Id);
			return;
		}
		foreach (var lord in PlayerModel.CurrPlayer.OwnLords)
		{
			ArenaController.SetGeneralForBattle(lord.Id);
			return;
		}
		Debug.LogError("Cant select captain, no captains exist");
	}


	public void OnEquipPressed()
	{
		if (ArenaModel.CurrentGeneralForBattle != null)
		{
			CaptainPopup.ShowPopup(ArenaModel.CurrentGeneralForBattle);
		}
	}

	/// <summary>
	/// Acts only while the lobby is open: closes every popup and shows why the player was removed.
	/// </summary>
	public static void OnPlayerRemovedFromBattle()
	{
		if (Instance == null)
		{
			return;
		}
		
		PopUpController.Instance.closeAllPopups();
		PopUpController.Instance.showAlertWithMessageKey("ARENA_REMOVE_FROM_BATTLEFIELD");
	}

	/// <summary>
	/// Shown only for a joined battle that is not searching, whose ready minimum is above 1 and
	/// whose players have arrived. The not-enough marker shows below the minimum (3 needed with 2
	/// present turns it on), and the start-alone hint only for auto-join battles.
	/// </summary>
	void UpdateMinTeamSize()
	{
		if (ArenaModel.JoinedBattle == null || ArenaController.State == ArenaController.JoinedBattleState.SearchingOpponents)
		{
			_minTeamSizeFooter.SetActive(false);
			return;
		}

		int minTeam = ArenaModel.JoinedBattle.MinTeamMembersForReady;
		if (minTeam <= 1 || !ArenaModel.JoinedBattlePlayersReceived)
		{
			_minTeamSizeFooter.SetActive(false);
			return;
		}

		_minTeamSizeFooter.SetActive(true);
		_minteamSizeCount.text = minTeam.ToString();
		_minTeamNotEnough.SetActive(ArenaModel.PlayersCount < minTeam);
		
		bool isAutoJoin = ArenaModel.JoinedBattle.AutoJoinConfig != null && ArenaModel.JoinedBattle.Type != BattleType.Duel;//по идее,
		//в дуэли не может быть, но на всякий случай
		_minTeamStartAlone.SetActive(isAutoJoin);
	}
	#region MaxPlayersInBattle
	[SerializeField]
	GameObject _maxPlayersInBattleParent;
	[SerializeField]
	UILabel _waitingReadyOfCountPlayers;
	#endregion
	
	/// <summary>
	/// For a Battle lobby with at least two players that is not a Quest, and only while nobody is
	/// in battle or dead, it counts loading and ready players. The label shows how many loading
	/// players still fit: capacity, chosen by boss-fight and tritium flags, minus ready, capped by
	/// loading. Example: capacity 8, 6 ready and 3 loading give min(2, 3) = 2; a result of 0 or
	/// less hides it.
	/// </summary>
	void UpdateMaxPlayersInBattle()
	{
		if (ArenaModel.JoinedBattle == null || ArenaModel.JoinedBattle.LobbyType != PresetBattleModel.LobbyTypeEnum.Battle || 
			ArenaModel.PlayersCount <= 1 || ArenaModel.JoinedBattle.Type == BattleType.Quest)
		{
			_maxPlayersInBattleParent.SetActive(false);
			return;
		}
	   
		int loading = 0;
		int ready = 0;
		foreach (BattleLobbyPlayerModel player in ArenaModel.Players)
		{
			if (player.Status == BattleLobbyPlayerModel.StatusInBattle.InBattle || player.Status == BattleLobbyPlayerModel.StatusInBattle.Dead)
			{
				_maxPlayersInBattleParent.SetActive(false);
				return;
			}
		   
			if (player.Status == BattleLobbyPlayerModel.StatusInBattle.Loading)
			{
				++loading;
			}
			if (player.Status == BattleLobbyPlayerModel.StatusInBattle.Ready)
			{
				++ready;
			}
		}
	   
		if (loading == 0)
		{
			_maxPlayersInBattleParent.SetActive(false);
			return;
		}
		
		bool hasTritiumBets = ArenaModel.JoinedBattle.Bet.Tritium > 0 || ArenaModel.JoinedBattle.Reward.Tritium > 0;
		int maxPlayers = ConfigGeneralVisualization.Instance.GetMaxPlayersInBattle(ArenaModel.JoinedBattle.Type == BattleType.BossFight, hasTritiumBets) - ready;
		
		int waiting = Mathf.Min(maxPlayers, loading);
		
		_maxPlayersInBattleParent.SetActive(waiting > 0);
		
		_waitingReadyOfCountPlayers.text = waiting.ToString();
	}
	
#region BonusBattleType
	/// <summary>
	/// Bonus features are enabled only after InitBonusBattleType has built the buffable tables.
	/// </summary>
	bool AllowedToShowBonusBattleType
	{
		get {
			return _rewardBuffables != null;
		}
	}
	/// <summary>
	/// One reward and one experience probe per BattleType value, each with base 1 and a predicate
	/// for that type, used to test which timed buffs apply to a type.
	/// </summary>
	Dictionary<BattleType, BuffableInt> _rewardBuffables;
	Dictionary<BattleType, BuffableInt> _experianceBuffables;
		
	/// <summary>
	/// Null for training-only players; otherwise the tables are indexed directly, so
	/// InitBonusBattleType must have built them.
	/// </summary>
	public BuffableInt GetBonusBattleBuffable(BattleType type, bool rewardOrExperiance)
	{
		if (_onlyTrainingAvailable)
		{
			return null;
		}

		if(rewardOrExperiance)
		{
			return _rewardBuffables[type];
		}
		return _experianceBuffables[type];
	}

	/// <summary>
	/// Skipped for training-only players, while the promo hideable is locked, or in an invitation
	/// Battle lobby. Otherwise it builds the probe tables and looks for a bonus type. If one
	/// exists, the promo opens and the tab moves to whichever tab offers that type, trying PvE
	/// before PvP when BonusBattleTypeIsWithAliens is set and PvP first otherwise, with training as
	/// a last resort. Without a bonus, the promo is marked closed.
	/// </summary>
	void InitBonusBattleType()
	{
		if (_onlyTrainingAvailable || !TutorialHideableButtonsModel.IsHideableUnblocked(TutorialHideableForPromoBattle))
		{
			return;
		}
		//пригласительная битва
		if (ArenaModel.JoinedBattle != null && ArenaModel.JoinedBattle.LobbyType == PresetBattleModel.LobbyTypeEnum.Battle)
		{
			return;
		}

		_rewardBuffables = new Dictionary<BattleType, BuffableInt>();
		_experianceBuffables = new Dictionary<BattleType, BuffableInt>();
		foreach (BattleType type in System.Enum.GetValues(typeof(BattleType)))
		{
			_rewardBuffables.Add(type, new BuffableInt(1, "REWARD", PlayerModel.CurrPlayer.Id, new PredicatesCollection().AddBattleType(type)));
			_experianceBuffables.Add(type, new BuffableInt(1, "EXPERIENCE", PlayerModel.CurrPlayer.Id, new PredicatesCollection().AddBattleType(type)));
		}

		var bonusType = GetBonusBattleType();
		if (bonusType != BattleType.None)
		{
			_bonusAdClosed = false;
			ShownType = bonusType;
			if (ConfigGeneralVisualization.Instance.BonusBattleTypeIsWithAliens)
			{
				if (GetSelectableBattleTypes(BattleTabs.PvE).Contains(ShownType))
				{
					_shownTab = BattleTabs.PvE;
				}
				else if (GetSelectableBattleTypes(BattleTabs.PvP).Contains(ShownType))
				{
					_shownTab = BattleTabs.PvP;
				}
				else
				{
					_shownTab = BattleTabs.Tranining;
				}
			}
			else
			{
				if (GetSelectableBattleTypes(BattleTabs.PvP).Contains(ShownType))
				{
					_shownTab = BattleTabs.PvP;
				}
				else if (GetSelectableBattleTypes(BattleTabs.PvE).Contains(ShownType))
				{
					_shownTab = BattleTabs.PvE;
				}
				else
				{
					_shownTab = BattleTabs.Tranining;
				}
			}
		}
		else
		{
			_bonusAdClosed = true;
		}
	}

	/// <summary>
	/// The first BattleType in enum order that has any current timed buff wins; the result is None
	/// when the tables are missing or in an invitation lobby.
	/// </summary>
	BattleType GetBonusBattleType()
	{
		if (!AllowedToShowBonusBattleType)
		{
			return BattleType.None;
		}
		//пригласительная битва
		if (ArenaModel.JoinedBattle != null && ArenaModel.JoinedBattle.LobbyType == PresetBattleModel.LobbyTypeEnum.Battle)
		{
			return BattleType.None;
		}
		//ищем "лучший" бонус - самый первый
		foreach (BattleType type in System.Enum.GetValues(typeof(BattleType)))
		{
			if (GetTimedBuffsFor(type) != null)
			{
				return type;
			}
		}
		return BattleType.None;
	}

	/// <summary>
	/// Collects timed buffs active at the server tick that apply to the type's reward or experience
	/// probe. It returns null rather than an empty list when none apply or for training-only
	/// players, and GetBonusBattleType tests for that null.
	/// </summary>
	public IEnumerable<Buff> GetTimedBuffsFor(BattleType type)
	{
		List<Buff> res = null;
		if (_onlyTrainingAvailable)
		{
			return res;
		}
		IEnumerable<Buff> allBuffs = ConfigTimedBuffs.GetBuffsForTime(AppGlobalVariables.ServerTick);

		foreach (Buff buff in allBuffs)
		{
			if(buff.AppliesTo(_rewardBuffables[type]) || buff.AppliesTo(_experianceBuffables[type]))
			{
				if (res == null)
				{
					res = new List<Buff>();
				}
				res.Add(buff);
			}
		}
		return res;
	}

	[SerializeField]
	BattleLobbyBonusBattleView _bonusPromoView;
	bool _bonusAdClosed = false;
	/// <summary>
	/// Dismisses the promo for this opening and returns to the saved tab, whose own default type
	/// ShowTab then shows.
	/// </summary>
	public void OnCloseBonusAdPressed()
	{
		_bonusAdClosed = true;
		_shownTab = GetDefaultBattleTab();
		UpdateView();
	}

	/// <summary>
	/// The promo is visible only while the shown type is still the bonus type and it has not been
	/// closed.
	/// </summary>
	void UpdateBonusBattleTypeAd()
	{
		if (_bonusAdClosed || ShownType != GetBonusBattleType() ||
			ArenaController.State == ArenaController.JoinedBattleState.SearchingOpponents)
		{ //не показываем в середине поиска, иначе список зачитается
			_bonusPromoView.gameObject.SetActive(false);
			return;
		}
		_bonusPromoView.gameObject.SetActive(true);
		_bonusPromoView.Show(ShownType);
	}
	#endregion
	
	//с показом попапов капитанов
	//продолжаем, если возможно присоединиться к игре
	private static bool ShowCaptainCantGetReadyIfNeeded(long currentGeneralIdForBattle, BattleType battleType, string battlePreset, int minLevelForBet)
	{
		LordInfo lord = PlayerModel.CurrPlayer.GetGeneralById(currentGeneralIdForBattle);
		CaptainDisabledAlert.Cause cause;
		bool canBePlayed = CaptainDisabledAlert.GetCaptainAvailableForBattle(lord, false, battleType, battlePreset, minLevelForBet, out cause);
		
		if (!canBePlayed)
		{
			if (cause != CaptainDisabledAlert.Cause.StarbaseOff)
			{
				//показываем самый левый cause
				PopUpController.Instance.showAlertWithMessageKey(CaptainDisabledAlert.CauseToLocalizationKey(cause));
			}
			else
			{
				BaseView2.ShowEnableStarbaseIfDisabled(lord.position.BaseId);
			}

		}


		return !canBePlayed;
	}
}
