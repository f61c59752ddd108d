using System.Globalization;
using Prime31;

/// <summary>
/// A product of the in-app store as the shop shows it: its id, title, description and price.
/// The price is kept as a number so that the shop can order products by it.
/// </summary>
public class IAPProduct
{
	public string productId;
	public string title;
	public string description;
	public decimal price;
	public string currencyCode;
	public string formattedPrice;

	public IAPProduct(string productId, string title, string price, string description, string currencyCode, string formattedPrice)
	{
		this.productId = productId;
		this.title = title;
		this.price = ParsePrice(price);
		this.description = description;
		this.currencyCode = currencyCode;
		this.formattedPrice = formattedPrice;
	}

	public IAPProduct(StoreKitProduct product)
		: this(product.productIdentifier, product.title, product.price, product.description, product.currencyCode, product.formattedPrice)
	{
	}

	private static decimal ParsePrice(string price)
	{
		decimal value;
		if (decimal.TryParse(price, NumberStyles.Number, CultureInfo.InvariantCulture, out value)) {
			return value;
		}
		return 0m;
	}

	public override string ToString()
	{
		return productId + " " + title + " " + formattedPrice;
	}
}
