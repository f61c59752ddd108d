/*
 * Represents a quest card that cannot be equipped; every quest card shows the same localized title
 * regardless of its name.
 */
using Assets.Scripts.AstroLords.Cards;
using Astrolords.Datatypes;

namespace AstroLords.Cards
{
    public class QuestCardModel : CardModel
    {
        public QuestCardModel(CommandData data) : base(data) { }
        public QuestCardModel(int id, string name) : base(id, name) { }

        public override EntityType EnhancementCardType
        {
            // CreateCard builds this class for both QuestCard and Quest, and both report QuestCard
            // here.
            get { return EntityType.QuestCard; }
        }

        public override CardModel Clone()
        {
            // Only id and name are kept.
            return new QuestCardModel(id, name);
        }

        public override bool CanBeEquipped
        {
            get { return false; }
        }

        public override string title
        {
            get
            {
                return AstroLordsLocalization.getValue("cardType_QUEST_title");
            }
        }
    }
}
