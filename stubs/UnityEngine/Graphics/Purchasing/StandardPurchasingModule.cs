// Stand-in for Unity IAP: UnityEngine.Purchasing.StandardPurchasingModule (the platform's store; here the stand-in store).
namespace UnityEngine.Purchasing
{
    public class StandardPurchasingModule : IPurchasingModule
    {
        private StandardPurchasingModule()
        {
        }

        public static StandardPurchasingModule Instance()
        {
            return new StandardPurchasingModule();
        }
    }
}
