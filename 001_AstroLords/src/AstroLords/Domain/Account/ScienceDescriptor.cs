/*
 * Describes a science level as a buff source, titled as the localized SCIENCE label followed by
 * the science title with its level.
 */
using System.Collections;

namespace AstroLords.Domain.Account
{
    public class ScienceDescriptor : BuffableDescriptor
    {
        public readonly ScienceInfo Source;

        public ScienceDescriptor(ArrayList array)
            : base(array)
        {
            // Element 0 is not read; the name is element 1 and the level is element 2, parsed from
            // a string.
            var name = (string) array[1];
            var level = int.Parse((string) array[2]);
            this.Source = new ScienceInfo(name, level);
        }

        public ScienceDescriptor(EntityType descriptorType, ScienceInfo source)
            : base(descriptorType)
        {
            this.Source = source;
        }

        public override string localizedName
        {
            get
            {
                if (Source==null)
                {
                    return "Unknown science";
                }
                return AstroLordsLocalization.getValue("SCIENCE") + ": " + Source.GetLocalizedTitleWithLevel();
            }
        }
    }
}
