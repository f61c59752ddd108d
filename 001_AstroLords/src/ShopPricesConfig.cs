/*
 * Computes shop buy and sell prices from the "prices" config, which splits into BUY_FROM_SHOP and
 * SALE_TO_SHOP sections, each holding a nested "prices" map keyed by entity type name. Each type's
 * entry has either a single "countableEntityPrice" or "identifiablePrices" keyed by item name.
 * Each price block holds a "price" for an optional "quantity" (default 1), and the result is that
 * price scaled by count / quantity. The data is static and set by the constructor, while Instance
 * is set only by Init, which fetches the config from ConfigController.
 */
using Astrolords.Datatypes;
using AstroLords.Configs;
using AstroLords.Domain;
using UnityEngine;

public class ShopPricesConfig:BaseDataConfigInfo
{
	private static CommandData _data;
	public static ShopPricesConfig Instance;

	public ShopPricesConfig (CommandData data):base(data)
	{
		_data = data;
	}

	public static void Init()
	{
		Instance = ConfigController.Instance.getConfig<ShopPricesConfig>();
	}

	public static EntityContainer GetBuyFromShopPrice(ShopLotInfo lot)
	{
		return GetPrice(lot, true);
	}

	/// <summary>
	/// Converts a sell slot into a ShopLotInfo so that both directions share GetPrice.
	/// </summary>
	public static EntityContainer GetSellToShopPrice(SellSlotInfo lot)
	{
		var shopLot = new ShopLotInfo(){ Count = lot.Quantity, LotType = lot.SlotSubType, Name = lot.SlotName };
		return GetPrice(shopLot, false);
	}

	/// <summary>
	/// For a type with no price, this shows an alert, logs it and returns an EntityContainer built
	/// with false; after that point it makes no further null checks.
	/// </summary>
	private static EntityContainer GetPrice(ShopLotInfo lot, bool buyFromShopOrSellToShop)
	{
		CommandData data = _data.GetCommandData("prices");
		if(buyFromShopOrSellToShop)	data = data.GetCommandData("BUY_FROM_SHOP");
		else						data = data.GetCommandData("SALE_TO_SHOP");
		data = data.GetCommandData("prices");

		if(!data.ContainsKey(Entity.EntityTypeToName(lot.LotType)))
		{
			string message = string.Format("CONFIG ERROR, url = {0}\n" + "lot type {1} (name={2}) has no price", "/configShopPrices.json", Entity.EntityTypeToName(lot.LotType), lot.Name);
			PopUpController.Instance.showAlertWithMessageKey(message);
			Debug.LogError(message);
			return new EntityContainer(false);
		}
		
        CommandData typeCommandData = data.GetCommandData(Entity.EntityTypeToName(lot.LotType));
		int quantity = 1;
		CommandData priceCommandData;
		if (typeCommandData.ContainsKey("countableEntityPrice"))
			priceCommandData = typeCommandData.GetCommandData("countableEntityPrice");
        else
        {
            priceCommandData = typeCommandData.GetCommandData("identifiablePrices");
            priceCommandData = priceCommandData.GetCommandData(lot.Name);
        }
        if (priceCommandData.ContainsKey("quantity")) {
    
            quantity = priceCommandData.GetInt("quantity");
    
        }
	
	typeCommandData = priceCommandData.GetCommandData("price");
        EntityContainer c = new EntityContainer(typeCommandData);
        // A price of 30 per quantity 10, for a lot of 25, gives a factor of 2.5, so 75 if Multiply
        // scales the amounts. Float division keeps the fraction, and the direction flag is passed
        // on to Multiply.
        c.Multiply((float)lot.Count / (float)quantity, buyFromShopOrSellToShop);

		return c;
	}

    /// <summary>
    /// Public form that takes a raw type, count and name. With allowNoPrice set, a missing type
    /// returns the false-built container without an alert, and the null checks below return it for
    /// missing entries too.
    /// </summary>
    public static EntityContainer GetPrice(EntityType type, int count, string name, bool buyFromShopOrSellToShop, bool allowNoPrice)
    {
        CommandData data = _data.GetCommandData("prices");
        if (buyFromShopOrSellToShop) data = data.GetCommandData("BUY_FROM_SHOP");
        else data = data.GetCommandData("SALE_TO_SHOP");
        data = data.GetCommandData("prices");

        if (!data.ContainsKey(Entity.EntityTypeToName(type)))
        {
            if (!allowNoPrice)
            {
                string message = string.Format("CONFIG ERROR, url = {0}\n" + "lot type {1} (name={2}) has no price", "/configShopPrices.json", Entity.EntityTypeToName(type), name);
                PopUpController.Instance.showAlertWithMessageKey(message);
                Debug.LogError(message);
            }
            return new EntityContainer(false);
        }
        CommandData typeCommandData = data.GetCommandData(Entity.EntityTypeToName(type));
        if (typeCommandData == null)
        {
            return new EntityContainer(false);
        }
        int quantity = 1;
        CommandData priceCommandData;
        if (typeCommandData.ContainsKey("countableEntityPrice"))
            priceCommandData = typeCommandData.GetCommandDataOrNull("countableEntityPrice");
        else
        {
            priceCommandData = typeCommandData.GetCommandData("identifiablePrices");
            // GetCommandDataOrNull lets an item name with no price reach the null check below
            // instead of failing here.
            priceCommandData = priceCommandData.GetCommandDataOrNull(name);
        }
        if(priceCommandData == null)
        {
            return new EntityContainer(false);
        }
        if (priceCommandData.ContainsKey("quantity"))
        {

            quantity = priceCommandData.GetInt("quantity");

        }

        typeCommandData = priceCommandData.GetCommandData("price");
        EntityContainer c = new EntityContainer(typeCommandData);
        c.Multiply((float)count / (float)quantity, buyFromShopOrSellToShop);

        return c;
    }
}
