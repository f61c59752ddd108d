/*
 * Card model for a boss slot, holding a level and a tritium amount that come from command data or
 * from constructor arguments. It reports the Boss entity type, a fixed localized title and the
 * "bossslot" icon, and it can never be equipped. Clone and Equals both work on id, level and
 * tritium.
 */
using Astrolords.Datatypes;
using AstroLords.Static;

namespace AstroLords.Cards
{
    public class BossCardModel : CardModel
    {
        public int level;
        public readonly int tritium;

        public BossCardModel(CommandData data)
            : base(data)
        {
            level = data.GetInt("level");
            tritium = data.GetInt("tritium");
        }

        /// <summary>
        /// Every boss card built this way gets the same base name, "BossCard".
        /// </summary>
        public BossCardModel(int id, int level, int tritium) : base(id, "BossCard")
        {
            this.level = level;
            this.tritium = tritium;
        }

        public override EntityType EnhancementCardType { get { return EntityType.Boss; } }
        public override CardModel Clone()
        {
            return new BossCardModel(id, level, tritium);
        }

        public override bool CanBeEquipped
        {
            get { return false; }
        }

        public override string title
        {
            get { return AstroLordsLocalization.getValue("weapons_BOSSS_BOSS_title"); }
        }
        public override string icon { get { return "bossslot"; } }

        public override bool Equals(object obj)
        {
            var card = obj as BossCardModel;
            // Name and other CardModel state are ignored: equal id, level and tritium are enough.
            return card != null && card.id == id && card.level == level && card.tritium == tritium;
        }
    }
}
