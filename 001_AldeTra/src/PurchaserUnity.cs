using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// The real-money purchases of the shop, through the engine's store.
/// </summary>
public class PurchaserUnity : MonoBehaviour
{
    public static PurchaserUnity purchaser;
    public static IStoreController m_StoreController;

    void Start()
    {
        purchaser = this;
    }

    public void BuyProductID(string productId)
    {
    }
}
