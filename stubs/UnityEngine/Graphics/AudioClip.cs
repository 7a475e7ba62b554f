// Stand-in for Unity: UnityEngine.AudioClip (an empty placeholder; no sound is ever played).
namespace UnityEngine
{
    public class AudioClip : Object
    {
    }
}
