using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using AstroLords.Domain.Diplomacy;
using AstroLords.Domain.Missions;
using AstroLords.Services;
using AstroLords.UI.Missions;
using AstroLords.Network;
using AstroLords.Domain;
using AstroLords.Player;
using AstroLords.Base;
using AstroLords.UI;
using AstroLords.Domain.Base;
using AstroLords.UI.Diplomacy.Domain;
using AstroLords.Buffs;
using AstroLords.Domain.Espionage;
using AstroLordsResources;
using AstroLords.Configs;
using System;
using AstroLords.Premium;
using AstroLords.Ui.Tooltip;
using AstroLords.Domain.OortCloud;
using System.Linq;

/// <summary>
/// Bindable state behind the diplomacy scene: the player's spies, aggressions, wars, unions, union
/// offers, own bases and conflicts, plus derived slot limits and counts. Each stored property
/// announces its own name to Binding when set. The derived properties are computed on every read
/// and have empty setters, so their bound views refresh only when something else announces them.
/// </summary>
[Beebyte.Obfuscator.Skip]
[Serializable]
public class DiplomacyModel: IBindable, IModelBindable, IDealloc
{
    private DiplomacyConfig _config;
    private MissionsStatistics _statistics;
        
    [SerializeField] private int _spies;
    private List<AgressionInfo> _agressions = new List<AgressionInfo>();
    private List<WarInfo> _wars = new List<WarInfo>();
    private List<UnionInfo> _unions = new List<UnionInfo>();
    private List<UnionOfferInfo> _unionOffers = new List<UnionOfferInfo>();
    private List<ExtendedBaseInfo> _bases = new List<ExtendedBaseInfo>();
    private List<WarInfo> _conflicts = new List<WarInfo>();

    /// <summary>
    /// Drops the list references so they can be collected once the scene is torn down.
    /// </summary>
    public void Dealloc()
    {
        _agressions = null;
        _wars = null;
        _unions = null;
        _bases = null;
        _conflicts = null;
    }

    [Bindable]
    public virtual DiplomacyConfig config
    {
        get
        {
            return _config;
        }
        set
        {
           _config = value;
           Binding.dataModelChanged(this, "config");
        }
    }

    [Bindable]
    public virtual MissionsStatistics statistics
    {
        get
        {
            return _statistics;
        }
        set
        {
           _statistics = value;
           Binding.dataModelChanged(this, "statistics");
        }
    }

    [Bindable]
    public virtual int spies
    {
        get
        {
            return _spies;
        }
        set
        {
           _spies = value;
           Binding.dataModelChanged(this, "spies");
        }
    }

    [Bindable]
    public virtual List<AgressionInfo> agressions
    {
        get
        {
            return _agressions;
        }
        set
        {
           _agressions = value;
           Binding.dataModelChanged(this, "agressions");
        }
    }

    [Bindable]
    public virtual List<WarInfo> wars
    {
        get
        {
            return _wars;
        }
        set
        {
           _wars = value;
           Binding.dataModelChanged(this, "wars");
        }
    }

    [Bindable]
    public virtual List<UnionInfo> unions
    {
        get
        {
            return _unions;
        }
        set
        {
            _unions = value;
            Binding.dataModelChanged(this, "unions");
        }
    }

    [Bindable]
    public virtual List<UnionOfferInfo> unionOffers
    {
        get
        {
            return _unionOffers;
        }
        set
        {
            _unionOffers = value;
            Binding.dataModelChanged(this, "unionOffers");
        }
    }

    [Bindable]
    public virtual List<ExtendedBaseInfo> bases
    {
        get
        {
            return _bases;
        }
        set
        {
            _bases = value;
            Binding.dataModelChanged(this, "bases");
        }
    }

    [Bindable]
    public virtual List<WarInfo> conflicts
    {
        get
        {
            return _conflicts;
        }
        set
        {
            _conflicts = value;
            Binding.dataModelChanged(this, "conflicts");
        }
    }

    [Bindable]
    public virtual int warSlotsLimit
    {
        get
        {
            // Runs the configured base limit through the buff system under the war slot key for
            // the player currently shown, so active buffs can raise it.
            BuffableInt buffable = new BuffableInt(
                        config.warSlotsLimit, 
                        "DIPLOMACY/WAR_SLOT_LIMIT", 
                        BaseView2.ShownPlayer.Id,
                        new AstroLords.Buffs.PredicatesCollection());
            int limit = buffable.Value;

            // The buffable wrapper is destroyed right after reading, so each read builds and
            // releases its own instance.
            buffable.Destroy();

            return limit;
        }
        set
        {
        }
    }

    [Bindable]
    public virtual int warSlotsLimitByScience
    {
        get
        {
            // The science level selects the entry used below; level 0 means no bonus from science
            // at all.
            int level = ScienceService.instance.Storage.scienceByName("PROTECTION_espionage").level;
            if (level > 0)
            {
                // Level N reads the first buff of entry N-1. For example, at level 2 with a buff
                // value of 1.0 and a base limit of 3, this returns 4. The cast to int drops any
                // fraction.
                return (int) ScienceService.instance.Storage.scienceByName("PROTECTION_espionage").config.levels[ScienceService.instance.Storage.scienceByName("PROTECTION_espionage").level - 1].buffs[0].buffValue + config.warSlotsLimit;
            }
            else
            {
                return config.warSlotsLimit;
            }
        }
        set
        {
        }
    }

    [Bindable]
    public virtual string warSlotsLimitBonus
    {
        get
        {
            // Shows only the part of the buffed limit above the science-based one. A buffed limit
            // of 6 against 4 by science gives "[FF00FF]+2"; zero or less gives an empty string.
            return warSlotsLimit - warSlotsLimitByScience > 0 ? "[FF00FF]+" + (warSlotsLimit - warSlotsLimitByScience) : string.Empty;
        }
        set
        {
        }
    }

    [Bindable]
    public virtual int unionsAndPropositionsCount
    {
        get { return unions.Count + unionOffers.Count; }
        set { }
    }

    [Bindable]
    public virtual int unionNumLimit
    {
        get { return DiplomacyService.CalcUnionsCapacity(); }

        set { }
    }

    [Bindable]
    public virtual int freeUnionSlots
    {
        // Configured capacity minus current unions; pending offers are not subtracted here.
        get { return unionNumLimit - unions.Count; }

        set { }
    }

    [Bindable]
    public virtual int raidSlotsLimit
    {
        get
        {
            return DiplomacyService.CalcPirateRaidsCapacity();
        }
        set
        {
        }
    }

    [Bindable]
    public virtual int espionageSlotsLimit
    {
        get
        {
            return DiplomacyService.CalcEspionagesCapacity();
        }
        set
        {
        }
    }


    [Bindable]
    public virtual int WarsCount
    {
		get
        {
            // Counts wars from the service plus the shown player's in-progress espionage missions,
            // so a spy mission on its way counts before any war exists.
            return wars.Count + BaseView2.ShownPlayer.Missions.GetInProgressMissionsByType(MissionType.ESPIONAGE).Count; 
        }
        set
        {}
    }

    [Bindable]
    public virtual int ConflictsCount
    {
        // Conflicts are counted the same way, with in-progress pirate raids added.
        get { return conflicts.Count + BaseView2.ShownPlayer.Missions.GetInProgressMissionsByType(MissionType.PIRATE_RAID).Count; }
        set { }
    }
}

/// <summary>
/// Scene controller for the diplomacy screen. It copies state from the diplomacy service and the
/// current player's missions into the model, and reacts to mission, diplomacy and buff events. Its
/// static helpers open espionage, counter-espionage, union and base-inspection flows from anywhere
/// in the game.
/// </summary>
public class DiplomacyController : BaseTypeSceneController<DiplomacyModel, DiplomacyView>
{
    /// <summary>
    /// Keeps the exact missions model that was subscribed, so unregistering detaches from the same
    /// instance even if the current player changes.
    /// </summary>
    private MissionsModel _observedMissions;

    #region Static functions{
    /// <summary>
    /// Opens the counter-espionage popup only if the user has activity on at least one of our
    /// bases; otherwise it shows an alert.
    /// </summary>
    public static void showCounterEspionageByUserName(string userName)
    {
        List<ExtendedBaseInfo> bases = DiplomacyService.instance.getBasesWithActivityByUserName(userName);
        if (bases.Count > 0)
        {
            Dictionary<long,EspionageActivityStorage> storages = DiplomacyService.instance.getStoragesWithActivityByUserName(userName);
            PopUpController.Instance.showPopUpWithData("Diplomacy/Espionage/contr_espionage_pop_up", new CounterEspionagePopUpData(userName, bases, storages));
        }
        else
        {
            PopUpController.Instance.showAlertWithMessageKey("ALERT_NO_AGRESSIONS");
        }
    }

    public static void showEspionageByUserName(string userName, AstroLords.Domain.Diplomacy.PlayerType playerType, bool showSendSpiesPopUp, WarBaseInfo currentBase)
    {
        DiplomacyRelationInfo relation = DiplomacyService.instance.getRelation(userName, playerType);
        // With no relation, an aggression or a neutral relation there is no war to spy through, so
        // the player is sent to the send-spies window or shown an alert, depending on the flag.
        if (relation == null || relation is AgressionInfo || relation.relationship == DiplomacyRelationship.NEUTRAL)
        {
            if (showSendSpiesPopUp)
            {
                PopUpController.Instance.showPopUpWithData("Missions/Espionage/send_spy_window", new SendSpiesPopUpData(MissionType.ESPIONAGE, BaseService<BasesService>.instance.ExtendedBases, userName, null, null, playerType, null));
            }
            else
            {
                PopUpController.Instance.showAlertWithMessageKey("PROFILE_ALERTS_SEND_SPIES");
            }
            return;
        }

        // Allies cannot be spied on; this returns silently with no popup.
        if (relation.relationship == DiplomacyRelationship.UNION)
        {
            return;
        }

        if (assertNotEnoughEnemyBases(relation.bases))
        {
            return;
        }

        if (!(relation is WarInfo))
        {
            Debug.LogWarning("Not found war with relation " + userName + " " + relation);
            return;
        }

        // If no base with spies was passed in, the first war base that has spies becomes the
        // focus; if none has spies, currentBase stays as it was.
        if (currentBase == null || currentBase.spies == 0)
        {
            foreach (WarBaseInfo warBase in (relation as WarInfo).warBases)
            {
                if (warBase.spies > 0) { currentBase = warBase; break; }
            }
        }

        PopUpController.Instance.showPopUpWithData("Diplomacy/Espionage/espionage_pop_up", new EspionagePopUpData(relation.getUserName,
            (relation as WarInfo).warBases, BaseService<BasesService>.instance.ExtendedBases, relation.playerType, currentBase));
    }

    public static void showEspionageByAlien(AlienAsteroidInfo info)
    {
        // A known relation goes through the normal per-user espionage flow. Otherwise the
        // send-spies window opens with this asteroid's base as the only target.
        if (DiplomacyService.instance.getDiplomacyRelation(info.baseInfo.relationship.getUserName, info.baseInfo.relationship.playerType) != null)
        {
            showEspionageByUserName(info.baseInfo.relationship.getUserName, info.baseInfo.relationship.playerType, true, null);
        }
        else
        {
            List<BaseInfo> bases = new List<BaseInfo>();
            bases.Add(info.baseInfo);
            PopUpController.Instance.showPopUpWithData("Missions/Espionage/send_spy_window",
                new SendSpiesPopUpData(MissionType.ESPIONAGE, BaseService<BasesService>.instance.ExtendedBases, info.baseInfo.relationship.getUserName, bases, null, info.baseInfo.relationship.playerType, null));
        }
    }
	
    /// <summary>
    /// Returns true only when the inner error message is the war slot overlimit code, after
    /// offering the premium service that raises the limit; callers treat false as not handled.
    /// </summary>
    public static bool handleWarSlotOverlimitException(ServiceException exception)
    {
        if (!exception.InnerException.Message.Equals("WAR_SLOTS_OVERLIMIT"))
        {
            return false;
        }

        PremiumServicesView.ShowBuyServiceProposition(string.Empty, PremiumServicesConfig.IncreaseEspionageSlotsLimit, null);
        return true;
    }
    #endregion

    #region Service responders{
    private static void OnInspectOtherUserFail(ServiceException exception)
    {
        PopUpController.Instance.showAlertWithMessageKey("PROFILE_ALERTS_SEND_SPIES");
    }
    #endregion

    protected override void Init()
    {
        base.Init();
    }

    public override void OnDisable()
    {
        base.OnDisable();
    }

    protected override void OnConfigLoad()
    {
        base.OnConfigLoad();
        // The config must be set before the buff refresh below, because the war slot getters read
        // config.warSlotsLimit.
        this._model.config = ConfigController.Instance.getConfig<DiplomacyConfig>();
        OnBuffsUpdated();
    }

    public override void mainRequest()
    {
        // Asks the service to refresh statistics, then copies the current diplomacy and mission
        // state into the model.
        DiplomacyService.instance.updateDiplomacyStatistics();
        OnDiplomacyChange(DiplomacyService.DiplomacyChangedReason.Other);
        onMissionsChange(null);
    }

    #region Notifications{
    protected override void registerNotifications()
    {
        base.registerNotifications();

        _observedMissions = AstroLords.Player.PlayerModel.CurrPlayer.Missions;
        _observedMissions.OnMissionsChange += onMissionsChange;
        _observedMissions.OnIncomingEspionageMissionResult += OnIncomingEspionageMissionResult;
        _observedMissions.OnEspionageArrived += OnEspionageArrived;
        _observedMissions.OnCreateEvacuation += OnCreateEvacuation;

        AstroLords.Services.DiplomacyService.OnDiplomacyChange += OnDiplomacyChange;
        BuffsController.OnBuffsUpdated += OnBuffsUpdated;
    }

    protected override void unRegisterNotifications()
    {
        base.unRegisterNotifications();

        _observedMissions.OnMissionsChange -= onMissionsChange;
        _observedMissions.OnIncomingEspionageMissionResult -= OnIncomingEspionageMissionResult;
        _observedMissions.OnEspionageArrived -= OnEspionageArrived;
        _observedMissions.OnCreateEvacuation -= OnCreateEvacuation;
        _observedMissions = null;

        AstroLords.Services.DiplomacyService.OnDiplomacyChange -= OnDiplomacyChange;
        BuffsController.OnBuffsUpdated -= OnBuffsUpdated;
    }

    private void OnEspionageArrived(EspionageMissionInfo espionageMissionInfo)
    {
        // An espionage arrival, an incoming espionage result and a new evacuation all trigger a
        // full refresh through mainRequest.
        mainRequest();
    }

    private void onMissionsChange(MissionInfo mission)
    {
        // Statistics always come from the current player, whatever player is shown.
        this._model.statistics = AstroLords.Player.PlayerModel.CurrPlayer.Missions.getStatistics;
    }

    private void OnIncomingEspionageMissionResult(IncomingEspionageResultInfo result)
    {
        this.mainRequest();
    }

    private void OnCreateEvacuation(EvacuationSpiesMissionInfo mission)
    {
        mainRequest();
    }
    #endregion

    #region DiplomacyService notifications {

    private void OnDiplomacyChange(DiplomacyService.DiplomacyChangedReason reason)
    {
        this._model.spies = DiplomacyService.instance.spies;

        // These model properties receive the service's own list references, not copies. Bases, in
        // contrast, is rebuilt as a new list from the bases dictionary values.
        _model.agressions = DiplomacyService.instance.agressions;
        _model.wars = DiplomacyService.instance.wars;
        _model.unions = DiplomacyService.instance.unions;
        _model.unionOffers = DiplomacyService.instance.unionOffers;

        _model.bases = new List<ExtendedBaseInfo>(BaseService<BasesService>.instance.Bases.Values);

        _model.conflicts = DiplomacyService.instance.conflicts;

        onMissionsChange(null);

        // WarsCount is computed, so it is announced by hand to refresh views after wars change.
        Binding.dataModelChanged(_model, "WarsCount");
    }

    void OnBuffsUpdated()
    {
        // Each line reads the computed limit against current buffs and passes it to that
        // property's setter.
        _model.warSlotsLimit        = _model.warSlotsLimit;
        _model.raidSlotsLimit       = _model.raidSlotsLimit;
        _model.espionageSlotsLimit  = _model.espionageSlotsLimit;
        _model.unionNumLimit        = _model.unionNumLimit;
    }
    #endregion

    #region View responders {

    public void OnAttackBtn(DiplomacyRelationInfo info)
    {
        SendMissionWithCaptainsPopup.Show(new MissionAttackPopUpInfo(info.getUserName, info.playerType));
    }

    public void OnUnionOfferBtn(DiplomacyRelationInfo relation)
    {
        if (relation.playerType == PlayerType.ALIEN)
        {
            PopUpController.Instance.showAlertWithMessageKey("CANT_FORM_UNION");
        }
        else
        {
            // Aliens are rejected above; only other players get a union offer request.
            DiplomacyService.instance.UnionCreateOfferWithErrors(relation.getUserName);
        }
    }

    public void OnCounterEspionageClick(string userName)
    {
        showCounterEspionageByUserName(userName);
    }

    public void OnAddPirateRaidSlotsClick(GameObject sender)
    {
        PremiumServicesView.ShowBuyPremiumAccountProposition(AstroLordsLocalization.getValue("PREMIUM_BUY_ACCOUNT_FOR_RAIDS"), null);
    }

    public void OnUnionCounterEspionageClick(string userName)
    {
        DiplomacyRelationInfo relation = DiplomacyService.instance.getRelation(userName, PlayerType.USER);
        // Targets the ally's asteroid with the highest access level, starting from the base
        // currently shown.
        SendMissionWithCyborgsPopup.ShowSendCounterEspionageToAlly(BaseView2.ShownBaseId, relation.baseById(relation.GetAsteroidIdWithMaxAccessLevel()));
    }

    public void OnUnionBreackClick(UnionInfo union)
    {
        // A union with a non-zero expiry only gets the confirmation message, with no service call.
        // Otherwise a dissolve popup asks first, and OnAcceptUnionBreakClick sends the break.
        if (union.expireAt > 0)
        {
            onBreakUnion(null);
        }
        else
        {
            PopUpController.Instance.showPopUpWithData("Diplomacy/Unions/alliance_disolve_popup", union.userName);
        }
    }

    public void OnAcceptUnionBreakClick(string userName)
    {
        PopUpController.Instance.closePopup();
        // The popup closes before the request, and the message appears only once the response
        // arrives.
        DiplomacyService.instance.UnionBreak(userName, null).AddResponder<Response>(onBreakUnion, null);
    }

    public static void ShowUnionTransportLordsPopup(UnionInfo union)
    {
        SendMissionWithCaptainsPopup.Show(new MissionAttackPopUpInfo(union.userName, GoalInfo.HelpGoal, union.bases, PlayerType.USER, null, null));
    }

    public void OnUnionTransportLordsClick(UnionInfo union)
    {
        ShowUnionTransportLordsPopup(union);
    }

    private void onBreakUnion(Response response)
    {
        PopUpController.Instance.showLocalizedMessage("UNION_IS_BREAK");
    }

    public void OnEspionageBtn(DiplomacyRelationInfo info)
    {
        showEspionageByUserName(info.getUserName, info.playerType, true, null);
    }

    public void OnDiplomacyClose()
    {
        PopUpController.Instance.closePopup();
    }

    #endregion

    [SerializeField] private GameObject _diplomacyUnderDevelopment;
    //Fractions

    public override void OnEnable()
    {
        base.OnEnable();
        
        // The under-development overlay follows the general visualization config each time the
        // scene is enabled.
        _diplomacyUnderDevelopment.SetActive(ConfigGeneralVisualization.Instance.FractionsUnderDevelopment);

        DiplomacyService.CacheDiplomacyPlayersInfo();
    }

    #region Wars, conflicts and alliances navigation
    /// <summary>
    /// Returns 0 when no base is known, 4 for any base of a union partner, the stored access level
    /// for a war base, and 0 for anything else. For example, an ally's base gives 4 whatever its
    /// stored level.
    /// </summary>
    static int GetAccessLevel(string playerName, PlayerType playerType, long baseId)
    {
        var baseInfo = DiplomacyService.instance.getRelationBase(playerName, playerType, baseId);
        if (baseInfo == null)
        {
            return 0;
        }

        if (baseInfo is DiplomacyBaseInfo)
        {
            if ((baseInfo as DiplomacyBaseInfo).relationship.relationship == DiplomacyRelationship.UNION)
            {
                return 4;
            }
        }

        return (baseInfo is WarBaseInfo) ? (baseInfo as WarBaseInfo).accessLevel : 0;
    }

    /// <summary>
    /// Scene name saved when the player starts inspecting from their own view; it is left unchanged
    /// when inspecting from another player's view.
    /// </summary>
    public static string SceneInspectionCalledFrom 
    {
        get; private set; 
    }

    public static void WatchPlayerBase(string playerName, long baseId)
    {
        WatchPlayerBase(playerName, baseId, null);
    }

    public static void WatchPlayerBase(string playerName, long baseId, Action onComplete)
    {
        PlayerType playerType = DiplomacyService.GetPlayerTypeFromName(playerName);
        var accessLevel = GetAccessLevel(playerName, playerType, baseId);
        // With access level 0 no inspection request is sent, but onComplete still runs so callers
        // are not left waiting.
        if (accessLevel == 0)
        {
            PopUpController.Instance.showAlertWithMessageKey("INSPECTION_ON_0_ACCESS_LEVEL_WARNING");

            if (onComplete != null)
            {
                onComplete();
            }

            return;
        }

        // if inspection was called from base then save scene name
        if (BaseView2.ShownPlayer == PlayerModel.CurrPlayer)
        {
            SceneInspectionCalledFrom = Scene.CurrentScene;
        }

        // The base is shown only after the inspect request answers, through OnInspectResponse.
        AstroLords.Base.BaseController2.SendInspectBase(playerName, playerType == PlayerType.ALIEN, 
            () =>
            {
                OnInspectResponse(playerName, baseId, onComplete);
            });
    }

    static void OnInspectResponse(string playerName, long baseId, Action onComplete)
    {
        PopUpController.Instance.closeAllPopups();

        BaseView2.SetShownPlayer(playerName, baseId);

        // Outside the base scene, onComplete is handed to the scene load; inside it, onComplete
        // runs directly.
        if (Scene.CurrentScene != "base")
        {
            Scene.LoadScene("base", false, false, onComplete);
        }
        else if (onComplete != null)
        {
            onComplete();
        }
    }

    public static void WatchEmptyBase()
    {
        // Passes no player name and id -1 through the same access-level check and inspection flow.
        WatchPlayerBase(null, -1);
    }

    #endregion

    #region Wars

    public static void OnEvacuationBtnConfirmed(bool confirmed, WarBaseInfo evacuationDestination)
    {
        if (!confirmed)
        {
            return;
        }
        PopUpController.Instance.closePopup();
        DiplomacyRelationInfo relation = DiplomacyService.instance.getRelation(evacuationDestination.relationship.userName, PlayerType.USER);
        // Spies on the chosen destination base come first; if any are there, they are evacuated
        // and nothing else happens.
        int spies = DiplomacyService.instance.mySpiesOnEnemyBase(evacuationDestination.id, relation.userName);
        if (spies > 0)
        {
            PlayerModel.CurrPlayer.Missions.MissionCreateSpiesEvacuation(relation.getUserName, relation.playerType, evacuationDestination.id, false, null);

            return;
        }
        // Otherwise spies on the enemy's other bases are added up; the link with the enemy is
        // broken only if that total is zero.
        foreach(WarBaseInfo warBase in relation.bases)
        {
            if (warBase.id == evacuationDestination.id) { continue; }
            spies += DiplomacyService.instance.mySpiesOnEnemyBase(warBase.id, relation.getUserName);
        }
        if (spies == 0)
        {
            DiplomacyService.instance.breakLinkWithEnemyCommand(relation.getUserName, relation.playerType);
        }
        else
        {
            PopUpController.Instance.showAlertWithMessageKey("UNABLE_TO_BREAK_LINK_WITH_ACTIVE_SPIES");
        }
    }

    public static void ShowAddSpiesWindow(DiplomacyRelationInfo relation, WarBaseInfo baseModel)
    {
        SendSpiesPopUpData windowData = new SendSpiesPopUpData(MissionType.ESPIONAGE, BaseService<BasesService>.instance.ExtendedBases, relation.userName, relation.bases, null, DiplomacyService.GetPlayerTypeFromName(relation.userName), baseModel);
        PopUpController.Instance.showPopUpWithData("Missions/Espionage/send_spy_window", windowData);
    }

    /// <summary>
    /// Shows an alert and returns true when the list is empty, so callers stop on true.
    /// </summary>
    public static bool assertNotEnoughEnemyBases(IList bases)
    {
        if (bases.Count == 0)
        {
            PopUpController.Instance.showAlertWithMessageKey("NOT_ENOUGH_DESTINATION_BASES");
            return true;
        }
        return false;
    }
    #endregion
}
