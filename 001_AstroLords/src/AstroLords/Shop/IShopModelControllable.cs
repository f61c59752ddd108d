/*
 * Updates the shop model from full or per-sector command data, and applies a purchase of a lot.
 */
using Astrolords.Datatypes;

namespace AstroLords.Shop
{
	public interface IShopModelControllable
	{
		void UpdateAllFromCommandData(CommandData data);

		void UpdateFromGetStoreSector(CommandData data);

		void BuyItem(ShopLot lot);
	}
}
