using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Host;
using Host.Scenes;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using PhotonHashtable = ExitGames.Client.Photon.Hashtable;

namespace Game.Tests
{
    // AR mode on a device without AR (J37, J38): the AR scene, its managers, results and the world-map share.
    public class ArTests
    {
        private static PhotonHashtable ArRoom()
        {
            return new PhotonHashtable { { "map", (int)Level.AR }, { "gameType", (int)GameType.AR } };
        }

        // An AR room made on this device (offline), as an AR device would host one; joining it loads "ar".
        private static void EnterArMatch(TestGame game)
        {
            NetworkManagerTorrinex.Instance().EnterOfflineMode();
            PhotonNetwork.CreateRoom(null, new RoomOptions { MaxPlayers = 4, CustomRoomProperties = ArRoom() }, null);
            game.Run("wait 1");
        }

        private static T Find<T>() where T : Object
        {
            return Object.FindObjectOfType<T>();
        }

        [Fact]
        public void J37_ArMatchWaitsForPlacementAndQuitsToStart()
        {
            using (var game = TestGame.AtStart())
            {
                // Quick play for AR finds the room an AR device opened.
                game.Run("wait 1");
                PhotonServer.AddRoom("ar-room", 12, 1, ArRoom());
                GameController.SelectedGameType = GameType.AR;
                NetworkManagerTorrinex.Instance().JoinRandomGame(false);
                game.Run("wait 3");
                GameController.SelectedGameType = GameType.SOLO;

                GameObject session = Build.Get<GameObject>(Boot.ArSupport, "arCoreManager");
                Assert.True(ArMatchManager.inArMode);
                Assert.True(session.activeSelf);
                Assert.NotNull(ArClient.mine);
                Assert.True(ArUIController.Instance.IsWaitingForPlacement());

                // No surface is ever found here, so a tap places nothing and the match does not start; until it runs, the
                // HUD offers no leave button.
                Assert.Equal("nothing on screen is LeaveButton", game.Run("press PlaceButton", "wait 2", "press LeaveButton").Trim());
                Assert.False(Find<ArPlaySurface>().finalized);
                Assert.True(ArUIController.Instance.IsWaitingForPlacement());
                Assert.False(MatchManager.InGame());

                game.Run("press QuitButton", "wait 1");
                Assert.False(ArMatchManager.inArMode);
                Assert.False(session.activeSelf);
                Assert.False(PhotonNetwork.inRoom);
                Assert.Null(Find<ArPlaySurface>());
                Assert.Equal(MenuType.START, MenusManager.Instance().GetCurMenuType());
                // The AR mode button stays hidden on this device.
                Assert.False(Build.Get<GameObject>(Boot.ArSupport, "arModeButton").activeSelf);
            }
        }

        [Fact]
        public void OwnersPlacementMapsTheArenaOntoTheTable()
        {
            using (var game = new TestGame())
            {
                EnterArMatch(game);
                ArPlaySurface surface = Find<ArPlaySurface>();
                StaticPlaySurface board = Build.Get<StaticPlaySurface>(surface, "staticPlaySurface");

                // The owner's packet: pose, shown, placement final.
                object[] packet = { new Vector3(1f, 0f, 2f), Quaternion.Euler(0f, 90f, 0f), false, true };
                typeof(ArPlaySurface).GetMethod("OnPhotonSerializeView", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(surface, new object[] { new PhotonStream(false, packet), new PhotonMessageInfo() });
                game.Run("wait 0.1");

                Assert.True(board.gameObject.activeSelf);
                Assert.False(ArPlane.showPlanes);
                Assert.False(ArUIController.Instance.IsWaitingForPlacement());
                Assert.NotNull(Find<MatchManager>());
                // Virtual corners land on the placed board's corners; the 100 m arena is 0.6 m wide on the table.
                Assert.True(Vector3.Distance(ArPlaySurface.matrix.MultiplyPoint3x4(surface.origin.position), Build.Get<Transform>(surface, "modifiedOrigin").position) < 1e-4f);
                Assert.True(Vector3.Distance(ArPlaySurface.matrix.MultiplyPoint3x4(surface.right.position), Build.Get<Transform>(surface, "modifiedRight").position) < 1e-4f);
                Transform moved = board.transform.GetChild(0);
                Assert.True(Vector3.Distance(new Vector3(1f, 0f, 2f), moved.position) < 1e-4f);
                Assert.Equal(0.006f, moved.localScale.x, 5);

                // Unlike other matches, an AR match goes on through a pause.
                game.Run("pause", "resume");
                Assert.True(PhotonNetwork.inRoom);
                Assert.NotEqual(MenuType.MP_MATCH_OVER, MenusManager.Instance().GetCurMenuType());
            }
        }

        [Fact]
        public void ArCameraCullsWithTheMatrixCapturedOnceTheCullingCameraSettles()
        {
            using (var game = new TestGame())
            {
                EnterArMatch(game);
                ArCullingSetup setup = Find<ArCullingSetup>();
                Matrix4x4 wide = Matrix4x4.Ortho(-50f, 50f, -50f, 50f, 0.01f, 100f);
                setup.GetComponent<Camera>().cullingMatrix = wide;
                game.Run("wait 4");
                Assert.True(setup.GetComponent<Camera>() == null);
                // Later changes to the AR camera's culling give way to the captured matrix, frame after frame.
                Camera arCamera = Build.Get<Camera>(setup, "arCamera");
                arCamera.ResetCullingMatrix();
                game.Run("wait 0.1");
                Assert.Equal(wide, arCamera.cullingMatrix);
            }
        }

        [Theory]
        [InlineData(1, 10)]
        [InlineData(3, 5)]
        public void ArResultsPayFlatCoins(int rank, int coins)
        {
            using (var game = new TestGame())
            {
                EnterArMatch(game);
                // Placement made final (by this device or the surface's owner) starts the match.
                ArMatchManager.Instance.SpawnPlayers();
                for (int i = 0; i < 120 && (NetworkedPlayer.myPlayer == null || !NetworkedPlayer.myPlayer.hasSpawned); i++)
                {
                    game.Run("wait 0.5");
                }
                Assert.True(MatchManager.InGame());

                MenuMatchOverMP.Instance().Populate(rank, 4);
                Assert.Equal(coins, MenuMatchOverMP.coinsCollected);
            }
        }

        [Fact]
        public void LeavingArSetupTurnsArModeOff()
        {
            using (var game = new TestGame())
            {
                // The button is hidden here; on a device with AR it turns AR mode on and opens the setup.
                Build.Get<GameObject>(Boot.ArSupport, "arModeButton").GetComponent<ArModeButton>().OnPressed();
                Assert.True(GameController.arMode);
                Assert.Equal(MenuType.AR_SETUP, MenusManager.Instance().GetCurMenuType());

                ((MenuArSetup)Boot.MenuComponents[MenuType.AR_SETUP]).Cancel();
                Assert.False(GameController.arMode);
                Assert.Equal(MenuType.START, MenusManager.Instance().GetCurMenuType());
            }
        }

        // The ARKit world-map prototype scene, open while the client connects and reaches the lobby.
        private static void EnterWorldMapScene(TestGame game)
        {
            SceneManager.LoadScene(Levels.ArWorldMapScene);
            game.Run("wait 0.1");
            NetworkManagerTorrinex.Instance().Disconnect();
            NetworkManagerTorrinex.Instance().Connect();
            game.Run("wait 1");
        }

        [Fact]
        public void J38_WorldMapIsSharedInChunksInItsRoom()
        {
            using (var game = new TestGame())
            {
                EnterWorldMapScene(game);
                Assert.Equal("theRoom", PhotonNetwork.room.Name);
                Assert.Contains(Object.FindObjectsOfType<PhotonView>(), v => v.name.StartsWith("NetworkedCameraMarker"));
                NetworkedARManager manager = Find<NetworkedARManager>();
                Assert.Equal("master", Build.Get<TMP_Text>(manager, "networkRoleText").text);

                // This device has no world map to send.
                manager.TransmitSerializedARWorldMap();
                game.Run("wait 1");
                TMP_Text status = Build.Get<TMP_Text>(manager, "transmitStatus");
                Assert.Equal(" ", status.text);

                // A map sent whole to a player who joins later is loaded (the stand-in makes no map of it).
                manager.photonView.RPC("ReceiveSerializedARWorldMap", PhotonNetwork.player, new byte[] { 1, 2, 3 });
                Assert.Equal("", status.text);

                // The master's transfer, here to this device itself: 100 kB chunks, each asked for in turn.
                ChunkSpy spy = manager.gameObject.AddComponent<ChunkSpy>();
                byte[] map = Enumerable.Range(0, 250000).Select(i => (byte)i).ToArray();
                MethodInfo transmit = typeof(NetworkedARManager).GetMethod("TransmitBytes", BindingFlags.NonPublic | BindingFlags.Instance);
                manager.StartCoroutine((IEnumerator)transmit.Invoke(manager, new object[] { PhotonNetwork.player, map }));
                game.Run("wait 1");
                Assert.Equal(new[] { 0, 1, 2 }, spy.chunks.Keys.OrderBy(k => k));
                Assert.Equal(map, spy.chunks.OrderBy(c => c.Key).SelectMany(c => c.Value).Take(map.Length));
            }
        }

        [Fact]
        public void CalibrationNodesFillWhileTheCameraLooksAtThem()
        {
            using (var game = new TestGame())
            {
                EnterWorldMapScene(game);
                ARCalibrationGuide guide = Find<ARCalibrationGuide>();
                List<Transform> nodes = guide.GetComponentsInChildren<ARCalibrationNode>().Select(n => n.transform).ToList();
                Assert.Equal(10, nodes.Count);
                Transform cam = Camera.main.transform;

                cam.rotation = Quaternion.LookRotation(nodes[1].position - cam.position);
                game.Run("wait 3.6");
                Assert.False(nodes[1].gameObject.activeSelf);
                Assert.Equal(9, nodes.Count(n => n.gameObject.activeSelf));
                Assert.False(guide.IsDone());

                foreach (Transform node in nodes.Where(n => n.gameObject.activeSelf))
                {
                    cam.rotation = Quaternion.LookRotation(node.position - cam.position);
                    game.Run("wait 0.6");
                    Assert.False(node.gameObject.activeSelf);
                }
                game.Run("wait 1.1");
                Assert.True(guide.IsDone());
            }
        }

        private class ChunkSpy : MonoBehaviour
        {
            public readonly Dictionary<int, byte[]> chunks = new Dictionary<int, byte[]>();

            [PunRPC]
            private void SendBytesChunk(int transmissionId, int chunkId, byte[] chunk)
            {
                chunks[chunkId] = chunk;
            }
        }
    }
}
