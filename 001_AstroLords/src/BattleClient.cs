/*
 * Drives the client side of one battle at a time. Entering loads the fight scene, resets
 * per-battle state, fetches the battle config and then the battle data, and sends a ready message.
 * Awakening takes two steps: pre-awake once the server's awaken message has arrived and ready was
 * sent, then full awake after PreAwakeDelay client ticks. Each frame advances the battle, the
 * awakening, portal checks, an idle heartbeat and a no-connection exit. Most state is static, so
 * ExitBattle and the login hooks work without an instance.
 */
using System;
using System.Collections;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.AstroLords.Entities;
using Assets.Scripts.AstroLords.Net;
using AstroLords.Domain;
using Assets.Scripts.Client;
using UnityEngine;
using Astrolords.Datatypes;
using AstroLords.Battle;
using Battle;
using Battle.BattleEvents;
using Battle.Weapons;

public sealed class BattleClient : MonoBehaviour, IBattleSoundSource
{
    private const int BattleEventsPerSecondLoggingThreshold = 5;
    /// <summary>
    /// Minimum gap in server ticks between two OnStarbasePortalActive raises while a starbase
    /// portal exists.
    /// </summary>
    private const long StarbasePortalSoundLength = 8000;

    /// <summary>
    /// Dangerous! Pre-awakes allow input and can be triggered by accident.
    /// </summary>
    static bool _preAwaken;
    /// <summary>
    /// Client tick recorded at pre-awake; UpdateAwakingBattle awakes the battle once ClientTick
    /// reaches this plus PreAwakeDelay.
    /// </summary>
    long _preAwakeClientTick;
    
    /// <summary>
    /// Set when the server's awaken message arrives. Pre-awake needs this and _readyForBattleSent,
    /// in either order, and InitAwaking clears both for each battle.
    /// </summary>
    static bool _preAwakenReceived;
    static bool _readyForBattleSent;
    
    bool _logsWereDisabled;

    bool _starbasePortalExists;
    /// <summary>
    /// Stored squared so UpdatePortals can compare against SqrMagnitude without a square root.
    /// </summary>
    float _starbasePortalRadiusSqr;

    Vector2 _starbasePortalCoo;

    AppGlobalConstants.UserTeam _starbaseTeam;

    /// <summary>
    /// Server tick of the last portal sound raise. Starting at 0, it lets the first raise happen
    /// once ServerTick is past StarbasePortalSoundLength.
    /// </summary>
    long _prevStarbasePortalSoundStart;
    #region IBattleSoundSource

    /// <summary>
    /// Each interface event adds and removes handlers on a static event of the class that raises
    /// it. A subscriber going through IBattleSoundSource is therefore attached directly to those
    /// classes.
    /// </summary>
    event Action<EntityType> IBattleSoundSource.OnShellShoot
    {
        add { EventShellCreate.OnShellCreate += value; }
        remove { EventShellCreate.OnShellCreate -= value; }
    }
    event Action<EntityType> IBattleSoundSource.OnShellExplode
    {
        add { EventShellDestroy.OnShellExploded += value; }
        remove { EventShellDestroy.OnShellExploded -= value; }
    }
    event Action IBattleSoundSource.OnShipHPDamaged
    {
        add { EventShipDamage.OnShipHPDamaged += value; }
        remove { EventShipDamage.OnShipHPDamaged -= value; }
    }
    event Action IBattleSoundSource.OnShipShieldDamaged
    {
        add { EventShipDamage.OnShipShieldDamaged += value; }
        remove { EventShipDamage.OnShipShieldDamaged -= value; }
    }
    event Action<ShipType> IBattleSoundSource.OnShipDestroyed
    {
        add { EventShipDamage.OnShipExploded += value; }
        remove { EventShipDamage.OnShipExploded -= value; }
    }
    event Action IBattleSoundSource.OnShellsCollided
    {
        add { EventShellsCollizion.OnShellsCollided += value; }
        remove { EventShellsCollizion.OnShellsCollided -= value; }
    }
    event Action IBattleSoundSource.OnBlackHoleCreated
    {
        add { BlackHoleView.OnBlackHoleCreated += value; }
        remove { BlackHoleView.OnBlackHoleCreated -= value; }
    }
    event Action IBattleSoundSource.OnBlackHoleDestroyed
    {
        add { BlackHoleView.OnBlackHoleDestroyed += value; }
        remove { BlackHoleView.OnBlackHoleDestroyed -= value; }
    }
    event Action IBattleSoundSource.OnRespawn
    {
        add { EventRespawn.OnRespawn += value; }
        remove { EventRespawn.OnRespawn -= value; }
    }
    event Action IBattleSoundSource.OnJoin
    {
        add { EventShipJoin.OnJoin += value; }
        remove { EventShipJoin.OnJoin -= value; }
    }
    event Action IBattleSoundSource.OnSurprizePicked
    {
        add { EventTakeSurprize.OnSurprizePicked += value; }
        remove { EventTakeSurprize.OnSurprizePicked -= value; }
    }
    event Action IBattleSoundSource.OnConstructionCreated
    {
        add { EventConstructionDeployed.OnConstructionCreated += value; }
        remove { EventConstructionDeployed.OnConstructionCreated -= value; }
    }

    event Action IBattleSoundSource.OnStarbasePortalCreated
    {
        add { EventStarbasePortalDeployed.OnStarbasePortalCreated += value; }
        remove { EventStarbasePortalDeployed.OnStarbasePortalCreated -= value; }
    }

    event Action IBattleSoundSource.OnBlackHoleActive
    {
        add { BlackHoleView.OnBlackHoleActive += value; }
        remove { BlackHoleView.OnBlackHoleActive -= value; }
    }

    /// <summary>
    /// Unlike the others, this one forwards to BattleClient's own static event, which
    /// UpdateStarbasePortalSound raises.
    /// </summary>
    event Action IBattleSoundSource.OnStarbasePortalActive
    {
        add { OnStarbasePortalActive += value; }
        remove { OnStarbasePortalActive -= value; }
    }

    #endregion

    public static event Action OnStarbasePortalActive;

    /// <summary>
    /// Please avoid use this. Is used as the only input source.
    /// </summary>
    public static BattleClient Instance { get; private set; }

    /// <summary>
    /// Each call adds one more OnLostConnection handler, so calls need to pair with OnLogout.
    /// </summary>
    public static void OnLogin()
    {
        NetworkClient.OnLostConnection += OnLostConnection;
    }

    public static void OnLogout()
    {
        NetworkClient.OnLostConnection -= OnLostConnection;

        if (BattleEntered)
            ExitBattle();
    }

    public AsteroidManager asteroidManager
    {
        get;
        private set;
    }

    /// <summary>
    /// Instance is set only while this component is enabled. The scene-load callback in the static
    /// EnterBattle dereferences it, so the component must be enabled in the fight scene by then.
    /// </summary>
    void OnEnable()
    {
        Instance = this;
    }

    void OnDisable()
    {
        Instance = null;
    }

    /// <summary>
    /// Config comes first. Only after UpdateConfig reports success is the data handler attached,
    /// the data request sent and time syncing started; on failure nothing follows.
    /// </summary>
    void GetConfigAndData()
    {
        UpdateConfig(CurrentGeneralIdForBattle, success =>
        {
            if (!success)
                return;

            BattleNetworkCommandsProcessor.OnGetData += OnGetData;
            BattleNetworkCommandsProcessor.SendGetData(EnteredBattleId);

            StartSyncronizing();
        });
    }

    /// <summary>
    /// The response is handed to OnGetConfig before onResponse runs. Success means a non-null
    /// response with no error text.
    /// </summary>
    void UpdateConfig(long capId, Action<bool> onResponse)
    {
        BattleNetworkCommandsProcessor.SendGetConfig(capId, (responseData, requestData) =>
        {
            OnGetConfig(responseData);

            if (onResponse != null)
                onResponse(responseData != null && string.IsNullOrEmpty(NetworkCommandsProcessor.GetError(responseData)));
        });
    }

    /// <summary>
    /// An error response is treated as entering a fight that no longer exists, which shows an alert
    /// and exits.
    /// </summary>
    void OnGetConfig(CommandData data)
    {
        if (!string.IsNullOrEmpty(NetworkCommandsProcessor.GetError(data)))
        {
            OnEnteredNotExistingFight(NetworkCommandsProcessor.GetError(data));
            return;
        }

        BattleConfig.Instance.Deserialize(data);
    }

    /// <summary>
    /// Handles the battle data once: the handler is removed before anything else, so later data
    /// responses are ignored.
    /// </summary>
    void OnGetData(CommandData data)
    {
        //can be called only ones per battle
        BattleNetworkCommandsProcessor.OnGetData -= OnGetData;

        if (!string.IsNullOrEmpty(NetworkCommandsProcessor.GetError(data)))
        {
            OnEnteredNotExistingFight(NetworkCommandsProcessor.GetError(data));
            return;
        }

        // The new object is not kept here; the lines below reach it through
        // BattleInstance.Instance.
        new BattleInstance(data);

        // Outside a replay, a ship manager with no ship for ControlledShipId means the player's
        // ship is gone, so the battle is abandoned with that message.
        if (BattleInstance.Instance.shipManager.GetShip(ShipManager.ControlledShipId, false) == null && !BattleRepeatController.ReplayIsPlaying)
        {
            OnEnteredNotExistingFight("BATTLE_SHIP_IS_DESTROYED");
            return;
        }
        
        var currentShip = BattleInstance.Instance.shipManager.CurrentShip;
        // This key is optional; when it is absent, PreAwakeDelay keeps its previous value, or 0 if
        // it was never set.
        if (data.ContainsKey("preAwakeDelay"))
        {
            PreAwakeDelay = data.GetLong("preAwakeDelay");
        }
        AstroLords.Battle.BattleCameraController.Instance.OnBattleAwake();

        if (DebugView.Instance != null)
            DebugView.Instance.Battle_Inited();

        // Battle events are handled only from here on, after the instance exists, and the ready
        // message is sent last.
        BattleNetworkCommandsProcessor.OnBattleEvent += OnBattleEvent;
        SendPlayerReadyForBattle();
    }

    /// <summary>
    /// Fetches the config for the new ship's lord before switching. Only on success is the ship
    /// made current and both autopilot and auto-shooting turned off in the GUI; onResponse, when
    /// given, reports the outcome.
    /// </summary>
    public void ChangeShip(ShipBase ship, Action<bool> onResponse)
    {
        UpdateConfig(ship.LordId, success =>
        {
            if (!success)
            {
                if (onResponse != null)
                    onResponse(false);

                return;
            }

            BattleInstance.CurrentShip = BattleInstance.Instance.shipManager.GetShip(ship.Id, true);
            
            BattleGUIView.Instance.SetAutopilotEnabled(false);
            BattleGUIView.Instance.SetAutoShootingEnabled(false);

            if (onResponse != null)
                onResponse(true);
        });
    }

    /// <summary>
    /// Runs each frame in this order: battle logic, the awakening timer, portal checks, the idle
    /// heartbeat, the no-connection exit, then replay playback.
    /// </summary>
    void Update()
    {
        ManagingBattleNetworkLogsUpdate();

        if (BattleInstance.Instance != null)
            BattleInstance.Instance.Update();

        //two step awake

        UpdateAwakingBattle();

        UpdatePortals();

        UpdateBattleHeartbeat();
        UpdateBattleLeavingOnNoInternet();

        if (BattleRepeatController.ReplayIsPlaying)
            BattleRepeatController.Instance.Update();
    }

    /// <summary>
    /// Only the ship-destroyed key gets its own alert; any other error shows the not-existing-fight
    /// alert. The exit is delayed one second by a coroutine on MonoBehaviourInstance.
    /// </summary>
    void OnEnteredNotExistingFight(string error)
    {
        if (error == "BATTLE_SHIP_IS_DESTROYED")
        {
            GameController.Instance.WaitForPopupsInitedAndCall(() => PopUpController.Instance.showAlertWithMessageKey("BATTLE_SHIP_IS_DESTROYED"));
        } 
        else
        {
            GameController.Instance.WaitForPopupsInitedAndCall(() => PopUpController.Instance.showAlertWithMessageKey("GAME_ENTERED_NOT_EXISTING_FIGHT"));
        }

        MonoBehaviourInstance.Instance.StartCoroutine(WaitingAndGoingToArena());
    }

    IEnumerator WaitingAndGoingToArena()
    {
        yield return new WaitForSeconds(1);
        ExitBattle();
    }

    void StartSyncronizing()
    {
        BattleNetworkCommandsProcessor.SendBattleSyncronize(OnSyncronizeResponse);
    }

    private void OnSyncronizeResponse(CommandData responseData, CommandData requestData)
    {
        if (responseData.ContainsKey("serverBattleTime"))
            AppGlobalVariables.SyncWithServerTime(responseData.GetLong("serverBattleTime"));
    }

    /// <summary>
    /// Events are dropped when no battle is entered or no BattleInstance exists. Each created event
    /// is applied at once and also queued on the event processor, in the order BattleEvent.Create
    /// returns them.
    /// </summary>
    void OnBattleEvent(CommandData data)
    {
        if (!BattleEntered)
            return;

        CommandData eventData = data.GetCommandData("event");

        if (BattleInstance.Instance == null)
        {
            return;
        }

        var events = BattleEvent.Create(eventData);
        if (events.Count == 0)
            return;

        foreach (var ev in events)
        {
            ev.ImmediateExecute();
            BattleInstance.Instance.battleEventProcessor.AddEvent(ev);
        }
    }

    public long PreAwakeDelay { get; private set; }
    public static bool Awaken { get; private set; }

    /// <summary>
    /// The coroutine, run on GameController, polls each frame until the left mouse button is
    /// released, then sends the ready message.
    /// </summary>
    public void WaitForClickSendPlayerReadyForBattleAfterRandomDelay()
    {
        GameController.Instance.StartCoroutine(WaitingForClickAndSendingReadyForBattle());
    }

    IEnumerator WaitingForClickAndSendingReadyForBattle()
    {
        while (true)
        {
            if (AstroInput.GetMouseButtonUp(0))
                break;
            yield return null;
        }
        SendPlayerReadyForBattle();
    }

    /// <summary>
    /// The flag is set even in a replay, but a replay returns before any message is sent or
    /// pre-awake is tried. Otherwise this restarts time syncing, sends the ready command with the
    /// battle id and the current ship's lord id, then tries pre-awake.
    /// </summary>
    public void SendPlayerReadyForBattle()
    {
        _readyForBattleSent = true;
        
        if (BattleRepeatController.ReplayIsPlaying)
            return;

        StartSyncronizing();

        CommandData playerReadyToAwake = new CommandData(ServerCommand.PlayerReadyToAwakeBattle);

        if (!BattleRepeatController.ReplayIsPlaying)
            playerReadyToAwake.SetString("battleId", EnteredBattleId);

        playerReadyToAwake.SetLong("lordId", BattleInstance.Instance.shipManager.CurrentShip.LordId);
        NetworkCommandsProcessor.SendToServer(playerReadyToAwake);

        PreAwakenIfNeeded();
    }

    /// <summary>
    /// Pre-awakening allows input. Dangerous when does not wait before input wait permission from the server.
    /// </summary>
    public bool PreAwaken
    {
        get { return _preAwaken; }
    }

    /// <summary>
    /// Called on each battle entry before config and data are requested, so the awaken subscription
    /// exists before the ready message goes out.
    /// </summary>
    void InitAwaking()
    {
        Awaken = false;
        _preAwaken = false;

        _preAwakenReceived = false;
        _readyForBattleSent = false;

        BattleNetworkCommandsProcessor.OnBattleAwaken += OnBattlePreAwakenReceived;
    }

    void OnBattlePreAwakenReceived(CommandData data)
    {
        _preAwakenReceived = true;
        PreAwakenIfNeeded();
    }

    /// <summary>
    /// Pre-awake happens on whichever of the two calls comes second: after the server's awaken
    /// message or after sending ready.
    /// </summary>
    void PreAwakenIfNeeded()
    {
        if (!_preAwakenReceived || !_readyForBattleSent)
            return;
        
        OnBattlePreAwaken();
    }

    /// <summary>
    /// Unsubscribing makes this run at most once per battle, until InitAwaking subscribes again.
    /// </summary>
    void OnBattlePreAwaken()
    {
        BattleNetworkCommandsProcessor.OnBattleAwaken -= OnBattlePreAwakenReceived;

        _preAwaken = true;
        _preAwakeClientTick = AppGlobalVariables.ClientTick;
        BattleGUIView.Instance.OnBattlePreAwaken(PreAwakeDelay);
    }

    /// <summary>
    /// Example: pre-awake at ClientTick 10000 with PreAwakeDelay 3000 awakes the battle on the
    /// first frame where ClientTick is at least 13000.
    /// </summary>
    void UpdateAwakingBattle()
    {
        if (!_preAwaken)
            return;

        if (Awaken)
            return;
        
        if (AppGlobalVariables.ClientTick >= _preAwakeClientTick + PreAwakeDelay)
            AwakeBattle();
    }

    public long StartBattleServerTick { get; private set; }
    
    /// <summary>
    /// StartBattleServerTick takes the smoothed server tick at this moment. Outside a replay, both
    /// autopilot and auto-shooting are switched off at battle start.
    /// </summary>
    void AwakeBattle()
    {
        Awaken = true;
        
        AppGlobalVariables.InitServerDeltaLog();
        
        StartBattleServerTick = AppGlobalVariables.SmoothServerTick;
        
        if (BattleRepeatController.ReplayIsPlaying)
            return;
        
        AutopilotController.SetAutopilotEnabled(false, null);
        AutopilotController.SetAutoShootingEnabled(false, null);
    }

    /// <summary>
    /// Static so ExitBattle can call it without an instance. Clearing _preAwaken stops
    /// UpdateAwakingBattle until the next pre-awake.
    /// </summary>
    public static void OnBattleUnawaken()
    {
        AppGlobalVariables.OutputServerDeltaLog();

        Awaken = false;
        _preAwaken = false;
    }

    void ManagingBattleNetworkLogsOnBattleStart()
    {
        _logsWereDisabled = false;
    }

    /// <summary>
    /// Network logging is turned back on only when _logsWereDisabled is set; the start hook clears
    /// that flag each battle.
    /// </summary>
    void ManagingBattleNetworkLogsOnBattleEnd()
    {
        if (_logsWereDisabled)
            AppGlobalVariables.LoggingNetworkEnabled = true;
    }

    void ManagingBattleNetworkLogsUpdate()
    {
    }

    public AppGlobalConstants.UserTeam StarbaseTeam { get { return _starbaseTeam; } }

    public void OnStarbaseCreated(AppGlobalConstants.UserTeam team)
    {
        _starbaseTeam = team;
    }

    void InitStarbasePortal()
    {
        _starbasePortalExists = false;
    }

    public void OnCreateStarbasePortal(Vector2 pos, float radius)
    {
        _starbasePortalExists = true;
        _starbasePortalCoo = pos;
        _starbasePortalRadiusSqr = radius * radius;
    }

    /// <summary>
    /// Checks each alive, visible ship not on the starbase team against the starbase portal and
    /// every quest marker, then handles the portal sound.
    /// </summary>
    void UpdatePortals()
    {
        if (BattleInstance.Instance == null || BattleInstance.Instance.shipManager == null)
            return;

        for (int i = 0; i < BattleInstance.Instance.shipManager.ShipsAlive.Count; i++)
        {
            ShipBase ship = BattleInstance.Instance.shipManager.GetShipAliveByInd(i);
            if (ship.UserTeam == _starbaseTeam)
                continue;

            if (!ship.IsVisible)
                continue;

            Vector2 shipCoo = (Vector2)ship.Position;
            // Quest markers use ship size plus the quest portal radius, squared for SqrMagnitude.
            // For example, size 40 and radius 60 give 10000, so a ship 90 units from a marker is
            // in range. The starbase portal uses its own radius alone.
            float portalRaduisIncludeShipRadius = ship.View.ShipSizeOnServer + ConfigGeneralVisualization.Instance.QuestPortalRadius;
            portalRaduisIncludeShipRadius *= portalRaduisIncludeShipRadius;

            if (_starbasePortalExists && Vector2.SqrMagnitude(shipCoo - _starbasePortalCoo) < _starbasePortalRadiusSqr)
            {
                // A hidden ship is skipped by later passes while it stays hidden, but it still
                // goes through the quest marker checks below in this pass.
                ship.IsVisible = false;
            }
            if (BlackHoleView.QuestMarkers  != null)
                foreach (var portal in BlackHoleView.QuestMarkers)
                {
                    // Being in range is not enough: the current preset's ShipEntersPortal must
                    // also agree. Indexing the presets dictionary throws if PresetName is missing.
                    if (Vector2.SqrMagnitude(shipCoo - (Vector2)portal.transform.position) < portalRaduisIncludeShipRadius &&
                        BattlePresetsConfig.BattlePresetConfigsDictionary[BattleInstance.Instance.PresetName].ShipEntersPortal(ship, portal))
                    {
                        ship.ShowEnterSubspaceAnimation(portal.PortalStart.position, portal.PortalEnd.position);
                    }

                }
        }
        UpdateStarbasePortalSound();
    }

    /// <summary>
    /// Raises OnStarbasePortalActive at most once per StarbasePortalSoundLength server ticks while
    /// a portal exists. For example, after a raise at 100000, the next comes once ServerTick
    /// reaches 108000.
    /// </summary>
    void UpdateStarbasePortalSound()
    {
        if (!_starbasePortalExists)
            return;

        if (_prevStarbasePortalSoundStart + StarbasePortalSoundLength > AppGlobalVariables.ServerTick)
            return;

        _prevStarbasePortalSoundStart = AppGlobalVariables.ServerTick;

        if (OnStarbasePortalActive != null)
            OnStarbasePortalActive();
    }
    #region I. Battle leaving related stuff

    public static void SendRetreat()
    {
        CommandData data = new CommandData(ServerCommand.RetreatFromBattle);
        data.SetLong("lordId", CurrentGeneralIdForBattle);
        NetworkCommandsProcessor.SendToServer(data);
    }

    public static void LoadbaseDataAfterLeavingBattle()
    {
        _loadbaseDataAfterLeavingBattle = true;
    }

    static bool _loadbaseDataAfterLeavingBattle;
    #endregion

    #region Heart Beat (AI appearing)

    static long _lastActionTime;

    public void SaveLastActionTime()
    {
        _lastActionTime = AppGlobalVariables.ServerTick;
    }

    public void InitBattleHeartBeat()
    {
        _lastActionTime = AppGlobalVariables.ServerTick;
    }

    /// <summary>
    /// Acts only in a live, awakened battle that is not autopilot-only and whose current ship
    /// exists and is intact; an active autopilot counts as action. After AITimeout minus 3000 idle
    /// ticks, a shoot command is sent and the timer restarts. With AITimeout 30000 and the last
    /// action at 50000, it fires once ServerTick passes 77000.
    /// </summary>
    void UpdateBattleHeartbeat()
    {
        if (BattleRepeatController.ReplayIsPlaying)
            return;
        
        if (!Awaken)
            return;
        
        if (BattleInstance.Instance == null)
            return;

        if (BattleInstance.Instance.OnlyAutopilot)
            return;

        if (BattleInstance.Instance.shipManager == null)
            return;

        if (BattleInstance.Instance.shipManager.CurrentShip == null)
            return;

        if (BattleInstance.Instance.shipManager.CurrentShip.IsDestroyed)
            return;

        if (AutopilotController.AutopilotOn)
            _lastActionTime = AppGlobalVariables.ServerTick;

        if (_lastActionTime + BattleConfig.Instance.AITimeout - 3000  < AppGlobalVariables.ServerTick)
        {
            NetworkCommandsProcessor.Instance.SendShoot(AppGlobalVariables.ServerTick, -1, 0, 0,ShipManager.Instance.InitialCurrentLordId);

            SaveLastActionTime();
        }
    }
    #endregion


    #region Battle Entering and exiting

    public static long CurrentGeneralIdForBattle
    {
        get
        {
            return ArenaModel.CurrentGeneralIdForBattle;
        }
    }
    public static string EnteredBattleId { get; private set; }

    /// <summary>
    /// A replay sets EnteredBattleId to empty, so during a replay this is true only through
    /// ReplayIsPlaying.
    /// </summary>
    public static bool BattleEntered
    {
        get { return !string.IsNullOrEmpty(EnteredBattleId) || BattleRepeatController.ReplayIsPlaying; }
    }
    
    #endregion


    /// <summary>
    /// Realtime seconds when the client was last seen authenticated.
    /// </summary>
    static float _internetExistsLastTime;

    /// <summary>
    /// Any battle already entered is exited first. The general is switched only when the server's
    /// lordId differs, and the battle id is stored before the shared EnterBattle runs, since later
    /// requests read it.
    /// </summary>
    public static void EnterBattle(CommandData data)
    {
        if (BattleEntered)
            ExitBattle();
        
        long lordId = data.GetLong("lordId");
        if (CurrentGeneralIdForBattle != lordId)
            ArenaController.SetGeneralForBattle(lordId);
        
        EnteredBattleId = data.GetString("battleId");
        
        EnterBattle();
        
        ArenaController.OnBattleStarts();

        ChatController.OnEnteredBattle();
        SoundController.Instance.PlayBackgroundMusicForBattleOrArena();
    }

    static void OnLostConnection()
    {
        if (BattleEntered)
            ActivateAndLeave(OnLeftBattle);
    }

    static void OnLeftBattle()
    {
        PopUpController.Instance.showAlertWithMessageKey("ARENA_LOST_CONNECT_ENTER_BATTLE");
    }

    public static void EnterBattleReplay()
    {
        EnteredBattleId = string.Empty;
        EnterBattle();
    }

    /// <summary>
    /// Setup waits for the fight scene. InitAwaking subscribes to the awaken message before
    /// GetConfigAndData leads to the ready message. The asteroid manager is created once and then
    /// reused.
    /// </summary>
    static void EnterBattle()
    {
        if (QualityResourcesController.LowOnMemory && SoundController.Instance != null)
        {
            SoundController.Instance.StopMusicInstantly();
        }

        LoadFightSceneIfNeeded(() =>
        {
            FightView.Instance.ShowBattle();

            Instance.InitStarbasePortal();
            Instance.ManagingBattleNetworkLogsOnBattleStart();

            if (Instance.asteroidManager == null)
                Instance.asteroidManager = new GameObject("Asteroid manager").AddComponent<AsteroidManager>();

            BattleEvent.InitBattleEventSpeedCounting();

            Instance.InitAwaking();
            SoundController.Instance.SetBattleSoundSource(Instance);

            Instance.GetConfigAndData();
        });
    }

    /// <summary>
    /// Does nothing when no battle is entered. Outside a replay the server is told first. Battle
    /// events are unsubscribed and EnteredBattleId cleared before the battle instance and awakening
    /// state are torn down. The arena is shown again before stored battle results are offered.
    /// </summary>
    public static void ExitBattle()
    {
        if (!BattleEntered)
            return;

        if (!BattleRepeatController.ReplayIsPlaying)
            NetworkCommandsProcessor.Instance.SendLeaveBattleFromBattleScene(CurrentGeneralIdForBattle, EnteredBattleId);

        if (QualityResourcesController.LowOnMemory && SoundController.Instance != null)
        {
            SoundController.Instance.StopMusicInstantly();
        }
        
        PopUpController.Instance.closeAllPopups();
        SoundController.Instance.RemoveBattleSoundSource(Instance);

        if (Instance != null)
            Instance.ManagingBattleNetworkLogsOnBattleEnd();

        if (Instance != null)
            BattleNetworkCommandsProcessor.OnBattleEvent -= Instance.OnBattleEvent;

        EnteredBattleId = null;
        if (BattleRepeatController.ReplayIsPlaying)
            BattleRepeatController.Instance.OnReplayExit();
        else
            SyncCommand.SendUpdateGenerals(null);
        
        if (BattleGUIView.Instance != null)
            BattleGUIView.Instance.OnExitBattle();
        
        BattleInstance.OnLeaveBattleScene();
        OnBattleUnawaken();

        if (FightView.Instance != null)
            FightView.Instance.ShowArena();
        SoundController.Instance.PlayBackgroundMusicForBattleOrArena();
        // open popup results with battle result
        BattleResultController.Instance.UpdateShowingBattleResultsFromStack();
    }

    /// <summary>
    /// The callback runs at once when the target scene is already fight; otherwise it is handed to
    /// Scene.LoadScene.
    /// </summary>
    static void LoadFightSceneIfNeeded(Action OnFightLoaded)
    {
        if (Scene.TargetScene != "fight")
            Scene.LoadScene("fight", false, false, OnFightLoaded);
        else
        {
            if (OnFightLoaded != null)
                OnFightLoaded();
        }
    }

    /// <summary>
    /// onBattleLeft goes with the leave request in a live, connected battle, and is called directly
    /// after exiting in a replay. In a live battle without a connection, this method never calls
    /// it. ExitBattle runs in every case.
    /// </summary>
    public static void ActivateAndLeave(Action onBattleLeft)
    {
        if (!BattleRepeatController.ReplayIsPlaying && NetworkClient.Instance.IsConnected)
            NetworkCommandsProcessor.Instance.SendLeaveGeneralInBattle(onBattleLeft);

        ExitBattle();

        if (BattleRepeatController.ReplayIsPlaying && onBattleLeft != null)
            onBattleLeft();
    }

    /// <summary>
    /// Runs every frame even outside a battle, where ExitBattle does nothing. Example: last
    /// authenticated at 100 s with DisconnectFromBattleTimeout 10 exits once realtime passes 110 s.
    /// </summary>
    static void UpdateBattleLeavingOnNoInternet()
    {
        if (ALNetwork.IsAuthenticated)
        {
            _internetExistsLastTime = Time.realtimeSinceStartup;
        }
        else if (_internetExistsLastTime + ConfigGeneralVisualization.Instance.DisconnectFromBattleTimeout < Time.realtimeSinceStartup)
        {
            ExitBattle();
        }
    }
}
