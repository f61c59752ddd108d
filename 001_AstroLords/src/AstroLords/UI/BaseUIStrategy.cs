/*
 * Default UI policy: a set of virtual flags and hooks that screens query to decide which buttons,
 * dialogs and scene loads are allowed, plus stored references to navigation, control-panel and
 * general-panel widgets whose visibility it sets. Screens register their widgets through
 * handleNavigationButtons, handleControlPanelButtons and handleGeneralPanel, and each registration
 * applies isShowButtons right away. After visibility changes, "Reposition" is sent up the
 * hierarchy so parent layouts can re-lay the row. ApplyAnotherStrategy copies widgets already
 * registered on another strategy and calls updateUi, so this strategy's rules take effect on
 * widgets already on screen. Subclasses change behaviour by overriding the flags, chiefly
 * isShowButtons.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using AstroLords.OortCloud;
using AstroLords.Domain;
using AstroLords.Domain.Base;
using AstroLords.Domain.Diplomacy;
using AstroLords.Domain.OortCloud;
using AstroLords.Base;
using AstroLords.Player;

using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.Base.Logic;
using Assets.Scripts.Base.UnitManipulation;
using Assets.Scripts.Common;

namespace AstroLords.UI{
    public class BaseUIStrategy {
        /// <summary>
        /// Stay null until a screen registers them. updateUi treats _oortButton and _shopButton as
        /// the markers for whether the navigation group and the control-panel group exist.
        /// </summary>
        protected GameObject _controlPanel = null;
        protected UIEventListener _oortButton = null;         
        protected UIEventListener _arenaNavigationButton = null;
        protected UIEventListener _hangarNavigationButton = null;
        protected UIEventListener _baseNavigationButton = null;
        protected UIEventListener _shopButton = null;
        protected UIEventListener _auctionButton = null;
        protected UIEventListener _scienceButton = null;
        protected UIEventListener _diplomacyButton = null;
        protected UIEventListener _mailButton = null;
        protected UIEventListener _ratingButton = null;
        protected UIEventListener _missionsButton = null;
        protected GameObject _generalPanel = null;

        /// <summary>
        /// The base strategy carries no diplomacy relation: the getter always returns null and the
        /// setter discards the value.
        /// </summary>
        public virtual DiplomacyRelationInfo relationship{
            get{return null;}
            set{}
        }
        /// <summary>
        /// The general panel is adopted only if this strategy has none. If this strategy already
        /// holds an oort or shop button, nothing else is copied and no refresh runs. Otherwise
        /// every button reference is copied, nulls included, and updateUi re-applies this
        /// strategy's visibility rules.
        /// </summary>
        public virtual void ApplyAnotherStrategy(BaseUIStrategy strategy) {     

            if (null == _generalPanel) {            
                _generalPanel = strategy._generalPanel;
            }
            if (null != _oortButton || null != _shopButton) {
                return;
            }           
            
            _controlPanel = strategy._controlPanel;
            _oortButton = strategy._oortButton;
            _arenaNavigationButton = strategy._arenaNavigationButton;
            _hangarNavigationButton = strategy._hangarNavigationButton;
            _baseNavigationButton = strategy._baseNavigationButton;
            _shopButton = strategy._shopButton;
            _auctionButton = strategy._auctionButton;
            _scienceButton = strategy._scienceButton;
            _diplomacyButton = strategy._diplomacyButton;
            _mailButton = strategy._mailButton;
            _ratingButton = strategy._ratingButton;
            _missionsButton = strategy._missionsButton;
            updateUi();
        }

        public virtual long ServerTick {
            get {
                return AppGlobalVariables.ServerTick;
            }
        }
        /// <summary>
        /// True only when a current player and a shown player both exist and their names differ.
        /// The comparison is by Name, not by object identity.
        /// </summary>
        public virtual bool isAlienBaseShowed{get{return PlayerModel.CurrPlayer != null && BaseView2.ShownPlayer != null && PlayerModel.CurrPlayer.Name != BaseView2.ShownPlayer.Name;}}
        public virtual bool isShowBuildDialog{get{return true;}}
        public virtual bool isAccessClickOnBuildings{get{return true;}}
        public virtual bool isAccessDragHangarItems{get{return true;}}
        public virtual bool isAccessOpenEnhancementPopUp{get{return true;}}
        /// <summary>
        /// Selects the base by id through BaseModel. The camera intro move runs only when a main
        /// camera with an inertial camera exists; without one, only the selection happens.
        /// </summary>
        public virtual void selectBase(Domain.Base.BaseInfo baseInfo) {
            BaseModel.SelectBase(baseInfo.id);
            if (MainCamera.Instance != null && MainCamera.Instance.InertialCamera != null) {
                MainCamera.Instance.InertialCamera.StartIntroMove();
            }
        }        
        public virtual bool isAccessToLoadScene(string scene){return true;}         
        public virtual string getShowedUserName{get {return PlayerModel.CurrPlayer.Name;}}        
        /// <summary>
        /// Allowed only for the current player's own name. userName must not be null, because
        /// Equals is called on it.
        /// </summary>
        public virtual bool isAccessToLoadHangarSceneForUser(string userName){return userName.Equals(PlayerModel.CurrPlayer.Name);}
        /// <summary>
        /// The component argument is ignored here. Returns null when the base view shows no player,
        /// so callers must handle null. Otherwise it wraps each of the current player's bases as a
        /// USER_ASTEROID model, with the owner name looked up by PlayerId.
        /// </summary>
        public virtual List<OortEntityModel> AllUserBasesForComponent(UnityEngine.Component component) {            
            var list = new List<OortEntityModel>();
            if (BaseView2.ShownPlayer == null) {
                return null;
            }
            foreach (var bb in PlayerModel.CurrPlayer.Bases) {
                list.Add(new OortAsteroidModel(OortEntityType.USER_ASTEROID, PlayerModel.GetPlayer(bb.PlayerId).Name, bb.Id, string.Empty));
            }
            return list;
        }
     
        /// <summary>
        /// All four references are stored before the check, so passing a null oort button also
        /// replaces earlier references. Refreshing is keyed on _oortButton alone. When it is set,
        /// the other three must be non-null as well, since updateNavigationButtons dereferences
        /// each one.
        /// </summary>
        public void handleNavigationButtons(UIEventListener oortButton, UIEventListener arenaNavigationButton, UIEventListener hangarNavigationButton, UIEventListener baseNavigationButton) {
            _oortButton = oortButton;
            _arenaNavigationButton = arenaNavigationButton;
            _hangarNavigationButton = hangarNavigationButton;
            _baseNavigationButton = baseNavigationButton;
            if (null == _oortButton) {
                return;
            }
            updateNavigationButtons();
            // DontRequireReceiver lets the message pass silently when no ancestor handles
            // Reposition.
            _oortButton.SendMessageUpwards("Reposition", SendMessageOptions.DontRequireReceiver);
        }
        /// <summary>
        /// Same pattern, keyed on the shop button. With no shop button, only the named children of
        /// controlPanel are toggled, which still requires controlPanel. With a shop button, every
        /// button's parent object and the notifications bar are toggled too.
        /// </summary>
        public void handleControlPanelButtons(
            GameObject controlPanel,
            UIEventListener shopButton,
            UIEventListener auctionButton,
            UIEventListener scienceButton,
            UIEventListener diplomacyButton,
            UIEventListener mailButton,
            UIEventListener ratingButton,
            UIEventListener missionsButton
            ) {
                _controlPanel = controlPanel;
                _shopButton = shopButton;
                _auctionButton = auctionButton;
                _scienceButton = scienceButton;
                _diplomacyButton = diplomacyButton;
                _mailButton = mailButton;
                _ratingButton = ratingButton;
                _missionsButton = missionsButton;
                if (null == _shopButton) {
                    updateControlPanel();
                    return;
                }
                updateControlPanelButtons();
                _shopButton.SendMessageUpwards("Reposition", SendMessageOptions.DontRequireReceiver);
        }
        /// <summary>
        /// Hooks with empty defaults. A subclass overrides only the ones for screens it restricts.
        /// </summary>
        public virtual void     handleBuildingDialog(GameObject dialog){}
        public virtual void     handleHangarPanel(GameObject hangarPanel){}
        public virtual void     handleHangarButtons(GameObject hangarPanel){}
        public virtual void     handleHangarLists(GameObject camera){}
        public virtual void     handleHangarWeaponButtons(GameObject hangarPopUp){}
        public virtual void     handleHangarSkillButtons(GameObject hangarPopUp){}
        public virtual void     handleMissionsPanel(GameObject missionsPanel){}
        /// <summary>
        /// The panel is remembered so updateUi can re-run this method later. Its buttons are then
        /// found by their decoration sprites.
        /// </summary>
        public virtual void     handleGeneralPanel(GameObject generalPanel) {
            _generalPanel = generalPanel;
            updateAllButtons(generalPanel);
        }        
        /// <summary>
        /// The default returns the store contents unchanged.
        /// </summary>
        public virtual StoreInfo handleHangarStoreWeapons(StoreInfo storeInfo) { return storeInfo; }
        
        public virtual void handleHangarControlPanel(GameObject gameObject){ }
        public virtual bool isShowBase { get { return true; } set { } }
        public virtual void handleResources(Transform resourceContainer) { }

        /// <summary>
        /// The single switch behind every visibility toggle in this class. It is true here, so all
        /// registered buttons are shown.
        /// </summary>
        protected virtual bool isShowButtons{get{return true;}}
        public virtual bool ShowResources{get{return true;}}
        /// <summary>
        /// Builds a new BaseInfo from the base view's shown base on every read, or returns null
        /// when no base is shown.
        /// </summary>
        public virtual Domain.Base.BaseInfo SelectedBase {
            get {
                return BaseView2.ShownBase == null ? null : new Domain.Base.BaseInfo(BaseView2.ShownBase);
            }
        }
       
        protected virtual void updateNavigationButtons(){
            GameObjectUtils.setActive(_oortButton.gameObject, isShowButtons);
            GameObjectUtils.setActive(_arenaNavigationButton.gameObject, isShowButtons);
		    GameObjectUtils.setActive(_hangarNavigationButton.gameObject, isShowButtons);
            GameObjectUtils.setActive(_baseNavigationButton.gameObject, isShowButtons);
        }
        /// <summary>
        /// Runs updateControlPanel first. It then toggles the NotificationsBarBehaviour found under
        /// the control panel, and each button's parent object rather than the button itself, so the
        /// button's container is hidden along with it.
        /// </summary>
        protected virtual void updateControlPanelButtons() {
            updateControlPanel();
            GameObjectUtils.setActive(GameObjectUtils.getRecursiveComponentInChilds<NotificationsBarBehaviour>(_controlPanel.transform).gameObject, isShowButtons);
            GameObjectUtils.setActive(_shopButton.transform.parent.gameObject, isShowButtons);
            GameObjectUtils.setActive(_auctionButton.transform.parent.gameObject, isShowButtons);
            GameObjectUtils.setActive(_scienceButton.transform.parent.gameObject, isShowButtons);
            GameObjectUtils.setActive(_diplomacyButton.transform.parent.gameObject, isShowButtons);
            GameObjectUtils.setActive(_mailButton.transform.parent.gameObject, isShowButtons);
            GameObjectUtils.setActive(_ratingButton.transform.parent.gameObject, isShowButtons);
            GameObjectUtils.setActive(_missionsButton.transform.parent.gameObject, isShowButtons);
        }
        protected virtual void updateControlPanel(){
            // Children are looked up by name anywhere under the control panel. These strings must
            // match the scene objects exactly.
            GameObjectUtils.setActive(GameObjectUtils.recursiveChildByName(_controlPanel, "menu_buttons", true), isShowButtons);
			GameObjectUtils.setActive(GameObjectUtils.recursiveChildByName(_controlPanel, "res_credits", true), isShowButtons);
			GameObjectUtils.setActive(GameObjectUtils.recursiveChildByName(_controlPanel, "res_deiterium", true), isShowButtons);
			GameObjectUtils.setActive(GameObjectUtils.recursiveChildByName(_controlPanel, "res_tritium", true), isShowButtons);
			GameObjectUtils.setActive(GameObjectUtils.recursiveChildByName(_controlPanel, "res_uranium", true), isShowButtons);
        }
        /// <summary>
        /// Refreshes only what has been registered; each group is skipped while its key reference
        /// is null. The general panel goes back through the virtual handleGeneralPanel, so an
        /// override of that method runs as well.
        /// </summary>
        protected void updateUi() {
            if (null != _oortButton) {
                updateNavigationButtons();
                _oortButton.SendMessageUpwards("Reposition", SendMessageOptions.DontRequireReceiver);
            }
            if (null != _shopButton) {
                updateControlPanelButtons();
                _shopButton.SendMessageUpwards("Reposition", SendMessageOptions.DontRequireReceiver);
            }
            if (null != _generalPanel) {
                handleGeneralPanel(_generalPanel);
            }   
        }
        /// <summary>
        /// Finds buttons indirectly. A sprite with one of the three decoration names marks its
        /// parent as a button, but only if the parent's name contains btn or button, ignoring case.
        /// Example: btn-decor under Btn_Shop toggles Btn_Shop, while the same sprite under Panel is
        /// skipped. A parent holding several such sprites is toggled more than once, with the same
        /// result.
        /// </summary>
        protected void updateAllButtons(GameObject gameObject) {           
            List<UISprite> spriteList = GameObjectUtils.getRecursiveComponentsInChilds<UISprite>(gameObject.transform);
            foreach (UISprite lSprite in spriteList) {
                if (!lSprite.spriteName.Equals("border - left") &&!lSprite.spriteName.Equals("btn-decor") && !lSprite.spriteName.Equals("standart_button_decor_left")) {
                    continue;
                }
                if (!lSprite.transform.parent.name.ToLower().Contains("btn") &&  !lSprite.transform.parent.name.ToLower().Contains("button")) {
                    continue;
                }
                setButtonVisibility(lSprite.transform.parent.gameObject, isShowButtons);
            }
        }
        /// <summary>
        /// Close buttons are never toggled, so a dialog stays closable even when isShowButtons is
        /// false.
        /// </summary>
        protected void setButtonVisibility(GameObject button, bool isVisibility) {
            if (isClosedButton(button)) {
                return;
            }
            GameObjectUtils.setActive(button, isVisibility);
        }
        /// <summary>
        /// Matching is by substring and case-sensitive: close_btn and btn_cross match, but
        /// Close_btn does not.
        /// </summary>
        protected bool isClosedButton(GameObject button) {
            return button.name.Contains("close") || button.name.Contains("cross");
        }
    }
}
