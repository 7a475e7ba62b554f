// Stand-in for Unity IAP: UnityEngine.Purchasing.InitializationFailureReason (the stand-in store never fails).
namespace UnityEngine.Purchasing
{
    public enum InitializationFailureReason
    {
    }
}
