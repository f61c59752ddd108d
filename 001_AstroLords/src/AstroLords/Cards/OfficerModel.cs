/*
 * Defines the durable officer card: it has buffs, reports itself as an officer and can be extended
 * by applying a contract.
 */
using System;
using Astrolords.Datatypes;

namespace AstroLords.Cards
{
    [Serializable]
    public sealed class OfficerModel : DurableCardModel
    {
        public OfficerModel(int id, string name, long endTime, long duration, bool isInUse)
            : base(id, name, endTime, duration, isInUse)
        {
        }

        public OfficerModel(CommandData data, bool inUse) : base(data, inUse) { }

        public override EntityType EnhancementCardType { get { return EntityType.Officer; } }

        public override string title
        {
            get
            {
                return AstroLordsLocalization.getFormat("officers_{0}_title", this.name);
            }
        }

        public override CardModel Clone()
        {
            return new OfficerModel(id, name, _endTime, _duration, IsInUse);
        }

        public override bool HasBuffs
        {
            get
            {
                return true;
            }
        }

        public void ApplyContract(ContractModel contract)
        {
            // Adds the contract's configured duration to both end time and stored duration, so the
            // extension holds whether the officer is in use or not; the contract itself is left
            // unchanged.
            long durationToAdd = contract.delay;
            Prolong(durationToAdd);
        }

        public override bool IsOfficer
        {
            get
            {
                return true;
            }
        }

        
    }
}
