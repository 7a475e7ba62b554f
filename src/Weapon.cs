/*
 * Turns a weapon prefab's 0–10 inspector stats into a serializable WeaponDescriptor and maps each
 * stat onto a gameplay range for its weapon type. The static Actual* helpers interpolate between
 * per-type min and max constants. GetDescriptor and DescriptorFromJson both fill the descriptor's
 * underscore fields from these helpers, so a stat change only takes effect once one of them runs.
 * CreateFromDescriptor gets a weapon from the factory and attaches a given descriptor.
 * GenerateBonusDescriptor builds a weapon only to read its descriptor and then destroys it. Awake
 * records the layer and attachment sets that IsDefaultAttachment and Recycle later compare
 * against.
 */
using System;
using UnityEngine;

public class Weapon : MonoBehaviour
{
    /// <summary>
    /// Plain serializable data, so JsonUtility can read it in DescriptorFromJson. It holds the raw
    /// stats plus derived values, and a weapon built by CreateFromDescriptor uses it as given.
    /// </summary>
    [Serializable]
    public class WeaponDescriptor
    {
        public string baseId;
        public Rarity rarity;
        public Weapon.Type type;
        public int bursts;
        public float damageStat;
        public float rateOfFireStat;
        public float accuracyStat;
        public int capacity;
        public string[] attachmentIds;
        public GameSound shotSound;
        public float shotVolume = 0.5f;
        public float meleeReachStat;
        public float meleeCloseBreadthStat;
        public float meleeFarBreadthStat;
        /// <summary>
        /// These underscore fields are derived from the stats above by the static Actual* methods.
        /// DescriptorFromJson recomputes them, so any values for them stored in the JSON are
        /// overwritten.
        /// </summary>
        public float _actualDamage;
        public float _actualPeriod;
        public float _actualAngle;
        public float _actualRange;
        public float _actualMeleeReach;
        public float _actualMeleeCloseBreadth;
        public float _actualMeleeFarBreadth;
        public int worldCounterpartId;
        public bool silenced;
        public bool isReward;

        public E_EFFECTTYPE projectileType;
        public float animationDelay;
        public Weapon.Effect effect;
        public string animationTrigger = string.Empty;
        public int spreadShots = 1;
        public E_EFFECTTYPE meleeImpactEffect;
    }

    public enum Effect
    {
        NONE,
        STUN,
        DINO
    }

	/// <summary>
	/// NONE and HEROIC take the default branches of the Actual* methods. That gives them melee
	/// damage and period, zero spread angle and melee shape, and a range of 10.
	/// </summary>
	public enum Type
	{
		MELEE,
		LIGHT,
		HEAVY,
        MEDIUM,
        NONE,
        HEROIC
	}

    [SerializeField]
    public Sprite thumbnailImg;

    [SerializeField]
    private string id;

    [SerializeField]
    public Weapon.Type type;

    [SerializeField]
    public Rarity rarity;

    [SerializeField]
    private string[] attachmentBlackList;

    [SerializeField]
    private string[] attachmentWhiteList;

    [SerializeField]
    private ParticleSystem menuMuzzle;

    /// <summary>
    /// Every 0–10 stat goes through Mathf.InverseLerp(0, 10), which clamps, so values outside this
    /// range behave like its ends.
    /// </summary>
    [SerializeField]
	[Range(0, 10)]
	public float baseDamageStat;

	[SerializeField]
	[Range(0, 10)]
	public float baseRateOfFireStat;

	[SerializeField]
	[Range(0, 10)]
	public float baseAccuracyStat;

    [SerializeField]
    [Range(0, 200)]
    public int baseCapacity;

    [SerializeField]
    [Range(0, 10)]
    public float baseMeleeReachStat;
    [SerializeField]
    [Range(0, 10)]
    public float baseMeleeCloseBreadthStat;
    [SerializeField]
    [Range(0, 10)]
    public float baseMeleeFarBreadthStat;
    /// <summary>
    /// Must be at least 1, because Dps and BurstPeriod take the shot number modulo bursts, and an
    /// integer modulo zero throws.
    /// </summary>
    [SerializeField]
    public int bursts = 1;
    public float fireVolume = 0.5f;

    [SerializeField]
    private GameSound fireSound;

    [SerializeField]
    private GameSound fireSound_Silenced;

    [SerializeField]
    public E_EFFECTTYPE projectileType;

    [SerializeField]
    public string animationTrigger = string.Empty;

    [SerializeField]
    public float animationDelay;

    [SerializeField]
    public Weapon.Effect effect;

    [SerializeField]
    public int spreadShots = 1;

    [SerializeField]
    public E_EFFECTTYPE meleeImpactEffect;

    [SerializeField]
    private GameObject consumableObject;

    [SerializeField]
    private MeleeWeaponTrail trail;

    [SerializeField]
    private GameObject icon;

    [SerializeField]
    public bool needsAnimatorRebind;

    [HideInInspector]
    public Weapon.WeaponDescriptor descriptor;

    public static Weapon.WeaponDescriptor defaultDescriptor;

    private float damage;
    private float rateOfFire;
    private float accuracy;
    private float capacity;

    /// <summary>
    /// Each pair bounds the per-shot damage that ActualDamage interpolates for a type; MELEE, NONE
    /// and HEROIC share the melee pair.
    /// </summary>
    private const float minMeleeDamage = 0.1f;
    private const float maxMeleeDamage = 0.6f;

    private const float minLightDamage = 0.07f;
    private const float maxLightDamage = 0.3f;

    private const float minMediumDamage = 0.04f;
    private const float maxMediumDamage = 0.38f;

    private const float minHeavyDamage = 0.1f;
    private const float maxHeavyDamage = 0.5f;

    /// <summary>
    /// ActualPeriod interpolates from max to min, so a higher rate-of-fire stat gives a shorter
    /// period between shots.
    /// </summary>
    private const float minMeleePeriod = 0.30f;
    private const float maxMeleePeriod = 1.0f;

    private const float minLightPeriod = 0.24f;
    private const float maxLightPeriod = 0.80f;

    private const float minMediumPeriod = 0.12f;
    private const float maxMediumPeriod = 0.8f;

    private const float minHeavyPeriod = 0.2f;
    private const float maxHeavyPeriod = 1.0f;

    /// <summary>
    /// ActualAngle also runs from max to min, so a higher accuracy stat narrows the angle; for
    /// example, LIGHT at stat 10 gives 0 degrees.
    /// </summary>
    private const float minLightAngle = 0.0f;
    private const float maxLightAngle = 12.0f;

    private const float minMediumAngle = 5.0f;
    private const float maxMediumAngle = 18.0f;

    private const float minHeavyAngle = 2.0f;
    private const float maxHeavyAngle = 8.0f;

    private const float minMeleeReach = 1f;
    private const float maxMeleeReach = 2.5f;
    private const float minMeleeCloseBreadth = 0.5f;
    private const float maxMeleeCloseBreadth = 1.5f;
    private const float minMeleeFarBreadth = 0.5f;
    private const float maxMeleeFarBreadth = 2.5f;

    /// <summary>
    /// Recorded in Awake and reapplied to the whole hierarchy by CreateFromDescriptor.
    /// </summary>
    private int defaultLayer;
    /// <summary>
    /// Holds only the attachments that were active when Awake ran; IsDefaultAttachment tests
    /// against this set.
    /// </summary>
    private GunAttachment[] defaultAttachments;
    private GunAttachment[] prefabAttachments;

    // we can cache these,
    // since they'll all be inside the weapon root
    private ClothingPart[] _clothingParts;

    /// <summary>
    /// The array is searched once, including inactive parts. Parts that RigClothing later moves
    /// under another transform stay in the cache, which is how Recycle and HideClothingParts still
    /// reach them.
    /// </summary>
    private ClothingPart[] clothingParts
    {
        get
        {
            if (_clothingParts == null)
            {
                _clothingParts = GetComponentsInChildren<ClothingPart>(true);
            }
            return _clothingParts;
        }
    }

    // don't search for an animator component until we need one
    private bool gotAnimator;

    private Animator _animator;

    /// <summary>
    /// After the first access the search isn't repeated, even if no Animator was found, because
    /// gotAnimator is set either way.
    /// </summary>
    private Animator animator
    {
        get
        {
            if (_animator == null && !gotAnimator)
            {
                _animator = GetComponentInChildren<Animator>();
            }
            gotAnimator = true;
            return _animator;
        }
    }

	/// <summary>
	/// Does nothing on weapons without an Animator in their children; otherwise it sets the "Fire"
	/// trigger.
	/// </summary>
	public void Animate() {
        if (animator != null)
        {
            animator.SetTrigger("Fire");
        }
	}

    /// <summary>
    /// Calls SetActive only when the object's own active state differs from the request.
    /// </summary>
    public void ShowConsumableObject(bool show)
    {
        if (consumableObject != null && consumableObject.activeSelf != show)
        {
            consumableObject.SetActive(show);
        }
    }

	/// <summary>
	/// MELEE always gets 85 degrees about X, whatever its id. Other types get a rotation only for
	/// the listed ids, and identity otherwise.
	/// </summary>
	public Quaternion SlotRotation() {
		if (type == Weapon.Type.MELEE) {
			return Quaternion.Euler (85, 0, 0);
		} else {
			switch (id) {
			case "boomerang":
				return Quaternion.Euler (45, 0, 0);
			case "throwingSpear":
			case "throwingKnife":
				return Quaternion.Euler (265, 0, 0);
			case "crossbow":
                return Quaternion.Euler (0, 25, 0);
			default:
				break;
			}
		}
		return Quaternion.identity;
	}

    /// <summary>
    /// Returns menuMuzzle even when no position was given, and returns null when the weapon has no
    /// menu muzzle.
    /// </summary>
    public ParticleSystem MoveMuzzle(Transform newPosition)
    {
        if (newPosition != null && menuMuzzle != null)
            menuMuzzle.transform.position = newPosition.position;
        return menuMuzzle;
    }

    /// <summary>
    /// Estimates damage per second by simulating 10 seconds of firing with the base stats, burst
    /// timing included. Damage is added before each wait, so a shot lands at time zero. For
    /// example, HEAVY at stats 0 has period 1.0 and damage 0.1, giving 10 shots over 10 seconds, so
    /// the result is 0.1.
    /// </summary>
    public float Dps()
    {
        float basePeriod = ActualPeriod(baseRateOfFireStat, type);
        float actualDamage = ActualDamage(baseDamageStat, type, bursts);

        // The factor of 5 applies only in this estimate; ActualDamage and the descriptor's damage
        // don't include it.
        if (type == Type.MEDIUM) actualDamage *= 5.0f;

        int shotNum = 0;
        float elapsedSeconds = 0f;
        float damageDone = 0f;

        // The last shot fires while the elapsed time is still under 10, even if its wait runs past
        // 10.
        while (elapsedSeconds < 10f)
        {
            damageDone += actualDamage;
            elapsedSeconds += BurstPeriod(basePeriod, type, bursts, shotNum);
            shotNum++;
            // Wraps the counter so BurstPeriod sees the position within the current burst.
            shotNum %= bursts;
        }

        return damageDone / 10f;
    }

    /// <summary>
    /// These three melee helpers return non-zero only for MELEE. For example, a reach stat of 5
    /// gives Lerp(1, 2.5, 0.5) = 1.75.
    /// </summary>
    public static float ActualMeleeReach(float meleeReachStat, Weapon.Type forType)
    {
        switch (forType)
        {
            case Weapon.Type.MELEE: return Mathf.Lerp(minMeleeReach, maxMeleeReach, Mathf.InverseLerp(0f, 10f, meleeReachStat));
        }
        return 0f;
    }

    public static float ActualMeleeCloseBreadth(float meleeBreadthStat, Weapon.Type forType)
    {
        switch (forType)
        {
            case Weapon.Type.MELEE: return Mathf.Lerp(minMeleeCloseBreadth, maxMeleeCloseBreadth, Mathf.InverseLerp(0f, 10f, meleeBreadthStat));
        }
        return 0f;
    }

    public static float ActualMeleeFarBreadth(float meleeBreadthStat, Weapon.Type forType)
    {
        switch (forType)
        {
            case Weapon.Type.MELEE: return Mathf.Lerp(minMeleeFarBreadth, maxMeleeFarBreadth, Mathf.InverseLerp(0f, 10f, meleeBreadthStat));
        }
        return 0f;
    }

    /// <summary>
    /// MELEE, NONE and HEROIC fall to the default melee range. For example, MEDIUM at stat 5 gives
    /// 0.04 + 0.34 × 0.5 = 0.21.
    /// </summary>
    public static float ActualDamage(float damageStat, Weapon.Type forType, int bursts)
    {
        float burstDamage = 0f;

        switch (forType)
        {
            case Type.HEAVY: burstDamage = Mathf.Lerp(minHeavyDamage, maxHeavyDamage, Mathf.InverseLerp(0f, 10f, damageStat));
                break;
            case Type.MEDIUM: burstDamage = Mathf.Lerp(minMediumDamage, maxMediumDamage, Mathf.InverseLerp(0f, 10f, damageStat));
                break;
            case Type.LIGHT: burstDamage = Mathf.Lerp(minLightDamage, maxLightDamage, Mathf.InverseLerp(0f, 10f, damageStat));
                break;
            default: burstDamage = Mathf.Lerp(minMeleeDamage, maxMeleeDamage, Mathf.InverseLerp(0f, 10f, damageStat));
                break;
        }
        return burstDamage;
    }

    /// <summary>
    /// Returns the wait after shot shotNum of a burst; any running count works, since it is reduced
    /// modulo bursts first.
    /// </summary>
    public static float BurstPeriod(float basePeriod, Weapon.Type forType, int bursts, int shotNum)
    {
        shotNum %= bursts;
        float actualShotPeriod = basePeriod;

        // A single-shot weapon always waits basePeriod. In bursts, MELEE and MEDIUM wait
        // basePeriod after the first shot and a short gap after the others; for example, base 0.8
        // with bursts 4 gives 0.8, 0.1, 0.1, 0.1. Other types wait five periods after the first
        // shot; for example, base 0.24 with bursts 3 gives 1.2, 0.24, 0.24.
        if (bursts > 1)
        {
            switch (forType)
            {
                case Weapon.Type.MELEE:
                case Weapon.Type.MEDIUM: actualShotPeriod = shotNum > 0 ? (0.5f * basePeriod / bursts) : basePeriod;
                    break;

                case Weapon.Type.LIGHT: actualShotPeriod = shotNum > 0 ? (basePeriod) : (basePeriod * 5);
                    break;

                default: actualShotPeriod = shotNum > 0 ? (basePeriod) : (basePeriod * 5);
                    break;
            }
        }
        return actualShotPeriod;
    }

    /// <summary>
    /// Example: HEAVY at stat 5 gives Lerp(1.0, 0.2, 0.5) = 0.6 seconds. MELEE, NONE and HEROIC use
    /// the melee pair.
    /// </summary>
    public static float ActualPeriod(float rateOfFireStat, Weapon.Type forType)
    {
        switch (forType)
        {
            case Weapon.Type.HEAVY: return Mathf.Lerp(maxHeavyPeriod, minHeavyPeriod, Mathf.InverseLerp(0f, 10f, rateOfFireStat));
            case Weapon.Type.MEDIUM: return Mathf.Lerp(maxMediumPeriod, minMediumPeriod, Mathf.InverseLerp(0f, 10f, rateOfFireStat));
            case Weapon.Type.LIGHT: return Mathf.Lerp(maxLightPeriod, minLightPeriod, Mathf.InverseLerp(0f, 10f, rateOfFireStat));
        }
        return Mathf.Lerp(maxMeleePeriod, minMeleePeriod, Mathf.InverseLerp(0f, 10f, rateOfFireStat));
    }

    /// <summary>
    /// MELEE, NONE and HEROIC always get 0 degrees.
    /// </summary>
    public static float ActualAngle(float accuracyStat, Weapon.Type forType)
    {
        switch (forType)
        {
            case Weapon.Type.HEAVY: return Mathf.Lerp(maxHeavyAngle, minHeavyAngle, Mathf.InverseLerp(0f, 10f, accuracyStat));
            case Weapon.Type.MEDIUM: return Mathf.Lerp(maxMediumAngle, minMediumAngle, Mathf.InverseLerp(0f, 10f, accuracyStat));
            case Weapon.Type.LIGHT: return Mathf.Lerp(maxLightAngle, minLightAngle, Mathf.InverseLerp(0f, 10f, accuracyStat));
        }
        return 0f;
    }

    /// <summary>
    /// LerpUnclamped lets stats above 10 keep growing the bonuses; for example, stat 20 gives an
    /// SMG bonus of 100. Stat 1 gives an SMG bonus of 5, and a shotgun bonus of 0.4, which rounds
    /// to 0.
    /// </summary>
    public static void ActualCapacityBonuses(float capacityStat, out int smgBonus, out int shotgunBonus, out int rifleBonus)
    {
        smgBonus = Mathf.RoundToInt(Mathf.LerpUnclamped(0.0f, 50.0f, capacityStat/10f));
        shotgunBonus = Mathf.RoundToInt(Mathf.LerpUnclamped(0.0f, 4.0f, capacityStat/10f));
        rifleBonus = Mathf.RoundToInt(Mathf.LerpUnclamped(0.0f, 25.0f, capacityStat/10f));

        // Any positive stat guarantees at least 1 of each bonus, so stat 1 raises that shotgun 0
        // to 1. A zero or negative stat skips this floor.
        if (capacityStat > 0f) {
            if (smgBonus == 0)
                smgBonus = 1;
            if (shotgunBonus == 0)
                shotgunBonus = 1;
            if (rifleBonus == 0)
                rifleBonus = 1;
        }
    }

    /// <summary>
    /// Range depends only on type, never on stats; NONE and HEROIC get the melee value of 10.
    /// </summary>
    public static float ActualRange(Weapon.Type gunType)
    {
        switch (gunType)
        {
            case Weapon.Type.MELEE: return 10.0f;
            case Weapon.Type.MEDIUM: return 11.0f;
            case Weapon.Type.LIGHT: return 17.0f;
            case Weapon.Type.HEAVY: return 21.0f;
        }
        return 10.0f;
    }

    /// <summary>
    /// The descriptor object is stored by reference, and its derived fields are used as they
    /// arrive, not recomputed.
    /// </summary>
    public static Weapon CreateFromDescriptor(WeaponDescriptor descriptor)
    {
        Weapon prefabGun = PrefabFactory.Instance.CreateWeaponPrefab(descriptor.baseId).GetComponent<Weapon>();

        // Passing true includes inactive children, so every attachment under the weapon ends up
        // switched on.
        GunAttachment[] attachments = prefabGun.GetComponentsInChildren<GunAttachment>(true);
        foreach (GunAttachment attachment in attachments)
        {
            attachment.gameObject.SetActive(true);
        }

        prefabGun.descriptor = descriptor;

        // Resets every child to the layer the root had when Awake ran.
        Util.SetLayerRecursively(prefabGun.gameObject, prefabGun.defaultLayer);

        return prefabGun;
    }

    /// <summary>
    /// Both sets are taken before anything else can activate or add attachments, and Recycle and
    /// IsDefaultAttachment both depend on that snapshot.
    /// </summary>
    void Awake() {
        defaultLayer = gameObject.layer;
        defaultAttachments = GetComponentsInChildren<GunAttachment>();
        // Every attachment the prefab holds, inactive ones too, stays with it when it is recycled.
        prefabAttachments = GetComponentsInChildren<GunAttachment>(true);
    }


    public void PlayMenuMuzzle() {
        if(menuMuzzle != null)
            menuMuzzle.Play();
    }

    public void WeaponTrailOn()
    {
        if (trail != null) trail.Emit = true;
    }

    public void WeaponTrailOff()
    {
        if (trail != null) trail.Emit = false;
    }

    public string Id() {
        return id;
    }

    /// <summary>
    /// The descriptor is a plain object, so it stays usable after the weapon that produced it is
    /// destroyed.
    /// </summary>
    public static WeaponDescriptor GenerateBonusDescriptor()
    {
        string weaponPrefabId = PrefabFactory.Instance.RandomBonusGunId();
        Weapon prefabGun = PrefabFactory.Instance.CreateWeaponPrefab(weaponPrefabId).GetComponent<Weapon>();

        prefabGun.Generate();
        Weapon.WeaponDescriptor descriptor = prefabGun.descriptor;

        // destroy the "temporary" weapon to avoid memory leaks
        // any weapons that we need will be created via CreateFromDescriptor() later, when we need them
        GameObject.Destroy(prefabGun.gameObject);

        return descriptor;
    }

	/// <summary>
	/// Replaces any descriptor assigned earlier, for example by CreateFromDescriptor, with one
	/// built from this prefab's inspector values.
	/// </summary>
	public void Generate()
	{
        descriptor = GetDescriptor();
    }

    /// <summary>
    /// Returns null for null or empty input, and also passes on a null result from parsing.
    /// </summary>
    public WeaponDescriptor DescriptorFromJson(string json) {
        if (string.IsNullOrEmpty(json))
            return null;

        var descriptor = UnityEngine.JsonUtility.FromJson<WeaponDescriptor>(json);
        if (descriptor != null) {
            descriptor._actualPeriod = ActualPeriod(descriptor.rateOfFireStat, descriptor.type);
            descriptor._actualDamage = ActualDamage(descriptor.damageStat, descriptor.type, descriptor.bursts);
            descriptor._actualAngle = ActualAngle(descriptor.accuracyStat, descriptor.type);
            descriptor._actualRange = ActualRange(descriptor.type);

            descriptor._actualMeleeReach = ActualMeleeReach(descriptor.meleeReachStat, descriptor.type);
            descriptor._actualMeleeCloseBreadth = ActualMeleeCloseBreadth(descriptor.meleeCloseBreadthStat, descriptor.type);
            descriptor._actualMeleeFarBreadth = ActualMeleeFarBreadth(descriptor.meleeFarBreadthStat, descriptor.type);
        }

        return descriptor;
    }

    /// <summary>
    /// Fields the weapon doesn't set here keep the class defaults, for example silenced and
    /// isReward stay false.
    /// </summary>
    public WeaponDescriptor GetDescriptor() {
        
        WeaponDescriptor descriptor = new WeaponDescriptor();
        descriptor.baseId = id;
        descriptor.rarity = rarity;
        descriptor.type = type;
        descriptor.bursts = bursts;
        descriptor.damageStat = baseDamageStat;
		descriptor.rateOfFireStat = baseRateOfFireStat;
		descriptor.accuracyStat = baseAccuracyStat;
        descriptor.capacity = baseCapacity;
        descriptor.meleeReachStat = baseMeleeReachStat;
        descriptor.meleeCloseBreadthStat = baseMeleeCloseBreadthStat;
        descriptor.meleeFarBreadthStat = baseMeleeFarBreadthStat;

        descriptor._actualPeriod = ActualPeriod(descriptor.rateOfFireStat, descriptor.type);
        descriptor._actualDamage = ActualDamage(descriptor.damageStat, descriptor.type, descriptor.bursts);
        descriptor._actualAngle = ActualAngle(descriptor.accuracyStat, descriptor.type);
        descriptor._actualRange = ActualRange(descriptor.type);

        descriptor._actualMeleeReach = ActualMeleeReach(descriptor.meleeReachStat, descriptor.type);
        descriptor._actualMeleeCloseBreadth = ActualMeleeCloseBreadth(descriptor.meleeCloseBreadthStat, descriptor.type);
        descriptor._actualMeleeFarBreadth = ActualMeleeFarBreadth(descriptor.meleeFarBreadthStat, descriptor.type);

        descriptor.shotSound = fireSound;
        descriptor.shotVolume = fireVolume;

        descriptor.projectileType = projectileType;
        descriptor.animationDelay = animationDelay;
        descriptor.animationTrigger = animationTrigger;
        descriptor.spreadShots = spreadShots;
        descriptor.effect = effect;
        descriptor.meleeImpactEffect = meleeImpactEffect;
        return descriptor;
	}

    /// <summary>
    /// Every part is hidden first, so only the parts matched below end up visible.
    /// </summary>
    public void RigClothing(Transform parentTransform, bool male) {
        HideClothingParts();

        foreach (ClothingPart part in clothingParts) {
            // Only backpack parts are rigged; all other clothing parts stay hidden.
            if (part.type != Clothing.Type.BACKPACK)
                continue;

            // it's the correct gender, this is the part we're looking for
            if (part.male == male) {
                // The local transform is reset so the part sits at the parent's origin with unit
                // scale, whatever transform it carried before. Every matching part is moved, not
                // just the first.
                part.transform.SetParent(parentTransform);
                part.transform.localScale = Vector3.one;
                part.transform.localPosition = Vector3.zero;
                part.transform.localRotation = Quaternion.identity;
                part.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Clothing parts come back even if RigClothing had moved them under another transform, because
    /// the cached list still holds them.
    /// </summary>
    public void Recycle() {
        // by parenting the part to ourself and deactivating it,
        // all the required cleanup is handled automatically
        foreach (ClothingPart part in clothingParts) {
            part.transform.SetParent(transform);
            part.gameObject.SetActive(false);
        }


        // same for attachments, if this is a PooledWeapon the
        // attachments are pooled and we don't need to do anything
        // if this is a pickup, we have to make sure any extra attachments get destroyed
        GunAttachment[] attachments = GetComponentsInChildren<GunAttachment>();

        // Attachments are compared by reference against the Awake snapshot. Any attachment outside
        // that snapshot is released to the pool on its own before the weapon is.
        foreach (GunAttachment attachment in attachments) {
            bool isPrefabAttachment = false;

            foreach (GunAttachment prefabAttachment in prefabAttachments) {
                if (attachment == prefabAttachment) {
                    isPrefabAttachment = true;
                    break;
                }
            }

            if (!isPrefabAttachment) {
                ObjectPoolManager.DestroyPooled(attachment.gameObject);
            }
        }

        // The weapon itself goes to the pool last, after its clothing parts are back under it and
        // deactivated.
        ObjectPoolManager.DestroyPooled(gameObject);
    }

    /// <summary>
    /// This is a linear reference comparison against the attachments that were active at Awake;
    /// inactive prefab attachments count as non-default.
    /// </summary>
    public bool IsDefaultAttachment(GunAttachment attachment) {
        foreach (GunAttachment defaultAttachment in defaultAttachments) {
            if (attachment == defaultAttachment) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Deactivates the parts but leaves their parents unchanged, so a rigged backpack stays under
    /// the character, just hidden.
    /// </summary>
    public void HideClothingParts() {
        foreach (ClothingPart part in clothingParts) {
            part.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The icon is optional, so both this method and ShowIcon do nothing when it isn't assigned.
    /// </summary>
    public void HideIcon() {
        if (icon != null) {
            icon.SetActive(false);
        }
    }

    public void ShowIcon() {
        if (icon != null) {
            icon.SetActive(true);
        }
    }
}
