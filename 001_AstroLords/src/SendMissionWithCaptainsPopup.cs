/*
 * A Unity popup that lets the player pick a departure base, a destination base and captains, then
 * creates a robbery, capture, attack-assistance, empty-asteroid capture, lords-relocation or
 * support mission. The static Show overloads open the popup prefab and call Init, which stores the
 * mission parameters, builds the widgets in InitView and fills durations and captain rows in
 * UpdateView. Combobox and button handlers change the stored source, destination, mission type or
 * support duration and then call UpdateView again. Sending checks the captain selection, the
 * minimum travel time and, for attacks, a fraction confirmation, then calls the matching Missions
 * create method with OnCreateMissionResponse as the callback. The static waiting flags are shared
 * by every instance, and Update watches them so the open popup refreshes after OnGetGenerals
 * clears the flag.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using AstroLords.Base;
using AstroLords.Domain;
using AstroLords.Domain.Base;
using AstroLords.Domain.Diplomacy;
using AstroLords.Domain.Missions;
using AstroLords.Player;
using AstroLords.Services;
using Assets.Scripts.Clean.Configuration;

public class SendMissionWithCaptainsPopup : MonoBehaviour
{
    [SerializeField]
    UILabel _missionType;

    [SerializeField]
    AvatarView _victimView = null;

    [SerializeField]
    PopupListWithIcons _accessibleMissionTypes;

    [SerializeField]
    PopupListWithIcons _assistanceDuration;

    [SerializeField]
    PopupListWithIcons _departureCombobox;

    [SerializeField]
    PopupListWithIcons _destinationCombobox;

    [SerializeField]
    UILabel _duration;

    [SerializeField]
    UILabel _acceleratedDuration;

    [SerializeField]
    UILabel _accelerationPrice;

    /// <summary>
    /// Objects shown only when the acceleration price is not -1; the list may be null, in which
    /// case UpdateView skips it.
    /// </summary>
    [SerializeField]
    List<GameObject> _accelerationPossible;

    [SerializeField]
    UICheckbox _showForAllies;

    [SerializeField]
    PopupListWithIcons _retreatPercentageCombobox;

    [SerializeField]
    WaitingArrowWithBlackout _createAttackWaiting;

    [SerializeField]
    WaitingArrowWithBlackout _createAcceleratedAttackWaiting;

    [SerializeField]
    WaitingArrowWithBlackout _waiting;

    /// <summary>
    /// Shown instead of the acceleration objects when the price is -1.
    /// </summary>
    [SerializeField]
    GameObject _accelerationBlocker;

    /// <summary>
    /// Template for the captain rows; InitView deactivates it so the template itself is not shown
    /// in the grid.
    /// </summary>
    [SerializeField]
    SelectingCaptainForMissionView _capPrefab;

    [SerializeField]
    GameObject _noCapsParent;

    [SerializeField]
    UIGrid _capsGrid;

    MissionType _currentMissionType;

    long _sourceBaseId;

    /// <summary>
    /// Can be replaced by UpdateBasesComboboxes and by OnDestinationBaseChanged, so its location is
    /// read fresh on every UpdateView.
    /// </summary>
    DiplomacyBaseInfo _destination;

    /// <summary>
    /// One of ConfigGeneralVisualization.SupportDurations; Init defaults it to the last entry,
    /// matching the default index of the duration combobox.
    /// </summary>
    long _supportDuration;

    /// <summary>
    /// Non-empty only for attack assistance; it limits the destination list to _destination and
    /// supplies the target user name when sending.
    /// </summary>
    string _assistedMissionId;

    /// <summary>
    /// Row views kept index-aligned with the list from GetCaptains and with the microchips list
    /// built for it.
    /// </summary>
    List<SelectingCaptainForMissionView> _shownCaps = new List<SelectingCaptainForMissionView>();

    /// <summary>
    /// False until InitView finishes and again after each enable or disable; it stops the checkbox
    /// handler from toggling the stored preference while InitView sets isChecked.
    /// </summary>
    bool _inited;

    /// <summary>
    /// Shared by all instances: set when a create request is sent, cleared by OnGetGenerals or by a
    /// failed create response.
    /// </summary>
    static bool _waitingGetLords = false;

    /// <summary>
    /// Value of _waitingGetLords seen in the previous frame, used to detect the change from true to
    /// false.
    /// </summary>
    static bool _prevWaitingGetLords = false;

    public static void Show(MissionType currentMissionType, long sourceBaseId, DiplomacyBaseInfo destination, string assistedMissionId)
    {
        // Relocation ignores the passed destination and takes the first other own base with an
        // enabled starbase.
        if (currentMissionType == MissionType.LORDS_RELOCATION)
        {
            destination = GetRelocationDestination(sourceBaseId);
        }

        // A null destination, for example relocation with no suitable base, only shows an alert
        // and opens no popup.
        if (destination == null)
        {
            PopUpController.Instance.showAlertWithMessageKey("NOT_ENOUGH_DESTINATION_BASES");
            return;
        }

        GameObject popupGO = PopUpController.Instance.showPopUp("Diplomacy/SendMissionWithCaptains");
        SendMissionWithCaptainsPopup sendMissionPopup = popupGO.GetComponent<SendMissionWithCaptainsPopup>();

        // If the prefab has no such component the popup stays open without Init being called.
        if (sendMissionPopup != null)
        {
            sendMissionPopup.Init(currentMissionType, sourceBaseId, destination, assistedMissionId);
        }
    }

    public static void Show(MissionAttackPopUpInfo data)
    {
        BaseInfo destBase = data.CurrentDestinationBase;
        // The asteroid id is filled only for EmptyBaseInfo destinations; other bases keep an empty
        // string.
        string asteroidId = string.Empty;

        if (destBase is EmptyBaseInfo)
        {
            asteroidId = (destBase as EmptyBaseInfo).asteroidId;
        }

        // The relation is looked up by the victim's name so the popup can list the victim's other
        // bases.
        DiplomacyBaseInfo diplomacyBase = new DiplomacyBaseInfo(
            destBase.id, asteroidId, BaseService<DiplomacyService>.instance.getRelation(data.VictimName, PlayerType.USER), destBase.Location, destBase.Type);

        Show(data.CurrentMissionType.type, data.SourceBaseId, diplomacyBase, data.assistanceMissionId);
    }

    void Init(MissionType currentMissionType, long sourceBaseId, DiplomacyBaseInfo destination, string assistedMissionId)
    {
        _currentMissionType = currentMissionType;
        _sourceBaseId = sourceBaseId;
        _destination = destination;
        // Indexing with Count - 1 requires SupportDurations to contain at least one entry.
        _supportDuration = ConfigGeneralVisualization.Instance.SupportDurations[ConfigGeneralVisualization.Instance.SupportDurations.Count - 1];
        _assistedMissionId = assistedMissionId;

        // InitView must run first because UpdateBasesComboboxes may replace _destination, whose
        // location UpdateView then uses; true resets the captain selection to the first row.
        InitView();
        UpdateView(true);
    }

    void OnEnable()
    {
        _inited = false;
    }

    void OnDisable()
    {
        _inited = false;
    }

    void InitView()
    {
        // init victim view
        if (!string.IsNullOrEmpty(_destination.relationship.userName))
        {
            _victimView.gameObject.SetActive(true);
            _victimView.SetUser(_destination.relationship.userName);
        }
        else
        {
            _victimView.gameObject.SetActive(false);
        }

        // init missions options
        if (_currentMissionType == MissionType.ROBBERY || _currentMissionType == MissionType.CAPTURE)
        {
            // Robbery and capture can be switched only for targets that are neither main nor
            // secondary bases and are not owned by aliens; index 0 is robbery and 1 is capture,
            // the same mapping OnMissionTypeChanged reads back.
            if (!BasesConfig.IsMainOrSecondary(_destination.Type) && _destination.relationship.playerType != PlayerType.ALIEN)
            {
                _accessibleMissionTypes.gameObject.SetActive(true);
                _accessibleMissionTypes.SetItems(null, null, new List<string> { MissionConfig.LocalizedMissionType(MissionType.ROBBERY), MissionConfig.LocalizedMissionType(MissionType.CAPTURE) }, null, _currentMissionType == MissionType.ROBBERY ? 0 : 1);
                _missionType.gameObject.SetActive(false);
            }
            else
            {
                _accessibleMissionTypes.gameObject.SetActive(false);
                _missionType.gameObject.SetActive(true);
            }
        }
        else
        {
            _accessibleMissionTypes.gameObject.SetActive(false);
            _missionType.gameObject.SetActive(true);
        }

        if (_currentMissionType == MissionType.SUPPORT)
        {
            _assistanceDuration.gameObject.SetActive(true);

            // Items follow the order of SupportDurations so OnSupportDurationChanged can index
            // that list with the selected index.
            List<string> assistanceDurations = new List<string>();
            foreach (long duration in ConfigGeneralVisualization.Instance.SupportDurations)
            {
                assistanceDurations.Add(duration.ToDayHourMinutesSecondsString());
            }

            _assistanceDuration.SetItems(null, null, assistanceDurations, null, assistanceDurations.Count - 1);
        }
        else
        {
            _assistanceDuration.gameObject.SetActive(false);
        }

        UpdateBasesComboboxes();

        _capPrefab.gameObject.SetActive(false);

        _showForAllies.gameObject.SetActive(CanShowForAllies);
        // Set while _inited is still false, so the checkbox change handler ignores this
        // assignment.
        _showForAllies.isChecked = HideMissionFromAllies;

        if (_currentMissionType == MissionType.SUPPORT)
        {
            _retreatPercentageCombobox.gameObject.SetActive(true);
            // The selected index times 20 gives the retreat percentage: index 0 (never) gives 0,
            // index 3 gives 60.
            _retreatPercentageCombobox.SetItems(null, null, new List<string> { AstroLordsLocalization.getValue("NEVER"), "20%", "40%", "60%", "80%" }, null, 0);
        }
        else
        {
            _retreatPercentageCombobox.gameObject.SetActive(false);
        }

        _createAttackWaiting.Hide();
        _createAcceleratedAttackWaiting.Hide();
        _inited = true;
    }

    /// <summary>
    /// Fills the departure combobox with the player's own bases and the destination combobox with
    /// candidate target bases; the ids are stored boxed in an ArrayList and cast back with (long)
    /// when read.
    /// </summary>
    void UpdateBasesComboboxes()
    {
        List<string> icons = new List<string>();
        List<string> items = new List<string>();
        int selIndex = -1;
        int currentItemIndex = 0;

        ArrayList itemsId = new ArrayList();

        IEnumerable<AstroLords.Base.IReadonlyBaseModel> src = PlayerModel.CurrPlayer.Bases;
        foreach (AstroLords.Base.IReadonlyBaseModel icm in src)
        {
            itemsId.Add(icm.Id);
            icons.Add(AtlasManager.GetBaseIconPicName(icm.Type));
            items.Add(icm.Name);

            if (icm.Id == _sourceBaseId)
            {
                // selIndex stays -1 when the source base is not among the player's bases.
                selIndex = currentItemIndex;
            }

            currentItemIndex++;
        }

        _departureCombobox.SetItems(icons, null, items, null, selIndex, itemsId);
        // A list with one or zero entries leaves nothing to choose, so the combobox is locked.
        _departureCombobox.Locked = items.Count <= 1;

        itemsId = new ArrayList();
        icons = new List<string>();
        items = new List<string>();
        selIndex = -1;
        currentItemIndex = 0;

        if (string.IsNullOrEmpty(_assistedMissionId))
        {
            // Without an owner name no bases are listed here, and the destination is appended by
            // the check below.
            if (!string.IsNullOrEmpty(_destination.relationship.userName))
            {
                IEnumerable<DiplomacyBaseInfo> destinationBases = _destination.relationship.diplomacyBases;
                foreach (DiplomacyBaseInfo relBaseInfo in destinationBases)
                {
                    // Relocation cannot target the base it departs from.
                    if (_currentMissionType == MissionType.LORDS_RELOCATION && relBaseInfo.id == _sourceBaseId)
                    {
                        continue;
                    }

                    itemsId.Add(relBaseInfo.id);
                    icons.Add(AtlasManager.GetBaseIconPicName(relBaseInfo.Type));
                    items.Add(relBaseInfo.BaseName);

                    if (relBaseInfo.id == _destination.id)
                    {
                        selIndex = currentItemIndex;
                    }

                    currentItemIndex++;
                }
            }
        }
        else
        {
            // An assistance mission always goes to the assisted mission's destination, so it is
            // the only, selected, entry.
            itemsId.Add(_destination.id);
            icons.Add(AtlasManager.GetBaseIconPicName(_destination.Type));
            items.Add(_destination.BaseName);
            currentItemIndex++;

            selIndex = 0;
        }

        //if no selId add DestinationBase as a selected
        if (!itemsId.Contains(_destination.id))
        {
            // Relocation replaces _destination with the first listed base, which requires the list
            // to be non-empty; for example after changing the source to the current destination,
            // the first remaining own base becomes the target.
            if (_currentMissionType == MissionType.LORDS_RELOCATION)
            {
                selIndex = 0;
                _destination = _destination.relationship.baseById((long)itemsId[selIndex]);
            }
            else
            {
                // Other missions append the destination as the last entry and select it: with
                // listed bases A and B and destination C the list becomes A, B, C with index 2.
                itemsId.Add(_destination.id);
                icons.Add(AtlasManager.GetBaseIconPicName(_destination.Type));
                items.Add(_destination.BaseName);
                selIndex = itemsId.Count - 1;
            }
        }

        // Mathf.Max turns an unset index of -1 into 0, the first entry.
        _destinationCombobox.SetItems(icons, null, items, null, Mathf.Max(0, selIndex), itemsId);
        _destinationCombobox.Locked = items.Count <= 1;

        if (selIndex == -1)
        {
            // With no chosen index _destination is synced to the entry the combobox shows.
            _destination = _destination.relationship.baseById((long)_destinationCombobox.SelectedItem);
        }
    }

    /// <summary>
    /// basesChanged is passed on as the reset flag for the captain selection.
    /// </summary>
    void UpdateView(bool basesChanged)
    {
        // update buttons
        int accelPrice = MissionConfig.GetAcceleratePrice(_currentMissionType);
        _accelerationPrice.text = accelPrice.ToString();

        // A price of -1 means the mission type cannot be accelerated.
        bool isAccelerationPossible = accelPrice != -1;
        _accelerationBlocker.SetActive(!isAccelerationPossible);
        if (_accelerationPossible != null)
        {
            foreach (GameObject item in _accelerationPossible)
            {
                item.SetActive(isAccelerationPossible);
            }
        }

        _missionType.text = MissionConfig.LocalizedMissionType(_currentMissionType);

        long duration;
        long durationAccelerated;
        List<int> microchips;

        // Both durations and the per-captain microchips are computed from the same captain list
        // UpdateCaps uses, so microchips[i] belongs to row i.
        CalcDurationAndMicrochips(_currentMissionType, _assistedMissionId, _sourceBaseId,
            _destination.Location, PlayerModel.CurrPlayer.GetCaptains(_sourceBaseId, false), _supportDuration,
            out duration, out durationAccelerated, out microchips);

        UpdateCaps(basesChanged, microchips);

        _duration.text = duration.ToDayHourMinutesSecondsString();
        _acceleratedDuration.text = durationAccelerated.ToDayHourMinutesSecondsString();

        if (_waitingGetLords)
        {
            _waiting.ShowWaiting();
        }
        else
        {
            _waiting.Hide();
        }
    }

    void Update()
    {
        UpdateWaitingGetLords();
    }

    /// <summary>
    /// Runs every frame and acts only on the frame the shared flag drops: with both flags true
    /// nothing happens, after OnGetGenerals sets false the next frame hides the arrow and
    /// refreshes, and copying the flag to _prevWaitingGetLords prevents a second refresh.
    /// </summary>
    void UpdateWaitingGetLords()
    {
        if (!_waitingGetLords && _prevWaitingGetLords)
        {
            _waiting.Hide();
            UpdateView(true); // to update microchips amount at captains list
        }

        _prevWaitingGetLords = _waitingGetLords;
    }

    /// <summary>
    /// With resetSelection only the first captain is selected; otherwise each row keeps its current
    /// selection while its captain and microchips are updated.
    /// </summary>
    void UpdateCaps(bool resetSelection, List<int> microchips)
    {
        List<LordInfo> caps = PlayerModel.CurrPlayer.GetCaptains(_sourceBaseId, false);

        // Views are matched to the captain count before indexing _shownCaps, so the loop relies on
        // it holding at least caps.Count entries.
        AppUtils.AdjustViewsCount<SelectingCaptainForMissionView>(_shownCaps, _capsGrid.gameObject, _capPrefab, caps.Count);
        for (int i = 0; i < caps.Count; ++i)
        {
            _shownCaps[i].SetObservedCaptain(caps[i].Id, resetSelection ? (i == 0) : _shownCaps[i].IsSelected, microchips[i]);
        }

        _noCapsParent.SetActive(caps.Count == 0);
        MonoBehaviourInstance.RepositionAfterSmallDelay(_capsGrid);
    }

    #region button events

    public void OnClosePressed()
    {
        PopUpController.Instance.closePopup();
    }

    public void OnMissionTypeChanged()
    {
        // Index 0 maps to robbery and any other index to capture, matching the items InitView set.
        _currentMissionType = _accessibleMissionTypes.SelectedInd == 0 ? MissionType.ROBBERY : MissionType.CAPTURE;
        UpdateView(false);
    }

    public void OnSupportDurationChanged()
    {
        _supportDuration = ConfigGeneralVisualization.Instance.SupportDurations[_assistanceDuration.SelectedInd];
        UpdateView(false);
    }

    public void OnSourceBaseChanged()
    {
        // The departure combobox holds boxed base ids, set in UpdateBasesComboboxes.
        _sourceBaseId = (long)_departureCombobox.SelectedItem;

        // Relocation excludes the source base from the destinations, so the destination list is
        // rebuilt.
        if (_currentMissionType == MissionType.LORDS_RELOCATION)
        {
            UpdateBasesComboboxes();
        }

        UpdateView(true);
    }

    public void OnDestinationBaseChanged()
    {
        // An empty-asteroid destination ignores combobox changes.
        if (_destination.Type == BasesConfig.BaseType.EMPTY)
        {
            return;
        }

        _destination = _destination.relationship.baseById((long)_destinationCombobox.SelectedItem);

        if (_currentMissionType == MissionType.LORDS_RELOCATION)
        {
            UpdateBasesComboboxes();
        }

        UpdateView(true);
    }

    bool CanShowForAllies
    {
        get
        {
            // The option is offered only for robbery and capture and only when the player has at
            // least one union.
            return (_currentMissionType == MissionType.ROBBERY || _currentMissionType == MissionType.CAPTURE) &&
                    BaseService<DiplomacyService>.instance.unions.Count > 0;
        }
    }

    public void OnSendPressed()
    {
        SendCreateMission(false);
    }

    public void OnSendAcceleratedPressed()
    {
        SendCreateMission(true);
    }

    /// <summary>
    /// Called from outside the popup; the open popup notices the cleared flag in its next Update
    /// and refreshes the captain microchips.
    /// </summary>
    public static void OnGetGenerals()
    {
        _waitingGetLords = false;
    }

    void SendCreateMission(bool isAccelerated)
    {
        bool captainSelected = false;
        // Inactive rows are skipped, so only visible captains count as selected.
        foreach (SelectingCaptainForMissionView it in _shownCaps)
        {
            if (!it.gameObject.activeSelf)
            {
                continue;
            }

            if (it.IsSelected)
            {
                captainSelected = true;
                break;
            }
        }

        if (!captainSelected)
        {
            PopUpController.Instance.showAlertWithMessageKey("CANT_SEND_MISSION_NO_CAPS_SELECTED");
            return;
        }

        if (isAccelerated)
        {
            long duration;
            long durationAccelerated;
            List<int> microchips;

            // The durations are recomputed here; the unaccelerated duration is what is compared
            // with the minimum arrival time.
            CalcDurationAndMicrochips(_currentMissionType, _assistedMissionId, _sourceBaseId,
                _destination.Location, PlayerModel.CurrPlayer.GetCaptains(_sourceBaseId, false), _supportDuration,
                out duration, out durationAccelerated, out microchips);

            if (ShowCantAccelerateMinDurationIfNeeded(duration, _currentMissionType))
            {
                return;
            }
        }

        // For attack-type missions, while fractions are not flagged as under development, the
        // target's fraction is fetched asynchronously before sending.
        if ((_currentMissionType == MissionType.ROBBERY || _currentMissionType == MissionType.CAPTURE || _currentMissionType == MissionType.ATTACK_ASSISTANCE)
            && !ConfigGeneralVisualization.Instance.FractionsUnderDevelopment)
        {
            string userName = _destination.relationship.userName;
            // For assistance the target is the user the assisted mission flies to, not the
            // destination's owner.
            if (!string.IsNullOrEmpty(_assistedMissionId))
            {
                var attackInfo = PlayerModel.CurrPlayer.Missions.getMissionById(_assistedMissionId) as RobberyMissionInfo;
                userName = attackInfo.FlightDestinationUsername;
            }

            PlayerShortInfoManager.Get(userName, info =>
            {
                string fraction = info.Fraction;
                bool isAlliedUnionFraction = PlayerModel.CurrPlayer.Fraction.Config.Union.Contains(fraction);
                bool isOwnFraction = PlayerModel.CurrPlayer.Fraction.Name == fraction;
                // The fraction is cleared unless it is the player's own or in its union, so an
                // empty value means no confirmation is needed.
                if (!isOwnFraction && !isAlliedUnionFraction)
                {
                    fraction = string.Empty;
                }

                if (string.IsNullOrEmpty(fraction))
                {
                    CreateMissionFractionConfirmed(isAccelerated);
                }
                else
                {
                    // The own-fraction and allied-fraction cases use different messages and
                    // penalty durations, inserted in place of %duration%.
                    string localizationKey = isAlliedUnionFraction ? "FRACTION_ALLY_ATTACK_CONFIRMATION" : "FRACTION_OWN_ATTACK_CONFIRMATION";
                    string message = AstroLordsLocalization.getValue(localizationKey);

                    long duration = isAlliedUnionFraction ?
                        AstroLords.Fractions.FractionsConfig.Instance.UnionFractionAttackPenaltyDuration
                        : AstroLords.Fractions.FractionsConfig.Instance.OwnFractionAttackPenaltyDuration;
                    message = message.Replace("%duration%", duration.ToDayHourMinutesSecondsString());
                    // Declining does nothing, leaving the popup open for another choice.
                    ConfirmationPopup.Show(confirmed =>
                    {
                        if (confirmed)
                        {
                            CreateMissionFractionConfirmed(isAccelerated);
                        }
                    }, message);
                }
            });
        }
        else
        {
            CreateMissionFractionConfirmed(isAccelerated);
        }
    }

    void CreateMissionFractionConfirmed(bool isAccelerated)
    {
        // The shared flag is raised before the request so the popup waits for the captain update
        // that follows.
        _waitingGetLords = true;
        if (isAccelerated)
        {
            _createAcceleratedAttackWaiting.ShowWaiting();
        }
        else
        {
            _createAttackWaiting.ShowWaiting();
        }

        // Sums the consumption of the selected visible captains and collects their ids for the
        // request.
        int totalConsumption = 0;
        List<long> selCaps = new List<long>();
        foreach (SelectingCaptainForMissionView it in _shownCaps)
        {
            if (!it.gameObject.activeSelf)
            {
                continue;
            }

            if (it.IsSelected)
            {
                totalConsumption += it.Consumption;
                selCaps.Add(it.CaptainId);
            }
        }

        // Computed for every mission but passed only to the support mission.
        int retreatPercentage = _retreatPercentageCombobox.SelectedInd * 20;

        if (_currentMissionType == MissionType.ROBBERY)
        {
            MissionDestinationBaseInfo dest = new MissionDestinationBaseInfo(_destination.relationship.userName, _destination.id, PlayerType.USER);
            // Robbery overrides the player type with one derived from the target name; capture and
            // support keep USER.
            dest.playerType = DiplomacyService.GetPlayerTypeFromName(_destination.relationship.userName);
            PlayerModel.CurrPlayer.Missions.createRobbery(_sourceBaseId, isAccelerated, dest, selCaps, totalConsumption, !HideMissionFromAllies, OnCreateMissionResponse);
        }

        if (_currentMissionType == MissionType.CAPTURE)
        {
            MissionDestinationBaseInfo dest = new MissionDestinationBaseInfo(_destination.relationship.userName, _destination.id, PlayerType.USER);
            PlayerModel.CurrPlayer.Missions.createCapture(_sourceBaseId, isAccelerated, dest, selCaps, totalConsumption, !HideMissionFromAllies, OnCreateMissionResponse);
        }

        if (_currentMissionType == MissionType.ATTACK_ASSISTANCE)
        {
            // Assistance takes no acceleration flag and no destination, only the assisted mission
            // id.
            PlayerModel.CurrPlayer.Missions.createAssistance(_sourceBaseId, _assistedMissionId, selCaps, totalConsumption, OnCreateMissionResponse);
        }

        if (_currentMissionType == MissionType.CAPTURE_EMPTY_ASTEROID)
        {
            // An empty asteroid is addressed by its string id.
            PlayerModel.CurrPlayer.Missions.createCaptureEmptyAsteroid(_sourceBaseId, isAccelerated, _destination.StringId, selCaps, totalConsumption, OnCreateMissionResponse);
        }

        if (_currentMissionType == MissionType.LORDS_RELOCATION)
        {
            PlayerModel.CurrPlayer.Missions.createLordsRelocation(_sourceBaseId, _destination.id, isAccelerated, selCaps, totalConsumption, OnCreateMissionResponse);
        }

        if (_currentMissionType == MissionType.SUPPORT)
        {
            MissionDestinationBaseInfo dest = new MissionDestinationBaseInfo(_destination.relationship.userName, _destination.id, PlayerType.USER);
            PlayerModel.CurrPlayer.Missions.createHelpMission(_sourceBaseId, retreatPercentage, isAccelerated, dest, selCaps, _supportDuration, totalConsumption, OnCreateMissionResponse);
        }
    }

    /// <summary>
    /// A null mission means failure: the flag is cleared so no refresh is awaited and the popup
    /// stays open; on success the flag stays raised and all popups are closed.
    /// </summary>
    void OnCreateMissionResponse(MissionInfo mission)
    {
        if (mission == null)
        {
            _waitingGetLords = false;
        }

        _createAttackWaiting.Hide();
        _createAcceleratedAttackWaiting.Hide();

        if (mission != null)
        {
            PopUpController.Instance.closePopup();
            PopUpController.Instance.closeAllPopups();
        }
    }

    public static bool HideMissionFromAllies
    {
        // Stored in PlayerPrefs as a bool string; a missing key counts as true, so missions are
        // hidden from allies by default and the create calls send the negated value.
        get { return !PlayerPrefs.HasKey("HideMissionFromAllies") || PlayerPrefs.GetString("HideMissionFromAllies") == true.ToString(); }
        set { PlayerPrefs.SetString("HideMissionFromAllies", value.ToString()); }
    }

    void OnHideMissionsFromAliesClick(float value)
    {
        // A value of 0 means hide.
        HideMissionFromAllies = value == 0f;
    }

    void OnHideMissionsFromAliesCheckboxChanged()
    {
        if (!_inited)
        {
            return;
        }

        // Toggles the stored preference; ignored until InitView has set the checkbox.
        HideMissionFromAllies = !HideMissionFromAllies;
    }

    #endregion

    public static bool ShowCantAccelerateMinDurationIfNeeded(long duration, MissionType type)
    {
        // Shows an alert and returns true when the duration does not exceed the type's minimum
        // arrival time, for example 60 against a minimum of 60; callers then abort.
        if (duration <= MissionConfig.Instance.GetMinArrivalTime(type))
        {
            PopUpController.Instance.showAlertWithMessageKey("ALERT_MIN_TRAVELIG_TIME");
            return true;
        }

        return false;
    }

    /// <summary>
    /// Computes the normal and accelerated travel durations, plus microchip consumption for each
    /// captain in the order of caps.
    /// </summary>
    public static void CalcDurationAndMicrochips(MissionType missionType, string assistedMissionId, long sourceBaseId,
        IReadonlyOortLocationModel destinationPos, List<LordInfo> caps, long supportDuration,
        out long duration, out long durationAccelerated, out List<int> microchips)
    {
        MissionInfo assistedMission = null;
        // The assisted mission is looked up only for attack assistance; other types pass null to
        // the price calculator.
        if (missionType == MissionType.ATTACK_ASSISTANCE)
        {
            assistedMission = PlayerModel.CurrPlayer.Missions.getMissionById(assistedMissionId);
        }

        long missionTime;
        MissionPriceCalculator.GetMissionPrice(sourceBaseId, destinationPos, missionType, assistedMission, false, out duration, out missionTime);

        long missionTimeAccelerated;
        MissionPriceCalculator.GetMissionPrice(sourceBaseId, destinationPos, missionType, assistedMission, true, out durationAccelerated, out missionTimeAccelerated);

        // Support consumption covers the stay as well: a mission time of 3600 plus a support
        // duration of 7200 gives 10800 for the microchip calculation; the accelerated mission time
        // is not used here.
        if (missionType == MissionType.SUPPORT)
        {
            missionTime += supportDuration;
        }

        microchips = new List<int>();
        for (int i = 0; i < caps.Count; ++i)
        {
            LordInfo captain = PlayerModel.CurrPlayer.GetGeneralById(caps[i].Id, false);
            int consumption = MissionPriceCalculator.CalcMicrochipsConsumptionInMission(captain, missionTime);
            microchips.Add(consumption);
        }
    }

    /// <summary>
    /// Returns the first own base, in Bases order, that is not the source and has an enabled
    /// starbase, or null when there is none.
    /// </summary>
    static DiplomacyBaseInfo GetRelocationDestination(long sourceBaseId)
    {
        foreach (AstroLords.Base.IReadonlyBaseModel b in PlayerModel.CurrPlayer.Bases)
        {
            if (b.Id == sourceBaseId || !b.Starbase.Enabled)
            {
                continue;
            }

            return new DiplomacyOwnBaseInfo(b.Id);
        }

        return null;
    }
}
