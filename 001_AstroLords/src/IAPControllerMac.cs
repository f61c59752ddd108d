/*
 * Mac App Store purchases through Prime31 StoreKit, wired up by the constructor's subscriptions to
 * StoreKitManager events. A product request stores its callback, and OnProductsReceived converts
 * the StoreKit products, invokes that callback once and clears it. A successful transaction posts
 * the receipt, the saved player name and the debug flag to ConfigMaster.AppleIAPURL and hands the
 * response to the base WaitForRequest. Failure and cancellation hide the waiting popup and clear
 * isIAPActive; failure also shows the error text.
 */
using Prime31;
using UnityEngine;
using System;
using System.Collections.Generic;
using Assets.Scripts.Base.Logic;

public class IAPControllerMac : IAPController
{
	private Action<List<IAPProduct>> _onProductsReceived;
	public IAPControllerMac ()
	{
		StoreKitManager.productListReceivedEvent += OnProductsReceived;
		StoreKitManager.purchaseSuccessfulEvent += OnPurchaseSuccessful;
		StoreKitManager.purchaseFailedEvent += OnIAPFailed;
		StoreKitManager.purchaseCancelledEvent += OnIAPCancelled;
	}

	protected override void RequestProductData(string[] productIds, Action<List<IAPProduct>> onProductsReceived)
	{
		StoreKitBinding.requestProductData(productIds);
		_onProductsReceived = onProductsReceived;
	}

	private void OnProductsReceived( List<StoreKitProduct> productsStoreKit )
	{
		List<IAPProduct> iapProducts = new List<IAPProduct>();
		foreach (var prod in productsStoreKit) {
			IAPProduct iapProd = new IAPProduct(prod);
			iapProducts.Add(iapProd);
		}

		if(_onProductsReceived != null)
		{
			_onProductsReceived(iapProducts);
		}

		// Cleared so a later product list event does not call the same callback again.
		_onProductsReceived = null;
	}

	protected override void PurchaseConsumable(string productId, Action<bool, string> onResponse)
	{
		// Buys a quantity of 1; onResponse is ignored because the outcome comes through the
		// purchase events.
		StoreKitBinding.purchaseProduct(productId, 1);
	}

	private static void OnPurchaseSuccessful(StoreKitTransaction transaction)
	{
		Debug.Log("IAP successful.");

		ValidateStoreKitPurchase(transaction);
	}

	private static void OnIAPFailed(string error)
	{
		Debug.Log("IAP failed");
		WaitingTimerPopup.Hide();
		PopUpController.Instance.showLocalizedMessage(error);
		IAPController.Instance.isIAPActive = false;
	}
	
	private static void OnIAPCancelled(string message)
	{
		Debug.Log("IAP cancelled");
		WaitingTimerPopup.Hide();
		IAPController.Instance.isIAPActive = false;
	}

	private static void ValidateStoreKitPurchase( StoreKitTransaction transaction )
	{
		Debug.Log("Transaction verification: ");

		string url = ConfigMaster.AppleIAPURL;
		WWWForm form = new WWWForm();
		form.AddField("name", IAPController.savedName); 
		// The receipt is sent as base64 so the server can check it with Apple.
		form.AddField("key", transaction.base64EncodedTransactionReceipt);
		
		form.AddField("debug", Assets.Scripts.AstroLords.Config.AppGlobalVariables.IAPDebug.ToString());
		WWW www = new WWW(url, form);

		MonoBehaviourInstance.Instance.StartCoroutine(WaitForRequest(www));
	}
}
