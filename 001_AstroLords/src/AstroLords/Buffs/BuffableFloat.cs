/*
 * Applies buffs to a single float, with limits measured against the unbuffed initial value. Every
 * public path ends in RefreshValue: constructors force a first calculation, and UpdateInitialValue
 * recalculates only on a real change. UpdateInitialAndPredicates leaves the refresh to
 * UpdatePredicateValues. Observers are told of a change only above a small tolerance, and the
 * number accessors expose the value as a float or a truncated long.
 */
using System.Collections.Generic;
using AstroLords.Configs;
using AstroLords.Domain;
using Assets.Scripts.Datatypes;
using UnityEngine;

namespace AstroLords.Buffs
{
    public class BuffableFloat : BuffableNumber
    {
        private float _modified;
        private float _prevModified;
        private float _initial;

        /// <summary>
        /// The true flag forces the first refresh. Otherwise an initial 0 would hit the early
        /// return, leaving a +5 buff unapplied and Value at 0 instead of 5.
        /// </summary>
        public BuffableFloat(float initial, string name, long playerId, PredicatesCollection predicatesValues)
            : base(predicatesValues, name, playerId)
        {
            UpdateInitialValue(initial, true);
        }

        private BuffableFloat(float initial, string name, long playerId, Dictionary<BuffConfig.MacrosPredicate, long> predicatesValues)
            : base(predicatesValues, name, playerId)
        {
            UpdateInitialValue(initial, true);
        }

        public float Value
        {
            get { return _modified; }
        }

        /// <summary>
        /// Saves the last result for NotifyObserversIfModified before restarting from the unbuffed
        /// value.
        /// </summary>
        protected override void CopyInitialToModified()
        {
            _prevModified = _modified;
            _modified = _initial;
        }

        protected override void ApplyBuffOrder(float addition, float multiplier)
        {
            _modified = ApplyBuffFormulaFloat(_modified, addition, multiplier);
        }

        protected override void ApplyBuffLimit(BuffConfig limitsConfig)
        {
            _modified = ApplyBuffLimitFloat(_initial, _modified, limitsConfig);
        }

        public void UpdateInitialValue(float initial)
        {
            UpdateInitialValue(initial, false);
        }

        private void UpdateInitialValue(float initial, bool firstUpdate)
        {
            if (_initial == initial && !firstUpdate)
            {
                return;
            }
            _initial = initial;
            RefreshValue();
        }

        /// <summary>
        /// Sets the initial value without refreshing, so the single RefreshValue inside
        /// UpdatePredicateValues covers both changes. That refresh runs even if neither changed.
        /// </summary>
        public void UpdateInitialAndPredicates(float initial, PredicatesCollection updatedPredicates)
        {
            _initial = initial;
            UpdatePredicateValues(updatedPredicates);
        }

        /// <summary>
        /// Changes of 0.0001 or less go unreported: a move from 1.0 to 1.00005 notifies no one,
        /// though Value already shows the new number.
        /// </summary>
        protected override void NotifyObserversIfModified()
        {
            if (Mathf.Abs(_modified - _prevModified) > 0.0001f)
            {
                NotifyObservers();
            }
        }

        public BuffableFloat Clone()
        {
            return new BuffableFloat(_initial, _name, PlayerId, _predicatesValues);
        }

        public override string ToString()
        {
            return string.Format("Buffable val={0}, initial={1}, {2}", Value, _initial, base.ToString());
        }

        /// <summary>
        /// An existing instance is updated in place and returned; name and playerId matter only
        /// when a new one is created.
        /// </summary>
        public static BuffableFloat CreateOrUpdate(BuffableFloat existingBuffable, float initial, string name, long playerId, PredicatesCollection predicates)
        {
            if (existingBuffable == null)
            {
                return new BuffableFloat(initial, name, playerId, predicates);
            }
            existingBuffable.UpdateInitialAndPredicates(initial, predicates);
            return existingBuffable;
        }

        public override float FloatValue
        {
            get { return _modified; }
        }

        public override float OriginalFloatValue
        {
            get { return _initial; }
        }

        /// <summary>
        /// The cast truncates toward zero: 2.9 gives 2 and -2.9 gives -2.
        /// </summary>
        public override long LongValue
        {
            get { return (long)_modified; }
        }

        public override long OriginalLongValue
        {
            get { return (long)_initial; }
        }
    }
}
