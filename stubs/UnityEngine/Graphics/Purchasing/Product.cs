// Stand-in for Unity IAP: UnityEngine.Purchasing.Product. Every product of the stand-in store is on sale at a fixed
// stand-in price and has never been bought (no receipt).
namespace UnityEngine.Purchasing
{
    public class Product
    {
        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; }
        public bool availableToPurchase { get { return true; } }
        public string receipt { get { return null; } }

        internal Product(ProductDefinition definition)
        {
            this.definition = definition;
            metadata = new ProductMetadata("$0.99");
        }
    }
}
