// Stand-in for the Unity IAP package (UnityEngine.Purchasing; not available here): the product data (Product,
// ProductMetadata) and a Store that the game's store wrapper lists its products with and buys through. No money
// moves here: every purchase is answered unpaid, and a restore finds no earlier purchase. Only a test's own call may
// change that:
//   Store.testPaymentsSucceed = true   a purchase of a listed product is answered paid
// EngineHost.Reset sets it back to false.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public class ProductMetadata
    {
        public ProductMetadata(string localizedPriceString, string localizedTitle)
        {
            this.localizedPriceString = localizedPriceString;
            this.localizedTitle = localizedTitle;
        }

        public string localizedPriceString { get; }
        public string localizedTitle { get; }
    }

    public class Product
    {
        public Product(ProductMetadata metadata, bool availableToPurchase)
        {
            this.metadata = metadata;
            this.availableToPurchase = availableToPurchase;
        }

        public ProductMetadata metadata { get; }
        public bool availableToPurchase { get; }
    }

    public class Store
    {
        public static bool testPaymentsSucceed;

        private readonly Dictionary<string, Product> m_Products = new Dictionary<string, Product>();

        public void AddProduct(string productId, string localizedTitle, string localizedPriceString) =>
            m_Products[productId] = new Product(new ProductMetadata(localizedPriceString, localizedTitle), true);

        /// <summary>The listed product, or null.</summary>
        public Product WithID(string productId) => m_Products.TryGetValue(productId, out var product) ? product : null;

        /// <summary>Answers whether the purchase was paid.</summary>
        public void Purchase(string productId, Action<bool> onResult) => onResult(testPaymentsSucceed && m_Products.ContainsKey(productId));

        /// <summary>Answers the products restored: none.</summary>
        public void RestoreTransactions(Action<List<string>> onRestored) => onRestored(new List<string>());
    }
}
