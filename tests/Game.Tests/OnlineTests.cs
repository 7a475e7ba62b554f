/*
 * Exercises the online side of the game end to end. Each test starts a TestGame, seeds rooms and
 * online friends on PhotonServer, and drives the UI with scripted commands passed to game.Run,
 * such as presses, waits, typed text and links. It then checks PhotonNetwork's room and player
 * properties, the current menu and the join prompts. The static helpers build seeded room
 * properties, find a prompt by object name, read what a prompt is showing, and check that the
 * current room was made by this player's own matchmaking. Static game settings that a test changes
 * are put back in finally blocks so they don't carry into later tests.
 */
using System.Linq;
using ExitGames.Client.Photon;
using Host;
using Host.Scenes;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class OnlineTests
    {
        /// <summary>
        /// Builds the custom properties a seeded room carries: map is always 0, gameType and
        /// creator come from the arguments, and creatorFriendId stays null unless a friend test
        /// passes one.
        /// </summary>
        static Hashtable Props(int gameType, string creator, string creatorFriendId = null)
        {
            return new Hashtable { { "map", 0 }, { "gameType", gameType }, { "creator", creator }, { "creatorFriendId", creatorFriendId } };
        }

        /// <summary>
        /// Finds the one JoinGamePrompt in the scene with this object name. Single throws if there
        /// is none or more than one, so a renamed or duplicated prompt fails the test here.
        /// </summary>
        static JoinGamePrompt Prompt(string name)
        {
            return Object.FindObjectsOfType<JoinGamePrompt>().Single(p => p.name == name);
        }

        /// <summary>
        /// Gives the text of the prompt's named Text member only while the prompt's animator, on
        /// layer 0, is in the SideMessage_SlideOn state, and null otherwise. Tests can therefore
        /// assert null for a prompt that was never raised.
        /// </summary>
        static string Shown(JoinGamePrompt prompt, string text)
        {
            Animator animator = Host.Build.Get<Animator>(prompt, "animator");
            return animator.GetCurrentAnimatorStateInfo(0).IsName("SideMessage_SlideOn") ? Host.Build.Get<UnityEngine.UI.Text>(prompt, text).text : null;
        }

        /// <summary>
        /// Checks that the current room is one this player created through matchmaking: 12 places,
        /// a map of 0, 1 or 2, the expected game type, a creator equal to the saved playerName, and
        /// creatorFriendId equal to this player's user id. Tests call it wherever no seeded room
        /// should have been joined.
        /// </summary>
        static void AssertMatchRoom(int gameType)
        {
            Room room = PhotonNetwork.room;
            Assert.Equal(12, room.MaxPlayers);
            Assert.Contains((int)room.CustomProperties["map"], new[] { 0, 1, 2 });
            Assert.Equal(gameType, room.CustomProperties["gameType"]);
            Assert.Equal(PlayerPrefs.GetString("playerName"), room.CustomProperties["creator"]);
            Assert.Equal(PhotonNetwork.player.UserId, room.CustomProperties["creatorFriendId"]);
        }

        /// <summary>
        /// Retry connects and hides the connecting prompt once the lobby is reached. The
        /// single-player level select then switches to offline mode, where the match-over screen
        /// holds no OnlineOnly children, and START goes back online into the lobby.
        /// </summary>
        [Fact]
        public void J39_RetryReconnectsAndHidesPromptsAndMenusSwitchTheNetworkMode()
        {
            using (TestGame game = TestGame.AtStart())
            {
                PhotonConnectButton retry = Object.FindObjectOfType<PhotonConnectButton>();
                GameObject connectivity = Host.Build.Get<GameObject>(retry, "connectivityPrompt");
                GameObject connecting = Host.Build.Get<GameObject>(retry, "connectingPrompt");
                Assert.False(connectivity.activeSelf);

                retry.OnClick();
                Assert.True(connecting.activeSelf);
                Assert.True(PhotonNetwork.connecting);
                game.Run("wait 0.1");
                Assert.False(connecting.activeSelf);
                Assert.True(PhotonNetwork.insideLobby);

                game.Run("press SP_LEVEL_SELECT");
                Assert.True(NetworkManagerTorrinex.IsInOfflineMode());
                // The results menu is switched on by hand and given 0.1 seconds to run before its
                // children are searched. GetComponentsInChildren(true) includes inactive objects,
                // so an OnlineOnly child that was only hidden would still fail the check.
                GameObject results = Boot.Menus[MenuType.MP_MATCH_OVER];
                results.SetActive(true);
                game.Run("wait 0.1");
                Assert.DoesNotContain(results.GetComponentsInChildren<Transform>(true), t => t.name == "OnlineOnly");
                results.SetActive(false);
                game.Run("press START", "wait 0.1");
                Assert.False(NetworkManagerTorrinex.IsInOfflineMode());
                Assert.True(PhotonNetwork.insideLobby);
            }
        }

        // Quick play creates the online room, loads the match and plays it by the online rules.
        [Theory]
        [InlineData(false, Difficulty.EASY)]
        [InlineData(true, Difficulty.HARD)]
        public void J04_QuickPlayCreatesAndPlaysTheOnlineMatch(bool playedBefore, Difficulty difficulty)
        {
            using (TestGame game = TestGame.AtStart())
            {
                // The saved hasPlayedFirstGame flag picks the difficulty in these rows: left unset
                // gives EASY, and 1 gives HARD.
                if (playedBefore)
                {
                    PlayerPrefs.SetInt("hasPlayedFirstGame", 1);
                }
                game.Run("press MP_JOIN", "wait 0.1");
                AssertMatchRoom((int)GameType.SOLO);
                // Exactly one room on the server shows that quick play created a room rather than
                // joining one.
                Assert.Single(PhotonServer.Rooms);

                game.Run("wait 1");
                Assert.NotNull(MatchManager.Instance());
                Assert.Equal(difficulty, GameController.difficulty);
                // The match runs about 33 seconds plus a pause before the match-over menu is
                // checked. Only the online match counter may have gone up.
                game.Run("wait 32", "pause", "wait 1");
                Assert.Equal(MenuType.MP_MATCH_OVER, MenusManager.Instance().GetCurMenuType());
                Assert.Equal(1, GameController.playerStats.onlineMatches);
                Assert.Equal(0, GameController.playerStats.offlineMatches);
            }
        }

        // Duo and squad: the player's team is filled with AI teammates placed near the player; once it is out, the
        // results rank it among the teams, and a dead player whose teammates outlive every other team wins.
        [Theory]
        [InlineData(GameType.DUO, 2, false)]
        [InlineData(GameType.SQUAD, 4, true)]
        public void J06_TeamModesPutAiTeammatesNearThePlayer(GameType type, int teamSize, bool myTeamWins)
        {
            using (TestGame game = TestGame.AtStart())
            {
                try
                {
                    game.Run("press MatchmakingButton", "press " + (type == GameType.DUO ? "DuosButton" : "SquadsButton"), "wait 0.1");
                    AssertMatchRoom((int)type);
                    game.Run("wait 33");
                    NetworkedPlayer me = NetworkedPlayer.myPlayer;
                    NetworkedPlayer[] team = Object.FindObjectsOfType<NetworkedPlayer>().Where(p => p.IsTeammate(me)).ToArray();
                    Assert.Equal(teamSize, team.Length);
                    // Spawn points are compared after WorldPositionToNormalizedPosition, so the
                    // 0.15 bound is in those units and not in world units.
                    Vector2 mine = Arena.Current().WorldPositionToNormalizedPosition(me.nextSpawnPosition);
                    Assert.All(team, p => Assert.True((Arena.Current().WorldPositionToNormalizedPosition(p.nextSpawnPosition) - mine).magnitude < 0.15f));

                    // This count is taken before anyone dies. A losing team that goes out first
                    // ranks at it: with 6 teams left, the expected rank is 6/total.
                    int teamsLeft = MatchManager.Instance().RemainingTeams();
                    // With myTeamWins, the player dies together with every non-teammate, so only
                    // its AI teammates are left and the team ranks 1. Otherwise the whole team
                    // dies, player included. Prepend puts the player first in either list.
                    NetworkedPlayer[] dying = myTeamWins ? Object.FindObjectsOfType<NetworkedPlayer>().Where(p => !p.IsTeammate(me)).Prepend(me).ToArray() : team;
                    foreach (NetworkedPlayer p in dying)
                    {
                        p.photonView.RPC("Die", PhotonTargets.All, Vector3.down, 0f);
                    }
                    game.Run("wait 5");
                    Assert.Equal(MenuType.MP_MATCH_OVER, MenusManager.Instance().GetCurMenuType());
                    Assert.Equal((myTeamWins ? 1 : teamsLeft) + "/" + MatchManager.Instance().Totalteams(), Object.FindObjectsOfType<UnityEngine.UI.Text>().Single(t => t.name == "rankValueText").text);
                }
                finally
                {
                    // SelectedGameType is static. Resetting it to SOLO here, even when an
                    // assertion fails, keeps the mode chosen in this test out of later ones.
                    GameController.SelectedGameType = GameType.SOLO;
                }
            }
        }

        /// <summary>
        /// Seeds three rooms: a duo room whose counts are both 12, an open solo room and an open
        /// duo room. DUO must skip both the full room and the wrong type and join "duo". SQUAD
        /// matches none of them, so quick play makes its own room, which AssertMatchRoom checks.
        /// </summary>
        [Theory]
        [InlineData(GameType.DUO, "duo")]
        [InlineData(GameType.SQUAD, null)]
        public void J06_QuickPlayJoinsAnOpenRoomOfTheSelectedGameType(GameType type, string joined)
        {
            using (TestGame game = TestGame.AtStart())
            {
                PhotonServer.AddRoom("full duo", 12, 12, Props((int)GameType.DUO, "A"));
                PhotonServer.AddRoom("solo", 12, 3, Props((int)GameType.SOLO, "B"));
                PhotonServer.AddRoom("duo", 12, 3, Props((int)GameType.DUO, "C"));
                GameController.SelectedGameType = type;
                try
                {
                    game.Run("press MP_JOIN", "wait 0.1");
                }
                finally
                {
                    // The mode is reset before the assertions, which read only PhotonNetwork.room.
                    // A join that throws still leaves the static mode at SOLO.
                    GameController.SelectedGameType = GameType.SOLO;
                }
                Assert.Equal((int)type, PhotonNetwork.room.CustomProperties["gameType"]);
                if (joined != null)
                {
                    Assert.Equal(joined, PhotonNetwork.room.Name);
                }
                else
                {
                    AssertMatchRoom((int)type);
                }
            }
        }

        /// <summary>
        /// Rex's room raises the start prompt only when both the server setting doJoinPrompts and
        /// the player's gameInvites are on. Turning either off leaves Shown returning null.
        /// </summary>
        [Theory]
        [InlineData(true, true, true)]
        [InlineData(false, true, false)]
        [InlineData(true, false, false)]
        public void J07_ANewOpenRoomRaisesAJoinPromptWhoseJoinEntersIt(bool doJoinPrompts, bool invites, bool prompted)
        {
            using (TestGame game = TestGame.AtStart())
            {
                ServerSideSettings.CurrentSettings().doJoinPrompts = doJoinPrompts;
                GameController.gameInvites = invites;
                try
                {
                    // A room of one's own is never offered, nor does it hold up the next one.
                    PhotonServer.AddRoom("MyRoom", 12, 1, Props(0, PhotonNetwork.playerName));
                    PhotonServer.AddRoom("RexRoom", 12, 3, Props((int)GameType.Classic, "Rex"));
                    game.Run("wait 1");
                }
                finally
                {
                    // The server setting is shared state, and it is put back to true once the
                    // rooms have had their second to be noticed.
                    ServerSideSettings.CurrentSettings().doJoinPrompts = true;
                }
                JoinGamePrompt prompt = Prompt("StartPrompt");
                Assert.Equal(prompted ? "Rex" : null, Shown(prompt, "playerName"));
                if (prompted)
                {
                    game.Run("press StartPrompt/JoinButton", "wait 0.1");
                    Assert.Equal("RexRoom", PhotonNetwork.room.Name);
                    // Its game type (Classic) has no teams of its own: the match still starts, every player alone.
                    game.Run("wait 33");
                    Assert.True(NetworkedPlayer.myPlayer.IsAlive());
                }
            }
        }

        // On the results screen, back in the lobby, a new room comes up on the death prompt, whose Join plays again in it.
        [Fact]
        public void AtTheResultsANewRoomIsOfferedOnTheDeathPromptAndJoinPlaysAgainInIt()
        {
            using (TestGame game = TestGame.AtStart())
            {
                // A short match with a pause and resume ends on the results screen. The room
                // seeded after that must then go to the death prompt rather than the start prompt.
                game.Run("press MP_JOIN", "wait 2", "pause", "resume", "wait 2");
                Assert.Equal(MenuType.MP_MATCH_OVER, MenusManager.Instance().GetCurMenuType());
                PhotonServer.AddRoom("RexRoom", 12, 3, Props(0, "Rex"));
                game.Run("wait 1");
                Assert.Null(Shown(Prompt("StartPrompt"), "playerName"));
                Assert.Equal("Rex", Shown(Prompt("DeathPrompt"), "playerName"));
                game.Run("press DeathPrompt/JoinButton", "wait 0.5");
                Assert.Equal("RexRoom", PhotonNetwork.room.Name);
            }
        }

        // A friend's public room is prompted as the friend's game; a private one as a lobby invite, joined as a party.
        [Theory]
        [InlineData(true, "gr_162", null)]
        [InlineData(false, "gr_287", "RexRoom")]
        public void FriendInARoomRaisesAFriendPromptOrALobbyInvite(bool visible, string message, string partyId)
        {
            using (TestGame game = TestGame.AtStart())
            {
                // Rex is added as friend F1 and put online in RexRoom. The last two AddRoom
                // arguments pass true and the row's visible flag.
                NetworkManagerTorrinex.Instance().AddFriend("F1", "Rex");
                PhotonServer.AddRoom("RexRoom", 12, 3, Props(0, "Rex", "F1"), true, visible);
                PhotonServer.SetFriendOnline("F1", "RexRoom");
                game.Run("wait 2");
                JoinGamePrompt prompt = Prompt("StartPrompt");
                Assert.Equal("Rex", Shown(prompt, "playerName"));
                Assert.Equal(message, Shown(prompt, "messageText"));

                game.Run("press StartPrompt/JoinButton", "wait 0.1");
                Assert.Equal("RexRoom", PhotonNetwork.room.Name);
                // Joining a hidden friend's room sets this player's partyId property to the room
                // name. A visible room leaves partyId null.
                Assert.Equal(partyId, PhotonNetwork.player.CustomProperties["partyId"]);
            }
        }

        /// <summary>
        /// The invite link adds the friend and opens the matchmaking panel. A second TestGame on
        /// the same data path then shows that the friend was saved, and that no other friend
        /// appeared.
        /// </summary>
        [Fact]
        public void J08_FriendInviteLinkAddsTheFriendAndOpensMatchmaking()
        {
            string dataPath;
            using (TestGame game = TestGame.AtStart())
            {
                // The data path is kept so that the second game below loads the same saved data
                // after this one is disposed.
                dataPath = game.DataPath;
                game.Run("link dinos://invite?friendId=F1&name=Rex%20T", "wait 1.5");
                Assert.True(NetworkManagerTorrinex.Instance().IsFriend("F1"));
                Assert.True(Boot.MatchmakingPanel.activeSelf);
                // The friend's join prompt is drawn over the panel.
                game.Run("room RexRoom 12 3 map=0 gameType=0 creator=Rex", "friend F1 RexRoom", "wait 2", "press StartPrompt/JoinButton", "wait 0.1");
                Assert.Equal("RexRoom", PhotonNetwork.room.Name);
            }
            // A new TestGame built on the first one's data path, once the first is disposed, reads
            // back the saved friend list.
            using (new TestGame(dataPath))
            {
                Assert.True(NetworkManagerTorrinex.Instance().IsFriend("F1"));
                Assert.False(NetworkManagerTorrinex.Instance().IsFriend("F2"));
            }
        }

        /// <summary>
        /// These are the expected room names. A filtered word comes back as four asterisks, with an
        /// underscore for the space and three digits added. A one-letter name keeps its letter,
        /// with three digits added. An empty name gets two groups of three characters from A-Z and
        /// 2-9, joined by a dash.
        /// </summary>
        [Theory]
        [InlineData("shit game", @"^\*{4}_game\d{3}$")]
        [InlineData("a", @"^a\d{3}$")] // shorter than the five-letter game code the match shows
        [InlineData("", @"^[A-Z2-9]{3}-[A-Z2-9]{3}$")] // no name: a random one
        public void J09_NamedPrivateGameIsFilteredAndCreated(string typed, string roomName)
        {
            using (TestGame game = TestGame.AtStart())
            {
                game.Run("press FRIENDS", "type GameName " + typed,
                    "press PublicToggle", "press Launch", "wait 0.1");
                string name = PhotonNetwork.room.Name;
                Assert.Matches(roomName, name);
                // PublicToggle was pressed, so the room must be hidden. Single also proves that
                // only one room exists.
                Assert.False(PhotonServer.Rooms.Single().IsVisible);
                AssertMatchRoom((int)GameType.SOLO);
                game.Run("wait 0.5");
                // The match's game text is gr_81, a space, and the last five characters of the
                // room name in upper case. For example, ****_game123 shows ME123. For a123, which
                // is shorter than five, Max gives 0 and the whole name shows as A123.
                Assert.Equal("gr_81 " + name.Substring(System.Math.Max(0, name.Length - 5)).ToUpper(), Build.Get<Text>(MatchManager.Instance(), "gameText").text);
            }
        }

        [Fact]
        public void AJoinThatCannotBeMadeWaitsForTheConnectionOrFallsBackToQuickPlay()
        {
            using (TestGame game = TestGame.AtStart())
            {
                // After the disconnect the join can't be made at once, so JoinGame has to start
                // connecting. No room named gone exists, so 0.2 seconds later the player is in a
                // solo room it matchmade itself.
                NetworkManagerTorrinex.Instance().Disconnect();
                NetworkManagerTorrinex.Instance().JoinGame("gone", false, false);
                Assert.True(PhotonNetwork.connecting);
                game.Run("wait 0.2");
                AssertMatchRoom((int)GameType.SOLO);
            }
        }

        // The tutorial is a local solo room; an online player is back online after it and goes on to matchmaking.
        [Fact]
        public void J10_TutorialIsALocalRoomThenMatchmakingIsOnline()
        {
            using (TestGame game = TestGame.AtStart())
            {
                // PlayTutorial switches PhotonNetwork to offline mode and creates a room whose map
                // is the tutorial level and whose type is solo.
                game.Run("press PlayTutorial");
                Assert.True(PhotonNetwork.offlineMode);
                Assert.Equal((int)Level.TUTORIAL, PhotonNetwork.room.CustomProperties["map"]);
                Assert.Equal((int)GameType.SOLO, PhotonNetwork.room.CustomProperties["gameType"]);
                game.Run("wait 1");
                Assert.NotNull(TutorialManager.Current());

                // Quitting with true brings the player back online and into matchmaking, so
                // AssertMatchRoom sees a fresh solo room.
                TutorialManager.Current().QuitTutorial(true);
                game.Run("wait 1");
                Assert.False(PhotonNetwork.offlineMode);
                AssertMatchRoom((int)GameType.SOLO);
            }
        }
    }
}
