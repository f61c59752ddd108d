/*
 * Holds a value that buffs recalculate, identified by a trimmed name and a map of predicate
 * values. Construction looks up the owning player and registers this instance with it. UpdateData,
 * the observer callback, runs RefreshValue, as every setter here does. RefreshValue gathers the
 * applicable buffs and has the subclass reset its working value to the initial one. It then
 * applies orders First, Second and Third as a summed addition and multiplier, applies the Limit
 * clamps, and lets the subclass notify observers if the result changed. Subclasses supply storage
 * and rounding through the abstract hooks, and one static limits config is shared by all
 * instances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AstroLords.Configs;
using AstroLords.Domain;
using AstroLords.Domain.Events;
using AstroLords.InternalMail;
using AstroLords.Observers;
using AstroLords.Shop;
using Assets.Scripts.Clean.Configuration;
using Assets.Scripts.Common;
using Assets.Scripts.Configuration;
using Assets.Scripts.Datatypes;
using UnityEngine;

namespace AstroLords.Buffs
{

    public abstract class Buffable : Observable, IObserver
    {
        /// <summary>
        /// Random float assigned when a Buffable is created from a PredicatesCollection.
        /// </summary>
        public float rnd;

        /// <summary>
        /// Buffs attached to this instance alone. They are checked in both modes, after the owner's
        /// or the config buffs, and are never deduplicated.
        /// </summary>
        private List<Buff> _customBuffs = new List<Buff>();
        public readonly long PlayerId;
        /// <summary>
        /// Null when GetPlayer finds no player for PlayerId. Then no owner buffs apply, nothing is
        /// registered, and IsDestroyed stays false.
        /// </summary>
        private readonly Player.PlayerModel Owner;
        /// <summary>
        /// When true, CalcAppliedBuffs replaces the owner's buffs with the configured limit buffs;
        /// custom buffs still apply.
        /// </summary>
        private bool _useOnlyCustomBuffs = false;

        /// <summary>
        /// Static scratch config used by every instance's Limit pass. Each pass resets it, fills it
        /// from that refresh's Limit buffs and hands it straight to ApplyBuffLimit.
        /// </summary>
        private static BuffConfig _currLimits = new BuffConfig(string.Empty, -1f, -1f, -1f, -1f);

        #region Constructor, destructor, properties and misc

        /// <summary>
        /// Predicate values that buffs are matched against. The map is assigned only in
        /// constructors, though UpdatePredicateValues changes its entries.
        /// </summary>
        protected Dictionary<BuffConfig.MacrosPredicate, long> _predicatesValues { get; private set; }
        protected string _name { get; private set; }

        /// <summary>
        /// Takes the map through ToDictionary, which returns the collection's own dictionary on its
        /// first call and a copy after that. The first Buffable built from a collection therefore
        /// shares entries with it. Only this constructor sets rnd.
        /// </summary>
        public Buffable(PredicatesCollection predicatesCollection, string name, long playerId)
        {
            this.PlayerId = playerId;
            this.Owner = Player.PlayerModel.GetPlayer(this.PlayerId);
            _predicatesValues = predicatesCollection.ToDictionary();
            // Strips one leading and one trailing slash: "/ships/speed/" becomes "ships/speed" and
            // "//a" becomes "/a". The length checks let an empty name through unchanged.
            if (name.Length > 0 && name[0] == '/')
            {
                name = name.Remove(0, 1);
            }
            if (name.Length > 0 && name[name.Length - 1] == '/')
            {
                name = name.Remove(name.Length - 1);
            }
            _name = name;
            // Registration happens here, before the subclass constructor sets its initial value
            // and runs the first refresh.
            if (this.Owner != null)
            {
                this.Owner.AddBuffable(this);
            }
            rnd = UnityEngine.Random.value;
        }

        /// <summary>
        /// Used by the Clone methods. It copies the predicate map entry by entry, so the clone's
        /// later predicate updates don't reach the source. Unlike the public constructor, it keeps
        /// the name as given and leaves rnd at 0.
        /// </summary>
        protected Buffable(Dictionary<BuffConfig.MacrosPredicate, long> predicatesValues, string name, long playerId)
        {
            this.PlayerId = playerId;
            this.Owner = Player.PlayerModel.GetPlayer(this.PlayerId);
            _predicatesValues = new Dictionary<BuffConfig.MacrosPredicate, long>();
            foreach (var predicate in predicatesValues.Keys)
            {
                _predicatesValues.Add(predicate, predicatesValues[predicate]);
            }
            _name = name;
            if (this.Owner != null)
            {
                this.Owner.AddBuffable(this);
            }
        }

        public string LogBuffable()
        {
            string ss = "Logging buffable, name = " + _name + "\n";
            foreach (var predicate in _predicatesValues.Keys)
            {
                ss += predicate.ToString() + " : " + _predicatesValues[predicate].ToString() + "; ";
            }
            return ss;
        }

        public override string ToString()
        {
            string res = string.Format("name={0}, predicates=", _name);
            foreach (var predicate in _predicatesValues.Keys)
            {
                res += string.Format("{0}={1}; ", predicate.ToString(), _predicatesValues[predicate]);
            }
            res += ";";
            return res;
        }

        public string Name
        {
            get { return _name; }
        }

        /// <summary>
        /// Throws KeyNotFoundException when the predicate is absent; check GetPredicateValueExists
        /// first.
        /// </summary>
        public long GetPredicateValue(BuffConfig.MacrosPredicate predicate)
        {
            return _predicatesValues[predicate];
        }

        public bool GetPredicateValueExists(BuffConfig.MacrosPredicate predicate)
        {
            return _predicatesValues.ContainsKey(predicate);
        }

        public IEnumerable<BuffConfig.MacrosPredicate> GetPredicateMacroses()
        {
            return _predicatesValues.Keys;
        }

        #endregion

        /// <summary>
        /// The argument is ignored: every notification triggers a full recalculation.
        /// </summary>
        public void UpdateData(IObservable data)
        {
            RefreshValue();
        }

        /// <summary>
        /// Call this if you won't use this instance of buffable anymore. 
        /// </summary>
        public virtual void Destroy()
        {
            if (this.Owner != null)
            {
                this.Owner.RemoveBuffable(this);
            }
        }

        /// <summary>
        /// Read from the owner's buff observers rather than from a flag. It is true when
        /// Owner.Buffs no longer lists this instance; with no owner it is false.
        /// </summary>
        public bool IsDestroyed
        {
            get
            {
                if (this.Owner != null)
                {
                    return !this.Owner.Buffs.ContainsObserver(this);
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Collects buffs whose AppliesTo accepts this instance. Normally they come from the
        /// owner's buffs; in only-custom mode they come from the configured limit buffs instead.
        /// Custom buffs are checked in both modes. A buff present in two sources is added twice and
        /// counts twice in the sums.
        /// </summary>
        public List<Buff> CalcAppliedBuffs()
        {
            List<Buff> appliedBuffs = new List<Buff>();

            if (!_useOnlyCustomBuffs)
            {
                if (Owner != null)
                {
                    foreach (var buff in Owner.Buffs.GetBuffs())
                    {
                        if (buff.AppliesTo(this))
                        {
                            appliedBuffs.Add(buff);
                        }
                    }
                }
            }
            else
            {
                foreach (var buff in ConfigBuffsLimit.Instance.Limits)
                {
                    if (buff.AppliesTo(this))
                    {
                        appliedBuffs.Add(buff);
                    }
                }
            }

            foreach (var buff in _customBuffs)
            {
                if (buff.AppliesTo(this))
                {
                    appliedBuffs.Add(buff);
                }
            }
            return appliedBuffs;
        }

        protected void RefreshValue()
        {
            List<Buff> appliedBuffs = CalcAppliedBuffs();
            // Restarts from the initial value and keeps the previous result. Without this, buffs
            // would compound across refreshes and the change check would have nothing to compare
            // with.
            CopyInitialToModified();
            // Orders run in sequence, each on the previous order's output: 100 with First +10 and
            // Second multiplier 0.5 gives 110, then 165.
            ApplyBuffsByOrder(appliedBuffs, BuffApplyOrder.First);
            ApplyBuffsByOrder(appliedBuffs, BuffApplyOrder.Second);
            ApplyBuffsByOrder(appliedBuffs, BuffApplyOrder.Third);
            // Limits run last, so they clamp the fully buffed value.
            ApplyBuffsByOrder(appliedBuffs, BuffApplyOrder.Limit);

            NotifyObserversIfModified();
        }

        protected abstract void CopyInitialToModified();

        /// <summary>
        /// Within one order, additions and multipliers are summed and applied once, so multipliers
        /// in the same order add rather than compound. Base 100 with First buffs (+10, 0.2) and
        /// (+5, 0.1) gives 100 + 15 + 100 * 0.3 = 145. An order with no buffs passes 0 and 0, which
        /// leaves the value unchanged.
        /// </summary>
        private void ApplyBuffsByOrder(List<Buff> appliedBuffs, BuffApplyOrder order)
        {
            if (order != BuffApplyOrder.Limit)
            {
                float addition = 0.0f;
                float multiplier = 0.0f;
                foreach (var appliedBuff in appliedBuffs)
                {
                    if (appliedBuff.Config.Order != order)
                        continue;
                    addition += appliedBuff.Config.Addition;
                    multiplier += appliedBuff.Config.Multiplier;
                }
                ApplyBuffOrder(addition, multiplier);
            }                        
            else
            {
                // Reset first, because this config is shared with every other instance's Limit
                // pass.
                _currLimits.ResetLimits();
                foreach (var appliedBuff in appliedBuffs)
                {
                    if (appliedBuff.Config.Order != order)
                        continue;
                    _currLimits.EncapsulateLimits(appliedBuff.Config);
                }
                ApplyBuffLimit(_currLimits);
            }
        }

        protected abstract void ApplyBuffOrder(float addition, float multiplier);

        protected abstract void ApplyBuffLimit(BuffConfig limitsConfig);

        protected abstract void NotifyObserversIfModified();

        /// <summary>
        /// The multiplier scales the value the order started from, not value plus addition: 10 with
        /// +5 and 0.5 gives 10 + 5 + 5 = 20. The sum is computed in double and cast back to float.
        /// </summary>
        protected float ApplyBuffFormulaFloat(float buffedValue, float addition, float multiplier)
        {
            return (float)(buffedValue + addition + (double)buffedValue * multiplier);
        }

        /// <summary>
        /// Computed in float, then floored: 7 with +0 and 0.5 gives 10.5, then 10. Negative results
        /// round down, so -0.5 becomes -1.
        /// </summary>
        protected int ApplyBuffFormulaInt(int buffedValue, int addition, float multiplier)
        {
            return Mathf.FloorToInt(buffedValue + addition + buffedValue * multiplier);
        }

        /// <summary>
        /// Floors like the int version: 3 + 0 + 3 * 0.5 = 4.5 gives 4.
        /// </summary>
        protected long ApplyBuffFormulaLong(long buffedValue, long addition, float multiplier)
        {
            // Нужно явно вычислить это выражение в даблах, потому что иначе оно будет
            // вычисляться в лонгах, и вовникнет переполнение.
            return (long)Math.Floor(buffedValue + addition + (double)buffedValue * (double)multiplier);
        }

        /// <summary>
        /// Clamps in a fixed order: absolute maximum, absolute minimum, relative maximum, relative
        /// minimum, so a later check wins when bounds conflict. Relative bounds scale the unbuffed
        /// original: for original 100, RelativeMaximum 0.5 caps at 150 and RelativeMinimum 0.2
        /// floors at 80. This version is public and static, unlike the int and long versions.
        /// </summary>
        public static float ApplyBuffLimitFloat(float original, float buffed, BuffConfig limitsConfig)
        {
            if (limitsConfig.HasAbsoluteMaximum && buffed > limitsConfig.AbsoluteMaximum)
            {
                buffed = limitsConfig.AbsoluteMaximum;
            }
            if (limitsConfig.HasAbsoluteMinimum && buffed < limitsConfig.AbsoluteMinimum)
            {
                buffed = limitsConfig.AbsoluteMinimum;
            }

            if (limitsConfig.HasRelativeMaximum)
            {
                var relMaxVal = (1.0f + limitsConfig.RelativeMaximum) * original;
                if (buffed > relMaxVal)
                {
                    buffed = relMaxVal;
                }
            }
            if (limitsConfig.HasRelativeMinimum)
            {
                var relMinVal = (1.0f - limitsConfig.RelativeMinimum) * original;
                if (buffed < relMinVal)
                {
                    buffed = relMinVal;
                }
            }
            return buffed;
        }

        /// <summary>
        /// Same order as the float version, but relative bounds are computed in float and truncated
        /// toward zero: original 10 with RelativeMaximum 0.25 caps at 12, not 12.5.
        /// </summary>
        protected int ApplyBuffLimitInt(int original, int buffed, BuffConfig limitsConfig)
        {
            if (limitsConfig.HasAbsoluteMaximum && buffed > limitsConfig.AbsoluteMaximum)
            {
                buffed = (int)limitsConfig.AbsoluteMaximum;
            }
            if (limitsConfig.HasAbsoluteMinimum && buffed < limitsConfig.AbsoluteMinimum)
            {
                buffed = (int)limitsConfig.AbsoluteMinimum;
            }

            if (limitsConfig.HasRelativeMaximum)
            {
                var relMaxVal = (int)((1.0f + limitsConfig.RelativeMaximum) * original);
                if (buffed > relMaxVal)
                {
                    buffed = relMaxVal;
                }
            }
            if (limitsConfig.HasRelativeMinimum)
            {
                var relMinVal = (int)((1.0f - limitsConfig.RelativeMinimum) * original);
                if (buffed < relMinVal)
                {
                    buffed = relMinVal;
                }
            }
            return buffed;
        }

        /// <summary>
        /// Relative bounds are computed through float, so originals above 16777216 lose precision
        /// before truncation.
        /// </summary>
        protected long ApplyBuffLimitLong(long original, long buffed, BuffConfig limitsConfig)
        {
            if (limitsConfig.HasAbsoluteMaximum && buffed > limitsConfig.AbsoluteMaximum)
            {
                buffed = (long)limitsConfig.AbsoluteMaximum;
            }
            if (limitsConfig.HasAbsoluteMinimum && buffed < limitsConfig.AbsoluteMinimum)
            {
                buffed = (long)limitsConfig.AbsoluteMinimum;
            }

            if (limitsConfig.HasRelativeMaximum)
            {
                var relMaxVal = (long)((1.0f + limitsConfig.RelativeMaximum) * original);
                if (buffed > relMaxVal)
                {
                    buffed = relMaxVal;
                }
            }
            if (limitsConfig.HasRelativeMinimum)
            {
                var relMinVal = (long)((1.0f - limitsConfig.RelativeMinimum) * original);
                if (buffed < relMinVal)
                {
                    buffed = relMinVal;
                }
            }
            return buffed;
        }

        /// <summary>
        /// Each of these setters recalculates at once and notifies observers if the result changed.
        /// </summary>
        public void ClearCustomBuffs()
        {
            _customBuffs.Clear();
            RefreshValue();
        }

        /// <summary>
        /// Appends without checking for duplicates, so adding the same buff twice doubles its
        /// effect.
        /// </summary>
        public void AddCustomBuffs(List<Buff> customBuffs)
        {
            foreach (var buff in customBuffs)
            {
                _customBuffs.Add(buff);
            }
            RefreshValue();
        }

        /// <summary>
        /// Recalculates even when the flag is unchanged.
        /// </summary>
        public void SetUseOnlyCustomBuffs(bool useOnlyCustomBuffs)
        {
            _useOnlyCustomBuffs = useOnlyCustomBuffs;
            RefreshValue();
        }

        /// <summary>
        /// Merges the given values: keys in the update are overwritten or added, other keys keep
        /// their values, and nothing is removed. When this instance shares its dictionary with a
        /// PredicatesCollection, the writes show there too.
        /// </summary>
        public void UpdatePredicateValues(PredicatesCollection updatedPredicates)
        {
            var updatedPredicatesDict = updatedPredicates.ToDictionary();
            foreach (var k in updatedPredicatesDict.Keys)
            {
                _predicatesValues[k] = updatedPredicatesDict[k];
            }
            RefreshValue();
        }

        #region BuffableFactory related functions

        /// <summary>
        /// Compares by name and predicate map only; values, buffs and player are ignored. Equal
        /// counts, plus every key of this map found in the other with the same value, mean both
        /// maps hold exactly the same entries.
        /// </summary>
        public bool PredicateAndNameEquals(object obj)
        {
            var other = obj as Buffable;
            if (other == null)
            {
                return false;
            }
            if (other.Name != Name)
            {
                return false;
            }
            if (_predicatesValues.Count != other._predicatesValues.Count)
            {
                return false;
            }

            foreach (var k in _predicatesValues.Keys)
            {
                // Проверяем, что интересующий нас предикат существует в нашей коллекции
                if (!other._predicatesValues.ContainsKey(k))
                {
                    return false;
                }

                // Проверяем, что значения предикатов совпадают
                if (other._predicatesValues[k] != _predicatesValues[k])
                {
                    return false;
                }
            }

            return true;
        }

        #endregion
    }
}
