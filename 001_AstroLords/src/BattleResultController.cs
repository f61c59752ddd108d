/*
 * Turns battle-result network messages into result popups, one at a time. FinishBattleResponse
 * takes each result and may leave the entered battle. When a starbase fell, it triggers syncs or
 * diplomacy and radar updates. It then pushes the data onto a stack and schedules a display pass
 * one second later. UpdateShowingBattleResultsFromStack pops the newest result, or waits for a
 * popup to close or for the matching battle to be entered. ShowPopUp builds a BattleResultModel,
 * applies experience for non-replays and hands the model to BattleResultView. The nested models
 * parse the raw CommandData into per-player stats, sorted winners first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using AstroLords.Base;
using AstroLords.Base.Buildings;
using AstroLords.Domain;
using AstroLords.Generals;
using AstroLords.Player;
using AstroLords.Services;
using Astrolords.Datatypes;
using Assets.Scripts.Common;
using Assets.Scripts.AstroLords.Config;
using UnityEngine;
using Battle;
using UserTeam = Assets.Scripts.AstroLords.Config.AppGlobalConstants.UserTeam;

public class BattleResultController : MonoBehaviour
{
    /// <summary>
    /// Singleton reference set by the first Awake; later copies destroy themselves before
    /// subscribing to anything.
    /// </summary>
    public static BattleResultController Instance;
    // LIFO: last battle on top
    private Stack<CommandData> _resultStack;
    /// <summary>
    /// Holds the replay flag of the most recently received result, and
    /// UpdateShowingBattleResultsFromStack also reads it for whichever result it pops.
    /// </summary>
    private bool _isReplayFinishBattle;
    public bool IsResultStackEmpty
    {
        get
        {
            if (_resultStack.Count == 0) return true;
            return false;
        }
    }
    public BattleType currentBattleType;

    /// <summary>
    /// Duplicates return before creating the stack or subscribing, so only the surviving instance
    /// reacts to results and scene loads.
    /// </summary>
    void Awake()
    {
        if (Instance != null)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
        BaseClient.DontDestroyOnLoad(gameObject, true);
        _resultStack = new Stack<CommandData>();
        BattleNetworkCommandsProcessor.OnBattleResults += FinishBattleResponse;
        // Every scene load retries showing queued results, since a result may have been held back
        // while another battle was entered.
        Scene.OnSceneLoad += OnSceneLoaded;
    }

    /// <summary>
    /// Removing handlers that were never added has no effect in C#, so a destroyed duplicate leaves
    /// the live instance's subscriptions in place.
    /// </summary>
    void OnDestroy()
    {
        BattleNetworkCommandsProcessor.OnBattleResults -= FinishBattleResponse;
        Scene.OnSceneLoad -= OnSceneLoaded;
    }

    void OnSceneLoaded(string scene)
    {
        UpdateShowingBattleResultsFromStack();
    }
	
    public void FinishBattleResponse(CommandData data)
    {
        // Reset first, so a message without "isReplay" counts as a live battle.
        _isReplayFinishBattle = false;
        if (data.ContainsKey("isReplay"))
        {
            _isReplayFinishBattle = data.GetBool("isReplay");
        }
        if (data.ContainsKey("battleId"))
        {
            string battleId = data.GetString("battleId");
            // Only unwinds the battle client when the result belongs to the battle currently
            // entered.
            if (BattleClient.BattleEntered && battleId == BattleClient.EnteredBattleId)
            	BattleClient.OnBattleUnawaken();
        }
        ArrayList players = data.GetArray("data");
        if (!_isReplayFinishBattle)
        {
            bool starbaseWasDestroyedByMe = false;
            bool starbaseWasDestroyedByOthers = false;
            foreach (CommandData item in players)
            {
                // Only starbase entries matter. A current-player starbase with isWin false counts
                // as destroyed by me. Any other player's starbase entry counts as destroyed by
                // others, whatever its isWin value.
                if (item.ContainsKey("lordType") && StarbaseModel.IsStarbase(Entity.NameToEntityType(item.GetString("lordType"))))
                {
                    if (item.ContainsKey("username") && item.GetString("username").ToUpper() == PlayerModel.CurrPlayer.Name)
                    {
                        if (item.ContainsKey("isWin") && !item.GetBool("isWin"))
                            starbaseWasDestroyedByMe = true;
                    }
                    else
                        starbaseWasDestroyedByOthers = true;
                }
            }
            // Passing null means no callback is handed to the sync.
            if (starbaseWasDestroyedByMe)
                SyncCommand.Send(null);
            if (starbaseWasDestroyedByOthers)
            {
                // Refreshes diplomacy and tells each of the player's bases' radars that a mission
                // battle ended.
                DiplomacyService.instance.updateDiplomacy(null);
                foreach (var curBase in PlayerModel.CurrPlayer.Bases)
                {
                    curBase.Starbase.RadarContents.OnMissionBattleFinished();
                }
            }
        }
        // Each result schedules its own display pass, so three results arriving together give
        // three delayed passes that pop one each, newest first.
        _resultStack.Push(data);
		MonoBehaviourInstance.ExecuteAfterDelay(1f, UpdateShowingBattleResultsFromStack);
    }

    public void UpdateShowingBattleResultsFromStack()
    {
        if (_resultStack.Count == 0) return;

        // Removing before any re-add keeps the handler from being subscribed more than once.
        PopUpController.Instance.onPopupClosed -= Instance.UpdateShowingBattleResultsFromStack;
        if (WaitingTimerPopup.WaitingTimerIsActive)
        {
            PopUpController.Instance.onPopupClosed += Instance.UpdateShowingBattleResultsFromStack;
            return;
        }
        if (_resultStack.Count > 0)
        {
            var data = _resultStack.Pop();
            string id = data.GetString("battleId");
            // While another battle is entered, the result goes back on the stack and waits for a
            // later pass. The exception is when the replay flag is set and a replay is playing.
            if (BattleClient.BattleEntered && id != BattleClient.EnteredBattleId)
            {
                if (!_isReplayFinishBattle || !BattleRepeatController.ReplayIsPlaying)
                {
                    Debug.Log("currentId != AppGlobalVariables.CurrentBattleId");
                    _resultStack.Push(data);
                    return;
                }
            }
            ShowPopUp(data);
        }
    }

    void ShowPopUp(CommandData data)
    {
        // Stored publicly so other code can read the type of the result being shown.
        currentBattleType = (BattleType)data.GetInt("type");
        BattleResultModel model = new BattleResultModel(data);
        if (!model.IsReplay)
        {
            // Replays skip the generals sync and rewards, so a replayed battle grants nothing.
            SyncCommand.SendUpdateGenerals(null);
            AddBattleReward(model);
        }
        // The view is opened only once popups are initialised.
        GameController.Instance.WaitForPopupsInitedAndCall(() =>
        {
            BattleResultView.Show(model);
        });
    }

    /// <summary>
    /// Give rewards to a user if he is a Captain in that battle
    /// </summary>
    /// <param name="model">Battle result</param>
    void AddBattleReward(BattleResultModel model)
    {
        // CurrPlayerCap excludes starbase entries, so a starbase-only result finds no general and
        // grants no experience.
        BattleResultPlayerModel currPlayerModel = model.CurrPlayerCap;
        LordInfo general = currPlayerModel != null ? PlayerModel.CurrPlayer.GetGeneralById(currPlayerModel.CapId, false) : null;
        if (!model.IsReplay && general != null)
        {
            GeneralController.AddExperiance(general.Id, currPlayerModel.AddedExp, currPlayerModel.CurrExp);
            if (general.OwnBase != null)
            {
                SyncCommand.SendUpdateBaseStorageAndUserStorageByBase(general.OwnBase.Id, null);
            }
        }
    }

    /// <summary>
    /// Snapshot of one battle result, built from the same CommandData that FinishBattleResponse
    /// pushed.
    /// </summary>
    public class BattleResultModel
    {
        public readonly string BattleId;
        public readonly bool IsReplay;
        public readonly BattleType Type;
        public readonly string PresetName;
        public readonly List<BattleResultPlayerModel> Players;
        public readonly BattleResultPlayerModel CurrPlayerCap;
        public readonly UserTeam CurrPlayerTeam;
        public readonly EntityContainer Reward;
        public readonly UserTeam WinnerTeam;

        public BattleResultModel(CommandData data)
        {
            IsReplay = data.GetBool("isReplay", false);
            BattleId = data.GetString("battleId");
            Type = (BattleType)data.GetInt("type");
            PresetName = data.GetString("battleDecorations", string.Empty);
            Reward = new EntityContainer(data.GetCommandData("reward"));
            ArrayList players = data.GetArray("data");
            Players = new List<BattleResultPlayerModel>();
            // NoTeam remains when no entry is the current player or none has isWin set.
            WinnerTeam = UserTeam.NoTeam;
            CurrPlayerTeam = UserTeam.NoTeam;
            foreach (CommandData playerData in players)
            {
                var playerModel = new BattleResultPlayerModel(playerData);
                // If several entries match the current player, the last one in the array sets the
                // team and captain. WinnerTeam likewise comes from the last winning entry.
                if (playerModel.LordName == PlayerModel.CurrPlayerName)
                    CurrPlayerTeam = playerModel.Team;
                if (playerModel.LordName == PlayerModel.CurrPlayerName && !StarbaseModel.IsStarbase(playerModel.CapType))
                    CurrPlayerCap = playerModel;
                if (playerModel.IsWin)
                    WinnerTeam = playerModel.Team;
                Players.Add(playerModel);
            }
            // Example: winners Alpha with [bot A, human B] and Beta [human C] sort as B, A, C.
            // List.Sort is unstable, so ties keep no guaranteed order.
            Players.Sort(delegate(BattleResultPlayerModel player1, BattleResultPlayerModel player2)
            {
                if (player1.Team != player2.Team)
                    return player1.Team == WinnerTeam ? -1 : 1;
                if (player1.IsBot != player2.IsBot)
                    return player1.IsBot ? 1 : -1;
                return 0;
            });
        }
    }

    public class BattleResultPlayerModel
    {
        public readonly UserTeam Team;
        public readonly bool IsWin;
        public readonly EntityContainer Reward;
        public readonly Dictionary<EntityType, int> ShootsCount;
        public readonly Dictionary<EntityType, int> SpentShells;
        public readonly int Frags;
        public readonly int DeathCount;
        public readonly int DamageDealed;
        public readonly int DamageReceived;
        public readonly int ShootsTotalCount;
        public readonly EntityType CapType;
        public readonly string CapName;
        public readonly string LordName;
        public readonly int CurrExp;
        public readonly int AddedExp;
        public readonly float ExpFactor;
        public readonly long CapId;
        public readonly int Level;
        public readonly int SurprisesPicked;
        public readonly string ShipPreset;
        public readonly string StarbaseBaseName;
        public readonly bool IsArenaAlien;
        public readonly bool IsBot;
        public readonly bool IsBoss;

        public BattleResultPlayerModel(CommandData playerData)
        {
            // Only "blue" maps to Alpha; any other or missing team name becomes Beta.
            Team = playerData.GetString("teamName", string.Empty) == "blue" ? UserTeam.Alpha : UserTeam.Beta;
            IsWin = playerData.GetBool("isWin", false);
            Reward = new EntityContainer(playerData.GetCommandDataOrNull("resources"));
            CommandData spentShells = playerData.GetCommandDataOrNull("usedWeapons");
            SpentShells = new Dictionary<EntityType, int>();
            if (spentShells != null)
            {
                foreach (string key in spentShells.GetKeys())
                {
                    SpentShells.Add(Entity.NameToEntityType(key), spentShells.GetInt(key));
                }
            }
            CommandData shootsByType = playerData.GetCommandDataOrNull("shootsByType");
            ShootsCount = new Dictionary<EntityType, int>();
            if (shootsByType != null)
            {
                foreach (string key in shootsByType.GetKeys())
                {
                    ShootsCount.Add(Entity.NameToEntityType(key), shootsByType.GetInt(key));
                }
            }

            Frags = playerData.GetInt("frags", 0);
            DeathCount = playerData.GetInt("died", 0);
            DamageDealed = playerData.GetInt("damage", 0);
            DamageReceived = playerData.GetInt("minibots", 0);
            ShootsTotalCount = playerData.GetInt("shootsQuantity", 0);
            CapType = Entity.NameToEntityType(playerData.GetString("lordType", string.Empty));
            CapName = playerData.GetString("lordName", string.Empty);
            // Upper-cased so comparisons with the current player's name ignore case from the
            // server.
            LordName = playerData.GetString("username", string.Empty).ToUpper();
            CurrExp = playerData.GetInt("currentExp", 0);
            AddedExp = playerData.GetInt("exp", 0);
            int expFactorInd = playerData.GetInt("expFactor", 0);
            // The server sends an index, and the config turns it into the multiplier used for the
            // experience display.
            ExpFactor = ConfigLordExperience.GetFactorByInd(expFactorInd);
            // -1 marks an entry without a lord id.
            CapId = playerData.GetLong("lordId", -1);
            Level = playerData.GetInt("level", 0);
            SurprisesPicked = playerData.GetInt("trophies", 0);
            ShipPreset = playerData.GetString("preset", string.Empty);
            StarbaseBaseName = playerData.GetString("baseName", string.Empty);
            string shipName = playerData.GetString("shipName", null);
            // Example: empty preset with shipName set gives an arena alien and a bot. A non-empty
            // preset gives a bot that is not an alien. Both empty means a human player.
            IsArenaAlien = string.IsNullOrEmpty(ShipPreset) && !string.IsNullOrEmpty(shipName);
            IsBot = IsArenaAlien || !string.IsNullOrEmpty(ShipPreset);
            // Case-insensitive match of "boss" anywhere in the ship name; a missing shipName means
            // not a boss.
            IsBoss = shipName != null ? shipName.ToLower().Contains("boss") : false;
        }
    }
}
