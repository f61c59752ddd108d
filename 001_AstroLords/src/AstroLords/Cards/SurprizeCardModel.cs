/*
 * Represents a placeholder card with id -1 and a fixed name and title, neither of which is
 * localized.
 */
using Assets.Scripts.AstroLords.Cards;

namespace AstroLords.Cards
{
    public class SurprizeCardModel : CardModel
    {
        public SurprizeCardModel() : base(-1, "SURPRIZE") { }

        public override EntityType EnhancementCardType
        {
            // CreateCard has no Surprise case, so that factory returns null for this type.
            get { return EntityType.Surprise; }
        }

        public override CardModel Clone()
        {
            return new SurprizeCardModel();
        }

        public override bool CanBeEquipped
        {
            get { return false; }
        }

        public override string title
        {
            get
            {
                return "SURPRIZE";
            }
        }
    }
}
