// Stand-in for Unity IAP: UnityEngine.Purchasing.Result (answer of SubscriptionInfo queries).
namespace UnityEngine.Purchasing
{
    public enum Result
    {
        True,
        False,
    }
}
