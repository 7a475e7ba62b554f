/*
 * Plays a creature's attack, step, start and death sounds through the sound manager at the
 * object's current position.
 */
using UnityEngine;

public class DinoSounds : MonoBehaviour {
	[SerializeField] public GameSound attackSound;
	[SerializeField] public GameSound stepSound;
	[SerializeField] public GameSound startSound;
	[SerializeField] public GameSound deathSound;

	/// <summary>
	/// Each volume defaults to 1 and is passed unchanged to PlaySoundAt with its sound.
	/// </summary>
	[SerializeField] public float attackVolume = 1f;
	[SerializeField] public float stepVolume = 1f;
	[SerializeField] public float startVolume = 1f;
	[SerializeField] public float deathVolume = 1f;

	public void PlayAttackSound() {
		SoundManager.PlaySoundAt(attackSound, transform.position, attackVolume);
	}

	public void PlayStepSound() {
		SoundManager.PlaySoundAt(stepSound, transform.position, stepVolume);
	}

	public void PlayStartSound() {
		SoundManager.PlaySoundAt(startSound, transform.position, startVolume);
	}

	public void PlayDeathSound() {
		SoundManager.PlaySoundAt(deathSound, transform.position, deathVolume);
	}
}
