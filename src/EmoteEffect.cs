/*
 * Plays an emote: particles when a ParticleSystem is attached, and always a sound at the object's
 * position.
 */
using UnityEngine;

public class EmoteEffect : MonoBehaviour 
{
    #region Public variables
    public GameSound sound;
    public float duration;
    #endregion


    #region Private variblaes
    private ParticleSystem _particleSystem;
    /// <summary>
    /// Caches the component lookup; while none is found, the lookup is retried on each access.
    /// </summary>
    private ParticleSystem particleSystem { get { if (_particleSystem == null) _particleSystem = GetComponent<ParticleSystem>(); return _particleSystem; } }
    #endregion



    #region Public Methods
    public void Play()
    {
        if (particleSystem != null)
            particleSystem.Play();

        SoundManager.PlaySoundAt(sound, transform.position, 1);
    }
    #endregion
}
