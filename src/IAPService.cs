/*
 * Sells the three currency packs through Unity IAP. Start registers each id in the table as a
 * consumable and starts store initialization, and its OnInitialized callback keeps the controller.
 * The Buy methods pass an id to that controller. The store then answers through ProcessPurchase,
 * which adds the pack's currency to the player's total, or through OnPurchaseFailed, which only
 * logs.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using System.Collections.Generic;

public class IAPService : MonoBehaviour, IStoreListener
{
    // Consumable product ids and the currency each one buys.
    static readonly Dictionary<string, int> products = new Dictionary<string, int>() {
        { "consumable1000", 1000 }, { "consumable5000", 5000 }, { "consumable15000", 15000 },
    };

    private IStoreController storeController;

    void Start()
    {
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        foreach (string id in products.Keys) {
            builder.AddProduct(id, ProductType.Consumable);
        }
        UnityPurchasing.Initialize(this, builder);
    }

    public void BuyConsumable1000() { BuyProduct("consumable1000"); }
    public void BuyConsumable5000() { BuyProduct("consumable5000"); }
    public void BuyConsumable15000() { BuyProduct("consumable15000"); }

    void BuyProduct(string productId)
    {
        // Until OnInitialized has run, or after initialization failed, storeController is null, so
        // a purchase is only logged and never started.
        if (storeController == null) {
            Debug.Log("BuyProduct: FAIL. Store not initialized.");
            return;
        }
        storeController.InitiatePurchase(productId);
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        storeController = controller;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("OnInitializeFailed: " + error);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        string id = args.purchasedProduct.definition.id;
        // The id is looked up in the table, so buying consumable5000 adds 5000. An id missing from
        // the table throws KeyNotFoundException. Returning Complete tells the store the purchase
        // has been delivered.
        Singleton<PlayerSession>.Instance.Info.CurrencyTotal += products[id];
        Debug.Log("ProcessPurchase: PASS. Product: " + id);
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        Debug.Log("OnPurchaseFailed: " + product.definition.id + ", " + failureReason);
    }
}
