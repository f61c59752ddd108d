/*
 * Represents a shop pack as a card that cannot be equipped and whose title is one localized value
 * shared by all packs.
 */
using Assets.Scripts.AstroLords.Cards;
using Astrolords.Datatypes;

namespace AstroLords.Cards
{
    public class ShopPackModel : CardModel
    {
        public ShopPackModel(CommandData data) : base(data) { }
        /// <summary>
        /// Without data, the name is the pack type's name from Entity.EntityTypeToName.
        /// </summary>
        public ShopPackModel(int id) : base(id, Entity.EntityTypeToName(EntityType.Pack)) { } 

        public override EntityType EnhancementCardType
        {
            get { return EntityType.Pack; }
        }

        public override CardModel Clone()
        {
            // Clones through the id-only constructor, so the clone takes the pack type's name even
            // if the source was built from data with another name.
            return new ShopPackModel(id);
        }

        public override bool CanBeEquipped
        {
            get { return false; }
        }

        public override string title
        {
            get
            {
                return AstroLordsLocalization.getValue("cardType_PACK_title");
            }
        }
    }
}
