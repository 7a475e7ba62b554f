/*
 * Runs an impact effect: each time it is enabled it restarts every child particle system and, one
 * frame later, plays its impact sound unless muted. With parentToPlayer set, it follows the parent
 * player every late update and stops its particles once that player is null or not alive. The
 * PreDestroy override stops the particles and clears the player link and mute flag.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ImpactEffect : DestroyAfter
{
    [SerializeField] private GameObject visual;
    [HideInInspector] public NetworkedPlayer parent;
    [SerializeField] public bool parentToPlayer;
    private bool playingParticles = false;
    [HideInInspector] public bool muted = false;

    // Editor
    [SerializeField] public GameSound impactSound = GameSound.Menu_Error;
    public float impactVolume = 1f;


    private ParticleSystem[] _particleSystems;
    /// <summary>
    /// Child particle systems, inactive ones included, are looked up on first use and then cached.
    /// </summary>
    private ParticleSystem[] particleSystems {
        get {
            if (_particleSystems == null) {
                _particleSystems = GetComponentsInChildren<ParticleSystem>(true);
            }
            return _particleSystems;
        }
    }

    public void Impact(bool render)
    {
        if (visual != null) {
            visual.SetActive(render);
        }
    }

    private void OnEnable()
    {
        foreach (ParticleSystem p in particleSystems) {
            p.Play();
        }
        playingParticles = true;
        StartCoroutine(PlaySound());
    }

    IEnumerator PlaySound()
    {
        // Waiting one frame lets a caller set muted after enabling the object but before the sound
        // plays.
        yield return null;
        if (!muted) {
            SoundManager.PlaySoundAt(impactSound, transform.position, impactVolume);
        }
        // muted silences only one enable's sound; clearing it lets the next enable play again.
        muted = false;
    }

    protected override void PreDestroy()
    {
        muted = false;
        foreach (ParticleSystem p in particleSystems) {
            p.Stop();
        }
        playingParticles = false;
        parent = null;
    }

    private void LateUpdate()
    {
        if (parentToPlayer)
        {
            if (parent != null && parent.IsAlive())
            {
                transform.position = parent.transform.position;
            }
            else if (playingParticles)
            {
                foreach (ParticleSystem p in particleSystems) {
                    p.Stop();
                }
                // Cleared so the Stop calls run once, not every frame, after the player is lost.
                playingParticles = false;
            }
        }
    }
    
}
