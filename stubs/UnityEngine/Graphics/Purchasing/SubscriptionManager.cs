// Stand-in for Unity IAP: UnityEngine.Purchasing.SubscriptionManager. No product of the stand-in store has a
// receipt, so no subscription is ever active.
namespace UnityEngine.Purchasing
{
    public class SubscriptionManager
    {
        public SubscriptionManager(Product product, string intro_json)
        {
        }

        public SubscriptionInfo getSubscriptionInfo()
        {
            return new SubscriptionInfo();
        }
    }
}
