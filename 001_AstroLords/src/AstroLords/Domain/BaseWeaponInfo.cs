/*
 * Holds an immutable pair of a weapon entity type and a count, built from explicit values, from a
 * resource entry or from server data. The matching weapon configuration is looked up on demand.
 */
using AstroLords.Domain.OortCloud;
using AstroLords.Domain.Resource;
using Astrolords.Datatypes;

namespace AstroLords.Domain
{
    [System.Serializable]
    public class BaseWeaponInfo
    {
        public readonly EntityType type;
        public readonly int quantity;

        public BaseWeaponInfo(int quantity, EntityType type)
        {
            this.type = type;
            this.quantity = quantity;
        }

        public BaseWeaponInfo(ResourceInfo resource)
        {
            this.type = resource.type;
            this.quantity = resource.quantity;
        }

        public BaseWeaponInfo(CommandData data)
        {
            quantity = data.GetInt("quantity");
            type = (EntityType) data.GetInt("type");
        }

        /// <summary>
        /// Looks the config up in the WeaponConfig singleton on every access; nothing is cached, so
        /// repeated reads repeat the lookup.
        /// </summary>
        public WeaponConfigInfo config
        {
            get { return WeaponConfig.Instance.GetConfig(type); }
        }
    }
}
