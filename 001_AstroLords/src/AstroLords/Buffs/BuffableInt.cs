/*
 * Applies buffs to a single int, flooring after each order and clamping against the unbuffed
 * initial value. Constructors force the first RefreshValue. After that, UpdateInitialValue
 * recalculates only for a changed value unless its flag forces it, and UpdateInitialAndPredicates
 * relies on UpdatePredicateValues to refresh. Any difference from the previous result notifies
 * observers.
 */
using Assets.Scripts.Datatypes;
using System.Collections.Generic;
using UnityEngine;

namespace AstroLords.Buffs
{
    using AstroLords.Configs;

    public class BuffableInt : BuffableNumber
    {
        private int _initial;
        private int _modified;
        private int _prevModified;

        /// <summary>
        /// The true flag forces the first refresh, since _initial starts at 0 and an initial 0
        /// would otherwise return early with its buffs unapplied.
        /// </summary>
        public BuffableInt(int initial, string name, long playerId, PredicatesCollection predicatesValues)
            : base(predicatesValues, name, playerId)
        {
            UpdateInitialValue(initial, true);
        }

        private BuffableInt(int initial, string name, long playerId, Dictionary<BuffConfig.MacrosPredicate, long> predicatesValues)
            : base(predicatesValues, name, playerId)
        {
            UpdateInitialValue(initial, true);
        }

        public int Value
        {
            get
            {
                return this._modified;
            }
        }

        public int OriginalValue
        {
            get
            {
                return this._initial;
            }
        }


        #region Implementation Buffable Buffable Abstract

        /// <summary>
        /// Stores the last result for the change check, then restarts from the unbuffed value so
        /// buffs don't compound.
        /// </summary>
        protected override void CopyInitialToModified()
        {
            this._prevModified = this._modified;
            this._modified = this._initial;
        }

        protected override void NotifyObserversIfModified()
        {
            if (_prevModified != _modified)
            {
                NotifyObservers();
            }
        }

        /// <summary>
        /// The summed addition is truncated before use: 10 with +2.9 and 0.25 gives floor(10 + 2 +
        /// 2.5) = 14.
        /// </summary>
        protected override void ApplyBuffOrder(float addition, float multiplier)
        {
            this._modified = ApplyBuffFormulaInt(this._modified, (int)addition, multiplier);
        }

        protected override void ApplyBuffLimit(BuffConfig buffLimitsConfig)
        {
            this._modified = ApplyBuffLimitInt(this._initial, this._modified, buffLimitsConfig);
        }

        #endregion

        /// <summary>
        /// With the default false flag, an unchanged value returns without recalculating; true
        /// forces RefreshValue regardless.
        /// </summary>
        public void UpdateInitialValue(int initial, bool initialUpdate = false)
        {
            if (_initial == initial && !initialUpdate)
            {
                return;
            }
            _initial = initial;
            RefreshValue();
        }

        /// <summary>
        /// Leaves the refresh to UpdatePredicateValues, so one recalculation handles both changes.
        /// It runs even if neither changed.
        /// </summary>
        public void UpdateInitialAndPredicates(int initial, PredicatesCollection updatedPredicates)
        {
            _initial = initial;
            UpdatePredicateValues(updatedPredicates);
        }

        /// <summary>
        /// The clone gets a copied predicate map and computes its own value on creation.
        /// </summary>
        public BuffableInt Clone()
        {
            return new BuffableInt(_initial, _name, PlayerId, _predicatesValues);
        }

        public override string ToString()
        {
            return string.Format("Buffable val={0}, initial={1}, {2}", Value, _initial, base.ToString());
        }
        #region BuffableFactory related functions

        /// <summary>
        /// An existing instance is updated in place and returned; name and playerId are used only
        /// when creating one.
        /// </summary>
        public static BuffableInt CreateOrUpdate(BuffableInt existingBuffable, int initial, string name, long playerId, PredicatesCollection predicates)
        {
            if (existingBuffable == null)
            {
                return new BuffableInt(initial, name, playerId, predicates);
            }
            existingBuffable.UpdateInitialAndPredicates(initial, predicates);
            return existingBuffable;
        }



        #endregion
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
            get { return (long)_modified; }
        }

        public override long OriginalLongValue
        {
            get { return (long)_initial; }
        }
    }
}
