/*
 * Describes one product offered in trade lists: its type, display name, sprite and count.
 */
using AstroLords.Domain;
using AstroLords.Shop;

namespace AstroLords.UI.Oort {
    public sealed class TradeProductInfo {
        public readonly EntityType type;
        public readonly string name;
        public readonly string spriteName;
        public int EntityCount { get; private set; }
        public bool isSelected;
        /// <summary>
        /// Only Microchip answers true here.
        /// </summary>
        public bool SetSeparator { get { return type == EntityType.Microchip; } }

        public TradeProductInfo(EntityType type, string name, string spriteName, int count) {
            this.type = type;
            this.name = name;
            EntityCount = count;
            this.spriteName = spriteName;
        }

        /// <summary>
        /// Name and sprite are looked up from the type, while EntityCount stays 0 and isSelected
        /// stays false.
        /// </summary>
        public TradeProductInfo(EntityType type) {
            this.type = type;
            name = AstroLordsLocalization.getValue("weapons_" + Entity.EntityTypeToName(type) + "_TITLE");
            this.spriteName = AtlasManager.GetEntityPicName(type);
        }
    }
}
