// Stand-in for the Easy Mobile plugin: only its namespace, which Purchaser.cs imports without using anything from it.
namespace EasyMobile
{
    internal static class EasyMobileNamespace
    {
    }
}
