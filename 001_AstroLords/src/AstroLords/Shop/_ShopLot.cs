/*
 * Models a tradeable shop item and its prices. ShopLot holds a buy price and a sell price, each a
 * BuffableDictionary seeded from ShopPricesConfig and tied to the current player and to predicates
 * for the lot's category, type and shop operation. Value gives the buffed price and OriginalValue
 * the config price. ShopCountableLot prices a stack by its count and ShopCardLot prices one card
 * by its name; Create picks between them by whether the data has a quantity. Lots built with
 * isInShop false skip pricing, so their price getters must not be called, and Destroy releases
 * whichever dictionaries were made.
 */
using AstroLords.Buffs;
using AstroLords.Cards;
using AstroLords.Configs;
using AstroLords.Domain;
using AstroLords.Player;
using Astrolords.Datatypes;
using System.Collections.Generic;
using UnityEngine;
using ShopOperation = AstroLords.Shop.ShopController2.ShopOperation;

namespace AstroLords.Shop
{
    public abstract class ShopLot
    {
        /// <summary>
        /// Buffable name shared by every buy and sell price dictionary created here.
        /// </summary>
        public const string PriceBuffableName = "SHOP_PRICE";

        protected BuffableDictionary _buyPrice;
        protected BuffableDictionary _sellPrice;

        public virtual long Id { get; private set; }
        public virtual EntityType Type { get; private set; }
        /// <summary>
        /// When false, the subclasses' InitBuffable leaves both price dictionaries null.
        /// </summary>
        protected bool ShownInShop { get; private set; }

        /// <summary>
        /// In this server-data constructor the lot always counts as shown in the shop, and Id stays
        /// 0 when the data has no id key.
        /// </summary>
        public ShopLot(CommandData data)
        {
            ShownInShop = true;
            if (data.ContainsKey("id"))
            {
                Id = data.GetLong("id");
            }
            Type = ParseType(data);
        }

        public ShopLot(long id, EntityType type, bool isInShop)
        {
            Id = id;
            Type = type;
            ShownInShop = isInShop;
        }

        /// <summary>
        /// A quantity key makes a stack; anything else becomes a card built from the same data.
        /// inShop reaches only the card branch, so countable lots from data are always priced, and
        /// inUse reaches only CardModel.CreateCard.
        /// </summary>
        public static ShopLot Create(CommandData data, bool inUse, bool inShop)
        {
            if (data.ContainsKey("quantity"))
            {
                return new ShopCountableLot(data);
            }
            else
            {
                return new ShopCardLot(CardModel.CreateCard(ParseType(data), data, inUse), inShop);
            }
        }

        public static EntityType ParseType(CommandData data)
        {
            EntityType type;
            object rawValue = data.GetRawValue("type");
            // The type may arrive as an enum number or as an entity name; any other boxed type
            // fails the string cast with InvalidCastException.
            if (rawValue is int)
            {
                type = (EntityType)((int)rawValue);
            }
            else
            {
                type = Entity.NameToEntityType((string)rawValue);
            }
            return type;
        }

        /// <summary>
        /// Either dictionary is null for lots not shown in the shop, hence the checks.
        /// </summary>
        public virtual void Destroy()
        {
            if (_buyPrice != null)
            {
                _buyPrice.Destroy();
            }
            if (_sellPrice != null)
            {
                _sellPrice.Destroy();
            }
        }

        /// <summary>
        /// Buffed buy price; throws NullReferenceException when the lot was built with isInShop
        /// false.
        /// </summary>
        public EntityContainer GetBuyFromShopPrice()
        {
            return _buyPrice.Value;
        }

        /// <summary>
        /// Buffed price the shop pays when the player sells this lot.
        /// </summary>
        public EntityContainer GetSellToShopPrice()
        {
            return _sellPrice.Value;
        }

        /// <summary>
        /// The NoBuffs getters read OriginalValue, the config price before buffs.
        /// </summary>
        public EntityContainer GetBuyFromShopPriceNoBuffs()
        {
            return _buyPrice.OriginalValue;
        }

        public EntityContainer GetSellToShopPriceNoBuffs()
        {
            return _sellPrice.OriginalValue;
        }

        public void GetBuyPriceAndDiscountWithCurrency(CurrencyType currency, out int discount, out int priceWithDiscount)
        {
            int nominalPrice = GetBuyFromShopPrice().GetPriceInCurrency(currency);
            GetBuyPriceAndDiscountWithCurrency(currency, nominalPrice, out discount, out priceWithDiscount);
        }

        /// <summary>
        /// The discount is capped at half the nominal price, rounded down, and at the player's
        /// amount of the discount entity paired with the currency. Price 75 with 20 held gives a
        /// discount of 20 and 55 to pay; with 100 held, the cap floor(37.5) = 37 applies and 38 is
        /// paid.
        /// </summary>
        public static void GetBuyPriceAndDiscountWithCurrency(CurrencyType currency, int nominalPrice, out int discount, out int priceWithDiscount)
        {
            int playerCurrencyAmount = PlayerModel.CurrPlayer.EntitiesCount(ShopView2.GetDiscountTypeByCurrency(currency));
            discount = Mathf.Min(Mathf.FloorToInt(nominalPrice * 0.5f), playerCurrencyAmount);
            priceWithDiscount = nominalPrice - discount;
        }

        /// <summary>
        /// Lists currencies whose buffed buy price is positive, in the order credits, deuterium,
        /// tritium; the list is empty when none is positive.
        /// </summary>
        public List<CurrencyType> GetBuyFromShopAvailableCurrencies()
        {
            List<CurrencyType> result = new List<CurrencyType>();
            EntityContainer buyPrice = GetBuyFromShopPrice();
            if (buyPrice.Credits > 0) result.Add(CurrencyType.CREDITS);
            if (buyPrice.Deuterium > 0) result.Add(CurrencyType.DEUTERIUM);
            if (buyPrice.Tritium > 0) result.Add(CurrencyType.TRITIUM);
            return result;
        }

        /// <summary>
        /// Default for subclasses without their own text: logs an error and returns an empty
        /// string.
        /// </summary>
        public virtual string GetLocalizedName()
        {
            Debug.LogError("GetLocalizedName not implemented");
            return string.Empty;
        }

        public virtual string GetLocalizedDescription()
        {
            Debug.LogError("GetLocalizedDescription not implemented");
            return string.Empty;
        }
    }

    /// <summary>
    /// A stack of a countable entity whose prices depend on Count; lots built without server data
    /// get id -1.
    /// </summary>
    public class ShopCountableLot : ShopLot
    {
        public int Count { get; private set; }
        /// <summary>
        /// Only the four-argument constructor sets this; otherwise it is 0.
        /// </summary>
        public int AdditionalCount { get; private set; }

        public ShopCountableLot(CommandData data) : base(data)
        {
            Count = data.GetInt("quantity");
            InitBuffable();
        }

        public ShopCountableLot(EntityType type, int count, bool isInShop) : base(-1, type, isInShop)
        {
            Count = count;
            InitBuffable();
        }

        /// <summary>
        /// A lot not shown in the shop, so it carries no prices.
        /// </summary>
        public ShopCountableLot(EntityType type, int count) : this(type, count, false)
        {
        }

        public ShopCountableLot(EntityType type, int count, int additionalCount, bool isInShop) : base(-1, type, isInShop)
        {
            Count = count;
            AdditionalCount = additionalCount;
            InitBuffable();
        }

        /// <summary>
        /// Called last in every constructor because pricing reads Count, which must already be set.
        /// </summary>
        private void InitBuffable()
        {
            if (!ShownInShop)
            {
                return;
            }
            // Buy and sell use the same config lookup, differing only in the fourth argument. The
            // buy dictionary gets BUY_FROM_SHOP predicates and the sell one SALE_TO_SHOP.
            EntityContainer originalPrice = ShopPricesConfig.GetPrice(Type, Count, null, true, true);
            EntityContainer sellPrice = ShopPricesConfig.GetPrice(Type, Count, null, false, true);
            _buyPrice = new BuffableDictionary(originalPrice.Quantities, PriceBuffableName, PlayerModel.CurrPlayer.Id, new PredicatesCollection().AddLotCategory(Entity.EntityTypeToCategory(Type)).AddLotType(Type).AddShopOperation(ShopOperation.BUY_FROM_SHOP));
            _sellPrice = new BuffableDictionary(sellPrice.Quantities, PriceBuffableName, PlayerModel.CurrPlayer.Id, new PredicatesCollection().AddLotCategory(Entity.EntityTypeToCategory(Type)).AddLotType(Type).AddShopOperation(ShopOperation.SALE_TO_SHOP));
        }

        /// <summary>
        /// Prices the sale of any count, not just Count, through a throwaway buffable dictionary
        /// with sale predicates, reading the buffed Value before destroying it. Unlike
        /// InitBuffable, it works whatever ShownInShop is and passes false as the last config
        /// argument.
        /// </summary>
        public EntityContainer GetSellToShopShopPrice(int count)
        {
            BuffableDictionary buffableDict = new BuffableDictionary(ShopPricesConfig.GetPrice(Type, count, null, false, false).Quantities, PriceBuffableName, PlayerModel.CurrPlayer.Id, new PredicatesCollection().AddLotCategory(Entity.EntityTypeToCategory(Type)).AddLotType(Type).AddShopOperation(ShopOperation.SALE_TO_SHOP));
            EntityContainer result = buffableDict.Value;
            buffableDict.Destroy();
            return result;
        }

        public override string GetLocalizedName()
        {
            return AstroLordsLocalization.GetCountableTitle(Type);
        }

        public override string GetLocalizedDescription()
        {
            // Shells take their text from the weapon visualization config; every other countable
            // type uses a WEAPONS_..._DESCRIPTION key built from the entity name.
            if (Entity.EntityTypeToCategory(Type) == EntityCategory.Shell)
            {
                return WeaponVisualizationConfig.GetWeaponDescription(Type, -1, -1, false, PlayerModel.CurrPlayer.Id, null);
            }
            return AstroLordsLocalization.getFormat("WEAPONS_{0}_DESCRIPTION", Entity.EntityTypeToName(Type));
        }
    }

    /// <summary>
    /// A single card lot: Id and Type come from the wrapped card, and prices are looked up for a
    /// count of 1 under the card's name.
    /// </summary>
    public class ShopCardLot : ShopLot
    {
        private CardModel _card;

        public virtual string Name
        {
            // Empty when there is no card, so pricing and localization then use an empty name.
            get { return _card != null ? _card.name : string.Empty; }
        }

        public CardModel Card { get { return _card; } }

        /// <summary>
        /// _card is assigned before InitBuffable because pricing reads Type and Name, which both
        /// come from the card.
        /// </summary>
        public ShopCardLot(CardModel card, bool isInShop) : base(card.id, card.EnhancementCardType, isInShop)
        {
            _card = card;
            InitBuffable();
        }

        /// <summary>
        /// Contracts report their own Duration, other durable cards report theirs, and anything
        /// else, including a null card, reports -1.
        /// </summary>
        public virtual long RemainingDuration
        {
            get 
            {
                if (_card is ContractModel)
                {
                    return (_card as ContractModel).Duration;
                }
                if (DurableCard == null)
                {
                    return -1;
                }
                return DurableCard.Duration;
            }
        }

        private DurableCardModel DurableCard { get { return _card as DurableCardModel; } }

        /// <summary>
        /// False for cards that are not durable.
        /// </summary>
        public virtual bool InUse { 
            get 
            {
                if (DurableCard == null)
                {
                    return false;
                }
                return DurableCard.IsInUse;
            }
        }

        /// <summary>
        /// Overrides the value the base constructor stored, giving -1 and EntityType.None when
        /// there is no card.
        /// </summary>
        public override long Id
        {
            get { return _card != null ? _card.id : -1; }
        }

        public override EntityType Type
        {
            get { return _card != null ? _card.EnhancementCardType : EntityType.None; }
        }

        protected virtual void InitBuffable()
        {
            if (!ShownInShop)
            {
                return;
            }
            EntityContainer originalPrice = ShopPricesConfig.GetPrice(Type, 1, Name, true, true);
            EntityContainer sellPrice = ShopPricesConfig.GetPrice(Type, 1, Name, false, true);

            _buyPrice = new BuffableDictionary(originalPrice.Quantities, PriceBuffableName, PlayerModel.CurrPlayer.Id, new PredicatesCollection().AddLotCategory(Entity.EntityTypeToCategory(Type)).AddLotType(Type).AddShopOperation(ShopOperation.BUY_FROM_SHOP));
            _sellPrice = new BuffableDictionary(sellPrice.Quantities, PriceBuffableName, PlayerModel.CurrPlayer.Id, new PredicatesCollection().AddLotCategory(Entity.EntityTypeToCategory(Type)).AddLotType(Type).AddShopOperation(ShopOperation.SALE_TO_SHOP));
        }

        /// <summary>
        /// Only artifacts, improves and officers list buffs; other types give an empty string. Each
        /// visible buff adds its localized description, two spaces, its value in white NGUI colour
        /// markup and, when present, its limits, ending with a newline.
        /// </summary>
        public string GetLocalizedBuffs()
        {
            string info = string.Empty;
            if (Type == EntityType.Artifact || Type == EntityType.Improve || Type == EntityType.Officer)
            {
                List<BuffInfo> bufs = AppFacade.ConfigController.enhancementConfigByKey(Name).buffs;
                foreach (BuffInfo buff in bufs)
                {
                    if (!AstroLordsLocalization.BuffIsVisible(buff.name))
                    {
                        continue;
                    }
                    // A non-empty limits text is pushed onto its own line.
                    string limitsView = buff.LocalizedBuffLimitsView;
                    if (!string.IsNullOrEmpty(limitsView))
                    {
                        limitsView = "\n" + limitsView;
                    }
                    string bufDescription = AstroLordsLocalization.getFormat("predicate_{0}_description", buff.name) + "  [FFFFFF]" + buff.getBuffValue + "[-] " + limitsView + "\n";
                    info += bufDescription;
                }
            }
            return info;
        }

        /// <summary>
        /// Takes the duration from config by type: the time config for officers and improves, 0 for
        /// artifacts and packs, the contract config for contracts, and -1 for surprises, bosses and
        /// quest cards. Unlisted types log an error and return 0, the same value as artifacts.
        /// </summary>
        public static long GetNominalDuration(EntityType type, string name)
        {
            long duration = 0;
            if (type == EntityType.Officer || type == EntityType.Improve)
            {
                duration = ConfigController.Instance.timeEnhancementConfigByKey(name).time;
            }
            else if (type == EntityType.Artifact || type == EntityType.Pack)
            {
                duration = 0;
            }
            else if (type == EntityType.Contract)
            {
                duration = ConfigContracts.GetContractDurationByName(name);
            }
            else if (type == EntityType.Surprise || type == EntityType.Boss || type == EntityType.QuestCard)
            {
                duration = -1;
            }
            else
            {
                Debug.LogError("reading duration from configs for " + type + " not implemented");
            }
            return duration;
        }

        public override string GetLocalizedName()
        {
            return GetLocalizedName(Type, Name);
        }

        /// <summary>
        /// Starts from the raw entity type name, so unlisted types log an error yet still return
        /// readable text. Contract, Boss and Surprise use fixed keys and ignore name.
        /// </summary>
        public static string GetLocalizedName(EntityType type, string name)
        {
            string result = Entity.EntityTypeToName(type);
            switch (type)
            {
                case EntityType.Officer:
                    result = AstroLordsLocalization.getFormat("officers_{0}_title", name);
                    break;
                case EntityType.Artifact:
                    result = AstroLordsLocalization.getFormat("artifacts_{0}_title", name);
                    break;
                case EntityType.Improve:
                    result = AstroLordsLocalization.getFormat("improves_{0}_title", name);
                    break;
                case EntityType.Contract:
                    result = AstroLordsLocalization.getValue("SHOP_CONTRACT");
                    break;
                case EntityType.Pack:
                    result = AstroLordsLocalization.getFormat("WEAPONS_{0}_TITLE", name);
                    break;
                case EntityType.Boss:
                    result = AstroLordsLocalization.getValue("weapons_BOSSS_BOSS_TITLE");
                    break;
                case EntityType.Surprise:
                    result = AstroLordsLocalization.getValue("weapons_SURPRISE_TITLE");
                    break;
                case EntityType.QuestCard:
                    result = AstroLordsLocalization.getFormat("CARD_QUESTS_{0}_TITLE", name);
                    break;
                default:
                    Debug.LogError("Localization not found for entitytype = " + type);
                    break;
            }
            return result;
        }

        /// <summary>
        /// Mirrors GetLocalizedName with description keys, using this card's Type and Name.
        /// </summary>
        public override string GetLocalizedDescription()
        {
            string result = Entity.EntityTypeToName(Type);
            switch (Type)
            {
                case EntityType.Officer:
                    result = AstroLordsLocalization.getFormat("officers_{0}_description", Name);
                    break;
                case EntityType.Artifact:
                    result = AstroLordsLocalization.getFormat("artifacts_{0}_description", Name);
                    break;
                case EntityType.Improve:
                    result = AstroLordsLocalization.getFormat("improves_{0}_description", Name);
                    break;
                case EntityType.Contract:
                    result = AstroLordsLocalization.getValue("WEAPONS_CONTRACT_description");
                    break;
                case EntityType.Pack:
                    result = AstroLordsLocalization.getFormat("WEAPONS_{0}_description", Name);
                    break;
                case EntityType.Boss:
                    result = AstroLordsLocalization.getValue("weapons_BOSSS_BOSS_DESCRIPTION");
                    break;
                case EntityType.Surprise:
                    result = AstroLordsLocalization.getValue("weapons_SURPRISE_DESCRIPTION");
                    break;
                case EntityType.QuestCard:
                    result = AstroLordsLocalization.getFormat("CARD_QUESTS_{0}_DESCRIPTION", Name);
                    break;
                default:
                    Debug.LogError("Localization not found for entitytype = " + Type);
                    break;
            }
            return result;
        }
    }
}
