/*
 * Shows one diplomatic relationship slot in a Unity popup and handles that slot's buttons. The
 * slot can be an existing relation, an empty or blocked slot of a given relationship type, or a
 * pending union offer. The three Show entry points fill a shared set of state fields, and
 * UpdateView redraws everything from those fields, passing existing relations on to
 * UpdateAsteroidView and UpdateRelationInfoView. While the component is enabled, diplomacy change
 * events refetch the relation and redraw it, and Update refreshes the union-breaking and
 * expiration countdowns every frame. Button handlers open other popups or send service requests,
 * with waiting overlays shown until their callbacks return.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.AstroLords.Config;
using AstroLords;
using AstroLords.Commands;
using AstroLords.Domain.Base;
using AstroLords.Domain.Diplomacy;
using AstroLords.Domain.Missions;
using AstroLords.Domain.Profile;
using AstroLords.Player;
using AstroLords.Premium;
using AstroLords.Services;
using static AstroLords.Services.AppService;
using AstroLords.UI.InternalMail;
using UnityEngine;

public class DiplomacyRelationView : MonoBehaviour
{
    [SerializeField] private GameObject _ownBack;
    [SerializeField] private GameObject _unionBack;
    [SerializeField] private GameObject _pirateRaidBack;
    [SerializeField] private GameObject _espionageBack;
    [SerializeField] private GameObject _agressionBack;
    [SerializeField] private GameObject _espionageOrRaidBack;
    [SerializeField] private GameObject _espionageOrRaidOrAgressionBack;
    [SerializeField] private GameObject _espionageRaidUnion;
    [SerializeField] private UILabel _relationTypeLabel;
    [SerializeField] private AvatarView _playerInfo;
    [SerializeField] private UILabel _firstAsterName;
    [SerializeField] private UISprite _firstAsterIco;
    [SerializeField] private GameObject _existingRelationshipParent;
    [SerializeField] private GameObject _totalSpiesParent;
    [SerializeField] private UILabel _totalSpies;
    /// <summary>
    /// The relation on display, or null in empty-slot and union-offer modes; UpdateView chooses
    /// between the existing and not-existing layouts by whether this is null.
    /// </summary>
    private DiplomacyRelationInfo _relation;

    [SerializeField] private GameObject _notExistingRelationshipParent;
    [SerializeField] private GameObject _blockedByScienceParent;
    [SerializeField] private GameObject _blockedByPremParent;
    [SerializeField] private GameObject _notBlockedAddParent;
    [SerializeField] private UILabel _addDescription;
    [SerializeField] private GameObject _notBlockedInfoParent;
    [SerializeField] private GameObject _inProgressParent;
    private DiplomacyRelationshipType _type;
    /// <summary>
    /// These three flags are read only when no relation is shown, both to toggle the blocked and
    /// in-progress panels and to choose the OnClick reaction.
    /// </summary>
    private bool _blockedByScience;
    private bool _blockedByPremService;
    private bool _inProgress;

    [SerializeField] private GameObject _incomingOfferParent;
    [SerializeField] private GameObject _outcomingOfferParent;
    [SerializeField] private WaitingArrowWithBlackout _unionOfferResponseWaiting;
    /// <summary>
    /// A non-empty name switches the view into union-offer mode, which UpdateView checks before
    /// every other case; both Show overloads clear it so that mode ends.
    /// </summary>
    private string _unionOfferPlayerName;
    private bool _unionOfferIsIncoming;

    [SerializeField] private GameObject _counterEspionageButtonParent;
    [SerializeField] private GameObject _unionCounterEspionageButtonParent;

    /// <summary>
    /// The base picked in the combobox; attack, support, inspect, sabotage, evacuation and the
    /// per-base labels all act on this id.
    /// </summary>
    private long _selectedAsteroidId;
    [SerializeField] private PopupListWithIcons _asteroidSelectionCombobox;
    [SerializeField] private UILabel _starbaseLvl;
    [SerializeField] private UILabel _cannonsCount;
    [SerializeField] private UILabel _accessLevel;
    [SerializeField] private UILabel _counterEspionagesOnAster;
    [SerializeField] private UILabel _killedMySpiesOnAster;
    [SerializeField] private UILabel _killedEnemySpiesOnAster;
    [SerializeField] private UILabel _spiesCountOnAster;
    [SerializeField] private UILabel _myAttackCount;
    [SerializeField] private UILabel _enemyAttackCount;
    [SerializeField] private UILabel _wins;
    [SerializeField] private UILabel _defeats;
    [SerializeField] private UILabel _loot;
    [SerializeField] private UILabel _lostLoot;
    [SerializeField] private UILabel _enemySpies;
    [SerializeField] private UILabel _enemySpiesLost;
    [SerializeField] private UILabel _mySpiesLost;
    [SerializeField] private UILabel _mySpiesOnEnemyBase;
    [SerializeField] private UILabel _enemySpiesOnAlly;
    [SerializeField] private UILabel _allyAttacks;
    [SerializeField] private UILabel _supportsForMe;
    [SerializeField] private UILabel _supportsForAlly;
    [SerializeField] private UILabel _counterEspionagesForMe;
    [SerializeField] private UILabel _counterEspionagesForAlly;
    [SerializeField] private GameObject _unionNotBreakingParent;
    [SerializeField] private GameObject _unionBreakingParent;
    [SerializeField] private UILabel _unionBreakingRemainingTime;
    [SerializeField] private WaitingArrowWithBlackout _inspectWaiting;
    [SerializeField] private WaitingArrowWithBlackout _breakUnionWaiting;
    [SerializeField] private WaitingArrowWithBlackout _evacuationWaiting;
    [SerializeField] private GameObject _currSabotageParent;
    [SerializeField] private UILabel _currSabotageDescription;
    [SerializeField] private UILabel _unionAsterLaunchedConveyors;
    [SerializeField] private UILabel _unionAsterBuildingUpgrades;
    [SerializeField] private UILabel _unionAsterCapsCount;
    [SerializeField] private UILabel _unionIncomingAttacksCount;
    [SerializeField] private WaitingArrowWithBlackout _unionBasesWaiting;
    /// <summary>
    /// Lazily loaded union base details; null means not loaded yet, and Show(relation) clears it so
    /// a new relation triggers a fresh profile request.
    /// </summary>
    private List<ProfileUnionBaseInfo> _unionBases;
    [SerializeField] private GameObject _expirationParent;
    [SerializeField] private UILabel _expirationLabel;
    /// <summary>
    /// long.MaxValue means no expiration is pending, and UpdateExpiration hides the expiration
    /// panel for it.
    /// </summary>
    private long _expireAt;

    /// <summary>
    /// Entry point for an existing relation; the initial base selection is the base with the
    /// highest access level.
    /// </summary>
    public void Show(DiplomacyRelationInfo relation)
    {
        AppUtils.Assert(relation != null, "This overload is for existing relationships only");
        _relation = relation;
        _type = _relation.RelationshipType;
        _blockedByScience = false;
        _blockedByPremService = false;
        _inProgress = false;
        _unionOfferPlayerName = string.Empty;
        // Picking the max-access base first means the opening view shows the most detailed base
        // data the player has obtained.
        _selectedAsteroidId = relation.GetAsteroidIdWithMaxAccessLevel();
        _unionBases = null;

        UpdateView();
    }

    /// <summary>
    /// Entry point for an empty slot; the relation is cleared, so only the type and the blocked or
    /// in-progress flags drive the layout.
    /// </summary>
    public void Show(DiplomacyRelationshipType type, bool blockedByScience, bool blockedByPremService = false,
        bool inProgress = false)
    {
        _relation = null;
        _type = type;
        _blockedByScience = blockedByScience;
        _blockedByPremService = blockedByPremService;
        _inProgress = inProgress;
        _unionOfferPlayerName = string.Empty;

        UpdateView();
    }

    /// <summary>
    /// Entry point for a pending union offer, shown by the player name with the incoming or
    /// outgoing panel.
    /// </summary>
    public void ShowUnionOffer(string playerName, bool isIncoming)
    {
        _relation = null;
        _unionOfferPlayerName = playerName;
        _unionOfferIsIncoming = isIncoming;
        // UpdateView returns early in offer mode and never recomputes the expiry, so this reset is
        // what keeps the per-frame UpdateExpiration from showing a stale countdown.
        _expireAt = long.MaxValue;
        
        // Type None sends OnClick to its union-offer branch, which opens the proposal popup.
        _type = DiplomacyRelationshipType.None;
        _blockedByScience = false;
        _blockedByPremService = false;
        _inProgress = false;
        UpdateView();
    }

    private void OnEnable()
    {
        // The subscription is tied to OnEnable and OnDisable in a pair, so only an active view
        // reacts to diplomacy changes and a disabled one leaves no handler behind.
        DiplomacyService.OnDiplomacyChange += UpdateRelation;
    }

    private void OnDisable()
    {
        DiplomacyService.OnDiplomacyChange -= UpdateRelation;
    }

    /// <summary>
    /// Refetches the relation by user name and player type so the redraw uses current data; in slot
    /// or offer mode there is nothing to refetch and the view is just redrawn.
    /// </summary>
    private void UpdateRelation(DiplomacyService.DiplomacyChangedReason reason)
    {
        if (_relation != null)
        {
            _relation = DiplomacyService.instance.getRelation(_relation.userName, _relation.playerType);
        }

        UpdateView();        
    }

    /// <summary>
    /// Both countdowns are based on the server tick, so they are refreshed every frame rather than
    /// only when the data changes.
    /// </summary>
    private void Update()
    {
        UpdateUnionBreaking();
        UpdateExpiration();
    }

    /// <summary>
    /// Every serialized reference is null-checked, so a prefab may leave any of these objects
    /// unassigned and the rest still update.
    /// </summary>
    private void UpdateView()
    {
        if (_ownBack != null)
            _ownBack.SetActive(_type == DiplomacyRelationshipType.Own);
        if (_unionBack != null)
            _unionBack.SetActive(_type == DiplomacyRelationshipType.Union);
        if (_pirateRaidBack != null)
            _pirateRaidBack.SetActive(_type == DiplomacyRelationshipType.PirateRaid);
        if (_espionageBack != null)
            _espionageBack.SetActive(_type == DiplomacyRelationshipType.Espionage);
        if (_agressionBack != null)
            _agressionBack.SetActive(_type == DiplomacyRelationshipType.Agression);
        // The combined backgrounds overlap with the single ones, so one type can light several
        // objects; Espionage, for example, activates _espionageBack, _espionageOrRaidBack,
        // _espionageOrRaidOrAgressionBack and _espionageRaidUnion together.
        if (_espionageOrRaidBack != null)
            _espionageOrRaidBack.SetActive(_type == DiplomacyRelationshipType.PirateRaid ||
                                           _type == DiplomacyRelationshipType.Espionage);
        if (_espionageOrRaidOrAgressionBack != null)
            _espionageOrRaidOrAgressionBack.SetActive(_type == DiplomacyRelationshipType.Espionage ||
                                                      _type == DiplomacyRelationshipType.PirateRaid ||
                                                      _type == DiplomacyRelationshipType.Agression);
        if (_espionageRaidUnion != null)
            _espionageRaidUnion.SetActive(_type == DiplomacyRelationshipType.Espionage ||
                                          _type == DiplomacyRelationshipType.PirateRaid ||
                                          _type == DiplomacyRelationshipType.Union);
        if (_relationTypeLabel != null)
            _relationTypeLabel.text = AstroLordsLocalization.getFormat("MISSION_TYPE_TITLE_{0}", _type);
            
        if (_counterEspionageButtonParent != null)
            _counterEspionageButtonParent.SetActive(_relation != null && DiplomacyService.instance.TargetedCounterEspionageAvailable(_relation.userName));
        if (_unionCounterEspionageButtonParent != null)
            _unionCounterEspionageButtonParent.SetActive(_type == DiplomacyRelationshipType.Union);

        // Offer mode wins over everything else and returns early, which hides both relationship
        // layouts and skips the expiration update at the end.
        if (!string.IsNullOrEmpty(_unionOfferPlayerName))
        {
            if (_incomingOfferParent != null)
                _incomingOfferParent.SetActive(_unionOfferIsIncoming);
            if (_outcomingOfferParent != null)
                _outcomingOfferParent.SetActive(!_unionOfferIsIncoming);
            if (_notExistingRelationshipParent != null)
                _notExistingRelationshipParent.SetActive(false);
            if (_existingRelationshipParent != null)
                _existingRelationshipParent.SetActive(false);

            if (_playerInfo != null)
            {
                _playerInfo.gameObject.SetActive(true);
                _playerInfo.SetUser(_unionOfferPlayerName);
            }
            return;
        }
        else
        {
            if (_incomingOfferParent != null)
                _incomingOfferParent.SetActive(false);
            if (_outcomingOfferParent != null)
                _outcomingOfferParent.SetActive(false);
            if (_notExistingRelationshipParent != null)
                _notExistingRelationshipParent.SetActive(_relation == null);
            if (_existingRelationshipParent != null)
                _existingRelationshipParent.SetActive(_relation != null);

            if (_relation != null)
            {
                if (_playerInfo != null)
                {
                    _playerInfo.gameObject.SetActive(true);
                    _playerInfo.SetUser(_relation.userName);
                }

                // Only war relations carry per-base spy counts; the other relation types hide the
                // total-spies row.
                var warRelation = _relation as WarInfo;
                if (warRelation == null)
                {
                    if (_totalSpiesParent != null)
                        _totalSpiesParent.SetActive(false);
                }
                else
                {
                    if (_totalSpiesParent != null)
                    {
                        _totalSpiesParent.SetActive(true);
                        // The per-base spy counts are joined with "+", so three war bases holding
                        // 2, 0 and 5 spies show "2+0+5".
                        var bases = new string[warRelation.basesCount];
                        for (var i = 0; i < warRelation.warBases.Count; i++)
                            bases[i] = warRelation.warBases[i].spies.ToString();
                        _totalSpies.text = string.Join("+", bases);
                    }
                }

                // Base-level labels are filled first and relation-wide statistics second; both
                // read _selectedAsteroidId.
                UpdateAsteroidView();
                UpdateRelationInfoView();
            }
            else
            {
                if (_playerInfo != null)
                {
                    _playerInfo.gameObject.SetActive(false);
                }

                if (_blockedByScienceParent != null)
                    _blockedByScienceParent.SetActive(_blockedByScience);
                if (_blockedByPremParent != null)
                    _blockedByPremParent.SetActive(_blockedByPremService);
                if (_notBlockedAddParent != null)
                {
                    // The add button appears only on unblocked raid and union slots, which are the
                    // two types OnClick can start directly.
                    var isAvalaible = !_blockedByScience && !_blockedByPremService && (_type == DiplomacyRelationshipType.PirateRaid || _type == DiplomacyRelationshipType.Union);
                    _notBlockedAddParent.SetActive(isAvalaible);
                    if (isAvalaible && _addDescription != null)
                    {
                        string textKey;
                        if (_type == DiplomacyRelationshipType.Union)
                            textKey = "DIPLOMACY_ADD_UNION_DESCRIPTION";
                        else
                            textKey = "DIPLOMACY_ADD_RAID_DESCRIPTION";
                        _addDescription.text = AstroLordsLocalization.getValue(textKey);
                    }
                }
                // The info panel is the complement of the add button among unblocked slots:
                // espionage, aggression and other types show it instead.
                if (_notBlockedInfoParent != null)
                    _notBlockedInfoParent.SetActive(!_blockedByScience && !_blockedByPremService &&
                                                    !(_type == DiplomacyRelationshipType.PirateRaid ||
                                                      _type == DiplomacyRelationshipType.Union));
                if (_inProgressParent != null)
                    _inProgressParent.SetActive(_inProgress);
            }
        }

        // The expiry is recomputed after every non-offer redraw, because the relation or its bases
        // may have changed.
        UpdateExpirationTime();
        UpdateExpiration();
    }

    /// <summary>
    /// Fills the base-specific part of an existing relation: the first base's name and icon, the
    /// combobox, and the labels for the selected base.
    /// </summary>
    private void UpdateAsteroidView()
    {
        // A relation with no bases has nothing to show, so the whole popup is closed instead.
        if (_relation.bases.Count == 0)
        {
            PopUpController.Instance.closePopup();
            return;
        }
        
        // The header always shows bases[0], whatever base is selected in the combobox.
        if (_firstAsterName != null)
            _firstAsterName.text = _relation.bases[0].name;
        
        if (_firstAsterIco != null)
            _firstAsterIco.spriteName = AtlasManager.GetBaseIconPicName(_relation.bases[0].Type);

        // War-only fields such as access level, catch attempts and spy losses exist only on
        // WarBaseInfo; for other base types those labels are left unchanged.
        var currentAsteroid = _relation.baseById(_selectedAsteroidId);
        var warAsteroid = currentAsteroid as WarBaseInfo;
        if (warAsteroid != null)
        {
            if (_accessLevel != null)
                _accessLevel.text = warAsteroid.accessLevel.ToString();
            if (_counterEspionagesOnAster != null)
                _counterEspionagesOnAster.text = warAsteroid.attemptsCath.ToString();
            if (_killedMySpiesOnAster != null)
                _killedMySpiesOnAster.text = warAsteroid.spiesLost.ToString();
            if (_killedEnemySpiesOnAster != null)
                _killedEnemySpiesOnAster.text = warAsteroid.enemySpiesKilled.ToString();
            if (_spiesCountOnAster != null)
                _spiesCountOnAster.text = warAsteroid.spies.ToString();
        }

        if (_asteroidSelectionCombobox != null)
        {
            var icons = new List<string>();
            var labels = new List<string>();
            // The ids are kept as boxed values in an ArrayList so that OnBaseSelectionChanged can
            // read SelectedItem back as a long.
            var values = new ArrayList();
            foreach (var baseInfo in _relation.diplomacyBases)
            {
                icons.Add(AtlasManager.GetBaseIconPicName(baseInfo.Type));
                labels.Add(baseInfo.BaseName);
                values.Add(baseInfo.id);
            }
            // IndexOf compares the boxed values by Equals, so a matching id gives its position and
            // a missing one gives -1.
            var currIndex = values.IndexOf(_selectedAsteroidId);
            _asteroidSelectionCombobox.SetItems(icons, null, labels, null, currIndex, values);
        }

        if (currentAsteroid != null)
        {
            // Starbase level and cannon count are shown only once some access level above NONE is
            // obtained; otherwise "?" is shown.
            if (_starbaseLvl != null)
                _starbaseLvl.text = currentAsteroid.AccessLevel > AstroLords.Domain.Missions.Result.ObtainedAccessLevel.NONE ? currentAsteroid.starBase.Level.ToString() : "?";
            if (_cannonsCount != null)
                _cannonsCount.text = currentAsteroid.AccessLevel > AstroLords.Domain.Missions.Result.ObtainedAccessLevel.NONE ? currentAsteroid.starBase.RepairedCannonsCount.ToString() : "?";
        }

        // Union base details are requested only for a union relation whose prefab has the union
        // base labels assigned.
        var unionInfo = _relation as UnionInfo;
        if (unionInfo != null && _unionAsterLaunchedConveyors != null)
        {
            UpdateUnionBaseInfo();
        }
    }

    /// <summary>
    /// Handler for the combobox; choosing the already selected base returns early, and any other
    /// choice causes a full redraw so every per-base label follows the new id.
    /// </summary>
    public void OnBaseSelectionChanged()
    {
        var baseId = (long)_asteroidSelectionCombobox.SelectedItem;
        if (baseId == _selectedAsteroidId)
            return;
        _selectedAsteroidId = baseId;
        UpdateView();                
    }

    /// <summary>
    /// Fills relation-wide statistics: war and aggression relations share the DiplomacyStatistics
    /// block, and only war relations also get the sabotage panel.
    /// </summary>
    private void UpdateRelationInfoView()
    {
        DiplomacyStatistics stat = null;
        var wRel = _relation as WarInfo;
        if (wRel != null)
        {
            stat = wRel.statistics;
            UpdateSabotageView();
        }
        var aRel = _relation as AgressionInfo;
        if (aRel != null)
            stat = aRel.statistics;

        // _myAttackCount stands for the whole statistics group, so the other statistic labels are
        // written without their own null checks.
        if (stat != null && _myAttackCount != null)
        {
            _myAttackCount.text = stat.myAttackCount.ToString();
            _enemyAttackCount.text = stat.enemyAttackCount.ToString();
            _wins.text = stat.wins.ToString();
            _defeats.text = stat.defeats.ToString();
            _loot.text = stat.loot.ToString();
            _lostLoot.text = stat.lostedLoot.ToString();
            _enemySpies.text = stat.enemySpies.ToString();
            _enemySpiesLost.text = stat.enemySpiesLost.ToString();
            _mySpiesLost.text = stat.mySpiesLost.ToString();
            // My spies on the enemy are summed over all war bases, so bases with 2, 0 and 5 spies
            // give 7; aggression relations show 0.
            var mySpiesOnBase = 0;
            if (wRel != null)
            {
                foreach (var b in wRel.warBases)
                    mySpiesOnBase += b.spies;
            }
            _mySpiesOnEnemyBase.text = mySpiesOnBase.ToString();
        }

        var uRel = _relation as UnionInfo;
        // As with the statistics group, _enemySpiesOnAlly stands for all the union statistic
        // labels.
        if (uRel != null && _enemySpiesOnAlly != null)
        {
            _enemySpiesOnAlly.text = uRel.unionStatInfo.spies.ToString();
            _allyAttacks.text = uRel.unionStatInfo.jointAttacks.ToString();
            _supportsForMe.text = uRel.unionStatInfo.incomingAssists.ToString();
            _supportsForAlly.text = uRel.unionStatInfo.outcomingAssists.ToString();
            _counterEspionagesForMe.text = uRel.unionStatInfo.incomingCounterespionage.ToString();
            _counterEspionagesForAlly.text = uRel.unionStatInfo.outcomingCounterespionage.ToString();
        }

        // The union-breaking panel is refreshed here as well as every frame, so it is correct as
        // soon as the view is redrawn.
        UpdateUnionBreaking();
    }

    /// <summary>
    /// For a union, expireAt 0 means the union is intact; a positive value is the server tick at
    /// which the breaking union ends.
    /// </summary>
    private void UpdateUnionBreaking()
    {
        var union = _relation as UnionInfo;
        if (union != null)
        {
            if (_unionNotBreakingParent != null)
                _unionNotBreakingParent.SetActive(union.expireAt == 0);
            if (_unionBreakingParent != null)
                _unionBreakingParent.SetActive(union.expireAt > 0);
            if (union.expireAt > 0)
            {
                // With expireAt 1000 and a server tick of 940, remaining is 60 and is formatted as
                // a day-hour-minute-second countdown.
                var remaining = union.expireAt - AppGlobalVariables.ServerTick;
                if (_unionBreakingRemainingTime != null)
                    _unionBreakingRemainingTime.text = remaining.ToDayHourMinutesSecondsString();
                // Once the break time has passed, the popup closes; since this runs every frame,
                // that happens right after expiry.
                if (remaining < 0)
                    PopUpController.Instance.closePopup();
            }
        }
    }

    /// <summary>
    /// Own always opens the player's profile, and an existing relation opens the full relation
    /// popup; only empty slots and offers reach the per-type switch.
    /// </summary>
    public void OnClick()
    {
        if (_type == DiplomacyRelationshipType.Own)
        {
            ProfileView2.Show(PlayerModel.CurrPlayerName);
            return;
        }
        if (_relation != null)
        {
            ShowRelation(_relation);
            return;
        }

        switch (_type)
        {
            case DiplomacyRelationshipType.Own:
                ProfileView2.Show(PlayerModel.CurrPlayerName);
                break;
            case DiplomacyRelationshipType.Agression:
                PopUpController.Instance.showAlertWithMessageKey("AGRESSION_DESCRIPTION");
                break;
            case DiplomacyRelationshipType.Espionage:
                // The checks run in a fixed order: missing science comes before the premium limit,
                // which comes before an in-progress mission, and a free slot is the fallback.
                if (_blockedByScience)
                {
                    PopUpController.Instance.showAlertWithMessageKey("ESPIONAGE_LEARN_SCIENCE_DESCRIPTION");
                }
                else if (_blockedByPremService)
                {
                    PremiumServicesView.ShowBuyServiceProposition(AstroLordsLocalization.getValue("ESPIONAGE_BUY_SERVICE_DESCRIPTION"), PremiumServicesConfig.IncreaseEspionageSlotsLimit, null);
                }
                else if (_inProgress)
                {
                    PopUpController.Instance.showAlertWithMessageKey("ESPIONAGE_PROGRESS_DESCRIPTION");
                }
                else
                {
                    PopUpController.Instance.showAlertWithMessageKey("ESPIONAGE_FREE_SLOT_DESCRIPTION");
                }
                break;
            case DiplomacyRelationshipType.PirateRaid:
                if (_blockedByScience)
                {
                    PopUpController.Instance.showAlertWithMessageKey("PIRATE_RAID_LEARN_SCIENCE_DESCRIPTION");
                }
                else if (_blockedByPremService)
                {
                    PremiumServicesView.ShowBuyPremiumAccountProposition(AstroLordsLocalization.getValue("PIRATE_RAID_BUY_PREM_ACCOUNT_DESCRIPTION"), null);
                }
                else if (_inProgress)
                {
                    PopUpController.Instance.showAlertWithMessageKey("PIRATE_RAID_PROGRESS_DESCRIPTION");
                }
                else
                {
                    // A free, unblocked raid slot opens the raid sending popup from the base
                    // currently shown.
                    SendMissionWithCyborgsPopup.ShowSendPirateRaid(BaseView2.ShownBaseId);
                }
                break;
            case DiplomacyRelationshipType.None:
                if (!string.IsNullOrEmpty(_unionOfferPlayerName))
                {
                    UnionProposalPopup.Show(_unionOfferPlayerName, _unionOfferIsIncoming);
                }
                break;
            case DiplomacyRelationshipType.Union:
                if (_blockedByScience)
                {
                    PopUpController.Instance.showAlertWithMessageKey("UNION_LEARN_SCIENCE_DESCRIPTION");
                }
                else if (_blockedByPremService)
                {
                    PremiumServicesView.ShowBuyServiceProposition(AstroLordsLocalization.getValue("UNION_BUY_SERVICE_DESCRIPTION"), PremiumServicesConfig.IncreasingUnionLimit, null);
                }
                else
                {
                    // An unblocked union slot opens player search, and the chosen name is passed
                    // on to OnPlayerNameSelectedForUnionProposing.
                    SearchView.ShowSearch(AstroLordsLocalization.getValue("UNION_OFFER_BTN"), OnPlayerNameSelectedForUnionProposing);
                }
                break;
        }
    }

    /// <summary>
    /// Does nothing for a null or empty name; otherwise it sends a union offer and hides the
    /// waiting overlay whatever the outcome.
    /// </summary>
    private void OnPlayerNameSelectedForUnionProposing(string playerName)
    {
        if (string.IsNullOrEmpty(playerName)) return;
        _unionOfferResponseWaiting.ShowWaiting();
        DiplomacyService.instance.UnionCreateOffer(playerName, success => { _unionOfferResponseWaiting.Hide(); });
    }

    /// <summary>
    /// Opens the relation popup prefab and fills it with the given relation; OnClick uses this so a
    /// slot expands into its detailed view.
    /// </summary>
    public static void ShowRelation(DiplomacyRelationInfo relation)
    {
        var diplomacyRelView = PopUpController.Instance.showPopUp("Diplomacy/DiplomacyRelationPopup").GetComponent<DiplomacyRelationView>();
        diplomacyRelView.Show(relation);
    }

    public void OnClosePressed()
    {
        PopUpController.Instance.closePopup();
    }

    /// <summary>
    /// Starts a ROBBERY mission from the currently shown own base against the selected enemy base.
    /// </summary>
    public void OnAttackPressed()
    {
        SendMissionWithCaptainsPopup.Show(MissionType.ROBBERY, BaseView2.ShownBaseId, _relation.baseById(_selectedAsteroidId), null);
    }

    public void OnSendSpiesPressed()
    {
        // Spies are sent to the base with the highest access level, not to the base selected in
        // the combobox.
        SendMissionWithCyborgsPopup.ShowSendEspionage(BaseView2.ShownBaseId, _relation.baseById(_relation.GetAsteroidIdWithMaxAccessLevel()));
    }

    public void InspectBasePressed()
    {
        _inspectWaiting.ShowWaiting();
        // The overlay's Hide method is passed as the completion callback, so the overlay closes
        // when the request finishes.
        DiplomacyController.WatchPlayerBase(_relation.userName, _selectedAsteroidId, _inspectWaiting.Hide);
    }

    /// <summary>
    /// For an ally, counter-espionage goes to the selected ally base; for any other relation, a
    /// base is chosen from the service's list of bases with activity.
    /// </summary>
    public void OnCounterEspionagePressed()
    {
        if (_relation is UnionInfo)
        {
            SendMissionWithCyborgsPopup.ShowSendCounterEspionageToAlly(BaseView2.ShownBaseId, _relation.baseById(_selectedAsteroidId));
            return;
        }
        
        var allBases = DiplomacyService.instance.getBasesWithActivityByUserName(_relation.userName);
        var idAsteroidWithMaxActivity = -1L;
        // The loop keeps the last listed id but stops early at the currently shown base: for bases
        // A, B, C with B shown it picks B, with none shown it picks C, and with an empty list it
        // picks -1.
        foreach (var atrInfo in allBases)
        {
            idAsteroidWithMaxActivity = atrInfo.id;
            if (atrInfo.id == BaseView2.ShownBaseId)
                break;
        }
        SendMissionWithCyborgsPopup.ShowCounterEspionage(idAsteroidWithMaxActivity, _relation.userName);
    }

    public void OnSupportPressed()
    {
        SendMissionWithCaptainsPopup.Show(MissionType.SUPPORT, BaseView2.ShownBaseId, _relation.baseById(_selectedAsteroidId), null);
    }

    /// <summary>
    /// Breaking starts only for a union that is not already breaking, and only after the player
    /// confirms.
    /// </summary>
    public void OnBreakUnionPressed()
    {
        var union = _relation as UnionInfo;
        if (union == null) return;
        if (union.expireAt > 0) return;
        ConfirmationPopup.Show(confirmed =>
        {
            if (!confirmed) return;
            _breakUnionWaiting.ShowWaiting();
            DiplomacyService.instance.UnionBreak(_relation.userName, success => { _breakUnionWaiting.Hide(); });
        }, AstroLordsLocalization.getValue("UNION_DISOLVE_POPUP_TEXT"));
    }

	/// <summary>
	/// After confirmation, evacuates spies from the selected base; with none there, it breaks the
	/// link with that enemy instead.
	/// </summary>
	public void OnEvacuationPressed()
	{
		ConfirmationPopup.Show(confirmed =>
		{
			if (!confirmed) return;
			var count = DiplomacyService.instance.mySpiesOnEnemyBase(_selectedAsteroidId, _relation.userName);
			_evacuationWaiting.ShowWaiting();

			// The spy count on the selected base decides which mission is sent; in either case the
			// popup closes only on a non-null mission or a successful result.
			if (count > 0)
			{
				PlayerModel.CurrPlayer.Missions.MissionCreateSpiesEvacuation(_relation.userName, _relation.playerType, _selectedAsteroidId, false, (mission) =>
				{
					_evacuationWaiting.Hide();
					if (mission != null)
						PopUpController.Instance.closePopup();
				});
			}
			else
			{
				PlayerModel.CurrPlayer.Missions.MissionBreakLinkWithEnemy(_relation.userName, _relation.playerType, success =>
				{
					_evacuationWaiting.Hide();
					if (success)
						PopUpController.Instance.closePopup();
				});
			}
		}, AstroLordsLocalization.getValue("DIPLOMACY_EVACUATION_CONFIRMATION"));
	}

    /// <summary>
    /// Shows the sabotage panel only when the selected base is a war base with an active sabotage
    /// type, with its localized effect and percentage.
    /// </summary>
    private void UpdateSabotageView()
    {
        if (_currSabotageParent == null)
            return;

        var basee = _relation.baseById(_selectedAsteroidId) as WarBaseInfo;
        bool sabotaged = basee != null && (basee.sabotageType != SabotageType.NONE);
        _currSabotageParent.SetActive(sabotaged);

        if (!sabotaged)
            return;

        _currSabotageDescription.text = GetLocalizedSabotageDescription(basee.sabotageType, basee.CalcSabotagePercentage());
    }

    /// <summary>
    /// Sabotage is refused against alien players, and otherwise needs a selected war base with an
    /// access level of at least 1.
    /// </summary>
    public void OnSabotagePressed()
    {
        if (_relation.playerType == PlayerType.ALIEN)
        {
            PopUpController.Instance.showAlertWithMessageKey("SABOTAGE_ON_ALIEN_NOT_POSSIBLE");
        }
        else
        {
            var basee = _relation.baseById(_selectedAsteroidId) as WarBaseInfo;

            if (basee == null)
                return;

            // The access level enum is compared as its integer value, so any level with value 0 or
            // below is rejected.
            int accessLevel = (int)basee.AccessLevel;
            if (accessLevel < 1)
                return;

            SabotagePopUpObserver.Show(basee);
        }
    }

    /// <summary>
    /// Builds the sabotage effect text as the localized label followed by ": -" and the percentage,
    /// so HABITAT at 25 yields the habitat label with ": -25%"; unlisted types give an empty
    /// string.
    /// </summary>
    public static string GetLocalizedSabotageDescription(SabotageType sabotageType, int percent)
    {
        string description = string.Empty;

        switch (sabotageType)
        {
            case SabotageType.HABITAT:
                description = AstroLordsLocalization.getValue("HABITAT") + ": -" + percent.ToString() + "%";
                break;
            case SabotageType.MINERALS_PRODUCTION:
                description = AstroLordsLocalization.getValue("MINERALS_PRODACTION") + ": -" + percent.ToString() + "%";
                break;
            case SabotageType.SHELL_PRODUCTION:
                description = AstroLordsLocalization.getValue("WEAPON_PRODACTION") + ": -" + percent.ToString() + "%";
                break;
            case SabotageType.STARBASE_REPAIR:
                description = AstroLordsLocalization.getValue("RADA_CANNON_REPAIR") + ": -" + percent.ToString() + "%";
                break;
            default:
                break;
        }

        return description;
    }

    /// <summary>
    /// On the first call with no data it requests the ally's profile and returns;
    /// OnUnionBasesLoaded stores the bases and calls this again to fill the labels.
    /// </summary>
    private void UpdateUnionBaseInfo()
    {
        if (_unionBases == null)
        {
            _unionBasesWaiting.ShowWaiting();
            AppService.ProfileService.ProfileOtherUserInspect(_relation.userName).AddResponderWithCommand<ProfileOtherUserInspectCommand>(OnUnionBasesLoaded);
            return;
        }

        ProfileUnionBaseInfo baseInfo = null;
        // The cached list is searched for the selected id, so switching bases afterwards reuses
        // the loaded data without a new request.
        foreach (var b in _unionBases)
        {
            if (b.id == _selectedAsteroidId)
            {
                baseInfo = b;
                break;
            }
        }

        _unionAsterLaunchedConveyors.text = baseInfo.GetProductionCurrentAndLimit;
        _unionAsterBuildingUpgrades.text = baseInfo.processedBuildingsNumber.ToString();
        _unionAsterCapsCount.text = baseInfo.lordsNumber.ToString();
        _unionIncomingAttacksCount.text = baseInfo.inputAttacksNumber.ToString();
    }

    /// <summary>
    /// Profile response callback: hides the overlay, caches the union bases and fills in the
    /// labels.
    /// </summary>
    private void OnUnionBasesLoaded(ProfileOtherUserInspectCommand command)
    {
        _unionBasesWaiting.Hide();
        _unionBases = command.unionBases;
        UpdateUnionBaseInfo();
    }

    /// <summary>
    /// Works out the nearest expiry: an aggression relation takes its own expireAt, and a war
    /// relation takes the earliest non-zero base expireAt.
    /// </summary>
    private void UpdateExpirationTime()
    {
        _expireAt = long.MaxValue;

        var aggRel = _relation as AgressionInfo;
        if (aggRel != null)
            _expireAt = aggRel.expireAt;

        var wRel = _relation as WarInfo;
        if (wRel != null)
        {
            foreach (var b in wRel.warBases)
            {
                // Zero means that base has no expiry, so bases with 0, 500 and 300 give 300.
                if (b.expireAt < _expireAt && b.expireAt != 0)
                    _expireAt = b.expireAt;
            }
        }
    }

    /// <summary>
    /// Shows the remaining time to _expireAt, and hides the panel when the value is still
    /// long.MaxValue.
    /// </summary>
    private void UpdateExpiration()
    {
        if (_expirationParent == null)
            return;

        bool withMsg = _expireAt != long.MaxValue;

        _expirationParent.SetActive(withMsg);

        if (withMsg)
            _expirationLabel.text = (_expireAt - AppGlobalVariables.ServerTick).ToDayHourMinutesSecondsString();
    }

    /// <summary>
    /// Shows the aggression expiry explanation for aggression relations and the spy-related one for
    /// every other relation.
    /// </summary>
    public void OnExpirationInfoPressed()
    {
        if (_relation is AgressionInfo)
            PopUpController.Instance.showAlertWithMessageKey("AGRESSION_EXPIRATION_DESCRIPTION");
        else
            PopUpController.Instance.showAlertWithMessageKey("NO_SPIES_EXPIRATION_DESCRIPTION");
    }
}
