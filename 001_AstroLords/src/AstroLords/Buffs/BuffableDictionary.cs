/*
 * Applies buffs to a whole map of entity counts at once, giving every entry the same summed
 * addition and multiplier per order. Construction hands the predicates to Buffable, then sets the
 * initial map, which triggers the first RefreshValue. Each refresh captures the previous result
 * for every initial key before rebuilding the map from the initial one. Observers hear of it only
 * when some entry changed.
 */
using System;
using System.Collections.Generic;
using AstroLords.Configs;
using AstroLords.Domain;
using Assets.Scripts.Datatypes;
using UnityEngine;

namespace AstroLords.Buffs
{
    public class BuffableDictionary : Buffable
    {
        /// <summary>
        /// The modified map replaced by the last refresh, kept only while _prevModified is built
        /// from it.
        /// </summary>
        private Dictionary<EntityType, int> _oldValues;
        private Dictionary<EntityType, int> _initial = new Dictionary<EntityType, int>();
        private Dictionary<EntityType, int> _modified = new Dictionary<EntityType, int>();
        private Dictionary<EntityType, int> _prevModified = new Dictionary<EntityType, int>();

        public BuffableDictionary(Dictionary<EntityType, int> initial, string name, long playerId, PredicatesCollection predicatesValues)
            : base(predicatesValues, name, playerId)
        {
            UpdateInitialValue(initial, true);
        }

        private BuffableDictionary(Dictionary<EntityType, int> initial, string name, long playerId, Dictionary<BuffConfig.MacrosPredicate, long> predicatesValues)
            : base(predicatesValues, name, playerId)
        {
            UpdateInitialValue(initial, false);
        }      

        /// <summary>
        /// Missing keys read as 0 here, while GetOriginalValue throws for them.
        /// </summary>
        public int GetValue(EntityType type)
        {
            if (_modified.ContainsKey(type))
            {
                return _modified[type];
            }

            return 0;
        }

        public int GetOriginalValue(EntityType type)
        {
            return _initial[type];
        }

        public bool ContainsKey(EntityType type)
        {
            return _initial.ContainsKey(type);
        }

        public IEnumerable<EntityType> Keys
        {
            get { return _initial.Keys; }
        }

        public EntityContainer Value
        {
            get { return new EntityContainer(_modified).Clone(); }
        }

        public EntityContainer OriginalValue
        {
            get { return new EntityContainer(_initial).Clone(); }
        }

        /// <summary>
        /// Swaps in a fresh map rather than clearing, so _oldValues still holds the last results
        /// while _prevModified is built. _prevModified gets one entry per current initial key, 0
        /// for a new key. Keys dropped from the initial map are therefore no longer compared.
        /// </summary>
        protected override void CopyInitialToModified()
        {
            _oldValues = _modified;
            _modified = new Dictionary<EntityType, int>();
            _prevModified.Clear();
            foreach (var initialKeyV in _initial)
            {
                if (_oldValues.ContainsKey(initialKeyV.Key))
                {
                    _prevModified.Add(initialKeyV.Key, _oldValues[initialKeyV.Key]);
                }
                else
                {
                    _prevModified.Add(initialKeyV.Key, 0);
                }
            }
            foreach (var initialKeyV in _initial)
            {
                _modified.Add(initialKeyV.Key, initialKeyV.Value);
            }
        }

        /// <summary>
        /// Every entry gets the same change, with the addition truncated to int: {A:10, B:3} with
        /// +2 and 0.5 becomes {A:17, B:6}.
        /// </summary>
        protected override void ApplyBuffOrder(float addition, float multiplier)
        {
            foreach (var initialKeyV in _initial)
            {
                _modified[initialKeyV.Key] = ApplyBuffFormulaInt(_modified[initialKeyV.Key], (int)addition, multiplier);
            }
        }

        protected override void ApplyBuffLimit(BuffConfig limitsConfig)
        {

        }

        /// <summary>
        /// Keeps the caller's dictionary itself, not a copy, and recalculates every time. Clone
        /// passes this same dictionary, so a clone shares its initial map with the source.
        /// </summary>
        public void UpdateInitialValue(Dictionary<EntityType, int> initial, bool firstUpdate = false)
        {
            _initial = initial;
            RefreshValue();
        }

        /// <summary>
        /// Notifies when the entry counts differ or any entry differs from its previous value. A
        /// key new to the initial map counts as changed unless its result is 0.
        /// </summary>
        protected override void NotifyObserversIfModified()
        {
            if (_prevModified.Count == _modified.Count)
            {
                bool different = false;
                foreach (var modKeyV in _modified)
                {
                    if (modKeyV.Value != _prevModified[modKeyV.Key])
                    {
                        different = true;
                        break;
                    }
                }
                if (!different)
                {
                    return;
                }
            }
            NotifyObservers();
        }

        public BuffableDictionary Clone()
        {
            return new BuffableDictionary(_initial, _name, PlayerId, _predicatesValues);
        }
    }
}
