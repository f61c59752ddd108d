/*
 * Holds static state for which player, and which of that player's bases, the UI shows, and keeps
 * the asteroid object in the "base" scene in step with it. SetShownPlayer and SetShownBase change
 * the ids. In the base scene, SetShownBase reuses or rebuilds the asteroid, then notifies
 * ShownBaseChanges observers and OnCurrentIndexBaseChanged. ShownBase is looked up from
 * ShownPlayer on every access, so it returns null once Reset clears the player.
 * UpdateAsteroidExpirationView plays random explosions as the shown base nears expiry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using AstroLords.Base;
using AstroLords.Domain;
using AstroLords.Observers;
using AstroLords.Domain.Missions.Result;
using Assets.Scripts.Base;
using AstroLords.Base.Buildings;
using Assets.Scripts.Clean.Configuration;
using Diplomacy;

namespace AstroLords.Player {
    [Beebyte.Obfuscator.SkipAttribute]
    internal class BaseView2 {
        /// <summary>
        /// Invokes, when current index base changed
        /// </summary>
        public static event Action OnCurrentIndexBaseChanged;
                    
        public static PlayerModel _shownPlayer; //it's public because at the end of loading in PlayerController is nulled
        public static PlayerModel ShownPlayer { get { return _shownPlayer; } }	
        /// <summary>
        /// The player is always replaced, but the shown base id changes only if that player owns
        /// shownBaseId. Otherwise the previous id is kept.
        /// </summary>
        public static void SetShownPlayer(string interactingUserName, long shownBaseId) {
            
            _shownPlayer = PlayerModel.GetPlayer(interactingUserName);
            if(_shownPlayer.GetBaseModel(shownBaseId) != null) {
                SetShownBase(shownBaseId);
            }
        }
        public static bool IsCurrPlayerShown { get { return ShownPlayer.Id == PlayerModel.CurrPlayer.Id; } }
        public static void Reset() {
            _shownPlayer = null;
        }
        #region Shown Base Model
        public static long _shownBaseId = -1;
        public static long ShownBaseId { get { return _shownBaseId; } }
        public static IReadonlyBaseModel ShownBase {
            get {
                if(ShownPlayer == null) {
                    return null;
                }
                return ShownPlayer.GetBaseModel(ShownBaseId);
            }
        }
        private static Observable _shownBaseChanges = new Observable ();
        public static IObservable ShownBaseChanges { get { return _shownBaseChanges; } }
        /// <summary>
        /// The id is stored first so that ShowAsteroid and the observers read the new base.
        /// Observers and the event fire on every call, even when the id is unchanged.
        /// </summary>
        public static void SetShownBase(long shownBaseId) {
            _shownBaseId =  shownBaseId;
            if (Scene.CurrentSceneName == "base") {
                ShowAsteroid();
            }

            _shownBaseChanges.NotifyObservers();

            if (OnCurrentIndexBaseChanged != null) {
                OnCurrentIndexBaseChanged();
            } 
        }
        /// <summary>
        /// Only stores the id and asks Scene to load the base scene, allowing a reload of the same
        /// scene. No observers or event are notified here.
        /// </summary>
        public static void SetShownBaseAndReloadScene(long shownBaseId) {
            _shownBaseId = shownBaseId;
            Scene.LoadScene("base", false, canLoadFromSameScene:true);
        }

        /// <summary>
        /// Returns -1 when the shown player has no base with the current id. Setting maps an index
        /// to an id and goes through SetShownBase, so observers fire.
        /// </summary>
        public static int ShownBaseInd {
            get {
                IReadonlyBaseModel baseModel = ShownPlayer.GetBaseModel(_shownBaseId);
                return ((baseModel == null) ? -1 : baseModel.Index);
            }
            set {
                SetShownBase(ShownPlayer.GetBaseIdByIndex(value));
            }
        }

        public static bool IsPlayersBase {
            get { 
                return (PlayerModel.CurrPlayer == null ? false :
                    (PlayerModel.CurrPlayer.Id == ShownPlayer.Id)); 
            }
        }
        #endregion Shown Base Model

        #region Shown Base
        private static BaseAsteroid _shownBaseAsteroidModel = null;
        public static BaseAsteroid ShownBaseAsteroidModel { get { return _shownBaseAsteroidModel; } }

        /// <summary>
        /// When set, the next ShowAsteroid discards the current asteroid even if it suits the base
        /// type. The flag is cleared at that point.
        /// </summary>
        private static bool _destroyNextAsteroid = false;

        private static Dictionary<long, BaseAsteroid> _hiddenAsteroids = new Dictionary<long, BaseAsteroid>();
            
        private static void ShowAsteroid() {
            
            // Nothing is shown when no base is selected, or while a scene change is under way and
            // the loaded scene is not "base".
            if(ShownBaseId == -1 || (Scene.IsSceneChanging && Scene.LoadedSceneName != "base")) {
                return;
            }
            
            // The current asteroid is kept if it can be shown for the base's type and no forced
            // replacement is pending. Otherwise the old one is destroyed and a new instance for
            // the type is reset to the origin, unit scale and no rotation.
            if (_shownBaseAsteroidModel != null && _shownBaseAsteroidModel.CanBeShownFor(ShownBase.Type) && !_destroyNextAsteroid) {
            } else {
                if (_shownBaseAsteroidModel != null || _destroyNextAsteroid) {
                    _destroyNextAsteroid = false;
                    HideAsteroid();
                }
                
                _shownBaseAsteroidModel = Assets.Scripts.Base.CommonResourceContainer.CreateAsteroidInstance( ShownBase.Type );
                _shownBaseAsteroidModel.AsteroidId = ShownBaseId;
    			_shownBaseAsteroidModel.transform.position = Vector3.zero;
                _shownBaseAsteroidModel.transform.localScale = Vector3.one;
                _shownBaseAsteroidModel.transform.localRotation = Quaternion.identity;
            }

            // Hex types are assigned only when the asteroid has a hex builder. Building views and
            // the selection panel are refreshed in both the reuse and rebuild cases.
            if (null != ShownBaseAsteroidModel.HexBuilder) {
                SetHexTypes();
            }
            
            ShownBaseAsteroidModel.UpdateBuildingViews();
            AsteroidSelectionPanelView.UpdateAsteroidSelectionPanel();
        }
        
        /// <summary>
        /// A hex is a resource hex when some configured resource position has radius equal to
        /// hex.line and shiftOnRadius equal to hex.linePosition. Such hexes get their opening level
        /// from the base config, and all other hexes are set to common.
        /// </summary>
        private static void SetHexTypes() {
            var resourcePositions = BasesConfig.Instance.GetBaseConfig(ShownBase.Type).GetResourcePositions();
            foreach (var hex in ShownBaseAsteroidModel.HexBuilder.Hexes) {
                
                bool isResourceHex = false;
                foreach (var resourcePosition in resourcePositions) {
                    if (resourcePosition.radius == hex.line && resourcePosition.shiftOnRadius == hex.linePosition) {
                        isResourceHex = true;
                        break;
                    }
                }
                
                if (isResourceHex) {
                    hex.SetResourceHexType(BasesConfig.Instance.GetBaseConfig(ShownBase.Type).GetResourceOpeningLevel(hex));
                } else {
                    hex.SetCommonHexType();
                }
            }
        }
        
        public static void UpdateAsteroidExpirationView() {
            if (ShownBase == null || ShownBase.ExpirationTime == 0) {
                return;
            }

            var timeToExpiration = ShownBase.ExpirationTime - Assets.Scripts.AstroLords.Config.AppGlobalVariables.ServerTick;
            if (timeToExpiration >= BasesConfig.Instance.LifetimeExpireUINotificationInAdvanceInterval) {
                return;
            }

            float V = 1f - (float)timeToExpiration / (float)BasesConfig.Instance.LifetimeExpireUINotificationInAdvanceInterval;

            V = V*V;

            float P = 2.1f * V;
            
            float chance = 1 - Mathf.Exp(-1f * P * Time.deltaTime);
            bool isExplode = UnityEngine.Random.value < chance;
            if (isExplode) {
                _shownBaseAsteroidModel.ShowExplosion();
            }
        }

        public static void MakeNextHideAsteroidDestroyAsteroid() {
            _destroyNextAsteroid = true;
        }

        /// <summary>
        /// Calls the asteroid's own Destroy, then destroys its GameObject, then clears the
        /// reference so the next ShowAsteroid creates a fresh one.
        /// </summary>
        private static void HideAsteroid() {
            if (_shownBaseAsteroidModel == null) {
                return;
            }
            
            _shownBaseAsteroidModel.Destroy();
            if( _shownBaseAsteroidModel != null ) {
                UnityEngine.Object.Destroy( _shownBaseAsteroidModel.gameObject );
            }
            
            _shownBaseAsteroidModel = null;
        }

        #endregion Shown Base
        #region Utils
        public static bool ShowEnableStarbaseIfDisabled()
        {
            return ShowEnableStarbaseIfDisabled(ShownBaseId);
        }

        /// <summary>
        /// When the starbase of baseId on the shown player is disabled, this opens a confirmation
        /// and returns true. On confirmation it sends a switch-on request as the current player. It
        /// returns false, showing nothing, when the starbase is already enabled.
        /// </summary>
        public static bool ShowEnableStarbaseIfDisabled(long baseId) {
            IReadonlyBaseModel baseModel = ShownPlayer.GetBaseModel(baseId);
            if (!baseModel.Starbase.Switch.Enabled) {
                ConfirmationPopup.Show(success => {
                    if (success)
                    {
                        StarbaseController.SendStarbaseSwitchState(baseId, PlayerModel.CurrPlayer.Id, true);
                    }
                }, AstroLordsLocalization.getValue("STAR_BASE_ENABLE_QUESTION"));
                return true;
            }
            return false;
        }
        #endregion Utils
    }
}
