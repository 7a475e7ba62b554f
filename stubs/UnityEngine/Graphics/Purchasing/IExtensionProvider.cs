// Stand-in for Unity IAP: UnityEngine.Purchasing.IExtensionProvider.
namespace UnityEngine.Purchasing
{
    public interface IExtensionProvider
    {
        T GetExtension<T>();
    }
}
