// Stand-in for Unity IAP: UnityEngine.Purchasing.PurchaseFailureReason (the stand-in store answers PaymentDeclined).
namespace UnityEngine.Purchasing
{
    public enum PurchaseFailureReason
    {
        PaymentDeclined,
    }
}
