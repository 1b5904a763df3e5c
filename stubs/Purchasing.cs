// Stands in for Unity IAP (UnityEngine.Purchasing) and the app store behind it: a store that declines every payment.
namespace UnityEngine.Purchasing;

public enum ProductType { Consumable }
public enum InitializationFailureReason { PurchasingUnavailable }
public enum PurchaseFailureReason { PaymentDeclined }
public enum PurchaseProcessingResult { Complete }

public interface IStoreListener
{
    void OnInitialized(IStoreController controller, IExtensionProvider extensions);
    void OnInitializeFailed(InitializationFailureReason error);
    PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
    void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
}

public interface IStoreController
{
    void InitiatePurchase(string productId);
}

public interface IExtensionProvider { }

public class ProductDefinition { public string id; }
public class Product { public ProductDefinition definition; }
public class PurchaseEventArgs { public Product purchasedProduct; }

public class StandardPurchasingModule
{
    public static StandardPurchasingModule Instance()
    {
        return new StandardPurchasingModule();
    }
}

public class ConfigurationBuilder
{
    public static ConfigurationBuilder Instance(StandardPurchasingModule module)
    {
        return new ConfigurationBuilder();
    }

    /// <summary>
    /// The product is not recorded here, unlike Unity IAP, so the store below accepts any id in
    /// InitiatePurchase.
    /// </summary>
    public ConfigurationBuilder AddProduct(string id, ProductType type)
    {
        return this;
    }
}

public static class UnityPurchasing
{
    public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
    {
        StandInStore store = new StandInStore(listener);
        // Succeeds at once, before Initialize returns, unlike Unity IAP, which reports success or
        // failure later through the listener.
        listener.OnInitialized(store, store);
    }
}

// Not Unity's API: the store behind the stand-in. It pays only when a test sets Pays.
public class StandInStore : IStoreController, IExtensionProvider
{
    public static bool Pays;

    private IStoreListener listener;

    internal StandInStore(IStoreListener listener) { this.listener = listener; }

    public void InitiatePurchase(string productId)
    {
        Product product = new Product() { definition = new ProductDefinition() { id = productId } };
        if (Pays) {
            listener.ProcessPurchase(new PurchaseEventArgs() { purchasedProduct = product });
        } else {
            listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
        }
    }
}
