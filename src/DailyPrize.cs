/*
 * Handles the daily prize box's feedback: sounds, hide particles, and showing either the ads or
 * the no-ads icon from AdController.noAds, rechecked on Awake and on landing.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DailyPrize : MonoBehaviour
{
	private void Awake()
	{
		this.CheckNoAds();
	}

	public void PlayHideParticles(int hideType)
	{
		// hideType indexes hideParticles directly, so it must fall within the inspector-assigned
		// array.
		this.hideParticles[hideType].Play(true);
	}

	public void CheckNoAds()
	{
		if (AdController.noAds == 0)
		{
			this.iconAds.SetActive(true);
			this.iconNoAds.SetActive(false);
		}
		// A noAds value other than 0 or 1 leaves both icons unchanged.
		if (AdController.noAds == 1)
		{
			this.iconAds.SetActive(false);
			this.iconNoAds.SetActive(true);
		}
	}

	public void PlayLandingSound()
	{
		SoundManager.PlaySound2D(GameSound.Gameplay_ParachuteClose, 1f);
		this.CheckNoAds();
	}

	public void PlayBounceSound(float volume)
	{
		SoundManager.PlaySound2D(GameSound.Gameplay_Grenade_Bounce, volume);
	}

	public void PlayOpenSound()
	{
		SoundManager.PlaySound2D(GameSound.Menu_DailyPrize, 1f);
	}

	public void PlayResetSound()
	{
		SoundManager.PlaySound2D(GameSound.Menu_DailyBoxReset, 1f);
	}

	[SerializeField]
	private ParticleSystem[] hideParticles;

	[SerializeField]
	private GameObject iconAds;

	[SerializeField]
	private GameObject iconNoAds;
}
