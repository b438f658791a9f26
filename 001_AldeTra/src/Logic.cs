/*
 * Registers six consumable gem products with an Appcoins purchaser at start and passes completed
 * purchases to the game's item purchase flow. The static logic field lets other code call
 * BuyProduct, which forwards the product id to the purchaser. On success, the product's skuID goes
 * to PurchaseItem tagged "Shop", and comprar is set just as BtnRankReward sets it.
 */
using UnityEngine;
using UnityEngine.UI;
using Appcoins.Purchasing;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class Logic : MonoBehaviour {
    [SerializeField]
    private Purchaser _purchaser;

    public static Logic logic;

    void Start () {
        logic = this;
        SetupPurchaser ();
    }

    void SetupPurchaser() {
        _purchaser.onInitializeSuccess.AddListener (this.OnInitializeSuccess);
        _purchaser.onPurchaseSuccess.AddListener (this.OnPurchaseSuccess);

        _purchaser.AddProduct ("gems1",  AppcoinsProductType.Consumable);
        _purchaser.AddProduct ("gems2",  AppcoinsProductType.Consumable);
        _purchaser.AddProduct ("gems3",  AppcoinsProductType.Consumable);
        _purchaser.AddProduct ("gems4",  AppcoinsProductType.Consumable);
        _purchaser.AddProduct ("gems5",  AppcoinsProductType.Consumable);
        _purchaser.AddProduct ("gems6",  AppcoinsProductType.Consumable);

        _purchaser.InitializePurchasing();
    }

    void OnInitializeSuccess() {

    }

    public void BuyProduct(string id) {
        _purchaser.BuyProductID (id);
    }

    void OnPurchaseSuccess(AppcoinsProduct product) {
        Debug.Log("On purchase success called with product: \n skuID: " + product.skuID + " \n type: " + product.productType);
        // Tagged "Shop" before PurchaseItem runs, as other callers use "Brawl" and "RankReward".
        UIManager.manager.shopCallback = "Shop";
        AldeTra.Core.main.moss.PurchaseItem (product.skuID, "Item");
        UIManager.manager.comprar = true;
    }
}
