// Stand-in for Prime31 StoreKit (namespace Prime31): what IAPControllerMac calls. There is no App
// Store on this machine: a product request gets no answer and every purchase fails, so the
// store answers unpaid.
using System;
using System.Collections.Generic;

namespace Prime31
{
    /// <summary>A product as the store describes it (what the client's IAPProduct takes from it).</summary>
    public class StoreKitProduct
    {
        public string productIdentifier;
        public string title;
        public string description;
        public string price;
        public string currencyCode;
        public string formattedPrice;
    }

    /// <summary>A finished purchase with the store's receipt.</summary>
    public class StoreKitTransaction
    {
        public string base64EncodedTransactionReceipt;
    }

    /// <summary>The store's answers.</summary>
    public static class StoreKitManager
    {
        public static event Action<List<StoreKitProduct>> productListReceivedEvent;
        public static event Action<StoreKitTransaction> purchaseSuccessfulEvent;
        public static event Action<string> purchaseFailedEvent;
        public static event Action<string> purchaseCancelledEvent;

        internal static void OnPurchaseFailed(string error)
        {
            var handler = purchaseFailedEvent;
            if (handler != null)
            {
                handler(error);
            }
        }
    }

    /// <summary>Requests to the store.</summary>
    public static class StoreKitBinding
    {
        /// <summary>No store answers, so productListReceivedEvent does not come.</summary>
        public static void requestProductData(string[] productIdentifiers)
        {
        }

        /// <summary>The purchase cannot be made here: purchaseFailedEvent comes at once.</summary>
        public static void purchaseProduct(string productIdentifier, int quantity)
        {
            StoreKitManager.OnPurchaseFailed("The App Store is not available.");
        }
    }
}
