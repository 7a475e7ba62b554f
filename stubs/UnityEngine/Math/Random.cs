// Stand-in for Unity: UnityEngine.Random (xorshift128), seeded from the clock once at start as Unity's is (Engine.Reset
// leaves it); InitState makes a run repeat exactly, and state saves and restores it.
namespace UnityEngine
{
    public static class Random
    {
        private static uint s0, s1, s2, s3;

        public struct State
        {
            internal uint s0, s1, s2, s3;
        }

        // The whole generator state, to put back after seeded draws.
        public static State state
        {
            get { return new State { s0 = s0, s1 = s1, s2 = s2, s3 = s3 }; }
            set { s0 = value.s0; s1 = value.s1; s2 = value.s2; s3 = value.s3; }
        }

        static Random()
        {
            InitState((int)System.DateTime.Now.Ticks);
        }

        public static void InitState(int seed)
        {
            ulong z = (uint)seed;
            s0 = Mix(ref z);
            s1 = Mix(ref z);
            s2 = Mix(ref z);
            s3 = Mix(ref z);
            if ((s0 | s1 | s2 | s3) == 0)
            {
                s3 = 1;
            }
        }

        // Uniform in [0, 1], both ends included.
        public static float value => (Next() >> 9) / 8388607f;

        // Uniform in [min, max], both ends included.
        public static float Range(float min, float max)
        {
            float t = value;
            return (float)(min + ((double)max - min) * t);
        }

        // Uniform in [min, max); min when max <= min.
        public static int Range(int min, int max)
        {
            if (max <= min)
            {
                return min;
            }
            ulong span = (ulong)((long)max - min);
            return (int)(min + (long)((Next() * span) >> 32));
        }

        private static uint Next()
        {
            uint t = s0 ^ (s0 << 11);
            s0 = s1;
            s1 = s2;
            s2 = s3;
            s3 = s3 ^ (s3 >> 19) ^ t ^ (t >> 8);
            return s3;
        }

        // splitmix64 step, used only to spread the seed over the state words.
        private static uint Mix(ref ulong z)
        {
            z += 0x9E3779B97F4A7C15UL;
            ulong r = z;
            r = (r ^ (r >> 30)) * 0xBF58476D1CE4E5B9UL;
            r = (r ^ (r >> 27)) * 0x94D049BB133111EBUL;
            return (uint)((r ^ (r >> 31)) >> 32);
        }
    }
}
