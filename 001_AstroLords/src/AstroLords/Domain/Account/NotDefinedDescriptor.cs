/*
 * Fallback buff source for entities outside any storage; it shows a fixed English title and
 * ignores array data.
 */
using System.Collections;

namespace AstroLords.Domain.Account
{
    public class NotDefinedDescriptor : BuffableDescriptor
    {
        public NotDefinedDescriptor(ArrayList array)
            : base(array)
        {
        }

        public override string localizedName => "Buff source not defined";
    }
}
