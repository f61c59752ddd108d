/*
 * Builds the client-side state of one running battle from a server CommandData payload and holds
 * it while the battle lasts. It reads the battle type, the optional preset and the alien flag,
 * decides whether trajectories are shown, then creates the ship, shell and construction managers
 * and initializes the asteroid manager owned by BattleClient. The new object becomes the static
 * Instance, through which CurrentShip and other code reach the active battle, and
 * OnLeaveBattleScene tears the managers down and clears it. Each Update call advances smoothed
 * server time, pending battle events, and then shells and constructions at the current server
 * tick.
 */
using System;
using System.Collections.Generic;
using AstroLords.Tutorial;
using Astrolords.Datatypes;
using Assets.Scripts.AstroLords.Config;
using Battle.Weapons;
using Battle.Weapons.Dynamic;
using Battle.BattleEvents;
using Assets.Scripts.Common;
using Assets.Scripts.UI;
using Common;
using UnityEngine;
using BattleView = Battle.BattleView;
using NetworkCommandsProcessor = Assets.Scripts.AstroLords.Net.NetworkCommandsProcessor;
using Object = UnityEngine.Object;

namespace Battle
{
    public class BattleInstance
    {
        /// <summary>
        /// Outside a battle, or before a ship manager exists, the getter returns null and the
        /// setter does nothing, so callers need no battle check of their own.
        /// </summary>
        public static ShipBase CurrentShip
        {
            get
            {
                if (Instance != null && Instance.shipManager != null)
                {
                    return Instance.shipManager.CurrentShip;
                }

                return null;
            }
            set
            {
                if (Instance != null && Instance.shipManager != null)
                {
                    Instance.shipManager.CurrentShip = value;
                }
            }
        }

        /// <summary>
        /// This manager is not owned by the battle: it is read from BattleClient.Instance on each
        /// access, and this class only initializes and destroys it.
        /// </summary>
        private AsteroidManager AsteroidManager { get { return BattleClient.Instance.asteroidManager; } }

        public readonly BattleType Type;
        public readonly string PresetName;
        public readonly bool OnlyAutopilot;
        public readonly bool IsWithAliens;
        /// <summary>
        /// Separates a payload with no "withAliens" key from one that explicitly sends false, since
        /// IsWithAliens is false in both cases.
        /// </summary>
        public readonly bool WithAliensDefined;

        public static BattleInstance Instance { get; private set; }

        public BattleInstance(CommandData data)
        {
            Type = (BattleType)data.GetInt("type");
            PresetName = data.ContainsKey("preset") ? data.GetString("preset") : null;
            OnlyAutopilot = false;
            // A non-empty preset name must exist in BattlePresetsConfig, because the dictionary
            // indexer throws KeyNotFoundException for an unknown key.
            if (!string.IsNullOrEmpty(PresetName) && BattlePresetsConfig.BattlePresetConfigsDictionary[PresetName].OnlyAutopilot)
            {
                OnlyAutopilot = true;
            }
            if (data.ContainsKey("withAliens"))
            {
                IsWithAliens = data.GetBool("withAliens");
                WithAliensDefined = true;
            }
            else
            {
                IsWithAliens = false;
                WithAliensDefined = false;
            }

            // Trajectories are shown in training types, once the tutorial button is shown, or
            // while the stored count of battles is below the configured maximum; with a maximum of
            // 3, counts 0, 1 and 2 show them and the fourth battle (count 3) does not.
            AppGlobalVariables.ShowTrajectories = Type == BattleType.Training ||
                                                  Type == BattleType.TrainingTutorial ||
                                                  TutorialHideableButtonsModel.ShowableShown("BATTLE_TRAJECTORIES") ||
                                                  ConfigGeneralVisualization.Instance.MaxBattlesWithTrajectories >
                                                  SettingsController.GetSettingInt(SettingsController.SettingsEnum.ShownBattleTrajectoriesCount);

            // Replays leave the counter unchanged, so watching them does not use up the battles
            // that show trajectories.
            if (!BattleRepeatController.ReplayIsPlaying)
            {
                SettingsController.SetSetting(SettingsController.SettingsEnum.ShownBattleTrajectoriesCount, SettingsController.GetSettingInt(SettingsController.SettingsEnum.ShownBattleTrajectoriesCount) + 1);
            }

            // On mobile the user's setting replaces the result of all the rules above.
            if (AppGlobalVariables.IsMobile)
            {
                AppGlobalVariables.ShowTrajectories = SettingsController.GetSetting(SettingsController.SettingsEnum.TrajectoryInFight);
            }

            // Instance must be set before the managers are built, because the asteroid init and
            // the chat calls below reach the battle through Instance.
            Instance = this;

            if (data.ContainsKey("battleId"))
                _battleId = data.GetString("battleId");
            else
                _battleId = string.Empty;

            // When the payload has no "endTime", EndTime keeps its default of 0.
            if (data.ContainsKey("endTime"))
            {
                _endTime = data.GetLong("endTime");
            }
            _battleEventProcessor = new BattleEventProcessor();
            // The "shipsManager" section is read unconditionally, while the shell and construction
            // sections are optional and their managers stay empty when the key is absent.
            _shipContainer = new ShipManager(this, data.GetCommandData("shipsManager"));
            _shellContainer = new ShellManager();
            if (data.ContainsKey("shellManager"))
            {
                _shellContainer.Init(data.GetArray("shellManager"));
            }
            _constructionContainer = new ConstructionManager();
            if (data.ContainsKey("constructionManager"))
            {
                _constructionContainer.Init(data.GetArray("constructionManager"));
            }
            Instance.AsteroidManager.Init(data.GetCommandData("asteroidsManager"));

            // Battle chat channels are created only in live battles, and they include players
            // whose ships are already dead.
            if (!BattleRepeatController.ReplayIsPlaying)
            {
                ChatController.CreateBattleChanelWithAllUsers(_shipContainer.ShipsDeadAndAlive, Instance.BattleID);
                ChatController.CreateBattleChanelWithAllUsersInYourCommand(_shipContainer.ShipsDeadAndAlive, Instance.BattleID);
            }

            // View and last-battle parameter setup run last, after every manager holds its data.
            BattleView.Init();
            LastBattleParamsManager.OnPlayersReceivedOnStartBattle();
        }

        public event Action<bool, List<GameOverPlayer>> OnGameOver;

        /// <summary>
        /// Does nothing when no battle exists, destroys each manager that is present, and then
        /// clears Instance so CurrentShip and later callers see no battle.
        /// </summary>
        public static void OnLeaveBattleScene()
        {
            if (Instance == null)
                return;
            if (Instance.constructionManager != null)
            {
                Instance.constructionManager.DestroyAll();
            }
            if (Instance.shellManager != null)
            {
                Instance.shellManager.DestroyAllShells();
            }
            if (Instance.shipManager != null)
            {
                Instance.shipManager.Destroy();
            }
            if (Instance.AsteroidManager != null)
            {
                Instance.AsteroidManager.Destroy();
            }
            Instance = null;
        }

        private readonly ShipManager _shipContainer;
        private readonly ShellManager _shellContainer;
        private readonly ConstructionManager _constructionContainer;
        private readonly BattleEventProcessor _battleEventProcessor;

        private readonly Dictionary<int, User> _users;

        private string _battleId;
        public string BattleID { get { return _battleId; } }

        public ShipManager shipManager { get { return _shipContainer; } }
        public ShellManager shellManager { get { return _shellContainer; } }
        public ConstructionManager constructionManager { get { return _constructionContainer; } }
        public BattleEventProcessor battleEventProcessor { get { return _battleEventProcessor; } }

        private long _endTime;
        public long EndTime { get { return _endTime; } }

        /// <summary>
        /// Server time is smoothed first so the tick read below reflects it; battle events are
        /// processed before shells and constructions advance to that tick.
        /// </summary>
        public void Update()
        {
            AppGlobalVariables.UpdateSmoothServerTime();
            _battleEventProcessor.Update();
            var curTick = AppGlobalVariables.ServerTick;
            _shellContainer.Update(curTick);
            _constructionContainer.Update(curTick);
        }

        /// <summary>
        /// Shells are destroyed before the OnGameOver subscribers receive the result.
        /// </summary>
        public void GameOver(bool win, List<GameOverPlayer> players)
        {
            shellManager.DestroyAllShells();
            OnGameOver(win, players);
        }

        /// <summary>
        /// An unknown id gives white. In a live battle the player's own ship is green, in
        /// DeathMatch every other ship is red, and otherwise a ship's color follows OnOurTeam.
        /// Replays use fixed per-team colors instead.
        /// </summary>
        public Color GetFriendEnemyColor(int shipId)
        {
            var ship = shipManager.GetShip(shipId);
            if (ship == null)
                return Color.white;

            if (!BattleRepeatController.ReplayIsPlaying)
            {
                var enemyColor = Color.red;
                var friendColor = Color.green;

                if (ship.IsCurrent)
                {
                    return friendColor;
                }

                if (Type == BattleType.DeathMatch)
                    return enemyColor;

                return ship.OnOurTeam ? friendColor : enemyColor;
            }
            else
            {
                return AppGlobalConstants.GetTeamColor(ship.UserTeam);
            }
        }

        /// <summary>
        /// The squared radius shrinks on every closer hit, so the result is the nearest asteroid or
        /// living ship strictly inside nearObjDist. With a radius of 5 (25 squared), an asteroid at
        /// distance 4 (16) is taken and then replaced by a ship at distance 3 (9). Returns
        /// Vector2.zero when nothing is in range.
        /// </summary>
        public Vector2 GetNearObject(Vector3 position, float nearObjDist)
        {
            var sqrNearObjDist = nearObjDist * nearObjDist;
            var nearObject = Vector2.zero;
            foreach (var asteroid in BattleClient.Instance.asteroidManager.Asteroids)
            {
                var sqrmMagnitude = Vector3.SqrMagnitude(asteroid.Position - position);
                if (sqrmMagnitude < sqrNearObjDist)
                {
                    sqrNearObjDist = sqrmMagnitude;
                    nearObject = asteroid.Position;
                }
            }

            foreach (var ship in shipManager.ShipsAlive)
            {
                var sqrmMagnitude = Vector3.SqrMagnitude(ship.Position - position);
                if (sqrmMagnitude < sqrNearObjDist)
                {
                    sqrNearObjDist = sqrmMagnitude;
                    nearObject = ship.Position;
                }
            }
            return nearObject;
        }

        /// <summary>
        /// Uses the same shrinking squared-radius search over living ships only and returns null
        /// when no ship is strictly inside nearObjDist.
        /// </summary>
        public ShipBase GetNearShip(Vector3 position, float nearObjDist)
        {
            var sqrNearObjDist = nearObjDist * nearObjDist;
            ShipBase nearObject = null;

            foreach (var ship in shipManager.ShipsAlive)
            {
                var sqrmMagnitude = Vector3.SqrMagnitude(ship.Position - position);
                if (sqrmMagnitude < sqrNearObjDist)
                {
                    sqrNearObjDist = sqrmMagnitude;
                    nearObject = ship;
                }
            }
            return nearObject;
        }
    }
}
