// Stand-in for Unity: UnityEngine.Keyframe (a key of an AnimationCurve: time and value; tangents are not kept).
namespace UnityEngine
{
    public struct Keyframe
    {
        public float time;
        public float value;

        public Keyframe(float time, float value)
        {
            this.time = time;
            this.value = value;
        }
    }
}
