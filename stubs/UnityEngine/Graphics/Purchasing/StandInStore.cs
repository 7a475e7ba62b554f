// Stand-in helper (internal) for Unity IAP: the store behind UnityPurchasing. It sells the configured products and
// answers every purchase unpaid (PaymentDeclined) and every restore with nothing restored.
using System;

namespace UnityEngine.Purchasing
{
    internal class StandInStore : IStoreController, IExtensionProvider, IAppleExtensions
    {
        internal readonly IStoreListener listener;

        public ProductCollection products { get; }

        internal StandInStore(IStoreListener listener, ConfigurationBuilder builder)
        {
            this.listener = listener;
            products = new ProductCollection(builder.products.ConvertAll(d => new Product(d)));
        }

        public void InitiatePurchase(Product product)
        {
            listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
        }

        public T GetExtension<T>()
        {
            return this is T extension ? extension : default(T);
        }

        public void RestoreTransactions(Action<bool> callback)
        {
            UnityPurchasing.RestoresAsked++;
            callback(false);
        }
    }
}
