using UnityEngine;
using System;
using System.Collections.Generic;
using Assets.Scripts.Base.Logic;

public class IAPControllerStub : IAPController
{
	public IAPControllerStub ()
	{
	}

	protected override void PurchaseConsumable(string productId, Action<bool, string> onResponse)
	{
		Debug.Log(string.Format("PurchaseConsumable called, but not implemented for this platform, productId={0}", productId));
		if (onResponse != null) {
			onResponse (false, "Not implemented for this platform");
		}
	}

	protected override void RequestProductData(string[] productIds, Action<List<IAPProduct>> onProductsReceived)
	{
		Debug.Log("RequestProductData called, but not implemented for this platform");
		List<IAPProduct> list = new List<IAPProduct>();
		// productIds is never null here, because the base RequestProductData returns early on
		// null.
		for (int i = 0; i < productIds.Length; ++i) {
			list.Add(new IAPProduct(productIds[i], "Title" + i.ToString(), (i*100).ToString(), "description", "UAH", (i*100).ToString()));
		}
		if (onProductsReceived != null)
		{
			onProductsReceived(list);
		}
	}
}
