/*
 * Keeps one join-battle button for each of the current player's missions that needs one, adding
 * and removing buttons as those missions change. Every frame, Update first drops the buttons whose
 * mission is gone or no longer qualifies. At most once per AddingInterval server ticks, it then
 * scans the missions and adds buttons for new ones that qualify. MissionShouldBeShown holds the
 * rules for both steps, and _items maps each mission id to its button, so a mission never gets
 * two. A red alert object is shown while any tracked mission is an incoming attack, and the
 * enabled view is published through the static Instance.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.AstroLords.Locale;
using Assets.Scripts.Clean.Configuration;
using AstroLords;
using AstroLords.Domain;
using AstroLords.Domain.Missions;
using AstroLords.Player;
using UnityEngine;

public class WaitingMissionBattlesView : MonoBehaviour
{
    /// <summary>
    /// Minimum ServerTick difference between two mission scans in AddItems.
    /// </summary>
    private const long AddingInterval = 2000;

    [SerializeField]
    private GameObject _redAlertParent;

    [SerializeField]
    private WaitingMissionBattleView _itemPrefab;

    [SerializeField]
    private UITable _table;

    /// <summary>
    /// Mission id to its button; this is the only record of which buttons exist.
    /// </summary>
    private Dictionary<String, WaitingMissionBattleView> _items;
    private long _prevAddingTime;

    public static WaitingMissionBattlesView Instance { get; private set; }

    /// <summary>
    /// The item map is created once and kept across disables, so buttons created before a disable
    /// stay tracked and are still removed by this view.
    /// </summary>
    public void OnEnable() 
    {
        Instance = this;
        if (_items == null)
        {
            _items = new Dictionary<String, WaitingMissionBattleView>();
        }
        _itemPrefab.gameObject.SetActive(false);
    }

    public void OnDisable()
    {
        Instance = null;
    }

    private void Update() 
    {
        // Removal runs every frame, while adding is throttled inside AddItems.
        RemoveItems();
        AddItems();
    }

    private void RemoveItems()
    {
        if (AstroLords.Player.PlayerModel.CurrPlayer == null)
        {
            return;
        }

        List<string> removedIds = null;
        // Ids are collected first because the dictionary can't be changed while it is being
        // enumerated; the list is created only when needed, so a frame with nothing to remove
        // allocates nothing.
        foreach (var it in _items)
        {
            var missionId = it.Key;
            var mission = AstroLords.Player.PlayerModel.CurrPlayer.Missions.getMissionById(missionId);
            if (mission == null || !MissionShouldBeShown(mission))
            {
                if (removedIds == null)
                {
                    removedIds = new List<string>();
                }
                removedIds.Add(missionId);
            }
        }

        if (removedIds != null)
        {
            foreach (var missionId in removedIds)
            {
                Debug.Log("Removing join battle button for mission " + missionId);
                Debug.Log(MissionShouldBeShown(AstroLords.Player.PlayerModel.CurrPlayer.Missions.getMissionById(missionId)));
                UnityEngine.Object.Destroy(_items[missionId].gameObject);
                _items.Remove(missionId);

                // For each removed button, the missions model gets
                // OnMissionBattleSelectingCapTimeout for that mission, and the battle-start
                // waiting view opens when a manual join selection exists for it.
                AstroLords.Player.PlayerModel.CurrPlayer.Missions.OnMissionBattleSelectingCapTimeout(missionId);
                if (AstroLords.Player.PlayerModel.CurrPlayer.Missions.MissionJoinBattleManualSelectionExists(missionId))
                {
                    BattleStartWaitingView.Show();
                }
            }

            // The alert and the layout are refreshed once after all removals, not once per button.
            UpdateRedAlertVisibility();
            _table.repositionNow = true;
        }
    }

    private void AddItems()
    {
        // Example: with the last scan at tick 10000, ticks below 12000 return here and tick 12000
        // scans again; _prevAddingTime starts at 0, so the first scan happens once the tick
        // reaches 2000.
        if (_prevAddingTime + AddingInterval > AppGlobalVariables.ServerTick)
        {
            return;
        }

        _prevAddingTime = AppGlobalVariables.ServerTick;

        bool positionChanged = false;
        if (AstroLords.Player.PlayerModel.CurrPlayer != null)
        {
            foreach (MissionInfo missionInfo in AstroLords.Player.PlayerModel.CurrPlayer.Missions.getMissions)
            {
                // Only MissionWithResult missions can have a button; others are skipped before the
                // rules run.
                var mission = missionInfo as MissionWithResult;
                if (mission == null)
                {
                    continue;
                }

                if (!_items.ContainsKey(mission.id) && MissionShouldBeShown(mission))
                {
                    AddButton(mission);
                    positionChanged = true;
                }
            }
        }

        if (positionChanged)
        {
            _table.repositionNow = true;
            UpdateRedAlertVisibility();
        }
    }

    private void UpdateRedAlertVisibility()
    {
        // Stops at the first tracked mission that is an incoming attack.
        var needShowAlert = false;
        foreach (var it in _items)
        {
            var missionId = it.Key;
            var mission = AstroLords.Player.PlayerModel.CurrPlayer.Missions.getMissionById(missionId);
            var missionWithJoinButton = mission as MissionWithResult;
            if (mission != null && AlertShouldBeShown(missionWithJoinButton))
            {
                needShowAlert = true;
                break;
            }
        }

        _redAlertParent.SetActive(needShowAlert);
    }

    private void AddButton(MissionWithResult mission)
    {
        Debug.Log("Adding join battle button for mission " + mission.id);
        var item = NGUITools.AddChild(_table.gameObject, _itemPrefab.gameObject, false).GetComponent<WaitingMissionBattleView>();

        // isDefender is true for any mission that is neither an incoming attack nor a support
        // mission; for incoming attacks the alien flag and username come from the mission itself,
        // and otherwise from its destination.
        bool isDefender = mission.accessory != MissionAccessory.INCOMING_ATTACK && !(mission is SupportMissionInfo);
        bool isAlienAsteroid = (mission.accessory == MissionAccessory.INCOMING_ATTACK && mission.playerType == AstroLords.Domain.Diplomacy.PlayerType.ALIEN) ||
            (mission.accessory != MissionAccessory.INCOMING_ATTACK && mission.destination.playerType == AstroLords.Domain.Diplomacy.PlayerType.ALIEN);
        var username = mission.accessory == MissionAccessory.INCOMING_ATTACK ? mission.OriginalUsername : mission.destination.originalUserName;
        var showInQueue = GetShownInQueue(mission);
        item.Init(isDefender, isAlienAsteroid, username, showInQueue, mission.id);
        _items.Add(mission.id, item);

        // Every added button also plays the incoming-attack sound.
        _table.repositionNow = true;
        Debug.Log("***************Playing add bubble");
        SoundController.Instance.PlayGameSound (SoundModel.SoundTypes.incomingAtack);
    }

    public static bool GetShownInQueue(MissionInfo mission)
    {
        var robberyMission = mission as RobberyMissionInfo;
        var supportMission = mission as SupportMissionInfo;
        // True only for a robbery or support mission whose status is WAITING_IN_BATTLE_QUEUE; &&
        // binds tighter than ||, so each type is checked against its own status.
        return robberyMission != null && robberyMission.status == RobberyMissionStatus.WAITING_IN_BATTLE_QUEUE ||
               supportMission != null && supportMission.status == SupportStatus.WAITING_IN_BATTLE_QUEUE;
    }

    public static bool MissionShouldBeShown(MissionInfo mission)
    {
        var missionWithJoinButton = mission as MissionWithResult;
        // Assist missions and anything that isn't a MissionWithResult never get a button.
        if (missionWithJoinButton == null || missionWithJoinButton is AssistMissionInfo)
        {
            return false;
        }
        
        var robbery = missionWithJoinButton as RobberyMissionInfo;
        if (robbery != null)
        {
            // A robbery qualifies while waiting to join or queued; a union robbery also needs
            // MyAssistanceExists to be true for it.
            if (robbery.status != RobberyMissionStatus.WAITING_TO_JOIN_BATTLE && robbery.status != RobberyMissionStatus.WAITING_IN_BATTLE_QUEUE)
            {
                return false;
            }

            if (robbery.accessory == MissionAccessory.UNION)
            {
                return AstroLords.Player.PlayerModel.CurrPlayer.Missions.MyAssistanceExists(robbery);
            }

            return true;
        }

        var support = missionWithJoinButton as SupportMissionInfo;
        if (support != null)
        {
            // A support mission qualifies only if it is a union mission that is joining or queued,
            // and only when the missions model reports it as the first such support waiting on its
            // asteroid.
            if (support.accessory != MissionAccessory.UNION)
            {
                return false;
            }

            if (support.status != SupportStatus.JOINING_TO_BATTLE && support.status != SupportStatus.WAITING_IN_BATTLE_QUEUE)
            {
                return false;
            }

            if (!AstroLords.Player.PlayerModel.CurrPlayer.Missions.IsFirstPlayersSupportWaitingJoinBattleOnCertainAsteroid(support))
            {
                return false;
            }

            return true;
        }

        // Any other MissionWithResult type is logged as an error and gets no button.
        Debug.LogError("Error in MissionShouldBeShown");
        return false;
    }

    private bool AlertShouldBeShown(MissionWithResult missionWithJoinButton)
    {
        // Only incoming attacks raise the red alert.
        return missionWithJoinButton.accessory == MissionAccessory.INCOMING_ATTACK;
    }
}
