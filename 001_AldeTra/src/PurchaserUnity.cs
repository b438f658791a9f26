/*
 * Registers each shop item priced in Dinheiro as a consumable store product and keeps the
 * controller the store returns in a static field. A completed purchase is passed to the game's
 * server by product id. BuyProductID depends on OnInitialized having stored that controller first.
 */
using AldeTra;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// The real-money purchases of the shop, through the engine's store. The store sells the shop
/// items paid in Dinheiro, under their names; a completed purchase tells the game's server, as
/// Logic.OnPurchaseSuccess does for AppCoins.
/// </summary>
public class PurchaserUnity : MonoBehaviour, IStoreListener
{
    public static PurchaserUnity purchaser;
    public static IStoreController m_StoreController;

    void Awake()
    {
        purchaser = this;
        // The controller is static, so a later instance of this script reuses an already
        // initialized store instead of initializing it again.
        if (m_StoreController == null)
        {
            InitializePurchasing();
        }
    }

    public void InitializePurchasing()
    {
        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        // Core.main.player's shop items must already be loaded here, since they decide which
        // products the store offers.
        foreach (ShopItem item in Core.main.player.shopItems)
        {
            if (item.tipo_custo == "Dinheiro")
            {
                builder.AddProduct(item.nome, ProductType.Consumable);
            }
        }
        UnityPurchasing.Initialize(this, builder);
    }

    public void BuyProductID(string productId)
    {
        m_StoreController.InitiatePurchase(productId);
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        m_StoreController = controller;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("Store initialization failed: " + error);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        // The same three steps the daily video reward in VideoAds takes, with "Item" as the
        // purchase kind.
        UIManager.manager.shopCallback = "Shop";
        Core.main.moss.PurchaseItem(args.purchasedProduct.definition.id, "Item");
        UIManager.manager.comprar = true;
        // Complete marks the purchase finished at once, without waiting for the server's answer.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        Debug.Log("Purchase failed: " + failureReason);
        UIManager.manager.CriarNotification("<color=#ff0000>Error on Purchase");
    }
}
