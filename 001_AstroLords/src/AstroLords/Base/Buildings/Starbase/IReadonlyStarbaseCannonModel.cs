/*
 * Starbase equipment that also has a weapon type, a quantity and a sector.
 */
using AstroLords.Domain;

namespace AstroLords.Base.Buildings.Starbase
{
    public interface IReadonlyStarbaseCannonModel : IReadonlyStarbaseEquipmentModel
    {
        EntityType weaponType { get; }
        int quantity { get; }
        int sector { get; }
    }
}
