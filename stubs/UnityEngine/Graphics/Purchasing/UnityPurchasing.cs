// Stand-in for Unity IAP: UnityEngine.Purchasing.UnityPurchasing. Initialize answers at once with OnInitialized on
// a stand-in store holding the builder's products. Nothing is ever paid, except through TestCompletePurchase.
using System;

namespace UnityEngine.Purchasing
{
    public static class UnityPurchasing
    {
        private static StandInStore s_Store;

        // Stand-in extra: how many restores the store was asked for (each answered with nothing restored).
        public static int RestoresAsked;

        static UnityPurchasing()
        {
            Engine.OnReset += () =>
            {
                s_Store = null;
                RestoresAsked = 0;
            };
        }

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            s_Store = new StandInStore(listener, builder);
            listener.OnInitialized(s_Store, s_Store);
        }

        // Stand-in extra, for tests only: the store delivers a completed purchase of that product to the listener.
        public static PurchaseProcessingResult TestCompletePurchase(string productId)
        {
            Product product = s_Store?.products.WithID(productId);
            if (product == null)
            {
                throw new InvalidOperationException("No initialized store sells " + productId);
            }
            return s_Store.listener.ProcessPurchase(new PurchaseEventArgs(product));
        }
    }
}
