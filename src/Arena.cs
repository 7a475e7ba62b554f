/*
 * Holds the state and behaviour of the current arena in a Photon match. It converts between
 * normalized (0 to 1) arena coordinates and world space, using the origin, right and forward
 * transforms. It spawns loot and dinosaurs, choosing items by weights read from
 * ServerSideSettings. The Register methods add each pickup to a per-type list and map its
 * colliders to it in static dictionaries, so a hit collider can later be resolved to its pickup;
 * PurgeColliderDictionaries empties those maps. The PunRPC handlers act only on the master client
 * and find hidden pickups by Photon view ID before dropping them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class Arena : Photon.PunBehaviour {
	// Masks used by raycast calls that need to interact with projectiles.
	private const int outdoorMask = (1 << 4 /* Projectile */)
	                              | (1 << 7)
	                              | (1 << 8)
	                              | (1 << 11 /* Dino */)
	                              | (1 << 12 /* BarrelCollider */)
	                              | (1 << 13)
	                              | (1 << 15 /* Character */);

	/// <summary>
	/// A second layer bitmask with one bit per layer index; it shares no layer with the mask above.
	/// </summary>
	private const int indoorMask = (1 << 5 /* NetworkPlayer */)
	                             | (1 << 6 /* Pickup */)
	                             | (1 << 9)
	                             | (1 << 10)
	                             | (1 << 14)
	                             | (1 << 16)
	                             | (1 << 17);

	/// <summary>
	/// Awake copies this into the static FootstepZone.defaultSurface, so the last arena to wake
	/// sets that shared value.
	/// </summary>
	[SerializeField]
	private SurfaceType defaultSurface;

	/// <summary>
	/// Awake applies this to the main camera's background, but only when a main camera exists.
	/// </summary>
	[SerializeField]
	private Color clearColor;

	[SerializeField]
	private AIWanderLoop aiWanderLoop;
	/// <summary>
	/// origin, right and forward define the normalized frame: origin is (0,0), right is x = 1 and
	/// forward is y = 1.
	/// </summary>
	[SerializeField]
	public Transform origin;
	[SerializeField]
	public Transform right;
	[SerializeField]
	public Transform forward;

	/// <summary>
	/// SpawnAreaLoot indexes into this array and rejects any index outside it.
	/// </summary>
	[SerializeField]
	public LootArea[] lootAreas;

	/// <summary>
	/// The Register methods fill these per-type lists, and the master-only drop RPCs scan them for
	/// a hidden pickup with a matching view ID. Every call appends, with no duplicate check.
	/// </summary>
	private List<WeaponPickup> defaultGunPickups = new List<WeaponPickup>();
	private List<WeaponPickup> gunPickups = new List<WeaponPickup>();
	private List<ClothingPickup> clothingPickups = new List<ClothingPickup>();
	private List<AmmoPickup> ammoPickups = new List<AmmoPickup>();
	private List<HealthPickup> healthPickups = new List<HealthPickup>();
	private List<GrenadePickup> grenadePickups = new List<GrenadePickup>();
	private List<CratePickup> cratePickups = new List<CratePickup>();

	private const int worldDictSegmentation = 10;
	/// <summary>
	/// These maps are static, so they outlive any one Arena and are shared by every instance until
	/// PurgeColliderDictionaries runs. The outer key is the bucket from GetSegmentKey; the inner
	/// map goes from a collider to the pickup or dinosaur that owns it.
	/// </summary>
	static Dictionary<int, Dictionary<Collider, IWorldPickup>> worldPickupColliderDictionary = new Dictionary<int, Dictionary<Collider, IWorldPickup>>();
	/// <summary>
	/// Typed collider maps. Gun pickups from RegisterGunPickup and from RegisterDefaultGunPickup
	/// both go into this same map.
	/// </summary>
	static Dictionary<Collider, WeaponPickup>   gunPickupColliderDictionary = new Dictionary<Collider, WeaponPickup>();
	static Dictionary<Collider, ClothingPickup> clothingPickupColliderDictionary = new Dictionary<Collider, ClothingPickup>();
	static Dictionary<Collider, AmmoPickup>     ammoPickupColliderDictionary = new Dictionary<Collider, AmmoPickup>();
	static Dictionary<Collider, HealthPickup>   healthPickupColliderDictionary = new Dictionary<Collider, HealthPickup>();
	static Dictionary<Collider, GrenadePickup>  grenadePickupColliderDictionary = new Dictionary<Collider, GrenadePickup>();
	static Dictionary<Collider, CratePickup>    cratePickupColliderDictionary = new Dictionary<Collider, CratePickup>();

	/// <summary>
	/// Empties the segmented map and all six typed maps; the per-instance pickup lists are not
	/// touched.
	/// </summary>
	public static void PurgeColliderDictionaries() {
		worldPickupColliderDictionary.Clear();

		gunPickupColliderDictionary.Clear();
		clothingPickupColliderDictionary.Clear();
		ammoPickupColliderDictionary.Clear();
		healthPickupColliderDictionary.Clear();
		grenadePickupColliderDictionary.Clear();
		cratePickupColliderDictionary.Clear();
	}

	/// <summary>
	/// Buckets an object by the absolute value of its instance ID modulo 20, giving keys 0 to 19.
	/// For example, an ID of -45 gives 45 % 20 = 5.
	/// </summary>
	private static int GetSegmentKey(Object o) {
		return Mathf.Abs(o.GetInstanceID()) % 20;
	}

	/// <summary>
	/// Creates the collider's bucket on first use, then adds the collider only if it is absent. The
	/// first pickup registered for a collider keeps it, and later registrations for that collider
	/// are ignored.
	/// </summary>
	private void RegisterIWorldPickupCollider(Collider c, IWorldPickup p) {
		int segmentKey = GetSegmentKey(c);
		if (!worldPickupColliderDictionary.ContainsKey(segmentKey)) {
			worldPickupColliderDictionary.Add(segmentKey, new Dictionary<Collider, IWorldPickup>());
		}
		if (!worldPickupColliderDictionary[segmentKey].ContainsKey(c)) {
			worldPickupColliderDictionary[segmentKey].Add(c, p);
		}
	}

	/// <summary>
	/// p is set to null first because the &amp;&amp; short-circuits: when the bucket does not
	/// exist, TryGetValue is never called, and the out parameter must still be assigned.
	/// </summary>
	public static bool TryGetIWorldPickupFromCollider(Collider c, out IWorldPickup p) {
		int segmentKey = GetSegmentKey(c);
		p = null;
		return worldPickupColliderDictionary.ContainsKey(segmentKey) &&
				worldPickupColliderDictionary[segmentKey].TryGetValue(c, out p);
	}
		
	/// <summary>
	/// Reads only the typed ammo map, so it finds only colliders that were passed in through
	/// RegisterAmmoPickup.
	/// </summary>
	public static bool TryGetAmmoPickupFromCollider(Collider c, out AmmoPickup p) {
		return ammoPickupColliderDictionary.TryGetValue(c, out p);
	}

	/// <summary>
	/// Set in Awake and returned by Current(). It is null until an Arena wakes, and each Arena that
	/// wakes later replaces it.
	/// </summary>
	private static Arena currentArena;

	/// <summary>
	/// Lengths of the right and forward axes, computed lazily by WorldPositionToNormalizedPosition;
	/// 0 means not yet computed.
	/// </summary>
	float width = 0.0f;
	float depth = 0.0f;

	/// <summary>
	/// Cached axis vectors from origin; Vector3.zero means not yet computed.
	/// </summary>
	Vector3 originToRight = Vector3.zero;
	Vector3 originToForward = Vector3.zero;

	/// <summary>
	/// Makes this instance the one Current() returns, pushes its surface into the shared footstep
	/// setting, and tints the camera background.
	/// </summary>
	void Awake() {
		currentArena = this;
		FootstepZone.defaultSurface = defaultSurface;

		if (Camera.main != null) {
			Camera.main.backgroundColor = clearColor;
		}
	}

	public void Initialize() {
		// Create my player.
		NetworkedPlayer.Create();
	}

	public static Arena Current() {
		return currentArena;
	}

	public AIWanderLoop AiWanderLoop() {
		return aiWanderLoop;
	}

	/// <summary>
	/// Lerp from zero scales each axis vector by its coordinate. Vector3.Lerp clamps t to 0..1, so
	/// values outside the unit square snap to the arena edge. Example: (0.5, 0.25) gives origin +
	/// half of origin-&gt;right + a quarter of origin-&gt;forward. The transforms are read fresh on
	/// every call.
	/// </summary>
	public Vector3 NormalizedPositionToWorldPosition(Vector2 normalizedPosition) {
		return (
			origin.position +
			Vector3.Lerp (Vector3.zero, right.position - origin.position, normalizedPosition.x) +
			Vector3.Lerp (Vector3.zero, forward.position - origin.position, normalizedPosition.y)
		);
	}

	/// <summary>
	/// Reverses NormalizedPositionToWorldPosition by projecting the offset from origin onto each
	/// axis and dividing by that axis length. Example: with right 100 units from origin, a point 30
	/// units along that axis gives x = 0.3.
	/// </summary>
	public Vector2 WorldPositionToNormalizedPosition(Vector3 worldPosition) {
		Vector3 fromOrigin = worldPosition - origin.position;
		// Drops the offset's height so a point above or below the arena maps like its ground
		// position; the cached axes keep their own y.
		fromOrigin.y = 0;

		// Axes and lengths are cached on first use and never refreshed, so later moves of right or
		// forward are not seen here. origin.position, however, is read on every call.
		if (originToRight == Vector3.zero) {
			originToRight = right.transform.position - origin.transform.position;
		}

		if (originToForward == Vector3.zero) {
			originToForward = forward.transform.position - origin.transform.position;
		}
		
		if (width == 0) {
			width = originToRight.magnitude;
		}

		if (depth == 0) {
			depth = originToForward.magnitude;
		}

		// Projection magnitudes are unsigned, so x and z are never negative. A point on the far
		// side of origin along an axis gives the same value as its mirror image.
		float x = Vector3.Project(fromOrigin, originToRight).magnitude / width;
		float z = Vector3.Project(fromOrigin, originToForward).magnitude / depth;

		return new Vector2(x, z);
	}

	/// <summary>
	/// Returns false without spawning when index is outside lootAreas. Otherwise it asks that area
	/// to spawn one loot category, chosen by weight.
	/// </summary>
	public bool SpawnAreaLoot(int index) {
		if (index < 0 || index >= lootAreas.Length) {
			return false;
		}

		// Rates and types are passed as parallel arrays: weaponDropRate pairs with WEAPONS,
		// clothingDropRate with CLOTHING and consumableDropRate with CONSUMABLES. Reordering one
		// array without the other changes the odds.
		lootAreas[index].SpawnLoot(
			Util.WeightedChoice<LootArea.LootType>(
				new float[] {
					ServerSideSettings.CurrentSettings().weaponDropRate,
					ServerSideSettings.CurrentSettings().clothingDropRate,
					ServerSideSettings.CurrentSettings().consumableDropRate
				},
				new LootArea.LootType[] {
					LootArea.LootType.WEAPONS,
					LootArea.LootType.CLOTHING,
					LootArea.LootType.CONSUMABLES
				}
			)
		);
		return true;
	}

	/// <summary>
	/// Draws a rarity and a category independently from the extra_ rates, builds the item, and
	/// drops it half a unit above the point NormalizedPositionToWalkablePosition returns for a
	/// random normalized position. The out point from that call is not used.
	/// </summary>
	public void SpawnExtraLoot() {
		Rarity loot_rarity = Util.WeightedChoice<Rarity>(
			new float[] {
				ServerSideSettings.CurrentSettings().extra_commonDropRate,
				ServerSideSettings.CurrentSettings().extra_uncommonDropRate,
				ServerSideSettings.CurrentSettings().extra_rareDropRate
			},
			new Rarity[] {
				Rarity.COMMON,
				Rarity.UNCOMMON,
				Rarity.RARE
			}
		);

		LootArea.LootType loot_type = Util.WeightedChoice<LootArea.LootType>(
			new float[] {
				ServerSideSettings.CurrentSettings().extra_weaponDropRate,
				ServerSideSettings.CurrentSettings().extra_clothingDropRate,
				ServerSideSettings.CurrentSettings().extra_consumableDropRate
			},
			new LootArea.LootType[] {
				LootArea.LootType.WEAPONS,
				LootArea.LootType.CLOTHING,
				LootArea.LootType.CONSUMABLES
			}
		);

		Vector2 point;

		switch (loot_type) {
			case LootArea.LootType.WEAPONS:
				{
					// When CreateRandom yields null, nothing drops on this call.
					WeaponPickup weapon_pickup = WeaponPickup.CreateRandom(loot_rarity);
					
					if (weapon_pickup != null) {
						// Random.Range(0, 2) with ints returns 0 or 1, so half of the weapons are
						// flipped 180 degrees about the forward axis before a random yaw is
						// applied.
						weapon_pickup.Drop(
							NormalizedPositionToWalkablePosition(new Vector2(UnityEngine.Random.Range(0f, 1f), UnityEngine.Random.Range(0f, 1f)), out point, E_NAV_GROUP.SMALL) + Vector3.up * 0.5f,
							(UnityEngine.Random.Range(0, 2) == 0 ? Quaternion.Euler(Vector3.forward * 180f) : Quaternion.identity) * Quaternion.Euler(Vector3.up * UnityEngine.Random.Range(0f, 360f))
						);
					}
				}
				break;

			case LootArea.LootType.CLOTHING:
				{
					ClothingPickup clothing_pickup = ClothingPickup.CreateRandom(loot_rarity, Clothing.Type.COUNT);
					
					if (clothing_pickup != null) {
						clothing_pickup.Drop(
							NormalizedPositionToWalkablePosition(new Vector2(UnityEngine.Random.Range(0f, 1f), UnityEngine.Random.Range(0f, 1f)), out point, E_NAV_GROUP.SMALL) + Vector3.up * 0.5f,
							Quaternion.Euler(Vector3.up * UnityEngine.Random.Range(0f, 360f))
						);
					}
				}
				break;

			case LootArea.LootType.CONSUMABLES:
				{
					// 0 selects ammo (ammoDropRate) and 1 selects health (healthDropRate); the
					// switch below relies on exactly these two values.
					int consumableSpawnType = Util.WeightedChoice<int>(
						new float[] {
							ServerSideSettings.CurrentSettings().ammoDropRate,
							ServerSideSettings.CurrentSettings().healthDropRate
						},
						new int[] {
							0,
							1
						}
					);

					switch (consumableSpawnType) {
						case 0:
							{
								// smgDropRate, shotgunDropRate and rifleDropRate weight LIGHT,
								// MEDIUM and HEAVY ammo, in that order.
								Weapon.Type ammo_type = Util.WeightedChoice<Weapon.Type>(
									new float[] {
										ServerSideSettings.CurrentSettings().smgDropRate,
										ServerSideSettings.CurrentSettings().shotgunDropRate,
										ServerSideSettings.CurrentSettings().rifleDropRate
									},
									new Weapon.Type[] {
										Weapon.Type.LIGHT,
										Weapon.Type.MEDIUM,
										Weapon.Type.HEAVY
									}
								);
								
								AmmoPickup ammoPickup = AmmoPickup.Create(ammo_type, false);
								
								if (ammoPickup != null) {
									ammoPickup.Drop(
										NormalizedPositionToWalkablePosition(new Vector2(UnityEngine.Random.Range(0f, 1f), UnityEngine.Random.Range(0f, 1f)), out point, E_NAV_GROUP.SMALL) + Vector3.up * 0.5f,
										Quaternion.Euler(Vector3.up * UnityEngine.Random.Range(0f, 360f))
									);
								}
							}
							break;

						case 1:
							{
								HealthPickup healthPickup = HealthPickup.Create();
								
								if (healthPickup != null) {
									healthPickup.Drop(
										NormalizedPositionToWalkablePosition(new Vector2(UnityEngine.Random.Range(0f, 1f), UnityEngine.Random.Range(0f, 1f)), out point, E_NAV_GROUP.SMALL) + Vector3.up * 0.5f,
										Quaternion.Euler(Vector3.up * UnityEngine.Random.Range(0f, 360f))
									);
								}
							}
							break;
					}
				}
				break;
		}
	}

	/// <summary>
	/// Drops a new dinosaur of the given type at pos, with random yaw and its base prefab's
	/// starting health. Nothing happens when Create returns null.
	/// </summary>
	public void SpawnOneDino(E_DINO_TYPE dinoType, Vector3 pos) {
		WorldDinosaur dino = WorldDinosaur.Create(dinoType);
		if (dino != null) {
			dino.Drop(pos, Quaternion.Euler(Vector3.up * UnityEngine.Random.Range(0f, 360f)), dino.basePrefab.startingHealth);
		}
	}

	/// <summary>
	/// Makes the same weighted choices as SpawnExtraLoot, but at the caller's position, still
	/// raised 0.5 units. In AR mode, weapons come from CreateRandomForArMode instead.
	/// </summary>
	public void SpawnOneLoot(LootArea.LootType type, Vector3 pos) {
		Rarity loot_rarity = Util.WeightedChoice<Rarity>(
			new float[] {
				ServerSideSettings.CurrentSettings().extra_commonDropRate,
				ServerSideSettings.CurrentSettings().extra_uncommonDropRate,
				ServerSideSettings.CurrentSettings().extra_rareDropRate
			},
			new Rarity[] {
				Rarity.COMMON,
				Rarity.UNCOMMON,
				Rarity.RARE
			}
		);

		switch (type) {
			case LootArea.LootType.WEAPONS:
				{
					WeaponPickup weapon_pickup;
	
					if (ArMatchManager.inArMode) {
						weapon_pickup = WeaponPickup.CreateRandomForArMode(loot_rarity);
					} else {
						weapon_pickup = WeaponPickup.CreateRandom(loot_rarity);
					}

					if (weapon_pickup != null) {
						weapon_pickup.Drop(
							pos + Vector3.up * 0.5f,
							(UnityEngine.Random.Range(0, 2) == 0 ? Quaternion.Euler(Vector3.forward * 180f) : Quaternion.identity) * Quaternion.Euler(Vector3.up * UnityEngine.Random.Range(0f, 360f))
						);
					}
				}
				break;

			case LootArea.LootType.CLOTHING:
				{
					ClothingPickup clothing_pickup = ClothingPickup.CreateRandom(loot_rarity, Clothing.Type.COUNT);
					
					if (clothing_pickup != null) {
						clothing_pickup.Drop(
							pos + Vector3.up * 0.5f,
							Quaternion.Euler(Vector3.up * UnityEngine.Random.Range(0f, 360f))
						);
					}
				}
				break;

			case LootArea.LootType.CONSUMABLES:
				{
					int consumableSpawnType = Util.WeightedChoice<int>(
						new float[] {
							ServerSideSettings.CurrentSettings().ammoDropRate,
							ServerSideSettings.CurrentSettings().healthDropRate
						},
						new int[] {
							0,
							1
						}
					);

					switch (consumableSpawnType) {
						case 0:
							{
								Weapon.Type ammo_type = Util.WeightedChoice<Weapon.Type>(
									new float[] {
										ServerSideSettings.CurrentSettings().smgDropRate,
										ServerSideSettings.CurrentSettings().shotgunDropRate,
										ServerSideSettings.CurrentSettings().rifleDropRate
									},
									new Weapon.Type[] {
										Weapon.Type.LIGHT,
										Weapon.Type.MEDIUM,
										Weapon.Type.HEAVY
									}
								);
								
								AmmoPickup ammoPickup = AmmoPickup.Create(ammo_type, false);
								
								if (ammoPickup != null) {
									ammoPickup.Drop(
										pos + Vector3.up * 0.5f,
										Quaternion.Euler(Vector3.up * UnityEngine.Random.Range(0f, 360f))
									);
								}
							}
							break;

						case 1:
							{
								HealthPickup healthPickup = HealthPickup.Create();
								
								if (healthPickup != null) {
									healthPickup.Drop(
										pos + Vector3.up * 0.5f,
										Quaternion.Euler(Vector3.up * UnityEngine.Random.Range(0f, 360f))
									);
								}
							}
							break;
					}
				}
				break;
		}
	}

	/// <summary>
	/// Calls WeaponPickup.CreateDefault numGuns times and discards the results; zero or negative
	/// numGuns creates nothing.
	/// </summary>
	public void MakeDefaultGunPickups(int numGuns) {
		for (int i = 0; i < numGuns; ++i) {
			WeaponPickup.CreateDefault();
		}
	}

	/// <summary>
	/// Every Register method follows one pattern. It appends the pickup to its list, then maps each
	/// collider found by GetComponentsInChildren (root included, inactive children excluded by
	/// default) in both the segmented map and the typed map. Colliders already mapped are skipped.
	/// </summary>
	public void RegisterDefaultGunPickup(WeaponPickup gunPickup) {
		defaultGunPickups.Add(gunPickup);

		Collider[] colliders = gunPickup.GetComponentsInChildren<Collider>();
		foreach (Collider c in colliders) {
			RegisterIWorldPickupCollider(c, gunPickup);

			if (!gunPickupColliderDictionary.ContainsKey(c)) {
				gunPickupColliderDictionary.Add(c, gunPickup);
			}
		}
	}

	/// <summary>
	/// Uses the same typed map as default guns but a separate list, gunPickups, which DropGunPickup
	/// searches first.
	/// </summary>
	public void RegisterGunPickup(WeaponPickup gunPickup) {
		gunPickups.Add(gunPickup);

		Collider[] colliders = gunPickup.GetComponentsInChildren<Collider>();
		foreach (Collider c in colliders) {
			RegisterIWorldPickupCollider(c, gunPickup);

			if (!gunPickupColliderDictionary.ContainsKey(c)) {
				gunPickupColliderDictionary.Add(c, gunPickup);
			}
		}
	}

	/// <summary>
	/// Dinosaurs get only segmented-map entries, so TryGetIWorldPickupFromCollider can return a
	/// WorldDinosaur; they are kept in no list.
	/// </summary>
	public void RegisterWorldDinosaur(WorldDinosaur worldDinosaur) {
		Collider[] colliders = worldDinosaur.GetComponentsInChildren<Collider>();
		foreach (Collider c in colliders) {
			RegisterIWorldPickupCollider(c, worldDinosaur);
		}
	}

	public void RegisterClothingPickup(ClothingPickup clothingPickup) {
		clothingPickups.Add(clothingPickup);

		Collider[] colliders = clothingPickup.GetComponentsInChildren<Collider>();
		foreach (Collider c in colliders) {
			RegisterIWorldPickupCollider(c, clothingPickup);

			if (!clothingPickupColliderDictionary.ContainsKey(c)) {
				clothingPickupColliderDictionary.Add(c, clothingPickup);
			}
		}
	}

	public void RegisterAmmoPickup(AmmoPickup ammoPickup) {
		ammoPickups.Add(ammoPickup);

		Collider[] colliders = ammoPickup.GetComponentsInChildren<Collider>();
		foreach (Collider c in colliders) {
			RegisterIWorldPickupCollider(c, ammoPickup);

			if (!ammoPickupColliderDictionary.ContainsKey(c)) {
				ammoPickupColliderDictionary.Add(c, ammoPickup);
			}
		}
	}

	public void RegisterHealthPickup(HealthPickup healthPickup) {
		healthPickups.Add(healthPickup);

		Collider[] colliders = healthPickup.GetComponentsInChildren<Collider>();
		foreach (Collider c in colliders) {
			RegisterIWorldPickupCollider(c, healthPickup);

			if (!healthPickupColliderDictionary.ContainsKey(c)) {
				healthPickupColliderDictionary.Add(c, healthPickup);
			}
		}
	}

	public void RegisterGrenadePickup(GrenadePickup grenadePickup) {
		grenadePickups.Add(grenadePickup);

		Collider[] colliders = grenadePickup.GetComponentsInChildren<Collider>();
		foreach (Collider c in colliders) {
			RegisterIWorldPickupCollider(c, grenadePickup);

			if (!grenadePickupColliderDictionary.ContainsKey(c)) {
				grenadePickupColliderDictionary.Add(c, grenadePickup);
			}
		}
	}

	public void RegisterCratePickup(CratePickup cratePickup) {
		cratePickups.Add(cratePickup);

		Collider[] colliders = cratePickup.GetComponentsInChildren<Collider>();
		foreach (Collider c in colliders) {
			RegisterIWorldPickupCollider(c, cratePickup);

			if (!cratePickupColliderDictionary.ContainsKey(c)) {
				cratePickupColliderDictionary.Add(c, cratePickup);
			}
		}
	}

	/// <summary>
	/// Master client only. Negative IDs are ignored. Regular gun pickups are searched before
	/// default ones, and only a hidden pickup whose view ID matches is dropped. An unmatched or
	/// visible pickup leaves the call without effect.
	/// </summary>
	[PunRPC]
	protected void DropGunPickup(Vector3 position, Quaternion orientation, int pickupId) {
		if (!PhotonNetwork.isMasterClient) {
			return;
		}

		if (pickupId < 0) {
			return;
		}

		foreach (WeaponPickup pickup in gunPickups) {
			if (pickup.IsHidden() && pickup.photonView.viewID == pickupId) {
				pickup.Drop(position, orientation);
				return;
			}
		}
		foreach (WeaponPickup pickup in defaultGunPickups) {
			if (pickup.IsHidden() && pickup.photonView.viewID == pickupId) {
				pickup.Drop(position, orientation);
				return;
			}
		}
	}

	/// <summary>
	/// Same master-only lookup as DropGunPickup, but without the negative ID check.
	/// </summary>
	[PunRPC]
	protected void DropClothingPickup(Vector3 position, Quaternion orientation, int pickupId) {
		if (!PhotonNetwork.isMasterClient) {
			return;
		}

		foreach (ClothingPickup pickup in clothingPickups) {
			if (pickup.IsHidden() && pickup.photonView.viewID == pickupId) {
				pickup.Drop(position, orientation);
				return;
			}
		}
	}

	/// <summary>
	/// Master-only; drops the first hidden ammo pickup with this view ID, if one exists.
	/// </summary>
	[PunRPC]
	protected void DropAmmoPickup(Vector3 position, Quaternion orientation, int pickupId) {
		if (!PhotonNetwork.isMasterClient) {
			return;
		}

		foreach (AmmoPickup pickup in ammoPickups) {
			if (pickup.IsHidden() && pickup.photonView.viewID == pickupId) {
				pickup.Drop(position, orientation);
				return;
			}
		}
	}

	[PunRPC]
	protected void DismountDino(Vector3 position, Quaternion orientation, int dinoId, float health) {
		if (!PhotonNetwork.isMasterClient) {
			return;
		}

		PhotonView potentialDinoView = PhotonView.Find(dinoId);

		if (potentialDinoView != null) {
			WorldDinosaur dino = potentialDinoView.GetComponent<WorldDinosaur>();
			if (dino != null) {
				dino.Drop(position, orientation, health);
				return;
			}
		}
	}

	[PunRPC]
	protected void CrateAmmoPickup(int pickupId, int crateId, Vector3 position) {
		if (!PhotonNetwork.isMasterClient) {
			return;
		}

		foreach (AmmoPickup pickup in ammoPickups) {
			if (pickup.IsHidden() && pickup.photonView.viewID == pickupId) {
				pickup.Crate(crateId, position);
				return;
			}
		}
	}

	[PunRPC]
	protected void DropHealthPickup(Vector3 position, Quaternion orientation, int pickupId) {
		if (!PhotonNetwork.isMasterClient) {
			return;
		}

		foreach (HealthPickup pickup in healthPickups) {
			if (pickup.IsHidden() && pickup.photonView.viewID == pickupId) {
				pickup.Drop(position, orientation);
				return;
			}
		}
	}

	[PunRPC]
	protected void DropGrenadePickup(Vector3 position, Quaternion orientation, int pickupId) {
		if (!PhotonNetwork.isMasterClient) {
			return;
		}

		foreach (GrenadePickup pickup in grenadePickups) {
			if (pickup.IsHidden() && pickup.photonView.viewID == pickupId) {
				pickup.Drop(position, orientation);
				return;
			}
		}
	}

	[PunRPC]
	protected void DropCratePickup(Vector3 position, Quaternion orientation, int pickupId) {
		if (!PhotonNetwork.isMasterClient) {
			return;
		}

		foreach (CratePickup pickup in cratePickups) {
			if (pickup.IsHidden() && pickup.photonView.viewID == pickupId) {
				pickup.Drop(position, orientation);
				return;
			}
		}
	}

	[PunRPC]
	protected void DoGrenadeEffect(Vector3 position) {
	}

	[PunRPC]
	protected void DoGrenadeSplash(Vector3 position) {
	}

	/// <summary>
	/// Coroutine that waits through Util.WaitForSeconds, then hands the object back to
	/// ObjectPoolManager. It runs only when started with StartCoroutine.
	/// </summary>
	IEnumerator WaitThenDestroyPooled(GameObject pooledObject, float waitTime) {
		yield return Util.WaitForSeconds(waitTime, 0.1f);
		ObjectPoolManager.DestroyPooled(pooledObject);
		yield break;
	}

	[PunRPC]
	protected void GiveBonusGun(string descriptorJson, int recipientId, PhotonMessageInfo info) {
		// Only the client that owns the recipient may ask for its bonus gun.
		PhotonView recipientView = PhotonView.Find(recipientId);
		// All three conditions must hold, and they are checked before the JSON is parsed; a
		// failing request is dropped silently.
		if (!PhotonNetwork.isMasterClient || recipientView == null || recipientView.ownerId != info.sender.ID) {
			return;
		}

		Weapon.WeaponDescriptor weaponDesc = JsonUtility.FromJson<Weapon.WeaponDescriptor>(descriptorJson);

		if (weaponDesc != null) {
			// The descriptor is marked as a reward before the pickup is built from it.
			weaponDesc.isReward = true;

			Vector2 point;

			WeaponPickup pickup = WeaponPickup.CreateFromDescriptor(weaponDesc);
			pickup.Drop(
				NormalizedPositionToWalkablePosition(new Vector2(UnityEngine.Random.Range(0f, 1f), UnityEngine.Random.Range(0f, 1f)), out point, E_NAV_GROUP.SMALL) + Vector3.up * 0.5f,
				(UnityEngine.Random.Range(0, 2) == 0 ? Quaternion.Euler(Vector3.forward * 180f) : Quaternion.identity) * Quaternion.Euler(Vector3.up * UnityEngine.Random.Range(0f, 360f))
			);

			// The gun is dropped first, then given to the recipient's view ID through a PickUp RPC
			// sent to the master client.
			pickup.photonView.RPC("PickUp", PhotonTargets.MasterClient, recipientId);
		}
	}

	/// <summary>
	/// Gives a player uncommon body armor, leg armor and shoes, an uncommon melee weapon and one
	/// health pickup. Each item is dropped half a unit above world origin, then claimed for the
	/// player's view ID through a PickUp RPC to the master. Items whose Create returns null are
	/// skipped.
	/// </summary>
	public void OutfitPlayerForArMode(NetworkedPlayer player) {
		Clothing.Type[] clothingTypes = { Clothing.Type.BODY_ARMOR, Clothing.Type.LEG_ARMOR, Clothing.Type.SHOES };
		foreach (Clothing.Type clothingType in clothingTypes) {
			ClothingPickup clothingPickup = ClothingPickup.CreateRandom(Rarity.UNCOMMON, clothingType);
			if (clothingPickup != null) {
				Util.LogFormat("Outfitting {0} in AR with {1}", player.name, JsonUtility.ToJson(clothingPickup.descriptor));
				clothingPickup.Drop(
				  Vector3.up * 0.5f,
				  Quaternion.Euler(Vector3.up * UnityEngine.Random.Range(0f, 360f))
				);
				clothingPickup.photonView.RPC("PickUp", PhotonTargets.MasterClient, player.photonView.viewID);
			}
		}

		WeaponPickup weaponPickup = WeaponPickup.CreateRandom(Rarity.UNCOMMON, Weapon.Type.MELEE);
		if (weaponPickup != null) {
			Util.LogFormat("Outfitting {0} in AR with {1}", player.name, JsonUtility.ToJson(weaponPickup.gunDescriptor));
			weaponPickup.Drop(
			  Vector3.up * 0.5f,
			  Quaternion.Euler(Vector3.up * UnityEngine.Random.Range(0f, 360f))
			);
			weaponPickup.photonView.RPC("PickUp", PhotonTargets.MasterClient, player.photonView.viewID);
		}

		HealthPickup healthPickup = HealthPickup.Create();
		if (healthPickup != null) {
			Util.LogFormat("Outfitting {0} in AR with health", player.name);
			healthPickup.Drop(
			  Vector3.up * 0.5f,
			  Quaternion.Euler(Vector3.up * UnityEngine.Random.Range(0f, 360f))
			);
			healthPickup.photonView.RPC("PickUp", PhotonTargets.MasterClient, player.photonView.viewID);
		}
	}

	[PunRPC]
	protected void MakeCrate(int recipientId) {
		if (!PhotonNetwork.isMasterClient) {
			return;
		}

		PhotonView potentialRecipient = PhotonView.Find(recipientId);

		if (potentialRecipient == null) {
			return;
		}

		Vector2 point;

		CratePickup cratePickup = CratePickup.Create();
		cratePickup.Drop(
			NormalizedPositionToWalkablePosition(new Vector2(UnityEngine.Random.Range(0f, 1f), UnityEngine.Random.Range(0f, 1f)), out point, E_NAV_GROUP.SMALL) + Vector3.up * 0.5f,
			Quaternion.Euler(Vector3.up * UnityEngine.Random.Range(0f, 360f)),
			true
		);
		cratePickup.Hide();
		potentialRecipient.RPC("RegisterCrate", PhotonTargets.All, cratePickup.photonView.viewID);
	}

	[PunRPC]
	protected void MakeDrops(int recipientId) {
		if (!PhotonNetwork.isMasterClient) {
			return;
		}

		PhotonView potentialRecipient = PhotonView.Find(recipientId);

		if (potentialRecipient == null) {
			return;
		}

		Vector2 point;

		HealthPickup healthPickup = HealthPickup.Create();
		healthPickup.Drop(
			NormalizedPositionToWalkablePosition(new Vector2(UnityEngine.Random.value, UnityEngine.Random.value), out point, E_NAV_GROUP.SMALL) + Vector3.up * 0.5f,
			Quaternion.identity,
			true
		);
		healthPickup.Hide();
		potentialRecipient.RPC("RegisterDrops", PhotonTargets.All, healthPickup.photonView.viewID, -1, -1, -1);
	}

	/// <summary>
	/// Debug aid. It samples a 151 by 151 grid, since i and j run from 0 to 150 inclusive in steps
	/// of 1/150, giving 22,801 points. For each point it asks NavMeshHandler for a SMALL-group path
	/// to the arena centre. A green X marks a complete path, and red marks a partial or failed one.
	/// The lines last 500 seconds.
	/// </summary>
	public void TestReachability() {
		Vector3 bestSpawn = NormalizedPositionToWorldPosition(new Vector2(0.5f, 0.5f));

		Vector3 mapTilePos;

		UnityEngine.AI.NavMeshPath path = new UnityEngine.AI.NavMeshPath();
		Vector2 point;
		// Half the size of each drawn X, in world units.
		float boxHalfDim = 0.5f;
		
		for (int i = 0; i <= 150; ++i) {
			for (int j = 0; j <= 150; ++j) {
				mapTilePos = NormalizedPositionToWalkablePosition(new Vector2(i/150f, j/150f), out point, E_NAV_GROUP.SMALL);

				if (NavMeshHandler.CalculatePath(mapTilePos, bestSpawn, E_NAV_GROUP.SMALL, path)) {
					Debug.DrawLine(mapTilePos + (Vector3.left + Vector3.back) * boxHalfDim, mapTilePos + (Vector3.right + Vector3.forward) * boxHalfDim, (path.status == UnityEngine.AI.NavMeshPathStatus.PathComplete) ? Color.green : Color.red, 500f);
					Debug.DrawLine(mapTilePos + (Vector3.left + Vector3.forward) * boxHalfDim, mapTilePos + (Vector3.right + Vector3.back) * boxHalfDim, (path.status == UnityEngine.AI.NavMeshPathStatus.PathComplete) ? Color.green : Color.red, 500f);
				}
				else {
					Debug.DrawLine(mapTilePos + (Vector3.left + Vector3.back) * boxHalfDim, mapTilePos + (Vector3.right + Vector3.forward) * boxHalfDim, Color.red, 500f);
					Debug.DrawLine(mapTilePos + (Vector3.left + Vector3.forward) * boxHalfDim, mapTilePos + (Vector3.right + Vector3.back) * boxHalfDim, Color.red, 500f);
				}
			}
		}
	}
}
