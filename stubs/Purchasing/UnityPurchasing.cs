// Billing stand-in for Unity IAP: answers unpaid unless a test's own call sets pays, and keeps purchases pending until confirmed.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing.Extension
{
    public interface IPurchasingModule { }
}

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum PurchaseFailureReason { PaymentDeclined }
    public enum InitializationFailureReason { NoProductsAvailable }

    public interface IExtensionProvider { }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(string productId, string payload);
        void ConfirmPendingPurchase(Product product);
    }

    public class ProductDefinition { public string id; }

    public class ProductMetadata
    {
        public string localizedTitle;
        public string localizedPriceString;
        public decimal localizedPrice;
    }

    public class Product
    {
        public ProductDefinition definition;
        public ProductMetadata metadata;
        public string receipt;
    }

    public class ProductCollection
    {
        internal List<Product> all;
        public Product WithID(string id) => all.Find(p => p.definition.id == id);
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct;
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
    }

    public class ConfigurationBuilder
    {
        internal List<string> ids = new List<string>();
        public static ConfigurationBuilder Instance(IPurchasingModule module) => new ConfigurationBuilder();

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            ids.Add(id);
            return this;
        }
    }

    public static class UnityPurchasing
    {
        public static bool pays;
        public static List<Product> pending = new List<Product>();

        /// <summary>
        /// OnInitialized is called synchronously inside Initialize, with null extensions, titles
        /// equal to the ids and no prices. Unity IAP reports initialization later, after the store
        /// returns product details.
        /// </summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            Store store = new Store { listener = listener };
            store.products.all = builder.ids.Select(id => new Product
            {
                definition = new ProductDefinition { id = id },
                metadata = new ProductMetadata { localizedTitle = id }
            }).ToList();
            listener.OnInitialized(store, null);
            foreach (Product p in pending.ToArray()) store.Process(p);
        }

        class Store : IStoreController
        {
            internal IStoreListener listener;
            public ProductCollection products { get; } = new ProductCollection();

            public void InitiatePurchase(string productId, string payload)
            {
                Product p = products.WithID(productId);
                if (!pays)
                {
                    listener.OnPurchaseFailed(p, PurchaseFailureReason.PaymentDeclined);
                    return;
                }
                string json = "{\"productId\":\"" + productId + "\",\"developerPayload\":\"" + payload + "\"}";
                // A Base64 SHA-256 hash of the JSON, not a Google Play RSA signature, so it would
                // not verify against a store public key.
                string signature = Convert.ToBase64String(SHA256.HashData(Encoding.UTF8.GetBytes(json)));
                string data = "{\"json\":\"" + Escape(json) + "\",\"signature\":\"" + signature + "\"}";
                Product bought = new Product { definition = p.definition, metadata = p.metadata };
                bought.receipt = "{\"Store\":\"GooglePlay\",\"TransactionID\":\"" + Guid.NewGuid().ToString("N") + "\",\"Payload\":\"" + Escape(data) + "\"}";
                pending.Add(bought);
                Process(bought);
            }

            internal void Process(Product p)
            {
                if (listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = p }) == PurchaseProcessingResult.Complete)
                    pending.Remove(p);
            }

            public void ConfirmPendingPurchase(Product product) => pending.Remove(product);

            static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\"", "\\\"");
        }
    }
}
