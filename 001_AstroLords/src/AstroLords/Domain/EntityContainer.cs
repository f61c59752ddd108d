/*
 * Holds entity quantities keyed by EntityType (currencies, discounts and other countables) and,
 * optionally, a CardsHolder of identifiable cards. It is built from server data, from a plain
 * dictionary or empty, and then serves as a price or reward. Helpers check it against a player's
 * holdings, subtract it, add it, or overwrite the player's holdings with it, and they also scale,
 * merge and compare containers. A missing key reads as 0 through GetQuantityInEntityType, but
 * whether a key is present still matters to ContainsEntityType, the one-key helpers and Equals.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using AstroLords.Cards;
using AstroLords.Player;
using AstroLords.Services;
using Astrolords.Datatypes;
using AstroLords.Base;
using System.Linq;

namespace AstroLords.Domain
{
    public class EntityContainer
    {
        public CardsHolder Identifiables;
        /// <summary>
        /// Absent and zero are different here: a key stored with 0 still counts as present.
        /// </summary>
        Dictionary<EntityType, int> _quantities = new Dictionary<EntityType, int>();
        bool _canContainIdentifyables = false;
        /// <summary>
        /// Passed on to card creation and to the cards adapter when identifiables are parsed.
        /// </summary>
        bool _inUse = false;

        /// <summary>
        /// Identifiables is created only when cards are allowed. Methods that add cards need it to
        /// be non-null.
        /// </summary>
        public EntityContainer(bool canContainIdentifyables)
        {
            _canContainIdentifyables = canContainIdentifyables;
            if(_canContainIdentifyables)
            {
                Identifiables = new CardsHolder();
            }
        }

        /// <summary>
        /// Parses countables only: both flags are false, so Identifiables stays null.
        /// </summary>
        public EntityContainer(CommandData data) : this(data, false, false) 
        {        
        }

        public EntityContainer(CommandData data, bool canContainIdentifyables, bool inUse = false)
        {
            _quantities = new Dictionary<EntityType, int>();
            _canContainIdentifyables = canContainIdentifyables;
            _inUse = inUse;

            if (_canContainIdentifyables)
            {
                Identifiables = new CardsHolder();
            }

            // Null data gives an empty container with the flags already set.
            if (data == null)
                return;

            // Accepts both shapes, data wrapped under "resources" and data given directly, by
            // descending into the wrapper first.
            if (data.ContainsKey("resources"))
            {
                data = data.GetCommandData("resources");
            }
            if (data.ContainsKey("countables"))
            {
                CommandData countables = data.GetCommandData("countables");
                var keysData = countables.GetCopyOfDictonary();
                foreach (var key in keysData.Keys)
				{
					// Each countable key is a type name converted to EntityType, and its long
					// value is narrowed to int by a plain cast. A repeated type overwrites the
					// earlier one.
					var entity = Entity.NameToEntityType(key);
					_quantities[entity] = (int)countables.GetLong(key);
				}
            }
            if (!data.ContainsKey("identifiables")) return;

            // The identifiables entry can arrive as a CommandData object, which goes to
            // CardsHolderCommandAdapter, or as a list, which goes to ReadIdentifiables.
            var identifiablesData = data.GetRawValue("identifiables", null);
            if(identifiablesData is CommandData) {
                CardsHolderCommandAdapter.ApplyCommandData(Identifiables, data, inUse);
            } else {
                ReadIdentifiables(identifiablesData as ArrayList);
            }
        }

        /// <summary>
        /// The dictionary is stored by reference, not copied, so later changes through either
        /// holder are shared. Identifiables stays null.
        /// </summary>
        public EntityContainer(Dictionary<EntityType, int> entities)
        {
            _quantities = entities ;
            _canContainIdentifyables = false;
        }

        public int Deuterium
        {
            get
            {
                // The three currency getters return 0 when the key is absent.
                return _quantities.ContainsKey(EntityType.Deuterium) ? _quantities[EntityType.Deuterium] : 0;
            }
            private set
            {
                _quantities[EntityType.Deuterium] = value;
            }
        }

        public int Tritium
        {
            get
            {
                return _quantities.ContainsKey(EntityType.Tritium) ? _quantities[EntityType.Tritium] : 0;
            }
            private set
            {
                _quantities[EntityType.Tritium] = value;
            }
        }

        public int Credits
        {
            get
            {
                return _quantities.ContainsKey(EntityType.Credits) ? _quantities[EntityType.Credits] : 0;
            }
            private set
            {
                _quantities[EntityType.Credits] = value;
            }
        }

        public int DeuteriumDiscount
        {
            get
            {
                // Unlike the currency getters, the discount getters index the dictionary directly
                // and throw KeyNotFoundException when their key is absent.
                return _quantities[EntityType.DeuteriumDiscount];
            }
            private set
            {
                _quantities[EntityType.DeuteriumDiscount] = value;
            }
        }

        public int TritiumDiscount
        {
            get
            {
                return _quantities[EntityType.TritiumDiscount];
            }
            private set
            {
                _quantities[EntityType.TritiumDiscount] = value;
            }
        }

        public int CreditsDiscount
        {
            get
            {
                return _quantities[EntityType.CreditsDiscount];
            }
            private set
            {
                _quantities[EntityType.CreditsDiscount] = value;
            }
        }

        public Dictionary<EntityType, int> Quantities
        {
            get
            {
                return _quantities;
            }
        }

        /// <summary>
        /// Any currency not listed, including NONE, falls into the default branch and maps to
        /// Credits.
        /// </summary>
        public static EntityType CurrencyTypeToEntityType(CurrencyType currency)
        {
            switch(currency)
            {
                default:
                case CurrencyType.CREDITS:    return EntityType.Credits;
                case CurrencyType.DEUTERIUM:  return EntityType.Deuterium;
                case CurrencyType.TRITIUM:    return EntityType.Tritium;
            }
        }

        /// <summary>
        /// The reverse mapping is strict: any type other than the three currencies gives NONE.
        /// </summary>
        public static CurrencyType EntityTypeToCurrencyType(EntityType entity)
        {
            switch (entity)
            {
                default:
                    return CurrencyType.NONE;
                case EntityType.Credits:
                    return CurrencyType.CREDITS;
                case EntityType.Deuterium:
                    return CurrencyType.DEUTERIUM;
                case EntityType.Tritium:
                    return CurrencyType.TRITIUM;
            }
        }

        /// <summary>
        /// Like CurrencyTypeToEntityType, unlisted currencies map to the credits discount.
        /// </summary>
        public static EntityType CurrencyTypeToDiscountEntityType(CurrencyType currency)
        {
            switch(currency)
            {
                default:
                case CurrencyType.CREDITS:    return EntityType.CreditsDiscount;
                case CurrencyType.DEUTERIUM:  return EntityType.DeuteriumDiscount;
                case CurrencyType.TRITIUM:    return EntityType.TritiumDiscount;
            }
        }

        /// <summary>
        /// True when the type is a key, even one with a quantity of 0, or when any card's
        /// EnhancementCardType matches it.
        /// </summary>
        public bool ContainsEntityType(EntityType type)
        {
            if (_quantities.ContainsKey(type)) return true;
            if (Identifiables != null)
            {
                foreach (CardModel card in Identifiables)
                {
                    if (card.EnhancementCardType == type) return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the quantity if this container has just one key.
        /// </summary>
        /// <returns>The quantity if one key otherwise -2.</returns>
        public int ReturnQuantityIfOneKey()
        {
            // The loop only reads the single entry, because a Dictionary has no positional
            // indexer. An empty container or one with several keys gives -2.
            if (_quantities.Count == 1)
            {
                foreach (KeyValuePair<EntityType, int> kvp in _quantities)
                {
                    return kvp.Value;
                }
            }
            return -2;
        }

        /// <summary>
        /// Returns the quantity type if the container has one key.
        /// </summary>
        /// <returns>The quantity type if one key otherwise Unknown.</returns>
        public EntityType ReturnQuantityTypeIfOneKey()
        {
            if (_quantities.Count == 1)
            {
                foreach (KeyValuePair<EntityType, int> kvp in _quantities)
                {
                    return kvp.Key;
                }
            }
            return EntityType.Unknown;
        }

        /// <summary>
        /// Empty means no cards and no positive quantity. For example, {Credits: 0, Tritium: -5}
        /// with no cards counts as empty.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                if ((Identifiables != null) && Identifiables.Count > 0)
                    return false;
                foreach (int q in _quantities.Values)
                {
                    if (q > 0) return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Each element must be a CommandData. The loop casts it and throws on anything else.
        /// </summary>
        void ReadIdentifiables(ArrayList data)
        {
            foreach (CommandData idata in data)
            {
                EntityType type;
                object nameObject = idata.GetRawValue("type", null);
                // The card type may come as a numeric code or as a type name string.
                if(nameObject is int)
                {
                    type = (EntityType)(int)nameObject;
                }
                else
                {
                    type = Entity.NameToEntityType(nameObject as string);
                }
                AppUtils.Assert(Identifiables != null, "Cant add card where cards cant be hold");
                CardModel card = CardModel.CreateCard(type, idata, _inUse);
                // CreateCard can return null, and such entries are skipped.
                if (card != null) Identifiables.Add(card);
            }
        }

        /// <summary>
        /// Collects children stored under the keys "0", "1" and so on, stopping at the first gap.
        /// For example, keys 0, 1 and 3 yield only 0 and 1.
        /// </summary>
        void ReadIdentifiables(CommandData data)
        {
            int idx = 0;
            ArrayList items = new ArrayList();
            while (data.ContainsKey(idx.ToString()))
            {
                items.Add(data.GetCommandData(idx.ToString()));
                idx++;
            }

            ReadIdentifiables(items);
        }

        /// <summary>
        /// Checks against the base currently shown and the current player.
        /// </summary>
        public bool PlayerHasEnough()
        {
            return PlayerHasEnough(BaseView2.ShownBase.Id, PlayerModel.CurrPlayer.Id);
        }

        public bool PlayerHasEnough(long baseId, long playerId, bool useDiscounts = false)
        {
            // A true useDiscounts only logs an error, and the check then runs without discounts.
            if (useDiscounts)
            {
                UnityEngine.Debug.LogError("PriceInfo.SubtractFromPlayer.useDiscounts == true is not implemented");
            }

            // Every key must be covered, so an empty container always gives true. For example,
            // {Credits: 100} against a player holding 80 credits gives false.
            foreach (EntityType t in _quantities.Keys)
            {
                if (PlayerModel.GetPlayer(playerId).EntitiesCount(t, baseId) < GetQuantityInEntityType(t))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Subtracts each quantity without checking the balance first. PlayerHasEnough is the
        /// separate check. useDiscounts is handled as in PlayerHasEnough.
        /// </summary>
        public void SubtractFromPlayer(long baseId, long playerId, bool useDiscounts = false)
        {
            if (useDiscounts)
            {
                UnityEngine.Debug.LogError("PriceInfo.SubtractFromPlayer.useDiscounts == true is not implemented");
            }
            foreach (EntityType t in _quantities.Keys)
            {
                PlayerModel.GetPlayer(playerId).SubtractFromEntitiesCount(t, GetQuantityInEntityType(t), baseId);
            }
        }

        /// <summary>
        /// Counts are added first, then every card is given to the player.
        /// </summary>
        public void AddToPlayer(long baseId, long playerId)
        {
            foreach (EntityType t in _quantities.Keys)
            {
                PlayerModel.GetPlayer(playerId).AddToEntitiesCount(t, GetQuantityInEntityType(t), baseId);
            }
            if (Identifiables != null)
            {
                foreach (CardModel identifiable in Identifiables)
				{
					PlayerModel.GetPlayer(playerId).AddCard(identifiable);
				}
            }
        }

        /// <summary>
        /// Replaces the player's holdings with this container's instead of adding to them. It
        /// returns early only when the base is not a BaseModel2 and no player-storable resources
        /// are involved. Each Start…BatchChange here is paired with the matching End call, so the
        /// changes are grouped.
        /// </summary>
        public void SetToPlayer(long baseId, long playerId, bool playerStorableResources)
        {
            PlayerModel player = PlayerModel.GetPlayer(playerId);
            BaseModel2 baseModel = player.GetBaseModel(baseId) as BaseModel2;
            if (baseModel == null && !playerStorableResources)
                return;
            // The base's countables are reset before the new counts are written, so types missing
            // from this container end up cleared rather than kept.
            if (baseModel != null)
            {
                baseModel.StartResourcesBatchChange();
                baseModel.ResetCountables();
            }
            if (playerStorableResources)
            {
                player.StartIdentifiablesBatchChange();
                player.ClearPlayerStorableCountables();
            }
            player.StartResourceBatchChange();
            foreach (EntityType t in _quantities.Keys)
            {
                player.ChangeEntitiesCount(t, GetQuantityInEntityType(t), baseId);
            }
            player.EndResourceBatchChange();

            // This branch iterates Identifiables, so the container must hold cards whenever
            // playerStorableResources is true.
            if (playerStorableResources)
            {
                player.ResetIdentifyables();
                foreach (CardModel identifiable in Identifiables)
                {
                    player.AddCard(identifiable);
                }
            }
            
                if (baseModel != null)
                {
                    baseModel.EndResourcesBatchChange();
                }

                if (playerStorableResources)
                {
                    player.EndIdentifiablesBatchChange();
                }
        }

        public void Multiply(float coef, bool roundUp)
        {
            // The keys are copied to an array first so the dictionary is not changed while its key
            // collection is being enumerated.
            EntityType[] keys = new EntityType[this._quantities.Keys.Count];
            _quantities.Keys.CopyTo(keys, 0);
            foreach (EntityType k in keys)
            {
                this.SetQuantityInEntityType(k, Multiply(this.GetQuantityInEntityType(k), coef, roundUp));
            }
        }

        /// <summary>
        /// The product is computed as a float. For example, 7 × 1.5 = 10.5 gives 11 when rounding
        /// up and 10 otherwise.
        /// </summary>
        private int Multiply(int val, float coef, bool roundUp)
        {
            if (roundUp)
            {
                return UnityEngine.Mathf.CeilToInt(val * coef);
            }
            else
            {
                return UnityEngine.Mathf.FloorToInt(val * coef);
            }
        }

        /// <summary>
        /// The copy is created with the same card flag, so its Identifiables already exists when
        /// UpdateFrom copies the cards into it.
        /// </summary>
        public EntityContainer Clone()
        {
            EntityContainer price = new EntityContainer(_canContainIdentifyables);
            price.UpdateFrom(this);
            return price;
        }

        /// <summary>
        /// Replaces this container's contents with the source's. Quantities are copied entry by
        /// entry into this container's own dictionary.
        /// </summary>
        public void UpdateFrom(EntityContainer resources)
        {
            _quantities.Clear();

            foreach (EntityType k in resources._quantities.Keys)
            {
                SetQuantityInEntityType(k, resources.GetQuantityInEntityType(k));
            }

            _canContainIdentifyables = resources._canContainIdentifyables;
            _inUse = resources._inUse;

            // When the source allows cards, this container's Identifiables must already exist.
            // Otherwise the cards are dropped by setting Identifiables to null.
            if (resources._canContainIdentifyables)
            {
                Identifiables.UpdateFrom(resources.Identifiables);
            }
            else
            {
                Identifiables = null;
            }
        }

        /// <summary>
        /// The text looks like "price: (name:qty) " with one pair for each key, in dictionary
        /// order.
        /// </summary>
        public override string ToString()
        {
            string s = "price: ";
            foreach (EntityType k in _quantities.Keys)
            {
                s += "(" + Entity.EntityTypeToName(k) + ":" + _quantities[k] + ") ";
            }
            return s;
        }

        /// <summary>
        /// An absent currency reads as 0. NONE is looked up as credits.
        /// </summary>
        public int GetPriceInCurrency(CurrencyType currency)
        {
            return GetQuantityInEntityType(CurrencyTypeToEntityType(currency));
        }

        public bool PriceInCurrencyExists(CurrencyType currency)
        {
            // Only a positive amount counts, so 0 and negative amounts report false.
            return GetPriceInCurrency(currency) > 0;
        }

        public void SetPriceInCurrency(CurrencyType currency, int val)
        {
            SetQuantityInEntityType(CurrencyTypeToEntityType(currency), val);
        }

        public int GetQuantityInEntityType(EntityType type)
        {
            if (_quantities.ContainsKey(type))
            {
                return _quantities[type];
            }
            return 0;
        }

        /// <summary>
        /// Sums the quantities whose type belongs to the category. The result is 0 when none does.
        /// </summary>
        public int GetQuantityByCategory(EntityCategory category)
        {
            int sum = 0;
            foreach (EntityType k in _quantities.Keys)
            {
                if (Entity.EntityTypeToCategory(k) == category)
                {
                    sum += _quantities[k];
                }
            }
            return sum;
        }

        /// <summary>
        /// Overwrites or creates the entry and returns the stored value.
        /// </summary>
        public int SetQuantityInEntityType(EntityType type, int val)
        {
            _quantities[type] = val;
            return _quantities[type];
        }

        /// <summary>
        /// Adds the quantities of every type, whatever their kind.
        /// </summary>
        public int GetSumQuantity()
        {
            int sum = 0;
            foreach (EntityType k in _quantities.Keys)
            {
                sum += GetQuantityInEntityType(k);
            }
            return sum;
        }

        /// <summary>
        /// Creates the key when it is absent and returns the new total.
        /// </summary>
        public int Add(EntityType type, int val)
        {
            if (_quantities.ContainsKey(type))
            {
                _quantities[type] += val;
            }
            else
            {
                _quantities.Add(type, val);
            }
            return _quantities[type];
        }

        public int Subtract(EntityType type, int val)
        {
            if (_quantities.ContainsKey(type))
            {
                _quantities[type] -= val;
            }
            else
            {
                // An absent key starts from zero, and amounts are not clamped. For example,
                // Subtract(Credits, 30) on an empty container stores -30.
                _quantities.Add(type, -val);
            }
            return _quantities[type];
        }

        /// <summary>
        /// Quantities are merged key by key. The other container's cards are appended, so this
        /// container needs a non-null Identifiables whenever the other one has cards.
        /// </summary>
        public void Add(EntityContainer container)
        {
            foreach (EntityType k in container.Quantities.Keys)
            {
                if (_quantities.ContainsKey(k))
                {
                    _quantities[k] += container.Quantities[k];
                }
                else
                {
                    _quantities.Add(k, container.Quantities[k]);
                }
            }
            if (container.Identifiables != null)
            {
                foreach (CardModel model in container.Identifiables)
                {
                    Identifiables.Add(model);
                }
            }
        }

       public override bool Equals(object obj)
        {
            EntityContainer container = obj as EntityContainer;
            if (container == null) return false;
            int identifiablesCount = Identifiables != null ? Identifiables.Count : 0;
            int otherIdentifiablesCount = container.Identifiables != null ? container.Identifiables.Count : 0;
            // Key counts must match, so {Credits: 0} does not equal an empty container even though
            // both read 0 credits.
            if (otherIdentifiablesCount != identifiablesCount || Quantities.Count != container.Quantities.Count) return false;
            foreach (KeyValuePair<EntityType, int> pair in Quantities)
            {
                if (container.GetQuantityInEntityType(pair.Key) != pair.Value) return false;
            }
            // Once the counts match, the cards are compared through CardsHolder.Equals. The
            // comparison is skipped when the other container has no holder.
            if (container.Identifiables != null && !container.Identifiables.Equals(Identifiables)) return false;
            return true;
        }
    }
}
