/*
 * Abstract base for in-app purchases, reached through a lazily created singleton that is the Mac
 * store implementation when AppGlobalVariables.ForMacStore is set and a stub otherwise. Once
 * configs are downloaded it requests product data for the ids in ConfigMobileInApp and passes the
 * returned list to IAPModel. MakePurchase saves the player name, sets isIAPActive, shows a waiting
 * popup and hands the product id to the subclass. WaitForRequest, started by the Mac subclass
 * after a purchase, reads the server's JSON reply, shows a success or error alert and clears
 * isIAPActive.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Security.Cryptography.X509Certificates;
using Assets.Scripts.Base.Logic;

public abstract class IAPController
{
	protected static string savedName = string.Empty;
	public bool isIAPActive;
	private static IAPController _instance;

	/// <summary>
	/// The constructor runs inside InitIfNeeded before _instance is assigned, and
	/// RequestProductData reads Instance, so the call is deferred a frame. Otherwise InitIfNeeded
	/// would still see null and build a second controller.
	/// </summary>
	public IAPController() {

		if (AstroLords.Configs.ConfigController.Instance.IsDownloadedAllConfigs)
		{
			MonoBehaviourInstance.ExecuteAtNextFrame(() => RequestProductData());
		}
		else
		{
			// RequestProductData removes this handler when it runs, so product data is requested
			// once per subscription.
			AstroLords.Configs.ConfigController.Instance.OnDownloadConfigCompleteEvent += RequestProductData;
		}
	}

	public static IAPController Instance
	{
		get
		{
			InitIfNeeded();
			return _instance;
		}
	}

	public static void InitIfNeeded()
	{
		if (_instance == null)
		{
			if (Assets.Scripts.AstroLords.Config.AppGlobalVariables.ForMacStore)
			{
				_instance = new IAPControllerMac();
			}
			// Any build that is not for the Mac store falls through to the stub.
			if (_instance == null)
			{
				_instance = new IAPControllerStub();
			}
		}
	}

	protected static IIAPModelControllable InAppPurchase
	{
		get
		{
			return IAPModel.Instance;
		}
	}

	public static void RequestProductData()
	{
		AstroLords.Configs.ConfigController.Instance.OnDownloadConfigCompleteEvent -= RequestProductData;
		ConfigMobileInApp config = AstroLords.Configs.ConfigController.Instance.getConfig<ConfigMobileInApp>();
		string[] productIdentifiers = config.GetProductIds();
		// With no configured ids, no request is made and IAPModel keeps its previous list.
		if (productIdentifiers == null) {
			return;
		}

		Instance.RequestProductData(productIdentifiers, (List<IAPProduct> productList) =>
		{	
			Debug.Log("!!!!!Product list received!!!!!");
			foreach (IAPProduct prod in productList) {
				Debug.Log (prod.ToString ());
			}
			if (productList != null) {
				InAppPurchase.UpdateProducts(productList);
			}
		});
	}

	public static void MakePurchase(string productId)
	{
		Debug.Log("purchasing product");
		// Saved because the Mac receipt validation later posts it as the "name" field.
		savedName = AstroLords.Player.PlayerModel.CurrPlayer.Name;
		Instance.isIAPActive = true;
		WaitingTimerPopup.Show();
		// The callback only logs, and the Mac implementation never invokes it; results arrive
		// through StoreKit events instead.
		Instance.PurchaseConsumable(productId, (bool didSucceed, string message) =>
		{
			Debug.Log("purchasing product " + productId + " result: " + didSucceed);
		});
	}

	protected abstract void RequestProductData(string[] productIds, Action<List<IAPProduct>> onProductsReceived);
	protected abstract void PurchaseConsumable(string productId, Action<bool, string> onResponse);

	/// <summary>
	/// The coroutine yields until the request finishes, then hides the waiting popup whatever the
	/// outcome.
	/// </summary>
	protected static IEnumerator WaitForRequest(WWW www)
	{
		yield return www;

		// check for errors
		string error = www.error;
		WaitingTimerPopup.Hide();

		if (string.IsNullOrEmpty(error)) {
			Debug.Log("WWW Ok!: " + www.text);

			string json = www.text;

			Astrolords.Datatypes.CommandData data = null;

			data = Assets.Scripts.Utilities.CommandDataConverter.FromJsonStringToCommandData(json, "parsing iap ");

			// A purchase counts as successful only when the reply has "pid" and a true "result";
			// every other reply shows its "error" text.
			if (data.ContainsKey("pid"))
			{
				string product_id = data.GetString("pid");
				bool success = data.GetBool("result");

				if (success)
				{
					int deuteriumAmount = data.GetInt("value");
					// The alert and the storage sync wait until BaseModel.LoggedIn is true, so
					// they are not lost while the game is still logging in.
					GameController.ExecuteAfterConditionSatisfied(() => BaseModel.LoggedIn, () =>
					{
						PopUpController.Instance.showAlertWithMessageKey(string.Format("{0} {1} {2}", 
																					   AstroLordsLocalization.getValue("IAP_SUCCESS_1"), 
																					   deuteriumAmount, 
																					   AstroLordsLocalization.getValue("IAP_SUCCESS_2")));
						SyncCommand.SendUpdateUserStorage();
					});
				}
				else {
					string err = data.GetString("error");
					PopUpController.Instance.showAlertWithMessageKey(err);
				}
			}
			else {
				string err = data.GetString("error");
				PopUpController.Instance.showAlertWithMessageKey(err);
			}
		}
		else {
			PopUpController.Instance.showAlertWithMessageKey(error);	
		}

		// Reached after every success or error branch, letting a new purchase start.
		IAPController.Instance.isIAPActive = false;
	}
}
