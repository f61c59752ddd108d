/*
 * Buff source descriptor for an asteroid base: it holds the base name and base type and shows them
 * as the name followed by the localized type title in parentheses.
 */
using System.Collections;
using Assets.Scripts.Clean.Configuration;
using static Assets.Scripts.Clean.Configuration.BasesConfig;

namespace AstroLords.Domain.Account
{
    public class AsteroidDescriptor : BuffableDescriptor
    {
        private readonly string _baseName;
        private readonly BaseType _baseType;

        public AsteroidDescriptor(ArrayList array)
            : base(array)
        {
            // Positional data: element 0 is the base name and element 1 the BaseType member name;
            // Enum.Parse throws if that name is not a BaseType member.
            _baseName = (string) array[0];
            var baseTypeString = (string) array[1];
            _baseType = (BaseType) System.Enum.Parse(typeof(BaseType), baseTypeString);
        }

        public AsteroidDescriptor(string name, BaseType baseType, EntityType descriptorType)
            : base(descriptorType)
        {
            _baseName = name;
            _baseType = baseType;
        }

        public override string localizedName
        {
            get { return string.Format("{0} ({1})", _baseName,
                AstroLordsLocalization.getFormat("Asteroids_{0}_title", _baseType)); }
        }
        
        

    }
}
