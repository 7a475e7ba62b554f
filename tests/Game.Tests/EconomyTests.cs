/*
 * xUnit tests of the economy: rewards, trophies, missions, the free prize, rewarded videos,
 * crates, perks, the store, and character and clothing unlocks. Each test runs in a TestGame
 * started at the start menu, and TestGame.AtStart's name/value pairs preset prefs before boot. The
 * helpers find scene objects by name, with Child also searching inactive children, and EntryOf
 * picks a panel entry by the Id of the Head it holds. Timed rules are moved forward through
 * UnbiasedTime.TestOffset. Results are read from GameController counters, PlayerPrefs, UI text and
 * analytics events.
 */
using System;
using System.IO;
using System.Linq;
using Host;
using Host.Scenes;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class EconomyTests
    {
        static bool Shown(string name)
        {
            // FindObjectsOfType skips inactive objects, so Shown is true only while an active
            // object with that name exists anywhere in the scene.
            return UnityEngine.Object.FindObjectsOfType<Transform>().Any(t => t.name == name);
        }

        static string Text(string name)
        {
            // First throws when no active Text has that name, so a missing label fails the test
            // right away.
            return UnityEngine.Object.FindObjectsOfType<Text>().First(t => t.name == name).text;
        }

        static string SlotText(int slot, string child)
        {
            // A mission slot is picked by its slot index, and then its named child's Text is read,
            // even when that child is inactive.
            return Child(UnityEngine.Object.FindObjectsOfType<MissionSlot>().First(s => s.slot == slot), child).GetComponent<Text>().text;
        }

        static GameObject Child(Component c, string name)
        {
            // The true argument includes inactive children as well as the component's own
            // transform, so badges that are switched off can still be found and checked with
            // activeSelf.
            return c.GetComponentsInChildren<Transform>(true).First(t => t.name == name).gameObject;
        }

        static T EntryOf<T>(string headId) where T : Component
        {
            return UnityEngine.Object.FindObjectsOfType<T>().First(e => e.GetComponentInChildren<Head>().Id() == headId);
        }

        static void MakeVideoAvailable()
        {
            // AdController's test flag makes the video buttons and the free prize treat a rewarded
            // video as ready from then on.
            AdController.Instance().testVideoAvailable = true;
        }

        [Theory]
        [InlineData(false, 45)]
        [InlineData(true, 3)]
        public void J40_RewardFliesPooledDingersThatEachAddOneThenSaves(bool gems, int amount)
        {
            using (var game = TestGame.AtStart())
            {
                // The reward is not added at once: dingers fly to the counter, and each landing
                // adds one.
                if (gems)
                {
                    CurrencyUI.Instance().GiveRewardedGems(amount);
                }
                else
                {
                    CurrencyUI.Instance().GiveRewardedCoins(amount);
                }
                // After 0.6 s some but not all have landed. In the 45-coin case the count lies
                // between 1 and 44, and the counter text shows the same partial sum.
                game.Run("wait 0.6");
                int landed = gems ? GameController.numGems : GameController.numCoins;
                Assert.InRange(landed, 1, amount - 1);
                Assert.Equal(landed.ToString(), Text(gems ? "Gems" : "Coins"));
                // Eight more seconds let every dinger land, and the full amount is both counted
                // and saved under numCoins or numGems.
                game.Run("wait 8");
                Assert.Equal(amount, gems ? GameController.numGems : GameController.numCoins);
                Assert.Equal(amount, PlayerPrefs.GetInt(gems ? "numGems" : "numCoins"));
                // At most 40 fly; the landed ones are back in their pool, inactive.
                Assert.Empty(UnityEngine.Object.FindObjectsOfType<CoinDinger>());
                // The pool is counted with inactive children included, since every landed dinger
                // is inactive. For 45 coins a count of 40 or fewer shows that fewer objects than
                // coins were used.
                Assert.InRange(ObjectPoolManager.Instance.GetComponentsInChildren<CoinDinger>(true).Length, 1, 40);
            }
        }

        [Fact]
        public void J11_CharacterMenuAndFirstPickAdvanceTheMenuCoaching()
        {
            // With coaching preset to step 1, opening the character menu moves it to 2. The first
            // character pick moves it to 3, saves it and shows the upgrades hint; a second pick
            // leaves it at 3.
            using (var game = TestGame.AtStart(("menuTutorialStatus", 1)))
            {
                game.Run("press CHARACTER", "wait 2");
                Assert.Equal(2, GameController.menuTutorialStatus);
                game.Run("press CharactersButton", "wait 2", "press CharactersEntry(Clone)");
                Assert.Equal(3, GameController.menuTutorialStatus);
                Assert.Equal(3, PlayerPrefs.GetInt("menuTutorialStatus"));
                Assert.True(Shown("TutorialUpgrades"));
                game.Run("press CharactersButton", "wait 2", "press CharactersEntry(Clone)");
                Assert.Equal(3, GameController.menuTutorialStatus);
            }
        }

        [Theory]
        [InlineData(0, 0, true, true)]
        [InlineData(1500, 2, false, true)]
        [InlineData(20000, 6, false, false)]
        public void J20_HighScoreUnlocksTrophiesAndTheyUnlockDifficulties(int highScore, int trophy, bool hardLocked, bool proLocked)
        {
            // For example, with highScore 1500 the first SubmitXP(0) returns true and sets trophy
            // 2, which unlocks HARD but keeps PRO locked; a second SubmitXP(0) returns false.
            // Score 0 gives trophy 0, and 20000 gives 6, which unlocks both.
            using (var game = TestGame.AtStart(("highScore", highScore)))
            {
                Assert.Equal(-1, TrophiesManager.trophyUnlocked);
                Assert.True(TrophiesManager.Instance().SubmitXP(0));
                Assert.Equal(trophy, TrophiesManager.trophyUnlocked);
                Assert.Equal(trophy, PlayerPrefs.GetInt("trophyUnlocked"));
                Assert.False(TrophiesManager.Instance().SubmitXP(0));
                DifficultySelect.Instance().Show(false);
                Assert.Equal(hardLocked, Shown("HardLocked"));
                Assert.Equal(proLocked, Shown("ProLocked"));
            }
        }

        // The saved mission ends are local times: a first start's timers read 6, 12 and 18 hours in a zone off UTC too.
        [Fact]
        public void MissionTimersReadRightOffUtc()
        {
            // TZ is saved and restored in the finally block, and ClearCachedData is called on both
            // sides so that TimeZoneInfo.Local picks up the changed zone and then the original
            // one.
            string zone = Environment.GetEnvironmentVariable("TZ");
            Environment.SetEnvironmentVariable("TZ", "Asia/Tokyo");
            TimeZoneInfo.ClearCachedData();
            try
            {
                using (var game = TestGame.AtStart())
                {
                    // The screen dump must show slot 0's timer at 5:59:5x, just under six hours, a
                    // few seconds after the first start.
                    Assert.Contains("MissionSlot0/Timer: 5:59:5", game.Run("press MissionsButton", "screen"));
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("TZ", zone);
                TimeZoneInfo.ClearCachedData();
            }
        }

        [Fact]
        public void J21_MissionsAreSavedProgressClaimOncePayAndAreReplacedWhenTimeIsUp()
        {
            using (var game = TestGame.AtStart(("numCoins", 5)))
            {
                MissionsManager missions = MissionsManager.Instance();
                // A first start saves three missions under activeMission0 to activeMission2, with
                // these goals in this order.
                Assert.Equal(new[] { MissionGoal.PLAY_TUTORIAL, MissionGoal.OPEN_LOOT, MissionGoal.KILLS },
                    Enumerable.Range(0, 3).Select(i => MissionsManager.Mission.UnMarshal(PlayerPrefs.GetString("activeMission" + i)).goal));
                // Opening one loot box completes slot 1's OPEN_LOOT mission, so its progress reads
                // 1/1 and a Claim button shows.
                missions.ProgressMissions(MissionGoal.OPEN_LOOT);
                // Coins gained count toward a coins mission, each once; a device in another language has no plural ids.
                MissionsManager.Mission coins = missions.GetActiveMission(2);
                // Slot 2 is changed in memory to a 100-coin goal, so the coins paid by the claim
                // below show up as its progress.
                coins.goal = MissionGoal.COINS;
                coins.goalAmount = 100;
                Application.systemLanguage = SystemLanguage.German;
                game.Run("press MissionsButton");
                Assert.Equal("gr_245 100", SlotText(2, "Description"));
                Assert.Equal("1/1", SlotText(1, "Progress"));
                Assert.True(Shown("Claim"));
                Assert.StartsWith("5:59:", SlotText(0, "Timer"));

                // Claim, NotNow and a second Claim pay only once: the 5 preset coins plus 30 give
                // 35, the coins mission counts 30 of its 100, and slot 1 is marked claimed.
                game.Run("press MissionSlot1/Claim", "wait 6", "press NotNow", "press MissionSlot1/Claim", "wait 2");
                Assert.Equal(35, GameController.numCoins);
                Assert.Equal(30, coins.goalProgress);
                Assert.True(missions.GetActiveMission(1).claimed);
                Assert.False(Shown("Claim"));

                // Moving unbiased time six hours ahead expires slot 0. Within a second it is
                // replaced by a mission with a different goal that has not been started.
                UnbiasedTime.TestOffset = TimeSpan.FromHours(6);
                game.Run("wait 1");
                MissionsManager.Mission next = missions.GetActiveMission(0);
                Assert.NotEqual(MissionGoal.PLAY_TUTORIAL, next.goal);
                Assert.False(next.started);
                // Progress toward a mission that has not been accepted is ignored, even when it
                // equals the full goal amount.
                missions.ProgressMissions(next.goal, next.goalAmount);
                Assert.Equal(0, next.goalProgress);
                // Accept starts the mission, saves started in its marshalled pref and hides the
                // Accept button.
                game.Run("press MissionSlot0/Accept");
                Assert.True(MissionsManager.Mission.UnMarshal(PlayerPrefs.GetString("activeMission0")).started);
                Assert.False(Shown("Accept"));
            }
        }

        [Fact]
        public void J22_FreeBoxNeedsAVideoThenPaysAndWaitsItsCooldown()
        {
            // With one match run and coaching step 2 preset, the prize button stays hidden until a
            // rewarded video is available.
            using (var game = TestGame.AtStart(("matchesRun", 1), ("menuTutorialStatus", 2)))
            {
                game.Run("wait 1");
                Assert.False(Shown("PrizeButton"));
                MakeVideoAvailable();
                game.Run("wait 1");
                Assert.True(Shown("PrizeButton"));
                // Claiming pays between 20 and 32 coins, shows that amount and records prizeNum 1.
                // It also starts a cooldown whose timer reads 0:06:5x, just under seven minutes.
                game.Run("press PrizeButton", "wait 3");
                Assert.InRange(GameController.numCoins, 20, 32);
                Assert.Equal("+" + GameController.numCoins, Text("CoinPrize"));
                Assert.Equal(1, PlayerPrefs.GetInt("prizeNum"));
                Assert.False(TorrinexTimer.Instance().PrizeAvailable());
                Assert.StartsWith("0:06:5", Text("Timer"));
                Assert.True(Shown("TimeButton"));

                // Seven minutes of unbiased time end the cooldown, and the prize button comes
                // back.
                UnbiasedTime.TestOffset = TimeSpan.FromMinutes(7);
                game.Run("wait 1");
                Assert.True(Shown("PrizeButton"));
            }
        }

        [Fact]
        public void J23_RewardedVideoPaysTwentyCoinsOnlyWhenOneIsAvailable()
        {
            using (var game = TestGame.AtStart())
            {
                // With no video ready the button is hidden, and pressing it by name pays nothing.
                game.Run("press CHARACTER", "wait 2");
                Assert.False(Shown("VideoButton"));
                game.Run("press VideoButton", "wait 3");
                Assert.Equal(0, GameController.numCoins);

                MakeVideoAvailable();
                // After the flag is set, the character menu is reopened and the button now shows.
                game.Run("press START", "wait 2", "press CHARACTER", "wait 2");
                Assert.True(Shown("VideoButton"));
                // Watching pays 20 coins, saves them, shows a message with the amount and hides
                // the button.
                game.Run("press VideoButton", "wait 3");
                Assert.Equal(20, GameController.numCoins);
                Assert.Equal(20, PlayerPrefs.GetInt("numCoins"));
                Assert.Equal("gr_77 20", Text("Message"));
                Assert.False(Shown("VideoButton"));
            }
        }

        [Fact]
        public void J24_CrateSpendsHundredCoinsAndUnlocksAnUncollectedHead()
        {
            using (var game = TestGame.AtStart(("numCoins", 150)))
            {
                // The ratchet sound loops while the crate spins, until it opens.
                SoundManager sounds = UnityEngine.Object.FindObjectOfType<SoundManager>();
                // A ratchet clip is added to the sound manager's private list, so the 2D source
                // has a clip to play during the spin.
                AudioClip ratchet = new AudioClip();
                Build.Get<System.Collections.Generic.List<SoundManager.GameSoundEntry>>(sounds, "soundDict").Add(
                    new SoundManager.GameSoundEntry { gameSound = GameSound.PerkSelect_Ratchet, soundClip = ratchet });
                AudioSource audio2D = Build.Get<AudioSource>(sounds, "audioSource2D");
                // One second into the spin the ratchet is playing on loop. Three seconds later it
                // has stopped, 100 of the 150 coins are spent and PrizeName holds the unlocked
                // head's id.
                game.Run("press CHARACTER", "wait 2", "press OpenCrate", "wait 1");
                Assert.Equal(ratchet, audio2D.clip);
                Assert.True(audio2D.isPlaying && audio2D.loop);
                game.Run("wait 3");
                Assert.False(audio2D.isPlaying);
                Assert.Equal(50, GameController.numCoins);
                string prize = Text("PrizeName");
                // The prize is looked up among the head prefabs by id. It must not be rookie_head,
                // and its unlock is saved as a pref of 1.
                Head head = PrefabFactory.Instance.headEntries.First(e => e.id == prize).gameObject.GetComponent<Head>();
                Assert.False(head.GetComponent<Head>().Id() == "rookie_head");
                Assert.Equal(1, PlayerPrefs.GetInt(prize));
                // Opening a crate also completes slot 1's OPEN_LOOT mission from the first-start
                // set.
                Assert.True(MissionsManager.Instance().GetActiveMission(1).IsCompleted());

                // With 50 coins left a second crate does not open, and the message shows an id
                // with the 100-coin price instead.
                game.Run("press Close", "press OpenCrate", "wait 3");
                Assert.Equal(50, GameController.numCoins);
                Assert.False(Shown("LootBox"));
                Assert.Equal("gr_329 100", Text("Text"));

                // Coins spent while the crate spins: no crate, and the blocker over the menu comes down.
                GameController.GetCoins(100);
                game.Run("press OpenCrate", "wait 1");
                Assert.True(Shown("RayBlocker"));
                // GetCoins with -100 takes the balance back to 50 while the crate is still
                // spinning.
                GameController.GetCoins(-100);
                game.Run("wait 2");
                Assert.False(Shown("LootBox") || Shown("RayBlocker"));
            }
        }

        [Fact]
        public void J25_PerkIsOfferedWithAVideoOneGemBuysItAndTheNextMatchGivesItOnce()
        {
            using (var game = TestGame.AtStart(("numGems", 1)))
            {
                game.Run("press SP_LEVEL_SELECT", "wait 2");
                MakeVideoAvailable();
                // TryShowPerk may not show the prompt on every call, so up to three tries are
                // made.
                for (int i = 0; i < 3 && !Shown("BonusPrompt"); i++)
                {
                    Assert.False(Shown("BonusPrompt"));
                    PerkPrompt.Instance().TryShowPerk();
                }
                Assert.True(Shown("BonusPrompt"));
                // The offered weapon is the one under WeaponParent, here unarmed.
                Assert.Equal("unarmed", UnityEngine.Object.FindObjectsOfType<Weapon>().Single(w => w.transform.parent != null && w.transform.parent.name == "WeaponParent").Id());
                DifficultySelect.Instance().Hide();

                // The single gem buys the perk. Its descriptor is saved as StartBonusDescriptor,
                // and difficulty selection reopens for a solo game.
                game.Run("press Gems");
                Assert.Equal(0, GameController.numGems);
                Assert.Equal("unarmed", JsonUtility.FromJson<Weapon.WeaponDescriptor>(PlayerPrefs.GetString("StartBonusDescriptor")).baseId);
                Assert.False(Shown("BonusPrompt"));
                Assert.True(Build.Get<GameObject>(DifficultySelect.Instance(), "canvas").activeSelf);
                Assert.Equal(GameType.SOLO, GameController.SelectedGameType);
                // Once a start bonus is saved, PresentStartBonusPrompt returns false.
                Assert.False(PerkPrompt.Instance().PresentStartBonusPrompt());
                // Choosing MEDIUM enters an offline Photon room.
                game.Run("press MEDIUM");
                Assert.Equal(Difficulty.MEDIUM, GameController.difficulty);
                Assert.True(PhotonNetwork.inRoom && PhotonNetwork.offlineMode);

                // The match gives the player the bought weapon at the spawn, once.
                game.Run("wait 11");
                // The first gun is flagged as a reward, and the saved descriptor is deleted so
                // that the bonus is used only once.
                Assert.True(NetworkedPlayer.myPlayer.GunDescriptors()[0].isReward);
                Assert.False(PlayerPrefs.HasKey("StartBonusDescriptor"));
            }
        }

        [Fact]
        public void J26_StoreShowsPricesAndAnswersEveryPurchaseUnpaidUnlessATestCompletesIt()
        {
            using (var game = TestGame.AtStart())
            {
                game.Run("press CHARACTER", "wait 2", "press StoreButton");
                // The price label shows Purchaser's price for the beast pack product.
                Assert.Equal(Purchaser.Instance().GetProductPrice(Purchaser.kProductID_beastpack), Text("BeastPackPrice"));
                // Each press logs AttemptedIAPPurchase with its product id, in press order.
                // Without a completed purchase nothing is granted and no MadeIAPPurchase is
                // logged.
                game.Run("press GemsPack", "press BeastPack", "press DiamondMembership",
                    "press SurvivorPack", "wait 1");
                Assert.Equal(new[] { Purchaser.kProductIDGemsPack, Purchaser.kProductID_beastpack, Purchaser.kProductID_diamond_membership,
                    Purchaser.kProductID_survivorpack }, Analytics.events.Where(e => e.name == "AttemptedIAPPurchase").Select(e => e.data["IAP_ID"]));
                Assert.DoesNotContain(Analytics.events, e => e.name == "MadeIAPPurchase");
                Assert.Equal(0, GameController.numGems);
                Assert.Equal(0, PlayerPrefs.GetInt("diamondMember"));
                Assert.False(PlayerPrefs.HasKey("churchill_head") || PlayerPrefs.HasKey("beastPackPurchased") || PlayerPrefs.HasKey("heroPackPurchased"));

                // TestCompletePurchase returns Complete, and the gems pack grants 300 gems and
                // shows a message with the amount.
                Assert.Equal(PurchaseProcessingResult.Complete, UnityPurchasing.TestCompletePurchase(Purchaser.kProductIDGemsPack));
                Assert.Equal(300, GameController.numGems);
                Assert.Equal("gr_190 300", Text("Message"));
                // The beast pack unlocks churchill_head, replaces the price label with an id and
                // puts that head on the stand.
                UnityPurchasing.TestCompletePurchase(Purchaser.kProductID_beastpack);
                game.Run("wait 1");
                Assert.Equal(1, PlayerPrefs.GetInt("churchill_head"));
                Assert.Equal("gr_469", Build.Get<Text>(Purchaser.Instance(), "beastPackPrice").text);
                Assert.Equal("churchill_head", SoldierStand.Instance().GetComponentInChildren<Head>().Id());
                // A later cowgirl purchase unlocks its head but leaves churchill_head selected.
                UnityPurchasing.TestCompletePurchase(Purchaser.kProductID_cowgirl);
                Assert.Equal(1, PlayerPrefs.GetInt("cowgirl_head"));
                Assert.Equal("churchill_head", Head.SelectedHeadId());
            }
        }

        [Fact]
        public void J27_PickingAnUnlockedCharacterSavesItAndRebuildsTheStandALockedOneOnlyHints()
        {
            using (var game = TestGame.AtStart(("cowgirl_head", 1)))
            {
                // Create returns null for an unknown head id, and with no saved choice the
                // selected head is rookie_head.
                Assert.Null(Head.Create("nobody_head"));
                Assert.Equal("rookie_head", Head.SelectedHeadId());
                game.Run("press CHARACTER", "wait 2", "press CharactersButton", "wait 2");
                // The characters panel shows one entry per head prefab, and the unlocked cowgirl
                // entry has no Lock badge.
                Assert.Equal(PrefabFactory.Instance.headEntries.Length, UnityEngine.Object.FindObjectsOfType<CharacterPanelEntry>().Length);
                Assert.False(Child(EntryOf<CharacterPanelEntry>("cowgirl_head"), "Lock").activeSelf);
                // A locked head only shows the unlock hint and leaves the selection unchanged.
                EntryOf<CharacterPanelEntry>("kitten_head").OnButtonPressed();
                Assert.Equal("Open Costume Boxes to unlock", Text("Text"));
                Assert.Equal("rookie_head", Head.SelectedHeadId());

                // Picking the unlocked head saves selectedHead and rebuilds the stand with a
                // female body, unarmed and on the UI_World layer. The characters panel then
                // closes.
                EntryOf<CharacterPanelEntry>("cowgirl_head").OnButtonPressed();
                game.Run("wait 1");
                Assert.Equal("cowgirl_head", PlayerPrefs.GetString("selectedHead"));
                Body body = SoldierStand.Instance().GetComponentInChildren<Body>();
                Assert.Equal("cowgirl_head", body.GetComponentInChildren<Head>().Id());
                Assert.Equal("FemaleBody(Clone)", body.name);
                Assert.Equal("unarmed", body.GetComponentInChildren<Weapon>().Id());
                Assert.Equal(LayerMask.NameToLayer("UI_World"), body.gameObject.layer);
                Assert.False(Shown("CharactersPanel"));

                // Hidden and shown again while it still fills, the head panel lists each head once.
                game.Run("press HeadsButton", "wait 0.1");
                GameObject heads = UnityEngine.Object.FindObjectOfType<HeadPanel>().gameObject;
                // The panel is switched off and on 0.1 s into filling. After two seconds the entry
                // count must still equal the number of head prefabs.
                heads.SetActive(false);
                heads.SetActive(true);
                game.Run("wait 2");
                Assert.Equal(PrefabFactory.Instance.headEntries.Length, UnityEngine.Object.FindObjectsOfType<HeadPanelEntry>().Length);
                // Picking a head in this panel also rebuilds the stand with that head.
                EntryOf<HeadPanelEntry>("rookie_head").OnButtonPressed();
                game.Run("wait 1");
                Assert.Equal("rookie_head", SoldierStand.Instance().GetComponentInChildren<Head>().Id());
                Assert.True(CurrencyUI.Instance().transform.GetChild(0).gameObject.activeSelf); // the coin and gem counters
            }
        }

        [Fact]
        public void J28_ClothingPanelListsItsTypeWithLockBadgesAndSelectsOnlyUnlockedItems()
        {
            // With helmet unlocked, the panel lists exactly the three items of that clothing type.
            using (var game = TestGame.AtStart(("helmet", 1)))
            {
                game.Run("press CHARACTER", "wait 2", "press ClothingButton", "wait 2");
                ClothingPanelEntry[] entries = UnityEngine.Object.FindObjectsOfType<ClothingPanelEntry>();
                Assert.Equal(new[] { "cap", "helmet", "visor_helmet" }, entries.Select(e => e.id).OrderBy(id => id));
                ClothingPanelEntry visor = entries.Single(e => e.id == "visor_helmet"), helmet = entries.Single(e => e.id == "helmet");
                // The locked visor shows a locked_share badge, while the unlocked helmet has no
                // Lock badge.
                Assert.True(Child(visor, "locked_share").activeSelf);
                Assert.False(Child(helmet, "Lock").activeSelf);

                // A locked cap only shows the unlock hint. The helmet can be selected, and a
                // locked visor press leaves the selection on the helmet.
                entries.Single(e => e.id == "cap").OnButtonPressed();
                Assert.Equal("Open Costume Boxes to unlock", Text("Text"));
                helmet.OnButtonPressed();
                Assert.True(Child(helmet, "Selected").activeSelf);
                visor.OnButtonPressed();
                Assert.False(Child(visor, "Selected").activeSelf);
                Assert.True(Child(helmet, "Selected").activeSelf);
            }
        }

        [Fact]
        public void J29_InstagramPrizeUnlocksOnReturnToTheAppOnce()
        {
            using (var game = TestGame.AtStart())
            {
                // Coming back to the app without following unlocks nothing. After Follow opens the
                // profile link, the next resume unlocks insta_head, shows "Prize Unlocked!" and
                // hides the prize panel.
                game.Run("press CHARACTER", "wait 2", "press InstagramPrizeButton", "pause", "resume");
                Assert.False(PlayerPrefs.HasKey("insta_head"));
                game.Run("press Follow", "pause", "resume");
                Assert.Equal("https://instagram.example/sample_studio/", Application.OpenedURLs.Last());
                Assert.Equal(1, PlayerPrefs.GetInt("insta_head"));
                Assert.Equal("Prize Unlocked!", Text("Message"));
                Assert.False(Shown("InstagramPrize"));
            }
        }
    }
}
