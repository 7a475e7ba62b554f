// Stand-in for Unity: the UnityEngine.Networking and UnityEngine.Assertions namespaces, imported by the game but unused.
namespace UnityEngine.Networking
{
    internal static class NamespaceMarker
    {
    }
}

namespace UnityEngine.Assertions
{
    internal static class NamespaceMarker
    {
    }
}
