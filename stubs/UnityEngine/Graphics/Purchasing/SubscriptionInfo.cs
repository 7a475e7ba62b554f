// Stand-in for Unity IAP: UnityEngine.Purchasing.SubscriptionInfo (never subscribed: nothing was paid).
namespace UnityEngine.Purchasing
{
    public class SubscriptionInfo
    {
        internal SubscriptionInfo()
        {
        }

        public Result isSubscribed()
        {
            return Result.False;
        }
    }
}
