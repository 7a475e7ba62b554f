// Stand-in for Unity IAP: UnityEngine.Purchasing.PurchaseEventArgs (the product of a completed purchase).
namespace UnityEngine.Purchasing
{
    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; }

        internal PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }
    }
}
