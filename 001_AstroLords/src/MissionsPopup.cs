/*
 * Shows the shown player's missions as a filtered, sorted list of headers plus a details pane for
 * one mission. OnEnable reads the saved type and status filters, fills both drop-down lists, and
 * subscribes to mission changes and to the sort view. Any filter, sort or mission change rebuilds
 * _shownMissions through UpdateFilters and then redraws the list through UpdateView. The type and
 * status filters, the sort order and the selected mission id are kept as fields and shared by
 * these steps. Finished missions of the selected types can be deleted in one step after a
 * confirmation.
 */
using AstroLords.Domain.Missions;
using AstroLords.Observers;
using AstroLords.Player;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Only one popup is reachable through Instance at a time; OnEnable sets it and OnDisable clears
/// it.
/// </summary>
public class MissionsPopup : MonoBehaviour, IObserver
{
	/// <summary>
	/// Index of the header list in both the content slider and the tab buttons; DetailsTabInd is
	/// the index of the details pane.
	/// </summary>
	private const int HeadersTabInd = 0;
	private const int DetailsTabInd = 1;

	[SerializeField]
	private MissionsSortView _sorting;

	[SerializeField]
	private UIDraggablePanel _headersPanel;

	[SerializeField]
	private UIGrid _headersGrid;

	[SerializeField]
	private MissionView2 _headerPrefab;

	[SerializeField]
	private int _pageSize = 6;

	[SerializeField]
	private UISprite _startScrollHlp;

	[SerializeField]
	private UISprite _endScrollHlp;

	[SerializeField]
	private GameObject _backToHeadersButton;

	[SerializeField]
	private PopupListWithIcons _missionTypeSelection;

	[SerializeField]
	private PopupListWithIcons _missionStatusSelection;

	[SerializeField]
	private GameObject _noHeadersParent;

	/// <summary>
	/// Header views that the endless scroll helpers create and reuse for the visible rows of
	/// _shownMissions.
	/// </summary>
	private List<MissionView2> _headers = new List<MissionView2>();

	/// <summary>
	/// First shown row, passed by ref so the scroll helpers can move it; reset to 0 each time the
	/// popup is enabled.
	/// </summary>
	private int _currOffset;

	/// <summary>
	/// Missions passing both filters, in sort order; rebuilt from scratch by UpdateFilters.
	/// </summary>
	private List<MissionInfo> _shownMissions = new List<MissionInfo>();

	private MissionStatusFilter _shownStatus;
	private MissionTypeFilter _shownType;

	/// <summary>
	/// These lists run parallel to the drop-down items, so a selected index maps back to its filter
	/// value.
	/// </summary>
	private List<MissionTypeFilter> _missionTypes;
	private List<MissionStatusFilter> _missionStatuses;
	private List<string> _missionTypeTexts;

	/// <summary>
	/// Player whose mission event was subscribed to in OnEnable, kept so OnDisable removes the
	/// handler from that same player.
	/// </summary>
	private PlayerModel _observerPlayer;

	[SerializeField]
	private UILabel _currentMissionsCountAndCap;

	[SerializeField]
	private UILabel _finishedMissionsCountAndCap;

	[SerializeField]
	private ContentSlider _slider;

	[SerializeField]
	private TabButtonsView _tabsView;

	[SerializeField]
	private MissionView2 _details;

	private bool _detailsShown;
	/// <summary>
	/// Only the id is stored; the mission is looked up again on each refresh, so the pane shows the
	/// current state of that mission.
	/// </summary>
	private string _detailsMission;

	[SerializeField]
	private WaitingArrowWithBlackout _removeWaiting;

	public static MissionsPopup Instance { get; private set; }

	/// <summary>
	/// Each named type is one bit, so several can be combined; All (255) sets all eight bits and
	/// None matches no mission.
	/// </summary>
	[Flags]
	public enum MissionTypeFilter
	{
		None,
		Allies = 1,
		Explorations = 2,
		IncomingAttaks = 4,
		MyAttacks = 8,
		Espionage = 0x10,
		PirateRaid = 0x20,
		Helps = 0x40,
		Movements = 0x80,

		All = 255
	}

	private enum MissionStatusFilter
	{
		All,
		Current,
		Finished
	}

	#region API

	/// <summary>
	/// Opens the popup on the header list with no mission selected.
	/// </summary>
	public static void Show()
	{
		Show(null);
	}

	public static void Show(MissionInfo mission)
	{
		// The slider is first reset to the headers tab, so a reopened popup does not keep the
		// details tab from last time; a given mission then switches it to details.
		MissionsPopup popup = PopUpController.Instance.showPopUp("Missions/MissionsPopup").GetComponent<MissionsPopup>();

		if (popup._slider != null) {
			popup._slider.ShowContentInstantly(HeadersTabInd);
		}
		if (mission != null) {
			popup.OnDetailsPressed(mission.id);
		}
	}

	public void OnClosePressed()
	{
		PopUpController.Instance.closePopup();
	}
	#endregion

	#region Scroll Popup
	/// <summary>
	/// Status filter: Current keeps unfinished missions, Finished keeps finished ones, and All
	/// keeps every mission.
	/// </summary>
	private static bool MissionShouldBeShown(MissionInfo mission, MissionStatusFilter shownStatus)
	{
		switch (shownStatus) {
			case MissionStatusFilter.Current:
				if (mission.IsFinished) {
					return false;
				}
				break;
			case MissionStatusFilter.Finished:
				if (mission.IsFinished == false) {
					return false;
				}
				break;
		}
		return true;
	}

	/// <summary>
	/// A mission passes if it fits any selected type bit, so a mission can fall under more than one
	/// type. For example, with Allies and MyAttacks set (9), an own attack mission passes through
	/// the MyAttacks check even when it is not a UNION mission.
	/// </summary>
	private static bool MissionShouldBeShown(MissionInfo mission, MissionTypeFilter shownType)
	{
		if ((shownType & MissionTypeFilter.Allies) != 0 && mission.accessory == MissionAccessory.UNION) {
			return true;
		}
		if ((shownType & MissionTypeFilter.Espionage) != 0) {
			if (mission.type == MissionType.ESPIONAGE || mission.type == MissionType.SPIES_EVACUATION) {
				return true;
			}
		}
		if ((shownType & MissionTypeFilter.Explorations) != 0 && mission.type == MissionType.EXPLORATION) {
			return true;
		}
		if ((shownType & MissionTypeFilter.Helps) != 0) {
			if ((mission as SupportMissionInfo) != null) {
				return true;
			}
			if (mission.type == MissionType.COUNTER_ESPIONAGE_ON_ALLY) {
				return true;
			}
		}
		if ((shownType & MissionTypeFilter.IncomingAttaks) != 0 && mission.accessory == MissionAccessory.INCOMING_ATTACK) {
			return true;
		}
		if ((shownType & MissionTypeFilter.Movements) != 0) {
			if (mission.type == MissionType.LORDS_RELOCATION || mission.type == MissionType.CYBORGS_TRANSPORTATION) {
				return true;
			}
		}
		if ((shownType & MissionTypeFilter.MyAttacks) != 0 && mission.accessory == MissionAccessory.OWN) {
			// My attacks count only own missions that are attack or empty-asteroid capture
			// missions; other own missions do not pass here.
			if (mission as AttackMissionInfo != null || mission as CaptureEmptyAsteroidInfo != null) {
				return true;
			}
		}
		// The pirate raid bit matches missions whose type is MissionType.NONE.
		if ((shownType & MissionTypeFilter.PirateRaid) != 0 && mission.type == MissionType.NONE) {
			return true;
		}
		return false;
	}

	private bool MissionShouldBeShown(MissionInfo mission)
	{
		return MissionShouldBeShown(mission, _shownType) && MissionShouldBeShown(mission, _shownStatus);
	}

	/// <summary>
	/// Recounts from the shown player's mission list on every call, so the drop-down counts reflect
	/// the list at the time they are read.
	/// </summary>
	private static int GetMissionsCount(MissionTypeFilter typeFilter, MissionStatusFilter statusFilter)
	{
		int count = 0;
		foreach (MissionInfo mission in BaseView2.ShownPlayer.Missions.getMissions) {
			if (MissionShouldBeShown(mission, statusFilter) && MissionShouldBeShown(mission, typeFilter)) {
				count++;
			}
		}
		return count;
	}

	/// <summary>
	/// Setup order matters: the filters must be read before the drop-down counts and selected
	/// indices are built, and _sorting.Init must run before UpdateFilters, because the sort
	/// comparer reads the sort type and direction.
	/// </summary>
	private void OnEnable()
	{
		Instance = this;

		if (_headerPrefab != null) {
			_headerPrefab.gameObject.SetActive(false);
		}

		// The header prefab is deactivated first so that the template itself never shows up as a
		// row.
		_observerPlayer = BaseView2.ShownPlayer;
		_observerPlayer.Missions.OnMissionsChange += OnMissionChanged;

		_currOffset = 0;

		// Types and statuses
		_shownType = (MissionTypeFilter)SettingsController.GetSettingInt(SettingsController.SettingsEnum.MissionsTypesFilter);
		// The saved settings are cast straight to the enums, so a stored value outside the enum
		// ranges is carried into the filters unchanged.
		_shownStatus = (MissionStatusFilter)SettingsController.GetSettingInt(SettingsController.SettingsEnum.MissionsStatusFilter);

		// Types
		List<string> typeAtlases = new List<string>();
		// Each count is a delegate evaluated later. The type entries are paired with the status
		// filter captured here, and the status entries with the type filter captured here, so
		// later filter changes do not change those pairings.
		List<System.Func<string>> missionCounts = new List<Func<string>>();
		_missionTypeTexts = new List<string>();
		_missionTypes = new List<MissionTypeFilter>();

		// Add All type.
		_missionTypes.Add(MissionTypeFilter.All);
		typeAtlases.Add(string.Empty);
		_missionTypeTexts.Add(AstroLordsLocalization.getValue("ALL"));
		AddMissionTypeCount(missionCounts, MissionTypeFilter.All, _shownStatus);

		// Add Allies type.
		_missionTypes.Add(MissionTypeFilter.Allies);
		typeAtlases.Add(AtlasManager.GetMissionTypePicName(MissionType.EXPLORATION));
		_missionTypeTexts.Add(AstroLordsLocalization.getValue("MISSIONS_ALLIES"));
		AddMissionTypeCount(missionCounts, MissionTypeFilter.Allies, _shownStatus);

		// Add Expl type.
		_missionTypes.Add(MissionTypeFilter.Explorations);
		typeAtlases.Add(AtlasManager.GetMissionTypePicName(MissionType.EXPLORATION));
		_missionTypeTexts.Add(AstroLordsLocalization.getValue("EXPLORATION"));
		AddMissionTypeCount(missionCounts, MissionTypeFilter.Explorations, _shownStatus);

		// Add Incoming attacks type.
		_missionTypes.Add(MissionTypeFilter.IncomingAttaks);
		typeAtlases.Add(AtlasManager.GetMissionTypePicName(MissionType.ROBBERY));
		_missionTypeTexts.Add(AstroLordsLocalization.getValue("INCOMING_ATTACKS"));
		AddMissionTypeCount(missionCounts, MissionTypeFilter.IncomingAttaks, _shownStatus);

		// Add Plr attacks type.
		_missionTypes.Add(MissionTypeFilter.MyAttacks);
		typeAtlases.Add(AtlasManager.GetMissionTypePicName(MissionType.ROBBERY));
		_missionTypeTexts.Add(AstroLordsLocalization.getValue("MY_ATTACKS"));
		AddMissionTypeCount(missionCounts, MissionTypeFilter.MyAttacks, _shownStatus);

		// Add Espionage type.
		_missionTypes.Add(MissionTypeFilter.Espionage);
		typeAtlases.Add(AtlasManager.GetMissionTypePicName(MissionType.ESPIONAGE));
		_missionTypeTexts.Add(AstroLordsLocalization.getValue("ESPIONAGE"));
		AddMissionTypeCount(missionCounts, MissionTypeFilter.Espionage, _shownStatus);

		// Add Pirate raid type.
		_missionTypes.Add(MissionTypeFilter.PirateRaid);
		typeAtlases.Add(AtlasManager.GetMissionTypePicName(MissionType.PIRATE_RAID));
		_missionTypeTexts.Add(AstroLordsLocalization.getValue("PIRATE_RAID"));
		AddMissionTypeCount(missionCounts, MissionTypeFilter.PirateRaid, _shownStatus);

		// Add Helps type.
		_missionTypes.Add(MissionTypeFilter.Helps);
		typeAtlases.Add(AtlasManager.GetMissionTypePicName(MissionType.ATTACK_ASSISTANCE));
		_missionTypeTexts.Add(AstroLordsLocalization.getValue("MISSIONS_HELPS"));
		AddMissionTypeCount(missionCounts, MissionTypeFilter.Helps, _shownStatus);

		// Add Movements type.
		_missionTypes.Add(MissionTypeFilter.Movements);
		typeAtlases.Add(AtlasManager.GetMissionTypePicName(MissionType.CYBORGS_TRANSPORTATION));
		_missionTypeTexts.Add(AstroLordsLocalization.getValue("MISSIONS_MOVEMENTS"));
		AddMissionTypeCount(missionCounts, MissionTypeFilter.Movements, _shownStatus);

		// The selected index is the position of the saved type among the single entries added
		// above.
		_missionTypeSelection.SetItems(typeAtlases, null, _missionTypeTexts, missionCounts, _missionTypes.IndexOf(_shownType));

		// Statuses
		List<string> statusAtlases = new List<string>();
		List<string> statusNames = new List<string>();
		missionCounts = new List<Func<string>>();
		_missionStatuses = new List<MissionStatusFilter>();

		// Add All status.
		_missionStatuses.Add(MissionStatusFilter.All);
		statusAtlases.Add(string.Empty);
		statusNames.Add(AstroLordsLocalization.getValue("ALL"));
		AddMissionTypeCount(missionCounts, _shownType, MissionStatusFilter.All);

		// Add Current status.
		_missionStatuses.Add(MissionStatusFilter.Current);
		statusAtlases.Add(string.Empty);
		statusNames.Add(AstroLordsLocalization.getValue("CURRENT"));
		AddMissionTypeCount(missionCounts, _shownType, MissionStatusFilter.Current);

		// Add Finished status.
		_missionStatuses.Add(MissionStatusFilter.Finished);
		statusAtlases.Add(string.Empty);
		statusNames.Add(AstroLordsLocalization.getValue("FINISHED"));
		AddMissionTypeCount(missionCounts, _shownType, MissionStatusFilter.Finished);

		if (_missionStatusSelection != null) {
			// The status list is optional; OnFilterChanged checks the same field to decide how
			// filters are read.
			_missionStatusSelection.SetItems(statusAtlases, null, statusNames, missionCounts, _missionStatuses.IndexOf(_shownStatus));
		}

		// Registering as an observer makes a sort change call UpdateData, which re-sorts and
		// redraws the list.
		_sorting.AddObserver(this);
		_sorting.Init();

		UpdateCounts();
		UpdateFilters();
		UpdateView();
	}

	private static void AddMissionTypeCount(List<Func<string>> counts, MissionTypeFilter typeFilter, MissionStatusFilter statusFilter)
	{
		// Filter values are copied into the lambda, so each count keeps the pair it was created
		// with.
		counts.Add(() => GetMissionsCount(typeFilter, statusFilter).ToString());
	}

	private void OnDisable()
	{
		_sorting.RemoveObserver(this);
		// The handler is removed from the stored player, not from BaseView2.ShownPlayer, so it is
		// taken off the same Missions object it was added to even if the shown player has changed.
		_observerPlayer.Missions.OnMissionsChange -= OnMissionChanged;
		_observerPlayer = null;

		_shownMissions.Clear();

		Instance = null;
	}

	/// <summary>
	/// Redraws the details pane if it is open, then fills the header rows from _shownMissions
	/// starting at _currOffset, _pageSize rows at a time.
	/// </summary>
	private void UpdateView()
	{
		if (_detailsShown) {
			UpdateDetailsView();
		}

		AppUtils.UpdateEndlessScrollItems<MissionInfo, MissionView2>(_shownMissions, _headers,
			(MissionInfo model, MissionView2 view) =>
			{
				// Each row gets its 1-based position in the filtered, sorted list, found by a
				// linear search of that list.
				view.Show(model, _shownMissions.IndexOf(model) + 1);
			},
			_headerPrefab, _headersPanel, _headersGrid, ref _currOffset, _pageSize, true, _startScrollHlp, _endScrollHlp);

		// The empty-list placeholder shows only when no mission passes the filters.
		if (_noHeadersParent != null) {
			_noHeadersParent.SetActive(_shownMissions.Count == 0);
		}
	}

	private void Update()
	{
		UpdateHeaders();
	}

	/// <summary>
	/// Runs every frame so the endless scroll can follow dragging of the panel; unlike UpdateView,
	/// it does not pass the start and end scroll sprites.
	/// </summary>
	private void UpdateHeaders()
	{
		AppUtils.UpdateEndlessScroll<MissionInfo, MissionView2>(_shownMissions, _headers,
			(MissionInfo model, MissionView2 view) =>
			{
				view.Show(model, _shownMissions.IndexOf(model) + 1);
			},
			_headerPrefab, _headersPanel, _headersGrid, ref _currOffset, _pageSize, true);
	}

	/// <summary>
	/// With a status list, both lists are single-choice and their indices map to filter values.
	/// Without one, the type list is read as a set of choices whose bits are OR-ed together. For
	/// example, ticking Explorations (2) and Espionage (16) gives 18, and the status stays
	/// unchanged.
	/// </summary>
	public void OnFilterChanged()
	{
		if (_missionStatusSelection != null) {
			SetFilters(_missionStatuses[_missionStatusSelection.SelectedInd], _missionTypes[_missionTypeSelection.SelectedInd]);
		}
		else {
			MissionTypeFilter type = MissionTypeFilter.None;
			for (int i = 0; i < _missionTypes.Count; ++i) {
				if (_missionTypeSelection.IsSelected(i)) {
					type |= _missionTypes[i];
				}
			}
			SetFilters(_shownStatus, type);
		}
	}

	public void OnAllStatusesPressed()
	{
		SetFilters(MissionStatusFilter.All, _shownType);
	}

	public void OnCurrentStatusesPressed()
	{
		SetFilters(MissionStatusFilter.Current, _shownType);
	}

	public void OnFinishedStatusesPressed()
	{
		SetFilters(MissionStatusFilter.Finished, _shownType);
	}

	/// <summary>
	/// Changing a filter rebuilds and re-sorts the shown list and redraws it; the header count
	/// labels are not touched, since a filter change does not change them.
	/// </summary>
	private void SetFilters(MissionStatusFilter status, MissionTypeFilter type)
	{
		_shownStatus = status;
		_shownType = type;

		UpdateFilters();
		UpdateView();
	}

	/// <summary>
	/// Both labels are needed, or nothing is updated. Every mission that is not current, which
	/// means every finished one, counts toward the finished total. The current cap comes from
	/// MissionController for the shown player, and the finished cap comes from the mission storage
	/// limit in the config.
	/// </summary>
	public void UpdateCounts()
	{
		if (_currentMissionsCountAndCap != null && _finishedMissionsCountAndCap != null) {
			int currentMissionsCount = 0;
			int currentMissionsLimit = MissionController.CalcMissionsLimit(BaseView2.ShownPlayer.Id);
			int finishedMissionsCount = 0;
			int finishedMissionsLimit = MissionConfig.Instance.missionStorageLimit;

			foreach (MissionInfo mission in BaseView2.ShownPlayer.Missions.getMissions) {
				if (MissionShouldBeShown(mission, MissionStatusFilter.Current)) {
					currentMissionsCount++;
				}
				else {
					finishedMissionsCount++;
				}
			}
			_currentMissionsCountAndCap.text = string.Format(format: "{0}/{1}", arg0: currentMissionsCount, arg1: currentMissionsLimit);
			_finishedMissionsCountAndCap.text = string.Format(format: "{0}/{1}", arg0: finishedMissionsCount, arg1: finishedMissionsLimit);
		}
	}

	/// <summary>
	/// Reads missions from the player subscribed in OnEnable, so it must not run before OnEnable or
	/// after OnDisable.
	/// </summary>
	private void UpdateFilters()
	{
		_shownMissions.Clear();
		foreach (MissionInfo mission in _observerPlayer.Missions.getMissions) {
			if (MissionShouldBeShown(mission)) {
				_shownMissions.Add(mission);
			}
		}
		// Ascending order puts finished missions before unfinished ones. Descending swaps the two
		// arguments, which reverses every rule, including the finished-first one.
		_shownMissions.Sort((mission1, mission2) =>
		{
			if (_sorting.SelectedDescending == true) {
				MissionInfo temp = mission1;
				mission1 = mission2;
				mission2 = temp;
			}

			// This finished-or-not split comes before the chosen key, so the two groups are never
			// mixed.
			if (mission1.IsFinished != mission2.IsFinished) {
				return mission1.IsFinished == true ? -1 : 1;
			}

			// Any sort type not listed falls back to ordering by mission type.
			switch (_sorting.SelectedType) {
				default:
				case MissionsSortView.Type.MissionType:
					return ((int)mission1.type).CompareTo((int)mission2.type);
				case MissionsSortView.Type.Source:
					return mission1.SourceId.CompareTo(mission2.SourceId);
				case MissionsSortView.Type.Destination:
					return mission1.DestinationId.CompareTo(mission2.DestinationId);
				// Both missions share one finished state by this point. In ascending order,
				// unfinished missions with more remaining time come first and finished ones are
				// ordered oldest first. With the default descending order, unfinished missions
				// come first, soonest-ending first, followed by finished missions, most recent
				// first.
				case MissionsSortView.Type.ChangeTime:
					if (mission1.IsFinished == false) {
						return mission2.RemainingTime.CompareTo(mission1.RemainingTime);
					}
					else {
						return mission1.FinishTime.CompareTo(mission2.FinishTime);
					}
			}
		});
	}

	/// <summary>
	/// A mission change can alter membership, order and totals, so the list is rebuilt, the labels
	/// recounted, and the view redrawn.
	/// </summary>
	private void OnMissionChanged(MissionInfo changedMission)
	{
		UpdateFilters();
		UpdateCounts();
		UpdateView();
	}

	/// <summary>
	/// Slider and tabs are optional; the details pane is filled right away, so it already shows
	/// content while the slider moves.
	/// </summary>
	public void OnDetailsPressed(string missionId)
	{
		if (_slider != null) {
			_slider.ShowContent(DetailsTabInd, true);
		}

		if (_tabsView != null) {
			_tabsView.SetSelected(DetailsTabInd);
		}

		_detailsShown = true;
		_detailsMission = missionId;

		UpdateDetailsView();

		if (_backToHeadersButton != null) {
			_backToHeadersButton.SetActive(true);
		}
	}

	/// <summary>
	/// Returns early if either the slider or the tabs already show the headers, which also skips
	/// hiding the back button.
	/// </summary>
	public void OnHeadersPressed()
	{
		if (_slider != null && _slider.ShownInd == HeadersTabInd) {
			return;
		}

		if (_tabsView != null && _tabsView.SelectedInd == HeadersTabInd) {
			return;
		}

		if (_slider != null) {
			_slider.ShowContent(HeadersTabInd, false);
		}

		if (_tabsView != null) {
			_tabsView.SetSelected(HeadersTabInd);
		}

		_detailsShown = false;

		if (_backToHeadersButton != null) {
			_backToHeadersButton.SetActive(false);
		}
	}

	/// <summary>
	/// Empties and hides the details view once the slider stops on the headers; if details were
	/// reopened before the slide finished, the view is kept.
	/// </summary>
	public void OnSliderCompleted()
	{
		if (_detailsShown == false) {
			_details.Show(null, 0);
			_details.Hide();
		}
	}

	/// <summary>
	/// The mission id is looked up on each call, and a missing mission yields whatever
	/// getMissionById returns for it.
	/// </summary>
	private void UpdateDetailsView()
	{
		_details.Show(BaseView2.ShownPlayer.Missions.getMissionById(_detailsMission), 0);
	}

	#region Remove finished
	/// <summary>
	/// Only works while the current player is viewing their own missions. It collects finished
	/// missions that match the selected types, whatever the status filter is.
	/// </summary>
	public void OnDeleteAllCurrTypePressed()
	{
		if (BaseView2.ShownPlayer.Id != PlayerModel.CurrPlayer.Id) {
			return;
		}

		int count = 0;
		List<string> ids = new List<string>();

		foreach (MissionInfo mission in BaseView2.ShownPlayer.Missions.getMissions) {
			if (!MissionShouldBeShown(mission, MissionStatusFilter.Finished)) {
				continue;
			}
			if (!MissionShouldBeShown(mission, _shownType)) {
				continue;
			}

			count++;
			ids.Add(mission.id);
		}


		// Count and ids are gathered before the dialog opens, so the dialog text and the removed
		// set are the same even if missions change while it is open.
		ConfirmationPopup.Show((bool confirmed) =>
			{
				// Nothing is sent when the user declines or when there is nothing to remove.
				if (!confirmed || count == 0) {
					return;
				}

				// The waiting overlay stays up until the removal callback arrives, whether or not
				// it succeeded.
				_removeWaiting.ShowWaiting();
				PlayerModel.CurrPlayer.Missions.removeMission(ids, (bool success) =>
				{
					_removeWaiting.Hide();
				});
			}, string.Format(AstroLordsLocalization.getValue("MISSIONS_DELETE_FINISHED_CONFIRMATION"), count, string.Empty));
	}
	#endregion
	#endregion

	public static void ShowJoinMissionWindow(RobberyMissionInfo mission)
	{
		// Builds an assistance request aimed at the robbed mission's destination base, carrying
		// the mission's owner name and id.
		MissionAttackPopUpInfo p = new MissionAttackPopUpInfo(mission.userName, GoalInfo.AssistanceGoal, mission.destination.destinationBase, mission.id);

		SendMissionWithCaptainsPopup.Show(p);
	}

	/// <summary>
	/// Called by the sort view after a sort change; only the order changes, so the counts are not
	/// recomputed.
	/// </summary>
	public void UpdateData(IObservable data)
	{
		UpdateFilters();
		UpdateView();
	}
}
