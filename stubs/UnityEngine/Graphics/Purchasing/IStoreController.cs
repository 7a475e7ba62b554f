// Stand-in for Unity IAP: UnityEngine.Purchasing.IStoreController.
namespace UnityEngine.Purchasing
{
    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }
}
