/*
 * Draws one hex of a starbase radar. UpdateView takes the hex model plus selection and exploration
 * flags and toggles child objects for: inspected or not, being inspected, selected, targeted,
 * explored, a count of non-nebula items, and one marker for the asteroid relationships it finds. A
 * hex that is inspected but whose delayed inspection end time is still ahead of the server tick is
 * drawn uninspected at first. Update polls every frame and swaps to the inspected look once that
 * time passes. _shownInspected and _shownSelected carry what was drawn between calls, so the
 * inspected look is not undone and selection tweens restart only on a new selection.
 */
using AstroLords.Domain;
using AstroLords.Domain.Diplomacy;
using AstroLords.Domain.Missions;
using AstroLords.Player;
using AstroLords.Tutorial;
using Assets.Scripts.Animations;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.Domain;
using Assets.Scripts.Premium.Controller;
using Assets.Scripts.Quests;
using Astrolords.Domain;
using Astrolords.Domain.Struct;
using System;
using AstroLords.Base;
using AstroLords.Services.Protocol;
using UnityEngine;

namespace AstroLords.OortCloud
{
    public class RadarHexView : PoolItemByName
    {
        [SerializeField]
        private GameObject _inspectedParent;
        [SerializeField]
        private GameObject _uninspectedParent;

        [SerializeField]
        private GameObject _inspectionParent;
        [SerializeField]
        private GameObject _selectedParent;
        [SerializeField]
        private GameObject _inspectionTarget;

        [SerializeField]
        private GameObject _exploredParent;

        [SerializeField]
        private GameObject _containsEnemyParent;
        [SerializeField]
        private GameObject _containsAIParent;
        [SerializeField]
        private GameObject _containsAllyParent;
        [SerializeField]
        private GameObject _containsOtherParent;

        [SerializeField]
        private UILabel _itemsCountLabel;

        /// <summary>
        /// Optional tutorial hook found on the same object; when it is present, UpdateView names it
        /// after the hex index.
        /// </summary>
        private TutorialControl _control;

        void Awake()
        {
            _control = GetComponent<TutorialControl>();
        }

        RadarModel.Hex _hex;

        public RadarModel.Hex Model { get { return _hex; } }

        /// <summary>
        /// True while the hex is inspected but its delayed inspection end time has not passed yet;
        /// Update reads it every frame to know when to swap the look.
        /// </summary>
        bool _inspectionDelay;
        bool _shownInspected;

        

        bool _shownSelected;

        public void UpdateView(RadarModel.Hex hex, bool selected, bool underExploration)
        {
            if (_inspectionParent == null)
                return; //load incorrectly cleared item
            
            // A hex counts as changed on the first call or when the id differs. This lets a reused
            // pooled view drop an inspected look it showed for another hex.
            bool changedHex = _hex == null || hex.Id != _hex.Id;
            
            _hex = hex;

            //if we already shown as inspected - dont hide
            if (_shownInspected && !changedHex)
            {
                _inspectionDelay = false;
                _shownInspected = true;
            }
            else
            {
                // Otherwise the delay holds while the end time is ahead. End time 1000 at server
                // tick 800 gives delay true and an uninspected look; once the tick passes 1000,
                // Update flips it.
                _inspectionDelay = hex.Inspected && hex.DelayedInspectionEndTime > AppGlobalVariables.ServerTick;
                _shownInspected = !_inspectionDelay && hex.Inspected;
            }
                
            
            _uninspectedParent.SetActive(!_shownInspected);
            _inspectedParent.SetActive(_shownInspected);
            
            _inspectionParent.SetActive(_hex.IsInspecting);
            _selectedParent.SetActive(selected);
            // Tweens under the selection object are reset and replayed only when the hex goes from
            // unselected to selected, not on every refresh.
            if (!_shownSelected && selected)
            {
                var tweeners = _selectedParent.GetComponentsInChildren<UITweener>();
                foreach (var tweener in tweeners)
                {
                    tweener.Reset();
                    tweener.Play(true);
                    tweener.enabled = true;
                }
                
            }
            _shownSelected = selected;

            _inspectionTarget.SetActive(underExploration);

            _exploredParent.SetActive(_hex.IsExplored);

            // The label is optional. Nebula items are left out of the count, and the label is
            // hidden when the count is zero.
            if (_itemsCountLabel != null)
            {
                var itemsCount = 0;
                foreach (var item in hex.Items)
                {
                    if (item is OortNebulaModel)
                        continue;
                    
                    ++itemsCount;
                }

                _itemsCountLabel.text = itemsCount.ToString();
                _itemsCountLabel.gameObject.SetActive(itemsCount > 0);
            }

            // Only asteroid items are read for relationship. The markers below are exclusive, with
            // priority enemy, then AI, then union ally, then other, so a hex holding both an enemy
            // and an ally base shows only the enemy marker.
            bool containsEnemy = false;
            bool containsAI = false;
            bool containsAlly = false;
            bool containsOther = false;
            foreach (var item in hex.Items)
            {
                var asteroid = item as OortAsteroidModel;
                if (asteroid == null)
                    continue;
                DiplomacyRelationship diplomacyRelationship = asteroid.BaseModel.relationship.relationship;
                switch (diplomacyRelationship)
                {
                    case DiplomacyRelationship.ENEMY:
                        containsEnemy = true;
                        break;
                    case DiplomacyRelationship.AI:
                        containsAI = true;
                        break;
                    case DiplomacyRelationship.UNION:
                        containsAlly = true;
                        break;
                    default:
                        containsOther = true;
                        break;
                }
                containsOther = true;
            }
            _containsEnemyParent.SetActive(containsEnemy);
            _containsAIParent.SetActive(containsAI && !containsEnemy);
            _containsAllyParent.SetActive(containsAlly && !containsEnemy && !containsAI);
            _containsOtherParent.SetActive(containsOther && !containsEnemy && !containsAI && !containsAlly);

            if (_control != null)
                _control.Name = hex.Index.ToString();
        }

        void Update()
        {
            // The comparison is strictly less-than against the server tick, so the swap happens on
            // the first frame after the end time has passed.
            if (_inspectionDelay && _hex.DelayedInspectionEndTime < AppGlobalVariables.ServerTick)
            {
                _inspectionDelay = false;
                _uninspectedParent.SetActive(false);
                _inspectedParent.SetActive(true);
                _shownInspected = true;
            }
        }

        public void OnClick()
        {
        
        }
    }
}
