// Stand-in for Unity: UnityEngine.AudioSource (plays nothing; holds its clip, loop flag, volume and whether
// Play was called since the last Stop). PlayOneShot and PlayClipAtPoint leave no trace.
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        private float m_Volume = 1f;

        public AudioClip clip;
        public bool loop;

        public bool isPlaying { get; private set; }

        // Unity clamps the volume to 0..1.
        public float volume
        {
            get { return m_Volume; }
            set { m_Volume = Mathf.Clamp01(value); }
        }

        public void Play()
        {
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
        }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume = 1f)
        {
        }
    }
}
