/*
 * Card model for artifacts. It reports the Artifact entity type and builds its title key from the
 * card's name, and it always reports buffs and can be equipped. Storage and construction are left
 * to CardModel.
 */
using System;
using Astrolords.Datatypes;
using AstroLords.Static;

namespace AstroLords.Cards
{
    [Serializable]
    public sealed class ArtefactModel : CardModel
    {
        public ArtefactModel(CardModel enhancement)
            : base(enhancement)
        {
        }

        public ArtefactModel(int id, string name) : base(id, name) { }

        public ArtefactModel(CommandData data) : base(data) { }

        public override EntityType EnhancementCardType { get { return EntityType.Artifact; } }

        public override string title { get { return AstroLordsLocalization.getFormat("artifacts_{0}_title", name); } }

        public override CardModel Clone()
        {
            // The clone is rebuilt from id and name only, through the (int, string) constructor.
            return new ArtefactModel(id, name);
        }

        public override bool HasBuffs
        {
            get { return true; }
        }

        public override bool CanBeEquipped
        {
            get { return true; }
        }
    }
}
