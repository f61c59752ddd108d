using System.Collections;
using AstroLords.Observers;
using System.Collections.Generic;
using Astrolords.Datatypes;
using UnityEngine;

namespace AstroLords.Buffs {
    /// <summary>
    /// Observable list of Buff objects. Anything that changes the list goes through the explicit
    /// IBuffsModelControllable interface, so callers need that interface to modify it, and each
    /// change notifies observers. The read accessors return the live list or its elements.
    /// </summary>
    public class BuffsModel : Observable, IBuffsModelControllable {
        private readonly List<Buff> _buffs;

        public BuffsModel() {
            _buffs = new List<Buff>();
        }

        /// <summary>
        /// Duplicates are allowed. Equal buffs are stored as separate entries.
        /// </summary>
        void IBuffsModelControllable.AddBuff(Buff buff) {
            _buffs.Add(buff);
            NotifyObservers();
        }

        /// <summary>
        /// Removes only the first entry equal to the given buff. When there is no match, observers
        /// are not notified.
        /// </summary>
        void IBuffsModelControllable.RemoveBuff(Buff buff) {
            Buff fittingBuff = null;
            for (int ind = 0; ind < _buffs.Count; ind++) {
                Buff curBuff = _buffs[ind];
                if (!curBuff.Equals(buff)) {
                    continue;
                }
                fittingBuff = curBuff;
                break;
            }
            if (fittingBuff == null) {
                return;
            }
            _buffs.Remove(fittingBuff);
            NotifyObservers();
        }

        /// <summary>
        /// The List indexer throws ArgumentOutOfRangeException for an index outside 0..Count-1.
        /// </summary>
        void IBuffsModelControllable.RemoveBuffAt(int ind) {
            Buff deletedBuff = _buffs[ind];
            _buffs.RemoveAt(ind);
            NotifyObservers();
        }
    
        void IBuffsModelControllable.Clear() {
            _buffs.Clear();
            NotifyObservers();
        }

        /// <summary>
        /// Replaces the whole list with one Buff per entry in buffsData. Every entry must be
        /// CommandData or the foreach cast throws. The clear and the adds are wrapped between
        /// StartBatchChange and EndBatchChange.
        /// </summary>
        void IBuffsModelControllable.Update(ArrayList buffsData) {
            StartBatchChange();
            IBuffsModelControllable model = this;
            model.Clear();
            foreach (CommandData curBuffData in buffsData) {
                var buffsContainer = new BuffsContainer(curBuffData, false);
                model.AddBuff(new Buff(curBuffData));
            }
            EndBatchChange();
        }

        public int BuffsCount { get {
            return _buffs.Count;
        }}

        public Buff GetBuff(int ind) {
            return _buffs[ind];
        }

        public IEnumerable<Buff> GetBuffs() {
            return _buffs;
        }

        public void LogAllBuffs() {
        }

        
        /// <summary>
        /// Sums Multiplier over every buff that the filter is a subset of. For example, matches of
        /// 0.1 and 0.25 give 0.35. An empty list gives 0.
        /// </summary>
        public float GetMultipliersSumm(Buff buffFilter) {
            float summ = 0;
            foreach (Buff curBuff in _buffs) {
                if (buffFilter.IsSubsetOf(curBuff)) {
                    summ += curBuff.Config.Multiplier;
                }
            }
            return summ;
        }
        
        public float GetAdditionsSumm(Buff buffFilter) {
            float summ = 0;
            foreach (Buff curBuff in _buffs) {
                if (buffFilter.IsSubsetOf(curBuff)) {
                    summ += curBuff.Config.Addition;
                }
            }
            return summ;
        }

        public Buff GetBuffAt(int ind) {
            return _buffs[ind];
        }

        public int BuffCount { get {
            return _buffs.Count;
        }}

        public override void ClearObservers() {
            base.ClearObservers();
        }
    }
}
