/*
 * Static sound front end kept across scenes, which looks up clips by GameSound in a serialized
 * list. It plays one-shots and loops through one 2D source, and plays menu music or wind through a
 * second source. Positional sounds are turned into volume-scaled 2D sounds relative to the local
 * player, and StopMenuMusic fades that second source out in Update.
 */
using System.Collections.Generic;
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    [System.Serializable]
    public class GameSoundEntry
    {
        public GameSound gameSound;
        public AudioClip soundClip;
    }

    /// <summary>
    /// Searched in order; the first entry whose gameSound matches wins, and a sound with no entry
    /// plays nothing.
    /// </summary>
    [SerializeField] List<GameSoundEntry> soundDict;

    [SerializeField] AudioSource audioSource2D;
    [SerializeField] AudioSource menuMusic;

    [SerializeField] AudioClip music;
    [SerializeField] AudioClip wind;

    /// <summary>
    /// Set in Awake; the static methods use this one object, so the most recently woken
    /// SoundManager receives every call.
    /// </summary>
    static SoundManager soundManager;

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
        soundManager = this;
    }

    public static void PlaySoundAt(GameSound sound, Vector3 pos, float vol = 1.0f) {
        // A volume of zero or less plays nothing, which also skips the lookup.
        if (vol <= 0) { return; }
        FollowPlayer localPlayer = FollowPlayer.Instance();
        // With a local player present, distance becomes a volume on the 2D source; without one,
        // Unity plays the clip in 3D at pos.
        if (localPlayer != null) {
            PlaySound2D(sound, soundManager.Attenuate(localPlayer.transform.position, pos) * vol);
            return;
        }
        foreach (GameSoundEntry entry in soundManager.soundDict) {
            if (entry.gameSound == sound) {
                AudioSource.PlayClipAtPoint(entry.soundClip, pos, vol);
                return;
            }
        }
    }

    [SerializeField] float attenuationFalloffStart;
    [SerializeField] float attenuationFalloffEnd;
    [SerializeField] AnimationCurve attenuationFalloffCurve;

    float Attenuate(Vector3 listenerPos, Vector3 soundPos) {
        // Only horizontal distance (x and z) counts, so height differences do not lower the
        // volume.
        float dist = Vector2.Distance(new Vector2(listenerPos.x, listenerPos.z), new Vector2(soundPos.x, soundPos.z));
        if (dist < attenuationFalloffStart) {
            return 1.0f;
        }
        if (dist > attenuationFalloffEnd) {
            return 0.0f;
        }
        // Between the two limits the distance is normalized and shaped by the curve; with start 5,
        // end 25 and distance 15 this gives 0.5, and the result is the curve's value at 0.5.
        float lerp = Mathf.InverseLerp(attenuationFalloffStart, attenuationFalloffEnd, dist);
        return attenuationFalloffCurve.Evaluate(lerp);
    }

    public void PlayMenuSound(bool forward)
    {
        if (forward)
        {
            PlaySound2D(GameSound.Menu_Forward, 1.0f);
        }
        else
        {
            PlaySound2D(GameSound.Menu_Back, 1.0f);
        }
    }

    public void PlayMenuError()
    {
        PlaySound2D(GameSound.Menu_Error, 1.0f);
    }

    public static void PlayMenuSoundStatic(bool forward)
    {
        if (soundManager != null)
        {
            soundManager.PlayMenuSound(forward);
        }
    }

    public static void PlaySound2D(GameSound sound, float vol = 1.0f) {
        if (vol <= 0) { return; }
        foreach (GameSoundEntry entry in soundManager.soundDict) {
            if (entry.gameSound == sound) {
                // Clears the loop flag that PlayLoop2D may have left set on the shared source.
                soundManager.audioSource2D.loop = false;
                soundManager.audioSource2D.PlayOneShot(entry.soundClip, vol);
                return;
            }
        }
    }

    /// <summary>
    /// The clip replaces the source's current clip, and the volume set here stays on audioSource2D,
    /// where it also scales later PlaySound2D one-shots.
    /// </summary>
    public static void PlayLoop2D(GameSound sound, float vol = 1.0f) {
        foreach (GameSoundEntry entry in soundManager.soundDict){
            if (entry.gameSound == sound) {
                // PlayOneShot ignores loop, so the clip is played with Play until StopSound2D.
                soundManager.audioSource2D.loop = true;
                soundManager.audioSource2D.clip = entry.soundClip;
                soundManager.audioSource2D.volume = vol;
                soundManager.audioSource2D.Play();
                return;
            }
        }
    }

    public static void StopSound2D() {
        if (soundManager.audioSource2D.isPlaying) {
            soundManager.audioSource2D.Stop();
        }
    }

    /// <summary>
    /// While true, Update lowers menuMusic's volume each frame until it stops.
    /// </summary>
    bool fading;

    /// <summary>
    /// Does not stop at once; it starts the fade that Update carries out.
    /// </summary>
    public static void StopMenuMusic() {
        soundManager.fading = true;
    }

    public static void PlayMenuMusic() {
        // Cancels any fade so the music is not faded out.
        soundManager.fading = false;
        // Music and wind share the menuMusic source, so each call replaces the other's clip; Play
        // is only called when nothing is playing.
        soundManager.menuMusic.clip = soundManager.music;
        if (!soundManager.menuMusic.isPlaying) {
            soundManager.menuMusic.Play();
        }
    }

    public static void PlayWindLoop() {
        soundManager.fading = false;
        soundManager.menuMusic.clip = soundManager.wind;
        if (!soundManager.menuMusic.isPlaying) {
            soundManager.menuMusic.Play();
        }
    }

    void Update() {

        if (fading) {
            // The volume drops 0.05 per second, so a fade that starts at 0.3 takes six seconds.
            menuMusic.volume -= Time.deltaTime * 0.05f;
            if (menuMusic.volume <= 0) {
                menuMusic.Stop();
                // The volume is reset to 0.3 after stopping, so the next PlayMenuMusic or
                // PlayWindLoop is heard again.
                menuMusic.volume = 0.3f;
                fading = false;
            }
        }

    }

}
