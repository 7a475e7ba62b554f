// Stand-in for Unity: UnityEngine.Time (game clock advanced by Engine.Step at a fixed 1/30 s).
namespace UnityEngine
{
    public static class Time
    {
        public static float time
        {
            get { return (float)Engine.s_Time; }
        }

        public static float deltaTime
        {
            get { return Engine.DeltaTime; }
        }

        public static float smoothDeltaTime
        {
            get { return Engine.DeltaTime; }
        }
    }
}
