/*
 * Registers the match scene's builder and, when it runs, assembles the scene in code in a fixed
 * order: the camera rig, the arena, the nav mesh, the touch-input canvas, the HUD and the zone,
 * then the match manager, which receives references to pieces built before it. The order matters
 * because later steps take earlier results: the input canvas renders through the rig's camera, and
 * the input object goes both to the HUD's scores button and to the manager. BuildMatch is generic,
 * so the tutorial builder can reuse it with its own manager and arena subclasses. Networked
 * objects get fixed scene PhotonView ids through MatchView, and each id is set on exactly one
 * object.
 */
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Host.Scenes
{
    // The match scene "DinoMap1": a flat 100 x 100 map centred on the origin, with the match's managers,
    // HUD, touch input, camera rig and shrinking zone.
    public static partial class Levels
    {
        public const string MatchScene = "DinoMap1";

        // Scene PhotonView ids of this scene.
        public const int MatchManagerViewId = 1, ArenaViewId = 2, UIManagerViewId = 3, PlayAreaWallViewId = 4;

        /// <summary>
        /// Implements the partial method declared in Levels.cs, which Register calls; it only hands
        /// over a builder, so nothing is built until the scene's builder is invoked.
        /// </summary>
        static partial void RegisterMatch()
        {
            // The lambda fixes the type arguments to the base MatchManager and Arena; the tutorial
            // registers its own builder with subclasses instead.
            SceneManager.RegisterScene(MatchScene, () => BuildMatch<MatchManager, Arena>());
        }

        // The tutorial scene (Levels.Tutorial.cs) builds this with its own manager and arena classes.
        private static TManager BuildMatch<TManager, TArena>() where TManager : MatchManager where TArena : Arena
        {
            // Built first because BuildInput needs this camera as its canvas's world camera.
            Camera camera = BuildCameraRig();
            Arena arena = BuildArena<TArena>();
            Build.Add<NavMeshHandler>(Build.Object("NavMeshHandler"), ("navMeshData", MapNavMesh()));
            // The returned object is used twice: by the HUD's scores button and by the manager's
            // inputManager field.
            GameObject inputManager = BuildInput(camera);
            BuildHud(inputManager);
            BuildZone();

            // A root object created inactive, so the flash marker kept under it stays hidden and
            // is only held as a reference for VisibilityController.
            GameObject templates = Build.Object("Templates", (Transform)null, false);
            Build.Add<VisibilityController>(Build.Object("VisibilityController"), ("flashMarker", Build.Object("FlashMarker", templates)));

            // The match's own canvas: player and bot counts, room code, join lines.
            GameObject canvas = MatchCanvas("GameplayCanvas", null);
            GameObject joinLeavePanel = Build.Object("JoinLeavePanel", canvas);
            // The entry sits under an inactive holder, so the template itself never shows in the
            // panel.
            Text joinLeaveEntry = Build.Label(Build.Object("JoinLeaveTemplates", joinLeavePanel, false), "JoinLeaveEntry");
            GameObject matchManager = Build.Object("MatchManager");
            MatchView(matchManager, MatchManagerViewId);
            // The manager is added last, after everything it references exists; each pair names
            // one of its fields and the value that field gets. The typed manager is returned so
            // the tutorial builder can set further fields on it.
            return Build.Add<TManager>(matchManager,
                ("inputManager", inputManager), ("gameplayCanvas", canvas),
                ("playersText", Build.Label(canvas, "PlayersText")), ("numPlayersText", Build.Label(canvas, "NumPlayersText")),
                ("botsText", Build.Label(canvas, "BotsText")), ("numBotsText", Build.Label(canvas, "NumBotsText")),
                ("gameText", Build.Label(canvas, "GameText")),
                ("joinLeavePanel", joinLeavePanel.transform), ("joinLeaveEntry", joinLeaveEntry),
                ("joinColor", new Color(0.6f, 1f, 0.6f)), ("leaveColor", new Color(1f, 0.5f, 0.5f)),
                ("arena", arena));
        }

        // FollowPlayer rig > arm (CameraShake) > match camera (GameCamera, tagged MainCamera); the zone arrow rides the rig.
        private static Camera BuildCameraRig()
        {
            GameObject rig = Build.Object("FollowPlayer");
            Build.Add<FollowPlayer>(rig);
            GameObject arm = Build.Object("CameraArm", rig);
            // The arm sits 16 up and 10 back from the rig and is pitched 58° down. Its forward ray
            // (0, -0.848, 0.530) drops 16 after about 18.9 units, having moved 0.530 × 18.9 ≈ 10
            // forward, so the view centre lands on the rig's own position.
            arm.transform.localPosition = new Vector3(0f, 16f, -10f);
            arm.transform.localRotation = Quaternion.Euler(58f, 0f, 0f);
            GameObject cameraObject = Build.Object("MatchCamera", arm);
            // The MainCamera tag is what Unity's Camera.main looks up.
            cameraObject.tag = "MainCamera";
            Camera camera = Build.Add<Camera>(cameraObject);
            Build.Add<GameCamera>(cameraObject);
            // The shake is on the arm and moves the camera child, within limits of 0.5 and 2. The
            // curve falls linearly from 1 at time 0 to 0 at time 1.
            Build.Add<CameraShake>(arm, ("cameraTransform", cameraObject.transform), ("maxLocalTranslation", 0.5f), ("maxLocalRotation", 2f),
                ("settleCurve", new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(1f, 0f))));

            // The arrow is a child of the rig rather than the arm, so it follows the player 1.5 up
            // but not the camera shake.
            GameObject arrow = Build.Object("Arrow", rig);
            arrow.transform.localPosition = new Vector3(0f, 1.5f, 0f);
            Build.Add<Arrow>(arrow, ("visual", Build.Object("Pointer", arrow)), ("arrowMessageText", Build.Label(arrow, "ArrowMessage")),
                ("pointerMat", new Material(Shader.Find("Standard"))));
            return camera;
        }

        // The map corners, twelve loot areas on a grid (rare in the middle), and a wander loop of eight nodes.
        private static Arena BuildArena<T>() where T : Arena
        {
            GameObject arenaObject = Build.Object("Arena");
            MatchView(arenaObject, ArenaViewId);
            LootArea[] lootAreas = new LootArea[12];
            for (int i = 0; i < lootAreas.Length; i++)
            {
                GameObject area = Build.Object("LootArea" + i, arenaObject);
                // i % 4 picks the column and i / 4 the row. That gives x of -36, -12, 12 or 36 and
                // z of -30, 0 or 30; for example, i = 5 is (-12, 0) and i = 6 is (12, 0), the two
                // central areas.
                area.transform.position = new Vector3(-36f + 24f * (i % 4), 0f, -30f + 30f * (i / 4));
                // The checks run in order: 5 and 6 are RARE; then i % 3 == 0 makes 0, 3 and 9
                // UNCOMMON; the rest are COMMON. Medium reach is on even indices only, and large
                // reach is on area 5 alone.
                lootAreas[i] = Build.Add<LootArea>(area, ("rarity", i == 5 || i == 6 ? Rarity.RARE : i % 3 == 0 ? Rarity.UNCOMMON : Rarity.COMMON),
                    ("radius", 6f), ("reachableBasis", area.transform), ("reachesSmall", true), ("reachesMedium", i % 2 == 0), ("reachesLarge", i == 5));
            }
            GameObject loop = Build.Object("AIWanderLoop", arenaObject);
            Transform[] nodes = new Transform[8];
            for (int i = 0; i < nodes.Length; i++)
            {
                nodes[i] = Build.Object("Node" + i, loop).transform;
                // This rotates forward by 45° per node on a circle of radius 30 round the centre.
                // Node 0 is at (0, 30), node 2 at (30, 0), and node 1 at about (21.2, 21.2).
                nodes[i].position = Quaternion.Euler(0f, 45f * i, 0f) * Vector3.forward * 30f;
            }
            // The three corner points span the 100 × 100 map, from (-50, -50) with right along x
            // and forward along z. MatchPoint sets world positions, so they do not depend on the
            // arena's own position.
            return Build.Add<T>(arenaObject,
                ("origin", MatchPoint("Origin", arenaObject, -50f, -50f)), ("right", MatchPoint("Right", arenaObject, 50f, -50f)),
                ("forward", MatchPoint("Forward", arenaObject, -50f, 50f)), ("lootAreas", lootAreas),
                ("aiWanderLoop", Build.Add<AIWanderLoop>(loop, ("nodes", nodes))),
                ("defaultSurface", SurfaceType.GRASS), ("clearColor", new Color(0.45f, 0.7f, 0.9f)));
        }

        // The twin touch sticks on a screen-sized canvas; this object is MatchManager's inputManager.
        private static GameObject BuildInput(Camera camera)
        {
            GameObject canvas = MatchCanvas("InputManager", camera);
            // A local function that closes over canvas, so each mark is placed in that canvas's
            // local space.
            Transform Mark(string name, float x, float y)
            {
                Transform t = Build.Object(name, canvas).transform;
                t.localPosition = new Vector3(x, y, 0f);
                return t;
            }
            // Each thumb starts on its origin, 240 in from the bottom-left and bottom-right
            // corners (1920 − 240 = 1680). The three canvas marks at (0, 0), (1920, 0) and (0,
            // 1080) match the 1920 × 1080 rect that MatchCanvas gives.
            Build.Add<InputManager>(canvas,
                ("leftThumb", Mark("LeftThumb", 240f, 240f).gameObject), ("leftOrigin", Mark("LeftOrigin", 240f, 240f).gameObject),
                ("rightThumb", Mark("RightThumb", 1680f, 240f).gameObject), ("rightOrigin", Mark("RightOrigin", 1680f, 240f).gameObject),
                ("canvasOrigin", Mark("CanvasOrigin", 0f, 0f)), ("canvasRight", Mark("CanvasRight", 1920f, 0f)), ("canvasTop", Mark("CanvasTop", 0f, 1080f)));
            return canvas;
        }

        // The HUD (UIManager): countdown, players left, kill feed, messages, scoreboard, ping warning, level, edge markers,
        // the leave button (under leaveParent when given, shown with it) and its prompt, the riding buttons.
        private static void BuildHud(GameObject inputManager, GameObject leaveParent = null)
        {
            GameObject hud = MatchCanvas("UIManager", null);
            // The HUD canvas gets its own fixed view id, like the manager, arena and zone.
            MatchView(hud, UIManagerViewId);
            GameObject ui = Build.Object("GameplayUI", hud);

            // Created inactive, so the countdown shows only once the manager turns it on.
            GameObject countdown = Build.Object("Countdown", ui, false);
            Image fill = Build.Add<Image>(Build.Object("CountdownFill", countdown));

            GameObject feed = Build.Object("DeathMessage", ui);
            RuntimeAnimatorController feedStates = new RuntimeAnimatorController();
            feedStates.State("DeathMessage_Idle", 0.1f);
            // After the On trigger the message plays for 2.5 and then returns to idle by itself;
            // no reset trigger is needed.
            feedStates.State("DeathMessage_On", 2.5f, "DeathMessage_Idle");
            feedStates.OnTrigger("DeathMessage_Idle", "On", "DeathMessage_On");
            DeathMessageQueue deathMessages = Build.Add<DeathMessageQueue>(feed, ("animator", MatchAnimator(feed, feedStates)),
                ("killerText", Build.Label(feed, "Killer")), ("killeeText", Build.Label(feed, "Killee")), ("killedText", Build.Label(feed, "Killed")));

            GameObject messages = Build.Object("MessageQueue", ui);
            RuntimeAnimatorController messageStates = new RuntimeAnimatorController();
            messageStates.State("MessageIdle", 0.1f);
            // MessageOn has no follow-on state, so a message stays up until the Off trigger starts
            // MessageOff, which returns to idle after 0.5.
            messageStates.State("MessageOn", 0.5f);
            messageStates.State("MessageOff", 0.5f, "MessageIdle");
            messageStates.OnTrigger("MessageIdle", "On", "MessageOn").OnTrigger("MessageOn", "Off", "MessageOff");
            Build.Add<MessageQueue>(messages, ("animator", MatchAnimator(messages, messageStates)), ("text", Build.Label(messages, "Message")));

            // The scoreboard list (toggled by its button) holds the template row that RefreshPlayerList copies.
            GameObject scores = Build.Object("ScoresList", ui, false);
            GameObject row = Build.Object("ScoreRow", scores, false);
            Text ai = Build.Label(row, "AI");
            // The AI column has fixed text; every copied row carries it.
            ai.text = "AI";
            MatchInfoEntry scoreRow = Build.Add<MatchInfoEntry>(row, ("visualTransform", row.transform), ("nameText", Build.Label(row, "Name")),
                ("killsText", Build.Label(row, "Kills")), ("deathsText", Build.Label(row, "Deaths")), ("aiText", ai), ("pingText", Build.Label(row, "Ping")));
            GameObject scoresButton = Build.Object("ScoresButton", ui);
            Build.Add<Button>(scoresButton).onClick.AddListener(Build.Add<ScoresButton>(scoresButton, ("scoresList", scores), ("inputManager", inputManager)).OnPressed);
            // The leave button asks first: Yes leaves the match, No closes the prompt.
            GameObject quit = Build.Object("QuitGamePrompt", ui, false);
            Build.Add<QuitGamePrompt>(Build.Label(quit, "Message").gameObject);
            // The manager instance is looked up at click time, not when the button is built.
            Build.Add<Button>(Build.Object("Yes", quit)).onClick.AddListener(() => MatchManager.Instance().LeaveEarly());
            Build.Add<Button>(Build.Object("No", quit)).onClick.AddListener(() => quit.SetActive(false));
            // Registered as a blocking layer: while the prompt is active, Taps treats every
            // control outside it as unreachable.
            Taps.Layer(quit, (int)Boot.Layer.Window);
            // With no leaveParent given, the button goes on the gameplay UI itself.
            Build.Add<Button>(Build.Object("LeaveButton", leaveParent ?? ui)).onClick.AddListener(() => quit.SetActive(true));

            GameObject markers = Build.Object("EdgeMarkers", ui);
            EdgeMarker[] edgeMarkers = new EdgeMarker[3];
            for (int i = 0; i < edgeMarkers.Length; i++)
            {
                // The three markers start inactive and are handed to the controller as one array.
                GameObject marker = Build.Object("EdgeMarker" + i, markers, false);
                Build.Add<Image>(marker);
                edgeMarkers[i] = Build.Add<EdgeMarker>(marker);
            }
            Build.Add<EdgeMarkerController>(markers, ("markers", edgeMarkers));
            // The bar's animation changes the level text.
            RuntimeAnimatorController xpStates = new RuntimeAnimatorController();
            // The event fires at the end of the one-second bar clip.
            xpStates.State("XpBar", 1f).Event(1f, "ChangeLevelText");
            MatchAnimator(Build.Add<XpBar>(Build.Object("XpBar", ui)).gameObject, xpStates);
            BuildLootSlots(ui);

            // One out-of-ammo flash per weapon type (MELEE, LIGHT, HEAVY, MEDIUM); each hides itself.
            GameObject[] flashes = new GameObject[4];
            for (int i = 0; i < flashes.Length; i++)
            {
                // The loop index doubles as the Weapon.Type value for the name, so the array is
                // indexed by weapon type.
                flashes[i] = Build.Object("DryFire" + (Weapon.Type)i, ui, false);
                Build.Add<ObjectiveMessage>(flashes[i], ("text", Build.Label(flashes[i], "Text")));
            }

            // The riding buttons, hidden until the HUD shows them: ride the dinosaur in reach, get off.
            GameObject ride = Build.Object("RideButton", ui, false), dismount = Build.Object("DismountButton", ui, false);
            // The manager is added after every piece it holds has been built.
            UIManager manager = Build.Add<UIManager>(hud, ("gameplayUI", ui), ("countdownPanel", countdown), ("countdownText", Build.Label(countdown, "CountdownText")),
                ("countdownFill", fill), ("playersLeftText", Build.Label(ui, "PlayersLeft")), ("scoreboardEntry", scoreRow),
                ("deathMessageQueue", deathMessages), ("pingWarning", Build.Object("PingWarning", ui, false)),
                ("levelText", Build.Label(ui, "Level")), ("dryFireFlashes", flashes), ("rideButton", ride), ("dismountButton", dismount));
            // These listeners are wired only now because they point at methods of the manager
            // created just above.
            ride.AddComponent<Button>().onClick.AddListener(manager.RideDino);
            dismount.AddComponent<Button>().onClick.AddListener(manager.DismountDino);
        }

        // The shrinking zone at the map centre: its wall and the line round the next safe zone.
        private static void BuildZone()
        {
            GameObject zone = Build.Object("PlayAreaWall");
            // The zone's root object carries the networked view; the wall and line are its
            // children.
            MatchView(zone, PlayAreaWallViewId);
            GameObject line = Build.Object("SafeAreaLine", zone);
            LineRenderer renderer = Build.Add<LineRenderer>(Build.Object("Line", line));
            // The line gets its own new material rather than sharing one with the arrow.
            renderer.sharedMaterial = new Material(Shader.Find("Standard"));
            Build.Add<PlayAreaWall>(zone, ("wall", Build.Object("Wall", zone).transform), ("safeAreaLine", Build.Add<SafeAreaLine>(line)));
        }

        // The baked NavMesh: the whole map is walkable, and nothing past its edges.
        private static NavMeshData MapNavMesh()
        {
            // The bounds are 100 wide on x and z with zero height, centred on the origin, so they
            // match the corner points at ±50.
            return new NavMeshData { sourceBounds = new Bounds(Vector3.zero, new Vector3(100f, 0f, 100f)) };
        }

        private static void MatchView(GameObject go, int viewId)
        {
            // Fixed scene ids must not repeat; the four constants above are the only values passed
            // here.
            Build.Add<PhotonView>(go).viewID = viewId;
        }

        private static Transform MatchPoint(string name, GameObject parent, float x, float z)
        {
            Transform t = Build.Object(name, parent).transform;
            // This sets a world position, not a local one.
            t.position = new Vector3(x, 0f, z);
            return t;
        }

        private static GameObject MatchCanvas(string name, Camera worldCamera)
        {
            GameObject go = Build.Object(name);
            go.AddComponent<RectTransform>().rect = new Rect(0f, 0f, 1920f, 1080f);
            // The HUD canvases pass null here; only the input canvas gets the match camera.
            Build.Add<Canvas>(go).worldCamera = worldCamera;
            return go;
        }

        private static Animator MatchAnimator(GameObject go, RuntimeAnimatorController controller)
        {
            Animator animator = Build.Add<Animator>(go);
            animator.runtimeAnimatorController = controller;
            return animator;
        }
    }
}
