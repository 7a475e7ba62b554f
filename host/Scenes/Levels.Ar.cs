using TMPro;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.XR.iOS;

namespace Host.Scenes
{
    // The AR match scene "ar": the device camera, the play surface that the player places on a table (the arena's
    // virtual space is 100 x 100 as in DinoMap1, the placed board 0.6 m wide), the AR managers and UI, and the match
    // (MatchManager stays off until placement, and the HUD's leave button with it; HUD, input and zone as in DinoMap1).
    // The ARKit world-map sharing (J38: NetworkedARManager, calibration guide, object placer, camera marker) is a
    // prototype scene of its own that no game code loads: in the match scene NetworkedARManager's lobby callback
    // would pull a player who leaves the AR room into its "theRoom".
    public static partial class Levels
    {
        public const string ArScene = "ar";
        public const string ArWorldMapScene = "ArWorldMapSync";

        static partial void RegisterAr()
        {
            SceneManager.RegisterScene(ArScene, BuildAr);
            SceneManager.RegisterScene(ArWorldMapScene, BuildArWorldMapSync);
        }

        private static void BuildAr()
        {
            // The device camera, which is the match camera too.
            GameObject cameraObject = Build.Object("ARCamera");
            cameraObject.tag = "MainCamera";
            Camera camera = Build.Add<Camera>(cameraObject);
            Build.Add<GameCamera>(cameraObject);
            Build.Add<ArCullingSetup>(Build.Object("CullingCamera", cameraObject), ("arCamera", camera)).gameObject.AddComponent<Camera>();
            Build.Add<FollowPlayer>(Build.Object("FollowPlayer"));

            // The arena's virtual space, which the placed board maps onto.
            GameObject world = Build.Object("VirtualArena");
            Transform origin = ArPoint("Origin", world, -50f, -50f), right = ArPoint("Right", world, 50f, -50f), forward = ArPoint("Forward", world, -50f, 50f);
            LootArea[] lootAreas = new LootArea[4];
            for (int i = 0; i < lootAreas.Length; i++)
            {
                GameObject area = Build.Object("LootArea" + i, world);
                area.transform.position = new Vector3(i % 2 == 0 ? -25f : 25f, 0f, i < 2 ? -25f : 25f);
                lootAreas[i] = Build.Add<LootArea>(area, ("rarity", i == 0 ? Rarity.RARE : Rarity.COMMON), ("radius", 8f),
                    ("reachableBasis", area.transform), ("reachesSmall", true), ("reachesMedium", true), ("reachesLarge", i == 0));
            }
            GameObject loop = Build.Object("AIWanderLoop", world);
            Transform[] nodes = new Transform[4];
            for (int i = 0; i < nodes.Length; i++)
            {
                nodes[i] = Build.Object("Node" + i, loop).transform;
                nodes[i].position = Quaternion.Euler(0f, 90f * i, 0f) * Vector3.forward * 25f;
            }
            Build.Add<NavMeshHandler>(Build.Object("NavMeshHandler"), ("navMeshData", MapNavMesh()));

            GameObject staticObject = Build.Object("StaticPlaySurface", (Transform)null, false);
            GameObject board = Build.Object("Board", staticObject);
            board.AddComponent<MeshRenderer>();
            StaticPlaySurface staticSurface = Build.Add<StaticPlaySurface>(staticObject, ("origin", origin), ("forward", forward), ("right", right),
                ("bases", new[] { board.transform }));

            // The surface the owner aims at a table; its marks are the placed basis.
            GameObject surfaceObject = Build.Object("ArPlaySurface");
            MatchView(surfaceObject, ArenaViewId);
            GameObject ground = Build.Object("Ground", surfaceObject);
            ground.AddComponent<MeshRenderer>();
            ArPlaySurface surface = Build.Add<ArPlaySurface>(surfaceObject,
                ("origin", origin), ("right", right), ("forward", forward), ("lootAreas", lootAreas),
                ("aiWanderLoop", Build.Add<AIWanderLoop>(loop, ("nodes", nodes))),
                ("defaultSurface", SurfaceType.GRASS), ("clearColor", new Color(0f, 0f, 0f)),
                ("staticPlaySurface", staticSurface), ("modifiedOrigin", ArPoint("ModifiedOrigin", surfaceObject, -0.3f, -0.3f)),
                ("modifiedForward", ArPoint("ModifiedForward", surfaceObject, -0.3f, 0.3f)), ("modifiedRight", ArPoint("ModifiedRight", surfaceObject, 0.3f, -0.3f)),
                ("groundObj", ground), ("layouts", Build.Object("Layouts", surfaceObject).transform));

            GameObject inputManager = BuildInput(camera);
            GameObject matchManager = Build.Object("MatchManager", (Transform)null, false);
            BuildHud(inputManager, matchManager);
            BuildZone();
            GameObject canvas = MatchCanvas("GameplayCanvas", null);
            MatchView(matchManager, MatchManagerViewId);
            Build.Add<MatchManager>(matchManager, ("inputManager", inputManager), ("gameplayCanvas", canvas),
                ("playersText", Build.Label(canvas, "PlayersText")), ("numPlayersText", Build.Label(canvas, "NumPlayersText")),
                ("botsText", Build.Label(canvas, "BotsText")), ("numBotsText", Build.Label(canvas, "NumBotsText")),
                ("gameText", Build.Label(canvas, "GameText")), ("arena", surface));

            Build.Add<ArMatchManager>(Build.Object("ArMatchManager"), ("match", matchManager));
            Build.Add<ArModeController>(Build.Object("ArModeController"));
            GameObject arUi = MatchCanvas("ArUI", null);
            ArUIController controller = Build.Add<ArUIController>(arUi, ("playSurface", surface), ("placementPrompt", Build.Object("PlacePrompt", arUi)));
            Build.Add<Button>(Build.Object("PlaceButton", arUi)).onClick.AddListener(controller.OnPlacePressed);
            Build.Add<Button>(Build.Object("QuitButton", arUi)).onClick.AddListener(controller.OnQuitPressed);
        }

        // The ARKit session's share of the world map between devices, with its status texts and buttons.
        private static void BuildArWorldMapSync()
        {
            GameObject cameraObject = Build.Object("ARCamera");
            cameraObject.tag = "MainCamera";
            Camera camera = Build.Add<Camera>(cameraObject);
            Build.Add<CameraMarkerMaker>(cameraObject);

            GameObject guideObject = Build.Object("CalibrationGuide");
            GameObject node = Build.Object("NodeProto", guideObject, false);
            Build.Add<ARCalibrationNode>(node, ("maxAngle", 10f), ("fillImage", Build.Add<Image>(Build.Object("Fill", node))));
            ARCalibrationGuide guide = Build.Add<ARCalibrationGuide>(guideObject, ("nodeProto", node), ("radius", 1f), ("minSpacing", 2f));

            GameObject placer = Build.Object("ObjectPlacer");
            Build.Add<PhotonObjectPlacer>(placer, ("m_HitTransform", Build.Object("HitPose", placer).transform));

            GameObject sync = MatchCanvas("ArWorldMapSync", camera);
            MatchView(sync, 1);
            TMP_Text Status(string name) => Build.Add<TextMeshProUGUI>(Build.Object(name, sync));
            GameObject transmit = Build.Object("TransmitButton", sync, false);
            NetworkedARManager manager = Build.Add<NetworkedARManager>(sync, ("m_ARCameraManager", Build.Add<UnityARCameraManager>(Build.Object("ARCameraManager", sync))),
                ("calibrationGuide", guide), ("networkRoleText", Status("NetworkRole")), ("networkStatusText", Status("NetworkStatus")),
                ("networkCountText", Status("NetworkCount")), ("trackingStatusText", Status("TrackingStatus")),
                ("trackingReasonText", Status("TrackingReason")), ("worldmapStatusText", Status("WorldMapStatus")),
                ("transmitStatus", Status("TransmitStatus")), ("transmitButton", transmit),
                ("placeButton", Build.Object("PlaceButton", sync)), ("transmitFill", Build.Add<Image>(Build.Object("TransmitFill", sync))));
            Build.Add<Button>(transmit).onClick.AddListener(manager.TransmitSerializedARWorldMap);
        }

        private static Transform ArPoint(string name, GameObject parent, float x, float z)
        {
            Transform t = Build.Object(name, parent).transform;
            t.localPosition = new Vector3(x, 0f, z);
            return t;
        }
    }
}
