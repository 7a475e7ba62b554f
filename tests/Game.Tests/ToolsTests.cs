/*
 * Each test boots a TestGame and builds plain objects with Build.Object. It sets the private
 * fields an authoring or test component reads through Build.Add, Build.Set and Build.Get, advances
 * time with Engine.Run or Engine.Step, and checks what the component left behind. Place and Box
 * give objects a position, a layer and box colliders; MakeArena builds an Arena from three marker
 * transforms. Disposing the TestGame resets the engine, so objects made in one test are gone in
 * the next.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Host;
using TMPro;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    // J42: the authoring and test components, each placed in the running boot scene with the fields its code reads.
    public class ToolsTests
    {
        /// <summary>
        /// The layer defaults to 0, so objects meant to be skipped by layer-filtered queries leave
        /// it out.
        /// </summary>
        static GameObject Place(string name, float x, float y, float z, int layer = 0)
        {
            GameObject go = Build.Object(name);
            go.transform.position = new Vector3(x, y, z);
            go.layer = layer;
            return go;
        }

        static BoxCollider Box(GameObject go, float sx, float sy, float sz)
        {
            // The box is centred on the object's position unless its center is moved later.
            BoxCollider box = go.AddComponent<BoxCollider>();
            box.size = new Vector3(sx, sy, sz);
            return box;
        }

        // A 100 x 100 arena from (1000, 0, 1000).
        static Arena MakeArena()
        {
            GameObject go = Build.Object("Arena");
            // The right and forward markers lie 100 units along x and z from the origin, so the
            // arena spans x and z from 1000 to 1100, the bounds the impact test checks.
            return Build.Add<Arena>(go, ("origin", Place("Origin", 1000f, 0f, 1000f).transform),
                ("right", Place("Right", 1100f, 0f, 1000f).transform), ("forward", Place("Forward", 1000f, 0f, 1100f).transform));
        }

        [Fact]
        public void J42_ClothingTesterDressesEveryBodyInTheSameRandomItemsAndSwapsTheHeadLooks()
        {
            using (new TestGame())
            {
                PrefabFactory factory = PrefabFactory.Instance;
                Body[] bodies = { factory.CreateBodyPrefab(true).GetComponent<Body>(), factory.CreateBodyPrefab(false).GetComponent<Body>() };
                Head[] heads = { factory.CreateHeadPrefab("rookie_head").GetComponent<Head>(), factory.CreateHeadPrefab("insta_head").GetComponent<Head>() };
                Clothing[] clothing = factory.clothingEntries.Select(e => e.gameObject.GetComponent<Clothing>()).ToArray();
                // The tester gets both heads, both bodies and the Clothing component of every
                // clothing prefab.
                Build.Add<ClothingTester>(Build.Object("ClothingTester"), ("heads", heads), ("bodies", bodies), ("clothing", clothing));

                Engine.Run(1.1f);
                // The ids are sorted, so the order of children under a body does not affect the
                // comparison.
                string[] Outfit(Body body) => body.GetComponentsInChildren<Clothing>().Select(c => c.Id()).OrderBy(id => id).ToArray();
                Assert.NotEmpty(Outfit(bodies[0]));
                Assert.Equal(Outfit(bodies[0]), Outfit(bodies[1]));
                // Each head ends up under the body with the same index.
                Assert.Equal(bodies, heads.Select(h => h.GetComponentInParent<Body>()));
                Assert.All(heads, h => Assert.True(Build.Get<GameObject>(h, "shootingLook").activeSelf));
                // The second body turns about y at 20 degrees per second of game time; Unity's
                // Quaternion == compares approximately.
                Assert.True(Quaternion.Euler(0f, Time.time * 20f, 0f) == bodies[1].transform.rotation);
            }
        }

        [Fact]
        public void J42_ParticleTesterKeepsSpawningBluntImpactsOneUnitAboveRandomArenaPoints()
        {
            using (new TestGame())
            {
                MakeArena();
                Build.Object("ParticleTester").AddComponent<ParticleTester>();

                // At most 0.3 s apart, and each impact lasts at least a second.
                Engine.Run(1f);
                Vector3[] impacts = Object.FindObjectsOfType<ImpactEffect>().Select(t => t.transform.position).ToArray();
                Assert.True(impacts.Length >= 3);
                // Every impact sits exactly 1 above the ground at y 0, inside the arena square.
                Assert.All(impacts, p => Assert.True(p.y == 1f && p.x >= 1000f && p.x <= 1100f && p.z >= 1000f && p.z <= 1100f));
            }
        }


        [Fact]
        public void J42_LineRendererTestGivesTheLineItsCircleOf37Points()
        {
            using (new TestGame())
            {
                LineRenderer line = Build.Object("Line").AddComponent<LineRenderer>();
                // The component only sees the line through its lineRenderer field.
                Build.Add<LineRendererTest>(line.gameObject, ("lineRenderer", line));

                // A single frame is enough for the 37 points to be set.
                Engine.Step();
                Assert.Equal(37, line.positionCount);
            }
        }

        [Fact]
        public void J42_CullingTestWidensTheCameraCullingBeforeEachFrameOrResetsIt()
        {
            using (new TestGame())
            {
                Camera camera = Build.Object("Camera").AddComponent<Camera>();
                CullingTest test = Build.Add<CullingTest>(camera.gameObject, ("screwUpCulling", true));

                Engine.Step();
                // The expected matrix is an orthographic box of ±99999 across, with near 0.001 and
                // far 99999, shifted by -49999.5 along z.
                Assert.Equal(Matrix4x4.Ortho(-99999, 99999, -99999, 99999, 0.001f, 99999) * Matrix4x4.Translate(Vector3.forward * -99999 / 2f), camera.cullingMatrix);
                // With the field off, the next frame resets the camera to the identity culling
                // matrix.
                Build.Set(test, "screwUpCulling", false);
                Engine.Step();
                Assert.Equal(Matrix4x4.identity, camera.cullingMatrix);
            }
        }


        [Fact]
        public void J42_GroupableObstacleGroupsTouchingObstaclesOfItsRotationOrCornerPieces()
        {
            using (new TestGame())
            {
                // The pieces go on the Obstacles layer; the floor stays on layer 0 and is not
                // grouped, though it touches them all.
                int obstacles = LayerMask.NameToLayer("Obstacles");
                GroupableObstacle wall = Place("Wall", 500f, 0f, 500f).AddComponent<GroupableObstacle>();
                // The wall's own 2-wide piece spans x 499 to 501 as its child.
                BoxCollider own = Box(Place("Piece", 500f, 0f, 500f, obstacles), 2f, 1f, 1f);
                own.transform.SetParent(wall.transform);
                // Spanning x 501 to 503 with the same rotation, it touches the own piece end to
                // end and is grouped.
                BoxCollider inLine = Box(Place("InLine", 502f, 0f, 500f, obstacles), 2f, 1f, 1f);
                BoxCollider turned = Box(Place("Turned", 500f, 0f, 501f, obstacles), 2f, 1f, 1f);
                // This piece overlaps too, but it is turned 90 degrees and is not a corner piece,
                // so it is left out.
                turned.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
                BoxCollider corner = Box(Place("Corner", 500f, 0f, 499f, obstacles), 2f, 1f, 1f);
                corner.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
                // Turned just the same, this one is grouped because its own GroupableObstacle
                // marks it as a corner piece.
                Build.Add<GroupableObstacle>(corner.gameObject, ("isCornerPiece", true));
                Box(Place("Floor", 500f, -0.5f, 500f), 9f, 1f, 9f);

                wall.Group();
                // Both sides are sorted by name, so the order of the grouping does not matter.
                Assert.Equal(new Collider[] { own, inLine, corner }.OrderBy(c => c.name), wall.groupedColliders.OrderBy(c => c.name));
                wall.Clear();
                Assert.Empty(wall.groupedColliders);
            }
        }

        [Fact]
        public void J42_RoofTriggerRegistersTheRoofPanelsOverItsBoxesThenRemovesItselfOnStart()
        {
            using (new TestGame())
            {
                int roof = LayerMask.NameToLayer("Roof");
                GameObject trigger = Place("RoofTrigger", 500f, 0f, 500f);
                // The two boxes span x 498 to 502 and 502 to 506 at the trigger's height, y -2 to
                // 2.
                Box(trigger, 4f, 4f, 4f);
                Box(trigger, 4f, 4f, 4f).center = new Vector3(4f, 0f, 0f);
                RoofTrigger roofTrigger = trigger.AddComponent<RoofTrigger>();
                // Over sits inside the first box and Between on the boxes' shared edge. Far, at x
                // 520, is outside both. Wall touches them but is not on the Roof layer.
                GameObject over = Place("Over", 500f, 2f, 500f, roof), between = Place("Between", 502f, 2f, 500f, roof);
                Box(over, 2f, 0.2f, 2f);
                // A trigger collider on the Roof layer still counts as a panel.
                Box(between, 2f, 0.2f, 2f).isTrigger = true;
                Box(Place("Far", 520f, 2f, 500f, roof), 2f, 0.2f, 2f);
                Box(Place("Wall", 500f, 0f, 500f), 1f, 4f, 1f);

                roofTrigger.RegisterRoofPanels();
                // Panels are listed in the order over, between.
                Assert.Equal(new[] { over, between }, Build.Get<GameObject[]>(roofTrigger, "roofPanels"));
                Engine.Step();
                // Start destroys the trigger object, and Unity's == makes a destroyed object equal
                // null.
                Assert.True(trigger == null);
            }
        }

        [Fact]
        public void J42_ObjectToBillboardWritesTheObjectAsAPngBesideTheDataFolder()
        {
            using (var game = new TestGame())
            {
                GameObject crate = Place("Crate", 0f, 1f, 0f);
                // The crate's bounds are a 2-unit cube centred on it at y 1.
                crate.AddComponent<MeshRenderer>().localBounds = new Bounds(Vector3.zero, new Vector3(2f, 2f, 2f));
                // Only the width is given; the image height comes out as 128, per the header check
                // below.
                Build.Add<ObjectToBillboard>(Build.Object("Billboard"), ("objectToRender", crate), ("imageWidth", 64));

                Engine.Run(0.1f);
                // The PNG is named after the rendered object and written in the data folder.
                byte[] png = File.ReadAllBytes(Path.Combine(game.DataPath, "Crate.png"));
                Assert.Equal(new byte[] { 137, 80, 78, 71 }, png.Take(4));
                Assert.Equal(new byte[] { 0, 0, 0, 64, 0, 0, 0, 128, 8, 6 }, png.Skip(16).Take(10)); // 64 x 128, 8-bit RGBA
                Assert.True(Camera.main.orthographic);
                // Compared to four decimal places.
                Assert.Equal(1.01f, Camera.main.orthographicSize, 4);
            }
        }

        [Fact]
        public void J42_SetUnlocalizedTextsListsEachObjectWithItsUiOrTmpText()
        {
            using (new TestGame())
            {
                GameObject ui = Build.Object("Ui"), tmp = Build.Object("Tmp"), blank = Build.Object("Blank");
                ui.AddComponent<Text>().text = "Play";
                tmp.AddComponent<TextMeshProUGUI>().text = "Shop";
                TorrinexToolsObj tools = Build.Object("Tools").AddComponent<TorrinexToolsObj>();

                // The list keeps its order, and the object with no text component is still listed,
                // with an empty text.
                tools.SetUnlocalizedTexts(new List<GameObject> { ui, tmp, blank });
                Assert.Equal(new[] { ui, tmp, blank }, tools.unlocalizedTexts.Select(e => e.gameObject));
                Assert.Equal(new[] { "Play", "Shop", "" }, tools.unlocalizedTexts.Select(e => e.textValue));
            }
        }
    }
}
