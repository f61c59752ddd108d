/*
 * Describes a premium service as a buff source, titled from the service's config, which is looked
 * up by id through BaseModel.PremiumServices at read time.
 */
using System.Collections;
using Assets.Scripts.Base.Logic;

namespace AstroLords.Domain.Account
{
    public class PremiumServiceDescriptor : BuffableDescriptor
    {
        public readonly int PremiumServiceId;
        public readonly string PremiumServiceName;

        public PremiumServiceDescriptor(ArrayList array)
            : base(array)
        {
            // Only the id is in the array; PremiumServiceName stays null for descriptors built
            // from server data.
            PremiumServiceId = int.Parse((string) array[0]);
        }

        public PremiumServiceDescriptor(EntityType descriptorType, int id, string name)
            : base(descriptorType)
        {
            this.PremiumServiceId = id;
            this.PremiumServiceName = name;
        }

        public override string localizedName
        {
            get
            {
                // A missing services collection or an unknown id yields a fixed English
                // placeholder instead of an exception.
                if (BaseModel.PremiumServices==null)
                {
                    return "Cant show descriptor, service==null";
                }
                var premService = BaseModel.PremiumServices.GetService(PremiumServiceId);
                if (premService==null)
                {
                    return "Unknown premium service";
                }

                return premService.Config.GetLocalizedTitle();
            }
        }
    }
}
