// Stand-in for Unity IAP: UnityEngine.Purchasing.ProductMetadata (the store's price text for a product).
namespace UnityEngine.Purchasing
{
    public class ProductMetadata
    {
        public string localizedPriceString { get; }

        internal ProductMetadata(string localizedPriceString)
        {
            this.localizedPriceString = localizedPriceString;
        }
    }
}
