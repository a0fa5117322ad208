// Headless stand-in for Unity IAP (UnityEngine.Purchasing): a product as the store describes it; it holds a receipt only once the store has sold it.
namespace UnityEngine.Purchasing
{
    public class ProductDefinition
    {
        public string id;

        public ProductDefinition(string id) { this.id = id; }
    }

    public class ProductMetadata
    {
        public decimal localizedPrice;
        public string isoCurrencyCode;
    }

    public class Product
    {
        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; }
        /// <summary>The store's receipt of a purchase; null while unpaid.</summary>
        public string receipt { get; private set; }
        public bool hasReceipt => receipt != null;
        public bool availableToPurchase { get; internal set; }

        internal void SetReceipt(string value) => receipt = value;

        public Product(ProductDefinition definition, ProductMetadata metadata)
        {
            this.definition = definition;
            this.metadata = metadata;
        }
    }
}
