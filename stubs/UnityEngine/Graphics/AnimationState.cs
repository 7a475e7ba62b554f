// Stand-in for Unity: UnityEngine.AnimationState (returned by Animation.PlayQueued; the game never reads it).
namespace UnityEngine
{
    public sealed class AnimationState
    {
        internal AnimationState()
        {
        }
    }
}
