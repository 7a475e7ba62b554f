/*
 * Plays the tutorial through typed touch, drag and press commands, reading TutorialManager's
 * private tutorialStep and prompt objects with Build.Get. WalkTo steers the local player with a
 * held left-stick touch until it is near a point. TakeNearest pairs that walk with a pickup's take
 * button. On a first run the steps advance on what the player does and end in matchmaking. On a
 * later run they advance on timeouts or direct AdvanceTutorial calls and end back at the start
 * menu. Step numbers are checked after each action, so the commands must follow the step order.
 */
using System;
using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public class TutorialTests
    {
        // First launch: the terms, the intro panels, then the start menu with the tutorial prompt.
        static TestGame FirstLaunch()
        {
            var game = new TestGame();
            game.Run(TestGame.FirstLaunch);
            return game;
        }

        /// <summary>
        /// Read again on each use, so it always gives the manager Current() returns now.
        /// </summary>
        static TutorialManager Tutorial => TutorialManager.Current();

        static int Step => Build.Get<int>(Tutorial, "tutorialStep");

        static bool Shown(string prompt)
        {
            // activeInHierarchy counts a prompt as hidden when a parent of it is inactive.
            return Build.Get<GameObject>(Tutorial, prompt).activeInHierarchy;
        }

        // The left stick walks the local player to a point (each frame MoveInput projects the touch onto the ground plane).
        static void WalkTo(TestGame game, Vector3 target)
        {
            // Touch 0 held at (400, 500) is the left stick's centre; each drag below is measured
            // from it.
            game.Run("touch 0 400 500");
            for (int i = 0; i < 200; i++)
            {
                Vector3 to = target - NetworkedPlayer.myPlayer.transform.position;
                to.y = 0f;
                // Only horizontal distance counts, and within 0.5 units the walk stops. At most
                // 200 tries of 0.05 s give about 10 s.
                if (to.magnitude < 0.5f)
                {
                    break;
                }
                // The ray through the stick's centre meets the plane y = -10; one world unit
                // toward the target from there, projected back to the screen, is where the drag
                // goes. This is redone on each pass, since the player and camera move.
                Ray ray = Camera.main.ScreenPointToRay(new Vector3(400f, 500f, 0f));
                new Plane(Vector3.up, Vector3.down * 10f).Raycast(ray, out float enter);
                Vector3 end = Camera.main.WorldToScreenPoint(ray.GetPoint(enter) + to.normalized);
                // Invariant formatting keeps a '.' decimal point in the typed numbers under any
                // culture.
                game.Run(FormattableString.Invariant($"drag 0 {end.x} {end.y}"), "wait 0.05");
            }
            game.Run("release 0");
        }

        // Walks to the nearest shown pickup of a kind and takes it with its comparison button.
        static void TakeNearest<T>(TestGame game, string button) where T : WorldPickup
        {
            Vector3 me = NetworkedPlayer.myPlayer.transform.position;
            // Only shown pickups are considered, nearest first; First throws if none is shown.
            T pickup = Object.FindObjectsOfType<T>().Where(p => !p.IsHidden()).OrderBy(p => Vector3.Distance(p.transform.position, me)).First();
            WalkTo(game, pickup.transform.position);
            game.Run("press " + button, "wait 0.6");
        }

        [Fact]
        public void J10_StepsAdvanceOnTheirTriggersAndTheFirstRunGoesOnToMatchmaking()
        {
            using (var game = FirstLaunch())
            {
                // Seven seconds lets the tutorial arena load before the first step is checked.
                game.Run("press PlayTutorial", "wait 7");
                Assert.True(MatchManager.isInTutorial);
                Assert.IsType<TutorialArena>(Arena.Current());
                Assert.Equal(1, Step);
                Assert.True(Shown("prompt1"));

                // Holding the drag keeps the player walking, which moves the step to 2 and then to
                // 3 once the touch is released.
                game.Run("press Prompt1", "touch 0 400 500", "drag 0 400 700", "wait 4");
                Assert.Equal(2, Step);
                game.Run("wait 2", "release 0");
                Assert.Equal(3, Step);

                // Touch 1 on the screen's right half drives the second stick through steps 4 and
                // 5.
                game.Run("press Prompt2", "touch 1 1400 500", "drag 1 1600 500", "wait 1.5");
                Assert.Equal(4, Step);
                game.Run("wait 1", "release 1");
                Assert.Equal(5, Step);
                // Step 5 shows five weapon pickups, all of the LIGHT type.
                WeaponPickup[] smgs = Object.FindObjectsOfType<WeaponPickup>().Where(p => !p.IsHidden()).ToArray();
                Assert.Equal(5, smgs.Length);
                Assert.All(smgs, p => Assert.Equal(Weapon.Type.LIGHT, p.GetGunType()));

                game.Run("press Prompt3");
                Assert.True(Build.Get<Animator>(Tutorial, "smgAnimator").GetBool("Tutorial"));
                TakeNearest<WeaponPickup>(game, "TakeWeapon");
                game.Run("wait 1.5");
                Assert.Equal(7, Step);
                // Once the weapon is taken, no weapon pickup is shown and seven clothing pickups
                // are.
                Assert.DoesNotContain(Object.FindObjectsOfType<WeaponPickup>(), p => !p.IsHidden());
                Assert.Equal(7, Object.FindObjectsOfType<ClothingPickup>().Count(p => !p.IsHidden()));

                game.Run("press Prompt4");
                // The first armor moves the step to 8 and the second, after the wait, to 9.
                TakeNearest<ClothingPickup>(game, "TakeArmor");
                Assert.Equal(8, Step);
                TakeNearest<ClothingPickup>(game, "TakeArmor");
                game.Run("wait 1.5");
                Assert.Equal(9, Step);

                game.Run("press Prompt5_a", "wait 1");
                Assert.Equal(10, Step);
                Assert.True(Object.FindObjectsOfType<WorldPickup>().Count(p => !p.IsHidden()) >= 50);

                // The bots' fight: the four bots spawn near the player; once the player has beaten them all, the step ends.
                game.Run("press Prompt5_b");
                Assert.Equal(11, Step);
                Assert.True(Build.Get<GameObject>(Tutorial, "playerCounter").activeInHierarchy);
                NetworkedPlayer me = NetworkedPlayer.myPlayer;
                AIPlayer[] bots = Object.FindObjectsOfType<AIPlayer>();
                Assert.Equal(4, bots.Count(b => b.IsAlive() && Vector3.Distance(b.transform.position, me.transform.position) < 30f));
                foreach (AIPlayer bot in bots)
                {
                    // Each bot gets a HitCheck RPC naming the player's view id.
                    bot.photonView.RPC("HitCheck", PhotonTargets.All, 10f, bot.transform.position, Vector3.forward, me.photonView.viewID, -1, Weapon.Effect.NONE);
                }
                game.Run("wait 4.5");
                Assert.Equal(12, Step);
                // The end panel for a first run is shown, not the one for a later run.
                Assert.True(Shown("firstTutObj"));
                Assert.False(Shown("otherTutObj"));

                game.Run("press Prompt6", "wait 6");
                // The tutorial is marked done, the PLAY_TUTORIAL mission shows progress 1, and the
                // game is online with a match manager that is not the tutorial's.
                Assert.True(GameController.HasDoneTutorial());
                MissionsManager.Mission mission = MissionsManager.Instance().GetActiveMission(0);
                Assert.Equal((MissionGoal.PLAY_TUTORIAL, 1), (mission.goal, mission.goalProgress));
                Assert.False(PhotonNetwork.offlineMode);
                Assert.False(MatchManager.isInTutorial);
                Assert.NotNull(MatchManager.Instance());
            }
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void J10_SkipSetsTheTutorialDoneAndGoesOnToThePerkOrMatchmaking(bool matchmakeOnLaunch)
        {
            using (var game = FirstLaunch())
            {
                // The test sets the tutorial button's option before pressing skip, so the same
                // path runs with both values.
                Object.FindObjectOfType<TutBut>().MatchmakeOnLaunch(matchmakeOnLaunch);
                game.Run("press SkipTutorial", "wait 3");
                Assert.True(PlayerPrefs.HasKey("didTutorial"));
                // The matchmaking panel is shown only when matchmaking on launch was asked for.
                Assert.Equal(matchmakeOnLaunch, Host.Scenes.Boot.MatchmakingPanel.activeSelf);
                // No perk is offered on a first run, so the perk step starts quick play at once.
                Assert.Equal(!matchmakeOnLaunch, MatchManager.Instance() != null && !MatchManager.isInTutorial);
            }
        }

        // A returning player who has done the tutorial (started from anywhere that calls DoTutorial): with no action
        // the action steps end after 15 s, the player's death ends the bots' fight, and the end goes back to START.
        [Fact]
        public void LaterRunAdvancesOnTimeoutsAndReturnsToStart()
        {
            string path = TestGame.ReturningPlayer(("didTutorial", 1));
            using (var game = new TestGame(path))
            {
                game.Run("wait 2");
                // A player who has done the tutorial gets no tutorial button.
                Assert.Null(Object.FindObjectOfType<TutBut>());
                NetworkManagerTorrinex.Instance().DoTutorial(false);
                game.Run("wait 7");
                foreach (int step in new[] { 1, 3, 5, 7 })
                {
                    Assert.Equal(step, Step);
                    // The prompt number is step/2 + 1, so step 5 presses Prompt3.
                    game.Run("press Prompt" + (step / 2 + 1), "wait 14.8");
                    Assert.Equal(step + 1, Step);
                    // Called with the step the test started from; half a second later the step is
                    // two ahead of it.
                    Tutorial.AdvanceTutorial(step);
                    game.Run("wait 0.5");
                    Assert.Equal(step + 2, Step);
                }
                // The zone comes in only for the bots' fight.
                Assert.False(PlayAreaWall.safeZoneActive);
                game.Run("press Prompt5_a", "press Prompt5_b");
                NetworkedPlayer me = NetworkedPlayer.myPlayer;
                AIPlayer bot = Object.FindObjectOfType<AIPlayer>();
                // The player is hit through an RPC naming the bot's view id and its
                // AiPhotonViewId.
                me.photonView.RPC("HitCheck", PhotonTargets.All, 10f, me.transform.position, Vector3.forward, bot.photonView.viewID, bot.AiPhotonViewId(), Weapon.Effect.NONE);
                game.Run("wait 5");
                Assert.Equal(12, Step);
                Assert.True(Shown("otherTutObj"));
                // The end panel for a later run is shown instead of the first-run one.
                Assert.False(Shown("firstTutObj"));

                game.Run("press Prompt6", "wait 1");
                // The end leaves the player at START, with no match manager and out of any room.
                Assert.Equal(MenuType.START, MenusManager.Instance().GetCurMenuType());
                Assert.True(MatchManager.Instance() == null);
                Assert.False(PhotonNetwork.inRoom);
            }
        }
    }
}
