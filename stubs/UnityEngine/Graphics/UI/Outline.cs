// Stand-in for Unity: UnityEngine.UI.Outline (a Shadow drawn all around).
namespace UnityEngine.UI
{
    public class Outline : Shadow
    {
    }
}
