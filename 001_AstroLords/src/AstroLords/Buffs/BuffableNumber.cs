using System.Collections.Generic;
using AstroLords.Configs;

namespace AstroLords.Buffs
{
    /// <summary>
    /// Базовый класс для Buffable'ов, скалярные свойства которых могут быть представлены в формате long.
    /// BuffableInt, BuffableLong и BuffableFloat реализуют Buffable'ы именно такого типа.
    /// </summary>
    public abstract class BuffableNumber : Buffable
    {
        public BuffableNumber(PredicatesCollection predicatesCollection, string name, long playerId)
            : base(predicatesCollection, name, playerId)
        {
        }

        protected BuffableNumber(Dictionary<BuffConfig.MacrosPredicate, long> predicatesValues, string name, long playerId)
            : base(predicatesValues, name, playerId)
        {
        }

        public abstract long LongValue { get; }

        public abstract float FloatValue { get; }

        public abstract long OriginalLongValue { get; }

        public abstract float OriginalFloatValue { get; }
    }
}
