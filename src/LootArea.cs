/*
 * Spawns loot around this area each time SpawnLoot is called. One call in five first tries to
 * place a dinosaur allowed by the reach flags. If no dinosaur type is available or no nav mesh
 * point is found, it instead rolls an item rarity from the area's rarity and drops a weapon,
 * clothing item or consumable at a random nav mesh point within radius. Weapon and ammo drops
 * scatter up to two ammo pickups nearby. Editor gizmos show the radius tinted by rarity.
 */
using UnityEngine;
using UnityEngine.AI;

using Random = UnityEngine.Random;

public class LootArea : MonoBehaviour
{
	[SerializeField]
	private Rarity rarity;

	/// <summary>
	/// Maximum horizontal offset of an item's aim point from the area; it is also the gizmo sphere
	/// radius.
	/// </summary>
	[SerializeField]
	private float radius;

	[SerializeField]
	private Transform reachableBasis;

	[SerializeField]
	private bool reachesSmall;

	[SerializeField]
	private bool reachesMedium;

	[SerializeField]
	private bool reachesLarge;

	public void SpawnLoot(LootType ofType)
	{
		// Unity's overloaded equality makes this true for a destroyed component, so a late call
		// does nothing.
		if (this == null) { return; }

		NavMeshHit navMeshHit;
		// The int overload excludes 5 and gives 0 to 4, so this branch runs one time in five.
		if (Random.Range(0, 5) == 0)
		{
			var dinoType = WorldDinosaur.GetDinosaurTypeForSpawn(reachesSmall, reachesMedium, reachesLarge);
			// NONE means "no dinosaur available", which falls through to normal loot.
			if (dinoType != E_DINO_TYPE.NONE)
			{
				// RAPTOR samples SMALL, TRI samples MEDIUM, and any other type samples LARGE.
				var navGroup = E_NAV_GROUP.LARGE;
				if (dinoType == E_DINO_TYPE.RAPTOR)
				{
					navGroup = E_NAV_GROUP.SMALL;
				}
				else if (dinoType == E_DINO_TYPE.TRI)
				{
					navGroup = E_NAV_GROUP.MEDIUM;
				}
				// Once sampling succeeds, the call returns even if Create yields null, so no item
				// drops either; a failed sample falls through to item loot.
				if (NavMeshHandler.SamplePosition(transform.position, out navMeshHit, float.PositiveInfinity, navGroup))
				{
					var dino = WorldDinosaur.Create(dinoType);
					if (dino != null)
					{
						dino.Drop(navMeshHit.position + (Vector3.up * 0.8f), Quaternion.Euler(Vector3.up * Random.Range(0f, 360f)), dino.basePrefab.startingHealth, false);
					}
					return;
				}
			}
		}
		Rarity itemRarity;
		// Weights pair in order with RARE, UNCOMMON and COMMON: a RARE area uses 3:2:1, an
		// UNCOMMON area 0.5:3:1, and any other rarity 1:2.5:6.
		switch (rarity)
		{
			case Rarity.RARE:
				itemRarity = Util.WeightedChoice(new float[] { 3, 2, 1 }, new Rarity[] { Rarity.RARE, Rarity.UNCOMMON, Rarity.COMMON });
				break;
			case Rarity.UNCOMMON:
				itemRarity = Util.WeightedChoice(new float[] { 0.5f, 3, 1 }, new Rarity[] { Rarity.RARE, Rarity.UNCOMMON, Rarity.COMMON });
				break;
			default:
				itemRarity = Util.WeightedChoice(new float[] { 1, 2.5f, 6 }, new Rarity[] { Rarity.RARE, Rarity.UNCOMMON, Rarity.COMMON });
				break;
		}
		// Number of ammo pickups to scatter is 0, 1 or 2, weighted 1:4:1.
		var rounds = Util.WeightedChoice(new float[] { 1, 4, 1 }, new int[] { 0, 1, 2 });

		switch (ofType)
		{
			case LootType.WEAPONS:
				// The aim point takes a random yaw and a random distance up to radius from the
				// area, then snaps to the nearest HUMAN nav point; if sampling fails, nothing
				// drops.
				if (NavMeshHandler.SamplePosition(transform.position + Quaternion.Euler(0f, Random.Range(0f, 360f), 0f) * Vector3.forward * Random.Range(0f, radius), out navMeshHit, float.PositiveInfinity, E_NAV_GROUP.HUMAN))
				{
					WeaponPickup pickup = WeaponPickup.CreateRandom(itemRarity);
					if (pickup != null)
					{
						pickup.Drop(navMeshHit.position + Vector3.up * 0.5f, Quaternion.Euler(0f, Random.Range(0f, 360f), 0f), false);
						if (pickup.GetGunType() != Weapon.Type.MELEE)
						{
							for (int i = 0; i < rounds; i++)
							{
								var destination = navMeshHit.position + Quaternion.Euler(0f, Random.Range(0f, 360f), 0f) * Vector3.forward * Random.Range(0.7f, 1.5f);
								AmmoPickup ammoPickup = AmmoPickup.Create(pickup.GetGunType(), false);
								// A blocked path from the reference point skips that round. The
								// call also overwrites navMeshHit, so each later round measures
								// its 0.7 to 1.5 unit offset from the position this Raycast
								// reported.
								if (NavMesh.Raycast(navMeshHit.position, destination, out navMeshHit, NavMesh.AllAreas))
								{
									continue;
								}
								ammoPickup.Drop(destination + (Vector3.up * 0.25f), Quaternion.Euler(Vector3.up * Random.Range(0f, 360f)), false);
							}
						}
					}
				}
				break;
			case LootType.CLOTHING:
				if (NavMeshHandler.SamplePosition(transform.position + Quaternion.Euler(0f, Random.Range(0f, 360f), 0f) * Vector3.forward * Random.Range(0f, radius), out navMeshHit, float.PositiveInfinity, E_NAV_GROUP.HUMAN))
				{
					var pickup = ClothingPickup.CreateRandom(itemRarity, Clothing.Type.COUNT);
					if (pickup != null)
					{
						pickup.Drop(navMeshHit.position + Vector3.up * 0.5f, Quaternion.Euler(0f, Random.Range(0f, 360f), 0f), false);
					}
				}
				break;
			case LootType.CONSUMABLES:
				if (NavMeshHandler.SamplePosition(transform.position + Quaternion.Euler(0f, Random.Range(0f, 360f), 0f) * Vector3.forward * Random.Range(0f, radius), out navMeshHit, float.PositiveInfinity, E_NAV_GROUP.HUMAN))
				{
					// ammoDropRate weights result 0, which is ammo, and healthDropRate weights
					// result 1, which is health.
					switch (Util.WeightedChoice(new[] { ServerSideSettings.CurrentSettings().ammoDropRate, ServerSideSettings.CurrentSettings().healthDropRate }, new[] { 0, 1 }))
					{
						case 0:
							// The smg, shotgun and rifle rates weight LIGHT, MEDIUM and HEAVY in
							// that order, and every round in this drop uses the chosen type.
							Weapon.Type weaponType = Util.WeightedChoice(new[] { ServerSideSettings.CurrentSettings().smgDropRate, ServerSideSettings.CurrentSettings().shotgunDropRate, ServerSideSettings.CurrentSettings().rifleDropRate }, new[] { Weapon.Type.LIGHT, Weapon.Type.MEDIUM, Weapon.Type.HEAVY });
							for (int i = 0; i < rounds; i++)
							{
								var destination = navMeshHit.position + Quaternion.Euler(0f, Random.Range(0f, 360f), 0f) * Vector3.forward * Random.Range(0.7f, 1.5f);
								AmmoPickup ammoPickup = AmmoPickup.Create(weaponType, false);
								if (ammoPickup != null)
								{
									if (NavMesh.Raycast(navMeshHit.position, destination, out navMeshHit, NavMesh.AllAreas))
									{
										continue;
									}
									ammoPickup.Drop(destination + (Vector3.up * 0.25f), Quaternion.Euler(Vector3.up * Random.Range(0f, 360f)), false);
								}
							}
							break;
						case 1:
							HealthPickup pickup = HealthPickup.Create();
							if (pickup != null)
							{
								pickup.Drop(navMeshHit.position + (Vector3.up * 0.8f), Quaternion.Euler(Vector3.up * Random.Range(0f, 360f)), false);
							}
							break;
					}
				}
				break;
		}
	}

	/// <summary>
	/// The sphere is raised 15 units above the area; a rarity outside these cases keeps the last
	/// Gizmos.color.
	/// </summary>
	private void OnDrawGizmos()
	{
		switch (rarity)
		{
			case Rarity.COMMON:
				Gizmos.color = new Color32(229, 229, 229, 255);
				break;
			case Rarity.UNCOMMON:
				Gizmos.color = new Color32(127, 127, 255, 255);
				break;
			case Rarity.RARE:
				Gizmos.color = new Color32(170, 140, 197, 255);
				break;
		}
		Gizmos.DrawSphere(transform.position + Vector3.up * 15, radius);
	}

	private void OnDrawGizmosSelected()
	{
		switch (rarity)
		{
			case Rarity.COMMON:
				Gizmos.color = new Color32(229, 229, 229, 255);
				break;
			case Rarity.UNCOMMON:
				Gizmos.color = new Color32(127, 127, 255, 255);
				break;
			case Rarity.RARE:
				Gizmos.color = new Color32(170, 140, 197, 255);
				break;
		}
		Gizmos.DrawSphere(transform.position + Vector3.up * 15, radius);
		// When the area is selected, three inner spheres at 95, 90 and 85 percent of radius are
		// layered inside the outer one.
		Gizmos.DrawSphere(transform.position + Vector3.up * 15, radius * 0.95f);
		Gizmos.DrawSphere(transform.position + Vector3.up * 15, radius * 0.9f);
		Gizmos.DrawSphere(transform.position + Vector3.up * 15, radius * 0.85f);
	}

	public enum LootType
	{
		WEAPONS,
		CLOTHING,
		CONSUMABLES
	}
}
