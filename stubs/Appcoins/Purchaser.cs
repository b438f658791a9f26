// Stands for the AppCoins billing plugin (Appcoins.Purchasing): a plain purchaser that answers unpaid unless the host's own call completes the next purchase.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Appcoins.Purchasing
{
    public enum AppcoinsProductType { Consumable, NonConsumable }

    public class AppcoinsProduct
    {
        public string skuID;
        public AppcoinsProductType productType;
    }

    [Serializable]
    public class Purchaser
    {
        // Host only: set to true to have the next BuyProductID completed (paid) instead of cancelled; each purchase resets it.
        public static bool CompleteNextPurchase;

        public UnityEvent onInitializeSuccess = new UnityEvent();
        public UnityEvent<AppcoinsProduct> onPurchaseSuccess = new UnityEvent<AppcoinsProduct>();
        private readonly List<AppcoinsProduct> products = new List<AppcoinsProduct>();

        public void AddProduct(string skuID, AppcoinsProductType type)
        {
            products.Add(new AppcoinsProduct { skuID = skuID, productType = type });
        }

        public void InitializePurchasing()
        {
            EngineHost.Post(() => onInitializeSuccess.Invoke());
        }

        public void BuyProductID(string skuID)
        {
            AppcoinsProduct product = products.Find(p => p.skuID == skuID);
            bool paid = CompleteNextPurchase && product != null;
            CompleteNextPurchase = false;
            if (paid) EngineHost.Post(() => onPurchaseSuccess.Invoke(product));
            else Debug.Log("Purchase of " + skuID + " cancelled");
        }
    }
}
