/*
 * Holds the state of the pop-up that sends lords on an attack-style mission against another
 * player. GoalInfo pairs each mission type with its localization key. The main constructor
 * resolves the player type, picks the available goals, the source base and a destination base. The
 * other constructors feed it defaults: a destination, a source, or an assistance mission id. After
 * construction, the pop-up fills lords and LordsToSend, and sumConsumption totals the supply use
 * of the chosen lords.
 */
using System.Collections;
using System.Collections.Generic;
using AstroLords;
using AstroLords.Domain;
using AstroLords.Domain.Base;
using AstroLords.Domain.Diplomacy;
using AstroLords.Domain.Missions;
using AstroLords.Domain.OortCloud;
using AstroLords.Player;
using AstroLords.Services;
using AstroLords.UI.Missions;
using Assets.Scripts.Clean.Configuration;
using System;
using AstroLords.Configs;


/// <summary>
/// Immutable pairing of a mission type with the localization key used for its label.
/// </summary>
public sealed class GoalInfo
{
    public readonly MissionType type;
    public readonly string name;
    public GoalInfo(MissionType type, string name)
    {
        this.type = type;
        this.name = name;

    }

    public static readonly GoalInfo RobberyGoal = new GoalInfo(MissionType.ROBBERY, "ATTACK_POPUP_ROBBERY");
    public static readonly GoalInfo Capture = new GoalInfo(MissionType.CAPTURE, "ATTACK_POPUP_CAPTURE");
    public static readonly GoalInfo CaptureEmptyAsteroid = new GoalInfo(MissionType.CAPTURE_EMPTY_ASTEROID, "ATTACK_POPUP_CAPTURE_EMPTY");
    public static readonly GoalInfo TransportLordsGoal = new GoalInfo(MissionType.LORDS_RELOCATION, "ATTACK_POPUP_TRANSPORT");
    /// <summary>
    /// Assistance and support use the name EnumUtils.getName gives for their type as the key,
    /// instead of a fixed string.
    /// </summary>
    public static readonly GoalInfo AssistanceGoal = new GoalInfo(MissionType.ATTACK_ASSISTANCE, EnumUtils.getName(MissionType.ATTACK_ASSISTANCE));
    public static readonly GoalInfo HelpGoal = new GoalInfo(MissionType.SUPPORT, EnumUtils.getName(MissionType.SUPPORT));

    public string getLocalizedName
    {
        get
        {
            return AstroLordsLocalization.getValue(name);
        }
    }

}


public class MissionAttackPopUpInfo : ISendMessageReceiver
{
    public string VictimName;

    public List<GoalInfo> AttackGoals;
    public long SourceBaseId;

    public BaseInfo CurrentDestinationBase;
    private BaseInfo _defaulDestination;

    public GoalInfo CurrentMissionType;
    public BaseInfo PreviousDestinationBase;
    public MissionType PreviousAttackType;
    public BaseInfo PreviousPlayerBase;

    public long TravelingTime;
    public long AcceleratedTravelingTime;
    /// <summary>
    /// Holds the ids of the lords chosen to send; sumConsumption matches them against each lord's
    /// Id.
    /// </summary>
    public ArrayList LordsToSend = new ArrayList();

    public List<MissionLordAdapter> lords;
    public string assistanceMissionId;
    public PlayerType playerType;

    public UnityEngine.GameObject receiver { get; set; }

    public MissionAttackPopUpInfo(string victimName, PlayerType playerType) : this(victimName, GoalInfo.RobberyGoal, null, playerType) { }
    public MissionAttackPopUpInfo(string victimName, PlayerType playerType, BaseInfo destinationDefault, BaseInfo sourceDefault = null)
        : this(victimName, GoalInfo.RobberyGoal, new List<BaseInfo>() { destinationDefault }, playerType, null, destinationDefault)
    {
        _defaulDestination = destinationDefault;
        if (sourceDefault != null)
        {
            SourceBaseId = sourceDefault.id;
        }
    }

    public MissionAttackPopUpInfo(string victimName, GoalInfo goalInfo, List<BaseInfo> VictimBasesInfo, PlayerType playerType, BaseInfo sourceDefault = null, BaseInfo destinationDefault = null)
    {
        if (playerType == PlayerType.ANY)
        {
            // ANY is resolved from the diplomacy state before the goal check below, which compares
            // against USER.
            playerType = DiplomacyService.instance.GetPlayerTypeFromDiplomacy(victimName);
        }
        _defaulDestination = destinationDefault;

        VictimName = victimName;

        AttackGoals = new List<GoalInfo>();
        AttackGoals.Add(goalInfo);
        // Capture is offered next to robbery only for a user target whose given destination is
        // neither a main nor a secondary base.
        if (goalInfo.type == MissionType.ROBBERY && playerType == PlayerType.USER && destinationDefault != null && !BasesConfig.IsMainOrSecondary(destinationDefault.Type))
            AttackGoals.Add(GoalInfo.Capture);

        // The first goal is preselected, which is the goal passed in.
        CurrentMissionType = AttackGoals[0];

        if (sourceDefault != null)
        {
            SourceBaseId = sourceDefault.id;
        }
        else if (BaseView2.ShownPlayer == PlayerModel.CurrPlayer)
        {
            SourceBaseId = BaseView2.ShownBaseId;
        }
        else
        {
            SourceBaseId = PlayerModel.CurrPlayer.GetBaseIdByIndex(0);
        }

        if (VictimBasesInfo == null)
            VictimBasesInfo = DiplomacyService.instance.getAvailableDestinationBases(VictimName, playerType);

        CurrentDestinationBase = destinationDefault;
        // With no destination given, the first base known for the victim after merging in radar
        // bases is used; it stays null if none are found.
        if (CurrentDestinationBase == null)
        {
            var enemiesInfo = DiplomacyService.instance.getRelation(VictimName, PlayerType.USER);

            if (enemiesInfo != null)
            {
                enemiesInfo.AddBasesFromRadar();
                if (enemiesInfo.bases.Count > 0)
                    CurrentDestinationBase = enemiesInfo.bases[0];
            }
        }

        // The resolved type is stored here, so LocalizedVictimName uses it and not ANY.
        this.playerType = playerType;
    }

    public MissionAttackPopUpInfo(
        string victimName,
        GoalInfo goalInfo,
        BaseInfo VictimBaseInfo,
        string assistanceMissionId) : this(
        victimName,
        goalInfo,
        null,
        PlayerType.USER,
        null,
        VictimBaseInfo)

    {
        this.assistanceMissionId = assistanceMissionId;
    }

    public BaseInfo DefaultDestinationBase { get { return _defaulDestination; } }

    public string popUpTitle
    {
        get
        {
            // The key is built from the enum name, for example MISSION_TYPE_TITLE_ROBBERY for a
            // robbery.
            var title = "MISSION_TYPE_TITLE_" + CurrentMissionType.type.ToString();
            return AstroLordsLocalization.getValue(title);
        }
    }

    public string LocalizedVictimName
    {
        get
        {
            return DiplomacyService.GetLocalizedUsername(VictimName, playerType);
        }
    }

    public int sumConsumption
    {
        get
        {
            var sum = 0;
            // lords must be assigned before this is read. Only lords whose Id is in LordsToSend
            // count: lords with 5, 3 and 2, where the first and last are chosen, give 7.
            foreach (var lord in lords)
            {
                if (LordsToSend.Contains(lord.Id))
                {
                    sum += lord.consumption;
                }
            }
            return sum;
        }
    }
}
