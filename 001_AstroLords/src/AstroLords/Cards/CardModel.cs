/*
 * Defines the shared model for a game card: an id and a name, with every display key, icon, cover
 * and buff list derived from the name through AppFacade.ConfigController and
 * AstroLordsLocalization. Two static CreateCard factories pick the concrete subclass from an
 * EntityType. One builds from server CommandData, and the other builds offline from a name only.
 * Subclasses supply the card type, cloning and whether the card can be equipped. The type feeds
 * into the localization keys, so it must be valid before any key property is read.
 */
using AstroLords.Buffs;
using AstroLords.Domain;
using Astrolords.Datatypes;
using System;
using System.Collections.Generic;

namespace AstroLords.Cards
{
    [Serializable]
    public abstract class CardModel : IBuffContainer
    {
        public readonly int id;
        public readonly string name;
        /// <summary>
        /// Starts as the empty list from the private constructor and is replaced by the config's
        /// list only when a config entry exists for the name, so cards without a config get an
        /// empty list rather than null.
        /// </summary>
        [Obsolete] public readonly List<BuffInfo> buffs;
        public List<BuffInfo> ShownBuffs {
            get {
                // Builds a new filtered list on each read and drops buffs that localization marks
                // hidden; changes to the result do not affect buffs.
                List<BuffInfo> result = new List<BuffInfo>();
                foreach (BuffInfo buff in this.buffs)
                {
                    if (!AstroLordsLocalization.BuffIsVisible(buff.name)) continue;
                    result.Add(buff);
                }
                return result;
            }
        }
        public EnhancementConfigInfo config
        {
            get
            {
                // Looked up on every read; returns null when the config has no entry for the name,
                // which cardCoverType and HasBuffsOfType check for.
                if (AppFacade.ConfigController.enhancementConfigByKeyExists(this.name))
                    return AppFacade.ConfigController.enhancementConfigByKey(this.name);
                return null;
            }
        }

        public List<BuffInfo> getBuffs
        {
            get
            {
                return this.buffs;
            }
        }
        #region IBuffContainer implementation
        public string getName
        {
            get
            {
                return name;
            }
        }
        #endregion
        public CardCoverType cardCoverType 
        { get
            {
                // Falls back to EMPTY when the name has no config entry; config is looked up again
                // on each read.
                if (config == null)
                    return CardCoverType.EMPTY;
                return config.cardCoverType; 
            }
        }
        public abstract EntityType EnhancementCardType
        {
            get;
        }

        public virtual string icon
        {
            get
            {
                // Nests two lookups: the inner key turns the type's name into a per-type array
                // name, and the outer one joins that with the card name, so array name X and card
                // name Y give the image for "X_Y_picture".
                return AstroLordsLocalization.getImageFormat("{0}_{1}_picture",
                AstroLordsLocalization.getFormat("cardType_{0}_arrayName", Entity.EntityTypeToName(this.EnhancementCardType)),
                this.name);
            }
        }
        public string nameKey
        {
            get
            {
                // Unlike icon and title, the outer format is plain string.Format, so this returns
                // a localization key rather than localized text.
                return string.Format("{0}_{1}_description", AstroLordsLocalization.getFormat("cardType_{0}_arrayName", Entity.EntityTypeToName(this.EnhancementCardType)),
                this.name);
            }
        }
        public virtual string title
        {
            get
            {
                return AstroLordsLocalization.getFormat("{0}_{1}_title", AstroLordsLocalization.getFormat("cardType_{0}_arrayName", Entity.EntityTypeToName(this.EnhancementCardType)),
                    this.name);
            }
        }
        private CardModel()
        {
            // Every public constructor except the copy constructor chains here, so buffs starts as
            // an empty list rather than null.
            this.buffs = new List<BuffInfo>();
        }

        /// <summary>
        /// Returns null for any type without a case; callers that add the result to a holder
        /// skip it. QuestCard and Quest both map to QuestCardModel.
        /// </summary>
        public static CardModel CreateCard(EntityType type, CommandData identifiableData, bool inUse)
        {
            switch (type)
            {
                case EntityType.Artifact: return new ArtefactModel(identifiableData);
                case EntityType.Improve: return new ImproveModel(identifiableData, inUse);
                case EntityType.Officer: return new OfficerModel(identifiableData, inUse);
                case EntityType.Contract: return new ContractModel(identifiableData);
                case EntityType.Boss: return new BossCardModel(identifiableData);
                case EntityType.QuestCard:
                case EntityType.Quest:
                    return new QuestCardModel(identifiableData);
                case EntityType.Pack: return new ShopPackModel(identifiableData);
                default: return null;
            }
        }

        /// <summary>
        /// Создает карточки без связи с сервером.
        /// Передавать командную дату не нужно - доступ к общему хранилищу 
        /// описаний карточек полчуается через AppFacade.ConfigController
        /// </summary>
        public static CardModel CreateCard(EntityType type, string name)
        {
            switch (type)
            {
                // Offline cards get id -1; durable ones also get -1 for end time and duration and
                // start not in use.
                case EntityType.Artifact: return new ArtefactModel(-1, name);
                case EntityType.Improve: return new ImproveModel(-1, name, -1, -1, false);
                case EntityType.Officer: return new OfficerModel(-1, name, -1, -1, false);
                default: return null;
            }
        }

        public CardModel(int id, string name) : this()
        {
            this.id = id;
            this.name = name;                        
            // Checks existence first because config returns null for unknown names, and reading
            // buffs through a null config would throw.
            if (AppFacade.ConfigController.enhancementConfigByKeyExists(name))
            {
                buffs = config.buffs;
            }
        }

        /// <summary>
        /// A missing "id" key yields -1, the same id offline cards use.
        /// </summary>
        public CardModel(CommandData data) : this(data.ContainsKey("id")?data.GetInt("id"):-1, data.GetString("name")) { }

        public CardModel(CardModel enhancement)
        {
            // The new card shares the source's buffs list instead of getting its own, so edits to
            // that list show in both cards.
            this.id = enhancement.id;
            this.name = enhancement.name;
            this.buffs = enhancement.buffs;
        }

        /// <summary>
        /// False by default; improve and officer cards override it to true.
        /// </summary>
        public virtual bool HasBuffs
        {
            get { return false; }
        }
        /// <summary>
        /// Uses cardCoverType, so a missing config entry falls back to the empty cover.
        /// </summary>
        public string CardCoverSprite
        {
            get { return AstroLordsLocalization.getFormat("cardCoverType_{0}_picture", 
                                                     cardCoverType); }
        }
        public string SpriteName
        {
            get { return AtlasManager.GetIdentifyableEntityPicName(EnhancementCardType, name); }
        }
        public override string ToString()
        {
            return string.Format("[Card: EnhancementCardType={0}, id={1}, name={2}]", EnhancementCardType, id, name);
        }
        /// <summary>
        /// Возвращается длительность действия этой карточки. -1 если карточка не имеет дли-сти (не имеет временных ограничений).
        /// </summary>
        public virtual long Duration { get { return -1; } }

        public abstract CardModel Clone();

        public override bool Equals(object obj)
        {
            var card = obj as ArtefactModel;
            if (card == null) return false;
            return card.id == id && name == card.name;
        }

        /// <summary>
        /// Returns true when any buff config's statistics category key equals the filter key. With
        /// no config or no buff configs, only a filter named "OTHER" matches, so cards without buff
        /// data are grouped under that filter.
        /// </summary>
        public bool HasBuffsOfType(StatisticsConfigInfo _buffTypeFilter)
        {
            IEnumerable<BuffConfig> buffConfigs = null;
            if (config != null)
                buffConfigs = config.BuffsConfig;
            if (buffConfigs == null) {
                if (_buffTypeFilter.name == "OTHER") {
                    return true;
                }
                return false;
            }
            foreach (var cardBuffConfig in buffConfigs) {
                if (cardBuffConfig.statisticsCategory.key == _buffTypeFilter.key)
                    return true;
            }
            return false;
        }
        public abstract bool CanBeEquipped { get; }
    }
}
