/*
 * Sends shop requests to the server and applies each reply to the local player, base and shop
 * models. Refresh, category refresh, buy and sell each pair a Send method with a private response
 * handler. The handler reads back fields the request set, such as baseId, lotId, currency or
 * tabName, to know what to update. Shop model changes go through the IShopModelControllable view
 * of ShopModel2, and resource and card changes are wrapped in batch start and end calls. Update
 * checks whether an interval refresh is due, and buy-all chains single buy requests one after
 * another.
 */
using System;
using System.Collections.Generic;
using Astrolords.Datatypes;
using AstroLords.Player;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.AstroLords.Net;
using AstroLords.Domain;
using AstroLords.Base;
using AstroLords.Cards;
using AstroLords.Observers;
using Beebyte.Obfuscator;


namespace AstroLords.Shop
{
    public class ShopController2
    {
        [SkipAttribute]
        public enum ShopOperation
        {
            BUY_FROM_SHOP,
            SALE_TO_SHOP
        };

        /// <summary>
        /// Created lazily by Instance; the constructor is private, so Instance is the way other
        /// code gets an object.
        /// </summary>
        public static ShopController2 _instance;

		/// <summary>
		/// Callback kept from the latest SendUpdateRequest; a later call replaces it before an
		/// earlier reply arrives, so only the most recent caller is called back.
		/// </summary>
		private System.Action _onUpdateResponse;
		/// <summary>
		/// True from the moment Update sends an interval refresh until it is cleared, by
		/// OnShopUpdatedByInterval on success or directly in OnUpdateResponse on error, so Update
		/// sends at most one interval refresh at a time.
		/// </summary>
		private bool _isUpdatingShopByInterval;

        private ShopController2()
		{
		}

		public static ShopController2 Instance
		{
			get
			{
				if(_instance == null)
				{
                    _instance = new ShopController2();
				}
                return _instance;
			}
		}

		/// <summary>
		/// The model's update methods are explicit IShopModelControllable implementations, so they
		/// can only be reached through this interface-typed view.
		/// </summary>
		private static IShopModelControllable Shop
		{
			get
			{
                return ShopModel2.Instance;
			}
		}

		public void SendUpdateRequest(System.Action onUpdateResponse)
		{
			_onUpdateResponse = onUpdateResponse;
            CommandData shopGetRequest = new CommandData(ServerCommand.ShopGet);
            NetworkCommandsProcessor.SendToServer(shopGetRequest, OnUpdateResponse);
		}

        /// <summary>
        /// The category goes out as its enum text, so OnUpdateCategoryResponse can parse it back
        /// from the request; the caller's onResponse is passed alongside the internal handler.
        /// </summary>
        public void SendUpdateCategoryRequest(ProductCategory category, NetworkCommands.SendToServerResponseDelegate onResponse)
        {
            CommandData shopGetRequest = new CommandData(ServerCommand.ShopUpdate);
            shopGetRequest.SetString("tabName", category.ToString());
            NetworkCommandsProcessor.SendToServer(shopGetRequest, OnUpdateCategoryResponse, onResponse);
        }

        /// <summary>
        /// Set when a buy is sent and cleared first thing in OnBuyResponse, so an error reply
        /// clears it too.
        /// </summary>
        public static bool IsBuyingShopLot { get; private set; }

        public void SendBuyFromShopItemRequest(ShopLot lot, long asteroidId, CurrencyType currencyType, System.Action<bool> onComplete = null)
		{
            IsBuyingShopLot = true;

            CommandData shopBuyRequest = new CommandData(ServerCommand.ShopBuy);
            shopBuyRequest.SetLong("baseId", asteroidId);
            shopBuyRequest.SetLong("lotId", lot.Id);
            shopBuyRequest.SetString("currency", currencyType.ToString());
            // onComplete receives the reply's success flag; BuyLotsList relies on it to decide
            // whether to send the next lot.
            NetworkCommandsProcessor.SendToServer(shopBuyRequest, OnBuyResponse, (responseData, requestData) =>
            {
                if (onComplete != null)
                    onComplete(NetworkCommandsProcessor.GetSuccess(responseData));
            });
		}

        public void SendSellToShopItemRequest(long baseId, EntityType type, int count, long id, string name, CurrencyType currencyType, NetworkCommands.SendToServerResponseDelegate onSellResponse = null)
        {
            // The count passes through SpoilingController.PreSpoil before it is sent, so the
            // request and OnSellResponse use the adjusted value rather than the caller's.
            count = SpoilingController.PreSpoil(count, type, baseId);

            CommandData shopSellRequest = new CommandData(ServerCommand.ShopSell);
            shopSellRequest.SetLong("baseId", baseId);
            shopSellRequest.SetString("type", Entity.EntityTypeToName(type));
            // Surprise and unnamed goods are sold by quantity under "value"; any other named type
            // is sold by name and id. OnSellResponse picks its branch by whether "value" is
            // present, so these two request shapes must stay in step.
            if (string.IsNullOrEmpty(name) || type == EntityType.Surprise)
                shopSellRequest.SetInt("value", count);
            else
            {
                shopSellRequest.SetString("name", name);
                shopSellRequest.SetLong("id", id);
            }
            shopSellRequest.SetString("currency", currencyType.ToString());
            NetworkCommandsProcessor.SendToServer(shopSellRequest, OnSellResponse, onSellResponse);
        }

		private void OnUpdateResponse(CommandData responseData, CommandData requestData)
		{
            // On error an alert is shown and the stored update callback is not invoked; the
            // interval flag is cleared so the interval refresh can be sent again.
            if (NetworkCommandsProcessor.GetError(responseData) != AppGlobalConstants.ErrorCodes.None)
			{
                _isUpdatingShopByInterval = false;
                PopUpController.Instance.showAlertWithMessageKey(NetworkCommandsProcessor.GetError(responseData));
			}
			else
			{
                // Every lot list is replaced and observers are notified before the callback runs,
                // so the callback already sees the new assortment.
                Shop.UpdateAllFromCommandData(responseData);
                if (_onUpdateResponse != null)
                {
					_onUpdateResponse();
                }
			}
		}

        /// <summary>
        /// Applies a shop snapshot handed in directly, with the same full replacement as a refresh,
        /// but it neither runs the stored callback nor touches the interval flag.
        /// </summary>
        public void InitFromServerReady(CommandData data)
        {
            Shop.UpdateAllFromCommandData(data);
        }

        private void OnUpdateCategoryResponse(CommandData responseData, CommandData requestData)
        {
            if (NetworkCommandsProcessor.GetError(responseData) != AppGlobalConstants.ErrorCodes.None)
            {
                PopUpController.Instance.showAlertWithMessageKey(NetworkCommandsProcessor.GetError(responseData));
            }
            else
            {
                // The deuterium charge is applied locally inside one resource batch; its amount
                // comes from ShopConfig for the category parsed back from the request's tabName,
                // e.g. a BASIC refresh deducts GetUpdateShopItemsPrice(BASIC).Deuterium.
                BaseView2.ShownBase.StartResourcesBatchChange();
                Shop.UpdateFromGetStoreSector(responseData);
                ProductCategory category = (ProductCategory)Enum.Parse(typeof(ProductCategory), requestData.GetString("tabName"));
                PlayerModel.CurrPlayer.SubtractFromEntitiesCount(EntityType.Deuterium, ShopConfig.Instance.GetUpdateShopItemsPrice(category).Deuterium);
                BaseView2.ShownBase.EndResourcesBatchChange();
                PopUpController.Instance.showAlertWithMessageKey("SHOP_ASSORTMENT_UPDATED");
            }
        }

		private void OnBuyResponse(CommandData responseData, CommandData requestData)
		{
            IsBuyingShopLot = false;

            string error = NetworkCommandsProcessor.GetError(responseData);

            if (error != AppGlobalConstants.ErrorCodes.None)
            {
                PopUpController.Instance.showAlertWithMessageKey(error.ToString());
                return;
            }

            int baseId = requestData.GetInt("baseId");
            var baseModel = PlayerModel.CurrPlayer.GetBaseModel(baseId) as BaseModel2;
            // This outer batch encloses AddEntityContainerToBase, which opens its own batch on the
            // same base model; the currency deductions also happen before the outer
            // EndBatchChange.
            baseModel.StartBatchChange();

            AddEntityContainerToBase(baseId, responseData);

            HandleBoosterOpen(responseData);

            int lotId = requestData.GetInt("lotId");
            // The lot is looked up before Shop.BuyItem takes it out of the lists; the object is
            // still used afterwards for the price and is destroyed only at the end.
            var lot = ShopModel2.Instance.GetLotById(lotId);
            Shop.BuyItem(lot);

            EntityContainer price = lot.GetBuyFromShopPrice();
            CurrencyType currency = (CurrencyType)Enum.Parse(typeof(CurrencyType), requestData.GetString("currency"));

            int discount, spend;
            // The lot's price in the chosen currency is split into spend, taken from the currency
            // itself, and discount, taken from the matching discount entity type; the discount is
            // subtracted only when it is above zero.
            lot.GetBuyPriceAndDiscountWithCurrency(currency, out discount, out spend);

            PlayerModel.CurrPlayer.SubtractFromEntitiesCount(EntityContainer.CurrencyTypeToEntityType(currency), spend, baseId);
            if (discount > 0)
                PlayerModel.CurrPlayer.SubtractFromEntitiesCount(EntityContainer.CurrencyTypeToDiscountEntityType(currency), discount, baseId);

            baseModel.EndBatchChange();

            lot.Destroy();
            
		}

        /// <summary>
        /// Adds the reply's "resources" block to one base: each quantity is added to the base
        /// counts and each identifiable is added to the player's cards, with the base and the card
        /// collection each batched. It is static and uses no instance state.
        /// </summary>
        public static void AddEntityContainerToBase(long baseId, CommandData responseData)
        {
            var baseModel = PlayerModel.CurrPlayer.GetBaseModel(baseId) as BaseModel2;
            baseModel.StartBatchChange();

            CommandData settings = responseData.GetCommandData("resources");
            EntityContainer playerEntityContainer = new EntityContainer(settings, true, false);

            foreach (EntityType key in playerEntityContainer.Quantities.Keys)
            {
                int count = playerEntityContainer.GetQuantityInEntityType(key);
                baseModel.AddToEntitiesCountOnBase(key, count);
            }

            ((IObservable)PlayerModel.CurrPlayer.Cards).StartBatchChange();

            foreach (object cardIdentifiable in playerEntityContainer.Identifiables)
            {
                // Every identifiable is assumed to be a CardModel; any other object makes this
                // cast throw InvalidCastException.
                CardModel card = (CardModel)cardIdentifiable;
                PlayerModel.CurrPlayer.AddCard(card);
            }

            ((IObservable)PlayerModel.CurrPlayer.Cards).EndBatchChange();

            baseModel.EndBatchChange();
        }

        /// <summary>
        /// Parses the same "resources" block a second time; the card popup appears only for two or
        /// more identifiables, so a single-card purchase shows none.
        /// </summary>
        private void HandleBoosterOpen(CommandData data)
        {
            CommandData settings = data.GetCommandData("resources");
            EntityContainer ec = new EntityContainer(settings, true, false);

            if (ec.Identifiables.Count < 2)
                return;

            CardHolderView.Show(ec.Identifiables, AstroLordsLocalization.getValue("BOOSTER_OPEN_POPUP_TITLE"));
        }

        private void OnSellResponse(CommandData responseData, CommandData requestData)
        {
            // A failed sale returns without an alert and without any model change.
            bool success = responseData.GetBool("success");

            if (!success)
            {
                return;
            }

            int baseId = requestData.GetInt("baseId");

            var baseModel = PlayerModel.CurrPlayer.GetBaseModel(baseId) as BaseModel2;
            baseModel.StartBatchChange();

            EntityType type = Entity.NameToEntityType(requestData.GetString("type"));

            int soldValue = 1;
            string soldName = null;
            long soldId = 0;
            ShopLot lot;
            // Quantity sale: the count is subtracted from the base and a countable lot is built
            // only to price it. Card sale: the card lot is built before RemoveCard, so GetCard
            // still finds the card.
            if (requestData.ContainsKey("value"))
            {
                soldValue = requestData.GetInt("value");
                baseModel.SubtractEntitiesCountOnBase(type, soldValue);
                lot = new ShopCountableLot(type, soldValue, true);

            }
            else
            {
                soldName = requestData.GetString("name");
                soldId = requestData.GetInt("id");
                CardModel card = PlayerModel.CurrPlayer.Cards.GetCard(soldId);
                lot = new ShopCardLot(card, true);
                PlayerModel.CurrPlayer.RemoveCard(soldId);
            }

            CurrencyType currency = (CurrencyType)Enum.Parse(typeof(CurrencyType), requestData.GetString("currency"));

            var price = lot.GetSellToShopPrice();

            // The proceeds, the lot's sell price in the chosen currency, are added to that
            // currency's discount entity type on this base.
            PlayerModel.CurrPlayer.AddToEntitiesCount(EntityContainer.CurrencyTypeToDiscountEntityType(currency), price.GetPriceInCurrency(currency), baseId);

            baseModel.EndBatchChange();
        }

        /// <summary>
        /// True for a type whose category is Unknown or that is in the listed set, false for every
        /// other type. Minibot, QuestCard and Surprise are in this list but not in
        /// CanBeBoughtInShop.
        /// </summary>
        public static bool CanBeSoldInShop(EntityType type)
        {
            if (Entity.EntityTypeToCategory(type) == EntityCategory.Unknown
                || type == EntityType.Minerals
                || type == EntityType.Microchip
                || type == EntityType.Minibot
                || type == EntityType.Officer
                || type == EntityType.Improve
                || type == EntityType.Artifact
                || type == EntityType.QuestCard
                || type == EntityType.Surprise
                || type == EntityType.Contract)
                return true;

            return false;
        }

        /// <summary>
        /// Same shape as CanBeSoldInShop with a different set: Pack is included here, and Minibot,
        /// QuestCard and Surprise are not.
        /// </summary>
        public static bool CanBeBoughtInShop(EntityType type)
        {
            if (Entity.EntityTypeToCategory(type) == EntityCategory.Unknown
                || type == EntityType.Minerals
                || type == EntityType.Microchip
                || type == EntityType.Officer
                || type == EntityType.Improve
                || type == EntityType.Artifact
                || type == EntityType.Pack
                || type == EntityType.Contract)
                return true;

            return false;
        }

        /// <summary>
        /// Sends a full refresh once the server tick passes LastUpdateTime plus
        /// AssortmentUpdateInterval. Example: last update 1000 and interval 300; tick 1300 sends
        /// nothing because the test is strict, tick 1301 sends.
        /// </summary>
        public void Update()
        {
            if (_isUpdatingShopByInterval)
                return;

            if (ShopModel2.Instance.LastUpdateTime + ShopConfig.Instance.AssortmentUpdateInterval < AppGlobalVariables.ServerTick)
            {
                _isUpdatingShopByInterval = true;
                SendUpdateRequest(OnShopUpdatedByInterval);
            }
        }

        private void OnShopUpdatedByInterval()
        {
            _isUpdatingShopByInterval = false;
        }

        /// <summary>
        /// Sums the chosen-currency price of every lot in both sectors of the category, then splits
        /// the total once with the static ShopLot overload. The result holds spend under the
        /// currency's entity type and discount under ShopView2's discount type. Example: lots
        /// priced 10, 0 and 25 give allPrice 35 before the split.
        /// </summary>
        public static EntityContainer GetBuyAllPrice(ProductCategory category, CurrencyType currency)
        {
            int allPrice = 0;
            foreach (var lot in ShopModel2.Instance.GetLots(category, true))
            {
                int lotPrice = lot.GetBuyFromShopPrice().GetPriceInCurrency(currency);
                allPrice += lotPrice;
            }
            foreach (var lot in ShopModel2.Instance.GetLots(category, false))
            {
                int lotPrice = lot.GetBuyFromShopPrice().GetPriceInCurrency(currency);
                allPrice += lotPrice;
            }

            int discount, spend;
            ShopLot.GetBuyPriceAndDiscountWithCurrency(currency, allPrice, out discount, out spend);

            var res = new EntityContainer(false);
            res.Add(EntityContainer.CurrencyTypeToEntityType(currency), spend);
            res.Add(ShopView2.GetDiscountTypeByCurrency(currency), discount);

            return res;
        }

        /// <summary>
        /// Collects the lots of both sectors that have a positive price in the currency, permanent
        /// ones first, then buys them one by one; lots priced zero are left out.
        /// </summary>
        public void SendBuyAllFromShopRequest(ProductCategory category, CurrencyType currency, long baseId, Action<bool> onComplete)
        {
            var lots = new List<ShopLot>();
            foreach (var lot in ShopModel2.Instance.GetLots(category, true))
            {
                if (lot.GetBuyFromShopPrice().GetPriceInCurrency(currency) > 0)
                    lots.Add(lot);
            }
            foreach (var lot in ShopModel2.Instance.GetLots(category, false))
            {
                if (lot.GetBuyFromShopPrice().GetPriceInCurrency(currency) > 0)
                    lots.Add(lot);
            }
            BuyLotsList(lots, currency, baseId, onComplete);
        }

        /// <summary>
        /// Sends one buy at a time: it takes the first lot off the list and recurses from the buy
        /// callback, so each request goes out only after the previous reply. Example: lots A, B, C
        /// where B fails; A is bought, onComplete(false) runs after B, and C is never sent. An
        /// empty list reports true at once. The list passed in is emptied as it goes.
        /// </summary>
        private void BuyLotsList(List<ShopLot> lots, CurrencyType currency, long baseId, Action<bool> onComplete)
        {
            if (lots.Count == 0)
            {
                if (onComplete != null)
                    onComplete(true);

                return;
            }

            var lot = lots[0];
            lots.RemoveAt(0);
            SendBuyFromShopItemRequest(lot, baseId, currency,
                success =>
                {
                    if (!success)
                    {
                        if (onComplete != null)
                            onComplete(false);

                        return;
                    }

                    BuyLotsList(lots, currency, baseId, onComplete);
                });
        }
    }
}
