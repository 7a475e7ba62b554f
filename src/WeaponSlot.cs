/*
 * Drives a HUD weapon slot. Populate shows the carried weapon's thumbnail and rarity background.
 * SetComparison shows a pickup beside it, with arrows comparing damage and rate of fire.
 * UpdateAmmo refreshes the ammo count and its fill, and the flicker methods briefly show status
 * images. Populate and SetComparison each build a temporary weapon from a descriptor only to read
 * its thumbnail, then return it to the pool. currentDescriptor, set by Populate, is the baseline
 * for comparisons. currentComparisonPickup is the only pickup SelectComparedWeapon will request.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class WeaponSlot : MonoBehaviour
{
	[SerializeField]
	private Image selectedThumbnail;

	[SerializeField]
	private Image comparisonThumbnail;

	[SerializeField]
	private RectTransform centerTransform;

	[SerializeField]
	private RectTransform weaponParentTransform;

	[SerializeField]
	private RectTransform scalerTransform;

	[SerializeField]
	private RectTransform leftLimit;

	[SerializeField]
	private RectTransform rightLimit;

	[SerializeField]
	private RectTransform bottomLimit;

	[SerializeField]
	private RectTransform topLimit;

	[SerializeField]
	private Color[] rarityColors;

	[SerializeField]
	private Color[] rarityColors_outline;

	[SerializeField]
	private Image backgroundImage;

	[SerializeField]
	private RectTransform comparisonCenterTransform;

	[SerializeField]
	private RectTransform comparisonGunParentTransform;

	[SerializeField]
	private RectTransform comparisonScalerTransform;

	[SerializeField]
	private RectTransform comparisonLeftLimit;

	[SerializeField]
	private RectTransform comparisonRightLimit;

	[SerializeField]
	private RectTransform comparisonBottomLimit;

	[SerializeField]
	private RectTransform comparisonTopLimit;

	[SerializeField]
	private Image comparisonBackgroundImage;

	[SerializeField]
	private Image[] damageStatImages;

	[SerializeField]
	private Image[] rateOfFireStatImages;

	[SerializeField]
	private Image[] accuracyStatImages;

	[SerializeField]
	private Image[] capacityStatImages;

	[SerializeField]
	private CanvasGroup flash;

	[SerializeField]
	private Text ammoText;

	[SerializeField]
	private Text ammoText_plus;

	[SerializeField]
	private Image currentAmmo;

	[SerializeField]
	private LayoutElement comparisonAmmoBar;

	[SerializeField]
	private Text comparisonAmmoText;

	[SerializeField]
	private GameObject ammoStripMaskObj;

	[SerializeField]
	private Image moreAmmo;

	[SerializeField]
	private Image fullAmmo;

	[SerializeField]
	private Image dryFire;

	[SerializeField]
	private Image noGunNoAmmo;

	[SerializeField]
	private Animator radialAnimator;

	public float ammoMax = 350f;

	public float ammoMin = 150f;

	public float ammoMinWidth = 80f;

	private float ammoMaxWidth = 185f;

	/// <summary>
	/// Stays null until Populate succeeds. Until then, SetComparison compares against negative
	/// infinity.
	/// </summary>
	private Weapon.WeaponDescriptor currentDescriptor;

	[HideInInspector]
	public WeaponPickup currentComparisonPickup;

	private Animator[] animators;

	private Job dryFireJob;

	private void Awake()
	{
		// Animators are gathered once here, so any added under this object later are not toggled
		// by SetComparison.
		this.animators = base.GetComponentsInChildren<Animator>();
		if (this.ammoStripMaskObj != null)
		{
			this.ammoStripMaskObj.SetActive(false);
		}
	}

	public void Populate(Weapon.WeaponDescriptor withDescriptor, bool alreadyCarrying)
	{
		// If no weapon can be created, nothing changes, and currentDescriptor keeps the earlier
		// value.
		Weapon weapon = Weapon.CreateFromDescriptor(withDescriptor);
		if (weapon != null)
		{
			this.backgroundImage.gameObject.SetActive(true);
			if (this.radialAnimator != null && this.radialAnimator.GetCurrentAnimatorStateInfo(0).IsName("RadialFull"))
			{
				this.radialAnimator.SetTrigger("Clear");
			}
			if (!alreadyCarrying)
			{
				// Update fades the flash back out from 1. The sound only plays once the local
				// player has spawned.
				this.flash.alpha = 1f;
				if (NetworkedPlayer.myPlayer != null && NetworkedPlayer.myPlayer.hasSpawned)
				{
					SoundManager.PlaySound2D(GameSound.Gameplay_Equip_Weapon, 1f);
				}
			}
			foreach (Weapon oldWeapon in this.weaponParentTransform.GetComponentsInChildren<Weapon>())
			{
				oldWeapon.Recycle();
			}
			foreach (LaserPointer laserPointer in weapon.GetComponentsInChildren<LaserPointer>())
			{
				laserPointer.Hide();
			}
			foreach (ParticleSystem particleSystem in weapon.GetComponentsInChildren<ParticleSystem>())
			{
				particleSystem.Stop();
			}
			// A rarity index past the end of the array keeps the previous background colour.
			if ((int)withDescriptor.rarity < this.rarityColors.Length)
			{
				this.backgroundImage.color = this.rarityColors[(int)withDescriptor.rarity];
			}
			this.selectedThumbnail.sprite = weapon.thumbnailImg;
			this.selectedThumbnail.color = Color.white;
			// A melee weapon has no ammo to count; a gun's count comes back with UpdateAmmo.
			this.ammoText.gameObject.SetActive(withDescriptor.type != Weapon.Type.MELEE);
			// The instance was needed only for its thumbnail, and it goes back to the pool right
			// away.
			ObjectPoolManager.DestroyPooled(weapon.gameObject);
			this.currentDescriptor = withDescriptor;
		}
	}

	/// <summary>
	/// A null pickup, or one without a descriptor, hides the comparison and is stored as null, so
	/// the next valid pickup after either sets "Active" again.
	/// </summary>
	public void SetComparison(WeaponPickup forPickup)
	{
		Weapon weapon = null;
		if (forPickup != null && forPickup.gunDescriptor != null)
		{
			weapon = Weapon.CreateFromDescriptor(forPickup.gunDescriptor);
		}
		if (weapon != null)
		{
			// "Active" is set only when moving from no comparison to a comparison, because a
			// non-null stored pickup means the animators are already active.
			if (this.currentComparisonPickup == null)
			{
				foreach (Animator animator in this.animators)
				{
					animator.SetBool("Active", true);
				}
			}
			this.PurgeComparisonContents();
			foreach (LaserPointer laserPointer in weapon.GetComponentsInChildren<LaserPointer>())
			{
				laserPointer.Hide();
			}
			foreach (ParticleSystem particleSystem in weapon.GetComponentsInChildren<ParticleSystem>())
			{
				particleSystem.Stop();
			}
			if ((int)forPickup.gunDescriptor.rarity < this.rarityColors.Length)
			{
				this.comparisonBackgroundImage.color = this.rarityColors[(int)forPickup.gunDescriptor.rarity];
			}
			this.comparisonThumbnail.sprite = weapon.thumbnailImg;
			this.comparisonThumbnail.color = Color.white;
			ObjectPoolManager.DestroyPooled(weapon.gameObject);
			// With no carried weapon, the old stat is negative infinity, so any pickup stat counts
			// as higher and the first image is shown.
			this.SetStatVisual(this.damageStatImages, (this.currentDescriptor == null) ? float.NegativeInfinity : this.currentDescriptor.damageStat, forPickup.gunDescriptor.damageStat);
			this.SetStatVisual(this.rateOfFireStatImages, (this.currentDescriptor == null) ? float.NegativeInfinity : this.currentDescriptor.rateOfFireStat, forPickup.gunDescriptor.rateOfFireStat);
		}
		else
		{
			foreach (Animator animator in this.animators)
			{
				animator.SetBool("Active", false);
			}
		}
		// Only a pickup that produced a weapon is kept, so a failed pickup clears the comparison.
		this.currentComparisonPickup = (weapon != null) ? forPickup : null;
	}

	public void PurgeComparisonContents()
	{
		foreach (Weapon weapon in this.comparisonGunParentTransform.GetComponentsInChildren<Weapon>())
		{
			weapon.Recycle();
		}
	}

	private void SetStatVisual(Image[] withImages, float oldStat, float newStat)
	{
		// Exactly three images are expected: index 0 for higher, 1 for lower and 2 for equal. For
		// example, old 5 and new 7 enable only index 0, while 7 and 7 enable only index 2.
		if (withImages.Length != 3)
		{
			return;
		}
		if (newStat > oldStat)
		{
			withImages[0].enabled = true;
			withImages[1].enabled = false;
			withImages[2].enabled = false;
		}
		else if (newStat < oldStat)
		{
			withImages[0].enabled = false;
			withImages[1].enabled = true;
			withImages[2].enabled = false;
		}
		else
		{
			withImages[0].enabled = false;
			withImages[1].enabled = false;
			withImages[2].enabled = true;
		}
	}

	public void SelectComparedWeapon(WeaponPickup referencePickup)
	{
		// The pickup is requested only if it is the one being compared. The request goes as a
		// "PickUp" RPC to the master client, carrying the local player's view ID.
		if (this.currentComparisonPickup != null && this.currentComparisonPickup == referencePickup && NetworkedPlayer.myPlayer != null)
		{
			this.currentComparisonPickup.photonView.RPC("PickUp", PhotonTargets.MasterClient, NetworkedPlayer.myPlayer.photonView.viewID);
		}
	}

	private void Update()
	{
		if (this.flash.alpha != 0f)
		{
			// Each frame moves alpha 5·deltaTime of the way to 0. At 60 fps that is about 8% of
			// what remains, so the fade slows as it nears zero.
			this.flash.alpha = Mathf.Lerp(this.flash.alpha, 0f, 5f * Time.deltaTime);
		}
	}

	public void UpdateAmmo(int ammo, int capacity, int bonusCapacity)
	{
		// This shows the count again for a gun, after Populate hid it for a melee weapon.
		if (!this.ammoText.gameObject.activeSelf)
		{
			this.ammoText.gameObject.SetActive(true);
		}
		if (bonusCapacity > 0)
		{
			this.ammoText_plus.gameObject.SetActive(true);
		}
		else
		{
			this.ammoText_plus.gameObject.SetActive(false);
		}
		this.ammoText.text = string.Format("{0}", ammo);
		if (this.currentAmmo != null)
		{
			// Fill is ammo over capacity plus bonus, clamped to 0–1. For example, 15 rounds with
			// capacity 20 and bonus 10 gives 0.5.
			this.currentAmmo.fillAmount = Mathf.InverseLerp(0f, (float)capacity + bonusCapacity, ammo);
		}
		if (this.currentComparisonPickup != null)
		{
			float comparisonCapacity = this.currentComparisonPickup.gunDescriptor.capacity;
		}
	}

	public void GotAmmo()
	{
		// Ammo pickup and refusal also reveal the ammo strip mask while flickering. The no-weapon
		// refusal does not.
		base.StartCoroutine(this.Flicker(this.moreAmmo, this.ammoStripMaskObj));
	}

	public void DeniedAmmo()
	{
		base.StartCoroutine(this.Flicker(this.fullAmmo, this.ammoStripMaskObj));
	}

	public void DeniedAmmoNoWeapon()
	{
		base.StartCoroutine(this.Flicker(this.noGunNoAmmo, null));
	}

	public void DryFired()
	{
		// A new dry-fire flicker starts only when none is running, so rapid dry fires do not
		// stack. The other flickers use StartCoroutine and can overlap.
		if (this.dryFire != null && (this.dryFireJob == null || !this.dryFireJob.running))
		{
			this.dryFireJob = new Job(this.Flicker(this.dryFire, null), true);
		}
	}

	private IEnumerator Flicker(Image flickerImg, GameObject maskObj = null)
	{
		// A null image ends the flicker before the mask is touched, so the mask is neither shown
		// nor hidden.
		if (flickerImg == null)
		{
			yield break;
		}
		if (maskObj != null)
		{
			maskObj.SetActive(true);
		}
		flickerImg.enabled = true;
		yield return Util.WaitForSeconds(0.2f, 0.1f);
		flickerImg.enabled = false;
		if (maskObj != null)
		{
			maskObj.SetActive(false);
		}
	}
}
