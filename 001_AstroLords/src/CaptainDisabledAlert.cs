/*
 * Works out whether a captain can be sent into a given kind of battle, and shows the result on an
 * alert. A static check runs a fixed series of tests on the captain and reports a Cause for the
 * first one that fails. A static helper turns that verdict into UI state: it toggles the
 * unavailable panel, sets the localized reason text and toggles the microchips hint. The component
 * instance keeps the observed captain, battle type, preset and minimum level. It redraws when a
 * setter changes these, when the captain notifies it, when it is enabled, or when the base's
 * starbase enabled flag flips.
 */
using UnityEngine;

using AstroLords.Domain;
using AstroLords.Base;
using System;
using AstroLords.Observers;
using AstroLords.Player;
using Assets.Scripts.AstroLords.Config;
using Battle;
using Assets.Scripts.Common;


public class CaptainDisabledAlert : MonoBehaviour, IObserver
{
    //================ Enums ================
    public enum Cause
    {
        None,
        StarbaseOff,
        CaptainInArenaBattle,
        CaptainInMission,
        CaptainInMissionBattle,
        CaptainInTraining,
        CaptainInDefense,
        IsHungry,
        NotEnoughminibots,
        BattleTypeBetOnlyForHigherLevels,
        ShipIsForbidden
    }


    //================ Fields and Properties ================
    LordInfo _observedLord = null;
    /// <summary>
    /// Battle context used by every redraw; it is None until one of the setters below picks a type.
    /// </summary>
    BattleType _forBattleType = BattleType.None;
    /// <summary>
    /// Last starbase enabled flag seen by the per-frame poll, so a redraw happens only on a change.
    /// </summary>
    bool _prevStarbaseEnabled = false;
    bool _inProfile = false;
    string _forBattlePreset = null;
    int _minLevelForBet = 0;

    //================ UI ================
    [SerializeField]
    GameObject _notAvailableParent;
    [SerializeField]
    UILabel _notAvailableCause;
    [SerializeField]
    GameObject _noMicrochipsParent;
    

    #region Public methods
    #region IObserver
    /// <summary>
    /// The observed captain notifies on data changes; the view then redraws from the stored captain
    /// and context.
    /// </summary>
    void IObserver.UpdateData(IObservable data)
    {
        UpdateView(_observedLord);
    }
    #endregion

    /// <summary>
    /// Looks the captain up by id, moves the observer registration from the old captain to the new
    /// one, then redraws. A lookup that returns null leaves nothing observed, and the redraw
    /// returns early.
    /// </summary>
    public void SetObservedCaptain(long id)
    {
        LordInfo observedLord = PlayerModel.CurrPlayer.GetGeneralById(id, false);

        if (_observedLord != null)
        {
            _observedLord.RemoveObserver(this);
        }
        if (observedLord != null)
        {
            observedLord.AddObserver(this);
        }

        _observedLord = observedLord;

        UpdateView(_observedLord);
    }

    void OnEnable()
    {
        UpdateView(_observedLord);
    }

    /// <summary>
    /// Starbase state is polled every frame rather than observed, so the alert follows power
    /// changes on the captain's base.
    /// </summary>
    void Update()
    {
        UpdateStarbaseEnabling();
    }

    void UpdateStarbaseEnabling()
    {
        // The poll only runs while the captain sits on a base it owns; elsewhere the starbase
        // cannot be the cause.
        if (_observedLord == null
            || _observedLord.OwnBase == null
            || _observedLord.position.Type != BaseLordLocation.LordsPositionType.BASE)
        {
            return;
        }

        bool starbaseEnabled = _observedLord.OwnBase.Starbase.Enabled;
        if (starbaseEnabled != _prevStarbaseEnabled)
        {
            UpdateView(_observedLord);
            _prevStarbaseEnabled = starbaseEnabled;
        }
    }

    public void SetIsInProfile()
    {
        _inProfile = true;
    }

    public void SetForBattleType(BattleType type, string battlePreset)
    {
        // Skips the redraw when both the type and the preset are unchanged.
        if (_forBattleType == type && _forBattlePreset == battlePreset)
        {
            return;
        }

        _forBattleType = type;
        _forBattlePreset = battlePreset;

        UpdateView(_observedLord);
    }


    /// <summary>
    /// The argument is not read. The method switches the context to Training and redraws, unless
    /// Training is already set.
    /// </summary>
    public void SetForTraining(bool forTraining)
    {
        if (_forBattleType == BattleType.Training)
        {
            return;
        }

        _forBattleType = BattleType.Training;

        UpdateView(_observedLord);
    }

    public void SetForMission()
    {
        // Missions use the Robbery type, which the availability check treats as always available.
        _forBattleType = BattleType.Robbery;

        UpdateView(_observedLord);
    }

    public void SetMinLevel(int minLevelForBet)
    {
        _minLevelForBet = minLevelForBet;

        UpdateView(_observedLord);
    }

    /// <summary>
    /// Drops any observation by calling SetObservedCaptain(-1), then draws the given captain once.
    /// </summary>
    public void ShowCaptain(LordInfo cap)
    {
        SetObservedCaptain(-1);
        UpdateView(cap);
    }

    #endregion




    void UpdateView(LordInfo cap)
    {
        if (cap == null)
        {
            return;
        }

        // The profile flag passed here is false, so the starbase check below always uses the
        // captain's own base state.
        UpdateCaptainAvailableStatus(cap, _notAvailableParent, _notAvailableCause, _noMicrochipsParent
            , false, _forBattleType, _forBattlePreset, _minLevelForBet);
    }



    /// <summary>
    /// Shared by other views. Each UI reference may be null and is then skipped. The unavailable
    /// panel is shown only when the captain is unavailable, but the microchips hint depends only on
    /// the cause. A hungry captain picked for training is therefore available and still shows the
    /// hint.
    /// </summary>
    public static bool UpdateCaptainAvailableStatus(LordInfo captain, GameObject notAvailableParent, UILabel _notAvailableCause
        , GameObject _noMicrochipsParent, bool isInProfile, BattleType battleType, string battlePreset
        , int minLevelForBet)
    {
        CaptainDisabledAlert.Cause cause;
        bool available = GetCaptainAvailableForBattle(captain, isInProfile, battleType, battlePreset
            , minLevelForBet, out cause);

        if (notAvailableParent != null)
        {
            notAvailableParent.SetActive(!available);
        }

        if (_notAvailableCause != null)
        {
            _notAvailableCause.text = AstroLordsLocalization.getValue(CauseToLocalizationKey(cause));
        }

        if (_noMicrochipsParent != null)
        {
            _noMicrochipsParent.SetActive(cause == CaptainDisabledAlert.Cause.IsHungry);
        }

        return available;
    }


    /// <summary>
    /// Maps a cause to a localization key. None and StarbaseOff both fall through to the final
    /// starbase key.
    /// </summary>
    public static string CauseToLocalizationKey(Cause cause)
    {
        switch (cause)
        {
            case Cause.CaptainInArenaBattle:
                return "ARENA_GENERALINBATTLEATACK";
            case Cause.CaptainInMission:
                return "ARENA_GENERALINMISSION";
            case Cause.CaptainInMissionBattle:
                return "ARENA_GENERALINMISSION_BATTLE";
            case Cause.CaptainInTraining:
                return "ARENA_GENERALINTRAINING";
            case Cause.CaptainInDefense:
                return "ARENA_GENERALINBATTLEPROTECTION";
            case Cause.IsHungry:
                return "GENERAL_ISHUNGRY";
            case Cause.NotEnoughminibots:
                return AppGlobalConstants.ErrorCodes.NotEnoughMinibotsInShip;
            case Cause.BattleTypeBetOnlyForHigherLevels:
                return "ARENA_GENERAL_LEVEL_NOT_ENOUGH";
            case CaptainDisabledAlert.Cause.ShipIsForbidden:
                return "SHIP_IS_FORBIDDEN_FOR_BATTLE";
        }

        return "ARENA_STARBASEISOFF";
    }

    /// <summary>
    /// The tests run in this order, and the first failing one decides the cause. First, a null
    /// captain and Capture or Robbery battles are always available. Next come dreadnought bans,
    /// quest bans, the minimum level, a powered-off starbase and being away from base. Hunger and
    /// minibots come last.
    /// </summary>
    public static bool GetCaptainAvailableForBattle(LordInfo captain, bool isInProfile
        , BattleType battleType, string battlePreset
        , int minLevelForBet, out CaptainDisabledAlert.Cause cause)
    {
        cause = Cause.None;

        if (captain == null)
        {
            return true;
        }

        bool forCaptureMission = battleType == BattleType.Capture
            || battleType == BattleType.Robbery;
        if (forCaptureMission)
        {
            return true;
        }

        // Dreadnoughts are banned from every battle type except those listed here, including None.
        if (battleType != BattleType.None
            && battleType != BattleType.Capture
            && battleType != BattleType.Robbery
            && battleType != BattleType.Quest
            && battleType != BattleType.Duel
            && battleType != BattleType.Training
            && ShipBase.IsDreadnought(captain.ship.shipType))
        {
            cause = CaptainDisabledAlert.Cause.ShipIsForbidden;
            return false;
        }

        if (battleType == BattleType.Quest)
        {
            // Quest presets can ban extra ship types. An unknown preset returns no visualization,
            // so no ban applies.
            QuestBattleVisualization qb = BattleVisualizationConfig.Instance.GetBattleVisualization(battlePreset);
            if (qb != null)
            {
                if (qb.BannedShips.Contains(captain.ship.shipType))
                {
                    cause = CaptainDisabledAlert.Cause.ShipIsForbidden;
                    return false;
                }
            }
        }
        

        // Example: a level 5 captain with minLevelForBet 10 returns false with
        // BattleTypeBetOnlyForHigherLevels. Position and hunger are not checked.
        if (captain.level < minLevelForBet)
        {
            //Do not check anything else
            cause = CaptainDisabledAlert.Cause.BattleTypeBetOnlyForHigherLevels;
            return false;
        }

        // Only fails when the captain's base and starbase exist and the starbase is off. In a
        // profile, LordIsOnBaseWithEnabledStarbase is true and the block is skipped.
        if (captain.position.Type == BaseLordLocation.LordsPositionType.BASE
            && !LordIsOnBaseWithEnabledStarbase(captain, isInProfile))
        {
            IReadonlyBaseModel captainBase = captain.OwnBase;
            if (captainBase != null
                && captainBase.Starbase != null
                && !captainBase.Starbase.Enabled)
            {
                cause = CaptainDisabledAlert.Cause.StarbaseOff;
                return false;
            }
        }


        // Any position other than BASE makes the captain unavailable. A position type not named in
        // the switch returns false with cause None.
        if (captain.position.Type != BaseLordLocation.LordsPositionType.BASE
            && !forCaptureMission)
        {
            switch (captain.position.Type)
            {
                case BaseLordLocation.LordsPositionType.BATTLE:
                case BaseLordLocation.LordsPositionType.BATTLE_TEAM:
                    cause = CaptainDisabledAlert.Cause.CaptainInArenaBattle;
                    break;
                case BaseLordLocation.LordsPositionType.MISSION:
                    // The mission is looked up by the id stored in the captain's position, to tell
                    // a mission that is in battle from one that is only under way.
                    AstroLords.Domain.Missions.MissionInfo mission = PlayerModel.CurrPlayer.Missions.getMissionById(captain.position.BaseMissionId);
                    if (mission != null
                        && mission.IsInBattle)
                    {
                        cause = CaptainDisabledAlert.Cause.CaptainInMissionBattle;
                    }
                    else
                    {
                        cause = CaptainDisabledAlert.Cause.CaptainInMission;
                    }
                    break;
                case BaseLordLocation.LordsPositionType.TRAINING:
                    cause = CaptainDisabledAlert.Cause.CaptainInTraining;
                    break;
                case BaseLordLocation.LordsPositionType.MISSION_DEFENDING_BATTLE:
                    cause = CaptainDisabledAlert.Cause.CaptainInDefense;
                    break;
            }

            return false;
        }


        // TrainingTutorial counts as training here, although it is not in the dreadnought
        // exemption list above.
        bool forTraining = battleType == BattleType.Training
            || battleType == BattleType.TrainingTutorial;

        // A hungry captain gets the IsHungry cause either way. Only non-training battles reject
        // him, so for training he stays available with the hint shown.
        if (captain.IsHungry
            && !forCaptureMission)
        {
            cause = Cause.IsHungry;
            if (!forTraining)
            {
                return false;
            }
        }

        // The minibot shortage is ignored for training. A hungry captain short of minibots in a
        // non-training battle has already returned IsHungry.
        if (captain.IsLowOnMinibots
            && !forTraining)
        {
            cause = Cause.NotEnoughminibots;
            return false;
        }

        return true;
    }

    /// <summary>
    /// Profile screens treat the starbase as enabled, which bypasses the starbase-off test.
    /// </summary>
    public static bool LordIsOnBaseWithEnabledStarbase(LordInfo captain, bool isInProfile)
    {
        if (isInProfile)
        {
            return true;
        }
        return captain.IsOnBaseWithEnabledStarbase;
    }
}
