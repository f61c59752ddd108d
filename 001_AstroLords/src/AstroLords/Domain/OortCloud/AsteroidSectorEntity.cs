/*
 * Sector entity for an asteroid tied to a user name and a base record. Its name, title and icon
 * name all return the stored user name rather than a type-derived key.
 */
using AstroLords.Domain.Base;
using AstroLords.Domain.Diplomacy;
using Astrolords.Datatypes;
using AstroLords.Services;

namespace AstroLords.Domain.OortCloud
{
    public class AsteroidSectorEntity : SectorEntity
    {
        public string userName;
        public BaseInfo baseInfo;

        public AsteroidSectorEntity(string userName, BaseInfo baseInfo, OortEntityType type) : base(type)
        {
            this.userName = userName;
            this.baseInfo = baseInfo;
        }

        /// <summary>
        /// Only id and type come from the data, through the base constructor. userName and baseInfo
        /// stay null here, so name, title and iconName return null for entities built this way.
        /// </summary>
        public AsteroidSectorEntity(CommandData data) : base(data)
        {

        }

        public override string name
        {
            get
            {
                return userName;
            }
        }

        public override string title
        {
            get
            {
                return userName;
            }
        }

        public override string iconName
        {
            get { 
                return userName;
            }
        }

        public override string description
        {
            get
            {
                // Because name returns userName, the inner description key is built from the user
                // name.
                return AstroLordsLocalization.getFormat("OortObjects_{0}_DESCRIPTION", base.description);
            }
        }
        
        
    }
}
