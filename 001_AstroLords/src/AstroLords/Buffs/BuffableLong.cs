/*
 * Applies buffs to a single long. Each order's formula is evaluated in double and floored, and the
 * limits clamp against the unbuffed initial value. Constructors force the first RefreshValue.
 * After that, UpdateInitialValue skips unchanged values unless forced, and
 * UpdateInitialAndPredicates leaves the refresh to UpdatePredicateValues. Any difference from the
 * previous result notifies observers.
 */
using Assets.Scripts.Datatypes;
using System.Collections.Generic;
using UnityEngine;

namespace AstroLords.Buffs
{
    using AstroLords.Configs;
    public class BuffableLong : BuffableNumber
    {
        private long _prevModified;
        private long _initial;
        private long _modified;

        /// <summary>
        /// The true flag forces the first refresh, since _initial starts at 0 and an initial 0
        /// would otherwise return early with buffs such as +5 unapplied.
        /// </summary>
        public BuffableLong(long initial, string name, long playerId, PredicatesCollection predicatesValues)
            : base(predicatesValues, name, playerId)
        {
            UpdateInitialValue(initial, true);
        }

        /// <summary>
        /// Passes the force flag, so a clone always recalculates its value on creation.
        /// </summary>
        private BuffableLong(long initial, string name, long playerId, Dictionary<BuffConfig.MacrosPredicate, long> predicatesValues)
            : base(predicatesValues, name, playerId)
        {
            UpdateInitialValue(initial, true);
        }

        /// <summary>
        /// Keeps the last result for the change check, then restarts from the unbuffed value so
        /// buffs don't compound.
        /// </summary>
        protected override void CopyInitialToModified()
        {
            _prevModified = _modified;
            _modified = _initial;
        }

        /// <summary>
        /// The summed addition is truncated to long before use: +2.9 adds 2.
        /// </summary>
        protected override void ApplyBuffOrder(float addition, float multiplier)
        {
            _modified = ApplyBuffFormulaLong(_modified, (long)addition, multiplier);
        }

        protected override void ApplyBuffLimit(BuffConfig limitsConfig)
        {
            _modified = ApplyBuffLimitLong(_initial, _modified, limitsConfig);
        }

        /// <summary>
        /// With the default false flag, an unchanged value returns without work; true forces a
        /// recalculation.
        /// </summary>
        public void UpdateInitialValue(long initial, bool initialUpdate = false)
        {
            if (_initial == initial && !initialUpdate)
            {
                return;
            }
            _initial = initial;
            RefreshValue();
        }

        /// <summary>
        /// One recalculation, run by UpdatePredicateValues, covers both the new initial value and
        /// the predicates, even when neither changed.
        /// </summary>
        public void UpdateInitialAndPredicates(long initial, PredicatesCollection updatedPredicates)
        {
            _initial = initial;
            UpdatePredicateValues(updatedPredicates);
        }

        protected override void NotifyObserversIfModified()
        {
            if (_prevModified != _modified)
            {
                NotifyObservers();
            }
        }

        public long Value
        {
            get { return _modified; }
        }

        public long OriginalValue
        {
            get { return _initial; }
        }

        public BuffableLong Clone()
        {
            return new BuffableLong(_initial, _name, PlayerId, _predicatesValues);
        }

        public override string ToString()
        {
            return string.Format("Buffable val={0}, initial={1}, {2}", Value, _initial, base.ToString());
        }

        /// <summary>
        /// An existing instance is updated in place and returned; name and playerId are used only
        /// for a new one.
        /// </summary>
        public static BuffableLong CreateOrUpdate(BuffableLong existingBuffable, long initial, string name, long playerId, PredicatesCollection predicates)
        {
            if (existingBuffable == null)
            {
                return new BuffableLong(initial, name, playerId, predicates);
            }
            existingBuffable.UpdateInitialAndPredicates(initial, predicates);
            return existingBuffable;
        }

        /// <summary>
        /// A float holds integers exactly only up to 16777216, so larger values come back rounded:
        /// 16777217 reads as 16777216.
        /// </summary>
        public override float FloatValue
        {
            get { return _modified; }
        }

        public override float OriginalFloatValue
        {
            get { return _initial; }
        }

        public override long LongValue
        {
            get { return _modified; }
        }

        public override long OriginalLongValue
        {
            get { return _initial; }
        }
    }
}
