/*
 * Defines the durable improve card, which has buffs and builds its title key directly from the
 * name under an improves_ prefix instead of the per-type array name.
 */
using Astrolords.Datatypes;
using System;

namespace AstroLords.Cards
{
    [Serializable]
    public sealed class ImproveModel : DurableCardModel
    {
        public ImproveModel(int id, string name, long endTime, long duration, bool isInUse)
            : base(id, name, endTime, duration, isInUse)
        {
        }
        public ImproveModel(CommandData data, bool inUse) : base(data, inUse) { }
        public override EntityType EnhancementCardType { get { return EntityType.Improve; } }
        public override string title
        {
            get
            {
                return AstroLordsLocalization.getFormat("improves_{0}_title", this.name);
            }
        }
        public override bool HasBuffs { get { return true; } }
        public override CardModel Clone()
        {
            // Passes the current timing fields, so the clone keeps the same end time, duration and
            // in-use state.
            return new ImproveModel(id, name, _endTime, _duration, IsInUse);
        }
    }
}
