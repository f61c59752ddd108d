/*
 * Singleton holding the store's products. UpdateProducts replaces the list with the products
 * sorted by price and notifies observers such as IAPView.
 */
using System.Collections.Generic;
using System.Linq;
using AstroLords.Observers;
using AstroLords.Configs;
using Astrolords.Datatypes;
using Assets.Scripts.Base.Logic;

public class IAPModel : Observable, IIAPModelControllable
{
	private static IAPModel _instance;
	
	private IAPModel()
	{
		ProductList = new List<IAPProduct>();
	}

	void IIAPModelControllable.UpdateProducts(List<IAPProduct> products)
	{
		if (products == null) {
			return;
		}

		ConfigMobileInApp config = AstroLords.Configs.ConfigController.Instance.getConfig<ConfigMobileInApp>();
		// Ascending by price, so the cheapest product is first in the list and the view.
		List<IAPProduct> ordered = products.OrderBy(x => x.price).ToList();
		ProductList = ordered;

		NotifyObservers();
	}

	public static IAPModel Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new IAPModel();
			}
			return _instance;
		}
	}

	public List<IAPProduct> ProductList { get; private set; }

	public IAPProduct GetProductByProductId(string productIdentifier)
	{
		// First throws InvalidOperationException when no product has the id.
		return ProductList.Where(x => x.productId == productIdentifier).First();
	}
}
