/*
 * Four small buff source descriptors. Limits, sabotage and timed buffs each show one fixed
 * localized title, while a fraction source shows the fraction's localized name with its buff type
 * in parentheses. SabotageDescriptor and FractionDescriptor are the subclasses the
 * BuffableDescriptor factory selects for the Spy and Fraction entity types.
 */
using System.Collections;
using AstroLords.Fractions;

namespace AstroLords.Domain.Account
{
    public class LimitDescriptor : BuffableDescriptor
    {
        public LimitDescriptor()
            : base(EntityType.None)
        {
        }


        public override string localizedName => AstroLordsLocalization.getValue("LIMITS_DESCRIPTOR_TITLE");   
    }

    public class SabotageDescriptor : BuffableDescriptor
    {
        /// <summary>
        /// Array data is ignored; the factory sets the entity type after construction.
        /// </summary>
        public SabotageDescriptor(ArrayList array)
            : base(array)
        {
        }

        public SabotageDescriptor()
            : base(EntityType.Spy)
        {
        }

        public override string localizedName => AstroLordsLocalization.getValue("SABOTAGE_BUFF_TITLE");
    }

    public class TimedBuffsDescriptor : BuffableDescriptor
    {
        public TimedBuffsDescriptor(ArrayList array)
            : base(array)
        {
        }

        public TimedBuffsDescriptor()
            : base(EntityType.TimedBuffs)
        {
        }

        public override string localizedName => AstroLordsLocalization.getFormat("TIMED_BUFF_TITLE");
    }

    public class FractionDescriptor : BuffableDescriptor
    {
        private readonly string SourceFractionName;
        private readonly FractionsConfig.BuffType BuffType;

        public FractionDescriptor(ArrayList array)
            : base(array)
        {
            // Only the fraction name comes from the array, so descriptors built from server data
            // always carry BuffType.NONE.
            this.SourceFractionName = array[0] as string;
            this.BuffType = FractionsConfig.BuffType.NONE;
        }

        /// <summary>
        /// The second argument is the fraction buff type, not an entity type; this constructor
        /// always sets the entity type to None.
        /// </summary>
        public FractionDescriptor(string sourceFractionName, FractionsConfig.BuffType descriptorType)
            : base(EntityType.None)
        {
            this.SourceFractionName = sourceFractionName;
            this.BuffType = descriptorType;
        }

        public override string localizedName
        {
            get
            {
                return string.Format("{0} ({1})", FractionsConfig.Instance.Fractions[SourceFractionName].LocalizedName,
                    FractionsConfig.GetLocalizedBuffType(BuffType));
            }
        }
    }
}
