/*
 * Runs a player's attacks. While an effect is playing, Update fires repeatedly; the one-off path
 * lets a caller check and spend ammo first, then launch one to three bursts. Both paths start
 * coroutines. DoMelee sweeps a fan of rays in front of the shooter and sends an RPC for each enemy
 * hit, while CastProjectiles spawns pooled tracers or projectiles as a fan or a timed burst. A
 * dinosaur set through SetDino takes priority over the gun descriptor for animation, reach and
 * period. The nextAttack timestamp is the shared cooldown that every path reads and pushes
 * forward, and doingAttack marks a coroutine that is mid-attack.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FireEffect : MonoBehaviour
{
	public enum SpecialType
	{
		STANDARD,
		AREA_PROJECTILES,
		AREA_WAVE,
		SHIELD_CAPTAIN,
		SHIELD_LIMELIGHT,
		DRAIN_FABFEM
	}

	public enum LastingEffectType
	{
		NONE,
		FIRE,
		TAR,
		HEALTH_DRAIN_GIVE,
		HEALTH_DRAIN_TAKE,
		LASER,
		/// <summary>
		/// COUNT follows the real entries, so its integer value (6) equals the number of entries
		/// before it.
		/// </summary>
		COUNT
	}

	[SerializeField]
	private BulletTracer tracer_standard;

	[SerializeField]
	private BulletTracer tracer_short;

	[SerializeField]
	private BulletTracer tracer_long;

	[SerializeField]
	private NetworkedPlayer shooter;

	[SerializeField]
	private LayerMask meleeMask;

	[HideInInspector]
	public Transform attackOrigin;

	[HideInInspector]
	public ParticleSystem muzzleFlash;

	[SerializeField]
	private Material meleeDebugMat;

	private LayerMask obstacleMask;

	/// <summary>
	/// Passed to every tracer Cast and CreateProjectile call; melee hits on enemies send the
	/// MeleeHitCheck RPC only when this is true.
	/// </summary>
	public bool isAuthority;

	private bool isPlaying;

	private Weapon.WeaponDescriptor gunDescriptor;

	private BaseDinosaur dino;

	private bool isSilenced;

	private Collider[] _playerColliders;

	/// <summary>
	/// Set by StartEffect; the random yaw of single shots grows from zero to the full angle over
	/// the 2 seconds after it.
	/// </summary>
	private float shootStartTime;

	/// <summary>
	/// Shared cooldown timestamp: Update, the one-off path and both coroutines compare against it
	/// or push it forward.
	/// </summary>
	private float nextAttack;

	/// <summary>
	/// Firing is held until 0.25 s have passed since the last frame the shooter was aiming up.
	/// </summary>
	private float lastAimUpTime;

	private int shotNum;

	private float lastShootTime;

	/// <summary>
	/// Throttles visibility flashes and muzzle-visibility checks to at most one every 0.5 s.
	/// </summary>
	private float nextVisFlash;

	/// <summary>
	/// Together with _burstOnOneOffAttack, caches the burst lookup per descriptor reference, so the
	/// baseId string checks only rerun after the descriptor changes.
	/// </summary>
	private Weapon.WeaponDescriptor burstDescriptor;

	private bool _burstOnOneOffAttack;

	private const float oneOffDelay = 0.1f;

	private bool doingOneOffAttack;

	/// <summary>
	/// Working state for one melee sweep, kept as fields and overwritten on each DoMelee run.
	/// </summary>
	private NetworkedPlayer meleeHit;

	private float meleeReach;

	private float meleeCloseBreadth;

	private float meleeFarBreadth;

	private Vector3 meleeCloseLeft;

	private Vector3 meleeCloseRight;

	private Vector3 meleeFarLeft;

	private Vector3 meleeFarRight;

	private Vector3 meleeBasePt;

	private float meleeRayParamStep;

	private Vector3 meleeClose;

	private Vector3 meleeFar;

	private const float meleeBackStep = 0.5f;

	/// <summary>
	/// Set while a melee or projectile coroutine is between its start and its shots, and cleared on
	/// every early exit so it never stays stuck true.
	/// </summary>
	private bool doingAttack;

	private float castStartTime;

	private float totalCastTime;

	/// <summary>
	/// Gun damage after the server-side per-type multiplier; only pooled tracers use it, while
	/// effect projectiles get the raw _actualDamage.
	/// </summary>
	private float damage;

	/// <summary>
	/// Scratch buffers handed to every tracer Cast, so all tracers share these ten slots and the
	/// sorted list.
	/// </summary>
	private RaycastHit[] raycastHitsArray = new RaycastHit[10];

	private List<RaycastHit> raycastHitsSorted = new List<RaycastHit>();

	/// <summary>
	/// Each melee ray records at most ten hits.
	/// </summary>
	private RaycastHit[] meleeResults = new RaycastHit[10];

	private List<NetworkedPlayer> meleeHits = new List<NetworkedPlayer>();

	private List<RaycastHit> sortedMeleeHits = new List<RaycastHit>();

	/// <summary>
	/// Collect the first non-player hit of each melee ray; the nearest one gets the impact effect.
	/// </summary>
	private List<Vector3> obstacleTerminationPts = new List<Vector3>();

	/// <summary>
	/// A dinosaur, or a gun with an animation trigger, uses the melee animation; every other gun
	/// uses the shoot animation.
	/// </summary>
	public E_ATTACK_ANIMATION_TYPE AttackAnimationType()
	{
		if (dino != null)
		{
			return E_ATTACK_ANIMATION_TYPE.MELEE;
		}
		if (gunDescriptor != null && !string.IsNullOrEmpty(gunDescriptor.animationTrigger))
		{
			return E_ATTACK_ANIMATION_TYPE.MELEE;
		}
		return E_ATTACK_ANIMATION_TYPE.SHOOT;
	}

	/// <summary>
	/// Caches the shooter's colliders on first use; while shooter is null it returns null and tries
	/// again next time.
	/// </summary>
	private Collider[] playerColliders
	{
		get
		{
			if (_playerColliders == null && shooter != null)
			{
				_playerColliders = shooter.GetComponents<Collider>();
			}
			return _playerColliders;
		}
	}

	/// <summary>
	/// Builds the obstacle layer mask, then creates ten pooled standard tracers 100 units below the
	/// origin and casts each with zero damage, no silencing and the current descriptor.
	/// </summary>
	private void Start()
	{
		obstacleMask = 1 << LayerMask.NameToLayer("Obstacles");
		for (int i = 0; i < 10; i++)
		{
			GameObject tracerObject = ObjectPoolManager.CreatePooled(tracer_standard.gameObject, Vector3.zero + Vector3.down * 100f, Quaternion.identity);
			BulletTracer tracer = tracerObject.GetComponent<BulletTracer>();
			tracer.shooter = shooter;
			tracer.damage = 0f;
			tracer.silenced = false;
			tracer.gunDescriptor = gunDescriptor;
			tracer.Init();
			tracer.Cast(isAuthority, raycastHitsArray, raycastHitsSorted, null);
		}
	}

	public void SetAttackOrigin(Transform origin)
	{
		attackOrigin = origin;
	}

	public bool IsDoingOneOffAttack()
	{
		return doingOneOffAttack;
	}

	/// <summary>
	/// True only while idle and the cooldown from the last attack has not yet run out.
	/// </summary>
	public bool HoldAngle()
	{
		if (isPlaying)
		{
			return false;
		}
		if (Time.time < nextAttack)
		{
			return true;
		}
		return false;
	}

	public bool CanStart()
	{
		if (isPlaying)
		{
			return false;
		}
		return Time.time >= nextAttack;
	}

	public bool IsPlaying()
	{
		return isPlaying;
	}

	public bool DoingAttack()
	{
		return doingAttack;
	}

	/// <summary>
	/// The first automatic attack can come 0.1 s after starting, and shot counting restarts at 1.
	/// </summary>
	public void StartEffect()
	{
		isPlaying = true;
		nextAttack = Time.time + 0.1f;
		shootStartTime = Time.time;
		shotNum = 1;
	}

	/// <summary>
	/// Stopping still leaves one full attack period of cooldown before CanStart returns true.
	/// </summary>
	public void StopEffect()
	{
		isPlaying = false;
		nextAttack = Time.time + AttackPeriod();
	}

	public bool CanShowFlash()
	{
		return Time.time >= nextVisFlash;
	}

	/// <summary>
	/// Suppresses flashes for 0.5 s, the same window Update and the one-off path apply after each
	/// flash.
	/// </summary>
	public void LimitFlash()
	{
		nextVisFlash = Time.time + 0.5f;
	}

	/// <summary>
	/// Each frame while playing, fires at most once per attack period: dinosaurs melee, and guns
	/// spend ammo and then melee or cast projectiles, or dry fire when SpendAmmo fails.
	/// </summary>
	private void Update()
	{
		if (isPlaying)
		{
			// Aiming up blocks firing and restarts the 0.25 s hold measured below.
			if (shooter.aimingUp)
			{
				lastAimUpTime = Time.time;
				return;
			}
			if (Time.time > nextAttack && Time.time > lastAimUpTime + 0.25f)
			{
				if (dino != null)
				{
					StartCoroutine(DoMelee());
				}
				else
				{
					if (gunDescriptor == null)
					{
						return;
					}
					if (shooter.SpendAmmo(gunDescriptor.type))
					{
						// Other players' shots add a visibility flash at the shooter; the local
						// player's own shots do not.
						if (Time.time >= nextVisFlash)
						{
							if (shooter != null && shooter != NetworkedPlayer.myPlayer)
							{
								VisibilityController.AddFlash(shooter, shooter.transform.position, oneOffDelay, 0.03f);
							}
							nextVisFlash = Time.time + 0.5f;
						}
						switch (gunDescriptor.type)
						{
						case Weapon.Type.MELEE:
							StartCoroutine(DoMelee(gunDescriptor));
							SoundManager.PlaySoundAt(gunDescriptor.shotSound, base.transform.position, gunDescriptor.shotVolume);
							break;
						default:
							StartCoroutine(CastProjectiles(gunDescriptor));
							SoundManager.PlaySoundAt(gunDescriptor.shotSound, base.transform.position, gunDescriptor.shotVolume);
							if (shooter == NetworkedPlayer.myPlayer && GameController.enabledHaptics)
							{
								iOSHapticFeedback.Instance.Trigger(iOSHapticFeedback.iOSFeedbackType.SelectionChange);
							}
							// Muzzle flash only for plain bullets (projectileType NONE) from an
							// unsilenced gun whose attack origin passes the AR cull test.
							if (gunDescriptor.projectileType == E_EFFECTTYPE.NONE && !isSilenced && muzzleFlash != null && PlayAreaWall.ArCullTest(attackOrigin.position))
							{
								muzzleFlash.Play();
							}
							break;
						}
						shotNum++;
						lastShootTime = Time.time;
					}
					else
					{
						// Empty gun: reset the shot count and play the dry-fire sound for
						// everyone; only the local player sees the UI cue.
						shotNum = 0;
						SoundManager.PlaySoundAt(GameSound.Gameplay_DryFire, base.transform.position, gunDescriptor.shotVolume);
						if (shooter == NetworkedPlayer.myPlayer)
						{
							UIManager.Instance().DidDryFire(gunDescriptor.type);
							// An automatic gun switch happens at most once every 2 s of dry
							// firing, and only if no real shot landed in that window.
							if (Time.time > lastShootTime + 2f)
							{
								lastShootTime = Time.time;
								shooter.TrySwitchGun();
							}
						}
					}
				}
				if (dino == null)
				{
					// Wraps the burst counter; with bursts = 3 it runs 1, 2, 0, 1, … For a dino
					// this is skipped, and gunDescriptor cannot be null here because that case
					// returned earlier.
					shotNum %= gunDescriptor.bursts;
				}
				nextAttack = Time.time + AttackPeriod();
			}
		}
		else
		{
			shotNum = 0;
		}
	}

	/// <summary>
	/// Only the three listed baseIds fire extra bursts on a one-off attack.
	/// </summary>
	private bool BurstOnOneOffAttack()
	{
		if (gunDescriptor != burstDescriptor)
		{
			_burstOnOneOffAttack = string.Equals(gunDescriptor.baseId, "ak74") || string.Equals(gunDescriptor.baseId, "uzi") || string.Equals(gunDescriptor.baseId, "laserCannon");
			burstDescriptor = gunDescriptor;
		}
		return _burstOnOneOffAttack;
	}

	/// <summary>
	/// Fills in the attack origin and its flattened forward direction, then decides whether an
	/// attack may start now and spends its ammo. For burst guns, each extra SpendAmmo that succeeds
	/// adds a burst, so numBursts ends between 1 and 3, e.g. 2 when only one extra round is left.
	/// </summary>
	public bool GetOneOffAttackParameters(out Vector3 origin, out Vector3 direction, out int numBursts)
	{
		origin = attackOrigin.position;
		direction = attackOrigin.forward;
		// The y component is zeroed without renormalizing, so the vector is shorter than 1 when
		// the origin is tilted.
		direction.y = 0f;
		numBursts = 1;
		if (shooter == null || Time.time <= nextAttack || Time.time <= lastAimUpTime + 0.25f)
		{
			return false;
		}
		// Riding a dinosaur needs no ammo.
		if (shooter.IsOnDino())
		{
			return true;
		}
		if (gunDescriptor == null)
		{
			return false;
		}
		if (!shooter.SpendAmmo(gunDescriptor.type))
		{
			return false;
		}
		if (BurstOnOneOffAttack())
		{
			if (shooter.SpendAmmo(gunDescriptor.type))
			{
				numBursts++;
			}
			if (shooter.SpendAmmo(gunDescriptor.type))
			{
				numBursts++;
			}
		}
		return true;
	}

	/// <summary>
	/// Cooldown scales with the burst count, e.g. a 0.5 s period and 3 bursts block the next attack
	/// for 1.5 s.
	/// </summary>
	public void DoOneOffAttack(int numBursts)
	{
		nextAttack = Time.time + AttackPeriod() * numBursts;
		StartCoroutine(_doOneOffAttack(numBursts));
	}

	/// <summary>
	/// Runs the bursts spaced by the attack period: melee for melee guns and dinosaurs, projectiles
	/// otherwise, each delayed by oneOffDelay. Both flags stay true until the final animation delay
	/// has passed.
	/// </summary>
	private IEnumerator _doOneOffAttack(int numBursts)
	{
		doingAttack = true;
		doingOneOffAttack = true;
		nextAttack = (numBursts + 1) * AttackPeriod();
		for (int i = 0; i < numBursts; i++)
		{
			if ((gunDescriptor != null && gunDescriptor.type == Weapon.Type.MELEE) || dino != null)
			{
				if (dino == null && gunDescriptor != null)
				{
					SoundManager.PlaySoundAt(gunDescriptor.shotSound, base.transform.position, gunDescriptor.shotVolume);
				}
				StartCoroutine(DoMelee(gunDescriptor, oneOffDelay));
			}
			else if (gunDescriptor != null)
			{
				if (gunDescriptor.projectileType == E_EFFECTTYPE.NONE && !isSilenced && muzzleFlash != null && PlayAreaWall.ArCullTest(attackOrigin.position))
				{
					muzzleFlash.Play();
				}
				SoundManager.PlaySoundAt(gunDescriptor.shotSound, base.transform.position, gunDescriptor.shotVolume);
				if (shooter == NetworkedPlayer.myPlayer && GameController.enabledHaptics)
				{
					iOSHapticFeedback.Instance.Trigger(iOSHapticFeedback.iOSFeedbackType.SelectionChange);
				}
				// deferDoingAttack keeps CastProjectiles from clearing doingAttack between bursts;
				// this coroutine clears it at the end.
				StartCoroutine(CastProjectiles(gunDescriptor, oneOffDelay, deferDoingAttack: true));
			}
			if (Time.time >= nextVisFlash)
			{
				if (shooter != null && shooter != NetworkedPlayer.myPlayer)
				{
					VisibilityController.AddFlash(shooter, shooter.transform.position, oneOffDelay, 0.03f);
				}
				nextVisFlash = Time.time + 0.5f;
			}
			// There is no wait after the last burst; the animation delay below follows it instead.
			if (i < numBursts - 1)
			{
				yield return Util.WaitForSeconds(AttackPeriod(), 0.1f);
			}
		}
		yield return new WaitForSeconds((gunDescriptor != null) ? gunDescriptor.animationDelay : 0.1f);
		doingAttack = false;
		doingOneOffAttack = false;
	}

	/// <summary>
	/// After an optional start delay and the attack animation, casts rays across a trapezoid in
	/// front of the shooter. Each ray stops at its nearest unblocked player or at the first other
	/// collider; each player is hit at most once, and the nearest blocking point gets an impact
	/// effect.
	/// </summary>
	private IEnumerator DoMelee(Weapon.WeaponDescriptor descriptor = null, float startDelay = 0f)
	{
		doingAttack = true;
		nextAttack = Time.time + AttackPeriod() + startDelay;
		yield return Util.WaitForSeconds(startDelay, 0.1f);
		if (dino != null)
		{
			// Dinosaurs lunge and animate before the hit check; a dino that cannot attack ends the
			// coroutine with no effect.
			if (!dino.CanAttack())
			{
				doingAttack = false;
				yield break;
			}
			if (shooter != null)
			{
				shooter.DoLunge(dino.lungeDistance, dino.lungeSpeed);
				shooter.DoMeleeAnimation(string.Empty);
			}
			yield return Util.WaitForSeconds(dino.attackAnimationDelay, 0.1f);
		}
		else
		{
			if (descriptor == null)
			{
				doingAttack = false;
				yield break;
			}
			// Bullet weapon types end here, so only melee descriptors get past this point.
			switch (descriptor.type)
			{
			case Weapon.Type.LIGHT:
			case Weapon.Type.HEAVY:
			case Weapon.Type.MEDIUM:
				doingAttack = false;
				yield break;
			}
			if (shooter != null)
			{
				shooter.DoMeleeAnimation(descriptor.animationTrigger);
			}
			yield return Util.WaitForSeconds(descriptor.animationDelay, 0.1f);
		}
		// The shooter may have died during the animation wait, so this is checked again before any
		// hit is applied.
		if (shooter == null || shooter.isDead)
		{
			doingAttack = false;
			yield break;
		}
		if (dino != null)
		{
			meleeReach = dino.attackReach * GameController.GlobalWeaponRangeMultiplier;
			meleeCloseBreadth = dino.attackCloseBreadth;
			meleeFarBreadth = dino.attackFarBreadth;
		}
		else if (descriptor != null)
		{
			// Gun reach gets an extra 0.5 on top of the scaled reach; dinosaur reach does not.
			meleeReach = descriptor._actualMeleeReach * GameController.GlobalWeaponRangeMultiplier + 0.5f;
			meleeCloseBreadth = descriptor._actualMeleeCloseBreadth;
			meleeFarBreadth = descriptor._actualMeleeFarBreadth;
		}
		else
		{
			doingAttack = false;
			yield break;
		}
		// The sweep is done in a horizontal plane at height 0.75, whatever the shooter's height.
		meleeBasePt = base.transform.position;
		meleeBasePt.y = 0.75f;
		// Near edge is closeBreadth wide at the base point; far edge is farBreadth wide,
		// meleeReach ahead along the shooter's forward.
		meleeCloseLeft = meleeBasePt - base.transform.right.normalized * meleeCloseBreadth / 2f;
		meleeCloseRight = meleeBasePt + base.transform.right.normalized * meleeCloseBreadth / 2f;
		meleeFarLeft = meleeBasePt + (base.transform.forward.normalized * meleeReach - base.transform.right.normalized * meleeFarBreadth / 2f);
		meleeFarRight = meleeBasePt + (base.transform.forward.normalized * meleeReach + base.transform.right.normalized * meleeFarBreadth / 2f);
		// About one ray per 0.4 units of far breadth, and never fewer than three steps: farBreadth
		// 2 gives step 0.2, so rays at 0, 0.2, … up to 1.
		meleeRayParamStep = 1f / Mathf.Max(3f, Mathf.Round(meleeFarBreadth / 0.4f));
		obstacleTerminationPts.Clear();
		meleeHits.Clear();
		for (float paramAlongMeleeRange = 0f; paramAlongMeleeRange <= 1f; paramAlongMeleeRange += meleeRayParamStep)
		{
			meleeClose = Vector3.Lerp(meleeCloseLeft, meleeCloseRight, paramAlongMeleeRange);
			meleeFar = Vector3.Lerp(meleeFarLeft, meleeFarRight, paramAlongMeleeRange);
			sortedMeleeHits.Clear();
			// Each ray runs from a point on the near edge toward the matching far-edge point and
			// is limited to meleeReach.
			int numResults = Physics.RaycastNonAlloc(new Ray(meleeClose, meleeFar - meleeClose), meleeResults, meleeReach, meleeMask);
			if (numResults > 0)
			{
				// Clamps numResults to the buffer size.
				if (numResults > meleeResults.Length)
				{
					numResults = meleeResults.Length;
				}
				for (int i = 0; i < numResults; i++)
				{
					sortedMeleeHits.Add(meleeResults[i]);
				}
				// RaycastNonAlloc returns hits unordered, so sort nearest first; the first
				// relevant hit then decides the ray.
				sortedMeleeHits.Sort((RaycastHit x, RaycastHit y) => x.distance.CompareTo(y.distance));
				for (int j = 0; j < sortedMeleeHits.Count; j++)
				{
					if (ColliderDictionaryManager.Instance.TryGet(sortedMeleeHits[j].collider, out meleeHit))
					{
						// Skip a player already hit this swing, the shooter itself, or one with an
						// obstacle on the flat line from the base point, and look further along
						// the ray.
						if (meleeHits.Contains(meleeHit) || meleeHit == shooter || Physics.Linecast(meleeBasePt, new Vector3(meleeHit.transform.position.x, meleeBasePt.y, meleeHit.transform.position.z), obstacleMask))
						{
							continue;
						}
						meleeHits.Add(meleeHit);
						if (isAuthority)
						{
							if (!shooter.IsTeammate(meleeHit))
							{
								// Arguments: damage, hit point in the target's local space,
								// facing, shooter and AI view ids, impact effect as int, and
								// weapon effect (NONE for dinosaurs).
								meleeHit.photonView.RPC("MeleeHitCheck", PhotonTargets.All, (dino != null) ? dino.attackDamage : descriptor._actualDamage, meleeHit.transform.InverseTransformPoint(sortedMeleeHits[j].point), base.transform.forward, shooter.photonView.viewID, shooter.AiPhotonViewId(), (int)((dino != null) ? dino.attackImpactEffect : gunDescriptor.meleeImpactEffect), (dino != null) ? Weapon.Effect.NONE : descriptor.effect);
							}
							else if (shooter == NetworkedPlayer.myPlayer)
							{
								meleeHit.ShowTeammateMarker();
							}
						}
						// A ray stops at the first player it accepts, even a teammate.
						break;
					}
					// A collider that maps to no player blocks this ray; its point is a candidate
					// for the impact effect.
					obstacleTerminationPts.Add(sortedMeleeHits[j].point);
					break;
				}
			}
		}
		// Picks the blocking point with the smallest squared distance from the attack origin.
		if (obstacleTerminationPts.Count > 0)
		{
			Vector3 nearestImpactPoint = obstacleTerminationPts[0];
			float nearestSqrDistance = Vector3.SqrMagnitude(obstacleTerminationPts[0] - attackOrigin.position);
			for (int k = 1; k < obstacleTerminationPts.Count; k++)
			{
				float sqrDistance = Vector3.SqrMagnitude(obstacleTerminationPts[k] - attackOrigin.position);
				if (sqrDistance < nearestSqrDistance)
				{
					nearestImpactPoint = obstacleTerminationPts[k];
					nearestSqrDistance = sqrDistance;
				}
			}
			Singleton<EffectsManager>.Instance.CreateEffect((dino != null) ? dino.attackImpactEffect : gunDescriptor.meleeImpactEffect, nearestImpactPoint, Quaternion.identity);
		}
		// Flushes the queued hit RPCs right away instead of waiting for the next network send.
		if (isAuthority && meleeHits.Count > 0)
		{
			PhotonNetwork.SendOutgoingCommands();
		}
		doingAttack = false;
	}

	/// <summary>
	/// After the start delay and weapon animation, fires from a position and rotation captured
	/// once. Single-shot guns fire bursts 0.1 s apart; spreadShots &gt; 1 fires all pellets at once
	/// across a fan. The consumable weapon model is hidden during the shot and shown again after
	/// the rest of the period.
	/// </summary>
	private IEnumerator CastProjectiles(Weapon.WeaponDescriptor descriptor, float startDelay = 0f, bool deferDoingAttack = false)
	{
		if (!deferDoingAttack)
		{
			doingAttack = true;
		}
		nextAttack = Time.time + AttackPeriod() + startDelay;
		yield return Util.WaitForSeconds(startDelay, 0.1f);
		// Only LIGHT, HEAVY and MEDIUM descriptors fire; any other type clears doingAttack and
		// ends.
		switch (descriptor.type)
		{
		default:
			doingAttack = false;
			yield break;
		case Weapon.Type.LIGHT:
		case Weapon.Type.HEAVY:
		case Weapon.Type.MEDIUM:
			break;
		}
		castStartTime = Time.time;
		if (shooter != null)
		{
			if (AttackAnimationType() != E_ATTACK_ANIMATION_TYPE.SHOOT)
			{
				shooter.DoMeleeAnimation(descriptor.animationTrigger);
			}
			else
			{
				shooter.DoWeaponAnimation();
			}
		}
		yield return Util.WaitForSeconds(descriptor.animationDelay, 0.1f);
		if (shooter == null || shooter.isDead)
		{
			doingAttack = false;
			yield break;
		}
		// Position and rotation are read once, so later bursts leave from where the first one did
		// even if the shooter moves.
		shooter.HideConsumableWeapon();
		Vector3 startPosition = attackOrigin.position;
		Quaternion startRotation = base.transform.rotation;
		if (descriptor.spreadShots <= 1)
		{
			for (int i = 0; i < descriptor.bursts; i++)
			{
				BulletTracer tracerPrefab;
				switch (descriptor.projectileType)
				{
				case E_EFFECTTYPE.NONE:
				{
					tracerPrefab = tracer_standard;
					// Multi-burst guns fan evenly across ±angle: 3 bursts with angle 10 give yaw
					// −10, 0, +10. A single shot gets random yaw within ±angle scaled by hold
					// time, e.g. held 1 s gives up to ±5.
					GameObject tracerObject = ObjectPoolManager.CreatePooled(tracerPrefab.gameObject, startPosition, (descriptor.bursts > 1) ? (startRotation * Quaternion.Euler(0f, ((float)i / (descriptor.bursts - 1) - 0.5f) * descriptor._actualAngle * 2f, 0f)) : (startRotation * Quaternion.Euler(0f, UnityEngine.Random.Range(-1f, 1f) * (descriptor._actualAngle * Mathf.Clamp01(Mathf.InverseLerp(0f, 2f, Time.time - shootStartTime))), 0f)));
					BulletTracer tracer = tracerObject.GetComponent<BulletTracer>();
					if (tracer != null)
					{
						tracer.shooter = shooter;
						tracer.damage = damage;
						tracer.silenced = descriptor.silenced;
						tracer.gunDescriptor = descriptor;
						tracer.Init();
						tracer.Cast(isAuthority, raycastHitsArray, raycastHitsSorted);
					}
					break;
				}
				case E_EFFECTTYPE.BULLET_LONG:
				{
					tracerPrefab = tracer_long;
					GameObject tracerObject = ObjectPoolManager.CreatePooled(tracerPrefab.gameObject, startPosition, (descriptor.bursts > 1) ? (startRotation * Quaternion.Euler(0f, ((float)i / (descriptor.bursts - 1) - 0.5f) * descriptor._actualAngle * 2f, 0f)) : (startRotation * Quaternion.Euler(0f, UnityEngine.Random.Range(-1f, 1f) * (descriptor._actualAngle * Mathf.Clamp01(Mathf.InverseLerp(0f, 2f, Time.time - shootStartTime))), 0f)));
					BulletTracer tracer = tracerObject.GetComponent<BulletTracer>();
					if (tracer != null)
					{
						tracer.shooter = shooter;
						tracer.damage = damage;
						tracer.silenced = descriptor.silenced;
						tracer.gunDescriptor = descriptor;
						tracer.Init();
						tracer.Cast(isAuthority, raycastHitsArray, raycastHitsSorted);
					}
					break;
				}
				case E_EFFECTTYPE.BULLET_SHORT:
				{
					tracerPrefab = tracer_short;
					GameObject tracerObject = ObjectPoolManager.CreatePooled(tracerPrefab.gameObject, startPosition, (descriptor.bursts > 1) ? (startRotation * Quaternion.Euler(0f, ((float)i / (descriptor.bursts - 1) - 0.5f) * descriptor._actualAngle * 2f, 0f)) : (startRotation * Quaternion.Euler(0f, UnityEngine.Random.Range(-1f, 1f) * (descriptor._actualAngle * Mathf.Clamp01(Mathf.InverseLerp(0f, 2f, Time.time - shootStartTime))), 0f)));
					BulletTracer tracer = tracerObject.GetComponent<BulletTracer>();
					if (tracer != null)
					{
						tracer.shooter = shooter;
						tracer.damage = damage;
						tracer.silenced = descriptor.silenced;
						tracer.gunDescriptor = descriptor;
						tracer.Init();
						tracer.Cast(isAuthority, raycastHitsArray, raycastHitsSorted);
					}
					break;
				}
				case E_EFFECTTYPE.PROJECTILE_LASERSHORT:
					// Short lasers in a multi-burst all leave straight along the captured rotation
					// with no fan.
					Singleton<EffectsManager>.Instance.CreateProjectile(descriptor.projectileType, startPosition, (descriptor.bursts > 1) ? (startRotation * Quaternion.Euler(0f, 0f, 0f)) : (startRotation * Quaternion.Euler(0f, UnityEngine.Random.Range(-1f, 1f) * (descriptor._actualAngle * Mathf.Clamp01(Mathf.InverseLerp(0f, 2f, Time.time - shootStartTime))), 0f)), isAuthority, shooter, descriptor._actualDamage, playerColliders);
					break;
				default:
					Singleton<EffectsManager>.Instance.CreateProjectile(descriptor.projectileType, startPosition, (descriptor.bursts > 1) ? (startRotation * Quaternion.Euler(0f, ((float)i / (descriptor.bursts - 1) - 0.5f) * descriptor._actualAngle * 2f, 0f)) : (startRotation * Quaternion.Euler(0f, UnityEngine.Random.Range(-1f, 1f) * (descriptor._actualAngle * Mathf.Clamp01(Mathf.InverseLerp(0f, 2f, Time.time - shootStartTime))), 0f)), isAuthority, shooter, descriptor._actualDamage, playerColliders);
					break;
				}
				// Bursts are spaced 0.1 s apart; single-burst weapons do not wait.
				if (descriptor.bursts > 1)
				{
					yield return Util.WaitForSeconds(0.1f, 0.1f);
				}
			}
		}
		else
		{
			// Pellets fire in one frame across the same even fan: 5 pellets with angle 15 give
			// −15, −7.5, 0, 7.5, 15.
			for (int i = 0; i < descriptor.spreadShots; i++)
			{
				BulletTracer tracerPrefab;
				switch (descriptor.projectileType)
				{
				case E_EFFECTTYPE.NONE:
				{
					tracerPrefab = tracer_standard;
					GameObject tracerObject = ObjectPoolManager.CreatePooled(tracerPrefab.gameObject, startPosition, startRotation * Quaternion.Euler(0f, ((float)i / (descriptor.spreadShots - 1) - 0.5f) * descriptor._actualAngle * 2f, 0f));
					BulletTracer tracer = tracerObject.GetComponent<BulletTracer>();
					if (tracer != null)
					{
						tracer.shooter = shooter;
						tracer.damage = damage;
						tracer.silenced = descriptor.silenced;
						tracer.gunDescriptor = descriptor;
						tracer.Init();
						tracer.Cast(isAuthority, raycastHitsArray, raycastHitsSorted);
					}
					break;
				}
				case E_EFFECTTYPE.BULLET_LONG:
				{
					tracerPrefab = tracer_long;
					GameObject tracerObject = ObjectPoolManager.CreatePooled(tracerPrefab.gameObject, startPosition, startRotation * Quaternion.Euler(0f, ((float)i / (descriptor.spreadShots - 1) - 0.5f) * descriptor._actualAngle * 2f, 0f));
					BulletTracer tracer = tracerObject.GetComponent<BulletTracer>();
					if (tracer != null)
					{
						tracer.shooter = shooter;
						tracer.damage = damage;
						tracer.silenced = descriptor.silenced;
						tracer.gunDescriptor = descriptor;
						tracer.Init();
						tracer.Cast(isAuthority, raycastHitsArray, raycastHitsSorted);
					}
					break;
				}
				case E_EFFECTTYPE.BULLET_SHORT:
				{
					tracerPrefab = tracer_short;
					GameObject tracerObject = ObjectPoolManager.CreatePooled(tracerPrefab.gameObject, startPosition, startRotation * Quaternion.Euler(0f, ((float)i / (descriptor.spreadShots - 1) - 0.5f) * descriptor._actualAngle * 2f, 0f));
					BulletTracer tracer = tracerObject.GetComponent<BulletTracer>();
					if (tracer != null)
					{
						tracer.shooter = shooter;
						tracer.damage = damage;
						tracer.silenced = descriptor.silenced;
						tracer.gunDescriptor = descriptor;
						tracer.Init();
						tracer.Cast(isAuthority, raycastHitsArray, raycastHitsSorted);
					}
					break;
				}
				default:
					Singleton<EffectsManager>.Instance.CreateProjectile(descriptor.projectileType, startPosition, startRotation * Quaternion.Euler(0f, ((float)i / (descriptor.spreadShots - 1) - 0.5f) * descriptor._actualAngle * 2f, 0f), isAuthority, shooter, descriptor._actualDamage, playerColliders);
					break;
				}
			}
		}
		if (!deferDoingAttack)
		{
			doingAttack = false;
		}
		// Waits out what is left of the period after the cast, e.g. period 1 s and 0.3 s spent
		// casting gives 0.7 s, before showing the weapon again if the shooter is alive and still
		// has ammo.
		totalCastTime = Time.time - castStartTime;
		yield return Util.WaitForSeconds(Mathf.Max(0f, gunDescriptor._actualPeriod - totalCastTime), 0.1f);
		if (shooter != null && shooter.IsAlive() && shooter.CheckAmmo(descriptor.type))
		{
			shooter.ShowConsumableWeapon();
		}
	}

	/// <summary>
	/// Stores the descriptor and its silenced flag and computes tracer damage as _actualDamage
	/// times the server multiplier for its type, e.g. 20 × 1.5 = 30. Types outside the four cases
	/// keep a multiplier of 1.
	/// </summary>
	public void SetGunDescriptor(Weapon.WeaponDescriptor descriptor)
	{
		gunDescriptor = descriptor;
		isSilenced = false;
		if (gunDescriptor != null && gunDescriptor.silenced)
		{
			isSilenced = true;
		}
		if (gunDescriptor != null)
		{
			float damageMultiplier = 1f;
			switch (gunDescriptor.type)
			{
			case Weapon.Type.MELEE:
				damageMultiplier = ServerSideSettings.CurrentSettings().pistolDamageMultiplier;
				break;
			case Weapon.Type.LIGHT:
				damageMultiplier = ServerSideSettings.CurrentSettings().smgDamageMultiplier;
				break;
			case Weapon.Type.MEDIUM:
				damageMultiplier = ServerSideSettings.CurrentSettings().shotgunDamageMultiplier;
				break;
			case Weapon.Type.HEAVY:
				damageMultiplier = ServerSideSettings.CurrentSettings().rifleDamageMultiplier;
				break;
			}
			damage = gunDescriptor._actualDamage * damageMultiplier;
		}
		// Restarting lastShootTime delays the dry-fire auto-switch by 2 s after any weapon change.
		lastShootTime = Time.time;
	}

	public void SetDino(BaseDinosaur dino)
	{
		this.dino = dino;
	}

	/// <summary>
	/// Dinosaur damage takes priority over the gun's; with neither set it returns 0.
	/// </summary>
	private float AttackDamage()
	{
		if (dino != null)
		{
			return dino.attackDamage;
		}
		if (gunDescriptor != null)
		{
			return gunDescriptor._actualDamage;
		}
		return 0f;
	}

	/// <summary>
	/// Dinosaur period takes priority over the gun's; with neither set it falls back to 0.1 s.
	/// </summary>
	private float AttackPeriod()
	{
		if (dino != null)
		{
			return dino.attackPeriod;
		}
		if (gunDescriptor != null)
		{
			return gunDescriptor._actualPeriod;
		}
		return 0.1f;
	}
}
