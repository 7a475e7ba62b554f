// Stand-in for Unity: UnityEngine.AudioListener. Plays nothing; holds the master volume (0 mutes all sound), which
// Engine.Reset sets back to 1 as a new start of the player does.
namespace UnityEngine
{
    public class AudioListener : Behaviour
    {
        public static float volume = 1f;

        static AudioListener()
        {
            Engine.OnReset += () => volume = 1f;
        }
    }
}
