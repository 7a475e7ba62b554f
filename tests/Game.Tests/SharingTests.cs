/*
 * Drives whole game runs through TestGame's typed commands and checks the static singletons and
 * saved prefs they leave behind. It covers sharing the results and character pictures, counting
 * shares toward a clothing prize, the server setting that hides the sharing UI, leaderboard score
 * reports, mission and event reminders, and the start menu's event from the events server or made
 * on the device. AtStart and AtResults bring a fresh game to the start menu or the results screen.
 * Find and Child then reach UI objects by slash-separated child names. Each assertion reads state
 * only after the commands that produce it have run, so the order of Run calls matters.
 */
using System;
using System.Linq;
using AppAdvisory.social;
using Assets.SimpleAndroidNotifications;
using EasyMobile;
using Host.Scenes;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class SharingTests
    {
        // First launch up to the start menu, with the events server setting given (null: the host's default address).
        static TestGame AtStart(string eventsServer = null, string dataPath = null)
        {
            // Boot reads this setting, so it has to be set before the TestGame is constructed;
            // null removes it.
            Environment.SetEnvironmentVariable(Boot.EventsServerSetting, eventsServer);
            try
            {
                // A given dataPath reuses an earlier game's folder and its saved prefs; null makes
                // a new folder.
                var game = new TestGame(dataPath);
                // Only a new folder needs the terms and intro panels; a reused one was taken
                // through them by the game that made it.
                if (dataPath == null)
                {
                    game.Run(TestGame.FirstLaunch);
                }
                game.Run("wait 1");
                Assert.Equal(MenuType.START, MenusManager.Instance().GetCurMenuType());
                return game;
            }
            finally
            {
                // Clearing in finally, whether boot or the assertion throws or not, keeps later
                // AtStart calls from booting against this server.
                Environment.SetEnvironmentVariable(Boot.EventsServerSetting, null);
            }
        }

        static GameObject Find(MenuType menu, string path)
        {
            // Boot.Menus maps each menu type to its root object, and the path is walked below that
            // root.
            return Child(Boot.Menus[menu], path);
        }

        static GameObject Child(GameObject root, string path)
        {
            Transform t = root.transform;
            // Each segment matches only direct children, by exact name. For
            // "ResultsPanel/rankValueText" that is two steps. First throws when a segment is
            // missing, so a wrong path fails the test at this line.
            foreach (string name in path.Split('/'))
            {
                t = t.Cast<Transform>().First(c => c.name == name);
            }
            return t.gameObject;
        }

        // A solo offline match ended by pausing the app once the player has spawned, then the results screen.
        static TestGame AtResults()
        {
            var game = new TestGame();
            game.Run(TestGame.FirstLaunch);
            // After the player has spawned, the pause and resume pair ends the solo match; the
            // last second lets the results menu come up.
            game.Run("press SP_LEVEL_SELECT", "press PlaySolo", "press EASY", "wait 12", "pause", "resume",
                "wait 1");
            Assert.Equal(MenuType.MP_MATCH_OVER, MenusManager.Instance().GetCurMenuType());
            return game;
        }

        [Fact]
        public void J30_ResultsPictureIsSharedThenTheBestRankPictureBackAtStart()
        {
            using (var game = AtResults())
            {
                // Only the part before the slash is parsed, so a rank text of "3/20" gives 3.
                int rank = int.Parse(Find(MenuType.MP_MATCH_OVER, "ResultsPanel/rankValueText").GetComponent<Text>().text.Split('/')[0]);
                // Reaching the results saves the match rank as the highest one, and a fresh game
                // has no earlier rank to beat.
                Assert.Equal(rank, HighScoreSnapshot.highestRank);
                // The results animation shows the picture button once the pictures are made.
                game.Run("wait 5");
                // The rig under ShareSnapshot holds the snapshot camera, a Body and the Rank text
                // that the next lines check.
                GameObject rig = ShareSnapshot.Instance().gameObject;
                Assert.True(CaptureManager.HasGoodCapture());
                // The camera is switched off again once the picture is taken.
                Assert.False(Child(rig, "SnapshotCamera").activeSelf);
                Assert.NotNull(rig.GetComponentInChildren<Body>(true));
                // The label is the rank with its ordinal suffix, e.g. 3 gives "3rd", as the last
                // test also checks.
                Assert.Equal(Util.OrdinalSuffix(rank), Child(rig, "Rank").GetComponent<Text>().text);

                game.Run("press PictureButton");
                Texture2D matchPicture = CaptureManager.LastCapture();
                // Single also proves that exactly one share happened. Same checks that it is the
                // very capture object, not a copy.
                Assert.Same(matchPicture, Sharing.Shared.Single().Texture);
                Assert.True(ShareButton.isSharing);
                Assert.Equal(1, PlayerPrefs.GetInt("numShares"));

                // isSharing stays set for a while after a share, and it is cleared again within
                // 5.2 s.
                game.Run("wait 5.2");
                Assert.False(ShareButton.isSharing);
                game.Run("press HomeButton", "wait 4", "press CHARACTER", "wait 1");
                // The results-screen share already counts toward the five: the key, then 1/5.
                Assert.Equal("gr_391 1/5", Find(MenuType.CHARACTER, "SharingUI/SharesCount").GetComponent<Text>().text);
                game.Run("press ShareButton");
                // A share from the character menu takes a new capture instead of resending the
                // match picture.
                Assert.NotSame(matchPicture, Sharing.Shared.Last().Texture);
                Assert.Same(CaptureManager.LastCapture(), Sharing.Shared.Last().Texture);
            }
        }

        [Fact]
        public void SharesCountToFiveUnlocksTheSharePrizesAndNoPictureMeansNoShare()
        {
            using (var game = AtStart())
            {
                // Single throws unless exactly one clothing entry has this id.
                PrefabFactory.PrefabEntry prize = PrefabFactory.Instance.clothingEntries.Single(e => e.id == "visor_helmet");
                // With no capture yet, pressing share adds nothing to Sharing.Shared.
                game.Run("press CHARACTER", "wait 1", "press ShareButton");
                Assert.Empty(Sharing.Shared);

                // Gives the character menu a picture of the selected head, no clothing and the
                // default weapon at rank 1; the short wait lets the capture finish.
                ShareSnapshot.Instance().MakeSnapshot(Head.SelectedHeadId(), new Clothing.ClothingComboDescriptor[0], new[] { Weapon.defaultDescriptor }, 1);
                game.Run("wait 0.1");
                // Before each press the prize is still locked, and after press i the counter reads
                // i/5. Only after the fifth press is the prize unlocked.
                for (int i = 1; i <= 5; i++)
                {
                    Assert.False(Clothing.IsIdUnlocked(prize.id));
                    game.Run("press ShareButton");
                    Assert.Equal("gr_391 " + i + "/5", Find(MenuType.CHARACTER, "SharingUI/SharesCount").GetComponent<Text>().text);
                }
                Assert.True(Clothing.IsIdUnlocked(prize.id));

                // With the capture cleared, a sixth press shares nothing, so the count stays at
                // the five from the loop.
                CaptureManager.Reset();
                game.Run("press ShareButton");
                Assert.Equal(5, Sharing.Shared.Count);
            }
        }

        [Fact]
        public void SharingUIHidesItselfUnlessTheServerAllowsSharing()
        {
            // The settings object is changed in place, so the finally below puts allowSharing back
            // to true for the tests that run after this one.
            ServerSideSettings settings = ServerSideSettings.CurrentSettings();
            try
            {
                using (var game = AtStart())
                {
                    game.Run("press CHARACTER", "wait 1");
                    Assert.True(Find(MenuType.CHARACTER, "SharingUI").activeSelf);
                    settings.allowSharing = false;
                    // The UI is checked again when the character menu is opened again, so the test
                    // leaves it for START and comes back.
                    game.Run("press START", "wait 1", "press CHARACTER", "wait 1");
                    Assert.False(Find(MenuType.CHARACTER, "SharingUI").activeSelf);
                }
            }
            finally
            {
                settings.allowSharing = true;
            }
        }

        [Fact]
        public void J31_LeaderboardOpensAndGetsTheRunningTotalOfTheScores()
        {
            using (var game = AtResults())
            {
                int first = PlayerPrefs.GetInt("highScore");
                // The first match reports a single score, the one also saved as highScore.
                Assert.Equal(new[] { first }, LeaderboardManager.ReportedScores);
                game.Run("press PlayAgainButton", "press PlaySolo", "press EASY", "wait 12", "pause", "resume", "wait 1");
                string score = Find(MenuType.MP_MATCH_OVER, "ResultsPanel/scoreValueText").GetComponent<Text>().text;
                // The last space-separated token of the score text is this match's score. With a
                // first score of 300 and a text ending in " 120", the expected report is 420. So
                // each report is the running total, and highScore holds that total.
                int total = first + int.Parse(score.Substring(score.LastIndexOf(' ') + 1));
                Assert.Equal(new[] { first, total }, LeaderboardManager.ReportedScores);
                Assert.Equal(total, PlayerPrefs.GetInt("highScore"));

                game.Run("press HomeButton", "wait 4", "press LeaderboardsButton");
                // LeaderboardShown counts the times the leaderboard was opened; one press gives 1.
                Assert.Equal(1, LeaderboardManager.LeaderboardShown);
            }
        }

        [Fact]
        public void J35_ClaimingAMissionOffersRemindersThatComeBackOnEachStartAndGiveWayToTheEventReminder()
        {
            // The second game boots on the first one's folder, so it starts as the same returning
            // player.
            string dataPath;
            using (var server = new EventsServer.Server(0))
            {
                // This first start gets no server URL, so the only reminders it can schedule are
                // the mission ones.
                using (var game = AtStart())
                {
                    dataPath = game.DataPath;
                    MissionsManager.Instance().ProgressMissions(MissionGoal.OPEN_LOOT);
                    game.Run("press MissionsButton", "press MissionSlot1/Claim");
                    // Claiming alone schedules nothing; the reminders come only after the offer is
                    // accepted.
                    Assert.Empty(NotificationManager.Scheduled);
                    game.Run("press AcceptReminders");
                    Assert.Equal(new[] { "gr_464", "gr_465", "gr_466", "You have a new mission available!" },
                        NotificationManager.Scheduled.Select(n => n.Message));
                    // Whole minutes, after truncation: 8*60*12 = 5760 (four days), 60*24*7 = 10080
                    // (a week), 60*24*30 = 43200 (thirty days).
                    Assert.Equal(new[] { 8 * 60 * 12, 60 * 24 * 7, 60 * 24 * 30 },
                        NotificationManager.Scheduled.Take(3).Select(n => (int)n.Delay.TotalMinutes));

                    // Cancelling empties the list, so whatever the second start shows was
                    // scheduled by that start.
                    Notifications.CancelAllNotifications();
                    Assert.Empty(NotificationManager.Scheduled);
                }
                // The next start schedules them again, and the event shown on the start menu replaces the mission one.
                using (var game = AtStart(server.Url, dataPath))
                {
                    // The fourth reminder is now the event's message in place of the mission's.
                    Assert.Equal(new[] { "gr_464", "gr_465", "gr_466", "gr_463" }, NotificationManager.Scheduled.Select(n => n.Message));
                    // Its delay falls between one minute and six hours, the length of one event
                    // slot.
                    Assert.InRange(NotificationManager.Scheduled[3].Delay.TotalMinutes, 1, 6 * 60);
                }
            }
        }

        [Fact]
        public void J36_StartMenuShowsTheEventTheServerHasForTheCurrentSlot()
        {
            using (var server = new EventsServer.Server(0))
            using (var game = AtStart(server.Url))
            {
                // Booting with the setting points WWW at the test server.
                Assert.Equal(server.Url, WWW.HostOverride);
                EventManager.EventInfo info = EventManager.Instance.currentEventInfo;
                // The slot is the number of whole six-hour periods since a fixed UTC origin. 15
                // hours after the origin gives 2.5, floored to 2.
                int slot = (int)Math.Floor((DateTime.UtcNow - new DateTime(2018, 7, 19, 5, 0, 0, DateTimeKind.Utc)).TotalHours / 6);
                Assert.Equal(slot, info.eventId);
                // For slot 2 the image URL ends in "/event2.png".
                Assert.EndsWith("/event" + slot + ".png", info.customImageUrl);
                Assert.True(info.IsCustomEvent());
                Assert.NotNull(info.GetImage());
                Assert.Equal(Level.MAP1, info.map);
                // The time left lies inside the current six-hour slot.
                Assert.InRange(info.timeRemaining.TotalHours, 0, 6);
                Assert.True(Find(MenuType.START, "EventPanel").activeSelf);
                Assert.Equal(Util.TimeToString((float)info.timeRemaining.TotalSeconds, false),
                    Find(MenuType.START, "EventPanel/TimeLeft").GetComponent<Text>().text);
            }
        }

        [Fact]
        public void WithoutTheEventsServerTheStartMenuShowsAnEventMadeOnTheDevice()
        {
            string closed;
            using (var server = new EventsServer.Server(0))
            {
                // The server is disposed at once, so the game boots against an address nothing
                // answers at.
                closed = server.Url;
            }
            using (var game = AtStart(closed))
            {
                EventManager.EventInfo info = EventManager.Instance.currentEventInfo;
                // The event made on the device uses the same six-hour slot numbering as the
                // server's.
                int slot = (int)Math.Floor((DateTime.UtcNow - new DateTime(2018, 7, 19, 5, 0, 0, DateTimeKind.Utc)).TotalHours / 6);
                Assert.Equal(slot, info.eventId);
                Assert.False(info.IsCustomEvent());
                // Build.Get reads EventManager's defaultEventImage field, which the device-made
                // event uses as its picture.
                Assert.Equal(Host.Build.Get<Texture2D>(EventManager.Instance, "defaultEventImage"), info.GetImage());
                Assert.True(Find(MenuType.START, "EventPanel").activeSelf);
                Assert.Equal(Util.TimeToString((float)info.timeRemaining.TotalSeconds, false),
                    Find(MenuType.START, "EventPanel/TimeLeft").GetComponent<Text>().text);
            }
        }

        [Fact]
        public void HighestSnapshotPicturesTheSavedBestLoadoutOnlyOnceOneIsSaved()
        {
            using (var game = AtStart())
            {
                HighScoreSnapshot snapshot = HighScoreSnapshot.Instance();
                // A fresh game has no saved best, so asking for the highest snapshot yields no
                // good capture.
                Assert.Equal(0, HighScoreSnapshot.highestRank);
                snapshot.MakeHighestSnapshot();
                game.Run("wait 0.1");
                Assert.False(CaptureManager.HasGoodCapture());

                // SaveInfo stores the loadout and makes rank 3 the highest rank, so the next
                // MakeHighestSnapshot has something to picture.
                snapshot.SaveInfo(Head.SelectedHeadId(), new Clothing.ClothingComboDescriptor[0], new[] { Weapon.defaultDescriptor }, 3);
                Assert.Equal(3, HighScoreSnapshot.highestRank);
                snapshot.MakeHighestSnapshot();
                game.Run("wait 0.1");
                Assert.True(CaptureManager.HasGoodCapture());
                Assert.Equal("3rd", Child(snapshot.gameObject, "Rank").GetComponent<Text>().text);
                // The saved default weapon is built into the rig, whether active or not.
                Assert.NotNull(snapshot.GetComponentInChildren<Weapon>(true));
                Assert.False(Child(snapshot.gameObject, "SnapshotCamera").activeSelf);
            }
        }
    }
}
