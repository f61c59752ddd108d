/*
 * Mutable buff list with indexed access, batch changes and bulk update from an untyped ArrayList.
 */
using System.Collections.Generic;

namespace AstroLords.Buffs
{
    public interface IBuffsModelControllable
    {
        void AddBuff(Buff buff);
        void RemoveBuff(Buff buf);
        void RemoveBuffAt(int ind);
        Buff GetBuffAt(int ind);

        int BuffCount { get; }
        void Clear();

        /// <summary>
        /// StartBatchChange and EndBatchChange form a pair around a group of buff changes.
        /// </summary>
        void StartBatchChange();
        void EndBatchChange();

        void Update(System.Collections.ArrayList buffsData);
        IEnumerable<Buff> GetBuffs();
    }
}
