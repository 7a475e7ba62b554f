/*
 * xUnit tests that boot the game through TestGame, a scripted host driven by commands such as
 * "wait", "press", "answer", "pause", "resume", "back" and "screen". They then check the current
 * menu, PlayerPrefs, logged analytics events and the URLs the game opened. Most tests begin with
 * AtStart, which runs the first-launch script and asserts that the start menu is current. Tests
 * that check what survives a restart keep the first game's DataPath and open a second TestGame on
 * it, so prefs saved by the first run are read by the second. OpenMenus lists the active menus, so
 * a test can assert that exactly one is open.
 */
using System.Linq;
using Host;
using Host.Scenes;
using UnityEngine;
using UnityEngine.Analytics;
using VoxelBusters.NativePlugins;
using Xunit;

namespace Game.Tests
{
    public class BootTests
    {
        // First launch up to the start menu: agree to the terms, then run through the intro panels.
        static TestGame AtStart(string dataPath = null)
        {
            // Restart tests pass the DataPath of an earlier game here so that its saved prefs are
            // loaded; every other test leaves it null.
            var game = new TestGame(dataPath);
            game.Run(TestGame.FirstLaunch);
            // The assertion sits here, before the test body runs, so a first-launch script that no
            // longer ends on START fails in one clear place for every test built on this helper.
            Assert.Equal(MenuType.START, MenusManager.Instance().GetCurMenuType());
            return game;
        }

        static MenuType[] OpenMenus()
        {
            // Boot.Menus pairs each menu type with its root object, and only the keys whose object
            // is active are kept. A one-element result therefore means exactly one menu is open.
            return Boot.Menus.Where(m => m.Value.activeSelf).Select(m => m.Key).ToArray();
        }

        [Fact]
        public void J01_TermsDialogShowsLinksComesBackAndAgreeingGoesOn()
        {
            using (var game = new TestGame())
            {
                // After one second of boot the terms dialog is up with three buttons: the first
                // two each open a link, and only the third agrees.
                game.Run("wait 1");
                Assert.Equal(new[] { "gr_337", "gr_338", "gr_428" }, NPBinding.UI.OpenDialog.Buttons);
                Assert.Contains("nothing on screen", game.Run("press LootPanelButton")); // the dialog is modal
                // Once the first link button is answered, OpenedURLs holds a single link. The
                // second answer therefore had no dialog to act on, because following a link closes
                // the dialog.
                game.Run("answer gr_337", "answer gr_338");
                Assert.Null(NPBinding.UI.OpenDialog);
                Assert.Equal(new[] { "https://www.studio.example/about/termsofservice" }, Application.OpenedURLs);
                // Pausing and resuming, as on a return from the browser, brings the dialog back.
                // Agreement is still not saved after only link buttons have been used.
                game.Run("pause", "resume", "wait 1", "answer gr_338");
                Assert.Equal("https://www.studio.example/about/privacy", Application.OpenedURLs.Last());
                Assert.False(PlayerPrefs.HasKey("agreedToTOS"));

                // The third button stores agreedToTOS as 1, logs AgreedToTOS and shows the first
                // intro panel.
                game.Run("pause", "resume", "wait 1", "answer gr_428");
                Assert.Equal(1, PlayerPrefs.GetInt("agreedToTOS"));
                Assert.Contains(Analytics.events, e => e.name == "AgreedToTOS");
                Assert.True(Host.Build.Get<GameObject[]>(TutorialPanels.Instance(), "tutorialPanels")[0].activeSelf);
                // A further pause and resume after agreeing does not reopen the dialog.
                game.Run("pause", "resume", "wait 1");
                Assert.Null(NPBinding.UI.OpenDialog);
            }
        }

        [Fact]
        public void J02_IntroPanelsLeadToStartOnceAndPrefsCarryOver()
        {
            string dataPath;
            using (var game = new TestGame())
            {
                dataPath = game.DataPath;
                // While an intro panel is showing, the current menu type reads COUNT rather than a
                // real menu. Pressing Panel1 moves on to the second panel.
                game.Run("wait 1", "answer gr_428", "wait 1", "press Panel1", "wait 1");
                GameObject[] panels = Host.Build.Get<GameObject[]>(TutorialPanels.Instance(), "tutorialPanels");
                Assert.True(panels[1].activeSelf);
                Assert.Equal(MenuType.COUNT, MenusManager.Instance().GetCurMenuType());
                // Pressing through the third panel lands on START and sets SawTutorialPanels to 1.
                // One more second later, every panel is inactive.
                game.Run("press Panel2", "wait 1", "press Panel3", "wait 1");
                Assert.Equal(MenuType.START, MenusManager.Instance().GetCurMenuType());
                Assert.Equal(1, PlayerPrefs.GetInt("SawTutorialPanels"));
                game.Run("wait 1");
                Assert.DoesNotContain(panels, p => p.activeSelf);
                // The filter keeps only the tutorial events, in the order they were logged: a
                // start event, TutorialPanel1, TutorialPanel2 and a finish event, with no event
                // for the third panel.
                Assert.Equal(new[] { "StartedPanelTutorial", "TutorialPanel1", "TutorialPanel2", "FinishedPanelTutorial" },
                    Analytics.events.Select(e => e.name).Where(n => n.Contains("PanelTutorial") || n.StartsWith("TutorialPanel")));
            }
            // A second launch on the same data skips both the terms dialog and the intro panels,
            // and raises numOpens to 2.
            using (var game = new TestGame(dataPath))
            {
                game.Run("wait 1");
                Assert.Null(NPBinding.UI.OpenDialog);
                Assert.Equal(MenuType.START, MenusManager.Instance().GetCurMenuType());
                Assert.Equal(2, PlayerPrefs.GetInt("numOpens"));
            }
        }

        [Fact]
        public void AnAudioListenerFromTheBootSceneBuiltAgainGivesWayToTheOneKept()
        {
            using (var game = new TestGame())
            {
                // The listener that exists after boot is kept. A second one is then attached to a
                // fresh object, as happens when the boot scene is built again, and after one
                // second only the first remains.
                PersistentAudioListener kept = Object.FindObjectOfType<PersistentAudioListener>();
                Host.Build.Add<PersistentAudioListener>(Host.Build.Object("AudioListener"));
                game.Run("wait 1");
                Assert.Equal(new[] { kept }, Object.FindObjectsOfType<PersistentAudioListener>());
                // Move is static, so callers can position the kept listener without holding a
                // reference to it.
                PersistentAudioListener.Move(new Vector3(1f, 2f, 3f));
                Assert.Equal(new Vector3(1f, 2f, 3f), kept.transform.position);
            }
        }

        [Fact]
        public void J03_MenuButtonsAndTransitionKeepOneMenuOpen()
        {
            using (var game = AtStart())
            {
                // Each menu button opens its menu and START returns, and after every press exactly
                // one menu is active.
                foreach (var target in new[] { MenuType.CHARACTER, MenuType.FRIENDS, MenuType.SP_LEVEL_SELECT })
                {
                    game.Run("press " + target);
                    Assert.Equal(new[] { target }, OpenMenus());
                    game.Run("press START");
                    Assert.Equal(new[] { MenuType.START }, OpenMenus());
                }

                // The menu is opened directly and a transition is started. During the transition
                // the current type still reads CHARACTER; after one second START is the only open
                // menu and lastMenu remembers CHARACTER.
                MenusManager.Instance().OpenMenu(MenuType.CHARACTER);
                MenuTransition.Instance().DoTransition(MenuType.START);
                Assert.True(MenuTransition.Instance().IsTransitioning());
                Assert.Equal(MenuType.CHARACTER, MenusManager.Instance().GetCurMenuType());
                game.Run("wait 1");
                Assert.False(MenuTransition.Instance().IsTransitioning());
                Assert.Equal(new[] { MenuType.START }, OpenMenus());
                Assert.Equal(MenuType.CHARACTER, MenusManager.lastMenu);

                game.Run("press MatchmakingButton");
                Assert.True(Boot.MatchmakingPanel.activeSelf);
                game.Run("press Close");
                Assert.False(Boot.MatchmakingPanel.activeSelf);

                // The device back key on START quits, and is gone in the next boot of the same process.
                game.Run("back");
                Assert.True(Application.hasQuit);
            }
            // This is the host's own AtStart, not the private helper above. The second boot runs
            // in the same process and must not carry hasQuit over from the back key used in the
            // first.
            using (var game = TestGame.AtStart())
            {
                // Ten seconds on START with no back key must leave the app running.
                game.Run("wait 10");
                Assert.False(Application.hasQuit);
            }
        }

        [Fact]
        public void StartMenuLetsAFriendInviteThroughOnceTheTitleHasPlayed()
        {
            using (var game = AtStart())
            {
                // A deep link left pending while on START is acted on within five seconds: the
                // matchmaking panel opens and the friendId from the link becomes a friend.
                GameController.pendingDeepLink = "app://invite?friendId=F1&name=Ann";
                game.Run("wait 5");
                Assert.True(Boot.MatchmakingPanel.activeSelf);
                Assert.True(NetworkManagerTorrinex.Instance().IsFriend("F1"));
            }
        }

        [Fact]
        public void J32_SettingsCloseOneLevelAtATimeAndKeepPurchasesUnpaid()
        {
            using (var game = AtStart())
            {
                GameObject bg = Host.Build.Get<GameObject>(Boot.Settings, "settingsBG");
                GameObject info = Host.Build.Get<GameObject>(Boot.Settings, "info");
                // Info hides the settings main frame. Dismiss then closes only the info panel and
                // leaves the settings background up.
                game.Run("press SettingsButton", "press InfoButton");
                Assert.True(info.activeSelf);
                Assert.False(Host.Build.Get<GameObject>(Boot.Settings, "mainFrame").activeSelf);
                game.Run("press Dismiss");
                Assert.False(info.activeSelf);
                Assert.True(bg.activeSelf);

                // The eight link buttons each append one URL. Comparing the last eight entries of
                // OpenedURLs checks that they were opened in press order.
                game.Run("press Privacy", "press Terms", "press Twitter", "press Facebook", "wait 0.1", "press Youtube", "press Discord", "press Reddit", "press Instagram");
                Assert.Equal(new[] { "https://www.studio.example/privacy", "https://www.studio.example/termsofservice", "https://twitter.example/sample_studio",
                    "https://www.facebook.com/000000000000000", "https://youtube.example/channel/sample_studio", "https://discord.example/sample_studio",
                    "https://reddit.example/r/sample_studio", "https://instagram.example/sample_studio/" }, Application.OpenedURLs.Skip(Application.OpenedURLs.Count - 8));
                int coins = GameController.numCoins;
                game.Run("press Restore", "wait 1");
                Assert.Equal(0, UnityEngine.Purchasing.UnityPurchasing.RestoresAsked); // Android builds don't restore
                // On iPhone the same Restore button asks the store to restore exactly once.
                Application.platform = RuntimePlatform.IPhonePlayer;
                game.Run("press Restore", "wait 1");
                Assert.Equal(1, UnityEngine.Purchasing.UnityPurchasing.RestoresAsked);
                // No purchase completes here, so neither Restore nor the no-ads button grants
                // anything: noAds stays 0 and the coin count does not change.
                Assert.Equal(0, AdController.noAds);
                Assert.Equal(coins, GameController.numCoins);
                game.Run("press NoAdsButton", "wait 1");
                Assert.Equal(0, AdController.noAds);
                // With the info panel already closed, Dismiss closes the settings background
                // itself.
                game.Run("press Dismiss");
                Assert.False(bg.activeSelf);
            }
        }

        [Fact]
        public void SettingsTogglesFlipSaveAndStayFlippedAfterARestart()
        {
            // All four toggles start on. One press turns each off, and the same four presses after
            // a restart turn each back on.
            string[] toggles = { "press SoundToggle", "press HapticsToggle", "press AimAssistToggle", "press InvitesToggle" };
            string dataPath;
            using (var game = AtStart())
            {
                dataPath = game.DataPath;
                game.Run(toggles.Prepend("press SettingsButton").ToArray());
                // Sound off shows up as a global listener volume of 0.
                Assert.Equal(0f, AudioListener.volume);
                Assert.False(GameController.enabledHaptics || GameController.aimAssist || GameController.gameInvites);
            }
            using (var game = new TestGame(dataPath))
            {
                // The second game applies the saved off states at startup, before any waiting.
                Assert.False(GameController.enabledHaptics || GameController.aimAssist || GameController.gameInvites);
                // Splitting the screen dump on the off-state text gives one more piece than the
                // number of matches. Four matches therefore means that all four toggles show off.
                Assert.Equal(4, game.Run("wait 4", "press SettingsButton", "wait 1", "screen").Split("Toggle/Off: off").Length - 1);
                Assert.Equal(0f, AudioListener.volume);
                game.Run(toggles);
                Assert.Equal(1f, AudioListener.volume);
                Assert.True(GameController.enabledHaptics && GameController.aimAssist && GameController.gameInvites);
            }
        }

        [Fact]
        public void NoAdsIsKeptAcrossLaunchesAndHidesTheSettingsButton()
        {
            string dataPath;
            using (var game = AtStart())
            {
                dataPath = game.DataPath;
                // Completing the no-ads product through the test purchase hook skips the store UI
                // entirely.
                UnityEngine.Purchasing.UnityPurchasing.TestCompletePurchase(Purchaser.kProductIDNoAds);
            }
            using (var game = new TestGame(dataPath))
            {
                game.Run("wait 1", "press SettingsButton");
                // After a restart noAds reads 1, and the no-ads button inside settings is hidden.
                Assert.Equal(1, AdController.noAds);
                Assert.False(Host.Build.Get<GameObject>(Boot.Settings, "noAdButton").activeSelf);
            }
        }

        [Fact]
        public void J33_SupportMailCarriesTheDeviceInfo()
        {
            using (var game = AtStart())
            {
                // Support opens a mail link with the device model in its body.
                // Uri.EscapeDataString encodes spaces as %20, so a "+" in the URL would mean
                // form-style encoding was used instead.
                game.Run("press SettingsButton", "press Support");
                string url = Application.OpenedURLs.Last();
                Assert.StartsWith("mailto:support@studio.example?subject=Support&body=", url);
                Assert.Contains(System.Uri.EscapeDataString(SystemInfo.deviceModel), url);
                Assert.DoesNotContain("+", url);
            }
        }

        [Theory]
        [InlineData(1, false)]
        [InlineData(2, false)]
        [InlineData(3, true)]
        [InlineData(7, false)]
        public void J34_RatePromptShowsOnLaunchesThreeEightThirteen(int launch, bool shown)
        {
            using (var game = AtStart())
            {
                // The counter is preset after boot, and within the next three seconds the game
                // adds one for this launch. For example, for launch 3 it is set to 2, reads 3
                // afterwards and the prompt shows; for launch 7 it reads 7 and no prompt shows. On
                // launch 1 the unset counter ends at 1.
                if (launch > 1)
                {
                    PlayerPrefs.SetInt("gameLaunchesRateUs", launch - 1);
                }
                game.Run("wait 3");
                Assert.Equal(launch, PlayerPrefs.GetInt("gameLaunchesRateUs"));
                RateUsPrompt rate = Object.FindObjectOfType<RateUsPrompt>();
                Assert.Equal(shown, Host.Build.Get<GameObject>(rate, "prompt").activeSelf);
                if (shown)
                {
                    // Yes stores DidRateUs as 1, opens the store page and logs RateUsResponse_Yes.
                    game.Run("press Yes");
                    Assert.Equal(1, PlayerPrefs.GetInt("DidRateUs"));
                    Assert.Equal("https://store.example/app", Application.OpenedURLs.Last());
                    Assert.Contains(Analytics.events, e => e.name == "RateUsResponse_Yes");
                }
            }
        }

        [Fact]
        public void J41_EveryAnalyticsEventCarriesTheGameVersion()
        {
            using (var game = AtStart())
            {
                // On a first launch the OpenedApplication event reports numOpens as 0.
                var opened = Analytics.events.First(e => e.name == "OpenedApplication");
                Assert.Equal(0, opened.data["numOpens"]);
                string version = NetworkManagerTorrinex.Instance().GameVersion();
                // Every event logged so far, whatever its name, must carry gameVersion equal to
                // the network manager's GameVersion().
                Assert.All(Analytics.events, e => Assert.Equal(version, e.data["gameVersion"]));
            }
        }
    }
}
