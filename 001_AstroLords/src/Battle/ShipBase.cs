/*
 * Represents one pooled battle ship on the client. Init fills it from a server CommandData record
 * (team, weapons, HP, shield, energy, position, drones). Each frame Update then regenerates
 * energy, ticks timed effects, moves the ship smoothly along a Trajectory and drives the subspace
 * portal animation. Server-driven changes arrive through public setters such as DamageHP,
 * HealShield, AddEffect and OnWeaponUsed. Shoot sends the local player's shot request after the
 * client-side checks in CanUseWeapon. Timed states such as unlimited energy and invulnerability
 * are stored as end ticks and compared with AppGlobalVariables.ServerTick. RemoveShip either
 * returns the object to the pool or deactivates it so Respawn can bring it back.
 */
using System;
using System.Collections.Generic;
using Astrolords.Datatypes;
using AstroLords.Basic.Sprites;
using AstroLords.Domain;
using AstroLords.Player;
using AstroLords.Tutorial;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.AstroLords.Net;
using Assets.Scripts.Common;
using Battle.BattleEvents;
using Battle.Effects;
using Battle.Missiles;
using Battle.TrajectoryMath;
using Battle.Weapons;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Battle
{
    /// <summary>
    /// Instances are reused from Pool, so Init resets the per-ship state (flags, frags,
    /// invulnerability, portal timer, effects, drones, scale) on each reuse instead of relying on
    /// field initializers.
    /// </summary>
    public class ShipBase : PoolItemByName
    {
        /// <summary>
        /// Length of the portal enter and exit animation in scaled seconds. UpdateEnteringPortal
        /// counts _enterPortalRemainingDuration down from this value and derives its 0..1
        /// interpolation factor from it.
        /// </summary>
        public const float EnterSubspaceDuration = 0.5f;

        /// <summary>
        /// All HP, shield, visibility, rotation, hide and show calls go through this view
        /// component.
        /// </summary>
        [SerializeField] private ShipView _view; 
        /// <summary>
        /// Cached in Awake. UpdateShownPosition writes the displayed position here.
        /// </summary>
        private Transform _shipRootTransform; 
        /// <summary>
        /// Logical position, set from server data or advanced along the trajectory. During a portal
        /// animation the displayed transform is offset from it, and Position returns this value
        /// rather than the transform's.
        /// </summary>
        private Vector3 _serverShipPos;
        private long _lordId;
        /// <summary>
        /// Stays -1 when the Init data has no "visualRadius". The view only receives it when it is
        /// not -1.
        /// </summary>
        private int _visualRadius;

        private int _currShieldHP; // current shield hit points

        private bool _isEnabled;
        private bool _isVisible;
        private bool _isMoving;
        /// <summary>
        /// Set by RemoveShip and cleared by Respawn and Init. Update and Move do nothing while it
        /// is true, and RestoreShield only logs a warning.
        /// </summary>
        private bool _isDestoyed;

        private string _shipName;
        /// <summary>
        /// Text between the last '[' and the last ']' of the upper-cased username. It is empty when
        /// either bracket is absent, and IsBot and UserNameWithoutGeneral depend on it.
        /// </summary>
        private string _playerNameCutFromShipName;

        private WeaponManager _weaponManager;
        private AppGlobalConstants.UserTeam _userTeam;
        /// <summary>
        /// Null whenever the ship is stationary, because SetPosition clears it.
        /// </summary>
        private Trajectory _moveTrajectory;
        /// <summary>
        /// Only feeds the jump-distance diagnostic log in Update.
        /// </summary>
        private Vector3 _previousPosition;
        /// <summary>
        /// Init sets it to -1 when the server data has no "level".
        /// </summary>
        private int _lordLevel = 0;

        /// <summary>
        /// Reset to 0 by Init on every reuse of the pooled object.
        /// </summary>
        [HideInInspector]
        public int FragsCount;

        /// <summary>
        /// Created by InitEffects. Removal loops walk it backwards so RemoveAt does not shift
        /// entries that are still unvisited.
        /// </summary>
        private List<EffectOnShip> _effects;

        /// <summary>
        /// These defaults hold only until Init. Init replaces the energy, shield, HP, size and id
        /// fields with server values.
        /// </summary>
        public ShipType Type = ShipType.SCOUT;
        private float _maxEnergy = 100f;
        private float _energy = 100f;
        private int _maxShieldHP = 100;
        private int _maxShieldSize = 100;
        private int _currHP = 100;
        private int _maxHP = 100;
        private int _hpOverlimit = 100;
        private int _shipSize = 100;
        /// <summary>
        /// Stays -1 until Init. IsCurrent compares it with ShipManager.ControlledShipId.
        /// </summary>
        private int _id = -1;
        private float moveSpeed = 400f;
        private float rotateSpeed = 0.004f;

        /// <summary>
        /// Raised at the end of RemoveShip, after the ship has been pooled or deactivated.
        /// </summary>
        public event Action onExploded;
        /// <summary>
        /// Static, so a subscriber hears shots from any ship. Shoot raises it with the slot's
        /// weapon type before the network send.
        /// </summary>
        public static event Action<EntityType> OnShipShootSent;
        /// <summary>
        /// InitIfNeeded records the prefab scale once. Later Inits of a reused object then scale
        /// from that original instead of compounding an already scaled transform.
        /// </summary>
        private bool _inited;
        private Vector3 _initialScale;
        /// <summary>
        /// Set by RemoveShip. Respawn requires it and clears it, so a ship can respawn only once
        /// per removal.
        /// </summary>
        private bool _canBeRespawned;

        public ShipType TypeOnServer { get; private set; }
        public void SetShipTypeOnServer(ShipType typeOnServer)
        {
            TypeOnServer = typeOnServer;
        }

        /// <summary>
        /// Stops and removes every negative effect, walking backwards so removals do not skip
        /// entries, then starts a Dispel effect that ends at endTime.
        /// </summary>
        public void OnDispelUsed(long endTime)
        {
            for (int i = _effects.Count - 1;  i >= 0; i--)
            {
                if (_effects[i].IsNegative)
                {
                    RemoveEffect(i);
                }
            }
            AddEffect(EventAddEffect.CreateEffect(this, EffectType.Dispel, endTime));
        }

        /// <summary>
        /// Returns a new list on each call and leaves out effects that have no view object.
        /// </summary>
        public List<GameObject> GetEffectViews()
        {
            List<GameObject> result = new List<GameObject>();
            foreach (EffectOnShip effect in _effects)
            {
                if (effect.ViewGameObject != null)
                {
                    result.Add(effect.ViewGameObject);
                }
            }
            return result;
        }

        /// <summary>
        /// On a reused object this stops the previous ship's effects before replacing the list. On
        /// the first Init _effects is still null, so DestroyEffects returns at once.
        /// </summary>
        private void InitEffects()
        {
            DestroyEffects();
            _effects = new List<EffectOnShip>();
            View.Init();
        }

        /// <summary>
        /// Each effect is updated before its Ended check, so an effect finishing this frame is
        /// stopped and dropped in the same pass.
        /// </summary>
        private void UpdateEffects()
        {
            for (int i = _effects.Count - 1; i >= 0; i--)
            {
                _effects[i].Update();
                if (_effects[i].Ended)
                {
                    _effects[i].Stop();
                    _effects.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// The null guard covers calls made before the first Init. Afterwards the list is left
        /// empty but still allocated.
        /// </summary>
        private void DestroyEffects()
        {
            if (_effects == null)
            {
                return;
            }
            for (int i = _effects.Count - 1; i >= 0; i--)
            {
                RemoveEffect(i);
            }
        }

        /// <summary>
        /// Keeps at most one Invisibility: an existing one is stopped and removed before the new
        /// one is added. Other effect types may stack, including duplicates of one type. Start runs
        /// only after the effect is in the list.
        /// </summary>
        public void AddEffect(EffectOnShip effect)
        {
            if (effect is Invisibility)
            {
                if (HasEffect(EffectType.Invisibility))
                {
                    EffectOnShip hideEffect = null;
                    foreach (EffectOnShip effectOnShip in _effects)
                    {
                        if (effectOnShip is Invisibility)
                        {
                            hideEffect = effectOnShip;
                            break;
                        }
                    }
                    hideEffect.Stop();
                    _effects.Remove(hideEffect);
                }
            }
            _effects.Add(effect);
            effect.Start();
        }

        /// <summary>
        /// Stops and removes every effect of the given type, not just the first.
        /// </summary>
        public void RemoveEffect(EffectType effectType)
        {
            for (int i = _effects.Count - 1; i >= 0; i--)
            {
                if (_effects[i].EffectType == effectType)
                {
                    RemoveEffect(i);
                }
            }
        }

        /// <summary>
        /// Stop runs before removal so the effect can tear down whatever it started.
        /// </summary>
        private void RemoveEffect(int i)
        {
            _effects[i].Stop();
            _effects.RemoveAt(i);
        }

        /// <summary>
        /// First effect that is an Invisibility instance, or null when there is none.
        /// </summary>
        public Invisibility InvisibilityEffect
        {
            get
            {
                foreach (Effect effect in _effects)
                {
                    if (effect is Invisibility) return effect as Invisibility;
                }
                return null;
            }
        }

        public bool HasEffect(EffectType effectType)
        {
            return GetEffect(effectType) != null;
        }

        /// <summary>
        /// Linear search in insertion order that returns the first match. HasEffect builds on it.
        /// </summary>
        public EffectOnShip GetEffect(EffectType effectType)
        {
            for (int i = 0; i < _effects.Count; i++)
            {
                if (_effects[i].EffectType == effectType)
                {
                    return _effects[i];
                }
            }
            return null;
        }

        public ShipView View
        {
            get { return _view; }
        }

        public bool IsDestroyed
        {
            get { return _isDestoyed; }
        }

        public bool CanBeRespawned
        {
            get { return _canBeRespawned; }
        }

        /// <summary>
        /// True for the ship the local player controls. It gates energy checks, energy costs, the
        /// autopilot switch-off and the cooldown GUI notice.
        /// </summary>
        public bool IsCurrent
        {
            get { return _id == ShipManager.ControlledShipId; }
        }

        public long LordId
        {
            get { return _lordId; }
        }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set { _isEnabled = value; }
        }

        public float MaxEnergy
        {
            get { return _maxEnergy; }
        }

        /// <summary>
        /// The equality check skips both the view update and the GUI notification when the value
        /// does not change.
        /// </summary>
        public bool IsVisible
        {
            get { return _isVisible; }
            set
            {
                if (_isVisible == value)
                {
                    return;
                }
                _view.IsVisible = _isVisible = value;
                BattleGUIView.Instance.OnShipVisibleChanged();
            }
        }

        public bool OnOurTeam
        {
            get
            {
                return UserTeam == BattleInstance.Instance.shipManager.PlayerTeam;
            }
        }


        public int MaxShieldHP
        {
            get { return _maxShieldHP; }
        }

        /// <summary>
        /// Init takes it from the data, or 5000 when the key is absent.
        /// </summary>
        public long InvulnerabilityToEffectsDuration { get; private set; }

        public int CurrShieldHP
        {
            get { return _currShieldHP; }
            // Scales the shield visual by the remaining fraction. For example, 50 of 200 HP with
            // _maxShieldSize 100 gives (int)(0.25 * 100) = 25.
            private set { _currShieldHP = value; _view.SetShieldSize((int)((float)_currShieldHP / (float)_maxShieldHP * _maxShieldSize)); }
        }

        /// <summary>
        /// Takes the resulting shield value, not an amount to add. HealShield and DamageShield do
        /// the same assignment and differ only in name.
        /// </summary>
        public void HealShield(int HPAfterHealing)
        {
            CurrShieldHP = HPAfterHealing;
        }

        public void DamageShield(int HPAfterDamage)
        {
            CurrShieldHP = HPAfterDamage;
        }

        /// <summary>
        /// Exact equality, so any value above or below the maximum counts as not full.
        /// </summary>
        public bool ShieldIsFull
        {
            get { return _currShieldHP == _maxShieldHP; }
        }

        public int CurrHP
        {
            get { return _currHP; }
            // Every assignment is pushed to the view's HP display.
            private set { _currHP = value; _view.SetHP(_currHP); }
        }

        public int MaxHP
        {
            get { return _maxHP; }
        }

        /// <summary>
        /// Like the shield methods, these take the absolute HP after the change, not a delta.
        /// </summary>
        public void HealHP(int HPAfterHealing)
        {
            CurrHP = HPAfterHealing;
        }

        public void DamageHP(int HPAfterDamage)
        {
            CurrHP = HPAfterDamage;
        }

        public int ShipSize
        {
            get { return _shipSize; }
        }

        public bool IsMoving
        {
            get { return _isMoving; }
        }

        public string ShipPreset { get; private set; }

        public int LordLevel
        {
            get
            {
                return _lordLevel;
            }
        }

        public string UserNameOfShip
        {
            get { return _shipName; }
        }

        public string PlayerName
        {
            get { return _playerNameCutFromShipName; }
        }

        /// <summary>
        /// Ships with a preset show the localized preset name. Others show the upper-cased
        /// username.
        /// </summary>
        public string ShownShipName
        {
            get { return LocalizeShipNameIfNeeded(_shipName, ShipPreset); }
        }

        /// <summary>
        /// Static so callers without a ship instance can use it. The preset name serves as the
        /// localization key, and an empty or null preset falls back to shipName.
        /// </summary>
        public static string LocalizeShipNameIfNeeded(string shipName, string shipPresetName)
        {
            if (!String.IsNullOrEmpty(shipPresetName))
            {
                return AstroLordsLocalization.getValue(shipPresetName);
            }
            else
            {
                return shipName;
            }
        }

        /// <summary>
        /// Bracketed player name when one was parsed, otherwise the full ship name.
        /// </summary>
        public string UserNameWithoutGeneral
        {
            get { return !String.IsNullOrEmpty(_playerNameCutFromShipName) ? _playerNameCutFromShipName : _shipName; }
        }

        public int Id
        {
            get
            {
                return _id;
            }
        }

        public float Energy
        {
            get { return _energy; }
            // Clamps to [0, _maxEnergy]. Subtracting 40 from 30 leaves 0, and regeneration cannot
            // overshoot the maximum.
            private set { _energy = Mathf.Clamp(value, 0, _maxEnergy); }
        }

        public WeaponManager WeaponManager
        {
            // Throws until Init assigns a manager. Methods that may run earlier read the
            // _weaponManager field directly.
            get { if (_weaponManager == null) throw new InvalidOperationException("weaponManager has not been initialized yet"); return _weaponManager; }
        }

        /// <summary>
        /// Beta gets the red outer-shield material and Alpha the blue one. Any other team, or a
        /// view without OuterShield, leaves the material unchanged.
        /// </summary>
        public AppGlobalConstants.UserTeam UserTeam
        {
            get { return _userTeam; }
            set { _userTeam = value;

                if (_userTeam == AppGlobalConstants.UserTeam.Beta && _view.OuterShield != null)
                {
                    _view.OuterShield.sharedMaterial = BattleResourceContainer.Instance.RedTeamShieldOuter;
                }
                if (_userTeam == AppGlobalConstants.UserTeam.Alpha && _view.OuterShield != null)
                {
                    _view.OuterShield.sharedMaterial = BattleResourceContainer.Instance.BlueTeamShieldOuter;
                }
            }
        }
        /// <summary>
        /// Logical position. During a portal animation it differs from transform.position.
        /// </summary>
        public Vector3 Position { get { return _serverShipPos; } }

        /// <summary>
        /// Disabling the component keeps Update from running until Init sets enabled back to true.
        /// </summary>
        protected virtual void Awake()
        {
            _shipRootTransform = transform;
            enabled = false;
        }

        /// <summary>
        /// Reassigning through the setter clamps the starting energy into range.
        /// </summary>
        void Start()
        {
            Energy = _energy;
        }

        /// <summary>
        /// Destroyed ships skip all per-frame work. Energy regenerates at EnergyRestoreSpeed per
        /// second, so speed 10 over a 0.02 s frame adds 0.2, and the setter caps the result at
        /// _maxEnergy.
        /// </summary>
        void Update()
        {
            if (_isDestoyed)
            {
                return;
            }
            float energy = Energy;
            if (Energy < _maxEnergy)
            {
                energy += Time.deltaTime * BattleConfig.Instance.EnergyRestoreSpeed;
            }
            Energy = energy;
            UpdateEffects();

            // When the trajectory has finished and the smoothed position has caught up,
            // SetPosition snaps to the end point and clears the trajectory. Otherwise the position
            // is advanced one smoothing step.
            if (_isMoving && _moveTrajectory != null)
            {
                if (_moveTrajectory.IsFinishedMoving() && !_moveTrajectory.SmoothPosNotEqualsRealPos)
                {
                    SetPosition((Vector3)_moveTrajectory.EndPosition);
                }
                else
                {
                    Vector3 updateShipPositionSlowly = _moveTrajectory.UpdateShipPositionSmoothly(_serverShipPos);
                    if (float.IsNaN(updateShipPositionSlowly.x))
                    {
                        updateShipPositionSlowly = _moveTrajectory.UpdateShipPositionSmoothly(_serverShipPos);
                        Debug.LogError("hi2");
                    }
                    _serverShipPos = updateShipPositionSlowly;
                    UpdateShownPosition();
                }
            }
            // Diagnostic only: with network logging on, a jump of more than 100 units in one frame
            // by the player's current ship is logged.
            float prevDist = Vector3.Distance(_previousPosition, Position);
            if (AppGlobalVariables.LoggingNetworkEnabled && BattleInstance.Instance != null && BattleInstance.Instance.shipManager != null)
            {
                if (prevDist > 100)
                {
                    if (this == BattleInstance.Instance.shipManager.CurrentShip)
                    {
                        Debug.Log("Teleportation!! Prev: " + _previousPosition + ", curr: " + Position + "; dist: " + prevDist);
                    }
                }
            }
            _previousPosition = _serverShipPos;

            // The portal step runs before the final position update, so the displayed offset uses
            // this frame's portal progress.
            UpdateEnteringPortal();
            UpdateShownPosition();
        }

        /// <summary>
        /// Entering offsets by current minus start, sliding the ship away from its position.
        /// Exiting offsets by current minus end, so the ship starts displaced and lands on its
        /// server position at t = 1. With start (0,0,0), end (10,0,0) and current (5,0,0), entering
        /// shows server + 5 and exiting shows server − 5.
        /// </summary>
        private void UpdateShownPosition()
        {
            Vector3 newPos = _serverShipPos;
            if (SubspaceEffectInProgress)
            {
                if (_enterOrExistPortal)
                {
                    newPos += (_currPortalPos - _portalStart);
                }
                else
                {
                    newPos += (_currPortalPos - _portalEnd);
                }
            }
            _shipRootTransform.position = newPos;
        }

        /// <summary>
        /// Hard placement: stops movement, drops the trajectory, moves the transform now and stops
        /// the view's movement animation. Init, Respawn, trajectory completion and the subspace
        /// entry all use it.
        /// </summary>
        public void SetPosition(Vector3 inPosition)
        {
            _isMoving = false;
            _moveTrajectory = null;
            if (float.IsNaN(inPosition.x))
            {
                Debug.LogError("hi1");
            }
            _serverShipPos = inPosition;
            UpdateShownPosition();
            _view.StopMoving();
        }

        /// <summary>
        /// Ignored on destroyed ships. The ship rotates only when the trajectory still has distance
        /// left, and Update does the actual stepping.
        /// </summary>
        public virtual void Move(Trajectory trajectory, int angle)
        {
            if (_isDestoyed)
            {
                Debug.LogError("Ship is already destroyed!");
                return;
            }
            _isMoving = true;
            _moveTrajectory = trajectory;
            if (!trajectory.IsFinishedMoving())
            {
                PrepareToMove(angle);
            }
        }

        /// <summary>
        /// Virtual hook. The base version only turns the view to the given angle.
        /// </summary>
        public virtual void PrepareToMove(int angle)
        {
            _view.RotateShip(angle);
        }

        /// <summary>
        /// First every known ship, dead or alive, drops this ship's id from its drone list. Then
        /// effects are stopped, the destroyed flag is set and the view plays its hide animation.
        /// </summary>
        public virtual void RemoveShip(bool canBeRespawned, bool showExplosion)
        {
            foreach (ShipBase ship in BattleInstance.Instance.shipManager.ShipsDeadAndAlive)
            {
                ship.RemoveDrone(Id);
            }
            _canBeRespawned = canBeRespawned;
            DestroyEffects();
            _isDestoyed = true;
            _view.Hide(hasDestroyAnimation: true);
            if (showExplosion)
            {
                // Explosion size is big for ships that count as bosses on the minimap, small for
                // drones and medium otherwise.
                var destoyedEffectSize = BattleResourceContainer.ExplosionSize.Medium;
                if (ShipModel.IsBossOnMinimap(Type))
                {
                    destoyedEffectSize = BattleResourceContainer.ExplosionSize.Big;
                }
                else if (IsDrone(Type))
                {
                    destoyedEffectSize = BattleResourceContainer.ExplosionSize.Small;
                }
                PoolItem effectView = BattleResourceContainer.Instance.GetDestoryShipEffect(destoyedEffectSize);
                effectView.transform.position = _shipRootTransform.position;
            }
            // Non-respawnable ships go back to the pool and leave the manager. Respawnable ones
            // are only deactivated, so their state survives for Respawn.
            if (!canBeRespawned)
            {
                Pool.Instance.Push(this);
                BattleInstance.Instance.shipManager.RemoveShip(Id);
            }
            else
            {
                gameObject.SetActive(false);
            }
            if (onExploded != null)
            {
                onExploded();
            }
            BattleInstance.Instance.shipManager.UpdateShipsAlive();
        }

        /// <summary>
        /// Works only on a ship that is destroyed and marked respawnable, and it clears both flags.
        /// It restores position, the given HP and a full shield, and plays a teleport effect at the
        /// new position.
        /// </summary>
        public void Respawn(Vector2 pos, int hp)
        {
            if (!_canBeRespawned || !_isDestoyed)
            {
                Debug.LogError("Ship can't be respawned");
                return;
            }
            _isDestoyed = false;
            _canBeRespawned = false;
            gameObject.SetActive(true);
            _view.OnRespawned();
            SetPosition(pos);
            HealHP(hp);
            HealShield(_maxShieldHP);
            PoolItem effectView = BattleResourceContainer.Instance.CreateTeleportEffectView();
            effectView.transform.position = _serverShipPos;
            View.Show();
            BattleInstance.Instance.shipManager.UpdateShipsAlive();
        }

        /// <summary>
        /// Returns false without sending when the client is not awake, or when a draggable weapon
        /// has zero power. Energy, ammo and cooldown are not changed here; OnWeaponUsed applies
        /// them.
        /// </summary>
        public bool Shoot(int slotIndex, int angle, int power)
        {
            if (!BattleClient.Awaken)
            {
                return false;
            }
            EntityType type = _weaponManager[slotIndex].Type;
            if (ShellConfig.WeaponShootingIsDraggable(type) && power == 0)
            {
                return false;
            }

            // A manual shot by the controlled ship switches off both the autopilot and
            // auto-shooting.
            if (IsCurrent)
            {
                if (AutopilotController.AutopilotOn)
                {
                    AutopilotController.OnAutopilotEnabledResponse(false);
                    AutopilotController.OnAutoShootingEnabledResponse(false);
                }
            }

            if (OnShipShootSent != null)
            {
                OnShipShootSent(type);
            }
            // The request carries the current server tick and the lord id of the manager's current
            // ship, which is not necessarily this ship.
            NetworkCommandsProcessor.Instance.SendShoot(AppGlobalVariables.ServerTick, slotIndex, angle, power,
                BattleInstance.Instance.shipManager.CurrentShip.LordId);
            BattleClient.Instance.SaveLastActionTime();

            // A slot of type Move does not start the shooting-preparation animation.
            if (type != EntityType.Move)
            {
                View.StartPreparingToShoot();
            }

            return true;
        }

        /// <summary>
        /// Records the cooldown on the weapon. The GUI is told about the successful shot only for
        /// the controlled ship.
        /// </summary>
        private void StartCooldown(int slotInd, long time)
        {
            _weaponManager[slotInd].StartCooldown(time);
            if (IsCurrent)
            {
                ShipControllingGUI.OnShootPressedSuccess(slotInd);
            }
        }

        /// <summary>
        /// The flags choose which costs apply. Energy is deducted only for the controlled ship
        /// without unlimited energy, and the Energy setter clamps it at 0.
        /// </summary>
        public virtual void OnWeaponUsed(int id, bool subtractEnergy, bool subtractAmmo, bool startCooldown)
        {
            if (WeaponManager == null)
            {
                return;
            }
            View.StopPreparingToShoot();
            Weapon weapon = WeaponManager.GetWeapon(id);

            if (weapon == null)
            {
                return;
            }
            if (subtractEnergy && (!EnegryIsUnlim) && IsCurrent)
            {
                Energy -= weapon.EnergyCost;
            }
            if (startCooldown)
            {
                StartCooldown(weapon.SlotIndex, AppGlobalVariables.ServerTick);
            }
            if (subtractAmmo)
            {
                weapon.SubtractAmmo(-1);
            }
            if (_view != null)
            {
                _view.HideGun();
            }

            // Using any weapon outside the Basic sector breaks invisibility.
            if (ShellConfig.GetShellSector(weapon.Type) != WeaponSector.Basic)
            {
                Invisibility invEffect = InvisibilityEffect;
                if (invEffect != null)
                {
                    RemoveEffect(_effects.IndexOf(invEffect));
                }
            }
        }
        /// <summary>
        /// Deducts an explicit count. AddDrone calls it with 1 for the drone's parent shell.
        /// </summary>
        public void SubtractAmmo(EntityType shellType, int count)
        {
            Weapon w = WeaponManager.GetWeapon(shellType);
            if (w == null) print("hi");
            w.SubtractAmmo(count);
        }

        /// <summary>
        /// Deducts one full shot's worth, RoundsPerShot.
        /// </summary>
        public void SubtractAmmo(EntityType shellType)
        {
            Weapon w = WeaponManager.GetWeapon(shellType);
            w.SubtractAmmo(w.RoundsPerShot);
        }

        /// <summary>
        /// Shorthand that applies energy, ammo and cooldown together.
        /// </summary>
        public void OnWeaponUsed(int id)
        {
            OnWeaponUsed(id, true, true, true);
        }

        public virtual void OnWeaponUsed(EntityType type)
        {
            Weapon weapon = WeaponManager.GetWeapon(type);
            OnWeaponUsed(weapon.Id);
        }

        /// <summary>
        /// Checks run in this order: the tutorial visibility of the slot button (key "WEAPON_SLOT_"
        /// plus the entity name), special conditions, cooldown, ammo, then energy. The first
        /// failing check returns false.
        /// </summary>
        public bool CanUseWeapon(int slotInd)
        {
            if (_weaponManager[slotInd] != null)
            {
                bool visible = TutorialHideableButtonsModel.ShowableShown("WEAPON_SLOT_" + Entity.EntityTypeToName(_weaponManager[slotInd].Type));
                if (!visible)
                {
                    return false;
                }
            }

            if (!CanUseWeaponBySpecialConditions(slotInd))
            {
                return false;
            }

            if (!CanUseWeaponByCooldown(slotInd))
            {
                return false;
            }

            if (!CanUseWeaponByRoundsPerShot(slotInd))
            {
                return false;
            }

            return CanUseWeaponByEnergy(slotInd);
        }

        /// <summary>
        /// Ships other than the controlled one always pass. With energy 30 and cost 40 the check
        /// fails unless unlimited energy is active.
        /// </summary>
        public bool CanUseWeaponByEnergy(int slotInd)
        {
            if (!IsCurrent)
            {
                return true;
            }
            return _energy >= _weaponManager[slotInd].EnergyCost || EnegryIsUnlim;
        }

        /// <summary>
        /// Strict comparison: a weapon whose CooldownEnd equals the current tick is still blocked.
        /// </summary>
        public bool CanUseWeaponByCooldown(int slotInd)
        {
            return _weaponManager[slotInd].CooldownEnd < AppGlobalVariables.ServerTick;
        }

        /// <summary>
        /// An Ammo of -1 passes regardless of RoundsPerShot. Otherwise Ammo 2 with RoundsPerShot 3
        /// fails.
        /// </summary>
        public bool CanUseWeaponByRoundsPerShot(int slotInd)
        {
            if (_weaponManager == null || _weaponManager[slotInd] == null)
            {
                return false;
            }
            return _weaponManager[slotInd].Ammo >= _weaponManager[slotInd].RoundsPerShot || _weaponManager[slotInd].Ammo == -1;
        }

        public bool CanUseWeaponBySpecialConditions(int slotInd)
        {
            if (_weaponManager == null || _weaponManager[slotInd] == null)
            {
                return false;
            }
            return ShellConfig.CanUseWeaponBySpecialConditions(this, _weaponManager[slotInd].Type);
        }

        /// <summary>
        /// Plays the reload effect and refills the shield to its maximum. A destroyed ship only
        /// logs a warning.
        /// </summary>
        public void RestoreShield()
        {
            if (_isDestoyed)
            {
                Debug.LogWarning("Ship is already destroyed!");
                return;
            }
            _view.OnShieldReload();
            CurrShieldHP = _maxShieldHP;
        }

        /// <summary>
        /// The portal weapon is applied in two steps. Part1 charges energy only and sets this flag.
        /// Part2 applies ammo and cooldown to the ShipPortalShell weapon without energy and clears
        /// the flag, so the two calls must come in that order.
        /// </summary>
        public bool TeleportUsingInProgress { get; private set; }

        public void OnPortalWeaponUsedPart1(int id)
        {
            OnWeaponUsed(id, true, false, false);
            TeleportUsingInProgress = true;
        }
        public void OnTeleportWeaponUsedPart2()
        {
            Weapon teleportWeapon = WeaponManager.GetWeapon(EntityType.ShipPortalShell);
            OnWeaponUsed(teleportWeapon.Id, false, true, true);
            TeleportUsingInProgress = false;
        }

        /// <summary>
        /// Drone cap and ids of the drones this ship currently owns. InitDronesControll sets both
        /// on each Init.
        /// </summary>
        private int _maxDrones;
        private List<long> _droneIds;
        
        private void InitDronesControll(int maxDrones)
        {
            _maxDrones = maxDrones;
            _droneIds = new List<long>();
        }

        /// <summary>
        /// Duplicate ids are ignored, so each drone costs its parent shell's ammo only once.
        /// </summary>
        public void AddDrone(long id, ShipType drone)
        {
            if (_droneIds.Contains(id))
            {
                return;
            }
            _droneIds.Add(id);
            SubtractAmmo(ShellConfig.GetDronesParentShell(drone), 1);
        }

        /// <summary>
        /// Removing an id that is not present has no effect. RemoveShip calls this on every ship.
        /// </summary>
        public void RemoveDrone(long id)
        {
            _droneIds.Remove(id);
        }

        /// <summary>
        /// Two limits apply. Total owned drones plus one must not exceed _maxDrones, and drones of
        /// this shell's type plus one must not exceed the parent weapon's RoundsPerShot. With
        /// RoundsPerShot 2 and two drones of that type, 3 &gt; 2 returns false. Ids whose ship is
        /// not found count toward the total but not toward the type limit.
        /// </summary>
        public bool CanShootDrone(EntityType droneShell)
        {
            Weapon parentShellWeapon = WeaponManager.GetWeapon(droneShell);
            int countToAdd = 1;
            if (_maxDrones < _droneIds.Count + countToAdd)
            {
                return false;
            }
            ShipType neededDrone = ShellConfig.GetShellsDrone(droneShell);
            if (neededDrone == ShipType.NONE)
            {
                Debug.LogError("CanShootDrone");
            }
            int dronesCount = 0;
            foreach (long droneId in _droneIds)
            {
                if (BattleInstance.Instance == null || BattleInstance.Instance.shipManager == null)
                {
                    continue;
                }
                ShipBase drone = BattleInstance.Instance.shipManager.GetShip(droneId, true);
                if (drone != null && drone.Type == neededDrone)
                {
                    dronesCount++;
                }
            }
            if (dronesCount + countToAdd > parentShellWeapon.RoundsPerShot)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// End tick of unlimited energy. It stays active while the end tick is at or after the
        /// current ServerTick.
        /// </summary>
        private long _unlimEnergyEndTime;

        public void StartUnlimEnergy(long endTime)
        {
            _unlimEnergyEndTime = endTime;
        }

        public bool EnegryIsUnlim
        {
            get { return _unlimEnergyEndTime >= AppGlobalVariables.ServerTick; }
        }
        /// <summary>
        /// End tick of invulnerability. It uses the same inclusive comparison as unlimited energy.
        /// </summary>
        private long _invulnerabilityEndTime;

        public void StartInvulnerability(long endTime)
        {
            _invulnerabilityEndTime = endTime;
        }

        public bool IsInvulnerable
        {
            get { return _invulnerabilityEndTime >= AppGlobalVariables.ServerTick; }
        }

        /// <summary>
        /// Membership test against a fixed list. RemoveShip uses it to choose the explosion size,
        /// and Init uses it to skip the tutorial control.
        /// </summary>
        public static bool IsDrone(ShipType type)
        {
            return type == ShipType.CRAZY_DRONE
                || type == ShipType.HEALING_DRONE
                || type == ShipType.MOMENTAL_LASER_DRONE
                || type == ShipType.SHIELD_DAMAGE_DRONE
                || type == ShipType.SHIELD_HEALING_DRONE
                || type == ShipType.HEALTH_DAMAGE_LASER_DRONE
                || type == ShipType.WORM_LASER_DRONE
                || type == ShipType.DRONE_SHIP_0
                || type == ShipType.DRONE_SHIP_1
                || type == ShipType.DRONE_SHIP_2
                || type == ShipType.DRONE_SHIP_3
                || type == ShipType.DRONE_SHIP_4
                || type == ShipType.DRONE_SHIP_5
                || type == ShipType.DRONE_SHIP_6
                || type == ShipType.DRONE_SHIP_7
                || type == ShipType.DRONE_SHIP_8
                || type == ShipType.DRONE_SHIP_9;
        }

        public static bool IsStarbase(ShipType type)
        {
            return type == ShipType.STARBASE
                || type == ShipType.ALIEN_STARBASE;
        }

        public static bool IsDreadnought(ShipType type)
        {
            return type == ShipType.USER_SHIP_0
                || type == ShipType.PREMIUM_USER_SHIP_0;
        }

        public static bool IsBoss(ShipType type)
        {
            return type == ShipType.BOSS_FIRST
                || type == ShipType.BOSS_SECOND
                || type == ShipType.BOSS_THIRD
                || type == ShipType.BOSS_SHIP_0
                || type == ShipType.BOSS_SHIP_1
                || type == ShipType.BOSS_SHIP_2
                || type == ShipType.BOSS_SHIP_3
                || type == ShipType.BOSS_SHIP_4
                || type == ShipType.BOSS_SHIP_5
                || type == ShipType.BOSS_SHIP_6
                || type == ShipType.BOSS_SHIP_7
                || type == ShipType.BOSS_SHIP_8
                || type == ShipType.BOSS_SHIP_9;
        }

        public static bool IsAlien(ShipType type)
        {
            return type == ShipType.ALIEN_ATLANTIS
                || type == ShipType.ALIEN_BATTLESHIP
                || type == ShipType.ALIEN_CRUISER
                || type == ShipType.ALIEN_DESTROYER
                || type == ShipType.ALIEN_FRIGATE
                || type == ShipType.ALIEN_SCOUT
                || type == ShipType.ALIEN_STARBASE
                || type == ShipType.ALIEN_TITAN
                || type == ShipType.ALIEN_SHIP_0
                || type == ShipType.ALIEN_SHIP_1
                || type == ShipType.ALIEN_SHIP_2
                || type == ShipType.ALIEN_SHIP_3
                || type == ShipType.ALIEN_SHIP_4
                || type == ShipType.ALIEN_SHIP_5
                || type == ShipType.ALIEN_SHIP_6
                || type == ShipType.ALIEN_SHIP_7
                || type == ShipType.ALIEN_SHIP_8
                || type == ShipType.ALIEN_SHIP_9;
        }

        /// <summary>
        /// Starbases count as rotatable; every other type depends on the visualization config.
        /// </summary>
        public static bool IsRotatable(ShipType ship)
        {
            return IsStarbase(ship) || BattleVisualizationConfig.Instance.IsShipRotatable(ship);
        }

        /// <summary>
        /// Only a flag for the dispel indicator. The Dispel effect itself is handled by
        /// OnDispelUsed.
        /// </summary>
        public bool DispelExists { get; private set; }
        public void SetDispelIndicatorVisible(bool visible)
        {
            DispelExists = visible;
        }

        public bool IsRetreating { get; private set; }
        public long RetreatEndTime { get; private set; }

        /// <summary>
        /// EndRetreat clears only the flag, so RetreatEndTime keeps its last value.
        /// </summary>
        public void StartRetreat(long endTime)
        {
            IsRetreating = true;
            RetreatEndTime = endTime;
        }

        public void EndRetreat()
        {
            IsRetreating = false;
        }

        /// <summary>
        /// The timer sits at -1 when idle and stays positive only while an animation runs.
        /// </summary>
        public bool SubspaceEffectInProgress
        {
            get { return _enterPortalRemainingDuration > 0; }
        }
        /// <summary>
        /// Ignored while an animation is running. The path starts at the ship's current server
        /// position, since SetPosition here also stops any trajectory. The end rotation faces
        /// across the path in the horizontal plane, and the scale shrinks to zero.
        /// </summary>
        public void ShowEnterSubspaceAnimation(Vector3 start, Vector3 end)
        {
            if (SubspaceEffectInProgress)
            {
                return;
            }
            _view.Hide(hasDestroyAnimation: true);
            SetPosition(_serverShipPos);
            _portalStart = _serverShipPos;
            _portalEnd = end;
            _startRotation = transform.rotation;
            _endRotation = Quaternion.LookRotation(Vector3.Cross(_portalEnd - _portalStart, Vector3.up), Vector3.up);
            _startScale = transform.localScale;
            _endScale = Vector3.zero;
            _enterOrExistPortal = true;
            InitSubspaceAnimation();
        }
        /// <summary>
        /// Plays a teleport effect at start and grows the ship from zero to its current scale. The
        /// rotation is held at the across-path direction for the whole animation.
        /// </summary>
        public void ShowExitSubspaceAnimation(Vector3 start, Vector3 end)
        {
            if (SubspaceEffectInProgress)
            {
                return;
            }
            var teleportEffectView = BattleResourceContainer.Instance.CreateTeleportEffectView();
            teleportEffectView.transform.position = start;
            _portalStart = start;
            _portalEnd = end;
            _endRotation = Quaternion.LookRotation(Vector3.Cross(_portalEnd - _portalStart, Vector3.up), Vector3.up);
            _startRotation = _endRotation;
            _startScale = Vector3.zero;
            _endScale = transform.localScale;
            _enterOrExistPortal = false;
            InitSubspaceAnimation();
        }

        private float _enterPortalRemainingDuration = -1f;

        /// <summary>
        /// Shared setup for both directions: restarts the timer, puts the portal point at the start
        /// and re-enables rotation.
        /// </summary>
        private void InitSubspaceAnimation()
        {
            _enterPortalRemainingDuration = EnterSubspaceDuration;
            _currPortalPos = _portalStart;
            _portalRotationDisabled = false;
        }

        private Vector3 _portalStart, _portalEnd; // in global space
        private Vector3 _currPortalPos;
        private Vector3 _startScale, _endScale;
        private Quaternion _startRotation, _endRotation;
        private bool _enterOrExistPortal; // exist - false, enter - true
        private bool _portalRotationDisabled;

        /// <summary>
        /// t = 1 − remaining / duration, so 0.3 s left of 0.5 gives t = 0.4. On the last frame
        /// remaining goes negative and t exceeds 1, but Unity's Lerp clamps it to the end values.
        /// The timer then stays negative, so later frames return at once.
        /// </summary>
        private void UpdateEnteringPortal()
        {
            if (_enterPortalRemainingDuration < 0)
            {
                return;
            }
            _enterPortalRemainingDuration -= Time.deltaTime * AppGlobalVariables.TimeScale;
            float t = 1f - _enterPortalRemainingDuration / EnterSubspaceDuration;
            _currPortalPos = Vector3.Lerp(_portalStart, _portalEnd, t);

            // Because the rotatability check runs after the movement reset, rotation ends up
            // applied only to rotatable types.
            if (IsMoving)
            {
                _portalRotationDisabled = false;
            }

            if (!IsRotatable(Type))
            {
                _portalRotationDisabled = true;
            }

            if (!_portalRotationDisabled)
            {
                transform.rotation = Quaternion.Lerp(_startRotation, _endRotation, t);
            }

            transform.localScale = Vector3.Lerp(_startScale, _endScale, t);
            if (_enterPortalRemainingDuration <= 0)
            {
                // At the end of an entry, a teleport effect is placed at the displayed position
                // and the ship is pooled without an explosion. An exit simply stops, leaving the
                // ship in place.
                if (_enterOrExistPortal)
                {
                    PoolItem teleportEffectView = BattleResourceContainer.Instance.CreateTeleportEffectView();

                    teleportEffectView.transform.position = _shipRootTransform.position;
                    RemoveShip(false, false);
                }
            }
        }

        /// <summary>
        /// Counts as a bot whenever no bracketed player name was parsed from the username.
        /// </summary>
        public bool IsBot
        {
            get { return String.IsNullOrEmpty(PlayerName); }
        }

        /// <summary>
        /// Selection is refused during replays and outside Capture and Robbery battles. It is also
        /// refused unless the lord belongs to the current player with the same level and the parsed
        /// player name matches the current player's name.
        /// </summary>
        public bool ShipCanBeSelected()
        {
            if (BattleRepeatController.ReplayIsPlaying)
            {
                return false;
            }
            if (BattleInstance.Instance.Type != BattleType.Capture
                && BattleInstance.Instance.Type != BattleType.Robbery)
            {
                return false;
            }
            LordInfo lordInfo = PlayerModel.CurrPlayer.GetGeneralById(LordId, false);
            if (lordInfo == null)
            {
                return false;
            }
            if (lordInfo.level != LordLevel || PlayerName != PlayerModel.CurrPlayerName)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Field-by-field reset and fill from server data. The team is read first, and an unknown
        /// value throws ArgumentException before the other fields are set. _id is set before the
        /// IsCurrent check for autopilot, and enabled = true lets Update start running.
        /// </summary>
        public virtual void Init(CommandData data)
        {
            _isEnabled = true;
            _isDestoyed = false;
            _isVisible = true;
            _isMoving = true;
            FragsCount = 0;
            _invulnerabilityEndTime = 0;

            string teamName = data.GetString("team");

            _enterPortalRemainingDuration = -1;

            switch (teamName)
            {
                case "blue":
                    UserTeam = AppGlobalConstants.UserTeam.Alpha;
                    break;
                case "red":
                    UserTeam = AppGlobalConstants.UserTeam.Beta;
                    break;
                default:
                    throw new ArgumentException("team");
            }

            _weaponManager = new WeaponManager(data.GetArray("devices"));
            _id = data.GetInt("id");

            _shipName = data.GetString("username").ToUpper();
            
            // For "SHIP[PLAYER]", '[' is at 4 and ']' is at 11, so Substring(5, 6) yields
            // "PLAYER".
            int startIndex = _shipName.LastIndexOf('[');
            int endIndex = _shipName.LastIndexOf(']');
            _playerNameCutFromShipName = startIndex == -1 || endIndex == -1 ? string.Empty : _shipName.Substring(startIndex + 1, endIndex - 1 - startIndex);
            ShipPreset = data.ContainsKey("preset") ? data.GetString("preset") : string.Empty;
            
            // hp & shield
            _hpOverlimit = data.GetInt("minibotOverlimit");
            // _maxHP is assigned before CurrHP, so the view receives the HP after the new maximum
            // is in place.
            _maxHP = data.GetInt("maxHp");
            CurrHP = data.GetInt("hp");

            // Size and maximum are set before CurrShieldHP, because its setter scales the view
            // from both. A missing "currShield" starts the shield full.
            _maxShieldSize = data.GetInt("shieldSize");
            
            _maxShieldHP = data.GetInt("shield");
            if (data.ContainsKey("currShield"))
            {
                CurrShieldHP = data.GetInt("currShield");
            }
            else 
            {
                CurrShieldHP = _maxShieldHP;
            }

            if (data.ContainsKey("invulnerabilityToEffectsDuration"))
            {
                InvulnerabilityToEffectsDuration = data.GetLong("invulnerabilityToEffectsDuration");
            }
            else
            {
                InvulnerabilityToEffectsDuration = 5 * 1000;
            }

            // "radius" serves both as ShipSize and as the transform scale factor further down.
            _shipSize = data.GetInt("radius");
            // The server position is 2D; converting it to Vector3 gives z = 0.
            SetPosition((Vector3)data.GetVector2("position"));

            if (data.ContainsKey("level"))
            {
                _lordLevel = data.GetInt("level");
            }
            else
            {
                _lordLevel = -1;
            }
            // The maximum comes from "energy", and the current value is optional, defaulting to
            // the maximum.
            _maxEnergy = data.GetFloat("energy");
            if (data.ContainsKey("currentEnergy"))
            {
                _energy = data.GetInt("currentEnergy");
            }
            else
            {
                _energy = _maxEnergy;
            }
            enabled = true;
            _lordId = -1;
            if (data.ContainsKey("lordId"))
            {
                _lordId = data.GetLong("lordId");
            }

            // Autopilot state is read only for the player's own ship and is off when the key is
            // absent.
            if (IsCurrent)
            {
                if (data.ContainsKey("autoPilot"))
                {
                    AutopilotController.AutopilotOn = data.GetBool("autoPilot");
                }
                else
                {
                    AutopilotController.AutopilotOn = false;
                }
                BattleGUIView.UpdateAutoPilotView();
            }

            // Runs after the team has been set, stopping effects left from the object's previous
            // use.
            InitEffects();

            if (data.ContainsKey("initiatorShipId"))
            {
                InitiatorShipId = data.GetLong("initiatorShipId");
            }
            else
            {
                InitiatorShipId = -1;
            }
            // Without "maxDronesCount" the cap is 0, so CanShootDrone rejects every drone.
            int maxDrones = 0;
            if (data.ContainsKey("maxDronesCount"))
            {
                maxDrones = data.GetInt("maxDronesCount");
            }
            InitDronesControll(maxDrones);

            if (data.ContainsKey("visualRadius"))
            {
                _visualRadius = data.GetInt("visualRadius");
            }
            else
            {
                _visualRadius = -1;
            }
            if (_visualRadius != -1)
            {
                View.SetVisualRadius(_visualRadius);
            }

            View.Show();
            transform.localRotation = Quaternion.identity;
            // The scale is captured before the first rescale. For example, initial scale 1, radius
            // 60 and preset scale 0.5 give 30. Starbases use 1 instead of their radius.
            InitIfNeeded();
            float sizeByShip = _shipSize;
            if (IsStarbase(Type))
            {
                sizeByShip = 1;
            }
            if (!String.IsNullOrEmpty(ShipPreset))
            {
                float vScale = 1;
                BotPresetVisualization visualization = BattleVisualizationConfig.Instance.GetBotPresetVisualization(ShipPreset);
                if (visualization != null)
                {
                    vScale = visualization.Scale;
                }
                transform.localScale = _initialScale * vScale * sizeByShip;
            }
            else
            {
                transform.localScale = _initialScale * sizeByShip;
            }

            // The invulnerability effect is added on the next frame, with the end tick captured by
            // the delegate.
            if (data.ContainsKey("immortalTime"))
            {
                long endImmortality = data.GetLong("immortalTime");
                MonoBehaviourInstance.ExecuteAtNextFrame(delegate
                {
                    AddEffect(new StartInvulnerabilityEffect(this, endImmortality));
                });
            }

            // Non-drone ships get a tutorial visibility control, reusing one already on the
            // object, set to shown by default.
            if (!IsDrone(Type))
            {
                TutorialShipShowableControl shipShowableControl = gameObject.GetComponent<TutorialShipShowableControl>();
                if (shipShowableControl == null)
                {
                    shipShowableControl = gameObject.AddComponent<TutorialShipShowableControl>();
                }
                shipShowableControl.ShownByDefault = true;
            }
        }

        /// <summary>
        /// -1 when the Init data has no "initiatorShipId".
        /// </summary>
        public long InitiatorShipId { get; private set; }

        /// <summary>
        /// Runs once per object, so a pooled ship keeps the prefab's original scale as its base
        /// across reuses.
        /// </summary>
        private void InitIfNeeded()
        {
            if (_inited)
            {
                return;
            }
            _inited = true;
            _initialScale = new Vector3(gameObject.transform.localScale.x, gameObject.transform.localScale.y, gameObject.transform.localScale.z);
        }
    }
}
