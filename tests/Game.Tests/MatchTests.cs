/*
 * Plays full matches, offline solo or online quick play, and checks the HUD, the scoreboard,
 * bullet tracers, leaving, pausing, the match results and play again. Match drives a first launch
 * and the menu presses that start a match, and hands the running TestGame to the test, which
 * disposes of it in a using block. Shown and Number read what the player sees from active Text
 * objects. Most tests wait about twelve seconds for the countdown to end, then push time forward
 * or call RPCs and check the menus, PlayerPrefs and GameController state that follow.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class MatchTests
    {
        // First launch, then a match: solo offline from the single-player menu, or quick play online; the countdown is
        // running after it.
        static TestGame Match(bool online = false)
        {
            var game = new TestGame();
            game.Run(TestGame.FirstLaunch);
            // Offline presses the single-player path and picks EASY; online joins straight from
            // the menu and waits longer for the room.
            game.Run(online ? new[] { "wait 1", "press MP_JOIN", "wait 2" }
                : new[] { "press SP_LEVEL_SELECT", "press PlaySolo", "press EASY", "wait 1" });
            Assert.NotNull(Object.FindObjectOfType<MatchManager>());
            return game;
        }

        // The text of the active text object of that name.
        static string Shown(string name)
        {
            // FindObjectsOfType returns only active objects, so a hidden text gives null here; the
            // countdown check after the match starts relies on this.
            Text text = Object.FindObjectsOfType<Text>().FirstOrDefault(t => t.name == name);
            return text != null ? text.text : null;
        }

        // The number after a label, as in "gr_179: 40".
        static int Number(string text)
        {
            // Only the text after the last space is parsed; with no space, LastIndexOf gives -1
            // and the whole string is parsed, and a non-number throws.
            return int.Parse(text.Substring(text.LastIndexOf(' ') + 1));
        }

        [Fact]
        public void J16_HudShowsCountsScoreboardKillFeedAndZoneArrow()
        {
            using (var game = Match())
            {
                // A solo match fills the room with nine bots beside the one player, and the
                // countdown shows between 1 and 10.
                Assert.Equal(new[] { "1", "9" }, new[] { Shown("NumPlayersText"), Shown("NumBotsText") });
                Assert.InRange(int.Parse(Shown("CountdownText")), 1, 10);

                game.Run("wait 12");
                Assert.True(MatchManager.InGame());
                List<ScoreboardEntry> scores = MatchManager.Instance().ScoresList();
                Assert.Equal(10, scores.Count);
                Assert.Equal("10", Shown("PlayersLeft"));
                Assert.Null(Shown("CountdownText"));

                game.Run("press ScoresButton");
                MatchInfoEntry[] rows = Object.FindObjectsOfType<MatchInfoEntry>();
                // Both name lists are sorted before comparing, so row order on screen does not
                // matter.
                Assert.Equal(scores.Select(s => s.name).OrderBy(n => n), rows.Select(r => Host.Build.Get<Text>(r, "nameText").text).OrderBy(n => n));
                Assert.Equal(9, rows.Count(r => Host.Build.Get<Text>(r, "aiText").gameObject.activeSelf));
                // Opening the scoreboard hides the input controls, and pressing the button again
                // brings them back.
                Assert.False(InputManager.Instance().gameObject.activeSelf);
                game.Run("press ScoresButton");
                Assert.True(InputManager.Instance().gameObject.activeSelf);

                // The first death: the kill feed names the killer and the victim, who leaves the scoreboard.
                for (int i = 0; i < 300 && MatchManager.Instance().ScoresList().Count == 10; i++)
                {
                    game.Run("wait 1");
                }
                game.Run("wait 0.5");
                string killee = Shown("Killee").Trim();
                Assert.NotEmpty(Shown("Killer").Trim());
                Assert.DoesNotContain(MatchManager.Instance().ScoresList(), s => s.name == killee);
                Assert.Equal(MatchManager.Instance().ScoresList().Count.ToString(), Shown("PlayersLeft"));

                // A safe zone the player is outside of: the arrow shows and points at it.
                Object.FindObjectOfType<PlayAreaWall>().photonView.RPC("SetSafeZone", PhotonTargets.All, new Vector3(60f, 0f, 60f), 2f);
                game.Run("wait 0.1");
                Arrow arrow = Arrow.Instance();
                Assert.True(Host.Build.Get<GameObject>(arrow, "visual").activeSelf);
                Vector3 toZone = new Vector3(60f, 0f, 60f) - NetworkedPlayer.myPlayer.transform.position;
                // The height is dropped from the direction to the zone, so only the horizontal
                // angle is compared, within one degree.
                Assert.True(Vector3.Angle(arrow.transform.forward, new Vector3(toZone.x, 0f, toZone.z)) < 1f);
            }
        }

        [Fact]
        public void J16_LevelTextShowsAndThePlayerStopsAtTheMapEdge()
        {
            using (var game = Match())
            {
                game.Run("wait 12");
                NetworkedPlayer me = NetworkedPlayer.myPlayer;
                // The level shown is one more than the count of unlocked trophies, so 0 unlocked
                // shows "1".
                Assert.Equal((TrophiesManager.trophyUnlocked + 1).ToString(), Shown("Level"));

                // Two seconds' walk left from 5 m inside the edge ends on it.
                me.transform.position = new Vector3(-45f, 0f, 0f);
                game.Run("touch 0 480 540", "drag 0 380 540", "wait 2", "release 0");
                // At x -45 a two-second walk left would go past -50, so the player must be held
                // exactly at -50.
                Assert.Equal(-50f, me.transform.position.x);
            }
        }


        [Fact]
        public void TracerHitsTheFirstPlayerInItsWayOnlyWithAuthorityAndStopsAtWalls()
        {
            using (var game = Match())
            {
                game.Run("wait 12");
                AIPlayer[] bots = Object.FindObjectsOfType<AIPlayer>().Where(b => b.IsAlive()).Take(2).ToArray();
                AIPlayer shooter = bots[0], target = bots[1];
                // The tracer prefab is read from the shooter's fire effect, and Take(2) needs two
                // living bots for shooter and target.
                BulletTracer prefab = Host.Build.Get<BulletTracer>(shooter.GetComponentInChildren<FireEffect>(), "tracer_standard");
                var hits = new RaycastHit[10];
                var sorted = new List<RaycastHit>();
                // Fires one tracer from the shooter's chest height at the target's and returns the
                // health the target lost; the hits buffer and sorted list are reused across calls.
                float Shoot(bool authority, float damage)
                {
                    float before = target.health;
                    Vector3 from = shooter.transform.position + Vector3.up;
                    BulletTracer tracer = ObjectPoolManager.CreatePooled(prefab.gameObject, from,
                        Quaternion.LookRotation(target.transform.position + Vector3.up - from)).GetComponent<BulletTracer>();
                    tracer.shooter = shooter;
                    tracer.damage = damage;
                    // A range of 500 keeps range from stopping the shot, so only authority, damage
                    // and walls decide the result.
                    tracer.gunDescriptor = new Weapon.WeaponDescriptor { _actualRange = 500f };
                    tracer.Init();
                    tracer.Cast(authority, hits, sorted);
                    return before - target.health;
                }

                // Without authority, or with zero damage, no health is lost; only an authoritative
                // shot with damage hurts the target.
                Assert.Equal(0f, Shoot(false, 10f));
                Assert.Equal(0f, Shoot(true, 0f));
                Assert.True(Shoot(true, 10f) > 0f);

                GameObject wall = new GameObject("Wall");
                // A 4-unit box halfway between the two bots at chest height stands in the shot's
                // path, so the target takes no damage.
                wall.transform.position = Vector3.Lerp(shooter.transform.position, target.transform.position, 0.5f) + Vector3.up;
                wall.AddComponent<BoxCollider>().size = new Vector3(4f, 4f, 4f);
                Assert.Equal(0f, Shoot(true, 10f));
            }
        }

        [Fact]
        public void J17_LeavingEarlyGoesBackToStartWithoutTheMatch()
        {
            using (var game = Match())
            {
                // Leaving asks first: No stays in the match, Yes leaves.
                Assert.Contains("QuitGamePrompt/Message: gr_314", game.Run("wait 12", "press LeaveButton", "screen"));
                game.Run("press No", "wait 1");
                Assert.True(MatchManager.InGame());
                game.Run("press LeaveButton", "press Yes", "wait 3");
                Assert.Equal(MenuType.START, MenusManager.Instance().GetCurMenuType());
                Assert.Null(Object.FindObjectOfType<MatchManager>());
                Assert.Empty(Object.FindObjectsOfType<NetworkedPlayer>());
                Assert.False(PhotonNetwork.inRoom);
                // Leaving before the end records no offline match.
                Assert.Equal(0, GameController.playerStats.offlineMatches);
            }
        }

        // Pausing the app ends the match with results; before the player has spawned it counts as not finished, last of
        // the players counted so far.
        [Theory]
        [InlineData(6, false)]
        [InlineData(12, true)]
        public void J17_PausingEndsTheMatchWithResults(int seconds, bool spawned)
        {
            using (var game = Match())
            {
                game.Run("wait " + seconds, "pause", "wait 1");
                Assert.Equal(MenuType.MP_MATCH_OVER, MenusManager.Instance().GetCurMenuType());
                Assert.True(MatchManager.Instance().GameHasEnded());
                // At 6 seconds the player has not spawned, so kills show "--" and the rank matches
                // N/N through the backreference, for example "7/7"; at 12 seconds the player is
                // last of all ten.
                Assert.Equal(spawned ? "0" : "--", Shown("killCountValueText"));
                Assert.Matches(spawned ? "^10/10$" : @"^(\d+)/\1$", Shown("rankValueText"));
                // Only a match the player spawned into counts as played and pays at least 5 coins.
                Assert.Equal(spawned ? 1 : 0, GameController.playerStats.offlineMatches);
                Assert.Equal(spawned, MenuMatchOverMP.coinsCollected >= 5);
                // The app closed on the results keeps the match coins.
                Host.Game.Quit();
                // Quitting while the results are shown stores the match coins under numCoins.
                Assert.Equal(MenuMatchOverMP.coinsCollected, PlayerPrefs.GetInt("numCoins"));
            }
        }

        [Fact]
        public void J18_APlayedMatchScoresPaysAndSavesItsResults()
        {
            using (var game = Match())
            {
                int earnable = GameController.earnableCoins;
                MissionsManager.Mission xp = MissionsManager.Instance().GetActiveMission(0);
                xp.goal = MissionGoal.XP;
                xp.goalAmount = 1000;
                xp.goalProgress = 0;
                // The first mission is turned into an XP goal of 1000 from zero, so its progress
                // afterwards equals the match score.
                xp.Start();
                // Waits up to 400 seconds for the match to end on its own.
                for (int i = 0; i < 400 && MenusManager.Instance().GetCurMenuType() != MenuType.MP_MATCH_OVER; i++)
                {
                    game.Run("wait 1");
                }
                Assert.Equal(MenuType.MP_MATCH_OVER, MenusManager.Instance().GetCurMenuType());

                // Offline EASY: rank, kills at 50 % and gear add up, halved and clamped to 5..250; coins a tenth, at least 5, +10 to the winner.
                string[] rank = Shown("rankValueText").Split('/');
                int place = int.Parse(rank[0]), outOf = int.Parse(rank[1]);
                int kills = int.Parse(Shown("killCountValueText")), score = Number(Shown("scoreValueText"));
                Assert.Equal(10, outOf);
                Assert.InRange(score, 5, 250);
                // For example, first of 10 with 9 kills gives 100 plus 50, halved to 75; the shown
                // score must be at least that value.
                Assert.True(score >= Mathf.RoundToInt(100f * Mathf.InverseLerp(outOf, 1f, place) + 50f * Mathf.InverseLerp(0f, outOf - 1f, kills)) / 2);
                // At coinMultLevel 0 a score of 75 gives 75 / 10 = 7 coins, at least 5, plus 10
                // for first place, so 17; integer division drops the remainder.
                int coins = Mathf.Max(score / (10 - GameController.coinMultLevel), 5) + (place == 1 ? 10 : 0);
                Assert.Equal(coins.ToString(), Shown("coinsValueText"));
                // The coins paid out are taken from the earnable pool.
                Assert.Equal(earnable - coins, GameController.earnableCoins);

                // Saved stats are read back from the JSON in PlayerPrefs, so this checks what was
                // stored, not the copy in memory.
                PlayerStats saved = JsonUtility.FromJson<PlayerStats>(PlayerPrefs.GetString("playerStats"));
                Assert.Equal(1, saved.offlineMatches);
                Assert.Equal(kills, saved.offlineKills);
                Assert.Equal(place == 1 ? 1 : 0, saved.offlineEasyWins);
                Assert.Equal(score, PlayerPrefs.GetInt("highScore"));
                Assert.Equal(score, AppAdvisory.social.LeaderboardManager.ReportedScores.Last());
                Assert.Equal(score, xp.goalProgress);
                Assert.Equal(0, TrophiesManager.trophyUnlocked);
                Assert.True(Host.Build.Get<GameObject[]>(MenuMatchOverMP.Instance(), "trophies")[0].activeSelf);

                // Back at the start menu the prize coins fly to the counter.
                game.Run("press HomeButton", "wait 4");
                Assert.Equal(MenuType.START, MenusManager.Instance().GetCurMenuType());
                // The prize reaches numCoins and the coins text only after the start menu shows,
                // four seconds after Home is pressed.
                Assert.Equal(coins, GameController.numCoins);
                Assert.Equal(coins.ToString(), Shown("Coins"));
            }
        }

        // Offline, play again asks for a difficulty first; online it joins the next room at once.
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void J19_PlayAgainStartsTheNextMatchWithThePrizeCredited(bool online)
        {
            using (var game = Match(online))
            {
                // Online waits 32 seconds for the match to start; pausing and resuming then ends
                // it with results, as in the pause test.
                game.Run("wait " + (online ? 32 : 12), "pause", "resume", "wait 2");
                MatchManager first = MatchManager.Instance();
                int coins = MenuMatchOverMP.coinsCollected, games = GameController.gamesPlayed;
                Assert.True(coins >= 5);

                game.Run("press PlayAgainButton");
                // The difficulty canvas opens only offline, and MEDIUM chosen there becomes the
                // current difficulty.
                Assert.Equal(!online, Host.Build.Get<GameObject>(DifficultySelect.Instance(), "canvas").activeSelf);
                if (!online)
                {
                    game.Run("press MEDIUM");
                    Assert.Equal(Difficulty.MEDIUM, GameController.difficulty);
                }
                game.Run("wait 3");
                // A new MatchManager is running, online only when a networked room is joined, and
                // the menu type reads COUNT.
                Assert.NotSame(first, MatchManager.Instance());
                Assert.False(MatchManager.Instance().GameHasEnded());
                Assert.Equal(online, !PhotonNetwork.offlineMode && PhotonNetwork.inRoom);
                Assert.Equal(MenuType.COUNT, MenusManager.Instance().GetCurMenuType());
                Assert.Equal(games + 1, GameController.gamesPlayed);
                // The games-played count goes up by one, and the previous match's prize is already
                // credited to numCoins.
                Assert.Equal(coins, GameController.numCoins);
            }
        }
    }
}
