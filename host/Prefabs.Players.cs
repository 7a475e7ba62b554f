using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;

namespace Host
{
    // The players: the local human (Prefabs/NetworkedPlayer, NetworkedPlayer.Create) and the bot (Prefabs/AIPlayer).
    // Each is a PhotonView with a solid sphere and a Rigidbody (so pickups' triggers fire), the player component, a
    // Body parent that SetUpPlayer builds the head and body under, an aim node with the FireEffect and its muzzle, and
    // a spawn marker. Bots add a NavMeshAgent and their AIController, off until AIPlayer.Create turns it on.
    public static partial class Prefabs
    {
        public const string PlayerPrefab = "Prefabs/NetworkedPlayer", BotPrefab = "Prefabs/AIPlayer";

        static partial void RegisterPlayers()
        {
            Resources.Register(PlayerPrefab, () => Player<NetworkedPlayer>("NetworkedPlayer").gameObject);
            Resources.Register(BotPrefab, () =>
            {
                AIPlayer bot = Player<AIPlayer>("AIPlayer");
                NavMeshAgent agent = Build.Add<NavMeshAgent>(bot.gameObject);
                agent.enabled = false;
                AIController controller = Build.Add<AIController>(bot.gameObject, ("aiPlayer", bot), ("targetMask", (LayerMask)1),
                    ("pickupsMask", (LayerMask)(1 << PickupLayer | 1 << DinoLayer)));
                controller.enabled = false;
                Build.Set(bot, "aiController", controller);
                Build.Set(bot, "playerMask", (LayerMask)1);
                Build.Set(bot, "maxAimOffset", 1f);
                Build.Set(bot, "aimOffsetChangeSpeed", 1f);
                return bot.gameObject;
            });
        }

        private static T Player<T>(string name) where T : NetworkedPlayer
        {
            GameObject go = Build.Object(name);
            Build.Add<PhotonView>(go);
            SphereCollider collider = Build.Add<SphereCollider>(go);
            collider.center = Vector3.up * 0.75f;
            collider.radius = 0.5f;
            Build.Add<Rigidbody>(go);
            GameObject body = Build.Object("Body", go);

            GameObject aim = Build.Object("Aim", go);
            GameObject muzzle = Build.Object("Muzzle", aim);
            muzzle.transform.localPosition = new Vector3(0f, 0.75f, 0.5f);
            BulletTracer tracer = Tracer();
            FireEffect fire = Build.Add<FireEffect>(aim, ("tracer_standard", tracer), ("tracer_short", tracer), ("tracer_long", tracer),
                ("meleeMask", (LayerMask)(1 | 1 << LayerMask.NameToLayer("Obstacles"))));
            fire.attackOrigin = muzzle.transform;

            GameObject marker = Build.Object("SpawnMarker", go, false);
            SpawnMarker spawnMarker = Build.Add<SpawnMarker>(marker, ("mainImage", Build.Add<Image>(Build.Object("Main", marker))),
                ("darkImage", Build.Add<Image>(Build.Object("Dark", marker))), ("triangleImage", Build.Add<Image>(Build.Object("Triangle", marker))),
                ("nameText", Build.Add<Text>(Build.Object("Name", marker))));

            T player = Build.Add<T>(go, ("fireEffect", fire), ("runSpeed", 4f), ("dmgFalloff", 0.5f), ("bodyParent", body.transform),
                ("spawnMarker", spawnMarker));
            Build.Set(fire, "shooter", player);
            return player;
        }

        // The pooled hitscan shot that FireEffect copies: a line drawn for a tenth of a second.
        private static BulletTracer Tracer()
        {
            GameObject go = Build.Object("BulletTracer");
            LineRenderer line = Build.Add<LineRenderer>(go);
            line.sharedMaterial = new Material(Shader.Find("Standard"));
            line.positionCount = 2;
            return Build.Add<BulletTracer>(go, ("line", line));
        }
    }
}
