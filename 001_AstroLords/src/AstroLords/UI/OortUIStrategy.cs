/*
 * UI strategy for the Oort cloud view. It keeps its own selected base and diplomacy relation, and
 * reports base selection and leaving through static Action events. The asteroid selection panel
 * gets its list from AllUserBasesForComponent. That list holds the current player's bases while no
 * relation is set, and the related player's bases once one is. Setting relationship refreshes that
 * panel. Asking to load any scene installs a fresh BaseUIStrategy globally and fires OnCloseOort
 * before the load is allowed.
 */
using System;
using Assets.Scripts.AstroLords.Config;
using AstroLords.Base;
using AstroLords.Domain;
using AstroLords.Domain.Base;
using AstroLords.Domain.Diplomacy;
using AstroLords.Domain.OortCloud;
using AstroLords.OortCloud;
using AstroLords.Player;
using UnityEngine;
using System.Collections.Generic;
using Assets.Scripts.Base.Logic;
namespace AstroLords.UI {
    public class OortUIStrategy : BaseUIStrategy{
        /// <summary>
        /// Static, so subscribers are shared by all instances and stay attached until they remove
        /// themselves. The two events raised in this class are null-checked before each call.
        /// </summary>
        public static Action<Domain.Base.BaseInfo> OnBaseSelected;
        public static Action OnCloseOort;
        public static Action<OortDistanceState, OortDistanceState> OnOortDistanceStateChanged;
        public static Action<OortDistanceState, float> OnOortDistanceStateUpdate;
        
        public OortUIStrategy(){
            // Captures the base view's shown base at construction, or null when none is shown;
            // base. bypasses this class's override.
            _selectedBase = base.SelectedBase;
        }
        
        private DiplomacyRelationInfo _relationship;
        public override DiplomacyRelationInfo relationship {
            get{ return this._relationship;}
            // Refreshing the panel here keeps its asteroid list in step with the relation; null
            // means the player's own bases.
            set { 
                this._relationship = value;
                AsteroidSelectionPanelView.UpdateAsteroidSelectionPanel();
            }
        }
        
        private Domain.Base.BaseInfo _selectedBase = null;
        public void selectBaseOnAsteroidsPanel(Domain.Diplomacy.DiplomacyBaseInfo baseInfo){
            this._selectedBase = baseInfo;
            var tmpRelationship = baseInfo == null || baseInfo.relationship.relationship == DiplomacyRelationship.OWN? null: baseInfo.relationship;
        }
        
        /// <summary>
        /// Only records the base and raises OnBaseSelected. Unlike the base strategy, it neither
        /// calls BaseModel.SelectBase nor moves the camera.
        /// </summary>
        public override void selectBase(Domain.Base.BaseInfo baseInfo){
            this._selectedBase = baseInfo;
            if (OnBaseSelected != null)
            {
                OnBaseSelected(baseInfo);
            }
            
	    }
        /// <summary>
        /// The side effects come before the answer: the global strategy is replaced and OnCloseOort
        /// fires, then the base rule, which returns true, is used.
        /// </summary>
        public override bool isAccessToLoadScene(string scene) {
            AppGlobalVariables.setUIStrategy = new BaseUIStrategy();
            if (OnCloseOort != null)
            {
                OnCloseOort();
            }
            return base.isAccessToLoadScene(scene);
        }
        public override List<OortEntityModel> AllUserBasesForComponent(UnityEngine.Component component) {
            
            // Only the asteroid selection panel gets the Oort-specific list; every other component
            // falls through to the base strategy.
            if (component is AsteroidSelectionPanelView) {
                if (_relationship == null) {                    
                    List<OortEntityModel> list = new List<OortEntityModel>();
                    foreach (var bb in PlayerModel.CurrPlayer.Bases) {
                        list.Add(bb.OortModel);
                    }
                    return list;
                } else {
                    List<OortEntityModel> list = new List<OortEntityModel>();
                    OortEntityType type;
                    // Relation mapping: AI becomes alien, UNION becomes ally and NEUTRAL becomes
                    // neutral. Every other value, OWN included, becomes enemy.
                    if (_relationship.relationship == DiplomacyRelationship.AI) {
                        type = OortEntityType.ALIEN_ASTEROID;
                    } else if (_relationship.relationship == DiplomacyRelationship.UNION) {
                        type = OortEntityType.ALLY_ASTEROID;
                    } else if (_relationship.relationship == DiplomacyRelationship.NEUTRAL) {
                        type = OortEntityType.NEUTRAL_ASTEROID;
                    } else {
                        type = OortEntityType.ENEMY_ASTEROID;
                    }
                    foreach (Domain.Base.BaseInfo bb in _relationship.bases) {
                        list.Add(new OortAsteroidModel(type, _relationship.getUserName, bb.id, string.Empty));
                    }
                    return list;
                }
            }
            return base.AllUserBasesForComponent(component);
	    }
        public OortDistanceState oortDistanceState {
            get; set;
        }
        /// <summary>
        /// An own base is resolved again through the base view's shown base, so it follows the
        /// current view. A foreign base is returned as stored, and null stays null.
        /// </summary>
        public override Domain.Base.BaseInfo SelectedBase {
            get {
                if (this._selectedBase != null && this._selectedBase.IsOwn) {
                    return base.SelectedBase;
                }
                return this._selectedBase;
            }
        }
    }
}
