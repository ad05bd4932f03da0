// Stand-in for the Unity IAP package's product data (UnityEngine.Purchasing: Product, ProductMetadata; not available
// here): data only, as the store wrapper fills it. Nothing here buys anything or holds a receipt.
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
}
