// Stands in for Unity IAP (UnityEngine.Purchasing): always unpaid; Initialize fails as PurchasingUnavailable on the next frame; only StandInStore.CompleteForTest makes a purchase succeed.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }
    public enum FakeStoreUIMode { Default, StandardUser, DeveloperUser }

    public interface IStoreExtension { }
    public interface IAppleExtensions : IStoreExtension { void RestoreTransactions(Action<bool> callback); }
    public interface IExtensionProvider { T GetExtension<T>() where T : IStoreExtension; }
    public interface IPurchasingModule { }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
        void InitiatePurchase(string productId);
        void ConfirmPendingPurchase(Product product);
    }

    public interface IStoreListener
    {
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
    }

    public class ProductDefinition
    {
        public ProductDefinition(string id, string storeSpecificId, ProductType type) { this.id = id; this.storeSpecificId = storeSpecificId ?? id; this.type = type; }
        public ProductDefinition(string id, ProductType type) : this(id, null, type) { }
        public string id { get; }
        public string storeSpecificId { get; }
        public ProductType type { get; }
    }

    public class Product
    {
        public Product(ProductDefinition definition) { this.definition = definition; }
        public ProductDefinition definition { get; }
        public bool availableToPurchase { get; internal set; }
        public bool hasReceipt => receipt != null;
        public string receipt { get; internal set; }
        public string transactionID { get; internal set; }
    }

    public class ProductCollection
    {
        readonly List<Product> list;
        public ProductCollection(IEnumerable<Product> products) { list = products.ToList(); }
        public Product WithID(string id) => list.FirstOrDefault(p => p.definition.id == id);
        public Product[] all => list.ToArray();
        public HashSet<Product> set => new HashSet<Product>(list);
    }

    public class PurchaseEventArgs
    {
        public PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }
        public Product purchasedProduct { get; }
    }

    public class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        readonly Dictionary<string, string> byStore = new Dictionary<string, string>();
        public void Add(string id, params string[] stores) { foreach (var s in stores) byStore[s] = id; }
        public IEnumerator<KeyValuePair<string, string>> GetEnumerator() => byStore.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        static readonly StandardPurchasingModule instance = new StandardPurchasingModule();
        public static StandardPurchasingModule Instance() => instance;
        /// <summary>
        /// Setting this changes nothing in the stub; in Unity IAP it selects which fake store
        /// dialog the editor shows.
        /// </summary>
        public FakeStoreUIMode useFakeStoreUIMode { get; set; }
    }

    public class ConfigurationBuilder
    {
        ConfigurationBuilder() { }
        /// <summary>
        /// Both module arguments are ignored in this stub, whereas Unity IAP's
        /// ConfigurationBuilder.Instance builds its configuration around the module it is given.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) => new ConfigurationBuilder();
        public HashSet<ProductDefinition> products { get; } = new HashSet<ProductDefinition>();
        public ConfigurationBuilder AddProduct(string id, ProductType type) { products.Add(new ProductDefinition(id, type)); return this; }
        /// <summary>
        /// The storeIDs argument is dropped, so storeSpecificId here is always the plain id; in
        /// Unity IAP these IDs give the product its store-specific identifier.
        /// </summary>
        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs) { products.Add(new ProductDefinition(id, type)); return this; }
    }

    public static class UnityPurchasing
    {
        /// <summary>No store here: the listener's OnInitializeFailed(PurchasingUnavailable) runs at the start of the next frame.</summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            // The builder and its products are never read here, unlike Unity IAP, which requests
            // those products from the store and calls OnInitialized when that succeeds.
            FrameLoop.Post(() => listener.OnInitializeFailed(InitializationFailureReason.PurchasingUnavailable));
        }
    }

    public class StoreID
    {
        public StoreID(string store, string id) { this.store = store; this.id = id; }
        public string store;
        public string id;
    }

    public class ProductCatalogItem
    {
        public string id;
        public ProductType type;
        readonly List<StoreID> storeIDs = new List<StoreID>();
        public ICollection<StoreID> allStoreIDs => storeIDs;
    }

    /// <summary>The IAP catalog: JSON {"products":[{"id","type","storeIDs":[{"store","id"}]}]}.</summary>
    public class ProductCatalog
    {
        readonly List<ProductCatalogItem> products = new List<ProductCatalogItem>();
        public ICollection<ProductCatalogItem> allProducts => products;

        /// <summary>There is no catalog in Resources here: an empty catalog.</summary>
        public static ProductCatalog LoadDefaultCatalog() => new ProductCatalog();

        public static ProductCatalog FromTextAsset(TextAsset asset)
        {
            var catalog = new ProductCatalog();
            if (asset == null || string.IsNullOrWhiteSpace(asset.text)) return catalog;
            using var doc = JsonDocument.Parse(asset.text);
            if (!doc.RootElement.TryGetProperty("products", out var items) || items.ValueKind != JsonValueKind.Array) return catalog;
            foreach (var p in items.EnumerateArray())
            {
                var item = new ProductCatalogItem { id = p.TryGetProperty("id", out var id) ? id.GetString() : null };
                if (p.TryGetProperty("type", out var t))
                    item.type = t.ValueKind == JsonValueKind.Number ? (ProductType)t.GetInt32() : Enum.TryParse<ProductType>(t.GetString(), true, out var pt) ? pt : ProductType.Consumable;
                if (p.TryGetProperty("storeIDs", out var ids) && ids.ValueKind == JsonValueKind.Array)
                    foreach (var s in ids.EnumerateArray())
                        item.allStoreIDs.Add(new StoreID(s.TryGetProperty("store", out var st) ? st.GetString() : null, s.TryGetProperty("id", out var sid) ? sid.GetString() : null));
                catalog.products.Add(item);
            }
            return catalog;
        }
    }

    /// <summary>Test-only door to the store stand-in. Nothing in the stand-ins calls it.</summary>
    public static class StandInStore
    {
        /// <summary>Test hook: the one way a purchase succeeds: calls listener.ProcessPurchase for productId at once and returns its answer.</summary>
        public static PurchaseProcessingResult CompleteForTest(IStoreListener listener, string productId)
        {
            var product = new Product(new ProductDefinition(productId, ProductType.NonConsumable)) { availableToPurchase = true, receipt = "{\"Store\":\"StandIn\"}", transactionID = Guid.NewGuid().ToString("N") };
            return listener.ProcessPurchase(new PurchaseEventArgs(product));
        }
    }
}
