// Stand-in for Unity IAP (UnityEngine.Purchasing): the codeless IAPButton with the game's store-manager extension. The store
// reads the product catalog (Resources/IAPProductCatalog) and answers every purchase unpaid unless a test sets one.
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;
using UnityEngine.Events;

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// Only two reasons are defined here. Unity IAP's enum has more, such as UserCancelled and
    /// Unknown.
    /// </summary>
    public enum PurchaseFailureReason
    {
        ProductUnavailable,
        PaymentDeclined
    }

    public class ProductDefinition
    {
        public string id { get; internal set; }
        public string storeSpecificId { get; internal set; }
    }

    public class ProductMetadata
    {
        public decimal localizedPrice { get; internal set; }
        public string localizedPriceString { get; internal set; }
    }

    public class Product
    {
        public ProductDefinition definition { get; internal set; }
        public ProductMetadata metadata { get; internal set; }
        public string receipt { get; internal set; }
    }

    /// <summary>
    /// Unity IAP's collection also looks products up by id (WithID). Here there is only the array,
    /// so GetProduct searches it with Array.Find.
    /// </summary>
    public class ProductCollection
    {
        public Product[] all { get; internal set; }
    }

    /// <summary>
    /// Unity IAP's IStoreController also starts and confirms purchases. Here it only exposes
    /// products, and purchases are answered by InitiatePurchase.
    /// </summary>
    public interface IStoreController
    {
        ProductCollection products { get; }
    }

    public class IAPButton : MonoBehaviour
    {
        public string productId;
        public OnPurchaseCompletedEvent onPurchaseComplete;
        public OnPurchaseFailedEvent onPurchaseFailed;

        public class OnPurchaseCompletedEvent : UnityEvent<Product>
        {
        }

        public class OnPurchaseFailedEvent : UnityEvent<Product, PurchaseFailureReason>
        {
        }

        public void PurchaseProduct()
        {
            IAPButtonStoreManager.Instance.InitiatePurchase(this);
        }

        public class IAPButtonStoreManager
        {
            public enum PurchaseEvent
            {
                PurchaseSuccess,
                PurchaseFailure,
                PurchaseDeferred
            }

            private sealed class Store : IStoreController
            {
                public ProductCollection products { get; set; }
            }

            private static IAPButtonStoreManager s_instance;
            private static int s_engineRun;

            // Stand-in only: the receipt the next purchase is paid with; while null, purchases fail unpaid.
            public static string PaidReceipt { get; set; }

            public static IAPButtonStoreManager Instance
            {
                get
                {
                    // The store manager lives as long as the player.
                    if (s_instance == null || s_engineRun != EngineLoop.Generation)
                    {
                        s_engineRun = EngineLoop.Generation;
                        s_instance = new IAPButtonStoreManager();
                    }
                    return s_instance;
                }
            }

            // Null until the store has initialised.
            public IStoreController StoreController { get; private set; }

            // The store's answers to initialisation: success, or failure with its reason.
            public readonly UnityEvent<PurchaseEvent, string> onPurchaseEvent = new UnityEvent<PurchaseEvent, string>();

            private IAPButtonStoreManager()
            {
                InitAgain();
            }

            // Reads the catalog and answers on a later frame, as a store does.
            public void InitAgain()
            {
                var products = new List<Product>();
                TextAsset catalog = Resources.Load<TextAsset>("IAPProductCatalog");
                if (catalog != null)
                {
                    foreach (JsonElement item in JsonDocument.Parse(catalog.text).RootElement.GetProperty("products").EnumerateArray())
                    {
                        products.Add(ReadProduct(item));
                    }
                }
                EngineLoop.Post(() =>
                {
                    StoreController = products.Count == 0 ? null : new Store { products = new ProductCollection { all = products.ToArray() } };
                    onPurchaseEvent.Invoke(products.Count == 0 ? PurchaseEvent.PurchaseFailure : PurchaseEvent.PurchaseSuccess, products.Count == 0 ? "NoProductsAvailable" : string.Empty);
                });
            }

            // A catalog entry: its id, its Google Play id, and the price set for Google Play.
            private static Product ReadProduct(JsonElement item)
            {
                string id = item.GetProperty("id").GetString();
                string storeId = id;
                foreach (JsonElement store in item.GetProperty("storeIDs").EnumerateArray())
                {
                    if (store.GetProperty("store").GetString() == "GooglePlay")
                    {
                        storeId = store.GetProperty("id").GetString();
                    }
                }
                decimal price = item.TryGetProperty("googlePrice", out JsonElement p) ? p.GetProperty("num").GetDecimal() : 0m;
                return new Product
                {
                    definition = new ProductDefinition { id = id, storeSpecificId = storeId },
                    metadata = new ProductMetadata { localizedPrice = price, localizedPriceString = price.ToString("C", CultureInfo.GetCultureInfo("en-US")) }
                };
            }

            public string GetStoreID(string productId)
            {
                Product product = GetProduct(productId);
                return product != null ? product.definition.storeSpecificId : productId;
            }

            private Product GetProduct(string productId)
            {
                return StoreController == null ? null : System.Array.Find(StoreController.products.all, p => p.definition.id == productId);
            }

            // The purchase answers on a later frame: paid with the receipt a test set, otherwise declined.
            internal void InitiatePurchase(IAPButton button)
            {
                if (StoreController == null)
                {
                    Debug.LogError("Purchase failed because Purchasing was not initialized correctly");
                    return;
                }
                Product product = GetProduct(button.productId);
                string receipt = PaidReceipt;
                PaidReceipt = null;
                EngineLoop.Post(() =>
                {
                    if (product == null)
                    {
                        button.onPurchaseFailed?.Invoke(new Product { definition = new ProductDefinition { id = button.productId, storeSpecificId = button.productId } }, PurchaseFailureReason.ProductUnavailable);
                    }
                    else if (receipt == null)
                    {
                        button.onPurchaseFailed?.Invoke(product, PurchaseFailureReason.PaymentDeclined);
                    }
                    else
                    {
                        product.receipt = receipt;
                        button.onPurchaseComplete?.Invoke(product);
                    }
                });
            }
        }
    }
}
