// Stand-in for Unity: UnityEngine.Input, its keys only (the device back key is KeyCode.Escape on Android); the host
// presses a key, which is down for the next frame; Engine.Reset lets it go.
namespace UnityEngine
{
    public enum KeyCode
    {
        Escape = 27
    }

    public static class Input
    {
        internal static KeyCode? s_Key;
        private static int s_KeyFrame;

        // Extra for the host: the key goes down in the next frame.
        public static void PressKey(KeyCode key)
        {
            s_Key = key;
            s_KeyFrame = Engine.s_Frame + 1;
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return s_Key == key && s_KeyFrame == Engine.s_Frame;
        }
    }
}
