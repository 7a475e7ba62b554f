using UnityEngine;
using UnityEngine.AI;

namespace Host
{
    // The loot and dinosaur prefabs: each pickup is a PhotonView with its WorldPickup and a trigger child that a
    // walking player enters; each world dinosaur names its ridden model. Art is blank.
    public static partial class Prefabs
    {
        // Arena's layers: pickups on 6, dinosaurs on 11 (bots look for loot on these).
        public const int PickupLayer = 6, DinoLayer = 11;

        static partial void RegisterPickups()
        {
            Resources.Register("Prefabs/HealthPickup", () => Pickup<HealthPickup, WorldPickupTrigger>("HealthPickup").gameObject);
            Resources.Register("Prefabs/CratePickup", () => Pickup<CratePickup, WorldPickupTrigger>("CratePickup").gameObject);
            Resources.Register("Prefabs/WeaponPickup", () => Pickup<WeaponPickup, WorldPickupTrigger>("WeaponPickup").gameObject);
            Resources.Register("Prefabs/ClothingPickup", () => Pickup<ClothingPickup, WorldPickupTrigger>("ClothingPickup").gameObject);
            Resources.Register("Prefabs/AmmoPickup", () =>
            {
                AmmoPickup pickup = Pickup<AmmoPickup, AmmoPickupTrigger>("AmmoPickup");
                Build.Set(pickup.GetComponentInChildren<AmmoPickupTrigger>(), "ammoPickup", pickup);
                return pickup.gameObject;
            });

            // Per kind: health, body size, trigger margin, turn rate, reach, close and far breadth, damage, period,
            // attack delay, lunge distance and speed (health and damage on the players' 0..1 scale).
            Resources.Register("Prefabs/Dinos/Raptor_World", () => Dino(E_DINO_TYPE.RAPTOR, "Raptor", 1.5f, 2f, 0.5f, 240f, 2f, 1f, 1.5f, 0.15f, 0.5f, 0.2f, 3f, 12f));
            Resources.Register("Prefabs/Dinos/Tric_World", () => Dino(E_DINO_TYPE.TRI, "Tric", 3f, 3f, 1f, 150f, 2.5f, 1.5f, 2f, 0.25f, 0.9f, 0.3f, 2f, 8f));
            Resources.Register("Prefabs/Dinos/Rex_World", () => Dino(E_DINO_TYPE.REX, "Rex", 4f, 4f, 1.5f, 120f, 3.5f, 1.5f, 3f, 0.4f, 1.2f, 0.4f, 2f, 8f));
        }

        // Root (PhotonView, the pickup, a blank model) and the trigger child that the pickup moves out of reach when hidden.
        private static TPickup Pickup<TPickup, TTrigger>(string name) where TPickup : WorldPickup where TTrigger : WorldPickupTrigger
        {
            GameObject go = Build.Object(name);
            go.layer = PickupLayer;
            Build.Add<PhotonView>(go);
            Build.Add<MeshRenderer>(Build.Object("Model", go)).sharedMaterial = new Material(Shader.Find("Standard"));
            GameObject trigger = Build.Object("Trigger", go);
            trigger.layer = PickupLayer;
            Trigger(trigger, 1f);
            return Build.Add<TPickup>(go, ("pickupTrigger", Build.Add<TTrigger>(trigger)));
        }

        private static GameObject Dino(E_DINO_TYPE type, string name, float health, float size, float triggerMargin, float turnRate, float reach,
            float closeBreadth, float farBreadth, float damage, float period, float attackDelay, float lungeDistance, float lungeSpeed)
        {
            // The ridden model, an asset of its own that the rider's body takes a copy of.
            GameObject ridden = Build.Object(name);
            GameObject riddenModel = Build.Object("Model", ridden);
            Build.Add<MeshRenderer>(riddenModel);
            Build.Add<Animator>(riddenModel);
            Build.Add<DinoSounds>(riddenModel);
            BaseDinosaur basePrefab = Build.Add<BaseDinosaur>(ridden, ("startingHealth", health), ("turnRate", turnRate), ("attackReach", reach),
                ("attackCloseBreadth", closeBreadth), ("attackFarBreadth", farBreadth), ("attackDamage", damage), ("attackPeriod", period),
                ("attackAnimationDelay", attackDelay), ("lungeDistance", lungeDistance), ("lungeSpeed", lungeSpeed),
                ("attackImpactEffect", E_EFFECTTYPE.MELEE_IMP_BLUNT));

            GameObject go = Build.Object(name + "_World");
            go.layer = DinoLayer;
            Build.Add<PhotonView>(go);
            Build.Add<NavMeshObstacle>(go);
            BoxCollider body = Build.Add<BoxCollider>(go);
            body.size = Vector3.one * size;
            body.center = Vector3.up * size * 0.5f;
            GameObject model = Build.Object("Model", go);
            Build.Add<MeshRenderer>(model);
            Build.Add<Animator>(model);
            GameObject trigger = Build.Object("Trigger", go);
            trigger.layer = DinoLayer;
            Trigger(trigger, size * 0.5f + triggerMargin);
            Build.Add<WorldDinosaur>(go, ("dinoType", type), ("pickupTrigger", Build.Add<WorldPickupTrigger>(trigger)), ("basePrefab", basePrefab),
                ("visualRoot", model.transform), ("highlightCircle", Build.Object("Highlight", go).transform));
            return go;
        }

        private static void Trigger(GameObject go, float radius)
        {
            SphereCollider trigger = Build.Add<SphereCollider>(go);
            trigger.isTrigger = true;
            trigger.radius = radius;
        }
    }
}
